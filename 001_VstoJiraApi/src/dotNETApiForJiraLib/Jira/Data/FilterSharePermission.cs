using dotNETApiForJiraLib.Jira.CreateData;

namespace dotNETApiForJiraLib.Jira.Data
{
	/// <summary>
	/// Data class that represents a share permission for a filter
	/// </summary>
	public abstract class FilterSharePermission : CreateFilterSharePermission
	{
		/// <summary>
		/// Gets the id of share permission.
		/// </summary>
		/// <value>The id.</value>
		public int Id { get; internal set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="FilterSharePermission"/> class.
		/// </summary>
		protected FilterSharePermission() : base()
		{
			// Zero is the id until one is assigned internally.
			this.Id = 0;
		}
	}
}
