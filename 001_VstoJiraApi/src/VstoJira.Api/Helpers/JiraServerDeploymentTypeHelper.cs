/*
 * Tells whether a deployment type string is exactly "Cloud", compared case-sensitively.
 */
namespace VstoJira.Api.Helpers
{
    public static class JiraServerDeploymentTypeHelper
    {
        private const string CloudDeploymentType = "Cloud";

        public static bool IsJiraCloud(string DeploymentType)
        {
            return DeploymentType == CloudDeploymentType;
        }
    }
}
