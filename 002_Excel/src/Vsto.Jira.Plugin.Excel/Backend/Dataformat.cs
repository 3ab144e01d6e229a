namespace Vsto.Jira.Plugin.Excel.Backend
{
    /// <summary>The number formats a column is given, from its field's data formatter.</summary>
    public enum Dataformat
    {
        /// <summary>
        /// General leaves the display to Excel; Text maps to the "@" format.
        /// </summary>
        General,
        Text,
        Number,
        Decimal,
        Date,
        DateTime
    }
}
