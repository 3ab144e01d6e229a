/*
 * Classifies how a field is treated, from read-only and editable fields to traces, requirement
 * paths and test steps, plus plain String and List kinds. Each member carries a Description
 * attribute with display text.
 */
using System.ComponentModel;

namespace VstoJira.Api.JiraModels
{
    public enum FieldType
    {
        [Description("Read only")]
        ReadOnly,

        [Description("Custom Field")]
        CustomField,

        [Description("Traces")]
        Traces,

        [Description("Editable")]
        Editable,

        [Description("RequiredKey")]
        RequiredKey,

        [Description("Requirement Path")]
        RequirementPath,

        [Description("Test Step")]
        TestStepField,

        [Description("String")]
        String,

        [Description("List")]
        List
    }
}
