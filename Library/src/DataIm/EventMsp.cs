/*
 * An MSP event record (PDU 4.6 and later): 46 bytes from the start of the buffer.
 */
using System;

namespace Library.DataIm
{
    [Serializable]
    public class EventMsp : RegisterRecord
    {
        public EventMsp() : base(23)
        {
        }

        public int FillRecord(byte[] buffer)
        {
            return FillRecord(buffer, 0, null);
        }
    }
}
