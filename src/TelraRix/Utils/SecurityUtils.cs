using System;
using System.Security.Cryptography;

namespace TelraRix.Utils
{
    /// <summary>
    /// Static helpers built on .NET cryptography: a reversible rolling-XOR transform, random
    /// integers and bytes from one shared RNGCryptoServiceProvider, uppercase hex formatting, MD5,
    /// HMAC-SHA1 and HMAC-MD5 digests, and a byte-array equality check.
    /// </summary>
    public static class SecurityUtils
    {
        public const int KEY_SIZE = 32;
        public const int CHALLANGE_SIZE = 16;
        public const int SESSION_ID_SIZE = 32;
        public const int SESSION_KEY_SIZE = 32;
        public const int SALT_SIZE = 32;

        private static RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider();

        /// <summary>
        /// Transforms the data in place: each byte is XORed with a key that starts at a fixed value
        /// plus startShift and rises by one per byte, wrapping within a byte. Running it twice with
        /// the same startShift restores the original.
        /// </summary>
        public static void EncryptDecrypt(byte[] data, byte startShift = 0)
        {
            byte key = 0xAD;
            key += startShift;
            for (int n = 0; n < data.Length; n++)
            {
                data[n] ^= key;
                ++key;
            }
        }

        /// <summary>
        /// Four random bytes read as an unsigned integer in the platform's byte order.
        /// </summary>
        public static uint generateRandomInt()
        {
            byte[] bytes = new byte[4];
            rngCsp.GetBytes(bytes);
            return BitConverter.ToUInt32(bytes, 0);
        }

        public static byte[] generateBytes(int count)
        {
            byte[] bytes = new byte[count];
            rngCsp.GetBytes(bytes);
            return bytes;
        }

        /// <summary>
        /// Produces uppercase hex with no separators, e.g. {0x0A, 0xFF} becomes "0AFF"; a null
        /// array gives an empty string.
        /// </summary>
        public static string hexToString(byte[] data)
        {
            if (data == null) return string.Empty;
            return BitConverter.ToString(data).Replace("-", string.Empty);
        }

        public static byte[] calculateMD5(byte[] data)
        {
            using (var md5 = MD5.Create())
            {
                return md5.ComputeHash(data);
            }
        }

		public static byte[] calculateSHA(byte[] key, byte[] data)
		{
			// A null key returns null instead of a digest, so callers must handle a null result.
			if (key == null)
			{
				return null;
			}
			using (var hmac = new HMACSHA1(key))
			{
				hmac.Key = key;
				return hmac.ComputeHash(data);
			}
		}

        public static byte[] calculateHash(byte[] key, byte[] data)
        {
            // Same null-key rule as calculateSHA, but with HMAC-MD5, which gives a 16-byte digest
            // instead of 20.
            if (key == null) return null;
            using (var hmac = new HMACMD5(key))
            {
                hmac.Key = key;
                return hmac.ComputeHash(data);
            }
        }

		/// <summary>
		/// False when either array is null or the lengths differ; otherwise it returns false at the
		/// first differing byte, or true if every byte matches.
		/// </summary>
		public static bool cmpHash(byte[] a, byte[] b)
		{
			if (a == null || b == null) return false;
			if (a.Length != b.Length) return false;
			for (int n = 0; n < a.Length; n++)
			{
				if (a[n] != b[n]) return false;
			}
			return true;
		}
    }
}
