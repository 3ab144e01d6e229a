using System.Xml;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    /// <summary>
    /// Support functions to analyse XML from JIRA server
    /// </summary>
    internal static class AnalyseHelper
    {
        /// <summary>
        /// Function to determine if a JSON element was originally null from an XML conversion.
        /// </summary>
        /// <param name="xml">XML generated from a JSON node.</param>
        /// <returns>True if the JSON node was null</returns>
        public static bool IsXmlJsonNull(XmlNode xml)
        {
            // A node with no child elements and no text nodes counts as null, so an empty element
            // also reads as null.
            return xml.SelectNodes("*|child::text()").Count == 0;
        }
    }
}
