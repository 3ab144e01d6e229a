/*
 * Passes project text through. Whitespace-only input gives null, other text is returned untrimmed,
 * and values are written back with ToString.
 */
using dotNETApiForJiraLib.Jira.CreateData;
using VstoJira.Api.Exceptions;
using VstoJira.Api.Extentions;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers.DataFormatter
{
    public class ProjectFormatter : IDataFormatter
    {
        public string ConvertToString(object value)
        {
            if (value == null)
                return null;
            return value.ToString();

        }

        public object ExcelFormat
        {
            get { return "@"; }
        }

        public object ConvertFromString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            return value;
        }

        /// <summary>
        /// Unlike most formatters here, this one wraps the field with WrapMode.Key and its value
        /// with WrapMode.Value. The cell format "@" keeps the column as text in Excel.
        /// </summary>
        public dotNETApiForJiraLib.Jira.CreateData.CreateIssue.WrapMode FieldWrapMode
        {
            get
            {
                return dotNETApiForJiraLib.Jira.CreateData.CreateIssue.WrapMode.Key;
            }
        }

        public dotNETApiForJiraLib.Jira.CreateData.CreateIssue.WrapMode ValueWrapMode
        {
            get
            {
                return dotNETApiForJiraLib.Jira.CreateData.CreateIssue.WrapMode.Value;
            }
        }
    }
}
