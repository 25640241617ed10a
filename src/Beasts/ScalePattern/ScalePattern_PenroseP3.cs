/*
 * Tiles an outline with Penrose P3 rhombi, thin (36°) and thick (72°), built in internal units
 * with side 100 and scaled by resultScale on output. Corners are shared through a dictionary keyed
 * by rounded position; each tracks the two sides bounding its still-open gap, and AddShape rejects
 * a rhombus whose sides would enter a corner's filled sector. GenerateOutlines places one rhombus
 * at the origin, then repeatedly picks a pending corner inside the outline and attaches rhombi
 * along matching sides until it closes, restarting the tiling on a dead end.
 */
using System;
using System.Collections.Generic;

using Vo;
using UnityEngine;
using System.Linq;

namespace BeastBreaker.Beasts.ScalePattern {
	public class ScalePattern_PenroseP3 : ScalePattern {

		const float kSideLength = 100;

		[Range(0, 20)]
		public int showCorner;
		[Range(-180, 180)]
		public float testAngle;

		/// <summary>
		/// A side attaches only to a side with the same letter and opposite gender, as
		/// GetMatchingSide pairs them.
		/// </summary>
		public enum SideId {
			None = 0,
			A_Male = 1,
			A_Female = 2,
			B_Male = 3,
			B_Female = 4
		}

		/// <summary>
		/// angles[i] is how far the heading turns after side i; the four turns sum to 360 so the
		/// rhombus closes.
		/// </summary>
		public class ShapeDef {

			public SideId[] ids { get; private set; }
			public float[] angles { get; private set; }

			public ShapeDef(SideId[] ids, float[] angles) {
				this.ids = ids;
				this.angles = angles;
			}
		}

		/// <summary>
		/// pendingLine1 and pendingLine2 bound the part of the full turn round this vertex that no
		/// shape covers yet; isSolved means that gap is closed.
		/// </summary>
		class Corner {
			public Vector2 position { get; private set; }
			public bool isSolved { get; private set; }
			public Line pendingLine1 { get; private set; }
			public Line pendingLine2 { get; private set; }
			public List<Line> lines { get; private set; }
			public bool hasLines { get { return lines.Count > 0; } }

			private bool waitingForPair;

			public Corner(Vector2 position) {
				this.position = position;
				lines = new List<Line>();
				isSolved = false;
			}

            public void AddLine(Line newLine) {
                if (isSolved) {
					Debug.LogError(string.Format("Adding {0} to solved corner {1}", newLine, this));
                }
				// Lines arrive two per shape; the first of a pair only sets the flag and is
				// stored, and the second is handled together with it.
				if (waitingForPair == false) {
					waitingForPair = true;
                }
				else {
					Line lastLine = lines[lines.Count - 1];
                    if (pendingLine1 == null && pendingLine2 == null) {
						pendingLine1 = lastLine;
						pendingLine2 = newLine;
                    }
					else {
						// A boundary side shared by the new shape moves to the shape's other side
						// here, narrowing the gap.
						if (pendingLine1.DoesMatch(newLine)) {
							pendingLine1 = lastLine;
                        }
						else if (pendingLine1.DoesMatch(lastLine)) {
							pendingLine1 = newLine;
						}
						if (pendingLine2.DoesMatch(newLine)) {
							pendingLine2 = lastLine;
						}
						else if (pendingLine2.DoesMatch(lastLine)) {
							pendingLine2 = newLine;
						}

						// Both boundaries shifting onto the new shape's two sides means it covered
						// the whole gap.
						if (pendingLine1 == newLine && pendingLine2 == lastLine) {
							isSolved = true;
                        }
						else if (pendingLine1 == lastLine && pendingLine2 == newLine) {
							isSolved = true;
						}
					}
					waitingForPair = false;
				}
				lines.Add(newLine);
            }

			/// <summary>
			/// Rejects a side leaving here strictly inside the filled sector, from pendingLine2's
			/// angle upward to pendingLine1's; bounds 300 and 20 make angle1 380, and 10 fails
			/// because 370 lies in (300, 380).
			/// </summary>
			public bool IsValidNewAngle(float angle) {
                if (isSolved) {
					return false;
                }
                if (pendingLine1 == null || pendingLine2 == null) {
					return true;
                }

				int angleToCheck = Mathf.RoundToInt(angle);
				int angle1 = Mathf.RoundToInt(pendingLine1.GetRelativeAngle(this));
				int angle2 = Mathf.RoundToInt(pendingLine2.GetRelativeAngle(this));
				
				if (angle1 < angle2) {
					angle1 += 360;
                }
				
				if (angleToCheck > angle2 && angleToCheck < angle1) {
					return false;
				}
				angleToCheck += 360;
				if (angleToCheck > angle2 && angleToCheck < angle1) {
					return false;
				}

				return true;
            }

