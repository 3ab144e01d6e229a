namespace dotNETApiForJiraLib.Jira.Transform
{
    using System;
    using System.Collections.Generic;
    using Atlassian;
    using Newtonsoft.Json;

    /// <summary>
    /// Transforms an object model of an backlog to a corresponding supported Jira JSON syntax.
    /// </summary>
    internal static class BacklogTransformer
    {
        /// <summary>
        /// Provides the JSON representation of issues being moved to the backlog.
        /// </summary>
        /// <param name="issueKeysOrIds">The keys or ids of the issues to be moved to the backlog.</param>
        /// <returns>JSON representation of the list of issue keys or ids.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="issueKeysOrIds"/> is <c>null</c>.</exception>
        public static string MoveIssuesToBacklog(IEnumerable<string> issueKeysOrIds)
        {
            // Rejects a null sequence before anything is written, so no partial JSON is produced.
            if (issueKeysOrIds == null)
            {
                throw new ArgumentNullException("issueKeysOrIds");
            }

            // The body has the form {"issues":[...]}, with each key or id written as a JSON string
            // in enumeration order. For example, "ABC-1" and "10002" give
            // {"issues":["ABC-1","10002"]}.
            var tw = new System.IO.StringWriter();
            var jw = JsonRetrieve.CreateWriter(tw);
            jw.WriteStartObject();
            jw.WritePropertyName("issues");
            jw.WriteStartArray();
            // The sequence is enumerated exactly once here. An empty sequence still yields
            // {"issues":[]}.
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
