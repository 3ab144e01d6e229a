/*
 * Id and key returned for an issue; only the library sets them.
 */
namespace dotNETApiForJiraLib.Jira.CreateData
{
    public class CreateIssueResult
    {
        public string Id { get; internal set; }
        public string Key { get; internal set; }
    }
}
