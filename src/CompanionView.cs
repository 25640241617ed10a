/*
 * Companion panel with two modes, a list of companion buttons and a prompt for the selected one,
 * each shown by switching its own object group on and the other off. Button clicks and the cancel
 * button are only forwarded through its actions; it holds no selection itself.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CompanionView : MonoBehaviour
{
    public Action<Companion> onClickCompanion;
    public Action onClickCancel;
    public PrefabPool buttonPool;
    public GameObject[] choiceObjects;
    public GameObject[] promptObjects;
    public TMP_Text promptHeader;
    public TMP_Text promptField;
    public Button cancelButton;

    private void OnEnable()
    {
        cancelButton.onClick.AddListener(OnClickCancel);
    }

    private void OnDisable()
    {
        cancelButton.onClick.RemoveListener(OnClickCancel);
    }

    public void ShowCompanions(List<Companion> companions)
    {
        foreach (var go in choiceObjects) go.SetActive(true);
        foreach (var go in promptObjects) go.SetActive(false);

        // Clears the previous buttons first, so a redraw replaces the list rather than adding to
        // it.
        buttonPool.DespawnAll();

        foreach (var companion in companions)
        {
            var button = buttonPool.Spawn<CompanionButtonView>();
            button.ShowCompanion(companion);
            // Assigned with = rather than +=, so if the pool hands back a button used before, it
            // still holds only this handler.
            button.onClick = OnCompanionClick;
        }
    }

    public void ShowPrompt(Companion companion)
    {
        foreach (var go in promptObjects) go.SetActive(true);
        foreach (var go in choiceObjects) go.SetActive(false);

        // The prompt mode shows no buttons, so any left from the list are despawned.
        buttonPool.DespawnAll();

        promptHeader.text = companion.definition.displayName;
        promptField.text = companion.definition.placementHint;
    }

    void OnCompanionClick(Companion companion)
    {
        onClickCompanion?.Invoke(companion);
    }

    void OnClickCancel()
    {
        onClickCancel?.Invoke();
    }
}
