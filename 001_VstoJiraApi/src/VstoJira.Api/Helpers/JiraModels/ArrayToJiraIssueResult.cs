using System.Collections.Generic;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Helpers.JiraModels
{
    /// <summary>The rows of a sheet read as issues, and the rows that could not be read.</summary>
    public class ArrayToJiraIssueResult
    {
        public List<JiraIOResult<JiraIssue>> Success { get; } = new List<JiraIOResult<JiraIssue>>();
        public List<JiraIOResult<JiraIssue>> Failed { get; } = new List<JiraIOResult<JiraIssue>>();
    }
}
