/*
 * Issue-link service that only passes its dependencies to JiraRestBase and rejects a null log
 * after the base constructor has run.
 */
using dotNETApiForJiraLib;
using System;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.JiraRestServices
{
    public class JiraRestIssueLinkService : JiraRestBase, IJiraRestIssueLinkService
    {
        public JiraRestIssueLinkService(log4net.ILog log, Configuration configuration, ILanguageHelper languageHelper, IConfigurationHelper configurationHelper) : base(configuration, languageHelper, configurationHelper, log)
        {
            if (log == null)
            {
                throw new ArgumentNullException(nameof(log));
            }
        }
    }
}
