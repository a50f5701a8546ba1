/*
 * Encrypts a string with AES so that AesDecryptString, given the same key text, gives it back.
 * Both methods get their Aes object from CreateAes, so the key is always derived the same way.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TorleVik
{
    public class clsEncryption
    {
        // AES-256 (CBC, PKCS7): the key is the SHA-256 of the key text, a random IV leads the cipher text, all in Base64.
        public string AesEncryptString(string plainText, string key)
        {
            using (Aes aes = CreateAes(key))
            {
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    // The IV is written before the CryptoStream is opened, so it stays unencrypted
                    // at the front of the output. AesDecryptString reads it back from there.
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(plainText);
                        cs.Write(plain, 0, plain.Length);
                    }
                    // ToArray runs after the CryptoStream's using block has disposed it, which
                    // writes the final padded block. ToArray still works on the MemoryStream after
                    // that dispose closes it.
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public string AesDecryptString(string cipherText, string key)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return cipherText;
            }
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = CreateAes(key))
            {
                // BlockSize is in bits, so 128 / 8 gives the 16 IV bytes that lead the data.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            return aes;
        }
    }
}
