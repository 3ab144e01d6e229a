namespace dotNETApiForJiraLib.Jira.Analyse
{
    using System;
    using System.Xml;
    using dotNETApiForJiraLib.Jira.Data;

    /// <summary>
    /// This class analyses json values of the 
    /// <see cref="StatusCategory"/> type.
    /// </summary>
    internal static class StatusCategoryAnalyser
    {
        /// <summary>
        /// This method analyses the given XML node and creates
        /// a <see cref="StatusCategory"/> object.
        /// </summary>
        /// <param name="xmlStatusCategoryRoot">Values to analyse.</param>
        /// <returns>The status category.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="xmlStatusCategoryRoot"/> is <c>null</c>.</exception>
        public static StatusCategory Analyse(XmlNode xmlStatusCategoryRoot)
        {
            // A missing node is an error here because the caller passes the statusCategory element
            // it already found.
            if (xmlStatusCategoryRoot == null)
            {
                throw new ArgumentNullException("xmlStatusCategoryRoot");
            }

            // Key and name are both optional; a category with neither still comes back with
            // default values.
            StatusCategory category = new StatusCategory();
            XmlNode xmlKey = xmlStatusCategoryRoot.SelectSingleNode("key");
            if (xmlKey != null)
            {
                category.Key = xmlKey.InnerText;
            }

            XmlNode xmlName = xmlStatusCategoryRoot.SelectSingleNode("name");
            if (xmlName != null)
            {
                category.Name = xmlName.InnerText;
            }

            return category;
        }
    }
}
