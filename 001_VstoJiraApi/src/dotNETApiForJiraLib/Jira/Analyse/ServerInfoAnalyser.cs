namespace dotNETApiForJiraLib.Jira.Analyse
{
    using System;
    using System.Xml;
    using dotNETApiForJiraLib.Jira.Data;

    /// <summary>
    /// This class is used to analyse the xml text from
    /// Jira and convert it into an instance of 
    /// the <see cref="ServerInfo"/> class.
    /// </summary>
    internal static class ServerInfoAnalyser
    {
        /// <summary>
        /// This method extracts a 'ServerInfo' instance from
        /// the xml representation.
        /// </summary>
        /// <param name="doc">The document to analyse.</param>
        /// <returns>The server-info object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="doc"/> is <c>null</c>.</exception>
        public static ServerInfo Analyse(XmlDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            // Each value is looked up on its own under "data". A missing element leaves that
            // property at its default, so even an empty response returns an object rather than
            // null.
            ServerInfo info = new ServerInfo();

            XmlNode id = doc.DocumentElement.SelectSingleNode("data/baseUrl");
            if (id != null)
            {
                info.BaseUrl = id.InnerText;
            }

            id = doc.DocumentElement.SelectSingleNode("data/version");
            if (id != null)
            {
                info.Version = id.InnerText;
            }

            id = doc.DocumentElement.SelectSingleNode("data/serverTitle");
            if (id != null)
            {
                info.ServerTitle = id.InnerText;
            }

            return info;
        }
    }
}
