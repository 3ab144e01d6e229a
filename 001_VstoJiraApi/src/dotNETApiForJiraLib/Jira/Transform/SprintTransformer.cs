namespace dotNETApiForJiraLib.Jira.Transform
{
    using System;
    using System.Collections.Generic;
    using Atlassian;
    using Newtonsoft.Json;

    /// <summary>
    /// Transforms an object model of a sprint to a corresponding supported Jira JSON syntax.
    /// </summary>
    internal static class SprintTransformer
    {
        /// <summary>
        /// Provides the JSON representation of a create sprint.
        /// </summary>
        /// <param name="sprint">Sprint being created.</param>
        /// <returns>JSON representation of the data object to be created.</returns>
        public static string Create(CreateData.CreateSprint sprint)
        {
            if (sprint == null)
            {
                throw new ArgumentNullException("sprint");
            }

            var tw = new System.IO.StringWriter();
            var jw = JsonRetrieve.CreateWriter(tw);

            // Properties are written only when IsPropertySet reports them as assigned. An assigned
            // null is sent as JSON null, while an unassigned property is omitted entirely.
            jw.WriteStartObject();

            if (sprint.IsPropertySet("Name"))
            {
                jw.WritePropertyName("name");
                jw.WriteValue(sprint.Name);
            }

            if (sprint.IsPropertySet("Goal"))
            {
                jw.WritePropertyName("goal");
                jw.WriteValue(sprint.Goal);
            }

            if (sprint.IsPropertySet("StartDate"))
            {
                jw.WritePropertyName("startDate");
                // A date that was assigned but has no value becomes an explicit null. Otherwise
                // JsonRetrieve.FromDateTime supplies the string form.
                jw.WriteValue(sprint.StartDate.HasValue ? JsonRetrieve.FromDateTime(sprint.StartDate.Value) : null);
            }

            if (sprint.IsPropertySet("EndDate"))
            {
                jw.WritePropertyName("endDate");
                jw.WriteValue(sprint.EndDate.HasValue ? JsonRetrieve.FromDateTime(sprint.EndDate.Value) : null);
            }

            if (sprint.IsPropertySet("OriginBoardId"))
            {
                jw.WritePropertyName("originBoardId");
                jw.WriteValue(sprint.OriginBoardId);
            }


            jw.WriteEndObject();

            jw.Flush();
            return tw.ToString();
        }

        /// <summary>
        /// Provides the JSON representation of an 'update' sprint.
        /// </summary>
        /// <param name="sprint">Sprint being updated.</param>
        /// <returns>JSON representation of the data object to be updated.</returns>
        public static string Update(Data.Sprint sprint)
        {
            if (sprint == null)
            {
                throw new ArgumentNullException("sprint");
            }

            var tw = new System.IO.StringWriter();
            var jw = JsonRetrieve.CreateWriter(tw);

            // This follows the same rule as Create: only assigned properties are written. An
            // update therefore touches only the fields the caller assigned, and assigning null
            // sends null.
            jw.WriteStartObject();

            if (sprint.IsPropertySet("Name"))
            {
                jw.WritePropertyName("name");
                jw.WriteValue(sprint.Name);
            }

            if (sprint.IsPropertySet("Goal"))
            {
                jw.WritePropertyName("goal");
                jw.WriteValue(sprint.Goal);
            }

            // State is written only on update; the create payload has no state property.
            if (sprint.IsPropertySet("State"))
            {
                jw.WritePropertyName("state");
                jw.WriteValue(sprint.State);
            }

            if (sprint.IsPropertySet("StartDate"))
            {
                jw.WritePropertyName("startDate");
                jw.WriteValue(sprint.StartDate.HasValue ? JsonRetrieve.FromDateTime(sprint.StartDate.Value) : null);
            }

            if (sprint.IsPropertySet("EndDate"))
            {
                jw.WritePropertyName("endDate");
                jw.WriteValue(sprint.EndDate.HasValue ? JsonRetrieve.FromDateTime(sprint.EndDate.Value) : null);
            }

            if (sprint.IsPropertySet("OriginBoardId"))
            {
                jw.WritePropertyName("originBoardId");
                jw.WriteValue(sprint.OriginBoardId);
            }


            jw.WriteEndObject();

            jw.Flush();
            return tw.ToString();
        }

        /// <summary>
        /// Provides the JSON representation of issues being moved to a sprint.
        /// </summary>
        /// <param name="issueKeysOrIds">Issues keys or Ids which shall be moved to a 'sprint'.</param>
        /// <returns>JSON representation of the list of issue keys or ids.</returns>
        public static string MoveIssuesToSprint(IEnumerable<string> issueKeysOrIds)
        {
            if (issueKeysOrIds == null)
            {
                throw new ArgumentNullException("issueKeysOrIds");
            }

            // This builds the same {"issues":[...]} body as
            // BacklogTransformer.MoveIssuesToBacklog, and an empty sequence gives {"issues":[]}.
            var tw = new System.IO.StringWriter();
            var jw = JsonRetrieve.CreateWriter(tw);
            jw.WriteStartObject();
            jw.WritePropertyName("issues");
            jw.WriteStartArray();
            foreach (var issueKeyOrId in issueKeysOrIds)
            {
                jw.WriteValue(issueKeyOrId);
            }

            jw.WriteEndArray();
            jw.WriteEndObject();
            jw.Flush();
            return tw.ToString();
        }
    }
}
