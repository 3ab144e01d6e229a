/*
 * The server's base URL, version and title, set by the library.
 */
namespace dotNETApiForJiraLib.Jira.Data
{
    public class ServerInfo
    {
        public string BaseUrl { get; internal set; }
        public string Version { get; internal set; }
        public string ServerTitle { get; internal set; }
    }
}
