/*
 * Rewrites |tag:address| markers in text into coloured TextMeshPro link tags. While the pointer is
 * over the text, it polls each frame for the link under the mouse and reports changes through
 * onPointerEnterLink, which gets the link ID, and onPointerExitLink. SetText is the entry point
 * for new text and clears any hovered link; the pointer leaving the text clears it too.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vo;

namespace BeastBreaker.UI
{
    public class HoverText : MonoBehaviour ,IPointerEnterHandler, IPointerExitHandler {

        public System.Action<string> onPointerEnterLink;
        public System.Action onPointerExitLink;
        
        public TextMeshProUGUI textField;

        /// <summary>
        /// Index into the text's link info for the link under the mouse, or -1 when there is none.
        /// </summary>
        int onLinkIndex = -1;

        bool isHovering;

        void Reset()
        {
            // Unity calls Reset when the component is added in the editor, filling textField from
            // the same object.
            textField = GetComponent<TextMeshProUGUI>();
        }

        void Update()
        {
            if (!isHovering) return;

            // FindIntersectingLink returns -1 when the mouse is over no link.
            int setLink = TMP_TextUtilities.FindIntersectingLink(textField, Input.mousePosition, null);
            SetLinkIndex(setLink);
        }

        /// <summary>
        /// Exit fires for the old link before enter fires for the new one, so moving straight
        /// between two links raises both; an unchanged index raises nothing.
        /// </summary>
        void SetLinkIndex(int setIndex)
        {
            if (setIndex == onLinkIndex) return;

            if (onLinkIndex != -1)
                onPointerExitLink?.Invoke();

            onLinkIndex = setIndex;

            if (onLinkIndex != -1)
            {
                var info = textField.textInfo.linkInfo[onLinkIndex];
                onPointerEnterLink?.Invoke(info.GetLinkID());
            }
        }

        public void SetText(string text)
        {
            textField.text = CreateLinks(text);
            // Link indices from the old text no longer apply, so the hovered link is cleared,
            // which fires exit if a link was set.
            SetLinkIndex(-1);
        }

        /// <summary>
        /// Example: "Use |S:Burn| now" gives tag S and address Burn. The marker becomes a colour
        /// tag using VisualSettings.I.hoverColor, wrapped around
        /// &lt;link="StatusEffects/Burn"&gt;Burn&lt;/link&gt;, so the link ID carries the path and
        /// the visible text is the address. At most 25 markers are converted. A missing closing bar
        /// or colon logs an error and returns the text converted so far; an unknown tag logs a
        /// warning and still converts, with an empty ID.
        /// </summary>
        string CreateLinks(string text)
        {
            int ctrl = 0;
            string ret = text;

            
            // The next search starts at i, inside the inserted tags, which hold no bar themselves.
            for (int i = ret.IndexOf('|'); i != -1 && ctrl < 25; i = ret.IndexOf('|', i), ctrl++)
            {
                //get section between first bar and next bar
                var nextBar = ret.IndexOf('|', i + 1);
                
                if (nextBar == -1)
                {
                    Debug.LogError("string has uneven number of | dividers " + text);
                    return ret;
                }

                int length = nextBar - (i + 1);
                string subString = ret.Substring(i + 1, length);

                int colon = subString.IndexOf(':');

                if (colon == -1)
                {
                    Debug.LogError("Trying to display link without proper address tag: " + subString);
                    return ret;
                }

                string tag = subString.Substring(0, colon);
                string linkAddress = subString.Substring(colon + 1);

                string link = "";
                switch (tag)
                {
                    case "P":
                        link = "PlayerAbilities/" + linkAddress;
                        break;
                    case "S":
                        link = "StatusEffects/" + linkAddress;
                        break;
                    case "W":
                        link = "SpawnEffects/" + linkAddress;
                        break;
                    default:
                        Debug.LogWarning("Unrecognized link tag! " + subString);
                        link = "";
                        break;
                }

                //remove link section deliniator
                ret = ret.Remove(i, length + 2);

                //string before |tag:linkAddress| + color and link tags + underlying text + cut dlineated string
                ret = ret.Insert(i, "<color=#" + VoHelp.ColorToHex(VisualSettings.I.hoverColor) + "><link=\"" + link + "\">" + linkAddress + "</link></color>");


            }

            return ret;
        }

        public void OnPointerEnter(PointerEventData pointerData)
        {
            isHovering = true;
        }

        public void OnPointerExit(PointerEventData pointerData)
        {
            isHovering = false;
            SetLinkIndex(-1);
        }
    }
}
