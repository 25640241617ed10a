/*
 * Draws the aim preview from an AimData. ShowAim returns every pooled line to the pool, spawns a
 * fresh line for the path, places the bounce arrow and no-move marker, rebuilds AOE previews and
 * writes the leftover tile count. AOE previews are instantiated copies kept in aoePreviews and
 * destroyed by ClearAoe. ShowAim, HideAim and OnDisable all call ClearAoe, so each call replaces
 * the previous set. animId is shared between ShowAim and ShowRemainderCo: bumping it makes a
 * running remainder animation stop at its next frame. remainderEndPos lets a repeat request for
 * the same end point be skipped.
 */
using TMPro;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Vo;

namespace BeastBreaker.Player
{
    public class AimView : MonoBehaviour
    {
        public LineRenderer remainderLine;
        public GameObject arrow;
        public GameObject noMoveDisplay;
        public Material solidMaterial;
        public Material dottedMaterial;
        public TMP_Text remainingField;
        public PrefabPool linePool;

        // Internal
        private int animId;
        /// <summary>
        /// End point of the last remainder animation, compared against new targets so an unchanged
        /// aim does not restart the animation.
        /// </summary>
        private Vector2 remainderEndPos;
        /// <summary>
        /// Live AOE preview instances from the last ShowAim; null when none exist, which ClearAoe
        /// checks for.
        /// </summary>
        private List<AreaOfEffect> aoePreviews;

