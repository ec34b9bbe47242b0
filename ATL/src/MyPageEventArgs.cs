/*
 * Carries an action string and its parameter with an event; the properties store any value without
 * checks, so both stay null when the parameterless constructor is used.
 */
using System;

public class MyPageEventArgs : EventArgs
{
    private string action;
    private string actionParam;

    public MyPageEventArgs(string Action, string ActionParam)
    {
        this.Action = Action;
        this.ActionParam = ActionParam;
    }

    public MyPageEventArgs()
    {
    }

    public string Action
    {
        get
        {
            return action;
        }
        set
        {
            action = value;
        }
    }

    public string ActionParam
    {
        get
        {
            return actionParam;
        }
        set
        {
            actionParam = value;
        }
    }
}
