using System.ComponentModel;

namespace VstoJira.Api.JiraModels
{
    public enum ConfigurationValidity
    {
        [Description("Insufficient parameters")]
        NotValid,

        [Description("Valid")]
        Valid,

        [Description("Missing Password")]
        MissingPassword
    }
}
