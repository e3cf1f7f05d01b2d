/*
 * A recovery journal record: 220 bytes.
 */
using System;

namespace Library.DataIm
{
    [Serializable]
    public class RecoveryRecord : RegisterRecord, IDataImRecord
    {
        public RecoveryRecord() : base(110)
        {
        }

        public int FillRecord(byte[] buffer, int startIndex, Version versionIm)
        {
            return ReadRegisters(buffer, startIndex);
        }
    }
}
