namespace dotNETApiForJiraLib.Jira.Transform
{
    using System;
    using Atlassian;
    using Data;

    /// <summary>
    /// Transforms an object model of an filter to a corresponding supported Jira JSON syntax.
    /// </summary>
    internal static class FilterTransformer
    {
        /// <summary>
        /// Provides the JSON representation of a create JQL filter.
        /// </summary>
        /// <param name="filter">Filter being created.</param>
        /// <returns>JSON representation of the filter object to be created.</returns>
        /// <remarks>
        /// This JSON transformer refers to creating new filters using filter related JQL.
        /// </remarks>
        /// <example>
        /// <code>
        /// {
        ///  "name" : "My project backlog",
        ///  "description" : "All outstanding work for MJ"
        ///   "jql" : "project = MJ AND sprint is empty ORDER BY rank",
        ///   "favourite" : false,
        ///   "editable":false|true
        /// }
        /// </code>
        /// </example>
        public static string Create(CreateData.CreateFilter filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            var tw = new System.IO.StringWriter();
            // Unlike the other methods here, the writer is disposed. The text is read inside the
            // using block, after Flush has pushed everything into tw.
            using (var jw = JsonRetrieve.CreateWriter(tw))
            {
                jw.WriteStartObject();

                // Name and JQL are left out when they are null, empty or whitespace only. A
                // non-null description is written even when it is empty or whitespace.
                if (!String.IsNullOrWhiteSpace(filter.Name))
                {
                    jw.WritePropertyName("name");
                    jw.WriteValue(filter.Name);
                }

                // description can be 'null'.
                if (filter.Description != null)
                {
                    jw.WritePropertyName("description");
                    jw.WriteValue(filter.Description);
                }

                if (!String.IsNullOrWhiteSpace(filter.Jql))
                {
                    jw.WritePropertyName("jql");
                    jw.WriteValue(filter.Jql);
                }

                // Favourite and editable are always written, so the request states both flags
                // whether or not the caller touched them.
                jw.WritePropertyName("favourite");
                jw.WriteValue(filter.Favourite);

                jw.WritePropertyName("editable");
                jw.WriteValue(filter.Editable);

                jw.WriteEndObject();

                jw.Flush();
                return tw.ToString();
            }
        }

        /// <summary>
        /// Provides the JSON representation of a create JQL filter share permission.
        /// </summary>
        /// <param name="permission">Filter being created.</param>
        /// <returns>JSON representation of the filter share permission object to be created.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="permission"></paramref> is <c>null</c></exception>
        /// <example>
        /// <code>
        /// Filter share permission with type share "user" and view / edit permission
        /// <code>
        /// {
        /// "type":"user",
        /// "view":false,
        /// "edit":false,
        /// "userKey": "fred"
        /// }
        /// </code>
        /// Filter share permission with type share "group" and view / edit permission
        /// <code>
        /// {
        /// "type":"group",
        /// "view":false,
        /// "edit":false,
        /// "groupname": "fred"
        /// }
        /// </code>
        /// Filter share permission with type share "project" and view / edit permission
        /// <code>
        /// {
        /// "type":"project",
        /// "view":false,
        /// "edit":false,
        /// "projectId": 1234
        /// }
        /// </code>
        /// </code>
        /// </example>
        public static string CreateFilterSharePermission(CreateData.CreateFilterSharePermission permission)
        {
            if (permission == null)
            {
                throw new ArgumentNullException("permission");
            }

            var tw = new System.IO.StringWriter();
            var jw = JsonRetrieve.CreateWriter(tw);

            // The type goes first and decides which type-specific property follows. Edit and view
            // are then written for every type.
            jw.WriteStartObject();
            jw.WritePropertyName("type");
            jw.WriteValue(permission.FilterShareType);
            // FilterShareType has to match the runtime subclass for "project", "group" and "user",
            // because the cast result is used directly. Any other type string writes only type,
            // edit and view.
            switch (permission.FilterShareType)
            {
                case "project":
                    var projectPermCreate = permission as CreateData.CreateFilterProjectSharePermission;
                    // A project share identifies the project by its numeric id, for example
                    // "projectId":1234.
                    jw.WritePropertyName("projectId");
                    jw.WriteValue(projectPermCreate.ProjectId);
                    break;
                case "group":
                    var groupPermCreate = permission as CreateData.CreateFilterGroupSharePermission;
                    jw.WritePropertyName("groupname");
                    jw.WriteValue(groupPermCreate.GroupName);
                    break;
                case "user":
                    var userPermCreate = permission as CreateData.CreateFilterUserSharePermission;
                    jw.WritePropertyName("userKey");
                    jw.WriteValue(userPermCreate.UserKey);
                    break;
            }

            jw.WritePropertyName("edit");
            jw.WriteValue(permission.Edit);

            jw.WritePropertyName("view");
            jw.WriteValue(permission.View);

            jw.WriteEndObject();

            jw.Flush();
            return tw.ToString();
        }

        /// <summary>
        /// Provides the JSON representation of a view / edit filter share permission.
        /// </summary>
        /// <param name="permission">Filter share permission object being viewed in / edited to Jira.</param>
        /// <returns>JSON representation of the filter share permission object being viewed / edited to Jira.</returns>
        /// <example>
        /// <code>
        /// Filter share permission with type share "user" and view / edit permission
        /// <code>
        /// {
        /// "type":"user",
        /// "view":false,
        /// "edit":false,
        /// "userKey": "fred"
        /// }
        /// </code>
        /// Filter share permission with type share "group" and view / edit permission
        /// <code>
        /// {
        /// "type":"group",
        /// "view":false,
        /// "edit":false,
        /// "groupname": "fred"
        /// }
        /// </code>
        /// Filter share permission with type share "project" and view / edit permission
        /// <code>
        /// {
        /// "type":"project",
        /// "view":false,
        /// "edit":false,
        /// "projectId": 1234
        /// }
        /// </code>
        /// </code>
        /// </example>
        /// <exception cref="ArgumentNullException"><paramref name="permission"/> is <c>null</c>.</exception>
        public static string FilterSharePermission(FilterSharePermission permission)
        {
            if (permission == null)
            {
                throw new ArgumentNullException("permission");
            }

            var tw = new System.IO.StringWriter();
            var jw = JsonRetrieve.CreateWriter(tw);

            // This uses the same layout as CreateFilterSharePermission, but the type-specific
            // value is read from the linked Project, Group or User object.
            jw.WriteStartObject();
            jw.WritePropertyName("type");
            jw.WriteValue(permission.FilterShareType);
            // FilterShareType must match the runtime subclass, and the matching Project, Group or
            // User must be set. Unlisted types write no identifying property.
            switch (permission.FilterShareType)
            {
                case "project":
                    var projectPermission = permission as FilterProjectSharePermission;
                    jw.WritePropertyName("projectId");
                    jw.WriteValue(projectPermission.Project.Id);
                    break;
                case "group":
                    var groupPermission = permission as FilterGroupSharePermission;
                    jw.WritePropertyName("groupname");
                    jw.WriteValue(groupPermission.Group.Name);
                    break;
                case "user":
                    var userPermission = permission as FilterUserSharePermission;
                    jw.WritePropertyName("userKey");
                    jw.WriteValue(userPermission.User.Name);
                    break;
            }

            jw.WritePropertyName("edit");
            jw.WriteValue(permission.Edit);

            jw.WritePropertyName("view");
            jw.WriteValue(permission.View);

            jw.WriteEndObject();

            jw.Flush();
            return tw.ToString();
        }
    }
}
