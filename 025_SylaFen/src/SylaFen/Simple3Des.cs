using System.Security.Cryptography;
using System;
using System.Text;
using System.IO;

namespace SylaFen
{
    /// <summary>
    /// Encrypts or decrypts strings using the Triple-Des Crypographic 
    /// Service Provider.
    /// </summary>
    internal sealed class Simple3Des
    {
        /// <summary>
        /// Returns the SHA-256 of the key's ASCII bytes cut to length bytes, or zero-padded past
        /// 32. Example: the default 192-bit key size gives length 24, keeping the first 24 of 32
        /// bytes. Non-ASCII characters become '?' first.
        /// </summary>
        private byte[] TruncateHash(string key, int length)
        {
            SHA256Managed sha = new SHA256Managed();
            // Hash the key.
            byte[] keyBytes = System.Text.Encoding.ASCII.GetBytes(key);
            byte[] hash = sha.ComputeHash(keyBytes);

            // Truncate or pad the hash.
            Array.Resize(ref hash, length);
            return hash;
        }

        private TripleDESCryptoServiceProvider TripleDes =new TripleDESCryptoServiceProvider();

        /// <summary>
        /// The key and IV are fixed, so any instance decrypts what another produced; ServerList
        /// relies on this between Save and Load.
        /// </summary>
        public Simple3Des()
        {
        // Initilizes the Triple Des class with default values.
            TripleDes.Key = TruncateHash("PLACEHOLDER_KEY", TripleDes.KeySize / 8);
            TripleDes.IV = TruncateHash("", TripleDes.BlockSize / 8);
        }

        /// <summary>
        /// Text is encoded as UTF-16 before encryption, and DecryptData decodes it the same way;
        /// changing one side alone corrupts stored values. Base64 output fits a registry string.
        /// </summary>
        public string EncryptData(string plain)
        {
            // Convert the plain string to a byte array.
            byte[] plainBytes = Encoding.Unicode.GetBytes(plain);
            
            // Create the stream.
            MemoryStream ms = new MemoryStream();
            CryptoStream encStream = new CryptoStream(ms, TripleDes.CreateEncryptor(), CryptoStreamMode.Write);

            // Write the encrypted stream to the memory stream.
            encStream.Write(plainBytes, 0, plainBytes.Length);
            // Writes the padded final block; without it the last bytes would be missing from ms.
            encStream.FlushFinalBlock();

            // Conver the encrypted stream to a printable string.
            return Convert.ToBase64String(ms.ToArray());
        }

        public string DecryptData(string encrypted)
        {
            // Throws on invalid Base64, and FlushFinalBlock throws when padding does not check
            // out, for example on a different key. ServerList.Load catches both.
            byte[] encBytes = Convert.FromBase64String(encrypted);
            
            // Create the stream.
            MemoryStream ms = new MemoryStream();
            CryptoStream decStream = new CryptoStream(ms, TripleDes.CreateDecryptor(), CryptoStreamMode.Write);
            // Write the decrypted stream to the memory stream.
            decStream.Write(encBytes, 0, encBytes.Length);
            decStream.FlushFinalBlock();

            // Conver the encrypted stream to a printable string.
            return Encoding.Unicode.GetString(ms.ToArray());
        }
    } 
}
