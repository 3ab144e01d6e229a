/*
 * Holds what each value of a create or update request carries: the field, the wrap mode and the
 * operation, all fixed once constructed.
 */
using dotNETApiForJiraLib.Jira.Data;

namespace dotNETApiForJiraLib.Jira.CreateData
{
    public abstract class CreateIssueFieldValueBase
    {
        /// <summary>Default and Set/Add/Remove go to "fields"; the Update* operations go to "update".</summary>
        public enum OperationMode
        {
            Default,
            Set,
            Add,
            Remove,
            UpdateDefault,
            UpdateSet,
            UpdateAdd,
            UpdateRemove
        }

        protected CreateIssueFieldValueBase(Field field, CreateIssue.WrapMode mode, OperationMode operation)
        {
            Field = field;
            Mode = mode;
            Operation = operation;
        }

        public Field Field { get; private set; }
        public OperationMode Operation { get; private set; }
        public CreateIssue.WrapMode Mode { get; private set; }

        internal bool IsUpdate
        {
            get { return IsUpdateOperation(Operation); }
        }

        internal static bool IsUpdateOperation(OperationMode op)
        {
            // Depends on declaration order: UpdateDefault and every member after it count as
            // updates, and the four members before it do not; a member added at the end would
            // count as an update too.
            return op >= OperationMode.UpdateDefault;
        }
    }
}
