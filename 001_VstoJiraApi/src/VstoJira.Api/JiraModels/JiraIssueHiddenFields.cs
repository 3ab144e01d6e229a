/*
 * Starts with two custom field type keys; being a plain list, callers can add or remove entries.
 */
using System.Collections.Generic;

namespace VstoJira.Api.JiraModels
{
    public class JiraIssueHiddenFields : List<string>
    {
        public JiraIssueHiddenFields()
        {
            Add("com.atlassian.jirafisheyeplugin:hiddenjobswitch");
            Add("com.easesolutions.jira.plugins.requirements:issue-version-cf");
        }
    }
}
