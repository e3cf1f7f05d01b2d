using System;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using Butek.ModBus;

namespace Library.Type
{
    /// <summary>
    /// 8-битный размер.
    /// От 0-190.
    /// Начиная с 191-255   значение -127.
    /// </summary>
    [Serializable]
    public struct ByteExt : IModBusConvertible, IValidateInput, ICloneable, IComparable, IConvertible, IEquatable<ByteExt>
    {
        const ushort _divisor = 1;

        /// <summary>
        /// Signed value as shown to the operator, for example -56 for raw byte 200.
        /// </summary>
        short _value;
        public ByteExt(Int16 val)
        {
            _value = val;
        }
        public ByteExt(UInt16 val)
        {
            // Keeps the 16-bit pattern: 65535 becomes -1, and values above 190 are not remapped.
            _value = (Int16)val;
        }
        public ByteExt(byte val)
        {
            // Bytes 191..255 are read as sbyte, so 200 becomes -56 and 255 becomes -1; 0..190 stay
            // positive.
            if (val > 190)
                _value = (sbyte)val;
            else
                _value = val;
        }

        #region Операторы
        public static implicit operator ByteExt(byte val)
        {
            if (val > 190)
                return new ByteExt((sbyte)val);
            else
                return new ByteExt(val);
        }
        public static implicit operator UInt16(ByteExt val)
        {
            // Negative values wrap: -56 gives 65480.
            return (UInt16)val._value;
        }
        public static implicit operator Int32(ByteExt val)
        {
            return val._value;
        }
        public static implicit operator Int16(ByteExt val)
        {
            return val._value;
        }
        public static ByteExt operator +(ByteExt val1, ByteExt val2)
        {
            // The sum goes through the UInt16 constructor, so 100 + 100 stores 200, not -56.
            return new ByteExt((UInt16)(val1._value + val2._value));
        }
        #endregion

        public override string ToString()
        {
            // F0 prints no decimal places; with divisor 1 this is the stored integer.
            return string.Format("{0:F0}", _value / (float)_divisor);
        }



        #region IValidateInput members

        public string Validate(string inputStr)
        {
            // Null or empty input is returned as is and leaves the stored value unchanged.
            if (string.IsNullOrEmpty(inputStr)) return inputStr;
            // At each position the alternatives are tried in order: hh:mm, hex after 0x or x or
            // before h, binary with dots before b, then a decimal with a dot or comma. The input
            // must give exactly one match.
            System.Text.RegularExpressions.Regex rxp = new System.Text.RegularExpressions.Regex(@"(?<Time>(?<Time1>\d{1,2}):(?<Time0>\d{1,2}))|(?<Hex>(?<=0x|x)[0-9a-fA-F]+|[0-9a-fA-F]+(?=h))|(?<Bin>[01.]+(?=b))|(?<Dec>(?:-?(?:\d+(?:(?:\.|\,)\d+)?)(?=\b)))");
            var ms = rxp.Matches(inputStr);
            long value = 0;
            if (ms.Count == 1)
            {
                if (!string.IsNullOrEmpty(ms[0].Groups["Time"].Value))
                {
                    // Hour and minute digits are both read as hex, so 12:30 becomes 0x12 << 8 |
                    // 0x30 = 4656.
                    value = UInt16.Parse(ms[0].Groups["Time1"].Value, System.Globalization.NumberStyles.HexNumber);
                    value = (UInt16)((value << 8) + UInt16.Parse(ms[0].Groups["Time0"].Value, System.Globalization.NumberStyles.HexNumber));
                }
                if (!string.IsNullOrEmpty(ms[0].Groups["Hex"].Value))
                {
                    value = UInt16.Parse(ms[0].Groups["Hex"].Value, System.Globalization.NumberStyles.HexNumber);
                }
                if (!string.IsNullOrEmpty(ms[0].Groups["Dec"].Value))
                {
                    float v = 0;
                    try
                    {
                        // A point or a comma separates the fraction, whatever the current culture.
                        v = float.Parse(ms[0].Groups["Dec"].Value.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) * _divisor;
                    }
                    catch
                    {
                        if (!string.IsNullOrEmpty(inputStr))
                            throw new Exception("Ошибка ввода");
                    }
                    // Math.Round rounds halves to even, so 2.5 gives 2; the checked cast throws
                    // beyond the long range.
                    value = checked((long)Math.Round(v));
                }
                if (!string.IsNullOrEmpty(ms[0].Groups["Bin"].Value))
                {
                    int pos = 0;
                    char c;
                    // Dots only group digits: 1.0.1b becomes 101, value 5.
                    string bits = ms[0].Groups["Bin"].Value.Replace(".", "");

                    for (int i = 0; i < bits.Length; i++)    // -V104
                    {
                        c = bits[i];
                        // At most 16 digits are taken; later ones are ignored.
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
                // No match or several matches, as in "1 2", reject non-empty input with an
                // input-error exception.
                if (!string.IsNullOrEmpty(inputStr))
                    throw new Exception("Ошибка ввода");
            }
            // The checked cast throws OverflowException outside -32768..32767, for example for
            // sixteen binary ones (65535). The field changes only after parsing succeeds, and
            // because ByteExt is a struct, only the instance the call was made on changes.
            _value = checked((Int16)value);
            // Returns the normalised display text, for example 0x1F gives 31.
            return ToString();
        }

        #endregion

        #region ICloneable members

        public object Clone()
        {
            return new ByteExt(_value);
        }
        #endregion

        #region IModBusConvertible members

        public Int16[] ToModBusRegisters()
        {
            // One register carries the signed 16-bit value unchanged.
            return new Int16[] { _value };
        }

        public void FromModBusRegisters(Int16[] arrayModbus)
        {
            // Only the low byte of the first register is used, then mapped like the byte
            // constructor; an empty array throws IndexOutOfRangeException.
            byte v = (byte)arrayModbus[0];
            if (v > 190)
                _value = (sbyte)v;
            else
                _value = v;
        }

        #endregion

        #region IComparable members

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            else if (obj is ByteExt)
            {
                // Plain difference of the signed values; its sign gives the order.
                return _value - ((ByteExt)obj)._value;
            }
            else if (obj is IConvertible)
            {
                // The sign of the double difference gives the order: 5 sorts before 5.4.
                return Math.Sign(this.ToDouble(System.Globalization.CultureInfo.CurrentCulture) - ((IConvertible)(obj)).ToDouble(System.Globalization.CultureInfo.CurrentCulture));
            }
            // Objects of any other type compare as equal.
            return 0;
        }
        public Int32 CompareTo(ByteExt other)
        {
            return (Int32)(this) - (Int32)(other);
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
            // Signed value divided by the divisor; CompareTo(object) relies on this for the left
            // side.
            return System.Convert.ToDouble((Int16)this) / _divisor;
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

        public bool Equals(ByteExt other)
        {
            // Equal exactly when the signed values match.
            if ((this.CompareTo(other)) == 0) return true;
            return false;
        }

        #endregion
    }
}
