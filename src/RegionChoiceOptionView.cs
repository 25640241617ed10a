/*
 * A single option button that shows the option's text and hands that option to onClick when
 * pressed.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RegionChoiceOptionView : MonoBehaviour
{
    public Action<RegionChoice.Option> onClick;

    public TMP_Text textField;
    public Button button;

    private RegionChoice.Option option;

    /// <summary>
    /// Adding and removing follow the enable state, so the button holds one listener while active.
    /// </summary>
    private void OnEnable()
    {
        button.onClick.AddListener(OnClick);
    }

    private void OnDisable()
    {
        button.onClick.RemoveListener(OnClick);
    }

    public void ShowOption(RegionChoice.Option option)
    {
        this.option = option;
        textField.text = option.displayText;
    }

    void OnClick()
    {
        onClick?.Invoke(option);
    }
}
