namespace dotNETApiForJiraLib.Jira.Transform
{
    using System;
    using Atlassian;
    using CreateData;
    using Newtonsoft.Json;

    /// <summary>
    /// Transforms an object model of a component to a corresponding supported Jira JSON syntax.
    /// </summary>
    internal static class ComponentTransformer
    {
        /// <summary>
        /// Provides the JSON representation of a create component.
        /// </summary>
        /// <param name="component">Component being created.</param>
        /// <returns>JSON representation of the data object to be created.</returns>
        public static string Create(CreateComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            var data = component.CreateData;
            var tw = new System.IO.StringWriter();
            var jw = JsonRetrieve.CreateWriter(tw);

            // Every property is optional. Null strings and an IsAssigneeTypeValid without a value
            // are left out rather than written as JSON null.
            jw.WriteStartObject();

            if (data.AssigneeType != null)
            {
                jw.WritePropertyName("assigneeType");
                jw.WriteValue(data.AssigneeType);
            }

            if (data.Description != null)
            {
                jw.WritePropertyName("description");
                jw.WriteValue(data.Description);
            }

            if (data.Name != null)
            {
                jw.WritePropertyName("name");
                jw.WriteValue(data.Name);
            }

            // Only a nullable that has a value is written, so an explicit false is sent while null
            // is omitted.
            if (data.IsAssigneeTypeValid.HasValue)
            {
                jw.WritePropertyName("isAssigneeTypeValid");
                jw.WriteValue(data.IsAssigneeTypeValid.Value);
            }

            if (data.LeadUserName != null)
            {
                jw.WritePropertyName("leadUserName");
                jw.WriteValue(data.LeadUserName);
            }

            // The project key is sent under the property name "project", not "projectKey".
            if (data.ProjectKey != null)
            {
                jw.WritePropertyName("project");
                jw.WriteValue(data.ProjectKey);
            }

            jw.WriteEndObject();
            jw.Flush();
            return tw.ToString();
        }
    }
}
