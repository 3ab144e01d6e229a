namespace dotNETApiForJiraLib.Jira.Data
{
	/// <summary>
	/// Data class that represents a global share permission creation specification.
	/// </summary>
	/// <seealso href="https://docs.atlassian.com/software/jira/docs/api/REST/7.2.2/#api/2/filter-addSharePermission" />
	public class FilterGlobalSharePermission : FilterSharePermission
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterGlobalSharePermission"/> class.
		/// </summary>
		public FilterGlobalSharePermission()
		{
		}
	}
}
