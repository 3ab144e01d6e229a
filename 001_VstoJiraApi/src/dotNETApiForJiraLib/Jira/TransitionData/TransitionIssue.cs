namespace dotNETApiForJiraLib.Jira.TransitionData
{
    using System;
    using System.Collections.Generic;
    using CreateData;
    using Data;

    /// <summary>
    /// Represents a Jira issue to transition from one state to another.
    /// This class wraps CreateIssue to expose transition-specific naming and behavior.
    /// </summary>
    public class TransitionIssue
    {
        // Backing create issue that holds the actual rendered fields
        private readonly CreateIssue _createIssue;

        /// <summary>
        /// Initializes a new instance of the <see cref="TransitionIssue"/> class.
        /// </summary>
        public TransitionIssue()
        {
            // Every public method forwards into this CreateIssue, and Values reads its field
            // values back, so this class keeps no field state of its own.
            this._createIssue = new CreateIssue();
        }

        /// <summary>
        /// Add a chosen field value to this object.
        /// </summary>
        /// <param name="fieldValue">Value of the field being set.</param>
        /// <param name="mode">Determines the wrapping of a field content.</param>
        /// <remarks>Contents of fields to be put into an issue to be updated.</remarks>
        public void Add(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            // The null check is repeated in every public method because the private forwarding
            // helpers below do not check. The wrap mode defaults to WrapMode.None.
            if (fieldValue == null)
            {
                throw new ArgumentNullException("fieldValue");
            }

            // Plain Add and AddArrayElement pass OperationMode.Default. The regions below differ
            // from them only in the operation mode they pass.
            this.Add(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.Default);
        }

        /// <summary>
        /// Add a chosen field array value to this object.
        /// </summary>
        /// <param name="fieldValue">Value of the field being set.</param>
        /// <param name="mode">Determines the wrapping of a field content.</param>
        /// <remarks>Contents of array fields to be put into an issue to be created.</remarks>
        public void AddArrayElement(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException("fieldValue");
            }

            // This array variant forwards to CreateIssue.AddArrayElement instead of
            // CreateIssue.Add, with the same wrap mode translation.
            this.AddArrayElement(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.Default);
        }

        #region explicit operation 'set'

        /// <summary>
        /// Add a chosen field value to this object.
        /// </summary>
        /// <param name="fieldValue">Value of the field being set.</param>
        /// <param name="mode">Determines the wrapping of a field content.</param>
        /// <remarks>Contents of fields to be put into an issue to be updated.</remarks>
        public void AddByExplicitSet(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException("fieldValue");
            }

            // The explicit variants map by name: ExplicitSet to OperationMode.Set, ExplicitAdd to
            // Add and ExplicitRemove to Remove.
            this.Add(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.Set);
        }

        /// <summary>
        /// Add a chosen field array value to this object.
        /// </summary>
        /// <param name="fieldValue">Value of the field being set.</param>
        /// <param name="mode">Determines the wrapping of a field content.</param>
        /// <remarks>Contents of array fields to be put into an issue to be created.</remarks>
        public void AddArrayElementByExplicitSet(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException("fieldValue");
            }

            this.AddArrayElement(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.Set);
        }

        #endregion

        #region explicit operation 'add'

        /// <summary>
        /// Add a chosen field value to this object.
        /// </summary>
        /// <param name="fieldValue">Value of the field being set.</param>
        /// <param name="mode">Determines the wrapping of a field content.</param>
        /// <remarks>Contents of fields to be put into an issue to be updated.</remarks>
        public void AddByExplicitAdd(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException("fieldValue");
            }

            this.Add(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.Add);
        }

        /// <summary>
        /// Add a chosen field array value to this object.
        /// </summary>
        /// <param name="fieldValue">Value of the field being set.</param>
        /// <param name="mode">Determines the wrapping of a field content.</param>
        /// <remarks>Contents of array fields to be put into an issue to be created.</remarks>
        public void AddArrayElementByExplicitAdd(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException("fieldValue");
            }

            this.AddArrayElement(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.Add);
        }

        #endregion

        #region explicit operation 'remove'

        /// <summary>
        /// Add a chosen field value to this object.
        /// </summary>
        /// <param name="fieldValue">Value of the field being set.</param>
        /// <param name="mode">Determines the wrapping of a field content.</param>
        /// <remarks>Contents of fields to be put into an issue to be updated.</remarks>
        public void AddByExplicitRemove(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException("fieldValue");
            }

            // Removal still goes through CreateIssue.Add. The operation mode, not the method
            // called, carries the removal.
            this.Add(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.Remove);
        }

        /// <summary>
        /// Add a chosen field array value to this object.
        /// </summary>
        /// <param name="fieldValue">Value of the field being set.</param>
        /// <param name="mode">Determines the wrapping of a field content.</param>
        /// <remarks>Contents of array fields to be put into an issue to be created.</remarks>
        public void AddArrayElementByExplicitRemove(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException("fieldValue");
            }

            this.AddArrayElement(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.Remove);
        }

        #endregion

        #region update

        /// <summary>
        /// Add a chosen field value to this object.
        /// </summary>
        /// <param name="fieldValue">Value of the field being set.</param>
        /// <param name="mode">Determines the wrapping of a field content.</param>
        /// <remarks>Contents of fields to be put into an issue to be updated.</remarks>
        public void Update(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException("fieldValue");
            }

            // The Update family uses the Update operation modes. Update passes UpdateDefault, and
            // the explicit variants pass UpdateAdd, UpdateSet and UpdateRemove.
            this.Add(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.UpdateDefault);
        }

        /// <summary>
        /// Add a chosen field array value to this object.
        /// </summary>
        /// <param name="fieldValue">Value of the field being set.</param>
        /// <param name="mode">Determines the wrapping of a field content.</param>
        /// <remarks>Contents of array fields to be put into an issue to be created.</remarks>
        public void UpdateArrayElement(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException("fieldValue");
            }

            this.AddArrayElement(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.UpdateDefault);
        }

        #endregion

        #region update-explicit operation 'add'

        /// <summary>
        /// Add a chosen field value to this object for an explicit operation 'add'.
        /// </summary>
        /// <param name="fieldValue">Value of the field being set.</param>
        /// <param name="mode">Determines the wrapping of a field content.</param>
        /// <remarks>Contents of fields to be put into an issue to be updated.</remarks>
        public void UpdateByExplicitAdd(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException("fieldValue");
            }

            this.Add(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.UpdateAdd);
        }

        /// <summary>
        /// Add a chosen field array value to this object for an explicit operation 'add'.
        /// </summary>
        /// <param name="fieldValue">Value of the field being set.</param>
        /// <param name="mode">Determines the wrapping of a field content.</param>
        /// <remarks>Contents of array fields to be put into an issue to be created.</remarks>
        public void UpdateArrayElementByExplicitAdd(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException("fieldValue");
            }

            this.AddArrayElement(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.UpdateAdd);
        }

        #endregion

        #region update-explicit operation 'set'

        /// <summary>
        /// Add a chosen field value to this object for an explicit operation 'set'.
        /// </summary>
        /// <param name="fieldValue">Value of the field being set.</param>
        /// <param name="mode">Determines the wrapping of a field content.</param>
        /// <remarks>Contents of fields to be put into an issue to be updated.</remarks>
        public void UpdateByExplicitSet(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException("fieldValue");
            }

            this.Add(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.UpdateSet);
        }

        /// <summary>
        /// Add a chosen field array value to this object for an explicit operation 'set'.
        /// </summary>
        /// <param name="fieldValue">Value of the field being set.</param>
        /// <param name="mode">Determines the wrapping of a field content.</param>
        /// <remarks>Contents of array fields to be put into an issue to be created.</remarks>
        public void UpdateArrayElementByExplicitSet(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException("fieldValue");
            }

            this.AddArrayElement(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.UpdateSet);
        }

        #endregion

        #region update-explicit operation 'remove'

        /// <summary>
        /// Add a chosen field value to this object for an explicit operation 'remove'.
        /// </summary>
        /// <param name="fieldValue">Value of the field being set.</param>
        /// <param name="mode">Determines the wrapping of a field content.</param>
        /// <remarks>Contents of fields to be put into an issue to be updated.</remarks>
        public void UpdateByExplicitRemove(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException("fieldValue");
            }

            // As with AddByExplicitRemove, the removal is expressed only through
            // OperationMode.UpdateRemove passed to the shared Add path.
            this.Add(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.UpdateRemove);
        }

        /// <summary>
        /// Add a chosen field array value to this object for an explicit operation 'remove'.
        /// </summary>
        /// <param name="fieldValue">Value of the field being set.</param>
        /// <param name="mode">Determines the wrapping of a field content.</param>
        /// <remarks>Contents of array fields to be put into an issue to be created.</remarks>
        public void UpdateArrayElementByExplicitRemove(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException("fieldValue");
            }

            this.AddArrayElement(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.UpdateRemove);
        }

        #endregion

        /// <summary>
        /// These private overloads take the operation mode as a third argument. They are reached
        /// only from the public methods above, which have already rejected null.
        /// </summary>
        private void Add(FieldValue fieldValue, WrapMode mode, CreateIssueFieldValueBase.OperationMode op)
        {
            // The wrap mode is translated before forwarding because CreateIssue takes its own
            // WrapMode enum rather than this one.
            this._createIssue.Add(fieldValue, MapTransitionToCreateWrapMode(mode), op);
        }

        private void AddArrayElement(FieldValue fieldValue, WrapMode mode, CreateIssueFieldValueBase.OperationMode op)
        {
            this._createIssue.AddArrayElement(fieldValue, MapTransitionToCreateWrapMode(mode), op);
        }

        /// <summary>
        /// This returns CreateIssue.Values without any change at this level, so callers see the
        /// values in the form CreateIssue holds them.
        /// </summary>
        internal IEnumerable<CreateIssueFieldValueBase> Values
        {
            get { return this._createIssue.Values; }
        }

        // Map transition issue WrapMode to the corresponding CreateIssue.WrapMode.
        private static CreateIssue.WrapMode MapTransitionToCreateWrapMode(WrapMode tw)
        {
            // Each member maps one to one by name. A member added to WrapMode without a case here
            // makes every call using it throw ArgumentException, and so does a value cast from an
            // undefined integer.
            switch (tw)
            {
                case WrapMode.Id:
                    return CreateIssue.WrapMode.Id;
                case WrapMode.Key:
                    return CreateIssue.WrapMode.Key;
                case WrapMode.Name:
                    return CreateIssue.WrapMode.Name;
                case WrapMode.None:
                    return CreateIssue.WrapMode.None;
                case WrapMode.Value:
                    return CreateIssue.WrapMode.Value;
                default:
                    throw new ArgumentException("unmatched create wrap mode");
            }
        }

        /// <summary>
        /// Determines the decoration of a value in case it is wrapped as part of a resulting logical Jira expression.
        /// </summary>
        public enum WrapMode
        {
            /// <summary>
            /// None
            /// </summary>
            None,

            /// <summary>
            /// Id property of an object (e.g. issue type, priority).
            /// </summary>
            Id,

            /// <summary>
            /// Key property of an object (e.g. project).
            /// </summary>
            Key,

            /// <summary>
            /// Name property of an object (e.g. user, version).
            /// </summary>
            Name,

            /// <summary>
            /// Value property of an object (e.g. custom field option).
            /// </summary>
            Value
        }
    }
}
