/*
 * Data for a dialog: a header and an ordered list of options. Each option has a label, a
 * promise-returning callback, and a flag for whether picking it closes the dialog.
 */
using RSG;
using System;
using System.Collections.Generic;

public class RegionChoice
{
    public class Option
    {
        public string displayText;
        public Func<IPromise> callback;
        public bool doesEndChoice;
    }

    public string headerText;
    public List<Option> options = new List<Option>();

    public RegionChoice(string headerText)
    {
        this.headerText = headerText;
    }

    /// <summary>
    /// Options close the dialog unless doesEndChoice is passed as false.
    /// </summary>
    public void AddOption(string displayText, Func<IPromise> callback, bool doesEndChoice = true)
    {
        Option op = new Option();
        op.displayText = displayText;
        op.callback = callback;
        op.doesEndChoice = doesEndChoice;
        options.Add(op);
    }
}
