/*
 * A list preset with four custom field type keys whose fields count as read-only; being a plain
 * list, it can be extended.
 */
using System.Collections.Generic;

namespace VstoJira.Api.JiraModels
{
    public class JiraIssueReadOnlyCustomFields : List<string>
    {
        public JiraIssueReadOnlyCustomFields()
        {
            Add("com.pyxis.greenhopper.jira:gh-sprint");
            Add("com.atlassian.jira.plugin.system.customfieldtypes:readonlyfield");
            Add("com.pyxis.greenhopper.jira:greenhopper-releasedmultiversionhistory");
            Add("com.pyxis.greenhopper.jira:gh-lexo-rank");
        }
    }
}
