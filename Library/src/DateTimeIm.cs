/*
 * Wraps a DateTime decoded from six BCD bytes, and sets a flag instead of throwing when decoding
 * fails. The three decoding constructors share one byte layout, and ==, != and the comparers look
 * at the DateTime alone.
 */
using System;
using System.Collections;

namespace Library
{
    [Serializable]
    public class DateTimeIm : IComparer, IComparable, ICloneable
    {
        private DateTime _dateTime;
        private bool _dateTimeWrong;

        public static bool operator ==(DateTimeIm o1, DateTimeIm o2)
        {
            // The object casts keep these null checks from calling this operator again; two nulls
            // are equal, a single null is not.
            if ((object)o1 == null || (object)o2 == null) return (object)o1 == (object)o2;
            return Compare(o1, o2) == 0;
        }

        public static bool operator !=(DateTimeIm o1, DateTimeIm o2)
        {
            return !(o1 == o2);
        }

        public DateTimeIm()
        {

        }
        public DateTimeIm(byte[] dateTime)
        {
            try
            {
                // Offsets 0 to 5 hold minute, second, day, hour, year past 2000, month, each BCD;
                // any failure (bad digit, out-of-range part, short array) sets the flag and leaves
                // _dateTime at DateTime.MinValue.
                _dateTime = new DateTime(2000 + Convert.ToByte(dateTime[4]), Convert.ToByte(dateTime[5]),
                             Convert.ToByte(dateTime[2]), Convert.ToByte(dateTime[3]),
                             Convert.ToByte(dateTime[0]), Convert.ToByte(dateTime[1]));
            }
            catch 
            {
                _dateTimeWrong = true;
            }
        }
        public DateTimeIm(short[] buffer)
        {
            try
            {
                // Each short gives its high byte first, so buffer[0] carries minute then second,
                // buffer[1] day then hour, buffer[2] year then month.
                byte[] dateTime = Convert.ShortArrToByteArr(buffer);
                _dateTime = new DateTime(2000 + Convert.ToByte(dateTime[4]), Convert.ToByte(dateTime[5]),
                             Convert.ToByte(dateTime[2]), Convert.ToByte(dateTime[3]),
                             Convert.ToByte(dateTime[0]), Convert.ToByte(dateTime[1]));
            }
            catch
            {
                _dateTimeWrong = true;
            }
        }
        public DateTimeIm(byte[] dateTime, int beginIndex)
        {
            try
            {
                _dateTime = new DateTime(2000 + Convert.ToByte(dateTime[beginIndex+4]), Convert.ToByte(dateTime[beginIndex + 5]),
                             Convert.ToByte(dateTime[beginIndex + 2]), Convert.ToByte(dateTime[beginIndex + 3]),
                             Convert.ToByte(dateTime[beginIndex]), Convert.ToByte(dateTime[beginIndex + 1]));
            }
            catch
            {
                _dateTimeWrong = true;
            }
        }

        public DateTime DateTime
        {
            get { return _dateTime; }
            // Setting the value does not clear _dateTimeWrong, so ToString still reports a wrong
            // date after an assignment.
            set { _dateTime = value; }
        }
        public bool DateTimeWrong
        {
            get { return _dateTimeWrong; }
        }

        public override string ToString()
        {
            return _dateTimeWrong ? "Неверная дата" : _dateTime.ToString();
        }
        #region IComparer
        public static int Compare(DateTimeIm x, DateTimeIm y)
        {
            // The flag is ignored, so failed instances compare equal to each other unless DateTime
            // was set; a null argument throws here.
            return DateTime.Compare(x._dateTime, y._dateTime);
        }

        public int Compare(object x, object y)
        {
            if (x is DateTimeIm && y is DateTimeIm)
            {
                return DateTime.Compare(((DateTimeIm) x)._dateTime, ((DateTimeIm) y)._dateTime);
            }
            // Returns 0, meaning equal, when either argument is not a DateTimeIm, null included.
            return 0;
        }
        #endregion

        public int CompareTo(object obj)
        {
            // obj is typed object, so this binds to the instance Compare(object, object), not the
            // static overload.
            return Compare(this, obj);
        }

        #region ICloneable
        public object Clone()
        {
            return new DateTimeIm {_dateTime=_dateTime, _dateTimeWrong=_dateTimeWrong};
        }
        #endregion
    }

}
