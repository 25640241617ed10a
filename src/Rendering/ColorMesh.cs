/*
 * Tints a mesh with four corner colors blended over its vertex bounding box, and animates that
 * tint for flashes and blinks. RebuildColors computes per-vertex colors and gives them to the
 * renderer as an extra vertex stream; outside play mode it also bakes them into the shared mesh.
 * Flash and blink both overwrite the four corner colors and share one saved set of start colors.
 * Whichever effect starts first captures that set, and whichever ends restores it. Each effect has
 * its own id counter, and bumping it ends the running coroutine at its next check.
 */
using System.Collections;
using UnityEngine;

namespace BeastBreaker.Rendering
{
    [RequireComponent(typeof(MeshFilter))]
    [ExecuteAlways]
    public class ColorMesh : VoSerializeMesh
    {
        [Header("Color")]
        public Color tlColor = Color.white;
        public Color trColor = Color.white;
        public Color blColor = Color.white;
        public Color brColor = Color.white;

        // Internal
        private int blinkId;
        private int flashId;
        /// <summary>
        /// flashing and blinking tell a new effect whether the corners already hold effect colors,
        /// so it keeps the earlier saved start colors instead of capturing the tinted ones.
        /// </summary>
        private bool flashing;
        private bool blinking;
        /// <summary>
        /// Colors restored when effects end: captured when no effect is active, or set from a
        /// flash's endColor.
        /// </summary>
        private Color startTL;
        private Color startTR;
        private Color startBL;
        private Color startBR;

        public override void Awake()
        {
            base.Awake();
            meshFilter = GetComponent<MeshFilter>();
        }

        private void OnDisable()
        {
            StopBlink();
            // A flash cut off here would leave its tint, so the saved colors are put back.
            if (flashing)
            {
                flashing = false;
                tlColor = startTL;
                trColor = startTR;
                blColor = startBL;
                brColor = startBR;
                RebuildColors();
            }
        }
        [ContextMenu("Refresh Meshes")]
        public void RefreshMesh()
        {
            if (meshFilter == null)
            {
                meshFilter = GetComponent<MeshFilter>();
            }
            // The mesh is rebuilt as a new copy of the current shared mesh, so the color changes
            // that follow are written to that copy.
            Mesh old = meshFilter.sharedMesh;
            var m = new Mesh();
            m.vertices = old.vertices;
            m.triangles = old.triangles;
            m.normals = old.normals;
            m.uv = old.uv;
            meshFilter.sharedMesh = m;
            RebuildColors();
            SaveMesh();
        }
        private void OnValidate()
        {
            if (Application.isPlaying)
            {
                return;
            }
            if (meshFilter == null)
            {
                meshFilter = GetComponent<MeshFilter>();
            }
            if (meshRenderer == null)
            {
                meshRenderer = GetComponent<MeshRenderer>();
            }
        }
        public override void RebuildColors()
        {
            base.RebuildColors();
            Mesh temp = new Mesh();
            temp.vertices = mesh.vertices;
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
            Vector2 max = new Vector2(float.MinValue, float.MinValue);
            // Bounding box of all vertices in x and y, used to place each vertex between the
            // corners.
            foreach (var v in temp.vertices)
            {
                min.x = Mathf.Min(min.x, v.x);
                min.y = Mathf.Min(min.y, v.y);
                max.x = Mathf.Max(max.x, v.x);
                max.y = Mathf.Max(max.y, v.y);
            }

            int n = temp.vertices.Length;
            Color[] colors = new Color[n];
            for (int i = 0; i < n; i++)
            {
                // The Delerp result's x and y act as blend factors: the top and bottom rows blend
                // left to right by x, then the two rows blend by y. A vertex with factors (0.5,
                // 0.5) gets the average of all four corners.
                Vector2 pos = Vo.VoHelp.Delerp((Vector3)min, (Vector3)max, temp.vertices[i]);
                Color cTop = Color.Lerp(tlColor, trColor, pos.x);
                Color cBot = Color.Lerp(blColor, brColor, pos.x);
                colors[i] = Color.Lerp(cBot, cTop, pos.y);
            }
            temp.colors = colors;
            // Passing true frees the CPU copy of the data once it is uploaded.
            temp.UploadMeshData(true);
            // The previous color stream is destroyed before it is replaced, so a rebuild does not
            // leave an old mesh behind.
            if (meshRenderer.additionalVertexStreams != null)
            {
                DestroyImmediate(meshRenderer.additionalVertexStreams);
            }
            meshRenderer.additionalVertexStreams = temp;
            // In the editor the colors are also written to the shared mesh and saved, so they
            // persist outside play mode.
            if (!Application.isPlaying)
            {
                meshFilter.sharedMesh.colors = colors;
                SaveMesh();
            }
        }
        public void Flash(Color flashColor, float fadeTime, Color? endColor = null)
        {
            // A zero fade time does nothing, and an inactive object cannot start a coroutine.
            if (fadeTime == 0)
            {
                return;
            }
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            StartCoroutine(FlashCo(flashColor, fadeTime, endColor));
        }
        private IEnumerator FlashCo(Color flashColor, float fadeTime, Color? endColor)
        {
            // An explicit end color becomes the restore target; otherwise start colors are
            // captured only if no effect already holds the corners.
            if (endColor != null)
            {
                startTL = endColor.Value;
                startTR = endColor.Value;
                startBL = endColor.Value;
                startBR = endColor.Value;
            }
            else if (!flashing && !blinking)
            {
                startTL = tlColor;
                startTR = trColor;
                startBL = blColor;
                startBR = brColor;
            }

            flashing = true;
            flashId++;
            int id = flashId;

            tlColor = flashColor;
            trColor = flashColor;
            blColor = flashColor;
            brColor = flashColor;
            RebuildColors();

            // The full flash color holds for one frame before fading; a newer flash started in the
            // meantime ends this one.
            yield return null;

            if (id != flashId)
            {
                yield break;
            }

            float t = 0;
            while (t < fadeTime)
            {
                // Fading runs on World.deltaTime, and SmoothOut shapes the 0 to 1 progress before
                // the lerp toward the start colors.
                t += World.deltaTime;
                float f = Vo.VoHelp.SmoothOut(Mathf.Clamp01(t / fadeTime));

                tlColor = Color.Lerp(flashColor, startTL, f);
                trColor = Color.Lerp(flashColor, startTR, f);
                blColor = Color.Lerp(flashColor, startBL, f);
                brColor = Color.Lerp(flashColor, startBR, f);
                RebuildColors();

                yield return null;

                if (id != flashId)
                {
                    yield break;
                }
            }

            // Cleared only when the fade completes; a cancelled flash leaves the flag to the newer
            // flash.
            flashing = false;
        }