        private void OnEnable()
        {
        }
        private void OnDisable()
        {
            ClearAoe();
        }
        public void ShowAim(AimData data)
        {
            // Lines from the previous call go back to the pool first, so only this call's lines
            // stay visible.
            linePool.DespawnAll();

            // For a zero-length aim the direction is the zero vector and distance is 0, so the
            // solid line collapses to a point at start.
            Vector2 dir = (data.end - data.start).normalized;
            float distance = (data.end - data.start).magnitude;
            if (data.isSolid)
            {
                // With an unbounded segment length and one segment, the loop runs once: segStart
                // is 0 and segStop is min(MaxValue, distance) = distance, so neither radius trim
                // applies and the line spans start to end.
                float segLength = float.MaxValue;
                int numSegs = 1;
                for (int i = 0; i < numSegs; i++)
                {
                    float segStart = segLength * i;
                    float segStop = Mathf.Min(segStart + segLength, distance);
                    if (segStart > 0)
                    {
                        segStart += data.radius;
                    }
                    if (segStop < distance)
                    {
                        segStop -= data.radius;
                    }
                    Vector3[] points = new Vector3[]
                    {
                        data.start + dir * segStart,
                        data.start + dir * segStop
                    };
                    var newLine = linePool.Spawn<AimLine>();
                    newLine.line.SetPositions(points);
                    newLine.line.sharedMaterial = solidMaterial;
                    // Width is twice the radius, so the line covers data.radius on each side of
                    // the path.
                    newLine.line.startWidth = data.radius * 2;
                    newLine.line.endWidth = data.radius * 2;
                }
            }
            else
            {
                // Non-solid aims use the dotted material straight from start to end, with the same
                // diameter width.
                Vector3[] points = new Vector3[] { data.start, data.end };
                var newLine = linePool.Spawn<AimLine>();
                newLine.line.SetPositions(points);
                newLine.line.sharedMaterial = dottedMaterial;
                newLine.line.startWidth = data.radius * 2;
                newLine.line.endWidth = data.radius * 2;
            }

            // The arrow only shows when the path bounces; it sits at the end point and faces
            // endDir.
            arrow.SetActive(data.doesBounce);
            arrow.transform.position = data.end;
            arrow.transform.up = data.endDir;

            // Previous previews are destroyed before new ones are built, even when this aim has no
            // AOE.
            ClearAoe();

            if (data.aoeData != null)
            {
                aoePreviews = new List<AreaOfEffect>();
                switch(data.aoeData.behavior)
                {
                    // Bounce-triggered AOE is previewed once, at the end point, only if the path
                    // bounces; EndOfMove is the reverse and shows only when it does not.
                    case AOEBehavior.FirstBounce:
                    case AOEBehavior.EveryBounce:
                        if (data.doesBounce)
                        {
                            var aoe = Instantiate(data.aoeData.prefab);
                            aoePreviews.Add(aoe);
                            aoe.ShowAsPreview();
                            aoe.transform.position = data.end;
                            aoe.transform.up = data.startDir;
                        }
                        break;
                    case AOEBehavior.EndOfMove:
                        if (!data.doesBounce)
                        {
                            var aoe = Instantiate(data.aoeData.prefab);
                            aoePreviews.Add(aoe);
                            aoe.ShowAsPreview();
                            aoe.transform.position = data.end;
                            aoe.transform.up = data.startDir;
                        }
                        break;
                    case AOEBehavior.StepInterval:
                    case AOEBehavior.Constant:
                        {
                            // One preview per step along the path: iDist starts one step in and
                            // runs while it is within distance plus one unit. With stepSize 1 and
                            // distance 3, iDist takes 1, 2, 3 and 4, so Constant shows four
                            // previews, while StepInterval with stepInterval 2 keeps counts 2 and
                            // 4. A stepInterval of zero or below shows every step.
                            int count = 0;
                            float iDist = GameSettings.I.stepSize;
                            while (iDist <= distance + 1)
                            {
                                count++;
                                if (data.aoeData.behavior == AOEBehavior.Constant ||
                                    data.aoeData.stepInterval <= 0 ||
                                    count % data.aoeData.stepInterval == 0)
                                {
                                    var aoe = Instantiate(data.aoeData.prefab);
                                    aoePreviews.Add(aoe);
                                    aoe.ShowAsPreview();
                                    // Positions follow startDir, not the start-to-end direction
                                    // computed above.
                                    aoe.transform.position = data.start + data.startDir * iDist;
                                    aoe.transform.up = data.startDir;
                                }
                                iDist += GameSettings.I.stepSize;
                            }
                        }
                        break;
                    default:
                        Debug.LogWarning($"AOEBehavior {data.aoeData.behavior} unsupported");
                        break;
                }
            }
            remainderLine.enabled = false;
            if (remainderLine.enabled)
            {
                StartCoroutine(ShowRemainderCo(data));
            }
            else
            {
                // Bumping animId cancels any remainder animation still running from an earlier
                // call.
                animId++;
            }
            noMoveDisplay.transform.position = data.start;
            // The no-move marker appears only when start equals end, the same test hasMovement
            // uses.
            noMoveDisplay.SetActive(data.start == data.end);
            // Tiles are truncated: remainingDist 2.7 with stepSize 1 shows +2, and any positive
            // distance below one step shows +0.
            int remainingTiles = (int)(data.remainingDist / GameSettings.I.stepSize);
            if (data.remainingDist > 0)
            {
                remainingField.text = $"+{remainingTiles}";
                // Keeps the text upright in world space whatever the parent's rotation.
                remainingField.transform.up = Vector3.up;
            }
            else
            {
                remainingField.text = "";
            }
        }
        private IEnumerator ShowRemainderCo(AimData data)
        {
            // The remainder line runs on from end along endDir for the leftover distance.
            Vector2 target = data.end + data.endDir * data.remainingDist;
            // If the target is within 0.01 of the last animated end, the existing line is left as
            // it is.
            if (target.IsClose(remainderEndPos, 0.01f))
            {
                yield break;
            }
            // Taking a new id cancels older runs; each loop step checks it after yielding.
            animId++;
            int id = animId;
            remainderEndPos = target;
            Vector3[] remainderPoints = new Vector3[2];
            remainderPoints[0] = data.end;
            remainderPoints[1] = data.end;
            remainderLine.SetPositions(remainderPoints);
            // Duration is 0.0001 s per unit of length, so a 5-unit remainder takes 0.0005 s and
            // usually finishes on the first frame.
            float showTime = 0.0001f * (target - data.end).magnitude;
            float t = 0;
            while (t < showTime)
            {
                yield return null;
                if (id != animId)
                {
                    yield break;
                }
                t += Time.deltaTime;
                float f = Mathf.Clamp01(t / showTime);
                // Only the first point moves, sliding from end toward the target, while the second
                // stays at end.
                remainderPoints[0] = Vector2.Lerp(data.end, remainderEndPos, f);
                remainderLine.SetPositions(remainderPoints);
            }
            // When showTime is 0 the loop is skipped, and this sets the final position directly.
            remainderPoints[0] = remainderEndPos;
            remainderLine.SetPositions(remainderPoints);
        }
        public void HideAim()
        {
            // Hides lines, arrow and AOE previews; the no-move marker and remaining text keep
            // their last state.
            linePool.DespawnAll();
            arrow.SetActive(false);
            ClearAoe();
        }
        private void ClearAoe()
        {
            // Nothing to destroy when no previews exist or they were already cleared.
            if (aoePreviews == null)
            {
                return;
            }
            foreach (var prev in aoePreviews)
            {
                Destroy(prev.gameObject);
            }
            // Nulling the list lets repeated calls return early.
            aoePreviews = null;
        }
    }
}
