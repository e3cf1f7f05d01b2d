/*
 * Extends the parsed parameter description with settable metadata and writes it back out in two
 * forms: an XML element built on a caller's XmlDocument, and a single delimited resource string
 * whose layout depends on a format version. Both writers read the same backing fields that the
 * properties set, and most pieces appear only when their field is non-null or non-empty. Two
 * private helpers turn the runtime type of Value into the short type code each form uses. Neither
 * writer changes any field, so they can be called in any order and any number of times.
 */
using System.Xml;

namespace Library
{
    /// <summary>
    /// Parameter description with settable limits, range, registers, categories and bit texts,
    /// serializable to XML or to a resource string.
    /// </summary>
    public class ParameterInfoExt : ParameterInfo
    {
        /// <summary>
        /// Минимально-допустимое значение параметра
        /// </summary>
        public object MinValue
        {
            // In the resource string this limit is written only when MaxValue is also set and
            // RangeValue is null or empty.
            get { return _minValue; }
            set { _minValue = value; }
        }

        /// <summary>
        /// Указатель ключа
        /// </summary>
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        /// <summary>
        /// Идентефикатор параметра
        /// </summary>
        public ushort? Id
        {
            // When null, no id attribute is written to XML; when set it is written in hex, e.g.
            // 255 becomes "0xFF".
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Диапазон значений
        /// </summary>
        public RangeItemCollection RangeValue
        {
            // A non-empty range list takes precedence over MinValue/MaxValue in the resource
            // string.
            get { return (_rangeValue); }
            set { _rangeValue = value; }
        }

        /// <summary>
        /// Максимально-допустимое значение параметра
        /// </summary>
        public object MaxValue
        {
            get { return (_maxValue); }
            set { _maxValue = value; }
        }

        /// <summary>
        /// Значение параметра по умолчанию
        /// </summary>
        public object ValueDefault
        {
            get { return (_valueDefault); }
            set { _valueDefault = value; }
        }

        /// <summary>
        /// Значение параметра
        /// </summary>
        public object Value
        {
            // Only the runtime type of this value is serialized, as a type code; the value itself
            // is not written by either writer.
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// When true, XML gets hide="true" and the resource string gets a "hide" token.
        /// </summary>
        public bool Hide
        {
            get { return _hide; }
            set { _hide = value; }
        }

        /// <summary>
        /// Описание параметра
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Each entry becomes a bitN element in XML, or a bitN "text" token in the resource string,
        /// where N is its bit number.
        /// </summary>
        public BitDescriptionCollection DescriptionBit
        {
            get { return _descriptionBit; }
            set { _descriptionBit = value; }
        }

        /// <summary>
        /// Единица измерения
        /// </summary>
        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        /// <summary>
        /// Тип параметра
        /// </summary>
        public Parameter Parametr
        {
            get { return _parametr; }
            set { _parametr = value; }
        }

        /// <summary>
        /// Регистр
        /// </summary>
        public Butek.ModBus.Register Register
        {
            get { return (_register); }
            set { _register = value; }
        }

        /// <summary>
        /// Регистр
        /// </summary>
        public Butek.ModBus.Register RegisterRf
        {
            // Second register, written as the modbusrf element or the ModBusRf token in the same
            // layout as Register.
            get { return (_registerRf); }
            set { _registerRf = value; }
        }

        /// <summary>
        /// Категория
        /// </summary>
        public CategoryCollection Category
        {
            // Each entry is itself a sequence of strings, written as one category token in the
            // resource string; XML output does not include categories.
            get { return (_category); }
            set { _category = value; }
        }

        /// <summary>
        /// Hands the token array to the base ParameterInfo constructor; nothing here parses it
        /// further.
        /// </summary>
        public ParameterInfoExt(string[] str) : base(str)
        {
        }

        /// <summary>
        /// Maps the runtime type of _value to a type code with a "v" prefix, e.g. Type.Dec10 gives
        /// "vd10", a Type.String of Length 16 gives "vs16", a boxed int gives "vInt32". The null
        /// check can come after the type tests because "is" is false for null; null gives an empty
        /// code.
        /// </summary>
        private string ValueTypeToResourceString()
        {
            if (_value is Type.Hex) return "vx";
            if (_value is Type.Bin) return "vb";
            if (_value is Type.Dec1) return "vd1";
            if (_value is Type.Dec10) return "vd10";
            if (_value is Type.Dec100) return "vd100";
            if (_value is Type.Dec1000) return "vd1000";
            if (_value is Type.Time) return "vt";
            if (_value is Type.String) return "vs" + ((Type.String) _value).Length;
            if (_value == null) return "";
            return "v" + _value.GetType().Name;
        }

        /// <summary>
        /// Same mapping as the resource-string helper but without the "v" prefix; a Type.String
        /// yields its type name rather than a length, since the XML writer adds the length as a
        /// separate size attribute. Null yields null, which suppresses the type attribute.
        /// </summary>
        private string ValueTypeToResourceXmlString()
        {
            if (_value is Type.Hex) return "x";
            if (_value is Type.Bin) return "b";
            if (_value is Type.Dec1) return "d1";
            if (_value is Type.Dec10) return "d10";
            if (_value is Type.Dec100) return "d100";
            if (_value is Type.Dec1000) return "d1000";
            if (_value is Type.Time) return "t";
            if (_value == null) return null;
            return _value.GetType().Name;
        }

        /// <summary>
        /// Builds an element named by _key, so Key must be a valid XML name or CreateElement
        /// throws. Attributes come in the order id, hide, name, type, size; child elements in the
        /// order description, defaultValue, unit, maxValue, minValue, rangeValue, modbus, modbusrf,
        /// bitDescription. Values are written with plain ToString, so decimals keep the current
        /// culture's separator, unlike ToResourceString.
        /// </summary>
        public XmlNode ToResourceXmlNode(XmlDocument xmlDocument)
        {
            XmlNode nodeRoot = xmlDocument.CreateElement(_key);
            XmlNode xmlNodeItem;
            XmlAttribute xmlAttribute;

            if (_id != null)
            {
                xmlNodeItem = xmlDocument.CreateAttribute("id");
                xmlNodeItem.Value = "0x" + _id.Value.ToString("X");
                nodeRoot.Attributes.Append((XmlAttribute) xmlNodeItem);
            }

            if (!string.IsNullOrEmpty(_description))
            {
                xmlNodeItem = xmlDocument.CreateElement("description");
                xmlNodeItem.InnerText = _description;
                nodeRoot.AppendChild(xmlNodeItem);
            }

            if (_hide)
            {
                xmlNodeItem = xmlDocument.CreateAttribute("hide");
                xmlNodeItem.Value = "true";
                nodeRoot.Attributes.Append((XmlAttribute) xmlNodeItem);
            }

            if (_parametr != null)
            {
                xmlNodeItem = xmlDocument.CreateAttribute("name");
                xmlNodeItem.Value = _parametr.ToString();
                nodeRoot.Attributes.Append((XmlAttribute) xmlNodeItem);
            }

            // The type code is computed twice, once for the test and once for the value; both
            // calls give the same result because _value is not changed in between.
            if (!string.IsNullOrEmpty(ValueTypeToResourceXmlString()))
            {
                xmlNodeItem = xmlDocument.CreateAttribute("type");
                xmlNodeItem.Value = ValueTypeToResourceXmlString();
                nodeRoot.Attributes.Append((XmlAttribute) xmlNodeItem);

                if (_value is Type.String)
                {
                    xmlNodeItem = xmlDocument.CreateAttribute("size");
                    xmlNodeItem.Value = ((Type.String) _value).Length.ToString();
                    nodeRoot.Attributes.Append((XmlAttribute) xmlNodeItem);
                }
            }

            if (_valueDefault != null)
            {
                xmlNodeItem = xmlDocument.CreateElement("defaultValue");
                xmlNodeItem.InnerText = _valueDefault.ToString();
                nodeRoot.AppendChild(xmlNodeItem);
            }

            if (!string.IsNullOrEmpty(_unit))
            {
                xmlNodeItem = xmlDocument.CreateElement("unit");
                xmlNodeItem.InnerText = _unit;
                nodeRoot.AppendChild(xmlNodeItem);
            }

            if (_maxValue != null)
            {
                xmlNodeItem = xmlDocument.CreateElement("maxValue");
                xmlNodeItem.InnerText = _maxValue.ToString();
                nodeRoot.AppendChild(xmlNodeItem);
            }

            if (_minValue != null)
            {
                xmlNodeItem = xmlDocument.CreateElement("minValue");
                xmlNodeItem.InnerText = _minValue.ToString();
                nodeRoot.AppendChild(xmlNodeItem);
            }

            // An empty list writes no rangeValue element at all; each item becomes an item element
            // whose text is its value and whose optional name attribute is its description. An
            // item with a null Value throws NullReferenceException.
            if (_rangeValue != null && _rangeValue.Count != 0)
            {
                xmlNodeItem = xmlDocument.CreateElement("rangeValue");
                XmlNode xmlNodeItemRange;
                foreach (var rangeItem in _rangeValue)
                {
                    xmlNodeItemRange = xmlDocument.CreateElement("item");
                    if (!string.IsNullOrEmpty(rangeItem.Description))
                    {
                        xmlAttribute = xmlDocument.CreateAttribute("name");
                        xmlAttribute.Value = rangeItem.Description;
                        xmlNodeItemRange.Attributes.Append(xmlAttribute);
                    }
                    xmlNodeItemRange.InnerText = rangeItem.Value.ToString();
                    xmlNodeItem.AppendChild(xmlNodeItemRange);
                }
                nodeRoot.AppendChild(xmlNodeItem);
            }
            if (_register != null)
            {
                xmlNodeItem = xmlDocument.CreateElement("modbus");
                xmlAttribute = xmlDocument.CreateAttribute("access");
                // Read, Write and ReadWrite map to r, w and rw; any other Attribute value leaves
                // the access attribute with an empty value.
                switch (_register.Attribute)
                {
                    case Butek.ModBus.RegisterAtr.Read:
                        xmlAttribute.Value = "r";
                        break;
                    case Butek.ModBus.RegisterAtr.Write:
                        xmlAttribute.Value = "w";
                        break;
                    case Butek.ModBus.RegisterAtr.ReadWrite:
                        xmlAttribute.Value = "rw";
                        break;
                }
                xmlNodeItem.Attributes.Append(xmlAttribute);

                // A length of 1 is the default and is left out, so only multi-register entries
                // carry a length attribute.
                if (_register.Length > 1)
                {
                    xmlAttribute = xmlDocument.CreateAttribute("length");
                    xmlAttribute.Value = _register.Length.ToString();
                    xmlNodeItem.Attributes.Append(xmlAttribute);
                }

                xmlNodeItem.InnerText = _register.Address.ToString();
                nodeRoot.AppendChild(xmlNodeItem);
            }
            if (_registerRf != null)
            {
                xmlNodeItem = xmlDocument.CreateElement("modbusrf");
                xmlAttribute = xmlDocument.CreateAttribute("access");
                switch (_registerRf.Attribute)
                {
                    case Butek.ModBus.RegisterAtr.Read:
                        xmlAttribute.Value = "r";
                        break;
                    case Butek.ModBus.RegisterAtr.Write:
                        xmlAttribute.Value = "w";
                        break;
                    case Butek.ModBus.RegisterAtr.ReadWrite:
                        xmlAttribute.Value = "rw";
                        break;
                }
                xmlNodeItem.Attributes.Append(xmlAttribute);

                if (_registerRf.Length > 1)
                {
                    xmlAttribute = xmlDocument.CreateAttribute("length");
                    xmlAttribute.Value = _registerRf.Length.ToString();
                    xmlNodeItem.Attributes.Append(xmlAttribute);
                }

                xmlNodeItem.InnerText = _registerRf.Address.ToString();
                nodeRoot.AppendChild(xmlNodeItem);
            }

            // Unlike ToResourceString, bits with empty descriptions are still written here, as
            // empty bitN elements.
            if (_descriptionBit != null)
            {
                xmlNodeItem = xmlDocument.CreateElement("bitDescription");
                XmlNode xmlNodeItemBitDesc;
                foreach (var bitDescription in _descriptionBit)
                {
                    xmlNodeItemBitDesc = xmlDocument.CreateElement("bit" + bitDescription.BitNumber);
                    xmlNodeItemBitDesc.InnerText = bitDescription.Description;
                    xmlNodeItem.AppendChild(xmlNodeItemBitDesc);
                }
                nodeRoot.AppendChild(xmlNodeItem);
            }
            return nodeRoot;
        }

        /// <summary>
        /// Builds one line: description, a backslash, the type code, then tokens each preceded by
        /// the separator, which is a backslash before version 2.0 and a space from 2.0 on. The
        /// first backslash is fixed in both versions, so splitting on backslash always separates
        /// the description. Example for v2.0, description "Temp", Dec10 value, hidden, min 0, max
        /// 100: Temp\vd10 hide r0 100. Numbers have commas replaced by dots.
        /// </summary>
        public string ToResourceString(System.Version v)
        {
            string separator = @"\";
            if (v >= new System.Version(2, 0)) separator = " ";

            //описание параметра
            string s = "";
            // A null description still emits the backslash, so the line always starts with a
            // (possibly empty) description field.
            if (this._description != null)
                s = this._description + "\\";
            else s = "\\";

            //тип
            s += this.ValueTypeToResourceString();

            //флаг скрытия
            s += _hide ? separator + "hide" : "";

            //диапазон значений
            if (_rangeValue == null || _rangeValue.Count == 0)
            {
                // Min and max are written only as a pair; if either is null, no r token appears.
                if (this.MinValue != null && this.MaxValue != null)
                    s += separator + "r" + MinValue.ToString().Replace(',', '.') + " " + MaxValue.ToString().Replace(',', '.');
            }
            else
            {
                // Items are joined by ", " with optional quoted descriptions, e.g. values 0 "Off"
                // and 1 "On" give r0 "Off", 1 "On".
                s = s + separator + "r";
                bool b = true;
                foreach (var o in _rangeValue)
                {
                    if (!b) s += ", ";
                    s = s + o.Value.ToString().Replace(',', '.') + (string.IsNullOrEmpty(o.Description) ? "" : " \"" + o.Description + "\"");
                    b = false;
                }
            }

            //тип параметра
            if (_parametr != null)
            {
                s = s + separator + "name " + _parametr.ToString();
            }

            //регистр
            if (_register != null)
            {
                string atr = "";
                switch (_register.Attribute)
                {
                    case Butek.ModBus.RegisterAtr.Read:
                        atr = "r";
                        break;
                    case Butek.ModBus.RegisterAtr.ReadWrite:
                        atr = "rw";
                        break;
                    case Butek.ModBus.RegisterAtr.Write:
                        atr = "w";
                        break;

                }
                // Gives e.g. "ModBus rw 100" for a one-register entry and "ModBus rw 100 2" for a
                // two-register one.
                s = s + separator + "ModBus " + atr + " " + _register.Address +
                    (_register.Length == 1 ? "" : " " + _register.Length);
            }

            //доп регистр
            if (_registerRf != null)
            {
                string atr = "";
                switch (_registerRf.Attribute)
                {
                    case Butek.ModBus.RegisterAtr.Read:
                        atr = "r";
                        break;
                    case Butek.ModBus.RegisterAtr.ReadWrite:
                        atr = "rw";
                        break;
                    case Butek.ModBus.RegisterAtr.Write:
                        atr = "w";
                        break;

                }
                s = s + separator + "ModBusRf " + atr + " " + _registerRf.Address +
                    (_registerRf.Length == 1 ? "" : " " + _registerRf.Length);
            }

            //единица измерения
            if (!string.IsNullOrEmpty(_unit))
            {
                // The unit follows the "u" prefix with no space, e.g. unit "V" gives uV.
                s = s + separator + "u" + this._unit;
            }

            // значение по умолчанию
            if (_valueDefault != null)
            {
                s = s + separator + "default " + _valueDefault.ToString().Replace(',', '.');
            }

            //категория параметра
            if (_category != null)
            {
                // Each category produces its own token, with every string followed by a semicolon
                // inside the quotes, e.g. category "Main;Extra;".
                foreach (var t in _category)
                {
                    s = s + separator + "category \"";
                    foreach (var s1 in t)
                    {
                        s = s + s1 + ";";
                    }
                    s += "\"";
                }
            }

            if (DescriptionBit != null)
            {
                foreach (var item in DescriptionBit)
                {
                    // Bits with empty or null descriptions are skipped here.
                    if (!string.IsNullOrEmpty(item.Description))
                    {
                        s = s + separator + "bit" + item.BitNumber + " \"" + item.Description + "\"";
                    }
                }
            }
            return s;
        }
    }
}
