/*
 * Checks ParameterInfo built from resource fields and from XML elements. It covers the value type
 * chosen by the type field, the default, range or list of allowed values, unit, number, ModBus
 * registers, categories, bit texts and hiding, and how Validate accepts or refuses operator text.
 * It also tests the parsers for numbers, categories and value lists. Finally, it checks that
 * ParameterInfoExt writes resource strings in two formats, plus XML, that read back as the same
 * description.
 */
using System;
using System.Xml;
using Library;
using Library.Type;
using Xunit;

// Parameter descriptions from resource lines and XML elements, and written back.
public class ParameterInfoTests
{
    /// <summary>
    /// Fields after the description are keyed by prefix: v and a type code, r with min and max, u
    /// for the unit, then name, ModBus and ModBusRf with access, address and optional length. Then
    /// come default, a quoted category list, bitN with quoted text, and a bare hide.
    /// </summary>
    static readonly string[] Temperature =
    {
        "Температура", "vd10", "r-10 50.5", "u°C", "name A1.2", "ModBus rw 0x10 2", "ModBusRf r 20",
        "default 20.5", "category \"Настройки;Тепло;\"", "bit0 \"Авария\"", "bit3 \"Норма\"", "hide"
    };
    /// <summary>
    /// Value and quoted-name pairs separated by commas make a list of allowed values instead of a
    /// min-max range.
    /// </summary>
    static readonly string[] Mode = { "Режим", "vx", "r1 \"Один\", 2 \"Два\", 0x10 \"Шестнадцать\"", "default 2" };

