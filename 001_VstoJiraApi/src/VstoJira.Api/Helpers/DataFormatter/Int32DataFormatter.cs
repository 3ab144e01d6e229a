/*
 * Parses cell text into a 32-bit integer, and writes any non-null value back with its own
 * ToString, so the cell gets the current culture's default number text.
 */
using System;
using VstoJira.Api.Exceptions;
using VstoJira.Api.Interface;
using dotNETApiForJiraLib.Jira.CreateData;

namespace VstoJira.Api.Helpers.DataFormatter
{
    public class Int32DataFormatter : IDataFormatter
    {
        public string ConvertToString(object value)
        {
            if (value == null)
                return null;

            return value.ToString();
        }

        public object ExcelFormat
        {
            get { return DataFormatPredefined.FormatNumber; }
        }

        public object ConvertFromString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            Int32 result;
            // Parsing fails and throws for text with a fraction or outside the Int32 range. For
            // example, "3000000000" exceeds 2147483647. Null or empty text returns null before
            // parsing is tried.
            if (!Int32.TryParse(value, out result))
                throw UnableToParseFieldException.Get("Value {0} is not a valid number", value);

            return result;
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
