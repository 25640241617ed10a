/*
 * Base for beast parts, whose object also needs an Entity, a Tile and a 2D collider. Reset adds a
 * tile flash component and stamps the subclass's layer and tag onto the object. Awake caches the
 * entity, the tile and the Beast found at or above the object, and subclasses read these after
 * calling base.Awake.
 */
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Rendering;
using UnityEngine;
using Vo;

namespace BeastBreaker.Beasts.Parts
{
    [RequireComponent(typeof(Entity))]
    [RequireComponent(typeof(Tile))]
    [RequireComponent(typeof(Collider2D))]
    public abstract class BeastPart : VoBehaviour
    {
        public Entity entity { get; private set; }
        public Tile tile { get; private set; }
        public Beast beast { get; private set; }

        protected abstract string tag { get; }
        protected abstract GameLayer layer { get; }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor, so the layer and
        /// tag are stored on the object.
        /// </summary>
        protected virtual void Reset()
        {
            gameObject.AddComponent<EntityTileFlash>();

            // GameLayer values are cast straight to Unity layer indices.
            gameObject.layer = (int)layer;
            gameObject.tag = tag;
        }

        protected virtual void Awake()
        {
            entity = GetComponent<Entity>();
            tile = GetComponent<Tile>();
            // Stays null when no ancestor has a Beast, which is why subclasses test beast before
            // using it.
            beast = GetComponentInParent<Beast>();
        }
    }
}
