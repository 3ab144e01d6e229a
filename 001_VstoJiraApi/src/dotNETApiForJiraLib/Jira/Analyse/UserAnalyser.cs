namespace dotNETApiForJiraLib.Jira.Analyse
{
    using System;
    using System.Xml;
    using dotNETApiForJiraLib.Atlassian;
    using dotNETApiForJiraLib.Jira.Data;

    /// <summary>
    /// This class analyses json values of the 
    /// <see cref="User"/> type.
    /// </summary>
    internal static class UserAnalyser
    {
        /// <summary>
        /// This method analyses the given XML node and create an
        /// instance of the <see cref="User"/> object from the values.
        /// </summary>
        /// <param name="node">XML nodes that represent an user.</param>
        /// <returns>The user.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="node"/> is <c>null</c>.</exception>
        public static User AnalyseUser(XmlNode node)
        {
            // The single-argument form always reads the server layout, where the user is named by
            // the name element.
            return AnalyseUser(node, false);
        }

        /// <summary>
        /// As <see cref="AnalyseUser(XmlNode)"/>; a Cloud user is named by its accountId.
        /// </summary>
        public static User AnalyseUser(XmlNode node, bool isCloud)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            // The element picked here becomes User.Name, so for Cloud the Name holds the
            // accountId, not a login name.
            XmlNode xmlName = node.SelectSingleNode(isCloud ? "accountId" : "name");
            if (xmlName == null)
            {
                // A node without the naming element yields null rather than a half-filled user;
                // callers must check for null.
                return null;
            }

            User user = new User();

            user.Name = xmlName.InnerText;
            // The remaining elements are optional; an absent one leaves its property at the
            // default.
            XmlNode xmlMail = node.SelectSingleNode("emailAddress");
            if (xmlMail != null)
            {
                user.Mail = xmlMail.InnerText;
            }

            XmlNode xmlDisplayName = node.SelectSingleNode("displayName");
            if (xmlDisplayName != null)
            {
                user.DisplayName = xmlDisplayName.InnerText;
            }

            XmlNode xmlActive = node.SelectSingleNode("active");
            if (xmlActive != null)
            {
                user.Active = xmlActive.InnerText.ToBool();
            }

            XmlNode xmlTimeZone = node.SelectSingleNode("timeZone");
            if (xmlTimeZone != null)
            {
                user.TimeZone = xmlTimeZone.InnerText;
            }

            XmlNode xmlLocale = node.SelectSingleNode("locale");
            if (xmlLocale != null)
            {
                user.Locale = xmlLocale.InnerText;
            }

            return user;
        }
    }
}
