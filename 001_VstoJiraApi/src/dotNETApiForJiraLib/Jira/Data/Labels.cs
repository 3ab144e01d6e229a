namespace dotNETApiForJiraLib.Jira.Data
{
    public class Labels
    {
        public string value { get; internal set; }

        public string displayName { get; internal set; }

        /// <summary>
        /// Constructor por defecto.
        /// Inicializa todos los propiedades por defecto.
        /// </summary>
        internal Labels()
        {
            // Both start null rather than empty; LabelAnalyser always assigns both.
            value = null;
            displayName = null;
        }
    }
}
