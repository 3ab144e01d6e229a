/*
 * Wraps the outcome of one operation: a status, a message, a duration and a typed payload, plus
 * issue-link details when the result concerns adding or removing a link. Every constructor starts
 * Duration at zero, and the list form joins several messages into one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;
using VstoJira.Api.JiraRestServices;

namespace VstoJira.Api.JiraModels
{
    public class JiraIOResult<T>
    {
        public string Message { get; set; }
        public JiraIOStatus Status { get; set; }
        public TimeSpan Duration { get; set; }
        public T Data { get; set; }

        /// <summary>The result is of adding or removing an issue link.</summary>
        public bool IsIssueLinkResult { get; set; }

        /// <summary>The links added, to be shown on the rows of their other issues too.</summary>
        public List<dotNETApiForJiraLib.Jira.CreateData.CreateIssueLink> IssueLinksInvertedRelation { get; set; }

        public JiraIOResult() : base()
        {
            // Starts as Unknown with an empty message, so Message is not null after this
            // constructor; Data is null for reference types.
            Status = JiraIOStatus.Unknown;
            Duration = TimeSpan.Zero;
            Message = string.Empty;
            Data = default(T);
        }
        public JiraIOResult(JiraIOStatus status, string message, T data)
        {
            Status = status;
            Duration = TimeSpan.Zero;
            Message = message;
            Data = data;
        }
        public JiraIOResult(JiraIOStatus status, List<string> messages, T data)
        {
            if (messages == null)
            {
                throw new ArgumentNullException("messages");
            }
            Status = status;
            Duration = TimeSpan.Zero;
            Message = string.Empty;
            Data = data;
            StringBuilder message = new StringBuilder();
            foreach (string msg in messages)
            {
                // A newline goes only between messages: ["a","b"] gives "a\nb". An empty first
                // message leaves the builder empty, so the next one gets no leading newline:
                // ["","b"] gives "b".
                string nextMessage = (message.Length == 0) ? msg : "\n" + msg;
                message.Append(nextMessage);
            }
            Message = message.ToString();
        }
    }
}
