/*
 * Turns issue XML, read through XmlDocument and XPath, into Issue objects using the global field
 * catalogue. Analyse finds the root "data" node and hands it to AnalyseIssueFields. That method
 * requires both an id and a key, matches each child of "fields" to a catalogue field by element
 * name, and converts the value through GetFieldValue and the field's CreateValue. Array fields
 * collect their repeated elements into one FieldComplexValue per field. GetFieldValue is also used
 * by MetaFieldAnalyser for allowed values, and AnalyseIssueCreateModify reads only the id and key
 * of a create or modify response.
 */
using dotNETApiForJiraLib.Atlassian;
using dotNETApiForJiraLib.Jira.CreateData;
using dotNETApiForJiraLib.Jira.Data;
using dotNETApiForJiraLibShared;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    internal static class IssueAnalyser
    {
        public static Data.Issue Analyse(FieldsGlobal fields, XmlDocument doc)
        {
            if (fields == null)
            {
                throw new ArgumentNullException(nameof(fields));
            }
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }
            var issueFieldsXml = doc.DocumentElement.SelectSingleNode("data");
            if (issueFieldsXml == null)
            {
                // A document whose root has no "data" child is rejected with an exception rather
                // than returning null.
                throw new ArgumentNullException(nameof(doc));
            }
            return AnalyseIssueFields(fields, issueFieldsXml);
        }

        public static Issue AnalyseIssueFields(FieldsGlobal fields, XmlNode issueFieldsXml)
        {
            if (fields == null)
            {
                throw new ArgumentNullException(nameof(fields));
            }
            if (issueFieldsXml == null)
            {
                throw new ArgumentNullException(nameof(issueFieldsXml));
            }

            string id, key;
            id = key = string.Empty;

            id = GetXmlId(issueFieldsXml.SelectSingleNode("id"), id);
            key = GetXmlKey(issueFieldsXml.SelectSingleNode("key"), key);

            // Returns null when either id or key is missing or whitespace, so callers must expect
            // a null issue.
            if (string.IsNullOrWhiteSpace(id) || string.IsNullOrWhiteSpace(key))
            {
                return null;
            }
            // it's ok

            var issue = GetIssue(id, key);

            // Local to each call, so array values are grouped per issue and never shared between
            // issues.
            Dictionary<Field, FieldComplexValue> readValues
                = new Dictionary<Field, FieldComplexValue>();
            // Elements whose name is not in the catalogue are ignored.
            foreach (XmlNode fieldXml in issueFieldsXml.SelectNodes("fields/*"))
            {
                var field = fields.FindField(fieldXml.Name);
                if (field != null)
                {
                    // could contain content
                    FieldValue value = field.CreateValue(GetFieldValue(field, fieldXml));

                    // but has content to show?
                    // filterting where not because of contained nodes only
                    value.PresentInResult = fieldXml.SelectNodes("*|child::text()").Count > 0;

                    if (!field.Array)
                    {
                        issue.AddValue(value);
                    }
                    else
                    {
                        // The first element of an array field creates the container and adds it to
                        // the issue once, and later elements only append to it. For example, three
                        // fixVersions elements give one FieldComplexValue holding three values.
                        var values = GetFieldArray(readValues, field, issue);
                        values.Add(value);
                    }
                }
            }
            return issue;
        }

        /// <summary>
        /// Returns the passed-in default when the node is absent.
        /// </summary>
        private static string GetXmlKey(XmlNode xml, string key)
        {
            if (xml != null)
            {
                key = xml.InnerText;
            }

            return key;
        }

        private static string GetXmlId(XmlNode xml, string id)
        {
            if (xml != null)
            {
                id = xml.InnerText;
            }

            return id;
        }

        /// <summary>
        /// Id and Key are set only when non-empty after trimming.
        /// </summary>
        private static Issue GetIssue(string id, string key)
        {
            Issue issue = new Issue();

            if (!string.IsNullOrEmpty(id.Trim()))
            {
                issue.Id = id;
            }
            if (!string.IsNullOrEmpty(key.Trim()))
            {
                issue.Key = key;
            }

            return issue;
        }

        private static FieldComplexValue GetFieldArray(Dictionary<Field, FieldComplexValue> readValues, Field field, Data.Issue issue)
        {
            if (readValues == null)
            {
                throw new ArgumentNullException(nameof(readValues));
            }

            if (field == null)
            {
                throw new ArgumentNullException(nameof(field));
            }

            if (issue == null)
            {
                throw new ArgumentNullException(nameof(issue));
            }

            FieldComplexValue value;

            if (!readValues.TryGetValue(field, out value))
            {
                value = new FieldComplexValue(field);
                readValues[field] = value;
                issue.AddValue(value);
            }
            return value;
        }

        /// <summary>
        /// A missing id or key stays an empty string; no check is made.
        /// </summary>
        public static CreateIssueResult AnalyseIssueCreateModify(XmlDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            XmlNode node;

            string id, key;

            id = key = string.Empty;
            node = doc.DocumentElement.SelectSingleNode("data/id");
            if (node != null)
            {
                id = node.InnerText;
            }
            node = doc.DocumentElement.SelectSingleNode("data/key");
            if (node != null)
            {
                key = node.InnerText;
            }
            return new CreateIssueResult()
            {
                Id = id,
                Key = key
            };
        }

        /// <summary>
        /// A prototype whose exact type is FieldComplex delegates to FieldComplex.Analyse with the
        /// node. Otherwise the inner text is converted: a DateTime prototype parses with ToDate
        /// when the field's Jira type is "date" and with ToDateTime otherwise, and any other
        /// prototype is passed to ToValue as the target type, e.g. 0.0 or string.Empty.
        /// </summary>
        public static object GetFieldValue(Data.Field field, XmlNode xml)
        {
            if (field == null)
            {
                throw new ArgumentNullException(nameof(field));
            }
            if (xml == null)
            {
                throw new ArgumentNullException(nameof(xml));
            }

            object normalValue;

            if (field.ValuePrototype.GetType() == typeof(FieldComplex))
            {
                normalValue = ((FieldComplex)field.ValuePrototype).Analyse(xml, field);
            }
            else
            {
                string valueInner = xml.InnerText;
                object compValuePred = field.ValuePrototype;

                if (compValuePred is DateTime)
                {
                    normalValue = field.ValueTypeByJira == "date" ?
                        valueInner.ToDate() : valueInner.ToDateTime();
                }
                else
                {
                    normalValue = valueInner.ToValue(compValuePred);
                }
            }
            return normalValue;
        }
    }
}
