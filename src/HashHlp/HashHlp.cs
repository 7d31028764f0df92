/*
 * Computes the SHA-512 digest of a string's UTF-8 bytes, either as raw bytes or as uppercase hex
 * text built from those bytes.
 */
using System.Text;
using System.Security.Cryptography;

namespace HashHlp
{
    class HashHlp
    {
        public static byte[] GetHash(string inputString)
        {
            using (HashAlgorithm algorithm = SHA512.Create())
                return algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
        }

        public static string GetHashString(string inputString)
        {
            StringBuilder sb = new StringBuilder();
            // Each of the 64 digest bytes becomes two uppercase hex digits ("X2"), so the result
            // is always 128 characters.
            foreach (byte b in GetHash(inputString))
                sb.Append(b.ToString("X2"));

            return sb.ToString();
        }
    }
}
