/*
 * Mutable data holder with public fields for a path flag, project and issue key lists, and issues
 * fetched from the server; the lists start null.
 */
namespace VstoJira.Api.JiraRestServices
{
    using System.Collections.Generic;
    using VstoJira.Api.JiraModels;

    public class InformationForSavingToJira
    {
        public bool includeRequirementPath;
        public List<string> uniqueProjects;
        public List<string> issuekeys;
        public List<JiraIssue> issuesFromServer;
    }
}
