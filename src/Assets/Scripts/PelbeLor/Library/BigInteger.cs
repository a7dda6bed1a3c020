using System;
using System.Globalization;
using System.Text;

namespace PelbeLor.Library {

	/// <summary>
	/// 재화, 능력치처럼 long 을 넘어가는 정수. 계산은 System.Numerics.BigInteger 가 한다.
	/// </summary>
	[Serializable]
	public class BigInteger {
		public static readonly BigInteger One = new BigInteger(1);

		// DoubleMultiplication 에서 배율을 정수로 옮길 때의 자릿수
		private const double m_kRateScale = 1000000000.0;

		private System.Numerics.BigInteger m_value;

		public BigInteger() {
			m_value = System.Numerics.BigInteger.Zero;
		}

		public BigInteger(long value) {
			m_value = value;
		}

		public BigInteger(string value, int radix = 10) {
			string digits = value.Trim();
			bool negative = digits.StartsWith("-");
			if (negative || digits.StartsWith("+")) {
				digits = digits.Substring(1);
			}
			System.Numerics.BigInteger result = System.Numerics.BigInteger.Zero;
			for (int i = 0; i < digits.Length; i++) {
				char c = char.ToLowerInvariant(digits[i]);
				int digit = char.IsDigit(c) ? c - '0' : (c >= 'a' && c <= 'z' ? c - 'a' + 10 : radix);
				if (digit >= radix) {
					throw new FormatException(string.Format("'{0}' is not a base-{1} number.", value, radix));
				}
				result = result * radix + digit;
			}
			m_value = negative ? -result : result;
		}

		private BigInteger(System.Numerics.BigInteger value) {
			m_value = value;
		}

		public static implicit operator BigInteger(long value) {
			return new BigInteger(value);
		}

		/// <summary>
		/// value * rate (소수점 이하는 버린다)
		/// </summary>
		public static BigInteger DoubleMultiplication(BigInteger value, double rate) {
			System.Numerics.BigInteger scaledRate = new System.Numerics.BigInteger(Math.Round(rate * m_kRateScale));
			return new BigInteger(value.m_value * scaledRate / new System.Numerics.BigInteger(m_kRateScale));
		}

		public static BigInteger operator +(BigInteger a, BigInteger b) {
			return new BigInteger(a.m_value + b.m_value);
		}

		public static BigInteger operator -(BigInteger a, BigInteger b) {
			return new BigInteger(a.m_value - b.m_value);
		}

		public static BigInteger operator *(BigInteger a, BigInteger b) {
			return new BigInteger(a.m_value * b.m_value);
		}

		public static BigInteger operator /(BigInteger a, BigInteger b) {
			return new BigInteger(a.m_value / b.m_value);
		}

		public static bool operator <(BigInteger a, BigInteger b) {
			return a.m_value < b.m_value;
		}

		public static bool operator >(BigInteger a, BigInteger b) {
			return a.m_value > b.m_value;
		}

		public static bool operator <=(BigInteger a, BigInteger b) {
			return a.m_value <= b.m_value;
		}

		public static bool operator >=(BigInteger a, BigInteger b) {
			return a.m_value >= b.m_value;
		}

		public static bool operator ==(BigInteger a, BigInteger b) {
			if (ReferenceEquals(a, b)) {
				return true;
			}
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) {
				return false;
			}
			return a.m_value == b.m_value;
		}

		public static bool operator !=(BigInteger a, BigInteger b) {
			return !(a == b);
		}

		public override bool Equals(object obj) {
			BigInteger other = obj as BigInteger;
			return !ReferenceEquals(other, null) && m_value == other.m_value;
		}

		public override int GetHashCode() {
			return m_value.GetHashCode();
		}

		public override string ToString() {
			return m_value.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// 1000 단위마다 알파벳 단위를 붙인 짧은 문자열. 999 -> "999", 1234 -> "1.23a", 1234567 -> "1.23b",
		/// z 다음은 aa, ab, ... (소수점 둘째 자리 아래는 버린다)
		/// </summary>
		public string ToAlphabetString() {
			System.Numerics.BigInteger absValue = System.Numerics.BigInteger.Abs(m_value);
			string sign = m_value.Sign < 0 ? "-" : string.Empty;
			string digits = absValue.ToString(CultureInfo.InvariantCulture);
			if (digits.Length <= 3) {
				return sign + digits;
			}
			int unitIndex = (digits.Length - 1) / 3;
			int integerDigits = digits.Length - unitIndex * 3;
			double mantissa = double.Parse(digits.Substring(0, integerDigits + 2), CultureInfo.InvariantCulture) / 100.0;
			return sign + mantissa.ToString("0.##", CultureInfo.InvariantCulture) + getAlphabetUnit(unitIndex);
		}

		private static string getAlphabetUnit(int unitIndex) {
			StringBuilder unit = new StringBuilder();
			while (unitIndex > 0) {
				unitIndex--;
				unit.Insert(0, (char)('a' + unitIndex % 26));
				unitIndex /= 26;
			}
			return unit.ToString();
		}
	}
}
