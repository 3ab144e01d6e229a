using System.Collections.Generic;
using System.Threading.Tasks;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Interface
{
    /// <summary>
    /// GetTestStepsAsync and CreateTestStepsAsync need an apiVersion and an issue key.
    /// UpdateTestStepAsync takes neither and addresses a step by its long id within a project.
    /// </summary>
    public interface IJiraRestT4JService
    {
        /// <summary>
        /// Used to get the test step values for a given issue
        /// </summary>
        /// <param name="projectKey">The project where the issue is located</param>
        /// <param name="issueKey">The issue to get the test steps</param>
        /// <returns>The list of test steps.</returns>
        Task<List<TestStep>> GetTestStepsAsync(string projectKey, string issueKey, int apiVersion);

        /// <summary>
        /// Used to add test steps for a given issue
        /// </summary>
        /// <param name="projectKey">The project where the issue is located</param>
        /// <param name="issueKey">The issue to create the test steps</param>
        /// <param name="testStep">The payload to create the test steps</param>
        Task CreateTestStepsAsync(string projectKey, string issueKey, int apiVersion, TestStep testStep);

        /// <summary>
        /// Used to update the given test step
        /// </summary>
        /// <param name="testStepId">The Id of the test step to update</param>
        /// <param name="updateTestStep">The payload</param>
        Task UpdateTestStepAsync(string projectKey, long testStepId, TestStep updateTestStep);
    }
}
