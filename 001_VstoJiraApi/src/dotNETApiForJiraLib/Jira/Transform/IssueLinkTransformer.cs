namespace dotNETApiForJiraLib.Jira.Transform
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Linq;
    using Atlassian;

    /// <summary>
    /// Transforms an object model of an issue link to a corresponding supported Jira JSON syntax.
    /// </summary>
    internal static class IssueLinkTransformer
    {
        /// <summary>
        /// Provides the JSON representation of a create issue link.
        /// </summary>
        /// <param name="create">Object being transformed.</param>
        /// <returns>JSON representation of the object.</returns>
        public static string CreateIssueLink(CreateData.CreateIssueLink create)
        {
            if (create == null)
            {
                throw new ArgumentNullException("create");
            }

            // The payload is built as an XML tree and turned into the returned string by
            // JsonRetrieve.FromXDocument. Its nesting lays out type/name, inwardIssue/key and
            // outwardIssue/key.
            XDocument doc = new XDocument();

        // Root
        XElement root = new XElement(
            "root",
            new XElement(
                "type",
                new XElement(
                    "name",
                    create.LinkTypeName)),
            new XElement(
                "inwardIssue",
                new XElement(
                    "key",
                    create.InIssueKey)),
            new XElement(
                "outwardIssue",
                new XElement(
                    "key",
                    create.OutIssueKey)));
        
            // Check for the comment
            if (!string.IsNullOrWhiteSpace(create.Comment))
            {
            // A null, empty or whitespace-only comment adds no comment element at all. Otherwise
            // the text is nested as comment/body.
            root.Add(new XElement("comment", new XElement("body", create.Comment)));
        }
            
            doc.Add(root);

            return JsonRetrieve.FromXDocument(doc);
        }
    }
}
