/*
 * A page of change history entries; Histories exposes the items held by the paged base.
 */
using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.Data
{
    public class ChangeLog : PagedResult<ChangeLogHistory>
    {
        public IEnumerable<ChangeLogHistory> Histories
        {
            get { return Items; }
        }
    }
}
