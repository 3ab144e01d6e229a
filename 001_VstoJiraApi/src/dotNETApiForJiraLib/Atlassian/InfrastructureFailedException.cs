/*
 * Exception thrown when a request fails for reasons other than authentication or a parsed error
 * reply. It keeps the underlying error both as InnerException and as InfrastructureException, with
 * an empty message.
 */
using System;
using System.Runtime.Serialization;

namespace dotNETApiForJiraLib.Atlassian
{
    [Serializable]
    public class InfrastructureFailedException : Exception
    {
        private readonly Exception _infraException;
        /// <summary>
        /// The private field is not restored here, so InfrastructureException is null after
        /// deserialization while InnerException survives.
        /// </summary>
        protected InfrastructureFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
        internal InfrastructureFailedException()
            : base(string.Empty)
        {
            this._infraException = null;
        }
        internal InfrastructureFailedException(Exception infrastructure)
            : base(string.Empty, infrastructure)
        {
            this._infraException = infrastructure;
        }

        public Exception InfrastructureException
        {
            get { return this._infraException; }
        }
    }
}
