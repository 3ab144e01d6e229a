/*
 * Reads a whole stream as text in the given encoding and returns it; disposing the reader also
 * closes the stream.
 */
using System;
using System.IO;
using System.Text;

namespace dotNETApiForJiraLib.Atlassian
{
    internal static class StreamToString
    {
        public static string ConvertToString(Encoding en, Stream streamIn)
        {
            if (en == null)
            {
                throw new ArgumentNullException("en");
            }
            if (streamIn == null)
            {
                throw new ArgumentNullException("streamIn");
            }
            string strReadContent;
            // StreamReader lets a byte-order mark in the stream override the given encoding.
            using (var streamReader = new StreamReader(streamIn, en))
            {
                strReadContent = streamReader.ReadToEnd();               
            }
            return strReadContent;
        }
    }
}
