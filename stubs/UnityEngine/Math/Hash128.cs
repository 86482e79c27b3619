// Stand-in for UnityEngine's Hash128 (Unity is not available here): a 128-bit value (asset bundle
// version hashes), written as 32 hexadecimal digits.
using System;
using System.Text;

namespace UnityEngine
{
	public struct Hash128 : IEquatable<Hash128>
	{
		// The four 32-bit parts in order: the first two in m_Hi, the last two in m_Lo.
		ulong m_Hi;
		ulong m_Lo;

		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
		{
			m_Hi = ((ulong)u32_0 << 32) | u32_1;
			m_Lo = ((ulong)u32_2 << 32) | u32_3;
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

		public bool Equals(Hash128 other) { return this == other; }
		public override bool Equals(object other) { return other is Hash128 && Equals((Hash128)other); }
		public override int GetHashCode() { return m_Hi.GetHashCode() ^ (m_Lo.GetHashCode() << 1); }
	}
}
