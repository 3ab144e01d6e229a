namespace dotNETApiForJiraLib.Jira.Transform
{
    using System;
    using Atlassian;
    using CreateData;
    using Newtonsoft.Json;

    /// <summary>
    /// Transforms an object model of a project to a corresponding supported Jira JSON syntax.
    /// </summary>
    internal static class ProjectTransformer
    {
        /// <summary>
        /// Provides the JSON representation of a create project.
        /// </summary>
        /// <param name="project">Project being created.</param>
        /// <returns>JSON representation of the data object to be created.</returns>
        public static string Create(CreateProject project)
        {
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }

            var tw = new System.IO.StringWriter();
            var jw = JsonRetrieve.CreateWriter(tw);

            // Each property is written only when non-null, so a partly filled project produces a
            // partial object with no JSON nulls.
            jw.WriteStartObject();

            if (project.Description != null)
            {
                jw.WritePropertyName("description");
                jw.WriteValue(project.Description);
            }

            if (project.Key != null)
            {
                jw.WritePropertyName("key");
                jw.WriteValue(project.Key);
            }

            if (project.Name != null)
            {
                jw.WritePropertyName("name");
                jw.WriteValue(project.Name);
            }

            if (project.ProjectTypeKey != null)
            {
                jw.WritePropertyName("projectTypeKey");
                jw.WriteValue(project.ProjectTypeKey);
            }

            if (project.AssigneeType != null)
            {
                jw.WritePropertyName("assigneeType");
                jw.WriteValue(project.AssigneeType);
            }

            // The null-conditional covers a missing Lead. The lead is sent as the user's name
            // only, and is omitted when either Lead or its Name is null.
            if (project.Lead?.Name != null)
            {
                jw.WritePropertyName("lead");
                jw.WriteValue(project.Lead.Name);
            }

            jw.WriteEndObject();
            jw.Flush();
            return tw.ToString();
        }
    }
}
