/*
 * A project version with its flags and dates; the dates are non-nullable, so any not filled in
 * hold DateTime.MinValue.
 */
namespace dotNETApiForJiraLib.Jira.Data
{
    public class Version
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public string Description { get; internal set; }
        public bool Archived { get; internal set; }
        public bool OverDue { get; internal set; }
        public bool Released { get; internal set; }
        public int ProjectId { get; internal set; }
        public System.DateTime ReleaseDate { get; internal set; }
        public System.DateTime StartDate { get; internal set; }
    }
}