			/// <summary>
			/// Measures the open gap, upward from pendingLine1 to pendingLine2; both are set on any
			/// corner with lines once AddShape has added its pair.
			/// </summary>
			public bool IsAcute() {
				float angle1 = pendingLine1.GetRelativeAngle(this);
				float angle2 = pendingLine2.GetRelativeAngle(this);

				if (angle2 < angle1) {
					angle2 += 360;
                }
				return angle2 - angle1 < 90;
            }

			public void DrawGizmos(Transform transform) {
				Gizmos.color = isSolved ? Color.blue : Color.yellow;
				Gizmos.DrawWireSphere(transform.TransformPoint(position), 10);

                if (!isSolved && pendingLine1 != null && pendingLine2 != null) {
					Gizmos.color = Color.white;
					Gizmos.color = Color.black;
                }
            }

			public override string ToString() {
				return string.Format("({0}, {1} / {2})", Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y), GetHashCode());
			}

			public override int GetHashCode() {
				return GetHashCode(position);
			}

			/// <summary>
			/// Rounds to thousandths so one vertex reached along different paths with float drift
			/// gets one key; 100.0001 and 99.9999 both become 100000.
			/// </summary>
			public static int GetHashCode(Vector2 position) {
				return Tuple.Create(
					Mathf.RoundToInt(position.x * 1000f) + int.MaxValue / 2f,
					Mathf.RoundToInt(position.y * 1000f) + int.MaxValue / 2f
				).GetHashCode();
			}

		}

		class Line {
			public SideId id;
			public Corner cornerA;
			public Corner cornerB;
			public Shape shape;

			public float angle { get { return VoHelp2D.GetAngle(cornerB.position - cornerA.position); } }

			public bool DoesMatch(Line otherLine) {
				return (cornerA == otherLine.cornerA && cornerB == otherLine.cornerB) || (cornerA == otherLine.cornerB && cornerB == otherLine.cornerA);
			}

			/// <summary>
			/// Direction leaving the given corner along this line; from cornerB it is reversed.
			/// </summary>
			public float GetRelativeAngle(Corner corner) {
				if (corner == cornerA) {
					return angle;
				}
				else if (corner == cornerB) {
					return VoHelp.WrapAngle(angle + 180f);
				}
				Debug.LogError(string.Format("Corner {0} is not part of line {1}", corner, this));
				return 0;
			}

			public override string ToString() {
				return string.Format("Line[{0}<->{1} {2}°]", cornerA, cornerB, angle);
			}

            public void DrawGizmos(Transform transform, Vector2 shapeCenter) {

				Color[] colors = new Color[] {
					Color.black,
					Color.Lerp(Color.red, Color.white, 0.75f),
					Color.Lerp(Color.red, Color.black, 0),
					Color.Lerp(Color.green, Color.white, 0.75f),
					Color.Lerp(Color.green, Color.black, 0),
				};

				Gizmos.color = colors[(int)id];

				// Ends are pulled 5% toward the centre so both copies of a shared side stay
				// visible.
				Gizmos.DrawLine(
					transform.TransformPoint(Vector2.Lerp(cornerA.position, shapeCenter, 0.05f)),
					transform.TransformPoint(Vector2.Lerp(cornerB.position, shapeCenter, 0.05f))
				);
			}
		}

		class Shape {
			public Vector2 position;	// position of cornerA of first line
			public float angle;		// Angle of first line
			public Line[] lines;		// 3 = triangle, 4 = square, etc
			public Shape[] attachedShapes;  // index corresponds to line sharing the same id

			public Shape(int numSides, Vector2 position, float angle) {
				this.position = position;
				this.angle = angle;
				lines = new Line[numSides];
				attachedShapes = new Shape[numSides];
			}

			public void DrawGizmos(Transform transform) {
				Vector2 center = Vector2.zero;
				float count = 0;
				foreach(Line line in lines) {
					center += line.cornerA.position;
					center += line.cornerB.position;
					count += 2;
				}
				center /= count;
				foreach (Line line in lines) {
					line.DrawGizmos(transform, center);
				}
			}

			public List<Vector2> GetOutline(float scale) {
				List<Vector2> result = new List<Vector2>();
                foreach (Line line in lines) {
					result.Add(line.cornerA.position * scale);
                }
				return result;
            }
        }

