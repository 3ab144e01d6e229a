/*
 * Maps the global Jira field list into JiraField models, copying ids, display names, flags and any
 * schema. The mapping runs as a continuation of the task from GetFieldsGlobal, so the returned
 * task completes once every field is converted.
 */
using dotNETApiForJiraLib;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.JiraRestServices
{
    public class JiraRestFieldsService : JiraRestBase, IJiraRestFieldsService
    {
        /// <summary>
        /// The base constructor runs before this check, so it receives the log argument even when
        /// it is null, and only then does the throw happen.
        /// </summary>
        public JiraRestFieldsService(log4net.ILog log, Configuration configuration, ILanguageHelper languageHelper, IConfigurationHelper configurationHelper) : base(configuration, languageHelper, configurationHelper, log)
        {
            if (log == null)
            {
                throw new ArgumentNullException(nameof(log));
            }
        }

        public Task<List<JiraField>> GetCustomFieldDefinitionsAsync()
        {
            // Reading t.Result rethrows a failed fetch as an AggregateException, so errors surface
            // through the returned task.
            return GetFieldsGlobal().ContinueWith(t =>
            {
                var fields = new List<JiraField>();
                foreach (var field in t.Result.Fields)
                {
                    JiraField jiraField = new JiraField
                    {
                        custom = field.Custom,
                        id = field.Id,
                        name = field.DisplayName,
                        navigable = field.Navigable,
                        orderable = field.Orderable,
                        schema = new JiraFieldSchema()
                    };

                    // Every JiraField gets a schema object; without a source schema it stays an
                    // unfilled JiraFieldSchema rather than null.
                    if (field.Schema != null)
                    {                                               
                        jiraField.schema.custom = field.Schema.Custom;
                        jiraField.schema.customId = field.Schema.CustomId;
                        jiraField.schema.items = field.Schema.Items;
                        jiraField.schema.system = field.Schema.System;
                        jiraField.schema.type = field.Schema.ValueTypeByJira;                        
                    }
                    fields.Add(jiraField);
                }                

                return fields;
            } );
        }
    }
}
