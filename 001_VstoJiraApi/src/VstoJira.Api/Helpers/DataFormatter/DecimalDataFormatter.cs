/*
 * Parses cell text into a decimal and writes values back with their default ToString. The class
 * has no access modifier, so it is internal to its assembly.
 */
using VstoJira.Api.Exceptions;
using VstoJira.Api.Interface;
using dotNETApiForJiraLib.Jira.CreateData;

namespace VstoJira.Api.Helpers.DataFormatter
{
    class DecimalDataFormatter : IDataFormatter
    {
        public object ConvertFromString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            decimal result;
            // Uses the current culture for separators. Null or empty text returns null, while text
            // that is not a number throws UnableToParseFieldException with the value in the
            // message.
            if (!decimal.TryParse(value, out result))
                throw UnableToParseFieldException.Get("Value {0} is not a valid decimal", value);

            return result;
        }

        public object ExcelFormat
        {
            get { return DataFormatPredefined.FormatDecimal; }
        }

        public string ConvertToString(object value)
        {
            if (value == null)
                return null;

            return value.ToString();
        }

        public CreateIssue.WrapMode FieldWrapMode
        {
            get { return CreateIssue.WrapMode.None; }
        }

        public CreateIssue.WrapMode ValueWrapMode
        {
            get { return CreateIssue.WrapMode.None; }
        }
    }
}
