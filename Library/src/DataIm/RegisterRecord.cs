/*
 * A flash-slot record whose layout is not broken into fields: it keeps the bytes it read as
 * big-endian 16-bit registers.
 */
using System;

namespace Library.DataIm
{
    [Serializable]
    public abstract class RegisterRecord
    {
        private readonly short[] _registers;

        protected RegisterRecord(int registerCount)
        {
            _registers = new short[registerCount];
        }

        public short[] Registers
        {
            get { return _registers; }
        }

        /// <summary>
        /// Reads the registers from startIndex on and returns the index after them; every
        /// version of the device keeps the same layout.
        /// </summary>
        public int FillRecord(byte[] buffer, int startIndex, Version versionIm)
        {
            int index = startIndex;
            for (int i = 0; i < _registers.Length; i++)
            {
                Convert.ArrayByteToVar(out _registers[i], buffer, (uint)index);
                index += 2;
            }
            return index;
        }
    }
}
