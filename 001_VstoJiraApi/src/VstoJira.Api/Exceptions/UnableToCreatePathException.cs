/*
 * Serializable exception that carries only a message; the protected constructor rebuilds it from
 * SerializationInfo when it is deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace VstoJira.Api.Exceptions
{
   [Serializable]
   public class UnableToCreatePathException : Exception
   {
      #region overloads

      public UnableToCreatePathException(string message) : base(message)
      {
      }

      #endregion

      #region Serialziation

      protected UnableToCreatePathException(SerializationInfo info, StreamingContext context)
        : base(info, context)
      {
      }

      #endregion
   }
}
