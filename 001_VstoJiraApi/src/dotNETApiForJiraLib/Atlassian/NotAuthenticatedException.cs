/*
 * Exception signalling a rejected login that carries the server's response body text, never null
 * when the client builds it; after deserialization Body is not restored and is null.
 */
using System;
using System.Runtime.Serialization;

namespace dotNETApiForJiraLib.Atlassian
{
    [Serializable]
    public class NotAuthenticatedException : Exception
    {
        internal NotAuthenticatedException(string body) : base()
        {
            this.Body = body ?? string.Empty;
        }

        protected NotAuthenticatedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }

        public string Body
        {
            get;
            private set;
        }
    }
}
