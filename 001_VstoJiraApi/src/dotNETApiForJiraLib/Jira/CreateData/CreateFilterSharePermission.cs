/*
 * Describes who may view or edit a filter. Each subclass fixes FilterShareType in its constructor
 * and adds the one value that kind of share needs.
 */
namespace dotNETApiForJiraLib.Jira.CreateData
{
    public abstract class CreateFilterSharePermission
    {
        /// <summary>global, loggedin, project, group or user.</summary>
        public string FilterShareType { get; internal set; }
        public bool View { get; set; }
        public bool Edit { get; set; }
    }

    public class CreateFilterProjectSharePermission : CreateFilterSharePermission
    {
        public CreateFilterProjectSharePermission()
        {
            // The internal setter means code outside this library cannot change the type a
            // subclass set.
            FilterShareType = "project";
        }

        public int ProjectId { get; set; }
    }

    public class CreateFilterGroupSharePermission : CreateFilterSharePermission
    {
        public CreateFilterGroupSharePermission()
        {
            FilterShareType = "group";
        }

        public string GroupName { get; set; }
    }

    public class CreateFilterUserSharePermission : CreateFilterSharePermission
    {
        public CreateFilterUserSharePermission()
        {
            FilterShareType = "user";
        }

        public string UserKey { get; set; }
    }
}
