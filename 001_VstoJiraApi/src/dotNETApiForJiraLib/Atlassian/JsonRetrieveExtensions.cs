/*
 * Extension methods on the response text read from the server, each passing its arguments
 * unchanged to the JsonRetrieve conversion of the same name, so a caller can write
 * content.ToInt().
 */
using System;

namespace dotNETApiForJiraLib.Atlassian
{
    /// <summary>The conversions of <see cref="JsonRetrieve"/> as extensions of the text read from the server.</summary>
    internal static class JsonRetrieveExtensions
    {
        public static bool ToBool(this string content)
        {
            return JsonRetrieve.ToBool(content);
        }

        public static int ToInt(this string content)
        {
            return JsonRetrieve.ToInt(content);
        }

        public static DateTime ToDate(this string content)
        {
            return JsonRetrieve.ToDate(content);
        }

        public static DateTime ToDateTime(this string content)
        {
            return JsonRetrieve.ToDateTime(content);
        }

        /// <summary>
        /// The prototype is passed on as given, for example a field's ValuePrototype.
        /// </summary>
        public static object ToValue(this string content, object valuePrototype)
        {
            return JsonRetrieve.ToValue(content, valuePrototype);
        }
    }
}
