namespace VstoJira.Api
{
    /// <summary>The options of the connection a load used, as the metadata sheet records them.</summary>
    public class SettingFlags
    {
        /// <summary>
        /// Serialized to JSON into the "Enabled Settings" cell of the metadata sheet.
        /// </summary>
        public bool SavePasswords { get; set; }
        public bool ShowChangesAsComments { get; set; }
        public bool ShowIssueKeysAsHyperlink { get; set; }
    }

    /// <summary>The selections of a load, as the metadata sheet records them.</summary>
    public class SearchPreferences
    {
        public string SelectedFields { get; set; }
        public int SelectedFilter { get; set; }
        public string SelectedJql { get; set; }
        public int SelectedProject { get; set; }
        public int SelectedTab { get; set; }
    }
}