		const int kIntScale = 10000;

		private List<Shape> shapes = new List<Shape>();
		/// <summary>
		/// Keyed by rounded position, so every shape meeting at a vertex shares one Corner.
		/// </summary>
		private Dictionary<int, Corner> cornerDict = new Dictionary<int, Corner>();
		/// <summary>
		/// Corners inside the outline still to be closed.
		/// </summary>
		private List<Corner> pendingCorners = new List<Corner>();

		/// <summary>
		/// Internal units, with sides 100 long, to output units; sideScale 20 gives 0.2.
		/// </summary>
		float resultScale { get { return sideScale / kSideLength; } }
		Vector2 origin;
		float sideScale;

		List<Vector2> outline;

		/// <summary>
		/// Prefers a corner whose open gap is under 90 degrees; the caller keeps the list
		/// non-empty.
		/// </summary>
		private Corner GetNextPendingCorner() {
			foreach (Corner corner in pendingCorners) {
				if (corner.hasLines && corner.IsAcute()) {
					return corner;
				}
			}
			return pendingCorners[0];
		}

		private Shape AddShape(Vector2 position, float angle, ShapeDef shapeDef, int startIndex = 0) {

			// Index i is rotated by startIndex so side startIndex is drawn first from position,
			// each step moving one side length and then turning.
			Shape result = new Shape(4, position, angle);

			Vector2 cornerPosition = position;
			float cornerAngle = angle;
			Corner[] corners = new Corner[4];

			for (int n = 0; n < 4; ++n) {
				int i = (n + startIndex).Wrap(0, 4);
				// Only corners inside the outline are queued, so outside ones are never closed.
				int hash = Corner.GetHashCode(cornerPosition);
				if (!cornerDict.ContainsKey(hash)) {
					Corner corner = new Corner(cornerPosition);
					cornerDict[hash] = corner;
					if (IsContained(cornerPosition)) {
						pendingCorners.Add(corner);
					}
				}
				corners[i] = cornerDict[hash];
				cornerPosition = cornerPosition + VoHelp2D.GetVector(cornerAngle, kSideLength);
				cornerAngle += shapeDef.angles[i];
			}

			bool isGood = true;
			for (int n = 0; n < 4; ++n) {
				int i = (n + startIndex).Wrap(0, 4);
				Line line = new Line();
				line.shape = result;
				line.id = shapeDef.ids[i];
				line.cornerA = corners[i];
				line.cornerB = corners[(i + 1).Wrap(0, 4)];
				// check that angles are good at cornerA and cornerB
				if (!line.cornerA.IsValidNewAngle(line.GetRelativeAngle(line.cornerA))) {
					isGood = false;
                }
				else if (!line.cornerB.IsValidNewAngle(line.GetRelativeAngle(line.cornerB))) {
					isGood = false;
				}

				result.lines[i] = line;
			}

			// A rejected shape records no lines, but corners it created stay with none, and the
			// main loop drops them.
			if (isGood) {
				// End corners get their sides first, so each corner receives the incoming side
				// then the outgoing one as a pair, making pendingLine1 the incoming side on a
				// fresh corner.
				for (int n = 0; n < 4; ++n) {
					int i = (n + startIndex).Wrap(0, 4);
					Line line = result.lines[i];
					line.cornerB.AddLine(line);
				}
				for (int n = 0; n < 4; ++n) {
					int i = (n + startIndex).Wrap(0, 4);
					Line line = result.lines[i];
					line.cornerA.AddLine(line);
				}
				return result;
			}

			return null;
		}

		/// <summary>
		/// Starts at cornerB heading back along the line from the first complementary side, so that
		/// side overlays it; an A_Male line uses index 1 of attachFemaleA or 0 of attachFemaleB.
		/// </summary>
		private Shape AddShape(Line attachToLine, ShapeDef shapeDef) {
			SideId matchId = GetMatchingSide(attachToLine.id);
			int startIndex = -1;
			for (int i = 0; i < shapeDef.ids.Length; ++i) {
				if (shapeDef.ids[i] == matchId) {
					startIndex = i;
					break;
				}
			}
			return AddShape(attachToLine.cornerB.position, attachToLine.GetRelativeAngle(attachToLine.cornerB), shapeDef, startIndex);
		}

