namespace VstoJira.Api.JiraRestServices
{
    using dotNETApiForJiraLib.Jira.Data;
    using log4net;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using VstoJira.Api.Helpers;
    using VstoJira.Api.Interface;
    using VstoJira.Api.JiraModels;

    public class JiraRestCommentService : JiraRestBase, IJiraRestCommentService
    {
        public JiraRestCommentService(ILanguageHelper languageHelper, IConfigurationHelper configurationHelper, ILog logger, JiraIssueFieldDefinitions jiraIssueFieldDefinitions) :  base (languageHelper, configurationHelper, logger)
        {
            // base class constructor called
        }

        /// <summary>
        /// Loads comments in batches of 50 issues, and waits on each batch with UI polling before
        /// starting the next. For example, 120 issues give batches of 50, 50 and 20. updater is
        /// used without a null check, so it must not be null.
        /// </summary>
        public async Task<Dictionary<string,CommentsResult>> GetCommentIssueDictionaryAsync(IProgressUpdater updater, List<JiraIssue> issues, int maxComments)
        {
            var issueCommentDictionary = new Dictionary<string, CommentsResult>();

            var maximum = 0;
            var total = issues.Count;
            // tasks mapper for comments of issue ranges
            var taskCommentMapper = new List<Task<List<CommentsResult>>>();
            int currentIndex, rangeStep = 50;
            for (var i = 0; i < issues.Count; i += rangeStep)
            {
                rangeStep = 50;
                currentIndex = issues.Count;
                if ((i + 50) > currentIndex)
                {
                    // Only the last, short batch reaches this line. A count that is an exact
                    // multiple of 50 never does.
                    rangeStep = currentIndex % 50;
                }
                
                var range = issues.GetRange(i, rangeStep);
                // Cancelling before a batch keeps the batches already loaded. Cancelling during
                // the wait below returns null instead.
                if (updater.IsCancelled)
                {
                    break;
                }

                maximum += rangeStep;
                updater.UpdateProgress(maximum, total, "Loading comments", false, true);
                var issueMapper = this.GetListIssueCommentsByRange(range);
                UIWaitForTask.WaitWithUIPolling(issueMapper, updater);
                if (updater != null && updater.IsCancelled)
                {
                    return null;
                }

                taskCommentMapper.Add(issueMapper);
            }

            // Every task has already finished here, so this only collects the results. Empty input
            // yields an empty dictionary.
            var commentsResponseArray = await Task.WhenAll(taskCommentMapper);
            if (commentsResponseArray.Count() > 0)
            {
                foreach (var comments in commentsResponseArray)
                {
                    foreach (var comment in comments)
                    {
                        // Throws if the same issue key appears twice in the input.
                        issueCommentDictionary.Add(comment.IssueKey, comment);
                    }
                }
            }

            return issueCommentDictionary;
        }

        /// <summary>
        /// Requests comments for all issues in the range at once. Blank keys are skipped, and
        /// issues without comments are left out of the result.
        /// </summary>
        public async Task<List<CommentsResult>> GetListIssueCommentsByRange(List<JiraIssue> range)
        {
            var issueCommentDictionary = new List<CommentsResult>();

            // tasks mapper for comments of each issue
            var commentTaskMapper = new List<Task<CommentsResult>>();

            foreach (var issue in range)
            {
                var issuekey = issue.GetKey();
                if (!string.IsNullOrWhiteSpace(issuekey))
                {
                    Task<CommentsResult> comment = this.CreateLib4JClient().GetIssueCommentsAsync(issuekey, 0, this._configurationHelper.GetIsCloudConnection());
                    commentTaskMapper.Add(comment);
                }
            }

            var commentsResponseArray = await Task.WhenAll(commentTaskMapper);
            if (commentsResponseArray.Count() > 0)
            {
                foreach (var comments in commentsResponseArray)
                {
                    if (comments.Comments.Count() > 0)
                    {
                        issueCommentDictionary.Add(comments);
                    }
                }
            }

            return issueCommentDictionary;
        }
    }
}
