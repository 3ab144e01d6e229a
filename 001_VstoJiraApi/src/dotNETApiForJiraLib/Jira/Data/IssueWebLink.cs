namespace dotNETApiForJiraLib.Jira.Data
{
    public class IssueWebLink
    {
        public string Id { get; set; }
        /// <summary>The application type of the link (application.type).</summary>
        public string Type { get; set; }
        public string Url { get; set; }
        public string Title { get; set; }
    }
}
