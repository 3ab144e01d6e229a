namespace dotNETApiForJiraLib.Jira.Data
{
	/// <summary>
	/// Data class that represents a Jira group.
	/// </summary>
	public class Group
	{
		/// <summary>
		/// Gets the name of the group.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; internal set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="Group"/> class.
		/// </summary>
		internal Group()
		{
			// Empty rather than null, so Name can be compared or printed without a null check.
			this.Name = string.Empty;
		}
	}
}
