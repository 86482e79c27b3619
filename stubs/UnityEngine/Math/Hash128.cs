// Stand-in for UnityEngine's Hash128 (Unity is not available here): a 128-bit value (asset bundle
// version hashes) written as 32 hexadecimal digits; Parse and ToString round-trip.
using System;
using System.Text;

namespace UnityEngine
{
	public struct Hash128 : IEquatable<Hash128>, IComparable<Hash128>
	{
		// The 16 bytes in the order the hexadecimal text gives them.
		ulong m_Hi;
		ulong m_Lo;

		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
		{
			m_Hi = ((ulong)u32_0 << 32) | u32_1;
			m_Lo = ((ulong)u32_2 << 32) | u32_3;
		}

		public bool isValid { get { return m_Hi != 0 || m_Lo != 0; } }

		// Reads up to 32 hexadecimal digits; missing digits count as 0, text that is not hexadecimal
		// gives the all-zero (invalid) hash.
		public static Hash128 Parse(string hashString)
		{
			Hash128 h = new Hash128();
			if (string.IsNullOrEmpty(hashString)) return h;
			string s = hashString.Trim();
			if (s.Length > 32) s = s.Substring(0, 32);
			s = s.PadRight(32, '0');
			ulong hi, lo;
			if (!ulong.TryParse(s.Substring(0, 16), System.Globalization.NumberStyles.HexNumber, null, out hi)
				|| !ulong.TryParse(s.Substring(16, 16), System.Globalization.NumberStyles.HexNumber, null, out lo))
			{
				return h;
			}
			h.m_Hi = hi;
			h.m_Lo = lo;
			return h;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(32);
			sb.Append(m_Hi.ToString("x16"));
			sb.Append(m_Lo.ToString("x16"));
			return sb.ToString();
		}

		public static bool operator ==(Hash128 a, Hash128 b) { return a.m_Hi == b.m_Hi && a.m_Lo == b.m_Lo; }
		public static bool operator !=(Hash128 a, Hash128 b) { return !(a == b); }

		public int CompareTo(Hash128 other)
		{
			int c = m_Hi.CompareTo(other.m_Hi);
			return c != 0 ? c : m_Lo.CompareTo(other.m_Lo);
		}

		public bool Equals(Hash128 other) { return this == other; }
		public override bool Equals(object other) { return other is Hash128 && Equals((Hash128)other); }
		public override int GetHashCode() { return m_Hi.GetHashCode() ^ (m_Lo.GetHashCode() << 1); }
	}
}
