/*
 * Renders a list of Jira web links as one cell of text with one link per line, and reads the cell
 * back as the raw string with blank meaning null; field and value are wrapped as key and value.
 */
using System.Collections.Generic;
using System.Text;
using VstoJira.Api.Interface;
using dotNETApiForJiraLib.Jira.CreateData;
using dotNETApiForJiraLib.Jira.Data;

namespace VstoJira.Api.Helpers.DataFormatter
{
    public class WebLinkDataFormatter : IDataFormatter
    {
        public string ConvertToString(object value)
        {
            if (value == null) return null;
            var values = (List<IssueWebLink>)value;
            int last = values.Count;
            var sb = new StringBuilder();
            for (int i = 0; i < last; i++)
            {
                var webLink = values[i];
                var isLastItem = i == last - 1;
                // Plain URLs, where title equals url, and Confluence wiki-page links are written
                // as the bare url; any other link uses the [Title|Url] form, e.g. title Docs and
                // url U give [Docs|U].
                var isWikiPage = webLink.Title == "Wiki Page" && webLink.Type == "com.atlassian.confluence";
                var isRawUrl = webLink.Title == webLink.Url;
                // The last link uses Append rather than AppendLine so the text has no trailing
                // newline.
                if (isLastItem)
                    sb.Append(!isRawUrl && !isWikiPage ? $"[{webLink.Title}|{webLink.Url}]" : webLink.Url ?? "");
                else
                    sb.AppendLine(!isRawUrl && !isWikiPage ? $"[{webLink.Title}|{webLink.Url}]" : webLink.Url ?? "");
            }
            return sb.ToString();
        }
        public object ExcelFormat => "@";
        public object ConvertFromString(string value)
        {
            if (!string.IsNullOrWhiteSpace(value)) return value;
            return null;
        }
        public CreateIssue.WrapMode FieldWrapMode => CreateIssue.WrapMode.Key;
        public CreateIssue.WrapMode ValueWrapMode => CreateIssue.WrapMode.Value;
    }
}
