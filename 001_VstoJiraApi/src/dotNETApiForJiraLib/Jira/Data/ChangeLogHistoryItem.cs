/*
 * One field change in a history entry, giving the old and the new value each as a raw value and as
 * text; a flag per value records whether it was present, so an absent value can be told from an
 * empty one.
 */
namespace dotNETApiForJiraLib.Jira.Data
{
    public class ChangeLogHistoryItem
    {
        public string Field { get; internal set; }
        public string FieldType { get; internal set; }
        public string Original { get; internal set; }
        public string OriginalString { get; internal set; }
        public string New { get; internal set; }
        public string NewString { get; internal set; }
        public bool IsOriginalPresent { get; internal set; }
        public bool IsOriginalStringPresent { get; internal set; }
        public bool IsNewPresent { get; internal set; }
        public bool IsNewStringPresent { get; internal set; }
    }
}
