/*
 * Log4net pattern converter that left-pads each rendered message by a per-thread count of spaces
 * and records when the latest message was written. IncreasePadding returns the old count so a
 * caller can restore it later through setPadding.
 */
using log4net.Layout.Pattern;
using System;
using System.IO;


namespace VstoJira.Api.Helpers
{
    class Log4netLeftPadLayoutRenderer : PatternLayoutConverter
    {
        [ThreadStatic]
        private static int padding = 0;
        private static DateTime lastLogTime = DateTime.Now;
        public static DateTime LastLogTime { get { return lastLogTime; } } 

        protected override void Convert(TextWriter writer, log4net.Core.LoggingEvent loggingEvent)
        {
            var message = loggingEvent.RenderedMessage;           
            // With padding 4, "abc" becomes "    abc"; zero or negative padding leaves the message
            // as it is.
            var messageWithPadding = padding > 0 ? message.PadLeft(message.Length + padding) : message;
            writer.Write(messageWithPadding);
            // Unlike padding, this timestamp is one value shared by all threads.
            lastLogTime = DateTime.Now;
        }

        internal static int IncreasePadding(int difference)
        {
            int result = padding;
            padding += difference;
            return result;
        }

        public static void setPadding(int padding)
        {
            Log4netLeftPadLayoutRenderer.padding = padding;
        }
    }
}
