using System;
using dotNETApiForJiraLib.Jira.CreateData;
using Newtonsoft.Json.Linq;

namespace dotNETApiForJiraLib.Jira.Data
{
	/// <summary>
	/// Class that contains information about a (sprint) board.
	/// </summary>
	public class Board
	{
		/// <summary>
		/// Gets the unique id of the board.
		/// </summary>
		/// <value>The id.</value>
		public string Id { get; internal set; }

		/// <summary>
		/// Gets the name of the board.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; internal set; }

		/// <summary>
		/// Gets the type of the board (like Scrum, Kanban).
		/// </summary>
		/// <value>The type.</value>
		public string Type { get; internal set; }
	}
}
