namespace VstoJira.Api.Helpers
{
    /// <summary>
    ///     This enum represents the different priority a log object can have.
    ///     Values can be used for filtering, where lower levels are being filtered out.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Values rise with severity; a new level must keep that order or filtering breaks.
        /// </summary>
        Debug = 0,
        Info = 1,
        Warn = 2,
        Error = 3,
        Fatal = 4
    }
}
