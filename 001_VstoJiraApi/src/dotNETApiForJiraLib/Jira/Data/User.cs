/*
 * A Jira user as read: login name, mail, display name, time zone, locale and whether the account
 * is active.
 */
namespace dotNETApiForJiraLib.Jira.Data
{
    public class User
    {
        public string Name { get; internal set; }
        public string Mail { get; internal set; }
        public string DisplayName { get; internal set; }
        public string TimeZone { get; internal set; }
        public string Locale { get; internal set; }
        public bool Active { get; internal set; }
    }
}
