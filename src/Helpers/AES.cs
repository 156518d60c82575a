using System;
using System.Security.Cryptography;
using System.Text;

namespace Template.Helpers
{
    /// <summary>
    /// AES-256 (CBC, PKCS7) text encryption for the save files. The key is derived from the
    /// password and salt with PBKDF2; the initial vector is 16 ASCII characters; the encrypted
    /// text is Base64.
    /// </summary>
    public static class AES
    {
        const int keySize = 32;
        const int iterations = 1000;

        public static string Encrypt(string plainText, string password, string salt, string initialVector)
        {
            using (Aes aes = Create(password, salt, initialVector))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
            }
        }

        /// <summary>
        /// Throws on text that is not Base64 or was encrypted with another password, salt or
        /// initial vector.
        /// </summary>
        public static string Decrypt(string encryptedText, string password, string salt, string initialVector)
        {
            using (Aes aes = Create(password, salt, initialVector))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] encryptedBytes = Convert.FromBase64String(encryptedText);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length));
            }
        }

        static Aes Create(string password, string salt, string initialVector)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), Encoding.UTF8.GetBytes(salt), iterations, HashAlgorithmName.SHA1, keySize);
            // Setting an IV that is not 16 bytes long throws.
            aes.IV = Encoding.ASCII.GetBytes(initialVector);
            return aes;
        }
    }
}
