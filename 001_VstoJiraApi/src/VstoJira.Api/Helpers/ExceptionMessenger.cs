using System;
using System.Windows.Forms;
using VstoJira.Api.Extentions;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers
{
    public static class ExceptionMessenger
    {
        /// <summary>Shows the messages of an exception and its inner exceptions; returns the text shown.</summary>
        public static string Report(IMessageBoxHelper messageBoxHelper, ILanguageHelper languageHelper, Exception exception, string prefix = "")
        {
            var text = prefix + exception.GetMessageStackString();
            messageBoxHelper.Show(text, languageHelper.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return text;
        }
    }
}
