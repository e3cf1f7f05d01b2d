/*
 * A journal record of a parameter change (16 bytes): the parameter, the date (6 bytes), the source
 * of the change and the new value.
 */
using System;

namespace Library.DataIm
{
    [Serializable]
    public class ChangeRecord : IDataImRecord
    {
        public ushort parameter;
        public ushort newValueParameter;
        private DateTimeIm _dateTime;
        private ushort? _source;

        public DateTimeIm DateTime
        {
            get { return _dateTime; }
        }

        public ushort? Source
        {
            get { return _source; }
        }

        public int FillRecord(byte[] buffer, int startIndex, Version versionIm)
        {
            ushort source;
            Convert.ArrayByteToVar(out parameter, buffer, (uint)startIndex);
            _dateTime = new DateTimeIm(buffer, startIndex + 2);
            Convert.ArrayByteToVar(out source, buffer, (uint)startIndex + 8);
            _source = source;
            Convert.ArrayByteToVar(out newValueParameter, buffer, (uint)startIndex + 10);
            return startIndex + 12;
        }
    }
}
