/*
 * Wraps one element formatter to handle multi-value cells. Reading splits the text and converts
 * each piece with the element formatter into an object array. Writing joins the string form of
 * each item with "\n". The list's value wrap mode is taken from the element formatter's field wrap
 * mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers.DataFormatter
{
    public class ListDataFormatter : IDataFormatter
    {
        private readonly IDataFormatter _singleDataFormatter;
        protected readonly string[] Separators = { "\t", "\r\n", "\r", "\n", ",", ";" };

        public ListDataFormatter(IDataFormatter singleDataFormatter)
        {
            _singleDataFormatter = singleDataFormatter;
        }

        public object ExcelFormat
        {
            get { return "@"; }
        }

        public object ConvertFromString(string value)
        {

            if (_singleDataFormatter == null || string.IsNullOrEmpty(value))
                return null;

            // Pieces are not trimmed, so "a, b" passes " b" with its leading space to the element
            // formatter. Any exception from the element formatter propagates out of this method.
            return value.Split(Separators, StringSplitOptions.RemoveEmptyEntries)
                        .Select(s => _singleDataFormatter.ConvertFromString(s)).ToArray();
        }

        public string ConvertToString(object value)
        {
            IEnumerable enumerator = (IEnumerable)value;

            string results = string.Empty;
            List<string> stringList = new List<string>();

            if (enumerator == null)
                return null;

            // Items are written with Convert.ToString, not with the element formatter. A list
            // holding only empty items joins to whitespace and returns null.
            foreach (object item in enumerator)
            {
                stringList.Add(Convert.ToString(item));
            }

            results = string.Join("\n", stringList);

            return string.IsNullOrWhiteSpace(results) ? null : results;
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
                return _singleDataFormatter?.FieldWrapMode ?? dotNETApiForJiraLib.Jira.CreateData.CreateIssue.WrapMode.None;
            }
        }
    }

}
