/*
 * Encrypts and decrypts strings with AES under one key, which is the SHA-256 hash of a fixed
 * passphrase and so is 32 bytes long. Each encryption draws a fresh IV and puts it in front of the
 * cipher bytes before Base64 encoding. Decryption expects exactly that layout: it takes the first
 * 16 bytes as the IV and decrypts the rest.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CryptographyClassLibrary
{
    /// <summary>Keeps the passwords of the settings files as AES cipher text (Base64 of IV and cipher).</summary>
    public static class Cryptography
    {
        private const string PassPhrase = "Elbevia.EInvoiceSystem.Settings";

        /// <summary>
        /// The key is recomputed on each call; the same passphrase always hashes to the same bytes,
        /// so text encrypted earlier can still be decrypted.
        /// </summary>
        private static byte[] Key()
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(PassPhrase));
            }
        }

        public static string EncryptPlainTextToCipherText(string plainText)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    // Null is encrypted as the empty string, so it decrypts back to "" and not to
                    // null.
                    var plain = Encoding.UTF8.GetBytes(plainText ?? "");
                    var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    var all = new byte[aes.IV.Length + cipher.Length];
                    aes.IV.CopyTo(all, 0);
                    cipher.CopyTo(all, aes.IV.Length);
                    return Convert.ToBase64String(all);
                }
            }
        }

        public static string DecryptCipherTextToPlainText(string cipherText)
        {
            var all = Convert.FromBase64String(cipherText ?? "");
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                // 16 bytes is the AES block size and so the IV length that the encrypt method
                // writes; input shorter than that fails in Array.Copy.
                var iv = new byte[16];
                Array.Copy(all, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(all, iv.Length, all.Length - iv.Length));
                }
            }
        }
    }
}
