/*
 * Describes one issue for an add-or-update request, with nullable ids, a key and child items to
 * move.
 */
using System.Collections.Generic;

namespace VstoJira.Api.R4JCloudConnections
{
    public class R4JIssueToAddOrUpdate
    {
        public long? id;
        public long? jiraIssueId;
        public string jiraIssueKey;
        public List<R4JIssueToMove> items;
        /// <summary>
        /// Stores the given list reference itself, so later changes to that list show up here.
        /// </summary>
        public R4JIssueToAddOrUpdate(
        long? newId, long? newJiraIssueId, string newJiraIssueKey, List<R4JIssueToMove> newitems)
        {
            this.id = newId;
            this.jiraIssueId = newJiraIssueId;
            this.jiraIssueKey = newJiraIssueKey;
            this.items = newitems;
        }


    }
}
