/*
 * Lists sort orders: none, Jira key either direction, or R4J requirements tree.
 */
namespace VstoJira.Api.Models
{
    public enum SortingType
    {
        None,
        JiraKeyAscending,
        JiraKeyDescending,
        R4JRequirementsTree
    }
}
