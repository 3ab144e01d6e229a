/*
 * Converts a cascading-select cell between text and a nested dictionary. The first token becomes
 * the parent's "value", and an optional second token becomes the "value" of a "child" dictionary.
 * ConvertToString writes the pair back on two lines. Since "\n" is one of the separators, that
 * text parses again into the same shape.
 */
using System;
using System.Collections.Generic;
using dotNETApiForJiraLib.Jira.CreateData;
using VstoJira.Api.Exceptions;
using VstoJira.Api.Extentions;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers.DataFormatter
{
    public class CascadingSelectDataFormatter : IDataFormatter
    {
        /// <summary>
        /// "\r\n" is listed before "\r" and "\n", so Split treats the pair as one separator. Empty
        /// pieces are dropped anyway, and pieces are not trimmed.
        /// </summary>
        protected readonly string[] Separators = { "\t", "\r\n", "\r", "\n", ",", ";" };

        public object ConvertFromString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            string[] values = value.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
            // Example: "Parent,Child" gives two values. "A;B;C" gives three and throws. ",," is
            // not empty text, but it yields no values and also throws.
            if (values.Length < 1 || values.Length > 2)
                throw UnableToParseFieldException.Get("Cascading lists must have exactly one or two values");

            var result = new Dictionary<string, object>();
            result.SetValue("value", values[0]);

            if (values.Length == 1)
                return result;

            var child = new Dictionary<string, object>();
            child.SetValue("value", values[1]);
            result.SetValue("child", child);

            return result;
        }

        public object ExcelFormat
        {
            get { return "@"; }
        }

        public string ConvertToString(object value)
        {
            var dict = value as Dictionary<string, object>;
            if (dict == null || !dict.ContainsKey("value"))
            {
                return null;
            }

            try
            {
                string parentValue = (string)dict["value"];
                // A child without its own "value" key is ignored, and only the parent is returned.
                // Non-string entries make the casts throw, and the catch turns that into null.
                if (dict.ContainsKey("child") && (dict["child"] is Dictionary<string, object> child) && child.ContainsKey("value"))
                {
                    string childValue = (string)child["value"];
                    return $"{parentValue}\n{childValue}";
                }
                else
                {
                    return parentValue;
                }
            }
            catch (Exception)
            {
                return null;
            }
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
