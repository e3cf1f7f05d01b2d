using System;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Library.Type
{
    /// <summary>
    /// Структура для описания типа данных
    /// </summary>
    [Serializable]
    public class Dec1 : IModBusConvertible, IValidateInput, ICloneable, IComparable, IConvertible
    {
        private const ushort _divisor = 1;
        /// <summary>
        /// Raw register value; the implicit conversions, + and the ModBus register methods use it
        /// unscaled.
        /// </summary>
        private short _value;

        public Dec1(short val)
        {
            this._value = val;
        }
        /// <summary>
        /// Reinterprets the bit pattern as signed: 65535 becomes -1.
        /// </summary>
        public Dec1(ushort val)
        {
            this._value = (short)val;
        }

        public static implicit operator Dec1(short val)
        {
            return new Dec1(val);
        }
        public static implicit operator Dec1(ushort val)
        {
            return new Dec1(val);
        }
        /// <summary>
        /// Gives the bit pattern back as unsigned, so a raw -1 comes out as 65535.
        /// </summary>
        public static implicit operator ushort(Dec1 val)
        {
            return (ushort)val._value;
        }
        public static implicit operator int(Dec1 val)
        {
            return val._value;
        }
        public static implicit operator short(Dec1 val)
        {
            return val._value;
        }
        /// <summary>
        /// The int sum is cast through ushort and back to short, so in the default unchecked
        /// context it wraps: 32767 + 1 gives -32768.
        /// </summary>
        public static Dec1 operator +(Dec1 val1, Dec1 val2)
        {
            return new Dec1((ushort)(val1._value + val2._value));
        }

        /// <summary>
        /// F0 shows the raw value with no decimals, formatted in the current culture.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0:F0}", _value / (float)_divisor);
        }

        /// <summary>
        /// Parses one number from inputStr, replaces the raw value with it and returns the new
        /// display text. When it throws, the value is left unchanged, because the assignment comes
        /// after all the parsing.
        /// </summary>
        public string Validate(string inputStr)
        {
            // At each position the alternatives are tried in order: hh:mm time, hex after 0x or x
            // or before h, binary digits and dots before b, then a signed decimal with a dot or
            // comma. Hex comes before decimal, so 12h reads as 18, not 12.
            Regex regex = new Regex(@"(?<Time>(?<Time1>\d{1,2}):(?<Time0>\d{1,2}))|(?<Hex>(?<=0x|x)[0-9a-fA-F]+|[0-9a-fA-F]+(?=h))|(?<Bin>[01.]+(?=b))|(?<Dec>(?:-?(?:\d+(?:(?:\.|\,)\d+)?)(?=\b)))");
            MatchCollection matches = regex.Matches(inputStr);
            long value = 0;
            // Exactly one match is required; 1 2 gives two matches and goes to the error branch.
            if (matches.Count == 1)
            {
                if (!string.IsNullOrEmpty(matches[0].Groups["Time"].Value))
                {
                    // Both halves are parsed as hex, so the digits land as nibbles: 12:30 gives
                    // 0x12 shifted left by 8 plus 0x30, which is 0x1230 or 4656. At most two
                    // digits on each side keep the result within 16 bits.
                    value = UInt16.Parse(matches[0].Groups["Time1"].Value, NumberStyles.HexNumber);
                    value = (UInt16)((value << 8) + UInt16.Parse(matches[0].Groups["Time0"].Value, NumberStyles.HexNumber));
                }
                if (!string.IsNullOrEmpty(matches[0].Groups["Hex"].Value))
                {
                    // Parsed as unsigned 16-bit: 0x1F gives 31, FFFFh gives 65535 and is stored as
                    // -1, and more than four significant hex digits, as in 0x12345, throw
                    // OverflowException.
                    value = UInt16.Parse(matches[0].Groups["Hex"].Value, NumberStyles.HexNumber);
                }
                if (!string.IsNullOrEmpty(matches[0].Groups["Dec"].Value))
                {
                    float val = 0;
                    try
                    {
                        // The comma becomes a dot and the text is parsed with the invariant
                        // culture, so 12,5 and 12.5 read the same whatever the current culture;
                        // the number is then scaled by the divisor.
                        val = float.Parse(matches[0].Groups["Dec"].Value.Replace(',', '.'), CultureInfo.InvariantCulture) * _divisor;
                    }
                    catch
                    {
                        if (!string.IsNullOrEmpty(inputStr)) throw new Exception("Ошибка ввода");
                    }
                    // Math.Round rounds halves to even here, so 12.5 gives 12 and 13.5 gives 14;
                    // the narrowing to short below is checked, so a result outside -32768 to 32767
                    // throws OverflowException.
                    value = checked((long)Math.Round(val));
                }
                if (!string.IsNullOrEmpty(matches[0].Groups["Bin"].Value))
                {
                    int i = 0;
                    // Dots only group the digits and are dropped: 1010.0101b becomes 10100101,
                    // which is 165.
                    string str = matches[0].Groups["Bin"].Value.Replace(".", "");
                    foreach (var item in str)
                    {
                        // Only the first 16 digits are shifted in and the rest are ignored, so 17
                        // ones give 0xFFFF, stored as -1.
                        if (i > 15)
                        {
                            break;
                        }
                        value <<= 1;
                        if (item == '1') value |= 1;
                        i++;
                    }
                }
            }
            else
            {
                // Any count but one throws for non-empty text, such as ab; empty text gives no
                // match and leaves value at 0, so the stored value becomes 0.
                if (!string.IsNullOrEmpty(inputStr)) throw new Exception("Ошибка ввода");
            }
            // Decimal input must fit the signed range; hex, binary and time input is the register's
            // bit pattern.
            _value = matches.Count == 1 && matches[0].Groups["Dec"].Success ? checked((short)value) : unchecked((short)value);
            // Returns the formatted new value, so 12.5 entered into a Dec1 comes back as 12.
            return ToString();
        }

        #region ICloneable Members

        /// <summary>
        /// Метод создание копии объекта
        /// </summary>
        public object Clone()
        {
            // Dec1 is a class, so a separate copy needs a new instance holding the same raw value.
            return new Dec1(this._value);
        }

        #endregion

        #region IModBusConvertible Members
        /// <summary>
        /// Метод конвертирования объекта в массив ModBus-регистров
        /// </summary>
        public short[] ToModBusRegisters()
        {
            return new short[] { _value };
        }

        /// <summary>
        /// Метод конвертирования ModBus-регистров в объект
        /// </summary>
        public void FromModBusRegisters(short[] arrayModbus)
        {
            // Takes the first register only; an empty array throws IndexOutOfRangeException.
            _value = arrayModbus[0];
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Within Dec1 the raw difference is returned, which cannot overflow int since both values
        /// are 16-bit. Null sorts before this value, and an object that is not IConvertible
        /// compares as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;
            if (obj is Dec1)
                return _value - ((Dec1)obj)._value;
            // Other IConvertible values are compared as scaled doubles and reduced to -1, 0 or 1:
            // a Dec1 holding 12 against the int 13 gives -1. A string is IConvertible too, and is
            // parsed as a number with the current culture.
            if (obj is IConvertible)
                return Math.Sign(this.ToDouble(CultureInfo.CurrentCulture) - ((IConvertible)obj).ToDouble(CultureInfo.CurrentCulture));  
            else return 0;
        }

        /// <summary>
        /// Goes through the implicit int conversion, which dereferences other, so other must not be
        /// null.
        /// </summary>
        public int CompareTo(Dec1 other)
        {
            return (int)this - (int)other;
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
            // Divides the raw value by the divisor; for Dec1 this is the raw value as a double.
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
            // Returns the raw bit pattern, not a scaled value, so -1 gives 65535.
            return (ushort)_value;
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
    }

    /// <summary>
    /// Структура для описания типа данных
    /// </summary>
    [Serializable]
    public class Dec10 : IModBusConvertible, IValidateInput, ICloneable, IComparable, IConvertible
    {
        private const ushort _divisor = 10;
        private short _value;

        public Dec10(short val)
        {
            this._value = val;
        }
        public Dec10(ushort val)
        {
            this._value = (short)val;
        }

        public static implicit operator Dec10(short val)
        {
            return new Dec10(val);
        }
        public static implicit operator Dec10(ushort val)
        {
            return new Dec10(val);
        }
        public static implicit operator ushort(Dec10 val)
        {
            return (ushort)val._value;
        }
        public static implicit operator int(Dec10 val)
        {
            return val._value;
        }
        public static implicit operator short(Dec10 val)
        {
            return val._value;
        }
        /// <summary>
        /// Adds raw values: 12.5 plus 0.3 is 125 + 3 = 128, shown as 12.8; the sum wraps past 32767
        /// as in Dec1.
        /// </summary>
        public static Dec10 operator +(Dec10 val1, Dec10 val2)
        {
            return new Dec10((ushort)(val1._value + val2._value));
        }

        public override string ToString()
        {
            // F1 uses the current culture's decimal separator, so 12.5 may show with a comma even
            // though Validate reads either.
            return string.Format("{0:F1}", _value / (float)_divisor);
        }

        #region IModBusConvertible Members
        /// <summary>
        /// Метод конвертирования объекта в массив ModBus-регистров
        /// </summary>
        public short[] ToModBusRegisters()
        {
            return new short[] { _value };
        }

        /// <summary>
        /// Same parsing as Dec1.Validate; only the decimal branch scales, by 10 here.
        /// </summary>
        public string Validate(string inputStr)
        {
            Regex regex = new Regex(@"(?<Time>(?<Time1>\d{1,2}):(?<Time0>\d{1,2}))|(?<Hex>(?<=0x|x)[0-9a-fA-F]+|[0-9a-fA-F]+(?=h))|(?<Bin>[01.]+(?=b))|(?<Dec>(?:-?(?:\d+(?:(?:\.|\,)\d+)?)(?=\b)))");
            MatchCollection matches = regex.Matches(inputStr);
            long value = 0;
            if (matches.Count == 1)
            {
                if (!string.IsNullOrEmpty(matches[0].Groups["Time"].Value))
                {
                    value = UInt16.Parse(matches[0].Groups["Time1"].Value, NumberStyles.HexNumber);
                    // Time input is not scaled: 12:30 stores 4656, shown as 465.6.
                    value = (UInt16)((value << 8) + UInt16.Parse(matches[0].Groups["Time0"].Value, NumberStyles.HexNumber));
                }
                if (!string.IsNullOrEmpty(matches[0].Groups["Hex"].Value))
                {
                    // Hex sets the raw value directly: 0x64 stores 100, shown as 10.0.
                    value = UInt16.Parse(matches[0].Groups["Hex"].Value, NumberStyles.HexNumber);
                }
                if (!string.IsNullOrEmpty(matches[0].Groups["Dec"].Value))
                {
                    float val = 0;
                    try
                    {
                        // Decimal input is multiplied by 10: 12.5 or 12,5 stores 125, and -0.1
                        // stores -1.
                        val = float.Parse(matches[0].Groups["Dec"].Value.Replace(',', '.'), CultureInfo.InvariantCulture) * _divisor;
                    }
                    catch
                    {
                        if (!string.IsNullOrEmpty(inputStr)) throw new Exception("Ошибка ввода");
                    }
                    // Halves round to even: 1.25 scales to 12.5 and stores 12. 3276.7 is the
                    // largest that fits; 3276.8 gives 32768 and the checked short conversion below
                    // throws OverflowException.
                    value = checked((long)Math.Round(val));
                }
                if (!string.IsNullOrEmpty(matches[0].Groups["Bin"].Value))
                {
                    int i = 0;
                    string str = matches[0].Groups["Bin"].Value.Replace(".", "");
                    foreach (var item in str)
                    {
                        if (i > 15)
                        {
                            break;
                        }
                        value <<= 1;
                        if (item == '1') value |= 1;
                        i++;
                    }
                }
            }
            else
            {
                // Empty input stores 0 and returns 0.0 in the current culture's format.
                if (!string.IsNullOrEmpty(inputStr)) throw new Exception("Ошибка ввода");
            }
            // Decimal input must fit the signed range; hex, binary and time input is the register's
            // bit pattern.
            _value = matches.Count == 1 && matches[0].Groups["Dec"].Success ? checked((short)value) : unchecked((short)value);
            return ToString();
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Метод создание копии объекта
        /// </summary>
        public object Clone()
        {
            // The raw value goes into a new instance, so changing the copy leaves this one as it
            // was.
            return new Dec10(this._value);
        }
        #endregion

        #region IModBusConvertible Members
        /// <summary>
        /// Метод конвертирования ModBus-регистров в объект
        /// </summary>
        public void FromModBusRegisters(short[] arrayModbus)
        {
            // The register becomes the raw value, so 125 from the device shows as 12.5.
            _value = arrayModbus[0];
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Compares raw values, which order the same as the shown values since the divisor is
        /// shared; other must not be null.
        /// </summary>
        public int CompareTo(Dec10 other)
        {
            return (int)this - (int)other;
        }

        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;
            if (obj is Dec10)
                return _value - ((Dec10)obj)._value;
            // Against other classes the scaled values count: a Dec10 holding 125 and a Dec100
            // holding 1250 both give 12.5 and compare as 0.
            if (obj is IConvertible)
                return Math.Sign(this.ToDouble(CultureInfo.CurrentCulture) - ((IConvertible)obj).ToDouble(CultureInfo.CurrentCulture));
            else return 0;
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
            // Raw 125 gives 12.5.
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
            // Raw and unscaled: a Dec10 showing 12.5 gives 125.
            return (ushort)_value;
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
    }

    /// <summary>
    /// Структура для описания типа данных
    /// </summary>
    [Serializable]
    public class Dec100 : IModBusConvertible, IValidateInput, ICloneable, IComparable, IConvertible
    {
        /// <summary>
        /// Divisor 100: a raw -250 shows as -2.50.
        /// </summary>
        private const ushort _divisor = 100;
        private short _value;

        public Dec100(short val)
        {
            this._value = val;
        }
        public Dec100(ushort val)
        {
            this._value = (short)val;
        }

        public static implicit operator Dec100(short val)
        {
            return new Dec100(val);
        }
        public static implicit operator Dec100(ushort val)
        {
            return new Dec100(val);
        }
        public static implicit operator ushort(Dec100 val)
        {
            return (ushort)val._value;
        }
        public static implicit operator int(Dec100 val)
        {
            return val._value;
        }
        public static implicit operator short(Dec100 val)
        {
            return val._value;
        }
        /// <summary>
        /// Adds raw values, so 1.50 plus 0.25 is 150 + 25 = 175, shown as 1.75.
        /// </summary>
        public static Dec100 operator +(Dec100 val1, Dec100 val2)
        {
            return new Dec100((ushort)(val1._value + val2._value));
        }

        public override string ToString()
        {
            // F2 keeps two decimals, so raw 5 shows as 0.05.
            return string.Format("{0:F2}", _value / (float)_divisor);
        }

        #region IModBusConvertible Members
        /// <summary>
        /// Метод конвертирования объекта в массив ModBus-регистров
        /// </summary>
        public short[] ToModBusRegisters()
        {
            return new short[] { _value };
        }

        /// <summary>
        /// Same parsing as Dec1.Validate, with decimal input scaled by 100.
        /// </summary>
        public string Validate(string inputStr)
        {
            Regex regex = new Regex(@"(?<Time>(?<Time1>\d{1,2}):(?<Time0>\d{1,2}))|(?<Hex>(?<=0x|x)[0-9a-fA-F]+|[0-9a-fA-F]+(?=h))|(?<Bin>[01.]+(?=b))|(?<Dec>(?:-?(?:\d+(?:(?:\.|\,)\d+)?)(?=\b)))");
            MatchCollection matches = regex.Matches(inputStr);
            long value = 0;
            if (matches.Count == 1)
            {
                if (!string.IsNullOrEmpty(matches[0].Groups["Time"].Value))
                {
                    value = UInt16.Parse(matches[0].Groups["Time1"].Value, NumberStyles.HexNumber);
                    // 12:30 stores 4656 and shows 46.56.
                    value = (UInt16)((value << 8) + UInt16.Parse(matches[0].Groups["Time0"].Value, NumberStyles.HexNumber));
                }
                if (!string.IsNullOrEmpty(matches[0].Groups["Hex"].Value))
                {
                    value = UInt16.Parse(matches[0].Groups["Hex"].Value, NumberStyles.HexNumber);
                }
                if (!string.IsNullOrEmpty(matches[0].Groups["Dec"].Value))
                {
                    float val = 0;
                    try
                    {
                        // 1.5 stores 150 and 327.67 stores 32767; 327.68 reaches 32768 and throws
                        // OverflowException at the checked short conversion.
                        val = float.Parse(matches[0].Groups["Dec"].Value.Replace(',', '.'), CultureInfo.InvariantCulture) * _divisor;
                    }
                    catch
                    {
                        if (!string.IsNullOrEmpty(inputStr)) throw new Exception("Ошибка ввода");
                    }
                    // 0.125 scales to exactly 12.5, which rounds to even, stores 12 and shows
                    // 0.12.
                    value = checked((long)Math.Round(val));
                }
                if (!string.IsNullOrEmpty(matches[0].Groups["Bin"].Value))
                {
                    int i = 0;
                    // Binary input is raw: 1010.0101b stores 165 and shows 1.65.
                    string str = matches[0].Groups["Bin"].Value.Replace(".", "");
                    foreach (var item in str)
                    {
                        if (i > 15)
                        {
                            break;
                        }
                        value <<= 1;
                        if (item == '1') value |= 1;
                        i++;
                    }
                }
            }
            else
            {
                // Text with no match or with two numbers throws; empty text stores 0, shown as
                // 0.00.
                if (!string.IsNullOrEmpty(inputStr)) throw new Exception("Ошибка ввода");
            }
            // Decimal input must fit the signed range; hex, binary and time input is the register's
            // bit pattern.
            _value = matches.Count == 1 && matches[0].Groups["Dec"].Success ? checked((short)value) : unchecked((short)value);
            return ToString();
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Метод создание копии объекта
        /// </summary>
        public object Clone()
        {
            // Copies the raw value into a new instance.
            return new Dec100(this._value);
        }
        #endregion

        #region IModBusConvertible Members
        /// <summary>
        /// Метод конвертирования ModBus-регистров в объект
        /// </summary>
        public void FromModBusRegisters(short[] arrayModbus)
        {
            // First register only; a register of -1 shows as -0.01.
            _value = arrayModbus[0];
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Raw difference, as in the other classes; other must not be null.
        /// </summary>
        public int CompareTo(Dec100 other)
        {
            return (int)this - (int)other;
        }

        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;
            if (obj is Dec100)
                return _value - ((Dec100)obj)._value;
            // Compares scaled values with other IConvertible types: a Dec100 holding 1250 against
            // the double 12.6 gives -1.
            if (obj is IConvertible)
                return Math.Sign(this.ToDouble(CultureInfo.CurrentCulture) - ((IConvertible)obj).ToDouble(CultureInfo.CurrentCulture));
            else return 0;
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
            // Raw -250 gives -2.5.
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

        /// <summary>
        /// Raw bit pattern: -250 gives 65286.
        /// </summary>
        public ushort ToUInt16(IFormatProvider provider)
        {
            return (ushort)_value;
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws like the other unimplemented conversions; the implicit int conversion gives the
        /// raw value instead.
        /// </summary>
        public ulong ToUInt64(IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
