using System;
using System.Runtime.InteropServices;
using System.Globalization;
using Library.Type;

namespace Library.Type
{
	[Serializable]
	[CLSCompliant(false)]
	[ComVisible(true)]
	public struct Hex : IZenvoriaTypes, IComparable, IConvertible, IComparable<Hex>, IEquatable<Hex>, IModBusConvertible, IValidateInput, ICloneable
	{
		private ushort _value;

		public Hex(ushort val) { _value = val; }
		public Hex(int val) { _value = (ushort)val; }
		public static implicit operator Hex(ushort val) { return new Hex(val); }
		public static implicit operator ushort(Hex val) { return val._value; }
		public static implicit operator short(Hex val) { return (short)val._value; }
		public static implicit operator int(Hex val) { return val._value; }
		public override string ToString() { return "0x" + _value.ToString("X"); }
		public int CompareTo(object obj)
		{
			if (obj == null) return 1;
			// Values lie in 0..65535, so the int difference never overflows.
			if (obj is Hex) return _value - ((Hex)obj)._value;
			// The raw unsigned value is compared with the other's double by the sign of their
			// difference.
			if (obj is IConvertible) return Math.Sign(_value - ((IConvertible)obj).ToDouble(CultureInfo.CurrentCulture));
			return 0;   // so comparing with unknown types always works
		}
		public int CompareTo(Hex other) { return (int)this - (int)other; }

		public bool Equals(Hex other) { return (int)this == (int)other; }
		public override bool Equals(object other)
		{
			// Equality compares only the 16-bit value; a boxed object of another type is never
			// equal, even if it holds the same number.
			if (other is Hex) return (this._value == ((Hex)other)._value);
			return false;
		}
		/// <summary>
		/// Wraps modulo 65536: 0xFFFF + 1 gives 0x0.
		/// </summary>
		public static Hex operator +(Hex o1, Hex o2) { return new Hex((ushort)(o1._value + o2._value)); }

		#region IConvertible Members


		public TypeCode GetTypeCode()
		{
			throw new NotSupportedException();
		}

		public bool ToBoolean(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		public byte ToByte(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		public char ToChar(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		public DateTime ToDateTime(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		public decimal ToDecimal(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		public double ToDouble(IFormatProvider provider)
		{
			// Unsigned, as ToUInt16: 0xFFFF gives 65535.0.
			return System.Convert.ToDouble(_value);
		}

		public short ToInt16(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		public int ToInt32(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		public long ToInt64(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		public sbyte ToSByte(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		public float ToSingle(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		public string ToString(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		public object ToType(System.Type conversionType, IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		public ushort ToUInt16(IFormatProvider provider)
		{
			return _value;
		}

		public uint ToUInt32(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		public ulong ToUInt64(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region IModBusConvertible Members

		public short[] ToModBusRegisters()
		{
			return new short[] { (short)_value };
		}

		#endregion

		#region IValidateInput Members
		public string Validate(string inputStr)
		{
			// At most one token is accepted, and its prefix or suffix fixes its kind: 10h and 0x10
			// give 16, while plain 10 is decimal ten.
			System.Text.RegularExpressions.Regex rex = new System.Text.RegularExpressions.Regex(@"(?<Time>(?<Time1>\d{1,2}):(?<Time0>\d{1,2}))|(?<Hex>(?<=0x|x)[0-9a-fA-F]+|[0-9a-fA-F]+(?=h))|(?<Bin>[01.]+(?=b))|(?<Dec>(?:-?(?:\d+(?:(?:\.|\,)\d+)?)(?=\b)))");
			System.Text.RegularExpressions.MatchCollection mc = rex.Matches(inputStr);

			long val = 0;
			if (mc.Count == 1)
			{
				if (!string.IsNullOrEmpty(mc[0].Groups["Time"].Value))
				{
					// Time digits are taken as hex nibbles, so 12:34 gives 0x1234.
					val = UInt16.Parse(mc[0].Groups["Time1"].Value, System.Globalization.NumberStyles.HexNumber);
					val = (UInt16)((val << 8) + UInt16.Parse(mc[0].Groups["Time0"].Value, System.Globalization.NumberStyles.HexNumber));
				}

				if (!string.IsNullOrEmpty(mc[0].Groups["Hex"].Value))
				{
					val = UInt16.Parse(mc[0].Groups["Hex"].Value, System.Globalization.NumberStyles.HexNumber);
				}

				if (!string.IsNullOrEmpty(mc[0].Groups["Dec"].Value))
				{
					float dval = 0;
					try
					{
						// Decimal input is rounded to a whole number, so 12.6 gives 13; a point or a
						// comma separates the fraction in any culture.
						dval = float.Parse(mc[0].Groups["Dec"].Value.Replace(',', '.'), CultureInfo.InvariantCulture);
					}
					catch
					{
						if (!string.IsNullOrEmpty(inputStr))
                            throw new Exception("Ошибка ввода");
					}
					val = checked((long)Math.Round(dval));
				}

				if (!string.IsNullOrEmpty(mc[0].Groups["Bin"].Value))
				{
					int bitCount = 0;
					//bin input
					string sval = mc[0].Groups["Bin"].Value.Replace(".", "");
					foreach (char c in sval)
					{
						if (bitCount > 15) break;
						val <<= 1; //Multiply by 2
						if (c == '1') val += 1;
						bitCount++;
					}
				}
			}
			else
			{
				// Empty input gives no match and leaves the value at zero; other unmatched or
				// multi-token input throws.
				if (!string.IsNullOrEmpty(inputStr))
					throw new Exception("Ошибка ввода");
			}
			// The checked cast rejects negatives and values over 65535 with OverflowException, for
			// example -1 or 70000.
			_value = checked((ushort)val);
			return ToString();
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			return new Hex(_value);
		}

		#endregion

		#region IModBusConvertible Members

		public void FromModBusRegisters(short[] arrayModbus)
		{
			// Reads only the first register and reinterprets its sign bit, so -1 becomes 0xFFFF.
			_value = (ushort)arrayModbus[0];
		}

		#endregion
	}

}
