using System.Collections.Generic;
using System.Text;

namespace VstoJira.Api.Extentions
{
   public static class ExceptionExtensions
   {
      /// <summary>
      /// Joins messages from the outermost exception down the InnerException chain. For example,
      /// outer "A" with inner "B" gives "A\nB". Only the outermost stack trace is appended.
      /// </summary>
      public static string GetMessageStackString(this System.Exception exception, bool includeStackTrace = false, string delimeter = "\n")
      {
         var sb = new StringBuilder();

         for ( var currentException = exception; currentException != null; currentException = currentException.InnerException )
         {
            // Skips the delimiter when the text already ends with it, for example after an
            // AggregateException added no message.
            if ( sb.Length > 0 && !sb.ToString().EndsWith(delimeter) )
               sb.Append(delimeter);

            // do not include aggregate exceptions, since they don't have useful information, only its inner exception collection
            if ( !(currentException is System.AggregateException) )
               sb.Append(currentException.Message);
         }

         if ( includeStackTrace && exception != null )
            sb.Append(string.Format("\n\n{0}", exception.StackTrace));

         return sb.ToString();
      }

      /// <summary>
      /// Same walk as above but returns one entry per message. An AggregateException contributes
      /// only its InnerException, which is its first inner exception.
      /// </summary>
      public static IEnumerable<string> GetMessageStackStrings(this System.Exception exception, bool includeStackTrace = false)
      {
         var list = new List<string>();

         for ( var currentException = exception; currentException != null; currentException = currentException.InnerException )
         {
            // do not include aggregate exceptions, since they don't have useful information, only its inner exception collection
            if ( !(currentException is System.AggregateException) )
               list.Add(currentException.Message);
         }

         if ( includeStackTrace && exception != null )
            list.Add(exception.StackTrace);

         return list;
      }
   }
}
