using dotNETApiForJiraLib.Jira.CreateData;
using System;

namespace dotNETApiForJiraLib.Jira.Data
{
    /// <summary>
    /// Data class for issue sprint data.
    /// </summary>
    /// <seealso href="https://docs.atlassian.com/jira-software/REST/7.3.0/#agile/1.0/sprint-createSprint" />
    public class Sprint : CreateSprint
	{
		/// <summary>
		/// Backing field for <see cref="Id"/>
		/// </summary>
		private int _Id;

		/// <summary>
		/// Gets the unique identifier of the sprint.
		/// </summary>
		/// <value>The sprint identifier.</value>
		public int Id
		{
			get
			{
				return _Id;
			}
			internal set
			{
				_Id = value;
				// Records that Id was assigned, even though only internal code can set it.
				MarkPropertyAsSet("Id");
			}
		}

		/// <summary>
		/// Backing field for <see cref="State"/>.
		/// </summary>
		private string _State;

		/// <summary>
		/// Gets the status State of the sprint
		/// </summary>
		/// <value>The state.</value>
		public string State
		{
			get
			{
				return _State;
			}
			set
			{
				_State = value;
				// State has a public setter, so callers can mark it as set too.
				MarkPropertyAsSet("State");
			}
		}

		/// <summary>
		/// Backing field for <see cref="CompleteDate"/>.
		/// </summary>
		private DateTime? _CompleteDate;

		/// <summary>
		/// Gets the date to complete the sprint on.
		/// </summary>
		/// <value>The complete date.</value>
		public DateTime? CompleteDate
		{
			get
			{
				return _CompleteDate;
			}
			internal set
			{
				_CompleteDate = value;
				MarkPropertyAsSet("CompleteDate");
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Sprint"/> class.
		/// </summary>
		public Sprint()
		{
			// Writes the backing fields directly, bypassing the setters, so these defaults are
			// never marked as set. Minus one stands for no id yet.
			_Id = -1;
			_State = null;
			_CompleteDate = null;
		}
	}
}
