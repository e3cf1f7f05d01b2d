/*
 * The emergency totals of one month (PDU 4.0 and later): 500 bytes.
 */
using System;

namespace Library.DataIm
{
    [Serializable]
    public class TotalEmergencyMonth : RegisterRecord, IDataImRecord
    {
        public TotalEmergencyMonth() : base(250)
        {
        }

        public int FillRecord(byte[] buffer, int startIndex, Version versionIm)
        {
            return ReadRegisters(buffer, startIndex);
        }
    }
}
