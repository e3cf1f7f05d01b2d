/*
 * Stand-in for the maker's ModBus library: a device register as a parameter description names it,
 * with its address, access and length in registers.
 */
using System;

namespace Butek.ModBus
{
    public enum RegisterAtr
    {
        Read = 1,
        Write = 2,
        ReadWrite = 3,
        Both = ReadWrite
    }

    [Serializable]
    public class Register
    {
        public ushort Address { get; set; }
        public RegisterAtr Attribute { get; set; }
        public int Length { get; set; }
    }
}
