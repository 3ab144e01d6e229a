namespace dotNETApiForJiraLib.Jira.Transform
{
    using System;
    using Atlassian;
    using CreateData;
    using Newtonsoft.Json;

    /// <summary>
    /// Transforms an object model of a comment to a corresponding supported Jira JSON syntax.
    /// </summary>
    internal static class CommentTransformer
    {
        /// <summary>
        /// Provides the JSON representation of a create comment.
        /// </summary>
        /// <param name="comment">Comment being created.</param>
        /// <returns>JSON representation of the data object to be created.</returns>
        public static string Create(CreateComment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException("comment");
            }

            var data = comment.CreateData;
            var tw = new System.IO.StringWriter();
            var jw = JsonRetrieve.CreateWriter(tw);

            // Each property is written only when its value is non-null, so an unset body is
            // omitted rather than sent as JSON null.
            jw.WriteStartObject();

            if (data.Body != null)
            {
                jw.WritePropertyName("body");
                jw.WriteValue(data.Body);
            }

            // The visibility object appears when either part is set. It then holds only the
            // non-null parts, so a type alone gives a visibility object with just "type".
            if (data.VisibilityType != null || data.VisibilityValue != null)
            {
                jw.WritePropertyName("visibility");
                jw.WriteStartObject();
                if (data.VisibilityType != null)
                {
                    jw.WritePropertyName("type");
                    jw.WriteValue(data.VisibilityType);
                }

                if (data.VisibilityValue != null)
                {
                    jw.WritePropertyName("value");
                    jw.WriteValue(data.VisibilityValue);
                }

                jw.WriteEndObject();
            }

            jw.WriteEndObject();
            jw.Flush();
            return tw.ToString();
        }
    }
}
