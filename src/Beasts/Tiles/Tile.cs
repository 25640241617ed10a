/*
 * A beast tile made of an inner mesh and an optional outer mesh, with its own 2D collider for
 * overlap queries. It keeps the two meshes in a fixed draw order, lets callers swap the inner
 * material and restore the original, and runs a colour flash through a shared
 * MaterialPropertyBlock whose completion is reported by a promise. Hide and Show toggle only the
 * mesh objects and raise onHide and onShow, while collision is switched separately.
 * GetEntityOverlaps returns the entities whose colliders touch this tile, one per linked group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RSG;
using UnityEngine;
using UnityEngine.Serialization;
using Vo;

namespace BeastBreaker.Beasts.Tiles
{
    [RequireComponent(typeof(TileShape))]
    [DisallowMultipleComponent]
    [SelectionBase]
    public class Tile : VoBehaviour
    {
        public  Action             onHide;
        public  Action             onShow;


        public  Collider2D         collider          { get; private set; }
        public  bool               hasOuterTile      => outerTile != null;

        [RequireReference]
        public  MeshGenerator      innerTile;
        public  MeshGenerator      outerTile;

        [SerializeField]
        private int                _orderInLayer;
        public  int                orderInLayer
        {
            // The getter reads the inner renderer rather than _orderInLayer. Example: setting 5
            // puts the inner mesh at 6 and the outer at 5, so the inner draws above the outer and
            // the getter returns 5.
            get { return innerTile.renderOrder.orderInLayer - 1; }
            set 
            {
                _orderInLayer = value;
                innerTile.renderOrder.orderInLayer = value + 1; 
                
                if (hasOuterTile)
                {
                    outerTile.renderOrder.orderInLayer = value;
                }
            }
        }

        public bool isGrindableSurface;

        private MaterialPropertyBlock _matBlock;
        public MaterialPropertyBlock matBlock 
        {
            get 
            {
                if (_matBlock == null)
                {
                    _matBlock = new MaterialPropertyBlock();
                }
                return _matBlock;
            }
        }

        private Material baseMaterial;

        private Promise flashPromise;
        private int animId;

        

        private void Awake()
        {
            collider = GetComponent<Collider2D>();

            if (collider == null)
            {
                Debug.LogError("Tile does not have collider!");
            }
        }
        
        private void OnValidate()
        {
            // Runs only in the editor outside play mode, pushing the serialized order onto the
            // renderers after inspector edits.
            if (Application.isPlaying) return;
            if (innerTile == null) return;

            orderInLayer = _orderInLayer;
        }

        private void OnDisable()
        {
            // A pending flash is resolved here so callers waiting on its promise continue when the
            // tile is disabled.
            if (flashPromise != null && flashPromise.IsPending())
            {
                flashPromise.Resolve();
            }
        }

        public void     OverrideMaterial(Material material)
        {
            // The original shared material is captured only on the first override, so later
            // overrides and ResetMaterial still return to it; assigning material gives the
            // renderer its own instance.
            if (baseMaterial == null)
            {
                baseMaterial = innerTile.meshRenderer.sharedMaterial;
            }

            innerTile.meshRenderer.material = material;
        }

        public void     ResetMaterial()
        {
            if (baseMaterial == null)
            {
                return;
            }

            innerTile.meshRenderer.material = baseMaterial;
        }

        public void     ApplyMaterialBlock()
        {
            MeshRenderer meshRenderer = innerTile.meshRenderer;
            if (meshRenderer == null)
            {
                // Falls back to the renderer component on the inner tile's object when the
                // property is unset.
                meshRenderer = innerTile.GetComponent<MeshRenderer>();
            }
            meshRenderer.SetPropertyBlock(matBlock);
        }

        public IPromise Flash(Color flashColor, float fadeTime, float endAlpha = 1)
        {
            if (!this.isActiveAndEnabled)
            {
                // An inactive tile cannot run the coroutine, so callers get an already resolved
                // promise and no colour change.
                return Promise.Resolved(); 
            }

            if (flashPromise != null && flashPromise.IsPending())
            {
                // Resolving the previous promise releases its waiters; its coroutine then exits at
                // its next animId check.
                flashPromise.Resolve();
            }

            matBlock.SetColor("AddColor", flashColor);
            ApplyMaterialBlock();

            // The promise is assigned before StartCoroutine, so a fade that ends at once still
            // resolves it.
            flashPromise = new Promise();
            StartCoroutine(FlashCo(flashColor, fadeTime, endAlpha));

            return flashPromise;
        }

        private System.Collections.IEnumerator FlashCo(Color flashColor, float fadeTime, float endAlpha)
        {
            animId++;
            int id = animId;

            // Alpha always fades from 1, whatever its current value. Example: fadeTime 0.4 and
            // endAlpha 0 give percent 0.25 at 0.1 seconds, so Alpha is 0.75 and the added colour
            // is three quarters of flashColor.
            float startAlpha = 1;
            float t = 0f;
            while (t < fadeTime)
            {
                t += Time.deltaTime;
                float percent = Mathf.Clamp01(t / fadeTime);

                matBlock.SetColor("AddColor", Color.Lerp(flashColor, Color.clear, percent));
                matBlock.SetFloat("Alpha", Mathf.Lerp(startAlpha, endAlpha, percent));
                ApplyMaterialBlock();

                yield return null;

                // Checked after each yield so a superseded coroutine neither writes the block
                // again nor resolves the newer promise.
                if (id != animId)
                {
                    yield break;
                }
            }

            if (flashPromise != null && flashPromise.IsPending())
            {
                flashPromise.Resolve();
            }
        }
        
        public void ClearFlash()
        {
            // Only the added colour is cleared; the Alpha value left by a flash stays.
            matBlock.SetColor("AddColor", Color.clear);
            ApplyMaterialBlock();
        }

        public void     DisableCollision()
        {
            collider.enabled = false;
        }
        
        public void     EnableCollision()
        {
            collider.enabled = true;
        }

        public void     Hide()
        {
            // The tile's own object stays active, so its collider keeps taking part in overlaps
            // unless DisableCollision is called.
            innerTile.gameObject.SetActive(false);
            outerTile?.gameObject.SetActive(false);

            onHide?.Invoke();
        }

        public void     Show()
        {
            innerTile.gameObject.SetActive(true);
            outerTile?.gameObject.SetActive(true);

            onShow?.Invoke();
        }

        public List<Entity>         GetEntityOverlaps(LayerMask layerMask, EntityTeam excludeTeam)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Trying to get collider overlaps from " + name + ", but this gameobject is inactive", this);
            }

            List<Entity> entities = new List<Entity>(); 

            ContactFilter2D contactFilter;
            contactFilter = new ContactFilter2D();
            contactFilter.SetLayerMask(layerMask);
            contactFilter.useLayerMask = true;
            // At most 32 colliders are collected; any beyond that are not reported.
            Collider2D[] results = new Collider2D[32];
            int numResults = Physics2D.OverlapCollider(collider, contactFilter, results);

            for (int i = 0; i < numResults; i++)
            {
                Entity entity = results[i].gameObject.GetComponent<Entity>();
                // Colliders without an Entity on the same object, or belonging to the excluded
                // team, are skipped.
                if (entity == null || entity.team == excludeTeam)
                {
                    continue;
                }
                
                // Prevent duplicate entities from showing up in the list.
                // an entity can have multiple colliders, which causes duplicate entities to be found by OverlapCollider
                bool duplicate = false;
                foreach (Entity existingEntity in entities)
                {
                    // The first entity found from a linked group is the one kept.
                    if (Entity.IsLinked(entity, existingEntity))
                    {
                        duplicate = true;
                        break;
                    }
                }

                if (!duplicate)
                {
                    entities.Add(entity);
                }
            }

            return entities;
        }

    }
}
