/*
 * Holds the settings of a board to create. Every setter stores its value and then records the
 * property's name with MarkPropertyAsSet, even when the value is null or 0.
 */
namespace dotNETApiForJiraLib.Jira.CreateData
{
    public class CreateBoard : PropertySetTracker
    {
        /// <summary>
        /// The board's location: its setters mark properties on this nested object, not on the
        /// board.
        /// </summary>
        public class BoardLocation : PropertySetTracker
        {
            private string _locationType;
            private string _projectKeyOrId;

            public string LocationType
            {
                get { return _locationType; }
                set { _locationType = value; MarkPropertyAsSet(nameof(LocationType)); }
            }

            public string ProjectKeyOrId
            {
                get { return _projectKeyOrId; }
                set { _projectKeyOrId = value; MarkPropertyAsSet(nameof(ProjectKeyOrId)); }
            }
        }

        private string _name;
        private string _boardType;
        private int _filterId;

        public string Name
        {
            get { return _name; }
            set { _name = value; MarkPropertyAsSet(nameof(Name)); }
        }

        public string BoardType
        {
            get { return _boardType; }
            set { _boardType = value; MarkPropertyAsSet(nameof(BoardType)); }
        }

        public int FilterId
        {
            get { return _filterId; }
            set { _filterId = value; MarkPropertyAsSet(nameof(FilterId)); }
        }

        /// <summary>
        /// The location exists from construction and cannot be replaced, only filled in.
        /// </summary>
        public BoardLocation Location { get; } = new BoardLocation();
    }
}
