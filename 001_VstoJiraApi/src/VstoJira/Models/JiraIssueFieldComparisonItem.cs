/*
 * Pairs an issue fetched from the server with a new version of it, plus the field definitions that
 * differ, in a list that starts empty rather than null.
 */
using System.Collections.Generic;
using VstoJira.Api.JiraModels;

namespace VstoJira.Models
{
    public class JiraIssueFieldComparisonItem
    {
        public JiraIssue IssueFromServer { get; set; }
        public JiraIssue NewIssue { get; set; }
        public List<JiraIssueFieldDefinition> FieldDifference { get; set; }

        public JiraIssueFieldComparisonItem()
        {
            FieldDifference = new List<JiraIssueFieldDefinition>();
        }
    }
}
