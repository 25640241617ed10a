/*
 * Editor tool that builds a preview of scale meshes inside a soft outline; the "Show Preview"
 * context menu runs it. It picks one enabled pattern at random and asks it for raw outlines. If a
 * hard outline is set, it clips those outlines to it. It drops outlines that are too small, then
 * builds a shrunk inner and a grown outer outline for each one. It then rebuilds a "Mesh Preview"
 * child holding one GameObject per scale, with two meshes and a collider on each. The pattern used
 * is kept for gizmo drawing, and those gizmos show only after one successful generation.
 */
using System.Collections.Generic;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.ScalePattern
{
    public class ScalePatternGenerator : MonoBehaviour
    {
        [Header("General")]
        public Vector2 origin = Vector2.zero; // This is where the scales will be pivoted around.
        public float innerExpand = -2f;       // This expands the first mesh to create defined edge
        public float outerExpand = 2f;        // This expands the second mesh to create a mortar gap
        public float minArea = 1500f;         // This is used to counter-act phantom shapes clipped out by collider

        public float arcTolerance = 30; // Larger number = Less conservitive on processing

        /// <summary>
        /// Base rotation in degrees that patterns read; the Circles pattern adds 30 to it for its
        /// first neighbour direction.
        /// </summary>
        [Range(-180f, 180f)]
        public float angle;

        public bool showPatternGizmos = false;

        [Header("Pattern: Single")]
        public bool enableSingle = true;

        [Header("Pattern: Grid")]
        public bool enableGrid = false;
        [ShowIfBool("enableGrid")] public float gridCellWidth = 100f;
        [ShowIfBool("enableGrid")] public float gridCellHeight = 100f;
        [ShowIfBool("enableGrid")] public bool gridAlignToCorner = false;

        [Header("Pattern: Hex")]
        public bool enableHex = false;
        [ShowIfBool("enableHex")] public float hexRadius = 50f;

        [Header("Pattern: Circles")]
        public bool enableCircles = false;
        [ShowIfBool("enableCircles")] public float circleRadius = 50f;
        [ShowIfBool("enableCircles")] public float circleResolution = 30f;

        [Header("Pattern: Penrose P3")]
        public bool enablePenroseP3 = false;
        [ShowIfBool("enablePenroseP3")] public float p3SideScale = 100f;

        [Header("Pointers")]
        public PolygonCollider2D softOutline;
        public PolygonCollider2D hardOutline;
        

        public Material innerMaterial;
        public Material outerMaterial;

        [ContextMenu("Show Preview")]
        public void ShowPreview()
        {
            // Each call replaces the previous preview, and may use a different pattern because the
            // choice is random.
            GenerateShapes();
        }

        public GameObject generatedPreview;
        /// <summary>
        /// Scales that passed the area filter and both expansions in the last generation, in the
        /// order their preview objects were named.
        /// </summary>
        private List<ScaleShape> shapes;
        /// <summary>
        /// Stays null until a generation gets past the checks, and OnDrawGizmos skips pattern
        /// gizmos until then.
        /// </summary>
        private ScalePattern lastPattern;

        /// <summary>
        /// Each enabled flag adds a new pattern instance, so state held by a pattern never carries
        /// over between generations.
        /// </summary>
        private ScalePattern GetScalePattern()
        {
            var availablePatterns = new List<ScalePattern>();

            if (enableSingle)
            {
                availablePatterns.Add(new ScalePattern_Single());
            }

            if (enablePenroseP3)
            {
                availablePatterns.Add(new ScalePattern_PenroseP3());
            }

            if (enableGrid)
            {
                availablePatterns.Add(new ScalePattern_Grid());
            }

            if (enableHex)
            {
                availablePatterns.Add(new ScalePattern_Hex());
            }

            if (enableCircles)
            {
                availablePatterns.Add(new ScalePattern_Circles());
            }

            // With every flag off the list is empty, and GenerateShapes logs an error on the null.
            if (availablePatterns.Count <= 0) {
                return null;
            }

            // Enabled patterns have equal chances of being chosen; with only enableSingle on, the
            // result is always the Single pattern.
            return VoHelp.PickRandom(availablePatterns);
        }

        private void GenerateShapes()
        {
            var pattern = GetScalePattern();

            if (pattern == null) {
                Debug.LogError("Generate Shape Failure: No available scale patterns");
                return;
            }

            if (softOutline == null) {
                Debug.LogError("Generate Shape Failure: Cannot generate shapes without soft outline");
                return;
            }

            // The old preview is destroyed only after both checks pass, so a failed attempt leaves
            // the last preview in place.
            if (generatedPreview != null) {
                DestroyImmediate(generatedPreview);
            }



            var outlines = pattern.GenerateOutlines(this);

            if (hardOutline != null) {
                // The collider's own points are used as they are, in the same coordinate space as
                // the generated outlines.
                var hardOutlineList = new List<Vector2>(hardOutline.points);
                // When clipping returns null the outline is removed, and i is stepped back so the
                // element that moves into slot i is not skipped.
                for (var i = 0; i < outlines.Count; i++) {
                    outlines[i] = VoHelp2D.ClipShapeIntersect(outlines[i], hardOutlineList);
                    if (outlines[i] == null) {
                        outlines.RemoveAt(i);
                        i--;
                    }
                }
            }

            shapes = new List<ScaleShape>();

            foreach (var outline in outlines)
            {
                var scale = new ScaleShape(outline);

                // Small fragments are filtered on the unexpanded outline, before any expansion is
                // done.
                if (VoHelp2D.GetArea(scale.baseOutline) < minArea)
                {
                    continue;
                }

                // If either expansion returns null, the whole scale is skipped, so every stored
                // scale has both an inner and an outer outline.
                scale.innerOutline = VoHelp2D.ExpandShape(scale.baseOutline, innerExpand, arcTolerance);
                if (scale.innerOutline == null)
                {
                    continue;
                }

                scale.outerOutline = VoHelp2D.ExpandShape(scale.baseOutline, outerExpand, arcTolerance);
                if (scale.outerOutline == null)
                {
                    continue;
                }
                shapes.Add(scale);
            }
            
            lastPattern = pattern;

            // The preview is parented with worldPositionStays false, so the outlines' coordinates
            // are taken in the generator's local space.
            generatedPreview = new GameObject("Mesh Preview");
            generatedPreview.transform.SetParent(transform, false);

            int count = 0;
            foreach (var scale in shapes)
            {
                var obj = new GameObject(string.Format("Scale [{0}]", count));
                obj.transform.SetParent(generatedPreview.transform, false);
                // Each scale object sits at the centre of its inner outline, and the meshes and
                // collider below are shifted by that centre so they stay in the same place.
                obj.transform.localPosition = VoHelp2D.GetCenter(scale.innerOutline);

                // The inner mesh is pushed one unit along -z relative to the outer mesh, so the
                // two do not share a depth.
                CreatePathMesh(scale.innerOutline, obj.transform, "InnerScale", innerMaterial, -1f);
                CreatePathMesh(scale.outerOutline, obj.transform, "OuterScale", outerMaterial);

                // The collider follows the outer outline, which includes the mortar gap, and is
                // made relative to the scale object's position.
                var list = new List<Vector2>();
                foreach (var p in scale.outerOutline)
                {
                    list.Add(p - (Vector2)obj.transform.localPosition);
                }
                var col = obj.AddComponent<PolygonCollider2D>();
                col.SetPath(0, list.ToArray());

                count++;
            }
        }

        /// <summary>
        /// The path must be in the same space as parent.localPosition; subtracting that position
        /// makes it local to the new child, which has no offset of its own.
        /// </summary>
        private void CreatePathMesh(List<Vector2> path, Transform parent, string name, Material material, float zOffset = 0f)
        {
            var mesh = new GameObject(name);
            mesh.transform.SetParent(parent, false);
            // This moves the object in world space along forward, added to the zero local position
            // it got from parenting.
            mesh.transform.position += Vector3.forward * zOffset;

            var localPath = new List<Vector2>();

            foreach (var p in path)
            {
                localPath.Add(p - (Vector2)parent.localPosition);
            }

            mesh.AddComponent<MeshFilter>();
            var renderer = mesh.AddComponent<MeshRenderer>();
            var gen = mesh.AddComponent<MeshGenerator>();
            gen.outline = localPath;
            // The generator receives the local outline before Generate is called, and the material
            // is set on the renderer afterwards.
            gen.Generate();

            renderer.sharedMaterial = material;
        }

        /// <summary>
        /// Draws the pivot origin and the soft outline at all times; the pattern's gizmos are drawn
        /// only after a generation and when showPatternGizmos is on.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.TransformPoint((Vector3)origin), 10f);

            if (softOutline != null) {
                Gizmos.color = Color.black;
                for (var i = 0; i < softOutline.points.Length; i++) {
                    // WrapCount makes the last point's line go back to the first point, which
                    // closes the loop.
                    Gizmos.DrawLine(
                        transform.TransformPoint((Vector3)softOutline.points[i]),
                        transform.TransformPoint((Vector3)softOutline.points[VoHelp.WrapCount(i + 1, softOutline.points.Length)]));
                }
            }

            if (lastPattern == null) {
                return;
            }

            if (showPatternGizmos) {
                lastPattern.OnDrawGizmos(transform);
            }
        }

        /// <summary>
        /// Snaps origin to whole units whenever the inspector changes, for example (10.6, -3.2)
        /// becomes (11, -3).
        /// </summary>
        private void OnValidate()
        {
            origin = new Vector2(Mathf.RoundToInt(origin.x), Mathf.RoundToInt(origin.y));
        }
    }
}
