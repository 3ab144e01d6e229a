/*
 * A saved filter read from the server: the create data of its base plus an id and its share
 * permissions, which the library can only append to.
 */
using System.Collections.Generic;
using dotNETApiForJiraLib.Jira.CreateData;

namespace dotNETApiForJiraLib.Jira.Data
{
    public class Filter : CreateFilter
    {
        private readonly List<FilterSharePermission> _sharePermissions = new List<FilterSharePermission>();

        public string Id { get; internal set; }

        public IEnumerable<FilterSharePermission> SharePermissions
        {
            get { return _sharePermissions; }
        }

        internal void AddSharePermissions(IEnumerable<FilterSharePermission> permissions)
        {
            _sharePermissions.AddRange(permissions);
        }
    }
}
