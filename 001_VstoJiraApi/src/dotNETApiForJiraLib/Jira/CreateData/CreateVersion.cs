using System;

namespace dotNETApiForJiraLib.Jira.CreateData
{
    /// <summary>
    /// Input for creating a version. Values are stored in the nullable fields of Data, so a field
    /// never set stays null there, apart from a set false, zero or empty value.
    /// </summary>
    public class CreateVersion
    {
        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public CreateVersion()
        {
            // CreateData is only assigned here, so it is never null for the property accessors.
            CreateData = new Data();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets value indicating whether version is archived
        /// </summary>
        public bool Archived
        {
            get
            {
                // An unset value reads as false here. Only CreateData shows whether it was
                // actually set.
                return CreateData.Archived ?? default(bool);
            }
            set
            {
                CreateData.Archived = value;
            }
        }

        /// <summary>
        /// Gets or sets description of version
        /// </summary>
        public string Description
        {
            get
            {
                return CreateData.Description;
            }
            set
            {
                CreateData.Description = value;
            }
        }

        /// <summary>
        /// Gets or sets name of version
        /// </summary>
        public string Name
        {
            get
            {
                return CreateData.Name;
            }
            set
            {
                CreateData.Name = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether version is released
        /// </summary>
        public bool Released
        {
            get
            {
                return CreateData.Released ?? default(bool);
            }
            set
            {
                CreateData.Released = value;
            }
        }

        /// <summary>
        /// Gets or sets release data of version
        /// </summary>
        public DateTime ReleaseDate
        {
            // The getter is private, so callers outside the class can only write it. An unset date
            // reads as DateTime.MinValue.
            private get
            {
                return CreateData.ReleaseDate ?? default(DateTime);
            }
            set
            {
                CreateData.ReleaseDate = value;
            }
        }

        /// <summary>
        /// Gets or sets Id of project that version belongs to
        /// </summary>
        public int ProjectId
        {
            private get
            {
                // An unset project id reads as 0, the same as an explicit 0; CreateData still
                // tells them apart.
                return CreateData.ProjectId ?? default(int);
            }
            set
            {
                CreateData.ProjectId = value;
            }
        }

        /// <summary>
        /// Gets or sets Key of project that version belongs to
        /// </summary>
        public string ProjectKey
        {
            get
            {
                return CreateData.ProjectKey;
            }
            set
            {
                CreateData.ProjectKey = value;
            }
        }

        /// <summary>
        /// Gets or sets start data of version
        /// </summary>
        public DateTime StartDate
        {
            private get
            {
                return CreateData.StartDate ?? default(DateTime);
            }
            set
            {
                CreateData.StartDate = value;
            }
        }
        #endregion

        /// <summary>
        /// Gives internal code the nullable field values behind the public properties.
        /// </summary>
        internal Data CreateData { get; private set; }

        /// <summary>
        /// All value-type fields are nullable so that "not set" survives. Assigning through the
        /// outer properties always stores a non-null value.
        /// </summary>
        internal class Data
        {
            /// <summary>
            /// Gets or sets value indicating whether version is archived
            /// </summary>
            public bool? Archived;

            /// <summary>
            /// Gets or sets name of version
            /// </summary>
            public string Name;

            /// <summary>
            /// Gets or sets description of version
            /// </summary>
            public string Description;

            /// <summary>
            /// Gets or sets a value indicating whether version is released
            /// </summary>
            public bool? Released;

            /// <summary>
            /// Gets or sets release data of version
            /// </summary>
            public DateTime? ReleaseDate;

            /// <summary>
            /// Gets or sets Id of project that version belongs to
            /// </summary>
            public int? ProjectId;

            /// <summary>
            /// Gets or sets Key of project that version belongs to
            /// </summary>
            public string ProjectKey;

            /// <summary>
            /// Gets or sets start data of version
            /// </summary>
            public DateTime? StartDate;
        }
    }
}
