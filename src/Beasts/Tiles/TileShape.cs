/*
 * Abstract tile outline: subclasses supply a local path, and this class maps it to world space.
 * Mortar-based inner and outer outlines and a mortar-grown polygon collider are all built from
 * that path.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Vo;

namespace BeastBreaker.Beasts.Tiles
{
    [DisallowMultipleComponent]
    public abstract class TileShape : MonoBehaviour
    {
        public float mortarSize = 8f;
        public ClipperLib.JoinType cornerType = ClipperLib.JoinType.jtRound;

        /// <summary>
        /// Adding a Tile component locks the shape, and the outline gizmo is drawn only while no
        /// Tile is present.
        /// </summary>
        public bool canEdit
        {
            get { return GetComponent<Tile>() == null; } // Open to changes only if there's no tile script
        }

        public abstract List<Vector2> GetLocalPath();

        public virtual List<Vector2> GetPath()
        {
            return VoHelp2D.LocalToGlobal(GetLocalPath(), transform);
        }

        public virtual Vector2 GetCenter()
        {
            return transform.position;
        }



        /// <summary>
        /// Subclasses override this to check that their sizes are usable, and the base shape
        /// reports false.
        /// </summary>
        public virtual bool isValid => false;

        private const float kArcTolerance = 3000f;
        public virtual List<Vector2> GetInnerOutline()
        {
            // The world path is shrunk by mortarSize, and the result is converted back into this
            // transform's local space.
            return VoHelp2D.GlobalToLocal(VoHelp2D.ExpandShape(GetPath(), -mortarSize, kArcTolerance, cornerType), transform);
        }


        public virtual List<Vector2> GetOuterOutline()
        {
            return VoHelp2D.GlobalToLocal(VoHelp2D.ExpandShape(GetPath(), mortarSize, kArcTolerance, cornerType), transform);
        }

        private const float kArcToleranceCollider = 10000f; // Very high quality for collider
        public virtual Collider2D CreateCollider()
        {
            // The collider uses the local path directly, grown by the full mortarSize, with a
            // higher arc tolerance than the mesh outlines use.
            var path = VoHelp2D.ExpandShape(GetLocalPath(), mortarSize, kArcToleranceCollider, cornerType);
            var result = gameObject.AddComponent<PolygonCollider2D>();
            result.SetPath(0, path.ToArray());
            return result;
        }

        public virtual void OnDrawGizmos()
        {
            if (!canEdit)
            {
                return;
            }

            Gizmos.color = Color.white;
            VoHelp2D.DrawPathGizmos(GetPath(), true);
        }
    }
}
