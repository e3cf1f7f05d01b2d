/*
 * Holds an unsigned 16-bit raw value with a per-instance divisor that affects only display. The
 * implicit conversions pass the raw value through and set the divisor to 1.
 */
using System;
using Library.Type;

namespace Library.Type
{
	[Serializable]
	public class UDec
	{
		private ushort _value;
		private ushort _divisor;
		public ushort Divisor
		{
			get { return _divisor; }
			set { _divisor = value; }
		}

		public UDec(ushort val, ushort div) { _value = val; _divisor = div; }
		public UDec(short val, ushort div) { _value = (ushort)val; _divisor = div; }
		public static implicit operator UDec(ushort val) { return new UDec(val, 1); }
		public static implicit operator ushort(UDec val) { return val._value; }
		public static implicit operator UDec(short val) { return new UDec(val, 1); }
		public static implicit operator short(UDec val) { return (short)val._value; }
		public override string ToString()
		{
			// Divisors 0 and 1 show the raw bits as signed, so 65535 shows -1. Other divisors
			// divide the unsigned value: 1234 over 100 gives 12.34, and unlisted divisors use two
			// decimals.
			switch (_divisor)
			{
				case 0: 
				case 1: 
					return string.Format("{0}", (short)_value);
				case 10:
                    return string.Format("{0:F1}", _value / (float)_divisor);
				case 100:
                    return string.Format("{0:F2}", (float)_value / _divisor);
				case 1000:
					return string.Format("{0:F3}", (float)_value / _divisor);
				default: 
					return string.Format("{0:F}", (float)_value / _divisor);
			}
		}
	}
}
