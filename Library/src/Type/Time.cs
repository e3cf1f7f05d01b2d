/*
 * Holds a clock value packed into one 16-bit register, with hours in the high byte and minutes in
 * the low byte. Each is written as two hex digits, so 0x1230 shows as 12:30. Validate parses
 * operator text into that packed form, and the register methods pass it unchanged.
 */
using System;
using System.Globalization;

namespace Library.Type
{
	[Serializable]
	public class Time : IModBusConvertible, IValidateInput, ICloneable, IEquatable<Time>, IComparable
	{
		private ushort _value;

		public Time(ushort val) { _value = val; }

		public override string ToString()
		{
			// X2 pads single digits, so 0x0905 shows as 09:05.
			return string.Format("{0:X2}:{1:X2}", _value >> 8, _value & 0xFF);
		}

		public static implicit operator Time(ushort val) { return new Time(val); }
		public static implicit operator ushort(Time val) { return val._value; }

		#region ICloneable Members

		public object Clone()
		{
			return new Time(_value);
		}

		#endregion

		#region IComparable Members

		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				return 1;
			}

            if (obj is Time)
			{
				// Packed values compare as numbers, so hours dominate: 0x1230 sorts after 0x1159.
				return _value - ((Time)obj)._value;
			}

            if (obj is IConvertible)
            {
                // Other numbers are compared with the packed value, not with minutes since
                // midnight.
                return Math.Sign(_value - ((IConvertible)obj).ToDouble(CultureInfo.CurrentCulture));
            }

			return 0;   // so comparing with unknown types always works
		}
		#endregion

		#region IEquatable Members

		public bool Equals(Time other)
		{
			return (object)other != null && _value == other._value;
		}

		#endregion

		#region IModBusConvertible Members

		public short[] ToModBusRegisters()
		{
			return new short[] { (short)_value };
		}

		public void FromModBusRegisters(short[] arrayModbus)
		{
			// Uses only the first register and reinterprets it as unsigned.
			_value = (ushort)arrayModbus[0];
		}

		#endregion

		#region IValidateInput Members

		public string Validate(string inputStr)
		{
            System.Text.RegularExpressions.Regex rex = new System.Text.RegularExpressions.Regex(@"(?<Time>(?<Time1>\d{1,2}):(?<Time0>\d{1,2}))|(?<Hex>(?<=0x|x)[0-9a-fA-F]+|[0-9a-fA-F]+(?=h))|(?<Bin>[01.]+(?=b))|(?<Dec>(?:-?(?:\d+(?:(?:\.|\,)\d+)?)(?=\b)))");
			System.Text.RegularExpressions.MatchCollection mc = rex.Matches(inputStr);

			long val = 0;
			if (mc.Count == 1)
			{
				if (!string.IsNullOrEmpty(mc[0].Groups["Time"].Value))
				{
					// Each field's decimal digits are read as hex, which matches the display:
					// 12:30 becomes 0x1230 and prints back as 12:30.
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
						// A plain number is the packed value itself: 4656 is 0x1230, which shows
						// as 12:30.
						dval = float.Parse(mc[0].Groups["Dec"].Value.Replace(',', '.'), CultureInfo.InvariantCulture);
					}
					catch
					{
                        if (!string.IsNullOrEmpty(inputStr))
                        {
                            throw new Exception("Ошибка ввода");
                        }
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
						// Binary input fills at most 16 bits, high bits first.
						if (bitCount > 15) break;
						val <<= 1; //Multiply by 2
                        if (c == '1')
                        {
                            val += 1;
                        }
                        bitCount++;
					}
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(inputStr))
				{
					throw new Exception("Ошибка ввода");
				}
			}
			// Negative or over-65535 input throws OverflowException; empty input leaves zero,
			// which shows as 00:00.
			_value = checked((ushort)val);
			return ToString();
		}

		#endregion
	}
}
