using System.Collections.Generic;
using VstoJira.Api.JiraModels;

namespace VstoJira.Plugin.Excel.Backend
{
    /// <summary>Puts T4J test steps into the sheet's rows: one row per test step, under its issue.</summary>
    public class T4JHelper
    {
        /// <summary>
        /// Each issue with test steps becomes one row per step (the issue's values with the step's name,
        /// description and expected result); issues without steps keep their one row.
        /// </summary>
        public List<JiraIssue> ProcessTestSteps(List<JiraIssue> issues, List<string> fields, Dictionary<string, List<TestStep>> testSteps)
        {
            var rows = new List<JiraIssue>();
            foreach (var issue in issues)
            {
                List<TestStep> steps;
                if (!testSteps.TryGetValue(issue.GetKey(), out steps) || steps.Count == 0)
                {
                    rows.Add(issue);
                    continue;
                }
                foreach (var step in steps)
                {
                    var row = new JiraIssue { IssueLinks = issue.IssueLinks };
                    foreach (var value in issue)
                    {
                        row[value.Key] = value.Value;
                    }
                    row["TestStepName"] = step.Name;
                    row["TestStepDescription"] = step.Description;
                    row["TestStepExpectedResult"] = step.ExpectedResult;
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
}
