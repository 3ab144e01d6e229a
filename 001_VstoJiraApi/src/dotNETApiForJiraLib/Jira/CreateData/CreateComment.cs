/*
 * Collects a comment's body and visibility, keeping them in an internal Data object that the
 * public properties read and write.
 */
namespace dotNETApiForJiraLib.Jira.CreateData
{
    public class CreateComment
    {
        internal class Data
        {
            public string Body;
            public string VisibilityType;
            public string VisibilityValue;
        }

        public CreateComment()
        {
            CreateData = new Data();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so CreateData exists before Body writes
        /// into it.
        /// </summary>
        public CreateComment(string body) : this()
        {
            Body = body;
        }

        public string Body
        {
            get { return CreateData.Body; }
            set { CreateData.Body = value; }
        }

        public string VisibilityType
        {
            get { return CreateData.VisibilityType; }
            set { CreateData.VisibilityType = value; }
        }

        public string VisibilityValue
        {
            get { return CreateData.VisibilityValue; }
            set { CreateData.VisibilityValue = value; }
        }

        /// <summary>
        /// The private setter keeps the same Data object for the comment's whole life.
        /// </summary>
        internal Data CreateData { get; private set; }
    }
}
