/*
 * Computes a 32-bit hash incrementally, MurmurHash2-style. Each Update mixes the given bytes into
 * the running value m_h, first as 4-byte little-endian blocks and then the leftover bytes.
 * FinalizeHash applies the closing shift-and-multiply steps. The typed overloads write a value's
 * bytes little-endian into a shared static buffer and pass them to the byte-array Update.
 */
using System.Runtime.InteropServices;

namespace TelraRix.Utils
{
	public struct MurmurHash
	{
		[StructLayout(LayoutKind.Explicit)]
		struct Union
		{
			[FieldOffset(0)]
			public float F;

			[FieldOffset(0)]
			public int I;
		}

		const uint m = 0x5bd1e995;
		/// <summary>
		/// Used both as the mixing shift and as the 24-bit shift when packing the fourth byte.
		/// </summary>
		const int r = 24;

		public MurmurHash(uint seed)
		{
			m_seed = seed;
			m_h = 0;
		}

		public void Update(byte[] data, int length = 0)
		{
			// A length of 0 means the whole array, so there is no way to pass zero bytes
			// explicitly.
			if (length == 0)
			{
				length = data.Length;
			}

			// A seed of 0 is replaced by a fixed nonzero default.
			if (m_seed == 0)
			{
				m_seed = 0x12345678;
			}

			// m_h is seeded only while it is 0, so the first Update's length goes into the
			// starting value and later Updates chain on the running state.
			if (m_h == 0)
			{
				m_h = m_seed ^ (uint)length;
			}

			// Byte count rounded down to a multiple of 4, e.g. a length of 7 gives 4 block bytes
			// and a 3-byte tail.
			int nblocks = length / 4 * 4;
			for (int i = 0; i < nblocks; i += 4)
			{
				uint k = data[i + 0];
				k |= (uint)data[i + 1] << 8;
				k |= (uint)data[i + 2] << 16;
				k |= (uint)data[i + 3] << r;

				k *= m;
				k ^= k >> r;
				k *= m;

				m_h *= m;
				m_h ^= k;
			}

			// The tail cases fall through with goto, XORing the remaining bytes into m_h directly
			// and multiplying once at the end.
			switch (length - nblocks)
			{
				case 3:
					m_h ^= (uint)data[nblocks + 2] << 16;
					goto case 2;
				case 2:
					m_h ^= (uint)data[nblocks + 1] << 8;
					goto case 1;
				case 1:
					m_h ^= data[nblocks + 0];
					m_h *= m;
					break;
				case 0:
					break;
			}
		}

		public void Update(byte value)
		{
			// Shares s_buffer with every instance and with the other overloads.
			s_buffer[0] = value;
			Update(s_buffer, 1);
		}

		public void Update(sbyte value)
		{
			Update((byte)value);
		}

		public void Update(bool value)
		{
			Update(value ? (byte)1 : (byte)0);
		}

		public void Update(ushort value)
		{
			s_buffer[0] = (byte)(value & 0xff);
			s_buffer[1] = (byte)((value & 0xff00) >> 8);
			Update(s_buffer, 2);
		}

		public void Update(short value)
		{
			Update((ushort)value);
		}

		public void Update(uint value)
		{
			s_buffer[0] = (byte)(value & 0xff);
			s_buffer[1] = (byte)((value & 0xff00) >> 8);
			s_buffer[2] = (byte)((value & 0xff0000) >> 16);
			s_buffer[3] = (byte)((value & 0xff000000) >> r);
			Update(s_buffer, 4);
		}

		public void Update(int value)
		{
			Update((uint)value);
		}

		public void Update(float value)
		{
			Union u = new Union
			{
				F = value
			};
			Update(u.I);
		}

		public void Update(ulong value)
		{
			s_buffer[0] = (byte)(value & 0xff);
			s_buffer[1] = (byte)((value & 0xff00) >> 8);
			s_buffer[2] = (byte)((value & 0xff0000) >> 16);
			s_buffer[3] = (byte)((value & 0xff000000) >> r);
			s_buffer[4] = (byte)((value & 0xff00000000) >> 32);
			s_buffer[5] = (byte)((value & 0xff0000000000) >> 40);
			s_buffer[6] = (byte)((value & 0xff000000000000) >> 48);
			s_buffer[7] = (byte)((value & 0xff00000000000000) >> 56);
			Update(s_buffer, 8);
		}

		public void Update(long value)
		{
			Update((ulong)value);
		}

		/// <summary>
		/// Changes m_h in place, so calling it a second time mixes the value again and returns
		/// something different.
		/// </summary>
		public uint FinalizeHash()
		{
			m_h ^= m_h >> 13;
			m_h *= m;
			m_h ^= m_h >> 15;
			return m_h;
		}

		/// <summary>
		/// Returns the running value without the final mixing.
		/// </summary>
		public uint GetHash()
		{
			return m_h;
		}

		/// <summary>
		/// One-shot form: a fresh state, the whole array, then finalization.
		/// </summary>
		static uint CalcHash(byte[] data, uint seed)
		{
			var hash = new MurmurHash(seed);
			hash.Update(data, 0);
			return hash.FinalizeHash();
		}

		static byte[] s_buffer = new byte[64];

		uint m_seed;
		uint m_h;
	}
}
