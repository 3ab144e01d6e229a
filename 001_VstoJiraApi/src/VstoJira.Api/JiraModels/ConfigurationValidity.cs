/*
 * Lists the outcomes of checking a configuration, each with readable Description text.
 */
using System.ComponentModel;

namespace VstoJira.Api.JiraModels
{
    public enum ConfigurationValidity
    {
        [Description("Insufficient parameters")]
        Insufficient,

        [Description("Valid")]
        AllGood,

        [Description("Missing Password")]
        NoPassword
    }
}
