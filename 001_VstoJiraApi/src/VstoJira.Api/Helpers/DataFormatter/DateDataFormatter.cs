/*
 * Converts date cells. Text read from the sheet becomes a DateTime marked as local time, and a
 * value going back out is reparsed from its string form and written as a date only.
 */
using System;
using System.Globalization;
using VstoJira.Api.Exceptions;
using VstoJira.Api.Interface;
using dotNETApiForJiraLib.Jira.CreateData;

namespace VstoJira.Api.Helpers.DataFormatter
{
    public class DateDataFormatter : IDataFormatter
    {
        public string ConvertToString(object value)
        {
            // The value is turned into text first, so a DateTime or any object whose ToString
            // parses as a date works. Unparsable text throws UnableToParseFieldException, and the
            // "yyyy-MM-dd" format drops the time part after conversion to local time.
            string stringValue = value?.ToString();
            if (string.IsNullOrWhiteSpace(stringValue))
                return null;

            DateTime result;
            if (!DateTime.TryParse(stringValue, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out result))
                throw UnableToParseFieldException.Get("Value {0} is not a valid date", value);

            return result.ToLocalTime().ToString("yyyy-MM-dd");
        }

        public object ConvertFromString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            DateTime result;
            // This overload parses with the current culture. SpecifyKind only relabels the result
            // as local; it does not shift its clock value.
            if (!DateTime.TryParse(value, out result))
                throw UnableToParseFieldException.Get("Value {0} is not a valid date", value);

            return DateTime.SpecifyKind(result, DateTimeKind.Local);
        }

        public object ExcelFormat
        {
            get { return DataFormatPredefined.FormatDate; }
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
