using System;

namespace VstoJira.Api.JiraModels
{
    public static class JiraIssueKeyExtensions
    {
        /// <summary>
        /// The project key of the issue: its "project.key" value, or else the prefix of its issue key.
        /// </summary>
        public static string GetProjectKey(this JiraIssue issue, bool removeProjectKeyFrom)
        {
            var projectKey = Convert.ToString(issue.GetValue(VstoConstants.projectKey));
            // With no project.key value, the key prefix is used: "TP-12" gives "TP", and a key
            // without '-' is returned whole.
            return string.IsNullOrEmpty(projectKey) ? issue.GetKey().Split('-')[0] : projectKey;
        }

        /// <summary>The number of the issue key ("TP-12" gives 12; 0 without a number).</summary>
        public static long GetKeyNumeric(this JiraIssue issue)
        {
            long number;
            var key = issue.GetKey();
            // Without '-', LastIndexOf returns -1, so the whole key is parsed.
            return long.TryParse(key.Substring(key.LastIndexOf('-') + 1), out number) ? number : 0;
        }
    }
}
