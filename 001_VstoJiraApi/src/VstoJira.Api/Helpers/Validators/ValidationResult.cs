using System.Collections.Generic;

namespace VstoJira.Api.Helpers.Validators
{
    /// <summary>The verdict of a check and the messages that explain it.</summary>
    public class ValidationResult
    {
        public ValidationResult()
        {
            Status = Validationstatus.Ok;
            Messages = new List<string>();
        }

        public Validationstatus Status { get; set; }
        public List<string> Messages { get; set; }
    }
}
