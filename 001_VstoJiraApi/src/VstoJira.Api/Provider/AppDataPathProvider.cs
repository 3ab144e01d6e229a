/*
 * Resolves file locations from the install path given at construction, with configuration stored
 * beneath it.
 */
using VstoJira.Api.Interface;

namespace VstoJira.Api.Provider
{
    public class AppDataPathProvider : IAppDataProvider
    {
        private readonly string _installPath;

        public AppDataPathProvider(string installPath)
        {
            this._installPath = installPath;
        }

        public string GetConfigPath()
        {
            // For an install path "X", Path.Combine yields "X\Data\Configuration.xml" on Windows.
            return System.IO.Path.Combine(_installPath, "Data", "Configuration.xml");
        }

        public string GetInstallPath()
        {
            return _installPath;
        }
    }
}
