/*
 * Static helpers converting between the server's JSON or ISO text and .NET values: booleans, ints,
 * arbitrary typed values via Json.NET, date-times with a UTC offset, plain dates and XDocuments,
 * plus a JSON writer preset for dates. Date-times are written with an offset that has no colon and
 * are read back after the colon is restored.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace dotNETApiForJiraLib.Atlassian
{
    internal static class JsonRetrieve
    {
        /// <summary>
        /// ISO output and offset-aware parsing of date strings; CreateWriter copies its date
        /// format.
        /// </summary>
        private static JsonSerializerSettings _settingsDateTime = new JsonSerializerSettings()
        {
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateParseHandling = DateParseHandling.DateTimeOffset,
        };
        /// <summary>
        /// Used by the F specifier in FromDateTime and for parsing in ToDateTime; zzz yields an
        /// offset such as +01:00.
        /// </summary>
        private static DateTimeFormatInfo _formatIsoDateTime = new DateTimeFormatInfo()
        {
            FullDateTimePattern = "yyyy-MM-dd'T'HH:mm:ss'.'fffzzz",
        };

        private static DateTimeFormatInfo _formatIsoDate = new DateTimeFormatInfo()
        {
            FullDateTimePattern = "yyyy-MM-dd",
            ShortDatePattern = "yyyy-MM-dd",
            ShortTimePattern = string.Empty,
            LongDatePattern = "yyyy-MM-dd",
            LongTimePattern = string.Empty,
        };
        public static bool ToBool(string content)
        {
            // Parses JSON text such as true or 42; text Json.NET cannot convert to the type
            // throws.
            return (bool)JsonConvert.DeserializeObject(content, typeof(bool));
        }

        public static int ToInt(string content)
        {
            return (int)JsonConvert.DeserializeObject(content, typeof(int));
        }

        /// <summary>
        /// valuePrototype supplies both the target type and the fallback. Null content returns it
        /// unchanged, string targets get the content raw, blank content returns the prototype, and
        /// anything else is parsed as JSON, with DateTime using the offset-aware settings. E.g.
        /// prototype 0 with content "7" gives 7. valuePrototype must be non-null whenever content
        /// is.
        /// </summary>
        public static object ToValue(string content, object valuePrototype)
        {
            if (content == null)
            {
                return valuePrototype;
            }
            Type protoType = valuePrototype.GetType();
            if (protoType == typeof(string))
            {
                return content;
            }
            else
            {
                if (string.IsNullOrEmpty(content.Trim()))
                {
                    return valuePrototype;
                }
                if (protoType == typeof(DateTime))
                {
                    return JsonConvert.DeserializeObject(content, protoType, _settingsDateTime);
                }
                return JsonConvert.DeserializeObject(content, protoType);
            }
        }

        public static string FromValue(object valueIn)
        {
            if (valueIn == null)
            {
                return null;
            }
            // Strings pass through as-is rather than being JSON-quoted; other values are
            // serialized, e.g. true becomes true.
            var strVal = valueIn as string;
            if (strVal != null)
            {
                return strVal;
            }
            return JsonConvert.SerializeObject(valueIn);
        }

        public static DateTime ToDateTime(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return default(DateTime);
            }
            // Puts a colon into a trailing four-digit offset so .NET parsing accepts it, e.g.
            // +0100 becomes +01:00; very short strings skip the replacement.
            if (content.Length > 3)
            {
                content = System.Text.RegularExpressions.Regex.Replace(content, @"([+-]\d\d)(\d\d)$", "$1:$2"); // Not exactly .NET acceptable ISO format - the offset +hhmm needs a colon before its minutes
            } 
            DateTime dateTimeOut;
            // AssumeUniversal applies only when the text has no offset; unparsable text gives
            // default(DateTime) rather than throwing.
            if (DateTime.TryParse(content, _formatIsoDateTime, DateTimeStyles.AssumeUniversal, out dateTimeOut))
            {
                return dateTimeOut;
            }
            return default(DateTime);
        }

        public static string FromDateTime(object valueIn)
        {
            if (valueIn == null
                || valueIn is DateTime == false)
            {
                return null;
            }
            // Formats the value in local time with the custom full pattern, so the offset comes
            // out as e.g. +01:00. The last colon, which belongs to the offset, is then removed to
            // give +0100. ToLocalTime treats an Unspecified kind as UTC.
            string strIso = string.Format(_formatIsoDateTime, "{0:F}", ((DateTime)valueIn).ToLocalTime());
            int iPosOffsetColon = strIso.LastIndexOf(":");
            if (iPosOffsetColon >= 0)
            {
                return string.Format("{0}{1}", strIso.Substring(0, iPosOffsetColon), strIso.Substring(iPosOffsetColon + 1)); // Atlassian fails on offset colon.  Remove it.
            }
            return strIso;
        }

        public static DateTime ToDate(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return default(DateTime);
            }            
            DateTime dataOut;
            // Uses the date-only patterns; unparsable input yields default(DateTime) instead of an
            // exception.
            if (DateTime.TryParse(content, _formatIsoDate, DateTimeStyles.None, out dataOut))
            {
                return dataOut;
            }
            return default(DateTime);
        }

        public static string FromDate(object valueIn)
        {
            if (valueIn == null
                || valueIn is DateTime == false)
            {
                return null;
            }
            // The d specifier maps to ShortDatePattern, giving year-month-day with no time part.
            return string.Format(_formatIsoDate, "{0:d}", (DateTime)valueIn);
        }

        public static string FromXDocument(XDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }
            // The true argument omits the root element, so only its content is serialized.
            return JsonConvert.SerializeXNode(doc, Newtonsoft.Json.Formatting.None, true);
        }

        public static JsonTextWriter CreateWriter(TextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            // Dates written with this writer come out in ISO format, converted to UTC.
            JsonTextWriter jrt = new JsonTextWriter(writer);
            jrt.DateFormatHandling = _settingsDateTime.DateFormatHandling;
            jrt.DateTimeZoneHandling = DateTimeZoneHandling.Utc;
            return jrt;
        }
    }
}
