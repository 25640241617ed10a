/*
 * Runs dialogs as a stack. ResolveChoice shows a choice and returns a promise that resolves once
 * one of its closing options is clicked. Closing the top dialog queues its callback, shows the one
 * beneath, and hides this object when none remain.
 */
using RSG;
using System.Collections.Generic;
using UnityEngine;
using BeastBreaker;

public class RegionChoiceViewController : MonoBehaviour
{
    public RegionChoiceView view;

    Stack<(RegionChoice choice, Promise promise)> openChoices = new Stack<(RegionChoice choice, Promise promise)>();

    private void OnEnable()
    {
        view.onClickOption += OnClickOption;
    }

    private void OnDisable()
    {
        view.onClickOption -= OnClickOption;
    }

    public IPromise ResolveChoice(RegionChoice choice)
    {
        gameObject.SetActive(true);
        view.ShowChoice(choice);
        // The newest dialog takes the clicks; closing it shows the one beneath again.
        openChoices.Push((choice, new Promise()));
        return openChoices.Peek().promise;
    }

    void OnClickOption(RegionChoice.Option option)
    {
        if(option.doesEndChoice)
        {
            // The callback is queued before the promise resolves, and the dialog closes whatever
            // the callback later does.
            VoSingleton<ReactionTree>.I.Add(option.callback, "RegionChoice: Select Option");
            var closedPromise = openChoices.Pop().promise;
            if (openChoices.Count > 0)
            {
                view.ShowChoice(openChoices.Peek().choice);
            }
            closedPromise.Resolve();
            gameObject.SetActive(openChoices.Count > 0);
        }
        else
        {
            // A non-closing option runs at once and leaves the dialog open; a rejection is only
            // logged.
            option.callback().Catch(e => Debug.LogError(e));
        }
    }
}
