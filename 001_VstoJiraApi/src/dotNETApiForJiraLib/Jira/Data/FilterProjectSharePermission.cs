namespace dotNETApiForJiraLib.Jira.Data
{
	/// <summary>
	/// Data class that represents a project share permission creation specification.
	/// </summary>
	/// <seealso href="https://docs.atlassian.com/software/jira/docs/api/REST/7.2.2/#api/2/filter-addSharePermission" />
	public class FilterProjectSharePermission : FilterSharePermission
	{
		/// <summary>
		/// Gets the project to which this filter share permission is attached.
		/// </summary>
		/// <value>The project.</value>
		public Project Project { get; internal set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="FilterProjectSharePermission"/> class.
		/// </summary>
		internal FilterProjectSharePermission() : base()
		{
			// Starts with a new Project so that callers can fill its members without a null check.
			this.Project = new Project();
		}
	}
}
