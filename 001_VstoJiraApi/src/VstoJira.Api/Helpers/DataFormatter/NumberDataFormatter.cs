/*
 * Converts number cells between Excel text and decimal, using the predefined number format and
 * sending both field and value unwrapped.
 */
using VstoJira.Api.Exceptions;
using VstoJira.Api.Interface;
using dotNETApiForJiraLib.Jira.CreateData;

namespace VstoJira.Api.Helpers.DataFormatter
{
    class NumberDataFormatter : IDataFormatter
    {
        public object ConvertFromString(string value)
        {
            // Null or empty text means no value; whitespace-only text is not caught here, fails
            // the decimal parse below and throws.
            if (string.IsNullOrEmpty(value))
                return null;
            if (!decimal.TryParse(value, out decimal result))
                throw UnableToParseFieldException.Get("Value {0} is not a valid decimal", value);

            return result;
        }

        public object ExcelFormat => DataFormatPredefined.FormatNumber;

        public string ConvertToString(object value)
        {
            if (value == null) return null;
            return value.ToString();
        }

        public CreateIssue.WrapMode FieldWrapMode => CreateIssue.WrapMode.None;
        public CreateIssue.WrapMode ValueWrapMode => CreateIssue.WrapMode.None;
    }
}
