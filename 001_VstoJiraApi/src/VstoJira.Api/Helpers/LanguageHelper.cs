/*
 * Looks up texts in the resource file for one culture, starting with the UI culture of the thread
 * that creates the helper.
 */
using System.Globalization;
using VstoJira.Api.Interface;
using VstoJira.Api.Language;

namespace VstoJira.Api.Helpers
{
    /// <summary>The add-in's texts (Language/Strings.resx) in the chosen language.</summary>
    public class LanguageHelper : ILanguageHelper
    {
        private CultureInfo _culture = CultureInfo.CurrentUICulture;

        public event SwitchLanguangeEvent OnSwitchLanguage;

        public string GetString(string key)
        {
            return Strings.ResourceManager.GetString(key, _culture);
        }

        public void SwitchLanguage(string culture)
        {
            // An unknown culture name throws here, before the culture changes or any subscriber is
            // told.
            _culture = new CultureInfo(culture);
            OnSwitchLanguage?.Invoke(new SwitchlanguageEventArgs(culture));
        }
    }
}
