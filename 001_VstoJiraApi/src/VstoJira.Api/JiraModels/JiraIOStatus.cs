/*
 * Enumerates operation outcomes, with Unknown as the zero default value.
 */
namespace VstoJira.Api.JiraModels
{
    public enum JiraIOStatus
    {
        Unknown,
        Error,
        Completed,
        Incomplete,
        NoAction,
        Warning,
        Cancelled
    }
}
