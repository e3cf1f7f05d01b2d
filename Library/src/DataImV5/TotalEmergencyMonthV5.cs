/*
 * The emergency totals of one month as the PDU's slot image holds them; read as its base reads
 * them.
 */
using System;

namespace Library.DataImV5
{
    [Serializable]
    public class TotalEmergencyMonthV5 : DataIm.TotalEmergencyMonth
    {
    }
}
