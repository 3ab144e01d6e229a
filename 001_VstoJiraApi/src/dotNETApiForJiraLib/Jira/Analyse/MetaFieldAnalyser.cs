/*
 * Builds MetaField records, each holding a catalogue field's required flag and allowed values,
 * from metadata XML. The document overload walks the children of "data/fields". The node overload,
 * also used by IssueTypeAnalyser, matches the element name to the catalogue, creates the MetaField
 * through the supplied CreateFn and adds each converted allowed value.
 */
using dotNETApiForJiraLib.Jira.Data;
using dotNETApiForJiraLibShared;
using System;
using System.Collections.Generic;
using System.Xml;

using static dotNETApiForJiraLib.Atlassian.JsonRetrieve;

//using schemas:
// - https://developer.atlassian.com/jiradev/api-reference/jira-rest-apis/jira-rest-api-version-2/issue/editmeta/editmetagetfieldsofanissue/issueeditmetapage

namespace dotNETApiForJiraLib.Jira.Analyse
{
    internal static class MetaFieldAnalyser
    {
        /// <summary>
        /// Lets the caller decide how the MetaField is constructed for a matched field.
        /// </summary>
        public delegate MetaField CreateFn(Field field);

        public static IEnumerable<MetaField> Analyse(FieldsGlobal fields, XmlDocument doc)
        {
            if (fields == null)
            {
                throw new ArgumentNullException(nameof(fields));
            }

            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            List<MetaField> result = new List<MetaField>();

            CreateFn createFn = f => new MetaField(f);

            foreach (XmlNode fieldXml in doc.DocumentElement.SelectNodes("data/fields/*"))
            {
                var metaField = Analyse(fields, fieldXml, createFn);
                if (metaField != null)
                {
                    result.Add(metaField);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null when the element name matches no catalogue field.
        /// </summary>
        public static MetaField Analyse(FieldsGlobal fields, XmlNode xmlField, CreateFn createFn)
        {
            if (fields == null)
            {
                throw new ArgumentNullException(nameof(fields));
            }

            if (xmlField == null)
            {
                throw new ArgumentNullException(nameof(xmlField));
            }

            //key       <- xmlField.Name
            var field = fields.FindField(xmlField.Name);

            if (field == null)
            {
                return null;
            }

            MetaField metaField = createFn(field);

            XmlNode element;
            //required
            element = xmlField.SelectSingleNode("required");
            // When the element is absent, Required keeps the MetaField default.
            if (element != null)
            {

                metaField.Required = ToBool(element.InnerText);
            }
            //allowedValues
            foreach (XmlNode allowedValue in xmlField.SelectNodes("allowedValues"))
            {
                // Allowed values are converted with the same GetFieldValue used for issue values,
                // so they have the same types. They are added in document order, one per
                // "allowedValues" element.
                object converted = IssueAnalyser.GetFieldValue(field, allowedValue);
                metaField.AddAllowed(converted);
            }
            return metaField;
        }
    }
}
