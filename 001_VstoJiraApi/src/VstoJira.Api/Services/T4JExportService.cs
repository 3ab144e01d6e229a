/*
 * Exports test step rows to T4J through IJiraRestT4JService. Rows without a key or a step name are
 * skipped, and the rest are grouped by issue key. Each issue's existing steps are read once, then
 * ExportStep creates, updates or leaves each row's step. Every row that is handled gets one
 * result. A failure reading an issue's steps marks all its rows as errors, and the export goes on
 * with the next issue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using VstoJira.Api.Extentions;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Services
{
    /// <summary>
    /// Writes the test steps of the sheet (one row a step, under its issue's key) to T4J: steps whose name
    /// T4J does not know are created; with API 2 the known ones are updated when they differ.
    /// </summary>
    public class T4JExportService : IT4JExportService
    {
        private readonly IJiraRestT4JService _t4jService;
        private readonly ILog _log;

        public T4JExportService(IJiraRestT4JService t4jService, ILog log)
        {
            _t4jService = t4jService;
            _log = log;
        }

        public Task<List<JiraIOResult<JiraIssue>>> ExportTestStepsToJira(JiraExportConfiguration toExportConfiguration, CancellationToken cancelToken, IProgressUpdater progressUpdater, int apiVersion)
        {
            return Task.Run(() =>
            {
                var results = new List<JiraIOResult<JiraIssue>>();
                // A row takes part only with an issue key and a step name that is not blank; the
                // other step columns may be empty.
                var rows = toExportConfiguration.Issues
                    .Where(i => !string.IsNullOrEmpty(i.GetKey()) && !string.IsNullOrWhiteSpace(Convert.ToString(i.GetValue("TestStepName"))))
                    .ToList();
                int current = 0;
                foreach (var issueRows in rows.GroupBy(i => i.GetKey()))
                {
                    // Cancelling stops before the next issue, not within one; rows not reached get
                    // no result, and the results so far are returned.
                    if (cancelToken.IsCancellationRequested)
                    {
                        break;
                    }
                    // The project key is taken from the issue's first row.
                    var projectKey = issueRows.First().GetProjectKey(false);
                    List<TestStep> existing;
                    try
                    {
                        existing = _t4jService.GetTestStepsAsync(projectKey, issueRows.Key, apiVersion).Result;
                    }
                    catch (Exception e)
                    {
                        _log.Error("Reading the test steps of " + issueRows.Key + " failed", e);
                        results.AddRange(issueRows.Select(row => new JiraIOResult<JiraIssue>(JiraIOStatus.Error, e.GetMessageStackString(), row)));
                        continue;
                    }
                    foreach (var row in issueRows)
                    {
                        // Progress counts rows over all issues against the number of rows that
                        // take part.
                        progressUpdater?.UpdateProgress(++current, rows.Count, "Test Steps");
                        results.Add(ExportStep(projectKey, row, existing, apiVersion));
                    }
                }
                return results;
            });
        }

        private JiraIOResult<JiraIssue> ExportStep(string projectKey, JiraIssue row, List<TestStep> existing, int apiVersion)
        {
            var step = new TestStep
            {
                Name = Convert.ToString(row.GetValue("TestStepName")),
                Description = Convert.ToString(row.GetValue("TestStepDescription")),
                ExpectedResult = Convert.ToString(row.GetValue("TestStepExpectedResult"))
            };
            try
            {
                // Sheet steps are matched to T4J steps by exact name, taking the first one found.
                var known = existing.FirstOrDefault(s => s.Name == step.Name);
                if (known == null)
                {
                    _t4jService.CreateTestStepsAsync(projectKey, row.GetKey(), apiVersion, step).Wait();
                    return new JiraIOResult<JiraIssue>(JiraIOStatus.Completed, $"Test step \"{step.Name}\" created", row);
                }
                // A known step whose description and expected result both match is left untouched.
                if (known.Description == step.Description && known.ExpectedResult == step.ExpectedResult)
                {
                    return new JiraIOResult<JiraIssue>(JiraIOStatus.NoAction, string.Empty, row);
                }
                // With API versions below 2 a changed step is reported but not sent.
                if (apiVersion < 2)
                {
                    return new JiraIOResult<JiraIssue>(JiraIOStatus.NoAction, $"Test step \"{step.Name}\" not updated: T4J before 1.9 cannot update test steps", row);
                }
                _t4jService.UpdateTestStepAsync(projectKey, known.Id, step).Wait();
                return new JiraIOResult<JiraIssue>(JiraIOStatus.Completed, $"Test step \"{step.Name}\" updated", row);
            }
            catch (Exception e)
            {
                _log.Error("Writing a test step of " + row.GetKey() + " failed", e);
                return new JiraIOResult<JiraIssue>(JiraIOStatus.Error, e.GetMessageStackString(), row);
            }
        }
    }
}
