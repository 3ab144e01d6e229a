/*
 * Builds the global field catalogue from an XML document whose root holds one "data" element per
 * field. Analyse passes each entry to AnalyseField, which drops entries with no id or name and
 * copies the optional flags. AnalyseSchema then picks the field's value prototype. A custom class
 * listed in the static table makes the field complex, a plain number, string or date type gets a
 * simple prototype, and anything else becomes a FieldComplex through SetComplexXml. After all
 * parsed fields are added, a fixed "parent" field is appended so that issue XML using that name
 * can still be matched.
 */
using Atl = dotNETApiForJiraLib.Atlassian;
using Jira = dotNETApiForJiraLib.Jira;
using static dotNETApiForJiraLib.Atlassian.JsonRetrieve;
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    internal static class FieldsGlobalAnalyser
    {
        /// <summary>
        /// Pairs a custom field class string, as it appears in the schema "custom" element, with
        /// the selection mode given to fields of that class.
        /// </summary>
        private sealed class CustomValueTypesForComplex
        {
            public string JiraClass;
            public Data.FieldSchema.SelectionMode Selection;
        }

        /// <summary>
        /// Read-only lookup table shared by every call. A schema whose "custom" value equals one of
        /// these strings exactly is treated as complex, whatever its "type" says, and takes the
        /// listed selection mode. Lookup uses FirstOrDefault, so if a class were listed twice only
        /// the first entry would count.
        /// </summary>
        static readonly CustomValueTypesForComplex[] _jiraCustomValueTypesForComplex = new CustomValueTypesForComplex[]
        {
            new CustomValueTypesForComplex()
            {
                JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:select",
                Selection = Data.FieldSchema.SelectionMode.Single
            },
            new CustomValueTypesForComplex()
            {
                JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:radiobuttons",
                Selection = Data.FieldSchema.SelectionMode.Single
            },
            new CustomValueTypesForComplex()
            {
                JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:multiuserpicker",
                Selection = Data.FieldSchema.SelectionMode.Multiple
            },
            new CustomValueTypesForComplex()
            {
                JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:multiversion",
                Selection = Data.FieldSchema.SelectionMode.Multiple
            },
            new CustomValueTypesForComplex()
            {
                JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:multigrouppicker",
                Selection = Data.FieldSchema.SelectionMode.Multiple
            },
            new CustomValueTypesForComplex()
            {
                JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:labels",
                Selection = Data.FieldSchema.SelectionMode.Multiple
            },
            new CustomValueTypesForComplex()
            {
                JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:userpicker",
                Selection = Data.FieldSchema.SelectionMode.None
            },
            new CustomValueTypesForComplex()
            {
                JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:multiselect",
                Selection = Data.FieldSchema.SelectionMode.Multiple
            },
            new CustomValueTypesForComplex()
            {
                JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:multicheckboxes",
                Selection = Data.FieldSchema.SelectionMode.Multiple
            },
            new CustomValueTypesForComplex()
            {
                JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:cascadingselect",
                Selection = Data.FieldSchema.SelectionMode.Multiple
            },
            new CustomValueTypesForComplex()
            {
                JiraClass = "com.atlassian.jira.plugin.system.customfieldtypes:url",
                Selection = Data.FieldSchema.SelectionMode.None
            }
        };

        /// <summary>
        /// Fields are added in document order, and the virtual fields are added last; doc.Root is
        /// expected to be present.
        /// </summary>
        public static Data.FieldsGlobal Analyse(XDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            var fgResult = new Data.FieldsGlobal();

            foreach (var fieldXml in doc.Root.Elements("data"))
            {
                var field = AnalyseField(fieldXml);
                // AnalyseField returns null for entries lacking an id or a name, and those entries
                // are skipped without error.
                if (field != null)
                {
                    fgResult.AddField(field);
                }
            }
            // Runs after the loop, so the virtual field is always added after every field read
            // from the document.
            AddVirtualFields(fgResult);
            return fgResult;
        }

        /// <summary>
        /// Reads one field entry, requiring id and name; every other child is optional and left at
        /// the Field defaults when absent.
        /// </summary>
        private static Data.Field AnalyseField(XElement fieldXml)
        {
            var field = new Data.Field();

            XElement element;

            element = fieldXml.Element("id");
            if (element == null)
            {
                // no id -> no use!!!
                return null;
            }
            field.Id = element.Value;

            element = fieldXml.Element("name");
            if (element == null)
            {
                // no display name (source) -> no use!!!
                return null;
            }
            field.DisplayName = element.Value;

            // Each flag is converted with ToBool from the element text and is set only when its
            // element exists.
            element = fieldXml.Element("custom");
            if (element != null)
            {
                field.Custom = ToBool(element.Value);
            }

            element = fieldXml.Element("orderable");
            if (element != null)
            {
                field.Orderable = ToBool(element.Value);
            }

            element = fieldXml.Element("navigable");
            if (element != null)
            {
                field.Navigable = ToBool(element.Value);
            }

            element = fieldXml.Element("searchable");
            if (element != null)
            {
                field.Searchable = ToBool(element.Value);
            }

            // Without a schema element the field gets no Schema, ValueTypeByJira or ValuePrototype
            // from this method.
            element = fieldXml.Element("schema");
            if (element != null)
            {
                AnalyseSchema(field, element);
            }

            return field;
        }

        /// <summary>
        /// Fills a FieldSchema and sets the field's value prototype. A schema with no "type" child
        /// makes the method return at once, so the field keeps no schema at all.
        /// </summary>
        private static void AnalyseSchema(Data.Field field, XElement schemaXml)
        {
            XElement element;

            element = schemaXml.Element("type");
            if (element == null)
            {
                return;
            }

            // Items is read before the type switch because both schema.Items and SetComplexXml
            // need it.
            var itemsXml = schemaXml.Element("items");
            var type = element.Value;

            var schema = new Data.FieldSchema();

            element = schemaXml.Element("custom");
            if (element != null)
            {
                schema.Custom = element.Value;
            }

            element = schemaXml.Element("customId");
            if (element != null)
            {
                schema.CustomId = element.Value;
            }

            if (itemsXml != null)
            {
                schema.Items = itemsXml.Value;
            }

            element = schemaXml.Element("system");
            if (element != null)
            {
                schema.System = element.Value;
            }

            schema.ValueTypeByJira = type;

            bool assignComplexForType = false;
            // A listed custom class takes precedence over the type switch. For example, type
            // "string" with custom "...customfieldtypes:select" yields a FieldComplex with Single
            // selection, not string.Empty.
            var customValueTypesForComplex = GetCustomValueTypesForComplex(schema);
            if (customValueTypesForComplex != null)
            {
                assignComplexForType = true;
                schema.Selection = customValueTypesForComplex.Selection;
            }
            else
            {
                switch (type)
                {
                    // The prototype's runtime type tells IssueAnalyser.GetFieldValue how to
                    // convert text: 0.0 makes it numeric and string.Empty makes it text.
                    case "number":
                        field.ValuePrototype = 0.0;
                        break;
                    case "string":
                        field.ValuePrototype = string.Empty;
                        break;
                    // Both types share a DateTime prototype; GetFieldValue later tells them apart
                    // through field.ValueTypeByJira.
                    case "date":
                    case "datetime":
                        field.ValuePrototype = DateTime.MinValue;
                        break;
                    case "array":
                        // default case for array
                        assignComplexForType = true;
                        break;
                    // Any other type, such as "user" or "option", is treated as complex.
                    default:
                        assignComplexForType = true;
                        break;
                }
            }
            // Called on both paths; when assignComplexForType is false it leaves the simple
            // prototype untouched.
            SetComplexXml(field, assignComplexForType, itemsXml, type);
            // Stored on the field as well as on the schema, because GetFieldValue reads the
            // field's copy.
            field.ValueTypeByJira = type;
            field.Schema = schema;
        }

        /// <summary>
        /// Returns null when the schema has no custom class, or only whitespace, or when the class
        /// is not in the table.
        /// </summary>
        private static CustomValueTypesForComplex GetCustomValueTypesForComplex(Data.FieldSchema schema)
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
        /// When items are present the field is marked Array and the complex value is named after
        /// the item type. For example, type "array" with items "version" gives Array true and
        /// NameByJira "version", while type "user" with no items gives NameByJira "user". The Array
        /// flag makes IssueAnalyser group repeated elements into one FieldComplexValue.
        /// </summary>
        private static void SetComplexXml(Data.Field field, bool assignComplexForType, XElement itemsXml, string type)
        {
                if (assignComplexForType)
                {
                    var fieldComplex = new Data.FieldComplex();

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
        /// Adds a synthetic "parent" field with a FieldComplex prototype, no schema and an empty
        /// type, so "parent" elements in issue XML are found by FindField and analysed as complex
        /// values.
        /// </summary>
        private static void AddVirtualFields(Data.FieldsGlobal fields)
        {
            if (fields == null)
            {
                throw new ArgumentNullException(nameof(fields));
            }

            fields.AddField(
                new Data.Field()
                {
                    Array = false,
                    Custom = false,
                    DisplayName = "Parent",
                    Id = "parent",
                    Navigable = true,
                    Orderable = false,
                    Schema = null,
                    Searchable = false,
                    ValuePrototype = new Data.FieldComplex(),
                    ValueTypeByJira = string.Empty
                });
            return;
        }
    }
}
