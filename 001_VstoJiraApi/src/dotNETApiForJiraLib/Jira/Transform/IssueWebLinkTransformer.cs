/*
 * Builds the JSON body for creating an issue's remote link by assembling an XML tree and
 * converting it with JsonRetrieve.FromXDocument.
 */
using dotNETApiForJiraLib.Atlassian;
using dotNETApiForJiraLib.Jira.Data;
using System;
using System.Xml.Linq;

namespace dotNETApiForJiraLib.Jira.Transform
{
    internal static class IssueWebLinkTransformer
    {
        public static string CreateIssueWebLink(IssueWebLink create, bool isConfluenceLinks)
        {
            if (create == null)
            {
                throw new ArgumentNullException(nameof(create));
            }
            // Confluence URLs are checked for ?pageId= before the absolute-URI check. A
            // non-Confluence URL that is null or relative fails TryCreate and raises
            // ArgumentException.
            if (isConfluenceLinks && !create.Url.Contains("?pageId="))
            {
                throw new ArgumentException("Url does not contain pageId");
            }
            if (!Uri.TryCreate(create.Url, UriKind.Absolute, out Uri parsedUrl))
            {
                throw new ArgumentException("Url is invalid");
            }

            XDocument doc = new XDocument();
            XElement root = new XElement("root");
            XElement element;

            if (isConfluenceLinks)
            {
                // Takes the text after the first '?', up to any next '?'. For
                // .../viewpage.action?pageId=42 the globalId becomes "appId=dummy&pageId=42".
                string query = create.Url.Split('?')[1];
                element = new XElement("globalId", "appId=dummy&" + query);
                root.Add(element);

                element = new XElement("application");
                element.Add(new XElement("type", "com.atlassian.confluence"));
                element.Add(new XElement("name", "System Confluence"));
                root.Add(element);

                element = new XElement("relationship", "Wiki Page");
                root.Add(element);
            }

            element = new XElement("object");
            // Confluence links always get the title "Wiki Page", and create.Title is ignored.
            element.Add(new XElement("title", isConfluenceLinks ? "Wiki Page" : create.Title));
            element.Add(new XElement("url", create.Url));
            root.Add(element);

            doc.Add(root);

            return JsonRetrieve.FromXDocument(doc);
        }
    }
}
