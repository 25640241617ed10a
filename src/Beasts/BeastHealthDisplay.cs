/*
 * Shows a watched entity's health as text, refreshed by the health resource's onChangeAmount
 * event, and keeps the label upright and unmirrored.
 */
using BeastBreaker.Resources;
using TMPro;
using UnityEngine;

namespace BeastBreaker.Beasts
{
    [SelectionBase]
    public class BeastHealthDisplay : MonoBehaviour
    {
        public TMP_Text text;

        private Entity entity;

        public void WatchEntity(Entity entity)
        {
            this.entity = entity;

            
            entity.health.onChangeAmount += UpdateDisplay;

            UpdateDisplay();
        }

        public void StopWatchingEntity()
        {
            entity.health.onChangeAmount -= UpdateDisplay;
            entity = null;
        }

        private void Update()
        {
            transform.up = Vector3.up;

            Vector3 baseScale = transform.localScale;
            // Each axis takes the sign of the parent's world scale: with a parent at x = -2 and a
            // local x of 1, local x becomes -1 and the world x is +2, so the text never reads
            // mirrored.
            baseScale.x = Mathf.Abs(baseScale.x) * (transform.parent.lossyScale.x < 0 ? -1 : 1);
            baseScale.y = Mathf.Abs(baseScale.y) * (transform.parent.lossyScale.y < 0 ? -1 : 1);
            transform.localScale = baseScale;
        }

        private void UpdateDisplay(ResourceChangeRecord record = null)
        {
            // Health at or below zero shows as 0, so -4 reads "0".
            if (entity.health.amount > 0)
            {
                text.text = entity.health.amount.ToString();
            }
            else
            {
                text.text = 0.ToString();
            }
        }
    }
}
