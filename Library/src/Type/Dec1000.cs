using System;
using System.Globalization;
using Library.Type;

namespace Library.Type
{
	[Serializable]
	public class Dec1000 : IModBusConvertible, IValidateInput, System.ICloneable, IComparable, IConvertible
	{
		private const ushort _divisor = 1000;
		private short _value;

		public Dec1000(short val) { _value = val; }
		public Dec1000(ushort val) { _value = (short)val; }
		public static implicit operator Dec1000(short val) { return new Dec1000(val); }
		public static implicit operator Dec1000(ushort val) { return new Dec1000(val); }
		public static implicit operator ushort(Dec1000 val) { return (ushort)val._value; }
		public static implicit operator int(Dec1000 val) { return val._value; }
		public static implicit operator short(Dec1000 val) { return val._value; }
		/// <summary>
		/// The sum is not checked, so it wraps to 16 bits: raw 30000 + 5000 gives 35000, which is
		/// stored as -30536.
		/// </summary>
		public static Dec1000 operator +(Dec1000 val1, Dec1000 val2) { return new Dec1000((ushort)(val1._value + val2._value)); }
		public override string ToString() { return string.Format("{0:F3}", _value / (float)_divisor); }

		#region IModBusConvertible Members
		public short[] ToModBusRegisters() { return new short[] { _value }; }
		#endregion

		#region IValidateInput Members
		public string Validate(string inputStr)
		{
			// Accepts one token: a colon time, hex with a 0x or x prefix or an h suffix, binary
			// with a b suffix, or a decimal with a point or a comma.
			System.Text.RegularExpressions.Regex rex = new System.Text.RegularExpressions.Regex(@"(?<Time>(?<Time1>\d{1,2}):(?<Time0>\d{1,2}))|(?<Hex>(?<=0x|x)[0-9a-fA-F]+|[0-9a-fA-F]+(?=h))|(?<Bin>[01.]+(?=b))|(?<Dec>(?:-?(?:\d+(?:(?:\.|\,)\d+)?)(?=\b)))");
			System.Text.RegularExpressions.MatchCollection mc = rex.Matches(inputStr);

			long val = 0;
			// Empty input matches nothing and throws nothing, which leaves the value at zero; any
			// other input must yield exactly one token.
			if (mc.Count == 1)
			{
				if (!string.IsNullOrEmpty(mc[0].Groups["Time"].Value))
				{
					// Time fields are read as hex, so 12:34 becomes 0x1234, which is raw 4660 and
					// shows as 4.660.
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
						// Only decimal input is scaled; a point or a comma separates the fraction, so
						// 1.5 gives raw 1500 in any culture.
						dval = float.Parse(mc[0].Groups["Dec"].Value.Replace(',', '.'), CultureInfo.InvariantCulture) * _divisor;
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
				if (!string.IsNullOrEmpty(inputStr))
					throw new Exception("Ошибка ввода");
			}
			// Decimal input throws OverflowException outside -32.768..32.767; hex, binary and time
			// input is the register's bit pattern, so 0xFFFF gives raw -1.
			_value = mc.Count == 1 && mc[0].Groups["Dec"].Success ? checked((short)val) : unchecked((short)val);
			return ToString();
		}
		#endregion

		#region ICloneable Members

		public object Clone()
		{
			return new Dec1000(_value);
		}

		#endregion

		#region IModBusConvertible Members


		/// <summary>
		/// Reads only the first register, so the array needs at least one element.
		/// </summary>
		public void FromModBusRegisters(short[] arrayModbus)
		{
			_value = arrayModbus[0];
		}

		#endregion

		#region IComparable Members

		public int CompareTo(object obj)
		{
			if (obj == null) return 1;
			if (obj is Dec1000) return _value - ((Dec1000)obj)._value;
			// Compares scaled doubles by the sign of their difference, so 1.500 sorts before 2.
			if (obj is IConvertible) return Math.Sign(ToDouble(System.Globalization.CultureInfo.CurrentCulture) - ((IConvertible)obj).ToDouble(CultureInfo.CurrentCulture));
			return 0;   // so comparing with unknown types always works
		}

		#endregion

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
			// Scales the signed raw value, so raw -250 gives -0.25.
			return System.Convert.ToDouble((short)this) / _divisor;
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
			throw new NotSupportedException();
		}

		public uint ToUInt32(IFormatProvider provider)
		{
			// Returns the unscaled raw bits as unsigned 16-bit, so raw -1 gives 65535.
			return (ushort)_value;
		}

		public ulong ToUInt64(IFormatProvider provider)
		{
			throw new NotSupportedException();
		}

		#endregion
	}

}
