/*
 * Checks the Library.Type value classes: Validate parses operator text, stores it and returns the
 * display text, ToModBusRegisters and FromModBusRegisters convert to and from 16-bit registers,
 * and the types compare and test equality by value. Expected display strings use a comma decimal
 * separator, except in the last test, which sets en-US to show that output follows the current
 * culture while input accepts either separator.
 */
using System;
using System.Globalization;
using Library.Type;
using Xunit;

// Operator text to typed values, their display, ModBus registers and comparison.
public class TypeTests
{
    [Fact]
    public void EachTypeTurnsTextIntoValueRegistersAndBack()
    {
        Hex hex = new Hex(0);
        // Hex accepts decimal, 0x text, a colon-separated byte pair (12:34 becomes 0x1234) and a
        // b-suffixed binary (101b is 5); the last Validate sets the stored value, hence register
        // 5.
        Assert.Equal("0x1F", hex.Validate("31"));
        Assert.Equal("0x1F", hex.Validate("0x1F"));
        Assert.Equal("0x1234", hex.Validate("12:34"));
        Assert.Equal("0x5", hex.Validate("101b"));
        Assert.Equal(new short[] { 5 }, hex.ToModBusRegisters());
        // Register -1 reads back as unsigned 0xFFFF.
        hex.FromModBusRegisters(new short[] { -1 });
        Assert.Equal("0xFFFF", hex.ToString());

        Assert.Equal("12", new Dec1(0).Validate("12"));
        Dec10 dec10 = new Dec10(0);
        // Dec10 stores tenths, so 12.5 becomes register 125; Dec100 stores hundredths, so -1,25 is
        // -125, and Dec1000 register 1500 shows 1,500.
        Assert.Equal("12,5", dec10.Validate("12.5"));
        Assert.Equal(new short[] { 125 }, dec10.ToModBusRegisters());
        Dec100 dec100 = new Dec100(0);
        Assert.Equal("-1,25", dec100.Validate("-1,25"));
        Assert.Equal(new short[] { -125 }, dec100.ToModBusRegisters());
        Dec1000 dec1000 = new Dec1000(0);
        dec1000.FromModBusRegisters(new short[] { 1500 });
        Assert.Equal("1,500", dec1000.ToString());

        Time time = new Time(0);
        Assert.Equal("12:30", time.Validate("12:30"));
        // Time packs hours and minutes as hex digits: 12:30 becomes register 0x1230.
        Assert.Equal(new short[] { 0x1230 }, time.ToModBusRegisters());

        Library.Type.String text = new Library.Type.String("", 10);
        Assert.Equal("\"abc\"", text.Validate("\"abc\""));
        // Unquoted text is wrapped in quotes. Characters pack two per register, low byte first:
        // a=0x61 and b=0x62 give 0x6261, then c and space, then d alone.
        Assert.Equal("\"abc d\"", text.Validate("abc d"));
        Assert.Equal(new short[] { 0x6261, 0x2063, 0x64 }, text.ToModBusRegisters());
        // 0x65 has a zero high byte, which ends the text, so the third register is ignored and the
        // result is noe.
        text.FromModBusRegisters(new short[] { 0x6F6E, 0x65, 0x7878 });
        Assert.Equal("\"noe\"", text.ToString());

        ByteExt byteExt = new ByteExt(0);
        Assert.Equal("-56", byteExt.Validate("-56"));
        Assert.Equal(new short[] { -56 }, byteExt.ToModBusRegisters());
        // Register 200 reads back as -56 (200 - 256), while 190 stays 190.
        byteExt.FromModBusRegisters(new short[] { 200 });
        Assert.Equal("-56", byteExt.ToString());
        byteExt.FromModBusRegisters(new short[] { 190 });
        Assert.Equal("190", byteExt.ToString());

        Int number = new Int(0);
        Assert.Equal("70000", number.Validate("70000"));
        // Int spans two registers, low word first: 70000 = 1 × 65536 + 4464. Reading {-1, 0} gives
        // 65535 because the low word is taken as unsigned.
        Assert.Equal(new short[] { 4464, 1 }, number.ToModBusRegisters());
        number.FromModBusRegisters(new short[] { -1, 0 });
        Assert.Equal("65535", number.ToString());

        Assert.Equal("123,4", new Dec(1234, 10).ToString());
        Assert.Equal("-5", new Dec(-5, 1).ToString());
        Assert.Equal("12,34", new UDec((ushort)1234, 100).ToString());
        // UDec with divisor 1 displays 65535 as -1.
        Assert.Equal("-1", new UDec((ushort)65535, 1).ToString());
    }

