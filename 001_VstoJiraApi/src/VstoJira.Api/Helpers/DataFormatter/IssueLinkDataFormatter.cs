/*
 * Converts issue-link cells between "relationship:key" lines and link dictionaries. Reading text
 * yields one dictionary per entry, using the "tag.issueTypeName" and "tag.issueKey" paths. Writing
 * reads either such tag entries or server link data, preferring the inward side, then the outward
 * side, then the tag. ConvertFieldValueToString does the same over a FieldComplexValue using
 * "issuelinks."-prefixed paths and can append each link's id. CreateResultString builds the
 * newline-separated text for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using dotNETApiForJiraLib.Jira.Data;
using VstoJira.Api.Extentions;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers.DataFormatter
{
    public class IssueLinkDataFormatter : IDataFormatter
    {
        public object ConvertFromString(string value)
        {
            if (value == null)
                return null;

            List<Dictionary<string, object>> issueLinkList = new List<Dictionary<string, object>>();
            // Entries are split on CR, LF and comma, so "blocks:ABC-1, relates to:ABC-2" gives two
            // links. An empty string gives an empty list, not null.
            foreach (string link in value.Split(new[] { '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var issueLink = new Dictionary<string, object>();
                // Only exactly two parts give a typed link: "blocks: ABC-1" yields type "blocks"
                // and key "ABC-1". "blocks:" keeps one part and "a:b:c" keeps three, so both fall
                // through and the whole trimmed entry is stored as a key.
                var linkParts = link.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                if (linkParts.Length == 2)
                {
                    var issueTypeName = linkParts[0].Trim();
                    var issueKey = linkParts[1].Trim();

                    if (!string.IsNullOrEmpty(issueTypeName) && !string.IsNullOrEmpty(issueKey))
                    {
                        issueLink.SetValue("tag.issueTypeName", issueTypeName);
                        issueLink.SetValue("tag.issueKey", issueKey);
                        issueLinkList.Add(issueLink);
                    }
                }
                else if (!string.IsNullOrWhiteSpace(link))
                {
                    issueLink.SetValue("tag.issueKey", link.Trim());
                    issueLinkList.Add(issueLink);
                }
            }

            return issueLinkList;
        }

        public object ExcelFormat
        {
            get { return "@"; }
        }

        public string ConvertToString(object value)
        {
            var fieldValue = value as FieldValue;
            if (fieldValue != null)
            {
                return ConvertFieldValueToString(fieldValue);
            }

            // Any other non-enumerable value gives null. Each element of an enumerable is cast to
            // Dictionary<string, object>, and an element of another type makes the loop throw.
            var list = value as IEnumerable;
            if (list == null)
                return null;

            var result = new List<string>();
            foreach (Dictionary<string, object> issueLink in list)
            {
                // The type name is read together with its key, so when the inward key is empty the
                // inward name is replaced too. An entry is written only when both a name and a key
                // are found.
                string t = (string)issueLink.GetValue("type.inward");
                string issueKey = (string)issueLink.GetValue("inwardIssue.key");

                if (string.IsNullOrEmpty(issueKey))
                {
                    t = (string)issueLink.GetValue("type.outward");
                    issueKey = (string)issueLink.GetValue("outwardIssue.key");
                }

                if (string.IsNullOrEmpty(issueKey))
                {
                    t = (string)issueLink.GetValue("tag.issueTypeName");
                    issueKey = (string)issueLink.GetValue("tag.issueKey");
                }

                if (!string.IsNullOrEmpty(issueKey) && !string.IsNullOrEmpty(t))
                    result.Add($"{t}:{issueKey}");
            }

            if (result.Count == 0)
                return null;

            return string.Join("\n", result);

        }

        /// <summary>
        /// The links of a sheet row or of a server issue as text, one "relationship:key" a line.
        /// </summary>
        public static string ConvertIssueLinkValuesToString(object value)
        {
            return new IssueLinkDataFormatter().ConvertToString(value);
        }

        public enum WithLinkId { Yes, No }

        /// <summary>
        /// Any FieldValue that is not a FieldComplexValue gives null. So does a complex value whose
        /// sub-values yield no complete link.
        /// </summary>
        public static string ConvertFieldValueToString(FieldValue fieldValue, WithLinkId id = WithLinkId.No)
        {
            if (fieldValue is FieldComplexValue)
            {
                FieldComplexValue fieldComplexValue = (FieldComplexValue)fieldValue;

                var result = new StringBuilder();
                foreach (FieldValue subfield in fieldComplexValue.Values)
                {
                    string t = FieldPathExtract.Extract(subfield, "issuelinks.type.inward") as string;
                    string issueKey = FieldPathExtract.Extract(subfield, "issuelinks.inwardIssue.key") as string;

                    if (string.IsNullOrEmpty(issueKey))
                    {
                        t = FieldPathExtract.Extract(subfield, "issuelinks.type.outward") as string;
                        issueKey = FieldPathExtract.Extract(subfield, "issuelinks.outwardIssue.key") as string;
                    }

                    if (string.IsNullOrEmpty(issueKey))
                    {
                        t = FieldPathExtract.Extract(subfield, "issuelinks.tag.issueTypeName") as string;
                        issueKey = FieldPathExtract.Extract(subfield, "issuelinks.tag.issueKey") as string;
                    }

                    result = CreateResultString(issueKey, t, result, id, subfield);
                }

                if (result.Length == 0)
                    return null;

                return result.ToString();
            }

            return null;
        }

        private static StringBuilder CreateResultString(string issueKey, string t, StringBuilder result, WithLinkId id, FieldValue subfield)
        {
            // Lines are joined by appending "\n" before every line after the first. With
            // WithLinkId.Yes, a link with id 10 becomes "blocks:ABC-1:10". An id that is missing
            // or not a string leaves a trailing colon.
            if (!string.IsNullOrEmpty(issueKey) && !string.IsNullOrEmpty(t))
            {
                if (result.Length > 0)
                    result.Append("\n");
                result.AppendFormat("{0}:{1}", t, issueKey);
                if (id == WithLinkId.Yes)
                {
                    string issueLinkId = FieldPathExtract.Extract(subfield, "issuelinks.id") as string ?? string.Empty;
                    result.AppendFormat(":{0}", issueLinkId);
                }
            }
            return result;
        }

        public dotNETApiForJiraLib.Jira.CreateData.CreateIssue.WrapMode FieldWrapMode
        {
            get
            {
                return dotNETApiForJiraLib.Jira.CreateData.CreateIssue.WrapMode.None;
            }
        }

        public dotNETApiForJiraLib.Jira.CreateData.CreateIssue.WrapMode ValueWrapMode
        {
            get
            {
                return dotNETApiForJiraLib.Jira.CreateData.CreateIssue.WrapMode.None;
            }
        }
    }
}
