using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace IxroMex.ELRANIX.RSAExtensions
{
    public static class RijndaelAlgorithm
    {
        /// <summary>
        /// AES (Rijndael with a 128-bit block) in CBC mode with PKCS7 padding. The key is the
        /// SHA-256 of the given key text and a fresh IV is written before the cipher text, so the
        /// same password never encrypts twice to the same Base64 text.
        /// </summary>
        public static string EncryptStr(string plainText, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV, PaddingMode.PKCS7);
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            }
        }
    }
}
