/*
 * Byte-level conversions: BCD bytes to binary, big-endian byte runs to and from integer types, and
 * a numeric source code to a display name. Each ArrayByteToVar overload returns 0 on success and 1
 * when the buffer is too short, leaving the output at 0.
 */
using System;

namespace Library
{
    public struct BinDec
    {
        /// <summary>
        /// Internal, so only code in this assembly can set it.
        /// </summary>
        internal byte value;

        public byte ToByte()
        {
            return value;
        }
    }

    public static class Convert
    {
        public static byte ToByte(byte b)
        {
            try
            {
                // Formats the byte as hex digits and parses them as decimal: 0x25 gives "25" then
                // 25, while 0x2A gives "2A", which fails and is rethrown as a plain Exception.
                return System.Convert.ToByte(b.ToString("X"));
            }
            catch
            {
                throw new Exception("Число не является двоично-десятичным");
            }
        }
        
        public static byte[] ShortArrToByteArr(short[] sa)
        {
            byte[] b = new byte[sa.Length*2];
            int i = 0;
            foreach (short s in sa)
            {
                // Each short adds its high byte first, so {0x1234} becomes {0x12, 0x34}.
                Array.Copy(ShortToByte(s),0,b,i,2);
                i += 2;
            }
            
            return b;
        }

        public static byte[] ShortToByte(short s)
        {
            return new byte[] { (byte)(s >> 8), (byte)(s) };
        }

        public static int ArrayByteToVar(out short Var, byte[] buffer, uint index)
        {
            Var = 0;
            if (buffer.Length >= index + 2)
            {
                // index is a by-value copy, so the increments move only locally; bytes {0xFF,
                // 0x01} give (short)0xFF00 = -256, plus 1 = -255, which is 0xFF01.
                Var = (short)(buffer[index++] << 8);
                Var += buffer[index++];

                return 0;
            }

            return 1;
        }

        public static int ArrayByteToVar(out ushort Var, byte[] buffer, uint index)
        {
            Var = 0;
            if (buffer.Length >= index + 2)
            {
                Var = (ushort)(buffer[index++] << 8);
                Var += buffer[index++];
                return 0;
            }
            return 1;
        }

        public static int ArrayByteToVar(out uint Var, byte[] buffer, uint index)
        {
            Var = 0;
            if (buffer.Length >= index + 4)
            {
                Var = (uint)buffer[index++] << 24;
                Var += ((uint)buffer[index++] << 16);
                Var += ((uint)buffer[index++] << 8);
                Var += buffer[index];

                return 0;
            }
            return 1;
        }

        public static int ArrayByteToVar(out int Var, byte[] buffer, uint index)
        {
            Var = 0;
            if (buffer.Length >= index + 4)
            {
                Var = buffer[index++] << 24;
                Var += buffer[index++] << 16;
                Var += buffer[index++] << 8;
                Var += buffer[index++];

                return 0;
            }
            return 1;
        }

        public static int ArrayByteToVar(out byte Var, byte[] buffer, uint index)
        {
            Var = 0;
            if (buffer.Length >= index + 1)
            {
                Var = buffer[index++];

                return 0;
            }
            return 1;
        }

        public static int ArrayByteToArrayUInt16(ref ushort[] arrayDestination, byte[] arraySource,  int indexDestination, int indexSource)
        {
            // Fills the destination from indexDestination to its end, two source bytes per element
            // from indexSource on; once the source runs short the rest are set to 0 through the
            // out parameter, and 0 is returned whatever happens.
            for(int i=0; i!=arrayDestination.Length - indexDestination; i++)
                ArrayByteToVar(out arrayDestination[i+indexDestination], arraySource, (uint)(indexSource + (i*2)));

            return 0;
        }

        public static byte[] ArrayInt16ToArrayByte(Int16[] arraySource, int indexDestination, int indexSource)
        {
            byte[] result = new byte[arraySource.Length * 2];
            for (int i = 0; i < arraySource.Length; i++)
            {
                // Unlike ShortToByte this writes the low byte first: 0x1234 becomes 0x34, 0x12.
                result[i*2] = (byte)((arraySource[i] & 0xFF));
                result[i * 2 + 1] = (byte)(((arraySource[i] >> 8) & 0xFF));
            }

            return result;
        }
        public static string GetNameSource(ushort? source)
        {
            switch (source)
            {
                case 0:
                    return "Меню";
                case 1:
                    return "ПДУ";
                case 2:
                    return "ModBus";
            }

            // Unknown codes keep their number in the text; null matches no case and joins as
            // empty, so the text then starts with the colon.
            return source + ": неизвестный источник";
        }
    }
}
