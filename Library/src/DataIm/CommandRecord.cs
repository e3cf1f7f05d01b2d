/*
 * A command journal record (16 bytes): the technological register, the time (8 bytes), the
 * parameter and its value.
 */
using System;

namespace Library.DataIm
{
    /// <summary>
    /// Fixed at 8 bytes; FillRecord copies into this array instead of replacing it, so its length
    /// sets how many time bytes are read.
    /// </summary>
    [Serializable]
    public class CommandRecord : IDataImRecord
    {
        public ushort techRegister;
        public byte[] time = new byte[8];
        public ushort techParametr;
        public ushort techParametrValue;
        public ushort? IdCommand;
        public ushort? StatusDInput;
        public ushort? StatusDOut;

        /// <summary>
        /// Reads the fields at fixed offsets from startIndex (register at 0, time at 2, parameter
        /// at 10, value at 12) and returns startIndex + 14, the index after the value.
        /// </summary>
        public int FillRecord(byte[] buffer, int startIndex, Version versionIm)
        {
            Convert.ArrayByteToVar(out techRegister, buffer, (uint)startIndex);
            Array.Copy(buffer, startIndex + 2, time, 0, time.Length);
            Convert.ArrayByteToVar(out techParametr, buffer, (uint)startIndex + 10);
            Convert.ArrayByteToVar(out techParametrValue, buffer, (uint)startIndex + 12);
            return startIndex + 14;
        }
    }
}
