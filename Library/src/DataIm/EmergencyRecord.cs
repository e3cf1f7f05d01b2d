/*
 * An emergency journal record: the five preemergency records (40 bytes each) that came before the
 * emergency, then the emergency itself (70 bytes).
 */
using System;

namespace Library.DataIm
{
    [Serializable]
    public class Preemergency : RegisterRecord, IDataImRecord
    {
        public Preemergency() : base(20)
        {
        }
    }

    [Serializable]
    public class Emergency : RegisterRecord, IDataImRecord
    {
        public Emergency() : base(35)
        {
        }
    }

    [Serializable]
    public class EmergencyRecord
    {
        public Preemergency[] Preemergency = new Preemergency[5];
        public Emergency Emergency = new Emergency();

        public EmergencyRecord()
        {
            for (int i = 0; i < Preemergency.Length; i++)
                Preemergency[i] = new Preemergency();
        }
    }
}
