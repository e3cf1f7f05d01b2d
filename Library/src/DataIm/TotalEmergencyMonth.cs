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
    }
}
