/*
 * Two small display components for stats. StatDefView shows a definition's name and color, or
 * hides itself when given null. StatView shows a stat's value and refreshes on every change of its
 * resource until it is destroyed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using BeastBreaker.Resources;

namespace BeastBreaker.Prototype
{
    public class StatDefView : MonoBehaviour
    {
        public TMP_Text nameField;
        public Image bg;

        public void SetDef (StatDefinition def)
        {
            if (def == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            nameField.text = def.name;
            bg.color = def.color;
        }
    }

    public class StatView : MonoBehaviour
    {
        public TMP_Text valueText;

        Stat stat;
        bool alwaysShow;

        public void SetStat (Stat stat, bool alwaysShow)
        {
            this.stat = stat;
            this.alwaysShow = alwaysShow;

            // Subscribes on each call, while OnDestroy unhooks only the stat that was set last.
            stat.value.onChangeAmount += OnChangeAmount;

            UpdateView();
        }

        void OnDestroy ()
        {
            if (stat == null) { return; }

            stat.value.onChangeAmount -= OnChangeAmount;
        }

        void OnChangeAmount (ResourceChangeRecord record)
        {
            UpdateView();
        }

        void UpdateView ()
        {
            // Stats with a max show as amount/max, e.g. 7/10; others show the bare amount.
            valueText.text = stat.def.hasMax ?
                $"{stat.value.amount}/{stat.value.max}" :
                $"{stat.value.amount}";

            // Unless alwaysShow is set, the view hides while the value is zero and shows again
            // once it changes.
            if (!alwaysShow)
            {
                gameObject.SetActive(stat.value != 0);
            }
        }
    }
}
