/*
 * Enumerates service call outcomes, with Unknown as the zero default value.
 */
namespace VstoJira.Api.Models
{
    public enum JiraServiceResultStatus
    {
        Unknown,
        Successful,
        Failed,
        Empty
    }
}
