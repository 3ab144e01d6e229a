/*
 * Encrypts text as UTF-8 with Windows DPAPI scoped to the current user and keeps it as Base64, so
 * only the same Windows user account can decrypt it.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers
{
    /// <summary>Encrypts for the current user (DPAPI); the result is Base64 text.</summary>
    public class ProtectedDataWrapper : ICrypto
    {
        public string Encrypt(string s)
        {
            // Null and empty pass through unchanged, so an entry without a password stays empty
            // after a round trip.
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(s), null, DataProtectionScope.CurrentUser));
        }

        public string Decrypt(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }
            // Text that is not Base64, or was protected for another user, throws here.
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(s), null, DataProtectionScope.CurrentUser));
        }
    }
}
