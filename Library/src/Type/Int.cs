using System;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using Butek.ModBus;

namespace Library.Type
{
    /// <summary>
    /// 32-битный знаковый размер.
    /// </summary>
    [Serializable]
    public class Int : IModBusConvertible,  IValidateInput, ICloneable, IComparable, IConvertible, IEquatable<Int>
    {
        const ushort _divisor = 1;

        int _value;
        public Int(int val)
        {
            _value = val;
        }
        public Int(ushort val)
        {
            // Widened to int, so 40000 stays 40000; the implicit UInt16 conversion also comes
            // here.
            _value = val;
        }

        #region Операторы
        public static implicit operator Int(Int16 val)
        {
            // Widened to int, so -5 stays -5.
            return new Int(val);
        }
        public static implicit operator Int(UInt16 val)
        {
            return new Int(val);
        }
        public static implicit operator Int(int val)
        {
            return new Int(val);
        }
        public static implicit operator UInt16(Int val)
        {
            // Keeps the low 16 bits: 70000 gives 4464.
            return (UInt16)val._value;
        }
        public static implicit operator Int32(Int val)
        {
            return val._value;
        }
        public static Int operator +(Int val1, Int val2)
        {
            // The sum of the 32-bit values: 30000 + 30000 gives 60000.
            return new Int(val1._value + val2._value);
        }

        public static bool operator ==(Int val1, Int val2)
        {
            // Compares stored values; null equals only null.
            if ((object)val1 == null || (object)val2 == null) return (object)val1 == (object)val2;
            return val1._value == val2._value;
        }
        public static bool operator !=(Int val1, Int val2)
        {
            return !(val1 == val2);
        }
        #endregion

        public override string ToString()
        {
            // F0 prints the integer without decimals.
            return string.Format("{0:F0}", _value / (double)_divisor);
        }



        #region IValidateInput members

        public string Validate(string inputStr)
        {
            // Uses the same alternatives as ByteExt.Validate, and exactly one match is required.
            // There is no empty-input guard: null makes Matches throw ArgumentNullException, while
            // an empty string gives no match, skips the error and sets the value to 0.
            System.Text.RegularExpressions.Regex rxp = new System.Text.RegularExpressions.Regex(@"(?<Time>(?<Time1>\d{1,2}):(?<Time0>\d{1,2}))|(?<Hex>(?<=0x|x)[0-9a-fA-F]+|[0-9a-fA-F]+(?=h))|(?<Bin>[01.]+(?=b))|(?<Dec>(?:-?(?:\d+(?:(?:\.|\,)\d+)?)(?=\b)))");
            var ms = rxp.Matches(inputStr);
            long value = 0;
            if (ms.Count == 1)
            {
                if (!string.IsNullOrEmpty(ms[0].Groups["Time"].Value))
                {
                    // Hours and minutes are read as hex: 08:15 gives 0x08 << 8 | 0x15 = 2069.
                    value = UInt16.Parse(ms[0].Groups["Time1"].Value, System.Globalization.NumberStyles.HexNumber);
                    value = (UInt16)((value << 8) + UInt16.Parse(ms[0].Groups["Time0"].Value, System.Globalization.NumberStyles.HexNumber));
                }
                if (!string.IsNullOrEmpty(ms[0].Groups["Hex"].Value))
                {
                    // Hex is parsed as Int32, so FFFFFFFF gives -1 and more than eight digits
                    // throw OverflowException.
                    value = Int32.Parse(ms[0].Groups["Hex"].Value, System.Globalization.NumberStyles.HexNumber);
                }
                if (!string.IsNullOrEmpty(ms[0].Groups["Dec"].Value))
                {
                    double v = 0;
                    try
                    {
                        // A point or a comma separates the fraction, whatever the current culture.
                        v = double.Parse(ms[0].Groups["Dec"].Value.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) * _divisor;
                    }
                    catch
                    {
                        if (!string.IsNullOrEmpty(inputStr))
                            throw new Exception("Ошибка ввода");
                    }
                    // Rounded to the nearest integer, halves to even.
                    value = checked((long)Math.Round(v));
                }
                if (!string.IsNullOrEmpty(ms[0].Groups["Bin"].Value))
                {
                    int pos = 0;
                    char c;
                    string bits = ms[0].Groups["Bin"].Value.Replace(".", "");

                    for (int i = 0; i < bits.Length; i++)    // -V104
                    {
                        c = bits[i];
                        // Binary input is capped at 16 digits, so it yields at most 65535.
                        if (pos > 15)
                            break;
                        value <<= 1;
                        if (c == '1')
                            value |= 1;
                        pos++;
                    }
                }
            }
            else
            {
                // No match or several matches on non-empty text raise an input-error exception and
                // keep the old value.
                if (!string.IsNullOrEmpty(inputStr))
                    throw new Exception("Ошибка ввода");
            }
            // Checked, so results outside the int range throw OverflowException instead of
            // wrapping.
            _value = checked((int)value);
            return ToString();
        }

        #endregion

        #region ICloneable members

        public object Clone()
        {
            return new Int(_value);
        }
        #endregion

        #region IModBusConvertible members

        public Int16[] ToModBusRegisters()
        {
            // Low word first: 70000 (0x00011170) gives registers 4464 and 1.
            return new Int16[] { (Int16)(_value), (Int16)(_value >> 16) };
        }

        public void FromModBusRegisters(Int16[] arrayModbus)
        {
            try
            {
                // The low word is zero-extended through UInt16 before the OR, so a negative low
                // register cannot fill the high bits: registers -1 and 0 give 65535.
                _value = (UInt16)(arrayModbus[0]) | (arrayModbus[1] << 16);
            }
            catch (IndexOutOfRangeException)
            {
                // Fewer than two registers are reported as a size mismatch; extra registers are
                // ignored.
                throw new Exception("Бинарный размер типа не сопоставим с размером данных ModBus");
            }
        }

        #endregion

        #region IComparable members

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            else if (obj is Int)
            {
                // Compares the 32-bit values without overflow.
                return _value.CompareTo(((Int)obj)._value);
            }
            else if (obj is IConvertible)
            {
                return Math.Sign(this.ToDouble(System.Globalization.CultureInfo.CurrentCulture) - ((IConvertible)(obj)).ToDouble(System.Globalization.CultureInfo.CurrentCulture));
            }
            // Any other object compares as equal.
            return 0;
        }
        public Int32 CompareTo(Int other)
        {
            return ((Int32)(this)).CompareTo((Int32)(other));
        }

        #endregion

        #region IConvertible members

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
            // The whole 32-bit value counts: -1 gives -1 and 70000 gives 70000.
            return System.Convert.ToDouble(_value) / _divisor;
        }

        public Int16 ToInt16(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        public Int32 ToInt32(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        public Int64 ToInt64(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        public UInt16 ToUInt16(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        public UInt32 ToUInt32(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        public UInt64 ToUInt64(IFormatProvider provider)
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


        #endregion

        #region IEquatable members

        public bool Equals(Int other)
        {
            // Delegates to ==, so a null argument gives false.
            return (this == other);
        }
        public override bool Equals(object other)
        {
            // Null and non-Int objects give false without an exception.
            if (!(other is Int)) return false;
            return (this == (Int)other);
        }

        #endregion
    }
}
