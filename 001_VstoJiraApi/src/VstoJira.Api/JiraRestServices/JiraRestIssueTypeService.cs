/*
 * Jira REST issue-type service that adds no members, relying on JiraRestBase for configuration,
 * language and logging helpers.
 */
using log4net;
using System;
using VstoJira.Api.Interface;

namespace VstoJira.Api.JiraRestServices
{
    public class JiraRestIssueTypeService : JiraRestBase, IJiraRestIssueTypeService
    {
        public JiraRestIssueTypeService(ILog log, Configuration configuration, ILanguageHelper languageHelper, IConfigurationHelper configurationHelper)
            : base(configuration, languageHelper, configurationHelper, log)
        {
            // This check runs only after the base constructor has already received log.
            if (log == null)
            {
                throw new ArgumentNullException(nameof(log));
            }
        }
    }
}
