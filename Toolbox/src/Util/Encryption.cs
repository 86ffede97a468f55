using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Dorrevia.Toolbox.Util
{
    /// <summary>
    /// Symmetric (AES) encryption of text files. The key and IV are handed in by the caller
    /// (FileHelper holds the key material).
    /// </summary>
    public static class Encryption
    {
        /// <summary>
        /// Encrypts the text and writes it to the file at path, replacing it.
        /// </summary>
        public static bool EncryptToFile(string text, string path, byte[] key, byte[] iv)
        {
            try
            {
                using (Aes aes = Aes.Create())
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                using (CryptoStream cs = new CryptoStream(fs, aes.CreateEncryptor(key, iv), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(text);
                    cs.Write(data, 0, data.Length);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the file at path and decrypts it to text. Returns false when the file is missing or
        /// cannot be decrypted with the key.
        /// </summary>
        public static bool DecryptFile(string path, byte[] key, byte[] iv, out string decrypted)
        {
            decrypted = string.Empty;

            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return false;
            }

            try
            {
                using (Aes aes = Aes.Create())
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (CryptoStream cs = new CryptoStream(fs, aes.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                using (StreamReader sr = new StreamReader(cs, Encoding.UTF8))
                {
                    decrypted = sr.ReadToEnd();
                }
                return true;
            }
            catch (Exception)
            {
                decrypted = string.Empty;
                return false;
            }
        }
    }
}
