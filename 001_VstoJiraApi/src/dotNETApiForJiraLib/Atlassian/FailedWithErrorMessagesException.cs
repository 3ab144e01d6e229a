/*
 * Exception carrying server error text as a list of plain messages and a list of name/value field
 * errors. The client fills both lists through the internal add methods, and Message is rebuilt
 * from them on every read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace dotNETApiForJiraLib.Atlassian
{
    [Serializable]
    public class FailedWithErrorMessagesException : Exception
    {
        private readonly List<string> _messages;
        private readonly List<KeyValuePair<string, string>> _errors;

        /// <summary>
        /// Deserialization restores only base exception state; the lists come back empty, so
        /// Message is empty after a round trip.
        /// </summary>
        protected FailedWithErrorMessagesException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this._errors = new List<KeyValuePair<string, string>>();
            this._messages = new List<string>();
        }
        internal FailedWithErrorMessagesException()
            : base()
        {
            this._errors = new List<KeyValuePair<string, string>>();
            this._messages = new List<string>();
        }

        internal void AddMessage(string msg)
        {
            // Null arguments are rejected; empty strings and duplicates are kept in order.
            if (msg == null)
            {
                throw new ArgumentNullException("msg");
            }
            this._messages.Add(msg);
        }

        internal void AddError(string name, string msg)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (msg == null)
            {
                throw new ArgumentNullException("msg");
            }
            this._errors.Add(new KeyValuePair<string, string>(name, msg));
        }

        public IEnumerable<string> Messages
        {
            get { return this._messages; }
        }

        public IEnumerable<KeyValuePair<string, string>> Errors
        {
            get { return this._errors; }
        }

        public override string Message
        {
            get
            {
                // Messages come first, then errors as "name" : text, one per line. E.g. message x
                // and error (summary, required) give x, a line break, then "summary" : required.
                // With nothing added the result is an empty string.
                var strBldr = new StringBuilder();
                foreach (string strMsg in this._messages)
                {
                    if (strBldr.Length > 0)
                    {
                        strBldr.AppendLine();
                    }
                    strBldr.Append(strMsg);
                }

                foreach (KeyValuePair<string, string> pairMsg in this._errors)
                {
                    if (strBldr.Length > 0)
                    {
                        strBldr.AppendLine();
                    }
                    strBldr.AppendFormat("\"{0}\" : {1}", pairMsg.Key, pairMsg.Value);
                }
                return strBldr.ToString();
            }
        }
    }
}
