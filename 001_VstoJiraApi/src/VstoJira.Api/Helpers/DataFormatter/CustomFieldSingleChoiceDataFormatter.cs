/*
 * Passes single-choice text through unchanged on the way in; on the way out it takes the "value"
 * entry of the option dictionary.
 */
using System;
using System.Collections.Generic;
using dotNETApiForJiraLib.Jira.CreateData;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers.DataFormatter
{
    public class CustomFieldSingleChoiceDataFormatter : IDataFormatter
    {
        public object ConvertFromString(string value)
        {
            // Returns the text as it is, including null and empty strings; nothing here checks it
            // against the allowed options.
            return value;
        }

        public object ExcelFormat
        {
            get { return "@"; }
        }

        public string ConvertToString(object value)
        {
            // The cast sits outside the try, so only null or a Dictionary<string, object> gets
            // past it. A missing "value" key or a non-string value is caught below and gives null.
            Dictionary<string, object> singleValue = (Dictionary<string, object>)value;
            if (singleValue == null || singleValue.Count == 0)
            {
                return null;
            }
            try
            {
                return (string)singleValue["value"];
            }
            catch (Exception)
            {
                return null;
            }
        }

        public CreateIssue.WrapMode FieldWrapMode
        {
            get { return CreateIssue.WrapMode.Value; }
        }

        public CreateIssue.WrapMode ValueWrapMode
        {
            get { return CreateIssue.WrapMode.None; }
        }
    }
}
