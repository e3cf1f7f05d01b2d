/*
 * Checks DateTimeIm built from BCD bytes or registers, its comparison, cloning and wrong dates.
 * Then checks the byte conversions of Library.Convert, the line carrying of StringMethod and the
 * timing of PerfCounter.
 */
using System;
using System.Threading;
using Library;
using Xunit;

// Device dates, byte conversions, text carrying and timing.
public class DeviceDataTests
{
    [Fact]
    public void DeviceDateReadsBcdBytesAndRegisters()
    {
        // Bytes are minute, second, day, hour, year and month in two-digit BCD, so this array is
        // 10:15:30 on 25 December 2024. The offset form skips leading bytes, and each register
        // holds two bytes, high byte first.
        DateTime expected = new DateTime(2024, 12, 25, 10, 15, 30);
        DateTimeIm fromBytes = new DateTimeIm(new byte[] { 0x15, 0x30, 0x25, 0x10, 0x24, 0x12 });
        Assert.Equal(expected, fromBytes.DateTime);
        Assert.Equal(expected, new DateTimeIm(new byte[] { 0, 0x15, 0x30, 0x25, 0x10, 0x24, 0x12 }, 1).DateTime);
        DateTimeIm fromRegisters = new DateTimeIm(new short[] { 0x1530, 0x2510, 0x2412 });
        Assert.Equal(expected, fromRegisters.DateTime);
        Assert.True(fromBytes == fromRegisters);
        Assert.Equal(0, fromBytes.CompareTo(fromRegisters));

        DateTimeIm later = new DateTimeIm(new byte[] { 0x16, 0x30, 0x25, 0x10, 0x24, 0x12 });
        Assert.True(later != fromBytes);
        // The equality operators accept null on either side.
        DateTimeIm none = null;
        Assert.False(later == none);
        Assert.True(later != none);
        Assert.True(none == null);
        Assert.True(later.CompareTo(fromBytes) > 0);
        DateTimeIm clone = (DateTimeIm)later.Clone();
        Assert.True(clone == later);
        // Changing the clone leaves the original at 10:16:30, so Clone copies the date rather than
        // sharing it.
        clone.DateTime = expected;
        Assert.Equal(expected.AddMinutes(1), later.DateTime);
        Assert.False(later.DateTimeWrong);
    }

    [Fact]
    public void WrongDeviceDateSaysSo()
    {
        // 0x32 is valid BCD, but day 32 is not a real date. The object is still built and flags
        // itself instead of throwing, and a non-BCD nibble or a single register does the same.
        DateTimeIm badDay = new DateTimeIm(new byte[] { 0x15, 0x30, 0x32, 0x10, 0x24, 0x12 });
        Assert.True(badDay.DateTimeWrong);
        Assert.Equal("Неверная дата", badDay.ToString());
        Assert.True(((DateTimeIm)badDay.Clone()).DateTimeWrong);
        Assert.Equal("Неверная дата", new DateTimeIm(new byte[] { 0x1A, 0x30, 0x25, 0x10, 0x24, 0x12 }).ToString());
        Assert.Equal("Неверная дата", new DateTimeIm(new short[] { 0x1530 }).ToString());
        Assert.Equal("Число не является двоично-десятичным", Assert.Throws<Exception>(() => Library.Convert.ToByte(0x1A)).Message);
    }

    [Fact]
    public void BytesConvertBigEndian()
    {
        Assert.Equal(25, Library.Convert.ToByte(0x25));
        byte[] b = { 0x12, 0x34, 0xFF, 0xFE, 0x01 };
        short s; ushort us; uint ui; int i; byte by;
        // ArrayByteToVar reads big-endian at the offset and returns 0. It returns 1 and zeroes the
        // output when the value runs past the end, as a short at offset 4 of five bytes does.
        Assert.Equal(0, Library.Convert.ArrayByteToVar(out s, b, 2));
        Assert.Equal(-2, s);
        Assert.Equal(0, Library.Convert.ArrayByteToVar(out us, b, 2));
        Assert.Equal(0xFFFE, us);
        Assert.Equal(0, Library.Convert.ArrayByteToVar(out ui, b, 0));
        Assert.Equal(0x1234FFFEu, ui);
        Assert.Equal(0, Library.Convert.ArrayByteToVar(out i, b, 1));
        Assert.Equal(0x34FFFE01, i);
        Assert.Equal(0, Library.Convert.ArrayByteToVar(out by, b, 4));
        Assert.Equal(1, by);

        Assert.Equal(1, Library.Convert.ArrayByteToVar(out s, b, 4));
        Assert.Equal(0, s);
        Assert.Equal(1, Library.Convert.ArrayByteToVar(out ui, b, 2));
        Assert.Equal(1, Library.Convert.ArrayByteToVar(out by, b, 5));

        ushort[] words = new ushort[3];
        // The third argument places the first word at index 1, which leaves index 0 at zero.
        Assert.Equal(0, Library.Convert.ArrayByteToArrayUInt16(ref words, new byte[] { 0x12, 0x34, 0x56, 0x78 }, 1, 0));
        Assert.Equal(new ushort[] { 0, 0x1234, 0x5678 }, words);

        // ShortArrToByteArr writes the high byte first, while ArrayInt16ToArrayByte writes the low
        // byte first.
        Assert.Equal(new byte[] { 0x01, 0x02, 0xFF, 0xFF }, Library.Convert.ShortArrToByteArr(new short[] { 0x0102, -1 }));
        Assert.Equal(new byte[] { 0x02, 0x01, 0x34, 0x12 }, Library.Convert.ArrayInt16ToArrayByte(new short[] { 0x0102, 0x1234 }, 0, 0));

        Assert.Equal("Меню", Library.Convert.GetNameSource(0));
        Assert.Equal("ПДУ", Library.Convert.GetNameSource(1));
        Assert.Equal("ModBus", Library.Convert.GetNameSource(2));
        Assert.Equal("7: неизвестный источник", Library.Convert.GetNameSource(7));
    }

    [Fact]
    public void LongTextCarriesAtASpaceAfterSixtyCharacters()
    {
        // 61 characters come before the first space, which is more than 60, so that space becomes
        // a line break. The later space stays because the second line is short.
        string first = new string('а', 61);
        Assert.Equal(first + "\nб в", StringMethod.StringCarry(first + " б в"));
        Assert.Equal("а б", StringMethod.StringCarry("а б"));
        Assert.Null(StringMethod.StringCarry(null));
    }

    [Fact]
    public void PerfCounterGivesSecondsBetweenStartAndFinish()
    {
        PerfCounter counter = new PerfCounter();
        counter.Start();
        Thread.Sleep(100);
        float seconds = counter.Finish();
        // The wide range allows for timer resolution and a loaded machine.
        Assert.InRange(seconds, 0.09f, 5f);
    }
}
