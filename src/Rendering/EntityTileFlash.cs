/*
 * Drives a tile's visuals from its entity's damage, death and resurrect events, subscribing on
 * Awake and unsubscribing on OnDestroy. Death hides the tile after a 0.2 s delay tracked by
 * animId. Resurrecting bumps animId, so a pending hide is dropped.
 */
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Records;
using System.Collections;
using UnityEngine;
using Vo;

namespace BeastBreaker.Rendering
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Entity))]
    [RequireComponent(typeof(Tile))]
    public class EntityTileFlash : MonoBehaviour
    {
        public Entity entity { get; private set; }
        public Tile tile { get; private set; }

        // Internal
        private int animId;

        private void Awake()
        {
            entity = GetComponent<Entity>();
            tile = GetComponent<Tile>();

            entity.onDamaged += OnDamaged;
            entity.onDie += OnDie;
            entity.onResurrect += OnResurrect;
        }

        private void OnDestroy()
        {
            entity.onDamaged -= OnDamaged;
            entity.onDie -= OnDie;
            entity.onResurrect -= OnResurrect;
        }
        private void OnDamaged(DamageRecord damage)
        {
            // Cores flash full white; other entities get white scaled by half, which also halves
            // its alpha.
            Color flashColor = entity.isBeastCore ? Color.white : Color.white * 0.5f;
            tile.Flash(flashColor, 0.2f, 1f);
        }
        private void OnDie(DeathRecord death)
        {
            // Collision goes off right away, while the tile stays visible until DieCo hides it.
            tile.DisableCollision();
            tile.Flash(Color.white.Alpha(0.35f), 0.2f, 1f);
            StartCoroutine(DieCo());
        }
        private void OnResurrect()
        {
            tile.EnableCollision();
            tile.Show();
            tile.ClearFlash();
            animId += 1;
        }

        private IEnumerator DieCo()
        {
            animId++;
            int id = animId;
            yield return new WaitForSeconds(0.2f);
            // A resurrect or a newer death during the wait changes animId and skips this hide.
            if (id != animId)
            {
                yield break;
            }
            tile.Hide();
        }
    }
}
