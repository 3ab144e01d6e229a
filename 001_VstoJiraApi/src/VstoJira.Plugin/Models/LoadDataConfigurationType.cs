/*
 * Lists load-data sources stored in one byte, with None as zero.
 */
namespace VstoJira.Plugin.Models
{
    public enum LoadDataConfigurationType : byte
    {
        None,
        Project,
        Filter,
        Jql
    }
}
