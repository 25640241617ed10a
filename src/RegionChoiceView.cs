/*
 * Renders a choice's header and one spawned button per option, forwarding any option click through
 * onClickOption.
 */
using System;
using TMPro;
using UnityEngine;

public class RegionChoiceView : MonoBehaviour
{
    public Action<RegionChoice.Option> onClickOption;

    public TMP_Text headerField;
    public PrefabPool optionPool;

    public void ShowChoice(RegionChoice choice)
    {
        headerField.text = choice.headerText;

        optionPool.DespawnAll();

        foreach (var option in choice.options)
        {
            var button = optionPool.Spawn<RegionChoiceOptionView>();
            button.ShowOption(option);
            // Assigned rather than added, so a reused button keeps a single handler.
            button.onClick = OnOptionClick;
        }
    }

    void OnOptionClick(RegionChoice.Option option)
    {
        onClickOption?.Invoke(option);
    }
}
