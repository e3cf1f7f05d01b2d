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
    }
}
