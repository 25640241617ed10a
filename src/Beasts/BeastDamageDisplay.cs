/*
 * Shows a damage number on a beast, kept upright each frame.
 */
using BeastBreaker.Resources;
using TMPro;
using UnityEngine;

namespace BeastBreaker.Beasts
{
    [SelectionBase]
    public class BeastDamageDisplay : MonoBehaviour
    {
        public TMP_Text text;

        private void Update()
        {
            transform.up = Vector3.up;
        }

        public void UpdateDisplay(int damageAmnt)
        {
            // Positive amounts show as a loss and all others as a gain: 5 gives "-5", -3 gives
            // "+3", and 0 gives "+0".
            if (damageAmnt > 0)
            {
                text.text = $"-{damageAmnt}";
            }
            else
            {
                text.text = $"+{Mathf.Abs(damageAmnt)}";
            }
            
        }
    }
}
