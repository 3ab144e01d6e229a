/*
 * Carries the Key, KeyHtml, Img, Summary and SummaryText strings of an issue. The internal
 * constructor starts each at an empty string, never null, and only the library itself can set
 * them.
 */
using System;

namespace dotNETApiForJiraLib.Jira.Data
{
    public class IssueSummary
    {
        internal IssueSummary()
        {
            Key = String.Empty;
            KeyHtml = string.Empty;
            Img = string.Empty;
            Summary = string.Empty;
            SummaryText = string.Empty;
        }

        public string Key { get; internal set; }
        public string KeyHtml { get; internal set; }
        public string Img { get; internal set; }
        public string Summary { get; internal set; }
        public string SummaryText { get; internal set; }
    }
}
