/*
 * Holds text capped at a fixed character count and moves it through Modbus registers, two bytes
 * per register. Operator input may be quoted or bare, and ToString always adds quotes.
 */
using System;
using System.Text.RegularExpressions;
using Library.Type;

namespace Library.Type
{
	[Serializable]
	public class String : ICloneable, IModBusConvertible, IValidateInput
	{
		#region fields

		private string _value;
		private int _length;

		#endregion

		#region property
		public int Length { get { return _length; } }
		#endregion

		#region ctor
		public String(string val, int length) 
		{ 
			_length = length;
			// Text longer than the limit is cut to its first length characters; shorter text is
			// kept as it is.
			if (length < val.Length)
				_value = val.Substring(0, length);
			else
				_value = val; 
		}

		#endregion

		#region operator
		public static explicit operator String(string val) { return new String(val, val.Length); }
		#endregion

		#region override

		#endregion

		#region ICloneable
		public object Clone()
		{
			return new String(_value, _length);
		}
		#endregion

		#region IValidateInput
		public string Validate(string inputStr)
		{
            if (inputStr == null) throw new System.Exception("Ошибка ввода");

			// Text inside surrounding quotes is taken without them; otherwise the whole line is
			// taken. Empty or multi-line input gives no single match and throws.
			Regex rex = new Regex("(?(^\"(.)+\"$)(\"(?<Text>.+)\")|(?<Text>.+))");
			System.Text.RegularExpressions.MatchCollection mc = rex.Matches(inputStr);

			string text;
			if (mc.Count == 1)
			{
				text = mc[0].Groups["Text"].Value;
			}
			else
			{
					throw new System.Exception("Ошибка ввода");
			}

			// Too long text is refused and the old value kept.
			if (text.Length > _length)
				throw new System.Exception(string.Format("Количество символов должно быть равно: {0}", _length));
			_value = text;
			return ToString();
		}
		#endregion

		#region IModBusConvertible Members

		public short[] ToModBusRegisters()
		{
			byte[] array8 = System.Text.Encoding.GetEncoding(1251).GetBytes(_value);
			// Allocates one register per two characters plus one, so "AB" gives { 0x4241, 0 }: the
			// first character sits in the low byte and a zero register follows.
			short[] reg = new short[_value.Length / 2 + 1];
			for (int i = 0; i < _value.Length; i += 2)
			{
				if (i >= _value.Length) break;
				reg[i / 2] = array8[i];
				if (i + 1 >= _value.Length) break;
				reg[i / 2] += (short)(array8[i + 1] << 8);
			}

			return reg;
		}

		public void FromModBusRegisters(short[] arrayModbus)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			System.Text.Encoding enc = System.Text.Encoding.GetEncoding(1251);
			string str = enc.GetString(Library.Convert.ArrayInt16ToArrayByte(arrayModbus, 0, 0));
			foreach (char c in str)
			{
				// Stops at the first character whose low eight bits are zero, such as the zero
				// padding.
				if ((c & 0xFF) == 0) break;
				sb.Append(c);
			}

			_value = sb.ToString();
		}

		#endregion

		#region object
		public override string ToString()
		{
			return "\"" + _value + "\"";
		}

		public override bool Equals(object obj)
		{
			if (obj is String)
				return this._value == ((String)obj)._value;
			return false;
		}
		#endregion
	}
}
