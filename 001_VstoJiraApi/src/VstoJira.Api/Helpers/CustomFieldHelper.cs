/*
 * Builds the definitions of the server's custom fields in a continuation of the fields request.
 * Each custom field whose custom type is not in the hidden set becomes a definition keyed by its
 * id. It is marked read-only when its custom type is in the read-only set and gets a formatter
 * chosen from its schema. Whether the connection is Cloud is read from the session configuration,
 * both for the definitions and for user fields.
 */
using System.Threading.Tasks;
using VstoJira.Api.Helpers.DataFormatter;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Helpers
{
    /// <summary>
    /// The field definitions for the connection: the standard ones and the server's custom fields,
    /// each custom field with the formatter its kind of value needs.
    /// </summary>
    public class CustomFieldHelper : ICustomFieldHelper
    {
        private readonly IJiraRestFieldsService _fieldsService;
        private readonly IConfigurationHelper _configurationHelper;

        public CustomFieldHelper(IJiraRestFieldsService fieldsService, IConfigurationHelper configurationHelper)
        {
            _fieldsService = fieldsService;
            _configurationHelper = configurationHelper;
        }

        public Task<JiraIssueFieldDefinitions> GetCustomFieldsAsync()
        {
            // The continuation reads t.Result, so a failed fields request makes the returned task
            // fault with that failure.
            return _fieldsService.GetCustomFieldDefinitionsAsync().ContinueWith(t =>
            {
                var hidden = new JiraIssueHiddenFields();
                var readOnly = new JiraIssueReadOnlyCustomFields();
                var definitions = new JiraIssueFieldDefinitions(_configurationHelper.GetIsCloudConnection());
                foreach (var field in t.Result)
                {
                    // Fields whose custom flag is false are skipped, and so are custom types in
                    // the hidden set.
                    if (!field.custom || hidden.Contains(field.schema.custom))
                    {
                        continue;
                    }
                    definitions.Add(new JiraIssueFieldDefinition
                    {
                        FieldName = field.name,
                        FieldPath = field.id,
                        IncludeInRequest = true,
                        FieldType = readOnly.Contains(field.schema.custom) ? FieldType.ReadOnly : FieldType.CustomField,
                        IsCustom = true,
                        DataFormatter = GetFormatter(field.schema)
                    });
                }
                return definitions;
            });
        }

        private IDataFormatter GetFormatter(JiraFieldSchema schema)
        {
            // The custom type is checked before the value type, so cascading selects and sprints
            // get their own formatter whatever schema.type says.
            if (schema.custom == "com.atlassian.jira.plugin.system.customfieldtypes:cascadingselect")
            {
                return new CascadingSelectDataFormatter();
            }
            if (schema.custom == "com.pyxis.greenhopper.jira:gh-sprint")
            {
                return new SprintFormatter();
            }
            switch (schema.type)
            {
                case "option":
                    return new CustomFieldSingleChoiceDataFormatter();
                case "number":
                    return new NumberDataFormatter();
                case "date":
                    return new DateDataFormatter();
                case "datetime":
                    return new DatetimeDataFormatter();
                case "project":
                    return new ProjectFormatter();
                case "user":
                    // User fields get AssigneeDataFormatter on Cloud and NamedObjectDataFormatter
                    // otherwise.
                    return _configurationHelper.GetIsCloudConnection() ? (IDataFormatter)new AssigneeDataFormatter() : new NamedObjectDataFormatter();
                case "array":
                    // Arrays format each item: "option" items as single choices, "string" items as
                    // text, and any other item type as named objects.
                    return new ListDataFormatter(schema.items == "option" ? new CustomFieldSingleChoiceDataFormatter()
                        : schema.items == "string" ? (IDataFormatter)new StringDataFormatter() : new NamedObjectDataFormatter());
                default:
                    // Any type not listed, null included, is formatted as text.
                    return new StringDataFormatter();
            }
        }
    }
}
