namespace dotNETApiForJiraLib.Jira.Data
{
	/// <summary>
	/// Data class that represents a group share permission creation specification.
	/// </summary>
	/// <seealso href="https://docs.atlassian.com/software/jira/docs/api/REST/7.2.2/#api/2/filter-addSharePermission" />
	public class FilterGroupSharePermission : FilterSharePermission
	{
		/// <summary>
		/// Gets the group to which the share permission is adjusted.
		/// </summary>
		/// <value>The group.</value>
		public Group Group { get; internal set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="FilterGroupSharePermission"/> class.
		/// </summary>
		internal FilterGroupSharePermission() : base()
		{
			// Starts with an empty Group so that Group, and its Name, are never null after
			// construction.
			this.Group = new Group();
		}
	}
}
