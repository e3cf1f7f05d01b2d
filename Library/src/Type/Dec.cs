/*
 * Holds a signed 16-bit raw value and a divisor that sets how many decimals the display shows. The
 * divisor affects only ToString; the conversions and + work on the raw value.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using Butek.ModBus;

namespace Library.Type
{
    /// <summary>
    /// Знаковый размер с десятичным делением.
    /// Делитель можно изменить.
    /// </summary>
    [Serializable]
    public class Dec
    {
        short _value;
        /// <summary>
        /// The values 10, 100 and 1000 give fixed decimals in ToString; 0 and 1 show the raw
        /// number.
        /// </summary>
        ushort _divisor;

        /// <summary>
        /// Делитель размера.
        /// </summary>
        public ushort Divisor
        {
            get
            {
                return _divisor;
            }
            set
            {
                _divisor = value;
            }
        }

        public Dec(Int16 val, UInt16 div)
        {
            _value = val;
            _divisor = div;
        }
        public Dec(UInt16 val, UInt16 div)
        {
            // Reinterpreted as signed: 40000 becomes -25536.
            _value = (Int16)val;
            _divisor = div;
        }

        #region Операторы
        public static implicit operator Dec(Int16 val)
        {
            return new Dec(val, 1);
        }
        public static implicit operator Dec(UInt16 val)
        {
            return new Dec(val, 1);
        }
        public static implicit operator Int16(Dec val)
        {
            // Returns the raw value without dividing.
            return val._value;
        }
        public static Dec operator +(Dec val1, Dec val2)
        {
            // Raw values are added, and the result gets divisor 1 whatever the operands' divisors
            // are.
            return new Dec((UInt16)(val1._value + val2._value), 1);
        }
        #endregion

        public override string ToString()
        {
            switch (_divisor)
            {
                case 0:
                case 1:
                    return string.Format("{0}", _value);
                case 10:
                    // 1234 with divisor 10 shows 123.4, using the current culture's separator.
                    return string.Format("{0:F1}", _value / (float)_divisor);
                case 100:
                    return string.Format("{0:F2}", _value / (float)_divisor);
                case 1000:
                    return string.Format("{0:F3}", _value / (float)_divisor);
                default:
                    // Any other divisor uses F, which applies the culture's default number of
                    // decimals.
                    return string.Format("{0:F}", _value / (float)_divisor);
            }
        }
    }
}
