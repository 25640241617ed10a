/*
 * Shows one companion as a button labelled with its display name. A used companion gets a disabled
 * button and a visible strikethrough, and clicks pass the shown companion to onClick.
 */
using BeastBreaker;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CompanionButtonView : MonoBehaviour
{
    public Action<Companion> onClick;

    public TMP_Text textField;
    public Button button;
    public GameObject strikethrough;

    Companion companion;

    /// <summary>
    /// Paired with the removal in OnDisable, so the button never holds a second listener across
    /// enable cycles.
    /// </summary>
    private void OnEnable()
    {
        button.onClick.AddListener(OnClick);
    }

    private void OnDisable()
    {
        button.onClick.RemoveListener(OnClick);
    }

    public void ShowCompanion(Companion companion)
    {
        this.companion = companion;
        textField.text = companion.definition.displayName;
        button.interactable = !companion.wasUsed;
        strikethrough.SetActive(companion.wasUsed);
    }

    void OnClick()
    {
        onClick?.Invoke(companion);
    }
}
