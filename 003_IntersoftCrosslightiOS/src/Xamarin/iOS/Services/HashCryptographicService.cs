/*
 * Turns a string into a Base64-encoded hash or keyed HMAC. CreateSignature picks an algorithm
 * instance by kind and passes it to GetBase64Signature, which encodes the input as UTF-8, hashes
 * the bytes and Base64-encodes the digest.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Intersoft.Crosslight.iOS.Services
{
    public class HashCryptographicService : Intersoft.Crosslight.Services.IHashCryptographicService
    {
        public bool IsAlgorithmSupported(HashAlgorithmKind algorithmKind)
        {
            return true;
        }

        public string CreateSignature (HashAlgorithmKind algorithmKind, string input, byte[] key)
        {
            // Only the two HMAC cases use key. The plain SHA1 and SHA256 cases ignore it, so the
            // same input always gives the same signature there. Any other kind throws
            // NotSupportedException.
            switch(algorithmKind)
            {
                case HashAlgorithmKind.HMACSHA1:
                    return GetBase64Signature(new HMACSHA1(key), input);
                case HashAlgorithmKind.HMACSHA256:
                    return GetBase64Signature(new HMACSHA256(key), input);
                case HashAlgorithmKind.SHA1:
                    return GetBase64Signature(new SHA1Managed(), input);
                case HashAlgorithmKind.SHA256:
                    return GetBase64Signature(new SHA256Managed(), input);
                default:
                    throw new NotSupportedException();
            }
        }

        private string GetBase64Signature(HashAlgorithm hashAlgorithm, string input)
        {
            byte[] messageBytes = Encoding.UTF8.GetBytes(input);
            byte[] signature = hashAlgorithm.ComputeHash(messageBytes);
            // A SHA1 digest of 20 bytes becomes 28 Base64 characters, and a SHA256 digest of 32
            // bytes becomes 44.
            return Convert.ToBase64String(signature);
        }
    }
}
