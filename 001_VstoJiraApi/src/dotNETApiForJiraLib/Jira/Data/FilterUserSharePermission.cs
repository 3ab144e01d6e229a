namespace dotNETApiForJiraLib.Jira.Data
{
	/// <summary>
	/// Data class that represents a share permission for a specific user.
	/// </summary>
	/// <seealso href="https://docs.atlassian.com/software/jira/docs/api/REST/7.2.2/#api/2/filter-addSharePermission" />
	public class FilterUserSharePermission : FilterSharePermission
	{
		/// <summary>
		/// Gets the user for this share permission.
		/// </summary>
		/// <value>The user.</value>
		public User User { get; internal set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="FilterUserSharePermission"/> class.
		/// </summary>
		internal FilterUserSharePermission() : base()
		{
			// Starts with a new User so that Group-like access to User never needs a null check.
			this.User = new User();
		}
	}
}
