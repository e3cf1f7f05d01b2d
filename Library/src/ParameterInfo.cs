/*
 * Describes one parameter: its typed value, description, unit, limits or list of allowed values,
 * bit meanings, group name and numbers, and ModBus register placement. It is built either from an
 * XML element or from a string array whose first entry is the description and whose later entries
 * hold space-separated tokens. Both paths first choose a value object from Library.Type, then
 * clone it for the default, minimum, maximum and range entries and call Validate on each clone
 * with the text, so every limit has the value's own type. The string path runs ParameterInfoInit
 * with one regex per token kind, while the XML path switches on child element names. Afterwards,
 * Validate parses user input through the held value and CheckRange enforces the limits;
 * GetValueFromString turns hex, binary or decimal notation into integers for ids, addresses and
 * lengths.
 */
using System;
using System.Globalization;
using System.Xml;
using Library.Type;
using System.Text.RegularExpressions;

namespace Library
{
    /// <summary>
    /// Holds the metadata and current value of one parameter. The value, default, bounds and range
    /// items are objects of the same Library.Type class, and CheckRange compares them only through
    /// IComparable.
    /// </summary>
    [Serializable]
    public class ParameterInfo : IValidateInput
    {
        /// <summary>
        /// Parses the first number found in the text and returns null when nothing matches.
        /// Examples: "0x1F", "x1F" and "1Fh" give 31, "101b" gives 5, "25" gives 25, "-5" gives -5,
        /// and "zz" gives null.
        /// </summary>
        public static int? GetValueFromString(string value)
        {
            // Alternatives are tried left to right at each position. Hex takes digits after "0x"
            // or "x", or digits followed by "h". Bin takes 0/1 digits followed by "b". The
            // negative lookahead stops a decimal run that is directly followed by b, h or x, so
            // "101b" is not read as one hundred and one.
            Regex r = new Regex("(?<Hex>(?<=0x|x)[0-9a-fA-F]+|[0-9a-fA-F]+(?=h))|(?<Bin>[01]+(?=b))|(?<Dec>(?:-?(?:\\d|\\.|\\,)+)(?!b|h|x))");
            MatchCollection mc = r.Matches(value);
            // Only the first match counts, so in "12 0x20" the result is 12.
            if (mc.Count != 0 && mc[0].Success)
            {
                // Hex is checked first. Parsing uses HexNumber into Int32, so eight digits with
                // the top bit set come back negative; for example "FFFFFFFFh" gives -1.
                if (!string.IsNullOrEmpty(mc[0].Groups["Hex"].Value))
                {
                    return Int32.Parse(mc[0].Groups["Hex"].Value, NumberStyles.HexNumber);
                }
                if (!string.IsNullOrEmpty(mc[0].Groups["Dec"].Value))
                {
                    return Int32.Parse(mc[0].Groups["Dec"].Value);
                }
                if (!string.IsNullOrEmpty(mc[0].Groups["Bin"].Value))
                {
                    // Folds the bits from most significant to least significant. For "101": 0→1,
                    // then 1<<1=2, then 2<<1|1=5. More than 32 digits shift the early bits out.
                    int v = 0;
                    foreach (char bit in mc[0].Groups["Bin"].Value)
                    {
                        v = v << 1;
                        if (bit == '1') v |= 1;
                    }
                    return v;
                }
            }
            return null;
        }
        /// <summary>
        /// Set only by the XML constructor, where it takes the element name; the string-array path
        /// leaves it null.
        /// </summary>
        protected string _key;
        /// <summary>
        /// Set only by the XML constructor, from its "id" attribute.
        /// </summary>
        protected ushort? _id = null;
        /// <summary>
        /// Filled from category tokens. Unlike most of the other fields, entries from several
        /// strings accumulate here instead of replacing each other.
        /// </summary>
        protected CategoryCollection _category = null;
        protected string _unit = null;
        protected string _description;
        /// <summary>
        /// Bit-number/text pairs. The string path adds to this collection, while the XML path
        /// rebuilds it for each bitdescription element.
        /// </summary>
        protected BitDescriptionCollection _descriptionBit = null;
        /// <summary>
        /// List of allowed values. When it is non-null, CheckRange ignores _minValue and _maxValue.
        /// </summary>
        protected RangeItemCollection _rangeValue = null;
        /// <summary>
        /// Upper bound, as a clone of _value validated with the bound text. It is null when no
        /// bound was given or when the bound text failed validation.
        /// </summary>
        protected object _maxValue = null;
        protected object _minValue = null;
        /// <summary>
        /// Default as a clone of _value. The string-array constructor copies it back into _value,
        /// so the parameter starts at its default.
        /// </summary>
        protected object _valueDefault = null;
        protected Parameter _parametr;
        protected Butek.ModBus.Register _register = null;
        protected Butek.ModBus.Register _registerRf = null;
        /// <summary>
        /// The typed current value. Its class decides how every limit and default text is parsed,
        /// because each of those is a clone of it.
        /// </summary>
        protected object _value = default(Hex);
        protected bool _hide = false;
        public string Key
        {
            get
            {
                return _key;
            }
        }
        public ushort? Id
        {
            get
            {
                return _id;
            }
        }
        public string Unit
        {
            get
            {
                return _unit;
            }
        }
        public string Description
        {
            get
            { return _description; }
        }
        public bool Hide
        {
            get
            { return _hide; }
        }
        /// <summary>
        /// The setter demands the same runtime type as the value already held, so a Dec10 parameter
        /// cannot receive a Hex object. While _value is null, any type is accepted.
        /// </summary>
        public object Value
        {
            get { return _value; }
            set
            {
                if (_value != null && (_value.GetType() != value.GetType()))
                    throw new Exception("Тип не соотвествует заданному");
                _value = value;
            }
        }
        public Parameter Parametr
        {
            get { return _parametr; }
        }
        public Object MaxValue
        {
            get { return _maxValue; }
        }
        public Object MinValue
        {
            get { return _minValue; }
        }
        public Butek.ModBus.Register Register
        {
            get { return _register; }
        }
        public Butek.ModBus.Register RegisterRf
        {
            get { return _registerRf; }
        }
        public Object ValueDefault
        {
            get { return _valueDefault; }
        }
        /// <summary>
        /// Unlike the other metadata, this can be replaced from outside after construction.
        /// </summary>
        public CategoryCollection Category
        {
            set { _category = value; }
            get { return _category; }
        }
        public BitDescriptionCollection DescriptionBit
        {
            get { return _descriptionBit; }
        }
        public RangeItemCollection RangeValue
        {
            get { return _rangeValue; }
        }

