/*
 * Carries the outcome of a service call: a settable status and a read-only list of messages, which
 * starts as Unknown with no messages.
 */
using System.Collections.Generic;

namespace VstoJira.Api.Models
{
    public class JiraServiceResult
    {
        readonly List<string> _Messages;
        public JiraServiceResultStatus Status { get; set; }
        public IEnumerable<string> Messages { get { return _Messages; } }
        public JiraServiceResult()
        {
            Status = JiraServiceResultStatus.Unknown;
            _Messages = new List<string>();
        }

        public JiraServiceResult(JiraServiceResultStatus status, IEnumerable<string> messages)
            : this()
        {
            Status = status;
            // A null messages argument leaves the list empty; otherwise items are copied, so later
            // changes to the caller's collection do not show here.
            _Messages = new List<string>();
            if (messages != null)
            {
                foreach (var item in messages)
                {
                    _Messages.Add(item);
                }
            }
        }
    }
}