		private void SolveCorner(Corner corner, ShapeDef shapeDef) {
			SolveCorner(corner, new ShapeDef[] { shapeDef });
		}
		private void SolveCorner(Corner corner, ShapeDef[] optionsList) {
			int safety = 0;
			// Each shape placed on pendingLine1 adds a pair of lines here, narrowing the gap,
			// until it closes, a shape is rejected, or 20 are added.
			while (!corner.isSolved && safety < 20) {
				Line baseLine = corner.pendingLine1;
				
				// Tries a random option first and falls back to the other when there is one, so the
				// single-def overload can only succeed on its first pick.
				ShapeDef[] ids = optionsList.ShuffleList();
				Shape newShape = AddShape(baseLine, ids[0]);
				if (newShape == null && ids.Length > 1) {
					// try other option
					newShape = AddShape(baseLine, ids[1]);
                }
				if (newShape == null) {
					break;
				}
				shapes.Add(newShape);

				++safety;
			}
			if (safety >= 20) {
				Debug.LogWarning("Failed to solve");
			}
		}

		private bool IsContained(Vector2 position) {
			// Internal positions are scaled into the outline's units before testing.
			return VoHelp2D.IsPointInPolygon(position* resultScale, outline);

		}
		private bool IsMatch(SideId id1, SideId id2) {
			return id2 == GetMatchingSide(id1);
		}

		private SideId GetMatchingSide(SideId id) {
            switch(id) {
				case SideId.A_Male: return SideId.A_Female;
				case SideId.A_Female: return SideId.A_Male;
				case SideId.B_Male: return SideId.B_Female;
				case SideId.B_Female: return SideId.B_Male;
			}
			return SideId.None;
		}

		public override List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator) {
			sideScale = generator.p3SideScale;
			// With resultScale 0.2, origin (10, 4) becomes (50, 20).
			origin = generator.origin / resultScale;
			outline = new List<Vector2>(generator.softOutline.points);

            if (!IsContained(origin)) {
                Debug.LogError(string.Format("Origin ({0}) is not contained in outline", origin));
                return new List<List<Vector2>>();
            }

            ShapeDef attachFemaleA = new ShapeDef(new SideId[] { SideId.A_Male, SideId.A_Female, SideId.B_Female, SideId.B_Male }, new float[] { 36f, 144f, 36f, 144f });
            ShapeDef attachFemaleB = new ShapeDef(new SideId[] { SideId.A_Female, SideId.B_Female, SideId.B_Male, SideId.A_Male }, new float[] { 72f, 108f, 72f, 108f });

            ShapeDef[] optionsList = new ShapeDef[] { attachFemaleA, attachFemaleB };

            bool isError = false;
            int reservoirCounter = 0;
            // An unsolved corner discards the attempt and the tiling restarts with fresh random
            // picks, up to 50 times.
            do {
                shapes = new List<Shape>();
                cornerDict = new Dictionary<int, Corner>();
                pendingCorners = new List<Corner>();
                isError = false;

                ShapeDef firstShapeDef = UnityEngine.Random.value < 0.5f ? attachFemaleA : attachFemaleB;

                Vector2 startPosition = new Vector2(Mathf.Floor(origin.x), Mathf.Floor(origin.y));
				
				// With no corners yet every angle check passes, so this shape is never null.
				Shape firstShape = AddShape(startPosition, generator.angle, firstShapeDef);
				shapes.Add(firstShape);

                int safetyCheck = 0;
                isError = false;
                while (pendingCorners.Count > 0 && safetyCheck < kIntScale) {
                    Corner nextCorner = GetNextPendingCorner();
                    if (nextCorner.hasLines) {
                        // The first corner takes only the first shape's type; later ones choose
                        // between both.
                        if (safetyCheck == 0) {
                            SolveCorner(nextCorner, firstShapeDef);
                        }
                        else {
                            SolveCorner(nextCorner, optionsList);
                        }

                        if (!nextCorner.isSolved) {
                            isError = true;
                            break;
                        }

                    }
                    else {
                        // Such a corner came from a rejected shape and is dropped from the
                        // dictionary too.
                        cornerDict.Remove(nextCorner.GetHashCode());
                    }

                    pendingCorners.Remove(nextCorner);

                    ++safetyCheck;
                }
                // Exits the retry loop too, returning the shapes built so far.
                if (safetyCheck >= kIntScale) {
                    Debug.LogError("Infinite Loop");
                    break;
                }

                ++reservoirCounter;
            }
            while (isError && reservoirCounter < 50);

            // After 50 failures the result is empty.
            if (isError && reservoirCounter >= 50) {
                shapes.Clear();
                Debug.LogError("Too many failures");
            }

            return shapes.Select(x => x.GetOutline(resultScale)).ToList();
        }

	}
}