    static XmlNode Element(string xml)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        return doc.DocumentElement;
    }

    /// <summary>
    /// A d10 value prints with a comma and one decimal digit, so 50.5 reads back as 50,5 and -10 as
    /// -10,0. ModBusRf without a length gets 1.
    /// </summary>
    static void AssertTemperature(ParameterInfo p)
    {
        Assert.Equal("Температура", p.Description);
        Assert.IsType<Dec10>(p.ValueDefault);
        Assert.Equal("20,5", p.ValueDefault.ToString());
        Assert.Equal("-10,0", p.MinValue.ToString());
        Assert.Equal("50,5", p.MaxValue.ToString());
        Assert.Equal("°C", p.Unit);
        Assert.Equal("A1.2", p.Parametr.ToString());
        Assert.Equal(16, p.Register.Address);
        Assert.Equal(Butek.ModBus.RegisterAtr.ReadWrite, p.Register.Attribute);
        Assert.Equal(2, p.Register.Length);
        Assert.Equal(20, p.RegisterRf.Address);
        Assert.Equal(Butek.ModBus.RegisterAtr.Read, p.RegisterRf.Attribute);
        Assert.Equal(1, p.RegisterRf.Length);
        Assert.Equal("Авария", p.DescriptionBit.Find(0).Description);
        Assert.Equal("Норма", p.DescriptionBit.Find(3).Description);
        Assert.True(p.Hide);
    }

    [Fact]
    public void ResourceLineGivesDescriptionAndValidatesInput()
    {
        ParameterInfo p = new ParameterInfo(Temperature);
        AssertTemperature(p);
        Assert.Equal(new[] { "Настройки", "Тепло" }, p.Category[0]);
        Assert.Equal("20,5", p.Value.ToString());
        // Validate answers in the type's own format, so 30 comes back as 30,0.
        Assert.Equal("30,0", p.Validate("30"));
        Assert.True(p.CheckRange());

        ParameterInfo mode = new ParameterInfo(Mode);
        Assert.Equal(3, mode.RangeValue.Count);
        Assert.Equal("Шестнадцать", mode.RangeValue[2].Description);
        // Input is matched against the list by value, not by text, so decimal 16 equals 0x10 and
        // returns its hex form.
        Assert.Equal("0x10", mode.Validate("16"));

        // The integer is a raw register value scaled by the type, so 1234 for d100 gives 12,34.
        ParameterInfo fromRegister = new ParameterInfo(new[] { "Ток", "vd100" }, 1234);
        Assert.Equal("12,34", fromRegister.Value.ToString());
        fromRegister = new ParameterInfo(new[] { "Адрес", "vx" });
        fromRegister.SetValue(0x20);
        Assert.Equal("0x20", fromRegister.Value.ToString());
        Assert.Equal(10, ((Library.Type.String)new ParameterInfo(new[] { "Имя", "vs10" }).Value).Length);
        Assert.IsType<Time>(new ParameterInfo(new[] { "Время", "vt" }).Value);
        ParameterInfo time = new ParameterInfo(new[] { "Время", "vt", "r00:00 23:59", "default 12:30" });
        Assert.Equal("12:30", time.Value.ToString());
        Assert.Equal("23:59", time.MaxValue.ToString());
        // An address that does not parse leaves RegisterRf null instead of throwing.
        Assert.Null(new ParameterInfo(new[] { "Адрес", "vx", "ModBusRf r x" }).RegisterRf);
        Assert.IsType<ByteExt>(new ParameterInfo(new[] { "Смещение", "vbyteext" }).Value);
        Assert.IsType<Int>(new ParameterInfo(new[] { "Счётчик", "vint" }).Value);
        Assert.IsType<Dec1000>(new ParameterInfo(new[] { "Давление", "vd1000" }).Value);
    }

    [Fact]
    public void InputOutOfRangeOffTheListOrEmptyIsRefused()
    {
        ParameterInfo p = new ParameterInfo(Temperature);
        // Both limits are inclusive: 60 is above 50,5 and -10.1 is below -10,0, so both are
        // refused. Text that does not parse gives the input error instead.
        Assert.StartsWith("Значение должно лежать в диапазоне", Assert.Throws<Exception>(() => p.Validate("60")).Message);
        Assert.StartsWith("Значение должно лежать в диапазоне", Assert.Throws<Exception>(() => p.Validate("-10.1")).Message);
        Assert.Equal("Ошибка ввода", Assert.Throws<Exception>(() => p.Validate("abc")).Message);

        // Without any range field, CheckRange still passes.
        ParameterInfo onlyMin = new ParameterInfo(new[] { "Уставка", "vd1", "default 5" });
        Assert.True(onlyMin.CheckRange());

        ParameterInfo mode = new ParameterInfo(Mode);
        Exception offList = Assert.Throws<Exception>(() => mode.Validate("3"));
        // Lists every allowed value as hex text and name, one per line after the heading.
        Assert.Equal("Значение должно быть равно следующим значениям\n0x1: Один\n0x2: Два\n0x10: Шестнадцать", offList.Message);

        ParameterInfo offset = new ParameterInfo(new[] { "Смещение", "vbyteext" });
        // Empty input is refused with its own message rather than the parse error.
        Assert.Equal("Введите значение", Assert.Throws<Exception>(() => offset.Validate("")).Message);
    }

    [Fact]
    public void DescriptionPartsParseCompareAndFind()
    {
        Parameter a12 = Parameter.Parse("A1.2");
        Assert.Equal("A", a12.GroupName);
        Assert.Equal(new uint[] { 1, 2 }, a12.ParameterNumber);
        // Numbers compare numerically, so 1.2 comes before 1.10, and the group decides first. A
        // number that is a prefix of a longer one sorts before it and is not equal to it.
        Assert.True(a12.CompareTo(Parameter.Parse("A1.10")) < 0);
        Assert.True(a12.CompareTo(Parameter.Parse("B1.1")) < 0);
        Assert.True(a12 == new Parameter("A", 1, 2));
        Assert.True(a12 != Parameter.Parse("A1.3"));
        Assert.True(a12 != Parameter.Parse("A1.2.1"));
        Assert.True(a12.CompareTo(Parameter.Parse("A1.2.1")) < 0);
        // Parse refuses two numbers in one text, text without a group, and a leading zero.
        Assert.Equal("Найдено больше двух совпадений", Assert.Throws<Exception>(() => Parameter.Parse("A1.2  B1.3")).Message);
        Assert.Equal("Совпадения не найдены", Assert.Throws<Exception>(() => Parameter.Parse("1.2")).Message);
        Assert.Equal("Некорректное значение", Assert.Throws<Exception>(() => Parameter.Parse("A01.2")).Message);

        // Each category path ends with a semicolon, and text without one throws. Empty text gives
        // null, and an empty collection prints a placeholder.
        CategoryCollection categories = CategoryCollection.Parse("Настройки;Тепло;");
        Assert.Equal(new[] { "Настройки", "Тепло" }, categories[0]);
        Assert.Equal("Настройки;Тепло;", categories.ToString());
        Assert.Equal(0, categories.CompareTo(new ParameterInfo(Temperature).Category));
        Assert.Equal(1, categories.CompareTo(CategoryCollection.Parse("Настройки;")));
        Assert.Null(CategoryCollection.Parse(""));
        Assert.Equal("Нет категорий", new CategoryCollection().ToString());
        Assert.Throws<Exception>(() => CategoryCollection.Parse("Настройки"));

        // Values and names pair by index. Exists compares values, and adding a second item with an
        // existing value throws.
        RangeItemCollection range = new RangeItemCollection(new object[] { new Hex(1), new Hex(2) }, new[] { "Один", "Два" });
        Assert.True(range.Exists((object)new Hex(2)));
        Assert.False(range.Exists((object)new Hex(3)));
        Assert.Equal("Такое значение существует", Assert.Throws<Exception>(() => range.Add(new RangeItem(new Hex(1), "Ещё один"))).Message);

        BitDescriptionCollection bits = new ParameterInfo(Temperature).DescriptionBit;
        Assert.Null(bits.Find(1));
        // Value accepts only the type fixed by the description, so a Hex for a d10 parameter
        // throws.
        Assert.Equal("Тип не соотвествует заданному", Assert.Throws<Exception>(() => new ParameterInfo(Temperature).Value = new Hex(1)).Message);
    }

    [Fact]
    public void XmlElementGivesDescription()
    {
        // The element name becomes the Key and id is hex text. The type omits the leading v of the
        // resource form, and the other fields become attributes or child elements.
        ParameterInfo p = new ParameterInfo(Element(
            "<A1.2 id='0x12' hide='true' name='A1.2' type='d10'><description>Температура</description>" +
            "<defaultValue>20.5</defaultValue><unit>°C</unit><minValue>-10</minValue><maxValue>50.5</maxValue>" +
            "<modbus access='rw' length='2'>0x10</modbus><modbusrf access='r'>20</modbusrf>" +
            "<bitDescription><bit0>Авария</bit0><bit3>Норма</bit3></bitDescription></A1.2>"));
        Assert.Equal("A1.2", p.Key);
        Assert.Equal((ushort)0x12, p.Id);
        AssertTemperature(p);

        // Without a type attribute the value type comes from the range items, here Hex. An unnamed
        // item gets an empty description, and a modbus address that does not parse leaves Register
        // null.
        ParameterInfo mode = new ParameterInfo(Element(
            "<Mode><rangeValue><item name='Один'>1</item><item>0x10</item></rangeValue><modbus>bad</modbus></Mode>"));
        Assert.IsType<Hex>(mode.Value);
        Assert.Equal("0x10", mode.RangeValue[1].Value.ToString());
        Assert.Equal("", mode.RangeValue[1].Description);
        Assert.Null(mode.Register);
        // A string type without a size gets length 10, and its type name matches regardless of
        // case.
        Assert.Equal(10, ((Library.Type.String)new ParameterInfo(Element("<S type='string'/>")).Value).Length);
        Assert.Equal(4, ((Library.Type.String)new ParameterInfo(Element("<S type='String' size='4'/>")).Value).Length);
        Assert.IsType<Bin>(new ParameterInfo(Element("<S type='b'/>")).Value);
    }

    /// <summary>
    /// Compares two descriptions field by field through their printed values, counts and register
    /// fields.
    /// </summary>
    static void AssertSame(ParameterInfo expected, ParameterInfo actual)
    {
        Assert.Equal(expected.Description, actual.Description);
        Assert.Equal(expected.Value.GetType(), actual.Value.GetType());
        Assert.Equal(expected.Value.ToString(), actual.Value.ToString());
        Assert.Equal(expected.ValueDefault?.ToString(), actual.ValueDefault?.ToString());
        Assert.Equal(expected.MinValue?.ToString(), actual.MinValue?.ToString());
        Assert.Equal(expected.MaxValue?.ToString(), actual.MaxValue?.ToString());
        Assert.Equal(expected.RangeValue?.Count, actual.RangeValue?.Count);
        for (int i = 0; i < (expected.RangeValue?.Count ?? 0); i++)
        {
            Assert.Equal(expected.RangeValue[i].Value.ToString(), actual.RangeValue[i].Value.ToString());
            Assert.Equal(expected.RangeValue[i].Description, actual.RangeValue[i].Description);
        }
        Assert.Equal(expected.Unit, actual.Unit);
        Assert.Equal(expected.Parametr?.ToString(), actual.Parametr?.ToString());
        Assert.Equal(expected.Register?.Address, actual.Register?.Address);
        Assert.Equal(expected.Register?.Attribute, actual.Register?.Attribute);
        Assert.Equal(expected.Register?.Length, actual.Register?.Length);
        Assert.Equal(expected.RegisterRf?.Address, actual.RegisterRf?.Address);
        Assert.Equal(expected.DescriptionBit?.Count, actual.DescriptionBit?.Count);
        Assert.Equal(expected.Hide, actual.Hide);
        if (expected.Value is Library.Type.String)
            Assert.Equal(((Library.Type.String)expected.Value).Length, ((Library.Type.String)actual.Value).Length);
    }

    [Fact]
    public void WrittenDescriptionReadsBackTheSame()
    {
        string[][] lines =
        {
            Temperature,
            new[] { "Уставка", "vd10", "r0 10", "default 5.5" },
            Mode,
            new[] { "Имя", "vs20", "default \"Насос\"" },
            new[] { "Время", "vt", "r00:00 23:59", "default 12:30", "ModBus r 7" },
            new[] { "Счётчик", "vint", "r-5 70000" },
        };
        XmlDocument doc = new XmlDocument();
        foreach (string[] line in lines)
        {
            // Each line is written three ways, and each result is read back and compared with a
            // ParameterInfo built straight from the line.
            ParameterInfoExt ext = new ParameterInfoExt(line) { Key = "A1" };
            ParameterInfo expected = new ParameterInfo(line);
            AssertSame(expected, new ParameterInfo(ext.ToResourceString(new Version(1, 0)).Split('\\')));
            AssertSame(expected, new ParameterInfo(ext.ToResourceString(new Version(2, 0)).Split('\\')));
            XmlNode node = ext.ToResourceXmlNode(doc);
            // The element read back is given the written default, or the value when there is no
            // default, before the comparison.
            AssertSame(expected, new ParameterInfo(node) { Value = ext.ValueDefault ?? ext.Value });
        }
        ParameterInfo category = new ParameterInfo(new ParameterInfoExt(Temperature).ToResourceString(new Version(2, 0)).Split('\\'));
        Assert.Equal(new[] { "Настройки", "Тепло" }, category.Category[0]);
        // From version 2.0 on, the fields after the type share its backslash field, separated by
        // spaces. Before 2.0 each field stays separate, and both formats write decimal limits with
        // one digit.
        Assert.Equal("Уставка\\vd10 r0.0 10.0 default 5.5", new ParameterInfoExt(lines[1]).ToResourceString(new Version(2, 0)));
        Assert.Equal("Уставка\\vd10\\r0.0 10.0\\default 5.5", new ParameterInfoExt(lines[1]).ToResourceString(new Version(1, 9)));
    }

    [Fact]
    public void BinaryValuesParseCheckAndWriteBack()
    {
        string[] flags = { "Флаги", "vb", "r0 1111b", "default 101b" };
        ParameterInfo p = new ParameterInfo(flags);
        Assert.Equal("101b", p.Value.ToString());
        Assert.Equal("101b", p.Validate("101b"));
        short[] fromBinary = ((IModBusConvertible)p.Value).ToModBusRegisters();
        // Validate accepts binary, hex or decimal text and always answers in binary. 0x5 and 101b
        // give the same register, 5.
        Assert.Equal("101b", p.Validate("0x5"));
        Assert.Equal(fromBinary, ((IModBusConvertible)p.Value).ToModBusRegisters());
        Assert.Equal(new short[] { 5 }, fromBinary);
        Assert.Equal("1111b", p.Validate("15"));
        // 10000b is 16, which is above the 1111b maximum, and 2b contains a digit that is not
        // binary.
        Assert.StartsWith("Значение должно лежать в диапазоне", Assert.Throws<Exception>(() => p.Validate("10000b")).Message);
        Assert.Equal("Ошибка ввода", Assert.Throws<Exception>(() => p.Validate("2b")).Message);
        p.SetValue(3);
        Assert.Equal("11b", p.Value.ToString());

        ParameterInfo back = new ParameterInfo(new ParameterInfoExt(flags).ToResourceString(new Version(2, 0)).Split('\\'));
        Assert.IsType<Bin>(back.Value);
        Assert.Equal("101b", back.ValueDefault.ToString());
        // Written back and read again, the limits print in binary, so the minimum 0 shows as 0b.
        Assert.Equal("0b", back.MinValue.ToString());
        Assert.Equal("1111b", back.MaxValue.ToString());

        ParameterInfo list = new ParameterInfo(new[] { "Режим", "vb", "r1b \"Один\", 10b \"Два\"" });
        // A list of binary values still matches decimal input by value.
        Assert.Equal("10b", list.Validate("2"));
        Assert.Throws<Exception>(() => list.Validate("3"));
        Bin register = new Bin(0);
        // A register of -1 reads as 16 set bits, so the register is taken as unsigned.
        register.FromModBusRegisters(new short[] { -1 });
        Assert.Equal("1111111111111111b", register.ToString());
    }
}
