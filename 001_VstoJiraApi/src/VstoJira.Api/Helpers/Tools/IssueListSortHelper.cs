/*
 * Reorders Jira issues by the sorting type named in the configuration: by project key and key
 * number in either direction, or by the order of a requirements tree fetched for a chosen project.
 * Tree sorting puts tree-listed issues first in tree order and keeps the rest after them; if
 * fetching the tree fails the error is reported and the list stays as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VstoJira.Api.Interface;
using VstoJira.Api.IoC;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Models;

namespace VstoJira.Api.Helpers.Tools
{
    public class IssueListSortHelper
    {
        public List<JiraIssue> SortIssues(List<JiraIssue> lstIssues, Configuration configuration)
        {
            List<JiraIssue> lstSortedIssues = new List<JiraIssue>();
            // Enum.Parse is case-sensitive and throws if the configured name is null or matches no
            // SortingType member.
            SortingType selectedSortingType = (SortingType)Enum.Parse(typeof(SortingType), configuration.SortingType);

            switch (selectedSortingType)
            {
                case SortingType.JiraKeyAscending:
                    {
                        // Ordered by project key first, then by GetKeyNumeric within a project;
                        // the descending case reverses both.
                        lstSortedIssues = lstIssues.OrderBy(i => i.GetProjectKey(removeProjectKeyFrom: false))
                             .ThenBy(i => i.GetKeyNumeric()).ToList();
                        break;
                    }
                case SortingType.JiraKeyDescending:
                    {
                        lstSortedIssues = lstIssues
                               .OrderByDescending(i => i.GetProjectKey(removeProjectKeyFrom: false))
                               .ThenByDescending(i => i.GetKeyNumeric()).ToList();
                        break;
                    }
                case SortingType.R4JRequirementsTree:
                    {
                        // Without a selected project there is no tree to follow, so the input list
                        // is returned as is.
                        if (!string.IsNullOrEmpty(configuration.ProjectKeyR4JSelectedForSorting))
                            lstSortedIssues = SortIssuesByR4JTree(configuration.ProjectKeyR4JSelectedForSorting, configuration.ProjectNameR4JSelectedForSorting, lstIssues);
                        else
                            lstSortedIssues = lstIssues;

                        break;
                    }
                default:
                    {
                        // Returns the caller's list instance itself, not a copy, unlike the key
                        // sorts.
                        lstSortedIssues = lstIssues;
                        break;
                    }
            }
            return lstSortedIssues;
        }

        public List<JiraIssue> SortIssuesByR4JTree(string prjKey, string prjName, List<JiraIssue> issues)
        {
            var lstRes = issues;
            IMessageBoxHelper _msgBoxHelper = VstoJiraApiIoC.Container.GetInstance<IMessageBoxHelper>();
            ILanguageHelper _langHelper = VstoJiraApiIoC.Container.GetInstance<ILanguageHelper>();

            log4net.ILog _log = VstoJiraApiIoC.Container.GetInstance<log4net.ILog>();
            ILorrofenRequirementTreeService lorrofenRequirementTreeService = VstoJiraApiIoC.Container.GetInstance<ILorrofenRequirementTreeService>();

            try
            {
                // .Result blocks until the tree arrives, and its failure surfaces as an
                // AggregateException caught below; the keys of Item1 give the issue order.
                List<string> lstKeysOrder = lorrofenRequirementTreeService.GetFoldersAndIssuesPathsAsync(prjKey, prjName).Result.Item1.Keys.ToList();
                lstRes = SortIssueListByR4JTree(issues, lstKeysOrder);
            }
            catch (Exception exc)
            {
                // The error is shown through the message box helper and logged, while lstRes still
                // holds the unsorted input.
                var errMsg = ExceptionMessenger.Report(_msgBoxHelper, _langHelper, exc, _langHelper.GetString("Error_Sort_Tree")+": ");
                _log.Error(errMsg, exc);
            }

            return lstRes;
        }

        public List<JiraIssue> SortIssueListByR4JTree(List<JiraIssue> issues, List<string> sortByList)
        {
            List<JiraIssue> lstRes = new List<JiraIssue>();

            var currPos = 0;
            foreach (string issueKey in sortByList)
            {
                currPos++;

                // The first key match, ignoring case, is moved to the result, so a key repeated in
                // sortByList adds its issue only once.
                var issue = issues.FirstOrDefault(m => m.GetKey().Equals(issueKey, StringComparison.OrdinalIgnoreCase));
                if (issue != null)
                {
                    lstRes.Add(issue);
                    // Removal changes the list passed in, which afterwards holds only the issues
                    // the tree did not list.
                    issues.Remove(issue);
                }
            }

            // Unlisted issues keep their relative order at the end, e.g. issues A-3, A-1, A-2 with
            // order A-1, B-5, A-3 give A-1, A-3, A-2.
            lstRes.AddRange(issues);
            return lstRes;
        }
    }
}
