/*
 * Computes the 32-bit FNV-1a hash of a string's UTF-8 bytes, applying an XOR and then a multiply
 * to each byte, and reuses one static byte buffer.
 */
using System.Text;

namespace TelraRix.Utils
{
	public static class FNVHash
	{
		const uint initial = 2166136261u;
		const uint prime = 16777619u;

		/// <summary>
		/// Grows to fit the longest string hashed so far and never shrinks.
		/// </summary>
		static byte[] s_buffer = new byte[64];

		public static uint Calc(string str)
		{
			int len = Encoding.UTF8.GetByteCount(str);
			if (len > s_buffer.Length)
			{
				s_buffer = new byte[len];
			}

			len = Encoding.UTF8.GetBytes(str, 0, str.Length, s_buffer, 0);
			return Calc(s_buffer, len);
		}

		/// <summary>
		/// A num of -1 hashes the whole array; an empty input returns the initial offset value
		/// unchanged.
		/// </summary>
		static uint Calc(byte[] data, int num = -1)
		{
			if (num == -1)
			{
				num = data.Length;
			}

			uint hash = initial;
			for (int i = 0; i < num; ++i)
			{
				hash ^= data[i];
				hash *= prime;
			}
			return hash;
		}
	}
}
