// Stands in for WPFAutoCompleteTextbox's FillAutoComleteEvent: the text typed so far, passed to
// FillAutoCompleteList.
using System;

namespace WPFAutoCompleteTextbox
{
    public class FillAutoComleteEvent : EventArgs
    {
        public FillAutoComleteEvent(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}
