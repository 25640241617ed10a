using RSG;
using UnityEngine;
using BeastBreaker;

/// <summary>
/// Shows dialogs and counts how many are open so nested ones keep the panel up.
/// </summary>
public class RegionChoiceViewController : MonoBehaviour
{
    public RegionChoiceView view;

    Promise choicePromise;
    int choiceDepth = 0;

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
        choiceDepth++;
        gameObject.SetActive(true);
        view.ShowChoice(choice);
        // Each call replaces the stored promise, so with nested dialogs only the newest one
        // resolves.
        choicePromise = new Promise();
        return choicePromise;
    }

    void OnClickOption(RegionChoice.Option option)
    {
        if(option.doesEndChoice)
        {
            // Closing options are queued on the reaction tree; the promise resolves right away,
            // before the callback runs.
            VoSingleton<ReactionTree>.I.Add(option.callback, "RegionChoice: Select Option");
            choicePromise.Resolve();
            choiceDepth--;
            gameObject.SetActive(choiceDepth > 0);
        }
        else
        {
            // Non-closing options run at once; errors are only logged.
            option.callback().Catch(e => Debug.LogError(e));
        }
    }
}
