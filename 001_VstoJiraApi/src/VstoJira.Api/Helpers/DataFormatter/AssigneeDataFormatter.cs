/*
 * Formats assignee cells as Excel text ("@") and passes values through as strings, reading blank
 * input as null; the field is wrapped by account id while the value itself is sent unwrapped.
 */
using VstoJira.Api.Interface;
using dotNETApiForJiraLib.Jira.CreateData;

namespace VstoJira.Api.Helpers.DataFormatter
{
    class AssigneeDataFormatter : IDataFormatter
    {
        public string ConvertToString(object value)
        {
            if (value == null) return null;
            return value.ToString();
        }

        public object ExcelFormat => "@";

        public object ConvertFromString(string value)
        {
            if (!string.IsNullOrWhiteSpace(value)) return value;
            return null;
        }
        public CreateIssue.WrapMode FieldWrapMode => CreateIssue.WrapMode.AccountId;
        public CreateIssue.WrapMode ValueWrapMode => CreateIssue.WrapMode.None;
    }
}
