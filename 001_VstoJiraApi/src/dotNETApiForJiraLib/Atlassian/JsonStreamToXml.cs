/*
 * Turns a JSON response stream into an XML document so callers can query it with XPath. The
 * payload is wrapped under a data property inside a fixed root element, and property names that
 * start with a digit, which XML element names cannot, are renamed. Any conversion failure yields
 * an empty document rather than an exception.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace dotNETApiForJiraLib.Atlassian
{    
    internal static class JsonStreamToXml
    {
        /// <summary>
        /// Matches a quoted property name that starts with a digit and is followed by a colon,
        /// capturing the name; only letters, digits and underscores are matched.
        /// </summary>
        private static Regex _regexDigitJsonName = new Regex("\\\"(?<invalidName>[0-9][0-9_a-zA-Z]{0,})\\\":");
        /// <summary>
        /// A name like 10000 appears in the XML as pInValid10000.
        /// </summary>
        internal const string InvalidNamePrefix = "pInValid";

        public static XmlDocument ConvertToXmlDocument(Encoding en, Stream streamIn)
        {
            if (en == null)
            {
                throw new ArgumentNullException("en");
            }
            if (streamIn == null)
            {
                throw new ArgumentNullException("streamIn");
            }
            // Returned empty when parsing throws, so its DocumentElement is null for bad input.
            XmlDocument xdoc = new XmlDocument();
            try
            {
                xdoc = JsonConvert.DeserializeXmlNode(GetJsonContent(en, streamIn), "atlassian", true);
            }
            catch 
            {
                // ok
            }
            return xdoc;
        }

        public static XDocument ConvertToXDocument(Encoding en, Stream streamIn)
        {
            if (en == null)
            {
                throw new ArgumentNullException("en");
            }
            if (streamIn == null)
            {
                throw new ArgumentNullException("streamIn");
            }
            XDocument xdoc = new XDocument();
            try
            {
                xdoc = JsonConvert.DeserializeXNode(GetJsonContent(en, streamIn), "atlassian", true);
            }
            catch
            {
                // ok
            }
            return xdoc;
        }

        // NOTE : Atlassian can return bad XML since JSON conversion frequently have names that dotNET XML will convert to non-conformant XML names.
        // Prefix any of these with pInValid
        private static string GetJsonContent(Encoding en, Stream streamIn)
        {
            var strJson = new StringBuilder();
            // Wrapping as { data : ... } (an unquoted key, which Json.NET accepts) makes arrays
            // and scalars children of one element, e.g. [1,2] becomes { data : [1,2]}.
            strJson.Append("{ data : ");
            int iLen = strJson.Length;
            using (var streamReader = new StreamReader(streamIn, en))
            {
                strJson.Append(streamReader.ReadToEnd());
            }
            // An empty body becomes {} so the wrapper stays valid JSON.
            if (strJson.Length == iLen)
            {
                strJson.Append("{}");
            }
            strJson.Append("}");
            // E.g. "10000": becomes "pInValid10000":.
            return _regexDigitJsonName.Replace(strJson.ToString(), "\"pInValid${invalidName}\":");
        }
    }
}
