/*
 * Holds one test step with an id, name, description and expected result.
 */
namespace VstoJira.Api.JiraModels
{
    public class TestStep
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ExpectedResult { get; set; }

        /// <summary>
        /// Starts with Id zero and empty strings, so the text properties are never null.
        /// </summary>
        public TestStep()
        {
            this.Id = 0;
            this.Name = string.Empty;
            this.Description = string.Empty;
            this.ExpectedResult = string.Empty;
        }
    }
}
