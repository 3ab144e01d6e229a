/*
 * Value types describing plugins: a check result with name, version string and license validity,
 * and a plugin description with paths and version thresholds.
 */
using System;

namespace VstoJira.Api.JiraRestServices
{
     public struct PluginResult
    {
        public string Name { get; set; }        
        public string Version { get; set; }        
        public bool ValidLicense { get; set; }
    }

    public struct Plugin
    {
        public string Name { get; set; }        
        public string VersionPath { get; set; }        
        public string LicensePath { get; set; }        
        /// <summary>
        /// As reference-typed properties inside a struct, these Version values are null in a
        /// default Plugin.
        /// </summary>
        public Version RequiredVersion { get; set; }        
        public Version ExcludeLicenseCheckVersion { get; set; }        
    }
}
