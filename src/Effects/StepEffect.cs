/*
 * Fades a step sprite out over 0.75 seconds and then destroys its GameObject. Alpha is recomputed
 * every frame from the remaining fraction, shaped by VoHelp.SmoothIn and scaled to at most 0.3.
 */
using System.Collections;
using BeastBreaker.Player.Ability;
using UnityEngine;
using Vo;

namespace BeastBreaker.Effects
{
    public class StepEffect : MonoBehaviour
    {
        public SpriteRenderer stepSprite;

        #region Unity

        private void Start()
        {
            StartCoroutine(DieCo());
        }

        #endregion

        private IEnumerator DieCo()
        {
            var fadeTime = .75f;
            var t = 0f;

            while (t < fadeTime)
            {
                t += Time.deltaTime;

                var progress = Mathf.Clamp01(t / fadeTime);

                stepSprite.color = stepSprite.color.HardAlpha(VoHelp.SmoothIn(1f - progress) * .3f);

                yield return null;
            }
            
            Destroy(gameObject);
        }
    }
}
