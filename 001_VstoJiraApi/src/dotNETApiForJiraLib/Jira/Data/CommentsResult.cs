using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.Data
{
    public class CommentsResult : PagedResult<Comment>
    {
        /// <summary>Key of the issue the comments belong to.</summary>
        public string IssueKey { get; internal set; }

        public IEnumerable<Comment> Comments
        {
            get { return Items; }
        }
    }
}
