namespace dotNETApiForJiraLib.Jira.Data
{
    public class IssueLinkType
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        /// <summary>Description of the inward direction (JSON "inward").</summary>
        public string InName { get; internal set; }
        /// <summary>Description of the outward direction (JSON "outward").</summary>
        public string OutName { get; internal set; }
    }
}
