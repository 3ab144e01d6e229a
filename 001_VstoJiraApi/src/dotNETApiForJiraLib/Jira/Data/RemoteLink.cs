using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.Data
{
    /// <summary>
    /// Clase para las diferentes lineas de un atributo Issue.
    /// </summary>
    public class RemoteLink
    {
        /// <summary>Lista con los links que apuntan a páginas web.</summary>
        public List<IssueWebLink> WebLinks { get; set; }
        /// <summary>Lista con los links que apuntan a páginas de confluence.</summary>
        public List<IssueWebLink> ConfluenceLinks { get; set; }
        /// <summary>Lista con los links que apuntan a páginas web.</summary>
        public Dictionary<string, string> WebLinksString { get; set; }
        /// <summary>Lista con los links que apuntan a páginas de confluence.</summary>
        public Dictionary<string, string> ConfluenceLinksString { get; set; }
    }
}
