/*
 * Sprint data to create, where every setter also records its property name in the base tracker, so
 * a property left unset can be told apart from one set to null or zero.
 */
using System;

namespace dotNETApiForJiraLib.Jira.CreateData
{
    public class CreateSprint : PropertySetTracker
    {
        private string _name;
        private string _goal;
        private DateTime? _startDate;
        private DateTime? _endDate;
        /// <summary>
        /// Defaults to 0; IsPropertySet(nameof(OriginBoardId)) tells whether 0 was actually
        /// assigned.
        /// </summary>
        private int _originBoardId;

        public string Name
        {
            get { return _name; }
            set { _name = value; MarkPropertyAsSet(nameof(Name)); }
        }

        public string Goal
        {
            get { return _goal; }
            set { _goal = value; MarkPropertyAsSet(nameof(Goal)); }
        }

        public DateTime? StartDate
        {
            get { return _startDate; }
            set { _startDate = value; MarkPropertyAsSet(nameof(StartDate)); }
        }

        public DateTime? EndDate
        {
            get { return _endDate; }
            set { _endDate = value; MarkPropertyAsSet(nameof(EndDate)); }
        }

        public int OriginBoardId
        {
            get { return _originBoardId; }
            set { _originBoardId = value; MarkPropertyAsSet(nameof(OriginBoardId)); }
        }
    }
}
