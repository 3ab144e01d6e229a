namespace VstoJira.Plugin.Excel.Api
{
    /// <summary>
    ///     Represents a form that has a wizard page manager form settings and result.
    /// </summary>
    /// <typeparam name="T">The type of result</typeparam>
    public interface IWizardPageManagerFormSettings<out T>
    {
        /// <summary>
        ///     Gets the form result.
        /// </summary>
        T Result { get; }
    }
}
