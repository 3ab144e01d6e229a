/*
 * Declares string encryption and decryption as a pair of operations.
 */
namespace VstoJira.Api.Interface
{
   public interface ICrypto
   {
      string Decrypt(string s);
      string Encrypt(string s);
   }
}
