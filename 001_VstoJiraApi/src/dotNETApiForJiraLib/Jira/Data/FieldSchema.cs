using System.ComponentModel.DataAnnotations;

namespace dotNETApiForJiraLib.Jira.Data
{
    /// <summary>
    /// Indica el esquema de un campo del tipo de atributo Issue.
    /// </summary>
    public class FieldSchema
    {
        /// <summary>
        /// Indica el modo de selección disponible en el esquema del campo.
        /// </summary>
        public enum SelectionMode
        {
            None,
            Single,
            Multiple
        }

        /// <summary>
        /// Indica la parte de la url del "custom field" de Jira en Json para identificar un campo de XML.
        /// </summary>
        [Key]
        public string Custom { get; internal set; } = string.Empty;
        /// <summary>
        /// Modo de selección del esquema.
        /// </summary>
        public SelectionMode Selection { get; internal set; }
        public string ValueTypeByJira { get; internal set; }
        /// <summary>
        /// Identificar interno del custom field de Jira en json,
        /// </summary>
        public string CustomId { get; internal set; }
        public string Items { get; internal set; }
        /// <summary>
        /// Indica la parte del campo de Jira del Json que identificar el tipo de campo.
        /// </summary>
        public string System { get; internal set; }
    }
}
