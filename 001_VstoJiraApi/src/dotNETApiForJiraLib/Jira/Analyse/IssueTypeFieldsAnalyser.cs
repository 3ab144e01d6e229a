/*
 * Turns a Jira XML document describing issue-type fields into IssueTypeField objects, and holds
 * helpers that classify a Field from its schema element. Analyse passes each "values" element to
 * AnalyseField and keeps those that carry both a name and a fieldId. AnalyseSchema fills a
 * FieldSchema, checks the custom type against the static table through
 * GetCustomValueTypesForComplex, and otherwise picks a prototype from the Jira type name.
 * SetComplexXml then installs a FieldComplex prototype when the field was judged complex.
 */
using dotNETApiForJiraLib.Atlassian;
using dotNETApiForJiraLib.Jira.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    internal static class IssueTypeFieldsAnalyser
    {
        /// <summary>
        /// Pairs a Jira custom field type identifier with the selection mode that such a field
        /// offers.
        /// </summary>
        private class CustomValueTypesForComplex
        {
            public string JiraClass;
            public FieldSchema.SelectionMode Selection;
        }

        /// <summary>
        /// Lookup table read by GetCustomValueTypesForComplex with exact, case-sensitive matching
        /// on FieldSchema.Custom. Any match makes the field complex, so the entries with
        /// SelectionMode.None (userpicker and url) also end up with a FieldComplex prototype rather
        /// than a string.
        /// </summary>
        private static CustomValueTypesForComplex[] _jiraCustomValueTypesForComplex = new[]
        {
            new CustomValueTypesForComplex() { JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:select", Selection = FieldSchema.SelectionMode.Single },
            new CustomValueTypesForComplex() { JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:radiobuttons", Selection = FieldSchema.SelectionMode.Single },
            new CustomValueTypesForComplex() { JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:multiuserpicker", Selection = FieldSchema.SelectionMode.Multiple },
            new CustomValueTypesForComplex() { JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:multiversion", Selection = FieldSchema.SelectionMode.Multiple },
            new CustomValueTypesForComplex() { JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:multigrouppicker", Selection = FieldSchema.SelectionMode.Multiple },
            new CustomValueTypesForComplex() { JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:labels", Selection = FieldSchema.SelectionMode.Multiple },

            new CustomValueTypesForComplex() { JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:userpicker", Selection = FieldSchema.SelectionMode.None },
            new CustomValueTypesForComplex() { JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:multiselect", Selection = FieldSchema.SelectionMode.Multiple },
            new CustomValueTypesForComplex() { JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:multicheckboxes", Selection = FieldSchema.SelectionMode.Multiple },
            new CustomValueTypesForComplex() { JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:cascadingselect", Selection = FieldSchema.SelectionMode.Multiple },

            new CustomValueTypesForComplex() { JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:url", Selection = FieldSchema.SelectionMode.None }
        };

        /// <summary>
        /// Returns one IssueTypeField per usable "values" element, in document order, or an empty
        /// list when none qualify. Throws ArgumentNullException when doc is null.
        /// </summary>
        public static List<IssueTypeField> Analyse(XDocument doc)
        {
            if(doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            List<IssueTypeField> result = new List<IssueTypeField>();
            // Descendants searches at every depth, so "values" elements nested inside other
            // elements are collected too.
            XElement[] fieldXmlArray = doc.Root.Descendants("values").ToArray();
            foreach (XElement fieldXml in fieldXmlArray)
            {
                IssueTypeField field = AnalyseField(fieldXml);
                if (field != null)
                {
                    result.Add(field);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds an IssueTypeField from the children of one "values" element. name and fieldId are
        /// mandatory and a missing one returns null. required and hasDefaultValue are optional and
        /// stay false, as set by the IssueTypeField constructor, when absent.
        /// </summary>
        private static IssueTypeField AnalyseField(XElement fieldXml)
        {
            XElement valueXml;
            IssueTypeField field = new IssueTypeField();

            valueXml = fieldXml.Element("name");
            if (valueXml == null)
            {
                return null;
            }
            field.Name = valueXml.Value;

            valueXml = fieldXml.Element("fieldId");
            if (valueXml == null)
            {
                return null;
            }
            field.FieldId = valueXml.Value;

            valueXml = fieldXml.Element("required");
            if(valueXml != null)
            {
                field.Required = JsonRetrieve.ToBool(valueXml.Value);
            }

            valueXml = fieldXml.Element("hasDefaultValue");
            if (valueXml != null)
            {
                field.HasDefaultValue = JsonRetrieve.ToBool(valueXml.Value);
            }

            return field;
        }

        /// <summary>
        /// Derives a Field's schema and value prototype from a Jira schema element. When the
        /// element has no type child, the field is left unchanged and no schema is assigned.
        /// </summary>
        private static void AnalyseSchema(Field field, XElement schemaXml)
        {
            XElement typeXml = schemaXml.Element("type");
            if(typeXml == null)
            {
                return;
            }
            string type;

            // items is read before typeXml is reused for the other children, and its presence
            // later decides whether the field becomes an array.
            XElement itemsXml = schemaXml.Element("items");
            type = typeXml.Value;

            FieldSchema schema = new FieldSchema();
            typeXml = schemaXml.Element("custom");
            if (typeXml != null)
            {
                schema.Custom = typeXml.Value;
            }
            typeXml = schemaXml.Element("customId");
            if (typeXml != null)
            {
                schema.CustomId = typeXml.Value;
            }
            if (itemsXml != null)
            {
                schema.Items = itemsXml.Value;
            }
            typeXml = schemaXml.Element("system");
            if (typeXml != null)
            {
                schema.System = typeXml.Value;
            }
            schema.ValueTypeByJira = type;


            bool assignComplexForType = false;
            // A custom type found in the table takes precedence over the plain type name: it sets
            // the selection mode, forces a complex prototype and skips the switch.
            CustomValueTypesForComplex specialCase = GetCustomValueTypesForComplex(schema);
            if (specialCase != null)
            {
                assignComplexForType = true;
                schema.Selection = specialCase.Selection;
            }
            else
            {
                // Example: type "number" with no matching custom type gives 0.0, and "date" or
                // "datetime" give a default DateTime. "array" and any unlisted type such as "user"
                // are only marked complex here.
                switch (type)
                {
                    case "number":
                        {
                            field.ValuePrototype = 0.0;
                        }
                        break;
                    case "string":
                        {
                            field.ValuePrototype = String.Empty;
                        }
                        break;
                    case "date":
                    case "datetime":
                        {
                            field.ValuePrototype = new DateTime();
                        }
                        break;
                    case "array":
                        {
                            assignComplexForType = true;
                        }
                        break;
                    default:
                        {
                            //Esto es complexo
                            assignComplexForType = true;
                        }
                        break;
                }
            }

            // Runs after the switch. When assignComplexForType is false it changes nothing, so the
            // scalar prototype chosen above survives.
            SetComplexXml(field, assignComplexForType, itemsXml, type);

            field.ValueTypeByJira = type;
            field.Schema = schema;
        }
        /// <summary>
        /// Returns the first table entry whose JiraClass equals schema.Custom. Returns null when
        /// Custom is null, empty, whitespace or not listed.
        /// </summary>
        private static CustomValueTypesForComplex GetCustomValueTypesForComplex(FieldSchema schema)
        {
            CustomValueTypesForComplex result;
            if (!string.IsNullOrWhiteSpace(schema.Custom))
            {
                result = _jiraCustomValueTypesForComplex.Where(c => c.JiraClass == schema.Custom).FirstOrDefault();
            }
            else
            {
                result = null;
            }

            return result;
        }
        /// <summary>
        /// For complex fields, sets the prototype to a FieldComplex. Example: type "array" with
        /// items "string" sets Array to true and NameByJira to "string". Type "user" without items
        /// leaves Array untouched and sets NameByJira to "user".
        /// </summary>
        private static void SetComplexXml(Field field, bool assignComplexForType, XElement itemsXml, string type)
        {
            if (assignComplexForType)
            {
                FieldComplex fieldComplex = new FieldComplex();
                if (itemsXml != null)
                {
                    field.Array = true;
                    fieldComplex.NameByJira = itemsXml.Value;
                }
                else
                {
                    fieldComplex.NameByJira = type;
                }

                field.ValuePrototype = fieldComplex;
            }
        }

        /// <summary>
        /// Adds a synthetic "parent" field with a FieldComplex prototype and no schema to the given
        /// collection. Throws ArgumentNullException when fields is null.
        /// </summary>
        private static void AddVirtualFields(FieldsGlobal fields)
        {
            if(fields == null)
            {
                throw new ArgumentNullException(nameof(fields));
            }

            fields.AddField(new Field()
            {
                Array = false,
                Custom = false,
                DisplayName = "Parent",
                Id = "parent",
                Navigable = true,
                Orderable = false,
                Schema = null,
                Searchable = false,
                ValuePrototype = new FieldComplex(),
                ValueTypeByJira = String.Empty
            });
        }
    }
}