        private long? GetValue(string value)
        {
            Regex r = new Regex("(?<Hex>(?<=0x|x)[0-9a-fA-F]+|[0-9a-fA-F]+(?=h))|(?<Bin>[01]+(?=b))|(?<Dec>(?:-?\\d+(?=\\b)))");
            MatchCollection mc = r.Matches(value);
            if (mc.Count != 0 && mc[0].Success)
            {
                if (!string.IsNullOrEmpty(mc[0].Groups["Hex"].Value))
                    return Int64.Parse(mc[0].Groups["Hex"].Value, NumberStyles.HexNumber);
                if (!string.IsNullOrEmpty(mc[0].Groups["Dec"].Value))
                    return Int64.Parse(mc[0].Groups["Dec"].Value);
                if (!string.IsNullOrEmpty(mc[0].Groups["Bin"].Value))
                {
                    int n = mc[0].Groups["Bin"].Value.Length;
                    long v = 0;
                    foreach (Char b in mc[0].Groups["Bin"].Value)
                    {
                        if (b == '1') v += 1L << (n - 1);
                        n--;
                    }
                    return v;
                }
            }
            return null;
        }
        /// <summary>
        /// Fills the fields from token strings. Entry 0 is the description. Every later entry is
        /// searched for each token kind in a fixed order: type, category, default, unit, name,
        /// range, hide, ModBus, ModBusRf, bit. The order matters because default and range parse
        /// their text with clones of whatever _value holds at that moment.
        /// </summary>
        private void ParameterInfoInit(string[] formatString)
        {
            _description = formatString[0];
            // Entries are scanned independently. For single-valued properties a later entry
            // overwrites what an earlier one set; null entries are skipped.
            for (int i = 1; i < formatString.Length; i++) if (formatString[i] != null)
            {
                Regex r;
                MatchCollection mc;
                // Type token: a "v" followed by letters or digits, standing alone between
                // whitespace or the string ends. For example " vd10 " captures "d10".
                r = new Regex("(?:^|\\s)v([a-z,A-z,0-9]+)(?:\\s|$)");
                mc = r.Matches(formatString[i]);
                if (mc.Count != 0)
                {
                    if (mc[0].Success)
                    {
                        try
                        {
                            // Maps the type code to a zero value object: "t" Time, "b" Bin, "x"
                            // Hex, "d1".."d1000" Dec variants, "byteext" ByteExt, "int" Int. The
                            // default branch covers every code not listed.
                            switch (mc[0].Groups[1].Value.ToLower())
                            {
                                case "t":
                                    _value = new Time(0);
                                    break;
                                case "b":
                                    _value = new Bin(0);
                                    break;
                                default:
                                    // Codes starting with 's' carry a size, so "vs16" becomes a
                                    // String with size 16. Any other unknown code falls back to
                                    // Hex.
                                    if (mc[0].Groups[1].Value.ToLower()[0] == 's')
                                    {
                                        _value = new Library.Type.String("", Int32.Parse(mc[0].Groups[1].Value.Substring(1)));
                                        break;
                                    }
                                    _value = new Hex(0);
                                    break;
                                case "x":
                                    _value = new Hex(0);
                                    break;
                                case "d1":
                                case "d10":
                                case "d100":
                                case "d1000":
                                    // Picks by the number after 'd': "d10" gives Dec10, while "d1"
                                    // reaches the inner default and gives Dec1.
                                    switch (UInt16.Parse(mc[0].Groups[1].Value.Substring(1)))
                                    {
                                        case 10:
                                            _value = new Dec10(0);
                                            break;
                                        case 100:
                                            _value = new Dec100(0);
                                            break;
                                        case 1000:
                                            _value = new Dec1000(0);
                                            break;
                                        default:
                                            _value = new Dec1(0);
                                            break;
                                    }
                                    break;
                                case "s":
                                    _value = new Library.Type.String("", Int32.Parse(mc[0].Groups[1].Value.Substring(1)));
                                    break;
                                case "byteext":
                                    _value = new ByteExt(0);
                                    break;
                                case "int":
                                    _value = new Int(0);
                                    break;
                            }
                        }
                        catch
                        {
                            // A code whose number fails to parse is only logged, and _value keeps
                            // what it held before.
                            Console.WriteLine(string.Format("{0}:Тип параметра задан не верно", this));
                        }
                    }
                }

                // Only the first type token is used; extra ones are just reported on the console.
                if (mc.Count > 1)
                {
                    Console.WriteLine(string.Format("Имеются дублирование свойст {2} в{0} ( {1} )", formatString[i], formatString[i], mc[0]));
                }
                // Category token, case-insensitive: category "A;B;". The quoted text must be made
                // of ';'-terminated pieces, otherwise the value group is empty.
                r = new Regex("(?i:category\\s+?\"(?<value>(?:(?:\\w|\\s|[/'()-])+[;])*)\")");
                mc = r.Matches(formatString[i]);
                if (mc.Count != 0)
                {
                    if (mc[0].Success)
                    {
                        if (_category == null)
                            _category = new CategoryCollection();
                        foreach (Match m in mc)
                        {
                            if (m.Groups["value"].Value.Length == 0) continue;
                            // Strips the final ';' and splits, so "A;B;" becomes { "A", "B" },
                            // which is passed to Add.
                            _category.Add(m.Groups["value"].Value.Remove(m.Groups["value"].Value.Length - 1, 1).Split(';'));
                        }
                    }
                }
                // Defaults need a value type that can be cloned and can parse text. With no type
                // token in this or an earlier entry, the initial default(Hex) decides.
                if (_value is ICloneable && _value is IValidateInput)
                {
                    // Accepts a bare number-like word (default 0x10, default 12:30) or a quoted
                    // text (default "abc").
                    r = new Regex("(?i:default\\s+((?<Value>[.0-9xXa-fA-F-hb:]+)|\"(?<Value>(.[^\"]+))\"))");
                    mc = r.Matches(formatString[i]);
                    if (mc.Count != 0 && mc[0].Success)
                    {
                        // Validate errors are not caught here, so a default the type rejects makes
                        // the constructor throw.
                        _valueDefault = ((ICloneable)_value).Clone();
                        ((IValidateInput)_valueDefault).Validate(mc[0].Groups["Value"].Value);
                    }
                    // More than one default in the same entry is only reported; the first one
                    // stays.
                    if (mc.Count > 1)
                    {
                        Console.WriteLine(string.Format("В ресурсной строке:"));
                        foreach (string s in formatString) Console.WriteLine(string.Format("{0}", s));
                        Console.WriteLine(string.Format("Имеются дублирование свойст ограничения:"));
                        foreach (Object o in mc) Console.WriteLine(string.Format("{0}", o));
                    }
                }
                // Unit token: a word starting with 'u', where the rest becomes the unit. For
                // example "u%" sets "%".
                r = new Regex("(?:^|\\s)(u)([^\\s]+)(?:\\s|$)");
                mc = r.Matches(formatString[i]);
                if (mc.Count != 0)
                {
                    if (mc[0].Success)
                    {
                        _unit = mc[0].Groups[2].Value;
                    }
                }
                // Duplicate units show a warning dialog, which blocks until the user dismisses it.
                if (mc.Count > 1)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("Имеются дублирование свойст {2} в{0} ( {1} )",
                            formatString[i], formatString[i], mc[0]), "", System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Warning);
                }
                // Name token: a group of letters followed by dotted numbers. For example "name
                // P12.3" gives GroupName "P" and ParameterNumber {12, 3}.
                r = new Regex("(?:^|\\s)(name)\\s+([A-Za-z]+)((?:[0-9]+\\.)*(?:[0-9])+)(?:\\s|$)");
                mc = r.Matches(formatString[i]);
                if (mc.Count != 0)
                {
                    if (mc[0].Success)
                    {
                        _parametr = new Parameter();
                        _parametr.GroupName = mc[0].Groups[2].Value;
                        r = new Regex("[0-9]+");
                        MatchCollection mcp = r.Matches(mc[0].Groups[3].Value);
                        // The array is sized to the number of digit runs, so "P7" gives a
                        // one-element array.
                        _parametr.ParameterNumber = new uint[mcp.Count];
                        int j = 0;
                        foreach (Match mp in mcp)
                        {
                            _parametr.ParameterNumber[j++] = uint.Parse(mp.Value);
                        }
                    }
                }
                if (mc.Count > 1)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("Имеются дублирование свойст {2} в{0} ( {1} )",
                            formatString[i], formatString[i], mc[0]), "", System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Warning);
                }
                // One range entry: a number-like value, optionally followed by a quoted
                // description, as in 1 "On".
                const string oneVal = @"(?<Value>[.0-9xXa-fA-F-hb:]+)(\s?""(?<Description>(\w|[,.()-]|\s)*)""){0,1}";
                // Range token starting with 'r'. ValueArray spans the whole token. Separator
                // records whitespace between two bare values or the commas of a list.
                r = new Regex("(?:^|\\s)(?:r)(?<ValueArray>" + oneVal + "(?:(?<Separator>\\s+(?=[.0-9xXa-fA-F-hb:]))*(?<ValueX>[.0-9xXa-fA-F-hb:]+|(?:\\s*(?<Separator>,)\\s*" + oneVal + ")*)))(?:|$)");
                mc = r.Matches(formatString[i]);
                if (mc.Count != 0 && mc[0].Success)
                {
                    // The last captured separator picks the form: a single space means bounds, a
                    // comma means a list, and anything else means one allowed value.
                    switch (mc[0].Groups["Separator"].Value)
                    {
                        // Bounds form: "r0 100" validates "0" into _minValue and "100" into
                        // _maxValue. A bound that fails is set to null and logged, and the other
                        // bound is kept.
                        case " ":
                            if (_value is ICloneable && _value is IValidateInput)
                            {
                                _maxValue = ((ICloneable)_value).Clone();
                                _minValue = ((ICloneable)_value).Clone();
                                try
                                {
                                    ((IValidateInput)_maxValue).Validate(mc[0].Groups["ValueX"].Value);
                                }
                                catch
                                {
                                    _maxValue = null;
                                    Console.WriteLine(string.Format("Не верно указана верхняя граница допустимого диапазона:"));
                                    foreach (string s in formatString) Console.WriteLine(string.Format("{0}", s));
                                }
                                try
                                {
                                    ((IValidateInput)_minValue).Validate(mc[0].Groups["Value"].Value);
                                }
                                catch
                                {
                                    _minValue = null;
                                    Console.WriteLine(string.Format("Не верно указана нижняя граница допустимого диапазона:"));
                                    foreach (string s in formatString) Console.WriteLine(string.Format("{0}", s));
                                }
                            }
                            break;
                        // List form: r1 "On", 2 "Off" produces two RangeItems. The oneVal regex is
                        // rerun over ValueArray to collect every entry in order.
                        case ",":
                            Object v;
                            if (_value is ICloneable && _value is IValidateInput)
                            {
                                r = new Regex(oneVal);
                                MatchCollection mcl = r.Matches(mc[0].Groups["ValueArray"].Value);
                                // The existing list is cleared rather than appended to, so the
                                // last range token wins.
                                if (_rangeValue == null) _rangeValue = new RangeItemCollection();
                                else _rangeValue.Clear();
                                foreach (Match m in mcl)
                                {
                                    v = ((ICloneable)_value).Clone();
                                    try
                                    {
                                        ((IValidateInput)v).Validate(m.Groups["Value"].Value);
                                    }
                                    catch
                                    {
                                        // An entry that fails to parse is still added, with a null
                                        // value and its description.
                                        v = null;
                                        Console.WriteLine(string.Format("Не верно указано значение допустимого диапазона**{0}**", formatString[i]));
                                    }
                                    _rangeValue.Add(new RangeItem(v, m.Groups["Description"].Value));
                                } // foreach(Match m in mcl)
                            } // if(_value is ICloneable && _value is IValidateInput)
                            break;
                        // Single-value form, such as r5 "Only": the range becomes a one-item list.
                        // If the value fails, the whole range is dropped.
                        default:
                            if (_value is ICloneable && _value is IValidateInput)
                            {
                                v = ((ICloneable)_value).Clone();
                                try
                                {
                                    ((IValidateInput)v).Validate(mc[0].Groups["Value"].Value);
                                    if (_rangeValue == null) _rangeValue = new RangeItemCollection();
                                    else _rangeValue.Clear();
                                    _rangeValue.Add(new RangeItem(v, mc[0].Groups["Description"].Value));
                                }
                                catch
                                {
                                    _rangeValue = null;
                                    Console.WriteLine(string.Format("Не верно указано значение допустимого диапазона**{0}**", formatString[i]));
                                }
                            }
                            break;

                    }
                }
                if (mc.Count > 1)
                {
                    Console.WriteLine(string.Format("В ресурсной строке:"));
                    foreach (string s in formatString) Console.WriteLine(string.Format("{0}", s));
                    Console.WriteLine(string.Format("Имеются дублирование свойст ограничения:"));
                    foreach (Object o in mc) Console.WriteLine(string.Format("{0}", o));
                }

                // Plain, case-sensitive substring search for "hide" anywhere in the entry.
                r = new Regex("hide");
                mc = r.Matches(formatString[i]);
                if (mc.Count != 0)
                {
                    if (mc[0].Success)
                        _hide = true;
                }
                if (mc.Count > 1)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("Имеются дублирование свойст {2} в{0} ( {1} )",
                            formatString[i], formatString[i], mc[0]), "", System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Warning);
                }
                // Case-insensitive ModBus token: ModBus [r|w|rw] address [length], for example
                // "ModBus rw 0x10 2". "ModBusRf" does not match here because "ModBus" must be
                // followed by whitespace.
                r = new Regex("(?i:ModBus(?:\\s+(?<attribute>r|rw|w))?\\s+(?<value>[0-9a-fA-Fxhb]+)(\\s+(?<length>[0-9a-fA-Fxhb]+))?)");
                mc = r.Matches(formatString[i]);
                if (mc.Count != 0 && mc[0].Success)
                {
                    // An address that does not parse as a number leaves the register unset.
                    int? val = GetValueFromString(mc[0].Groups["value"].Value);
                    if (val != null)
                    {
                        _register = new Butek.ModBus.Register();
                        // Narrowed to UInt16. Addresses above 65535 lose their high bits in an
                        // unchecked context.
                        _register.Address = (UInt16)val.Value;
                        // Register returns _register, so this sets the attribute on the object
                        // just created. Without an attribute, the Register's own default stays.
                        switch (mc[0].Groups["attribute"].Value)
                        {
                            case "r":
                            case "R":
                                Register.Attribute = Butek.ModBus.RegisterAtr.Read;
                                break;
                            case "w":
                            case "W":
                                Register.Attribute = Butek.ModBus.RegisterAtr.Write;
                                break;
                            case "rw":
                            case "RW":
                            case "Rw":
                            case "rW":
                                Register.Attribute = Butek.ModBus.RegisterAtr.Both;
                                break;
                        }
                        val = GetValueFromString(mc[0].Groups["length"].Value);
                        // An absent length group is an empty string, which parses to null, so the
                        // length becomes 1.
                        if (val != null) _register.Length = val.Value; else _register.Length = 1;
                    }
                }
                // Same grammar and rules as the ModBus token, but the result is stored in
                // _registerRf.
                r = new Regex("(?i:ModBusRf(?:\\s+(?<attribute>r|rw|w))?\\s+(?<value>[0-9a-fA-Fxhb]+)(\\s+(?<length>[0-9a-fA-Fxhb]+))?)");
                mc = r.Matches(formatString[i]);
                if (mc.Count != 0 && mc[0].Success)
                {
                    int? val = GetValueFromString(mc[0].Groups["value"].Value);
                    if (val != null)
                    {
                        _registerRf = new Butek.ModBus.Register();
                        _registerRf.Address = (UInt16)val.Value;
                        switch (mc[0].Groups["attribute"].Value)
                        {
                            case "r":
                            case "R":
                                _registerRf.Attribute = Butek.ModBus.RegisterAtr.Read;
                                break;
                            case "w":
                            case "W":
                                _registerRf.Attribute = Butek.ModBus.RegisterAtr.Write;
                                break;
                            case "rw":
                            case "RW":
                            case "Rw":
                            case "rW":
                                _registerRf.Attribute = Butek.ModBus.RegisterAtr.Both;
                                break;
                        }
                        val = GetValueFromString(mc[0].Groups["length"].Value);
                        if (val != null) _registerRf.Length = val.Value; else _registerRf.Length = 1;
                    }
                }
                // Bit token: bitN "text", for example bit3 "Overload". Every match in the entry is
                // added, and doubled quotes may appear inside the text.
                r = new Regex("(?:^|\\s)bit(?<number>[0-9]+)\\s+\"(?<value>(?:(?:[()!.,-:%']|\\w|\\s|\"\"))+)\"");
                mc = r.Matches(formatString[i]);
                foreach (Match m in mc)
                {
                    if (m.Success)
                    {
                        if (_descriptionBit == null)
                            _descriptionBit = new BitDescriptionCollection();
                        _descriptionBit.Add(new BitDescription() { BitNumber = Int32.Parse(m.Groups["number"].Value), Description = m.Groups["value"].Value });
                    }
                }
            }
        }
        /// <summary>
        /// Converts a raw number into the value's own class through that class's explicit
        /// conversion, after narrowing to 16 bits. If _value is none of the listed classes, o is
        /// left unchanged. The ifs are not exclusive, so when several match, the last assignment
        /// stands.
        /// </summary>
        private void SetObjectValue(ref object o, long? val)
        {

            if (_value is Hex) o = (Hex)(UInt16)val.Value;
            if (_value is Bin) o = (Bin)(UInt16?)val;
            if (_value is UDec) o = (UDec)(Int16)val.Value;
            if (_value is Dec) o = (Dec)(Int16)val.Value;
        }
        /// <summary>
        /// Stores a raw register number into the current value, keeping its class; for example
        /// 0x1234 on a Hex parameter becomes (Hex)0x1234.
        /// </summary>
        public void SetValue(long val)
        {
            SetObjectValue(ref _value, val);
        }

        /// <summary>
        /// Leaves every field at its initializer: no key, no limits, not hidden, _value
        /// default(Hex).
        /// </summary>
        public ParameterInfo()
        {
        }
        /// <summary>
        /// Builds from an XML element: the element name becomes Key, attributes give id, hide, name
        /// and type, and child elements give the rest.
        /// </summary>
        public ParameterInfo(XmlNode node)
        {
            _key = node.Name;
            // The cast from int? throws InvalidOperationException when the id text holds no
            // number.
            if (node.Attributes["id"] != null)
                _id = (UInt16)GetValueFromString(node.Attributes["id"].Value);
            // Only the presence of the attribute matters; hide="false" still hides.
            if (node.Attributes["hide"] != null)
                _hide = true;
            if (node.Attributes["name"] != null)
                _parametr = Parameter.Parse(node.Attributes["name"].Value);
            // A missing type attribute counts as "x", which reaches the default branch and yields
            // Hex.
            switch (node.Attributes["type"] == null ? "x" : node.Attributes["type"].Value.ToLower())
            {
                case "d1":
                case "d10":
                case "d100":
                case "d1000":
                    // "d1000" parses to 1000 and gives Dec1000; "d1" gives Dec1.
                    switch (UInt16.Parse(node.Attributes["type"].Value.Substring(1)))
                    {
                        case 10:
                            _value = new Dec10(0);
                            break;
                        case 100:
                            _value = new Dec100(0);
                            break;
                        case 1000:
                            _value = new Dec1000(0);
                            break;
                        default:
                            _value = new Dec1(0);
                            break;
                    }
                    break;
                case "t":
                    _value = new Time(0);
                    break;
                case "b":
                    _value = new Bin(0);
                    break;
                case "string":
                    // A missing size attribute means 10.
                    _value = new Library.Type.String("", Int32.Parse(node.Attributes["size"] == null ? "10" : node.Attributes["size"].Value));
                    break;
                case "byteext":
                    _value = new ByteExt(0);
                    break;
                case "int":
                    _value = new Int(0);
                    break;
                default:
                    _value = new Hex(0);
                    break;
            }


            // Children are handled in document order, and a repeated child replaces what an
            // earlier one set. Unknown names are ignored.
            foreach (XmlNode n in node.ChildNodes)
                switch (n.Name.ToLower())
                {
                    case "defaultvalue":
                        // The casts require the chosen class to implement ICloneable and
                        // IValidateInput; otherwise InvalidCastException is thrown. Validate
                        // errors are not caught and abort construction.
                        _valueDefault = ((ICloneable)_value).Clone();
                        ((IValidateInput)_valueDefault).Validate(n.InnerText);
                        break;
                    case "unit":
                        _unit = n.InnerText;
                        break;
                    case "maxvalue":
                        _maxValue = ((ICloneable)_value).Clone();
                        ((IValidateInput)_maxValue).Validate(n.InnerText);
                        break;
                    case "minvalue":
                        _minValue = ((ICloneable)_value).Clone();
                        ((IValidateInput)_minValue).Validate(n.InnerText);
                        break;
                    case "rangevalue":
                        if (_rangeValue == null) _rangeValue = new RangeItemCollection();
                        else _rangeValue.Clear();
                        // Each child element is one allowed value, taken from its inner text. Its
                        // "name" attribute, or an empty string, becomes the description.
                        foreach (XmlNode rValue in n.ChildNodes)
                        {
                            IValidateInput v = (IValidateInput)((ICloneable)_value).Clone();
                            v.Validate(rValue.InnerText);
                            _rangeValue.Add(new RangeItem(v, rValue.Attributes["name"] == null ? "" : rValue.Attributes["name"].Value));
                        }
                        break;
                    case "modbus":
                        // The inner text is the address, for example "0x20". The "access"
                        // attribute (r, w or rw, case-insensitive) sets the attribute, and the
                        // "length" attribute defaults to "1".
                        int? val = GetValueFromString(n.InnerText);
                        if (val == null) break;
                        _register = new Butek.ModBus.Register();
                        _register.Address = (UInt16)val.Value;
                        switch (n.Attributes["access"] == null ? "" : n.Attributes["access"].Value.ToLower())
                        {
                            case "r":
                                _register.Attribute = Butek.ModBus.RegisterAtr.Read;
                                break;
                            case "w":
                                _register.Attribute = Butek.ModBus.RegisterAtr.Write;
                                break;
                            case "rw":
                                _register.Attribute = Butek.ModBus.RegisterAtr.Both;
                                break;
                        }
                        val = GetValueFromString(n.Attributes["length"] == null ? "1" : n.Attributes["length"].Value);
                        if (val != null) _register.Length = val.Value; else _register.Length = 1;
                        break;
                    case "modbusrf":
                        // Same handling as modbus, stored in _registerRf. The val variable is the
                        // one declared in the modbus case, since cases share one scope.
                        val = GetValueFromString(n.InnerText);
                        if (val == null) break;
                        _registerRf = new Butek.ModBus.Register();
                        _registerRf.Address = (UInt16)val.Value;
                        switch (n.Attributes["access"] == null ? "" : n.Attributes["access"].Value.ToLower())
                        {
                            case "r":
                                _registerRf.Attribute = Butek.ModBus.RegisterAtr.Read;
                                break;
                            case "w":
                                _registerRf.Attribute = Butek.ModBus.RegisterAtr.Write;
                                break;
                            case "rw":
                                _registerRf.Attribute = Butek.ModBus.RegisterAtr.Both;
                                break;
                        }
                        val = GetValueFromString(n.Attributes["length"] == null ? "1" : n.Attributes["length"].Value);
                        if (val != null) _registerRf.Length = val.Value; else _registerRf.Length = 1;
                        break;
                    case "description":
                        _description = n.InnerText;
                        break;
                    case "bitdescription":
                        _descriptionBit = new BitDescriptionCollection();
                        foreach (XmlNode nb in n.ChildNodes)
                        {
                            // Only child elements named like "bit5" are kept, and the suffix is
                            // parsed with GetValueFromString, so "bit0x1F" also works. Names
                            // shorter than three characters make Substring throw.
                            if (nb.Name.Substring(0, 3) != "bit")
                                continue;
                            val = GetValueFromString(nb.Name.Substring(3, nb.Name.Length - 3));
                            if (val == null) continue;
                            _descriptionBit.Add(new BitDescription() { BitNumber = val.Value, Description = nb.InnerText });
                        }
                        break;
                }
        }
        /// <summary>
        /// After parsing, the value starts as a copy of the default when one was given; otherwise
        /// it keeps its zero value.
        /// </summary>
        public ParameterInfo(string[] formatString)
        {
            ParameterInfoInit(formatString);
            if (_value is ICloneable)
            {
                if (_valueDefault != null) _value = ((ICloneable)_valueDefault).Clone();
            }
        }
        /// <summary>
        /// Starts from one raw register word instead of the default. The ushort is reinterpreted as
        /// a short before FromModBusRegisters, so 0xFFFF arrives as -1.
        /// </summary>
        public ParameterInfo(string[] formatString, ushort value)
        {
            ParameterInfoInit(formatString);
            if (_value is IModBusConvertible) ((IModBusConvertible)_value).FromModBusRegisters(new short[] { (short)value });
        }
        /// <summary>
        /// Returns true or throws with a readable message. A list of allowed values takes priority
        /// over bounds. Values that are not IComparable always pass.
        /// </summary>
        public bool CheckRange()
        {
            if (_rangeValue == null)
            {
                // With both bounds set, for example 0..100, a value of 150 compares above the
                // maximum and the message names both ends.
                if (_minValue != null && _maxValue != null)
                {
                    if ((_value is IComparable && ((IComparable)_value).CompareTo(_minValue) < 0) || (_value is IComparable && ((IComparable)_value).CompareTo(_maxValue) > 0))
                        throw new Exception(string.Format("Значение должно лежать в диапазоне\n{0}..{1}", _minValue, _maxValue));
                }
                else
                {

                    // With only one bound set, only that side is checked.
                    if (_minValue != null)
                        if (_value is IComparable && ((IComparable)_value).CompareTo(_minValue) < 0)
                            throw new Exception(string.Format("Значение должно быть больше\n{0}", _minValue));
                    if (_maxValue != null)
                        if (_value is IComparable && ((IComparable)_value).CompareTo(_maxValue) > 0)
                            throw new Exception(string.Format("Значение должно быть меньше\n{0}", _maxValue));
                }
            }
            else
            {
                // Membership means CompareTo returns 0 against an item's value.
                bool found = false;
                foreach (RangeItem i in _rangeValue)
                {
                    if (_value is IComparable && (((IComparable)_value).CompareTo(i.Value) == 0))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    // Lists every allowed item, one per line, with no trailing newline.
                    string str = "";
                    int p = 0;
                    foreach (RangeItem i in _rangeValue)
                    {
                        str += i.ToString();
                        p++;
                        if (p != _rangeValue.Count) str += "\n";
                    }
                    throw new Exception(string.Format("Значение должно быть равно следующим значениям\n{0}", str));
                }
            }
            return true;
        }
        /// <summary>
        /// Parses user text through the current value's own Validate, then checks limits. Returns
        /// the string that Validate produced.
        /// </summary>
        public string Validate(string inputStr)
        {
            string str = "";
            if (_value is IValidateInput) str = ((IValidateInput)_value).Validate(inputStr);
            // The range check runs before the empty-result check, so an out-of-range value reports
            // its range even when the result is also empty.
            CheckRange();
            if (string.IsNullOrEmpty(str)) throw new Exception(string.Format("Введите значение"));
            return str;
        }



    }



}
