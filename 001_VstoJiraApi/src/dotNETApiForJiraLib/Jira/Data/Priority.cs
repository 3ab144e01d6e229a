namespace dotNETApiForJiraLib.Jira.Data
{
	/// <summary>
	/// Class for holding issue priority information.
	/// </summary>
	/// <seealso href="https://docs.atlassian.com/software/jira/docs/api/REST/7.2.2/#api/2/priority-getPriority" />
	public class Priority
	{
		/// <summary>
		/// Gets the unique Id of the priority.
		/// </summary>
		/// <value>The id.</value>
		public string Id { get; internal set; }

		/// <summary>
		/// Gets the display name of the priority.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; internal set; }

		/// <summary>
		/// Gets the description of the priority.
		/// </summary>
		/// <value>The description.</value>
		public string Description { get; internal set; }

		/// <summary>
		/// Gets the status Color.
		/// </summary>
		/// <value>The status color.</value>
		public string StatusColor { get; internal set; }

		/// <summary>
		/// Gets the url for the icon image.
		/// </summary>
		/// <value>The icon URL.</value>
		public string IconUrl { get; internal set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="Priority"/> class.
		/// </summary>
		internal Priority()
		{
			// Every property starts as null and stays null until assigned internally. Unlike
			// Group.Name, there is no empty-string default, so readers must check for null.
			this.Id =
			this.Name =
			this.Description =
			this.StatusColor =
			this.IconUrl = null;
		}
	}
}
