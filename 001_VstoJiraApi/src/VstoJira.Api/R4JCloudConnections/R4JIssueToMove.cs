/*
 * Holds an issue's id, key and target position for a move.
 */
namespace VstoJira.Api.R4JCloudConnections
{
    public class R4JIssueToMove
    {
        public long? jiraIssueId;
        public string jiraIssueKey;
        public long? position;

        /// <summary>
        /// Each value may be null and is stored unchecked.
        /// </summary>
        public R4JIssueToMove(
        long? newJiraIssueId, string newJiraIssueKey, long? newPosition)
        {
            this.jiraIssueId = newJiraIssueId;
            this.jiraIssueKey = newJiraIssueKey;
            this.position = newPosition;
        }


    }
}
