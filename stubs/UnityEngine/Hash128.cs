// Stand-in for UnityEngine: Hash128, a 128-bit hash written as 32 hex digits.
using System;
using System.Text;

namespace UnityEngine
{
	public struct Hash128 : IEquatable<Hash128>
	{
		ulong high;
		ulong low;

		// Reads up to 32 hex digits; missing or bad digits count as zero.
		public static Hash128 Parse(string hashString)
		{
			Hash128 h = new Hash128();
			string s = hashString ?? "";
			for (int i = 0; i < 32; i++) {
				int digit = i < s.Length ? HexValue(s[i]) : 0;
				if (i < 16) {
					h.high = (h.high << 4) | (uint)digit;
				}
				else {
					h.low = (h.low << 4) | (uint)digit;
				}
			}
			return h;
		}

		static int HexValue(char c)
		{
			if (c >= '0' && c <= '9') {
				return c - '0';
			}
			if (c >= 'a' && c <= 'f') {
				return c - 'a' + 10;
			}
			if (c >= 'A' && c <= 'F') {
				return c - 'A' + 10;
			}
			return 0;
		}

		public bool isValid { get { return high != 0 || low != 0; } }

		public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
		public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }

		public bool Equals(Hash128 other) { return high == other.high && low == other.low; }
		public override bool Equals(object other) { return other is Hash128 && Equals((Hash128)other); }
		public override int GetHashCode() { return high.GetHashCode() ^ low.GetHashCode(); }
		public override string ToString() { return high.ToString("x16") + low.ToString("x16"); }
	}
}
