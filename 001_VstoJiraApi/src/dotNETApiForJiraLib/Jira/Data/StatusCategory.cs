/*
 * Key and name of a status category, set by the library.
 */
namespace dotNETApiForJiraLib.Jira.Data
{
    public class StatusCategory
    {
        public string Key { get; internal set; }
        public string Name { get; internal set; }
    }
}
