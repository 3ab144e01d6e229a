/*
 * Carries the culture name passed to SwitchLanguage to the subscribers of the language-change
 * event.
 */
using System;

namespace VstoJira.Api.Helpers
{
    public class SwitchlanguageEventArgs : EventArgs
    {
        public SwitchlanguageEventArgs(string culture)
        {
            Culture = culture;
        }

        public string Culture { get; private set; }
    }
}
