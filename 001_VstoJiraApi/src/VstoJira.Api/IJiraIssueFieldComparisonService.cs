/*
 * Compares two issue lists over the named fields and returns one list of comparison items.
 */
using System.Collections.Generic;
using VstoJira.Api.JiraModels;
using VstoJira.Models;

namespace VstoJira.Api
{
   public interface IJiraIssueFieldComparisonService
   {
      List<JiraIssueFieldComparisonItem> CompareIssues(List<JiraIssue> myIssues, List<JiraIssue> theirIssues, List<string> fields);
   }
}
