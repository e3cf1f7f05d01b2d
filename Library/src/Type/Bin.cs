/*
 * Holds an unsigned 16-bit value shown in base 2 with a trailing b, so 5 shows as 101b. Operator
 * input takes the same forms as Hex: binary with b, hex with 0x or h, decimal, or hh:mm.
 */
using System;

namespace Library.Type
{
	[Serializable]
	public struct Bin : IComparable, IModBusConvertible, IValidateInput, ICloneable
	{
		private ushort _value;

		public Bin(ushort val) { _value = val; }
		public static implicit operator Bin(ushort val) { return new Bin(val); }
		public static implicit operator ushort(Bin val) { return val._value; }
		public override string ToString() { return System.Convert.ToString(_value, 2) + "b"; }
		public int CompareTo(object obj)
		{
			if (obj == null) return 1;
			if (obj is Bin) return _value - ((Bin)obj)._value;
			return 0;
		}

		#region IModBusConvertible Members

		public short[] ToModBusRegisters()
		{
			return new short[] { (short)_value };
		}

		public void FromModBusRegisters(short[] arrayModbus)
		{
			_value = (ushort)arrayModbus[0];
		}

		#endregion

		#region IValidateInput Members

		public string Validate(string inputStr)
		{
			// Hex parses the same forms and throws the same errors; the value changes only when
			// it succeeds.
			Hex hex = new Hex(0);
			hex.Validate(inputStr);
			_value = hex;
			return ToString();
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			return new Bin(_value);
		}

		#endregion
	}
}
