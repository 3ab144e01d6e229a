/*
 * Declares string lookup by key, culture switching and a switch event.
 */
using VstoJira.Api.Helpers;

namespace VstoJira.Api.Interface
{
    public interface ILanguageHelper
    {
        string GetString(string key);

        void SwitchLanguage(string culture);

        event SwitchLanguangeEvent OnSwitchLanguage;
    }
}
