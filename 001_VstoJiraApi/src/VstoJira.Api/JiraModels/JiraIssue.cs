/*
 * An issue held as a dictionary of field name to raw value, with link data kept apart in
 * IssueLinks. GetValue resolves dotted paths such as "issuetype.name", handing nested dictionaries
 * and FieldValue entries to helpers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VstoJira.Api.Extentions;
using Newtonsoft.Json;
using VstoJira.Api.Helpers;
using dotNETApiForJiraLib;
using dotNETApiForJiraLib.Jira.Data;

namespace VstoJira.Api.JiraModels
{
    [Serializable]
    public class JiraIssue : Dictionary<string, object>
    {
        public const string ExcelRowKey = "__xls__row__";
        
        public JiraIssue() : base()
        {
            IssueLinks = null;
        }

        /// <summary>
        /// Lets the serializable dictionary be rebuilt by deserialization.
        /// </summary>
        protected JiraIssue(SerializationInfo info, StreamingContext context) : base(info, context){ }

        /// <summary>
        /// Jira Rest Issue Id saved in the "key" ValueType
        /// </summary>
        /// <returns></returns>
        public string GetKey()
        {
            if (this.ContainsKey("key"))
            {
                // Convert.ToString turns a null entry into an empty string.
                return Convert.ToString(this["key"]);
            }
            return string.Empty;
        }
        public FieldValue IssueLinks { get; set; }
        public object GetValue(string path)
        {
            // Empty segments are dropped, so an empty path or ".." has no parts and yields an
            // empty string.
            string[] keyParts = path.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (keyParts.Length == 0)
            {
                return string.Empty;
            }
            object value;
            if (!this.TryGetValue(keyParts[0], out value))
            {
                return string.Empty;
            }
            if (value == null)
            {
                return string.Empty;
            }
            if (value is Dictionary<string, object>)
            {
                Dictionary<string, object> element = (Dictionary<string, object>)value;
                // Keeps the leading dot: for "project.key" the rest passed on is ".key".
                string restPath = path.Substring(keyParts[0].Length);
                if (restPath.Length == 0)
                {
                    return element;
                }
                return element.GetValue(restPath);
            }
            if (value is FieldValue)
            {
                FieldValue element = (FieldValue)value;
                // Passes the whole path, first segment included, not just the remainder.
                return FieldPathExtract.Extract(element,path);
            }
            // Any other value is returned as is, and any remaining segments are ignored.
            return value;
        }
    }
}
