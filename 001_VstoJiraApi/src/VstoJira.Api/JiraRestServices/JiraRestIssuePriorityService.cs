/*
 * Fetches issue priorities through the client the base class creates, and maps each one to a
 * JiraIssuePriority that carries only its name. The request and response are logged only when
 * debug logging is on.
 */
namespace VstoJira.Api.JiraRestServices
{
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using VstoJira.Api.Interface;
    using VstoJira.Api.JiraModels;
    public class JiraRestIssuePriorityService : JiraRestBase, IJiraRestIssuePriorityService
    {
        public JiraRestIssuePriorityService(ILog log, ILanguageHelper languageHelper, IConfigurationHelper configurationHelper) : base(languageHelper, configurationHelper, log)
        {
            // This check runs only after the base constructor has already been given the same log.
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }
        }

        public Task<List<JiraIssuePriority>> GetIssuePriorityListAsync()
        {
            var lib4jClient = this.CreateLib4JClient();
            if (this.WriteDebugLogs)
            {
                WriteRequestToLog("GET", "rest/api/2/project");
            }

            // The continuation reads t.Result, so a faulted or cancelled fetch makes the returned
            // task fault with an AggregateException instead of giving an empty list.
            return lib4jClient.GetPrioritiesAsync().ContinueWith(t =>
            {
                if (this.WriteDebugLogs)
                {
                    WriteResponseToLog("GET", "rest/api/2/issue", t.Result);
                }

                // Entries keep the server's order; an empty response gives an empty list.
                var objJiraIssuepriority = new List<JiraIssuePriority>();
                foreach (var kit in t.Result)
                {
                    JiraIssuePriority oJira = new JiraIssuePriority() { name = kit.Name };
                    objJiraIssuepriority.Add(oJira);
                }

                return objJiraIssuepriority;
            });
        }
    }
}
