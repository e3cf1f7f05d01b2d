/*
 * Two identical fixed-size records, each holding twenty 16-bit registers decoded from consecutive
 * buffer positions; Size gives the 40 bytes each consumes.
 */
using System;
using System.Runtime.InteropServices;

namespace Library.StructDataIm.V5_1
{
    public class ChangeStatePmu : IRecord
    {
        public ChangeStatePmu()
        {
            Size = 40;
        }

        readonly short[] _registers = new Int16[20];
        public short[] Registers { get { return _registers; } }
        public int Size { get; private set; }
        public RecordCollection SubRecords { get; private set; }

        /// <summary>
        /// Reads register i at offset + 2·i through Convert.ArrayByteToVar, stepping by
        /// Marshal.SizeOf of a short. It returns the offset just past the record, so 100 in gives
        /// 140 out and callers can chain reads.
        /// </summary>
        public int Deserialize(byte[] buffer, int offset, Version versionIm, Version versionPdu)
        {

            int result = offset;
            for (int i = 0; i < Registers.Length; i++)
            {
                Convert.ArrayByteToVar(out Registers[i], buffer, (uint)result);
                result += Marshal.SizeOf(Registers[i]);
            }
            return result;
        }
    }
    #region ChangeStateDi
    public class ChangeStateDi : IRecord
    {
        public ChangeStateDi()
        {
            Size = 40;
        }

        readonly short[] _registers = new Int16[20];
        public short[] Registers { get { return _registers; } }
        public int Size { get; private set; }
        public RecordCollection SubRecords { get; private set; }

        /// <summary>
        /// Same decoding as ChangeStatePmu: twenty registers, 40 bytes, and a return value of
        /// offset + 40.
        /// </summary>
        public int Deserialize(byte[] buffer, int offset, Version versionIm, Version versionPdu)
        {

            int result = offset;
            for (int i = 0; i < Registers.Length; i++)
            {
                Convert.ArrayByteToVar(out Registers[i], buffer, (uint)result);
                result += Marshal.SizeOf(Registers[i]);
            }
            return result;
        }
    }
    #endregion
}
