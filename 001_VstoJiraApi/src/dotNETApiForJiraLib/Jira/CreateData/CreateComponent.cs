/*
 * Collects a component's settings into an internal Data object, created by the constructor, which
 * the public properties read and write.
 */
namespace dotNETApiForJiraLib.Jira.CreateData
{
    public class CreateComponent
    {
        internal class Data
        {
            public string AssigneeType;
            public string Description;
            public string Name;
            public string LeadUserName;
            public string ProjectKey;
            /// <summary>
            /// Null until IsAssigneeTypeValid is assigned; assigning false stores false, not null.
            /// </summary>
            public bool? IsAssigneeTypeValid;
        }

        public CreateComponent()
        {
            CreateData = new Data();
        }

        public string AssigneeType
        {
            get { return CreateData.AssigneeType; }
            set { CreateData.AssigneeType = value; }
        }

        public string Description
        {
            get { return CreateData.Description; }
            set { CreateData.Description = value; }
        }

        public string Name
        {
            get { return CreateData.Name; }
            set { CreateData.Name = value; }
        }

        public string LeadUserName
        {
            get { return CreateData.LeadUserName; }
            set { CreateData.LeadUserName = value; }
        }

        public string ProjectKey
        {
            get { return CreateData.ProjectKey; }
            set { CreateData.ProjectKey = value; }
        }

        public bool IsAssigneeTypeValid
        {
            // Reads false while the flag was never set, so this property cannot tell unset from
            // false; only CreateData keeps that difference.
            get { return CreateData.IsAssigneeTypeValid ?? default(bool); }
            set { CreateData.IsAssigneeTypeValid = value; }
        }

        internal Data CreateData { get; private set; }
    }
}