        #region Blink

        public void StartBlink(Color blinkColor)
        {
            StartCoroutine(BlinkCo(blinkColor));
        }
        private IEnumerator BlinkCo(Color blinkColor)
        {
            // A blink started during another effect keeps the start colors already saved.
            if (!blinking && !flashing)
            {
                startTL = tlColor;
                startTR = trColor;
                startBL = blColor;
                startBR = brColor;
            }
            blinking = true;
            blinkId++;
            int id = blinkId;

            bool blinkOn = false;
            do
            {
                blinkOn = !blinkOn;

                // On phases move each corner a quarter of the way to blinkColor; off phases
                // restore the start color.
                tlColor = blinkOn ? Color.Lerp(startTL, blinkColor, 0.25f) : startTL;
                trColor = blinkOn ? Color.Lerp(startTR, blinkColor, 0.25f) : startTR;
                blColor = blinkOn ? Color.Lerp(startBL, blinkColor, 0.25f) : startBL;
                brColor = blinkOn ? Color.Lerp(startBR, blinkColor, 0.25f) : startBR;
                RebuildColors();

                // Both phases last 0.75 s. The loop ends when blinkId changes, which is checked
                // after each wait, so a stopped blink writes no more colors.
                yield return new WaitForSeconds(blinkOn ? 0.75f : 0.75f);
            } while (id == blinkId);
        }
        public void StopBlink()
        {
            if (!blinking)
            {
                return;
            }
            // The new id ends the running blink loop after its current wait.
            blinkId++;
            blinking = false;
            // During a flash the corners are left to it, since the flash fades back to the same
            // start colors.
            if (!flashing)
            {
                tlColor = startTL;
                trColor = startTR;
                blColor = startBL;
                brColor = startBR;
                RebuildColors();
            }
        }

        #endregion
    }

}