    [Fact]
    public void ValuesOfOneTypeCompareByValue()
    {
        Assert.True(new Hex(5).CompareTo(new Hex(3)) > 0);
        Assert.True(new Dec10(15).CompareTo(new Dec10(20)) < 0);
        Assert.Equal(0, new Dec100(7).CompareTo(new Dec100(7)));
        Assert.True(new Dec1000(-1).CompareTo(new Dec1000(1)) < 0);
        // Time compares by its packed value, so 0x1230 comes after 0x1159.
        Assert.True(new Time(0x1230).CompareTo(new Time(0x1159)) > 0);
        Assert.True(new ByteExt((short)-56).CompareTo(new ByteExt((short)10)) < 0);
        Assert.True(new Int(70000).CompareTo(new Int(5)) > 0);
        Assert.True(new Int(7) == new Int(7));
        // The == operator and Equals treat a null Int as unequal without throwing, and null ==
        // null holds.
        Int none = null;
        Assert.False(new Int(7) == none);
        Assert.False(new Int(7).Equals(none));
        Assert.True(none == null);
        // Adding two Int values gives 70000, past the 16-bit range, and casting ushort 40000 keeps
        // it positive.
        Assert.Equal("70000", (new Int(40000) + new Int(30000)).ToString());
        Assert.Equal("40000", ((Int)(ushort)40000).ToString());
        // String equality ignores the second constructor argument, the length limit that Validate
        // enforces.
        Assert.Equal(new Library.Type.String("ab", 5), new Library.Type.String("ab", 9));
        Assert.True(new Dec1(3).CompareTo(new Dec1(2)) > 0);
    }

    [Fact]
    public void BadTextGivesInputError()
    {
        IValidateInput[] values = { new Hex(0), new Dec1(0), new Dec10(0), new Dec100(0), new Dec1000(0), new Time(0), new ByteExt(0), new Int(0) };
        foreach (IValidateInput value in values)
        {
            // Every numeric type rejects letters and embedded spaces with the same Exception
            // message.
            Assert.Equal("Ошибка ввода", Assert.Throws<Exception>(() => value.Validate("zz")).Message);
            Assert.Equal("Ошибка ввода", Assert.Throws<Exception>(() => value.Validate("1 2")).Message);
        }
        // Out-of-range input throws OverflowException instead: 70000 exceeds 0xFFFF for Hex, and
        // 3277 in tenths is 32770, above short.MaxValue.
        Assert.Throws<OverflowException>(() => new Hex(0).Validate("70000"));
        Assert.Throws<OverflowException>(() => new Dec10(0).Validate("3277"));
        Assert.Throws<Exception>(() => new Library.Type.String("", 3).Validate("abcd"));
        // Text longer than the limit, or empty text, is rejected.
        Assert.Equal("Ошибка ввода", Assert.Throws<Exception>(() => new Library.Type.String("", 3).Validate("")).Message);
    }

    [Fact]
    public void FailedInputKeepsTheOldValue()
    {
        Dec10 dec10 = new Dec10(0);
        dec10.Validate("1.5");
        // A rejected Validate leaves the previously stored value untouched.
        Assert.ThrowsAny<Exception>(() => dec10.Validate("x"));
        Assert.Equal("1,5", dec10.ToString());

        Library.Type.String text = new Library.Type.String("ab", 3);
        Assert.ThrowsAny<Exception>(() => text.Validate("abcd"));
        Assert.Equal("\"ab\"", text.ToString());
    }

    [Fact]
    public void DecimalPointReadsAsSuchInAnyCulture()
    {
        CultureInfo saved = CultureInfo.CurrentCulture;
        // With en-US, output uses a point, yet input still accepts a comma, as Dec100 reading 1,25
        // shows; Dec1 turns 2.4 into 2.
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        try
        {
            Assert.Equal("2", new Dec1(0).Validate("2.4"));
            Assert.Equal("1.5", new Dec10(0).Validate("1.5"));
            Assert.Equal("1.25", new Dec100(0).Validate("1,25"));
            Assert.Equal("1.500", new Dec1000(0).Validate("1.5"));
        }
        finally
        {
            // Restores the culture so later tests on this thread keep their comma expectations.
            CultureInfo.CurrentCulture = saved;
        }
    }
}
