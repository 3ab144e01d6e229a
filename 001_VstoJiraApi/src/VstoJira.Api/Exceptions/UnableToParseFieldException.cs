/*
 * Serializable exception that carries only a message, with a Get factory that formats the message
 * and a protected constructor used during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace VstoJira.Api.Exceptions
{
   [Serializable]
   public class UnableToParseFieldException : Exception
   {
      #region overloads
      public UnableToParseFieldException(string message) : base(message)
      {
      }
      #endregion

      #region Factory Methods
      /// <summary>
      /// Builds the message with string.Format, so args must match the format's placeholders or
      /// string.Format throws FormatException.
      /// </summary>
      public static UnableToParseFieldException Get(string format, params object[] args)
      {
         return new UnableToParseFieldException(string.Format(format, args));
      }
      #endregion

      #region Serialziation
      protected UnableToParseFieldException(SerializationInfo info, StreamingContext context)
        : base(info, context) { }
      #endregion
   }
}
