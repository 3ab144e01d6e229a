/*
 * Settable data for a new link: its type name, the two issue keys it joins and a comment.
 */
namespace dotNETApiForJiraLib.Jira.CreateData
{
    public class CreateIssueLink
    {
        public string LinkTypeName { get; set; }
        public string InIssueKey { get; set; }
        public string OutIssueKey { get; set; }
        public string Comment { get; set; }
    }
}
