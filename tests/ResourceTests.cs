/*
 * Exercises the two resource stores end to end on real files in a per-test temporary folder.
 * ResourceIM is a key/value file whose values may carry backslash-separated format strings.
 * ResourceIMXml loads an XML resource and compiles it with its chain of parent files into
 * XmlDocumentCompile. The XML tests write parent files before loading the child, because a child's
 * parent element is resolved as a path relative to the child's own file. BaseXml and DeviceXml
 * form a two-level chain reused across tests, and ResourceImXmlCollection is checked for finding
 * compiled resources by Id and Version.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Library;
using Library.Type;
using Xunit;

// Binary and XML resource files.
public class ResourceTests : IDisposable
{
    /// <summary>
    /// Parent resource with Id 2587, version 1.0, three parameters and one item; A1.1 carries a
    /// type attribute and a unit element so the tests can see what a child override keeps.
    /// </summary>
    const string BaseXml =
        "<Resource><Name>Насос</Name><Id>2587</Id><Version>1.0</Version><Parameters><!-- базовые -->" +
        "<A1.1 type='d10'><description>Температура</description><unit>°C</unit></A1.1>" +
        "<A1.2><description>Режим</description></A1.2>" +
        "<A1.3 hide='true'><description>Адрес</description></A1.3>" +
        "</Parameters><Items><Item>1</Item></Items></Resource>";
    /// <summary>
    /// Child of base.rxml with one case of each merge directive: A1.1 overrides with an extra
    /// attribute and a new description, remove drops A1.2, an empty hide clears the inherited hide
    /// on A1.3, A1.4 is new, and add appends an Item.
    /// </summary>
    const string DeviceXml =
        "<Resource><parent>base.rxml</parent><Version>1.1</Version><Parameters><!-- свои -->" +
        "<A1.1 name='A1.1'><description>Температура воды</description></A1.1>" +
        "<A1.2 remove='true'/>" +
        "<A1.3 hide=''/>" +
        "<A1.4 type='t'><description>Время пуска</description></A1.4>" +
        "</Parameters><Items><Item add='true'>2</Item></Items></Resource>";

    /// <summary>
    /// xUnit builds a fresh class instance for each test, so every test gets its own directory,
    /// created by the constructor and deleted recursively with its contents by Dispose.
    /// </summary>
    readonly string _dir = Path.Combine(Path.GetTempPath(), "restest-" + Guid.NewGuid().ToString("N"));

    public ResourceTests()
    {
        Directory.CreateDirectory(_dir);
    }

    public void Dispose()
    {
        Directory.Delete(_dir, true);
    }

    string Write(string name, string text)
    {
        string path = Path.Combine(_dir, name);
        // Creating intermediate folders lets names such as sub/device.rxml work; the full path is
        // returned so callers can load the file directly.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void BinaryResourceFileStoresObjectsAndParameters()
    {
        string file = Path.Combine(_dir, "device.resources");
        ResourceIM res = new ResourceIM(file);
        res.SetObject("Name", "Насос");
        // The stored string is kept as is, and GetFormatString returns its backslash-separated
        // parts unchanged, as asserted below.
        res.SetObject("A1.1", "Температура\\vd10\\r-10 50\\default 20");
        res.SetObject("B2", "Режим\\vx\\default 3");
        // Setting an existing key overwrites it rather than adding a second entry, which is why
        // the enumerator later yields three entries, not four.
        res.SetObject("Name", "Насос 2");
        Assert.Equal("Насос 2", res.GetObject("Name"));
        Assert.Equal(new[] { "Температура", "vd10", "r-10 50", "default 20" }, res.GetFormatString("A1.1"));
        // With no raw value the default part gives 20,0; with raw 123 the d10 type divides by ten
        // to give 12,3. The comma in the expected text assumes a culture whose decimal separator
        // is a comma.
        Assert.Equal("20,0", res.GetParameter("A1.1").Value.ToString());
        Assert.Equal("12,3", res.GetParameter("A1.1", 123).Value.ToString());
        List<ParameterInfo> parameters = res.GetParameters();
        // Name, which has no format string, is not returned; only A1.1 and B2 appear. Descriptions
        // are sorted because the return order is not asserted.
        Assert.Equal(new[] { "Режим", "Температура" }, parameters.Select(p => p.Description).OrderBy(d => d));
        // A missing key throws KeyNotFoundException rather than returning null.
        Assert.Throws<KeyNotFoundException>(() => res.GetObject("Missing"));

        Hashtable all = new Hashtable();
        IDictionaryEnumerator e = res.Enumerator;
        while (e.MoveNext()) all.Add(e.Key, e.Value);
        Assert.Equal(3, all.Count);
        all.Remove("B2");
        all["C3"] = "Новый\\vt";
        // Assigning Enumerator replaces the whole content with the given entries, so B2 is gone
        // and C3 added; Close then writes the file, which the reopened instance confirms.
        res.Enumerator = all.GetEnumerator();
        res.Close();

        ResourceIM reopened = new ResourceIM(file);
        Assert.Equal("Насос 2", reopened.GetObject("Name"));
        Assert.Equal("Новый\\vt", reopened.GetObject("C3"));
        Assert.Throws<KeyNotFoundException>(() => reopened.GetObject("B2"));
        reopened.Close();
    }

    [Fact]
    public void DeviceNameComesFromResourceFileBesideTheProgram()
    {
        // GetDeviceName looks in a Resource folder beside the program file for a file named after
        // the id in hex, here 0x0A1B giving 0A1B.resx.
        Directory.CreateDirectory(Path.Combine(_dir, "Resource"));
        ResourceIM name = new ResourceIM(Path.Combine(_dir, "Resource", "0A1B.resx"));
        name.SetObject("Name", "Насос");
        name.Close();
        // The program path only supplies the folder; the program file itself is never created.
        string program = _dir + "\\Program.exe";
        Assert.Equal("Насос", ResourceIM.GetDeviceName(0x0A1B, program));
        Assert.Equal("Насос", ResourceIMXml.GetDeviceName(0x0A1B, program));
        // An id with no matching file yields null from both classes rather than an exception.
        Assert.Null(ResourceIM.GetDeviceName(0x0A1C, program));
        Assert.Null(ResourceIMXml.GetDeviceName(0x0A1C, program));
    }

    ResourceIMXml LoadDevice()
    {
        // The parent is written first so that loading device.rxml can resolve base.rxml.
        Write("base.rxml", BaseXml);
        ResourceIMXml res = new ResourceIMXml();
        res.ResourceImFromFile(Write("device.rxml", DeviceXml));
        return res;
    }

    [Fact]
    public void XmlResourceCompilesItsParentChain()
    {
        // Three levels: root.rxml is the parent of base.rxml, which is the parent of device.rxml,
        // so compilation must follow the chain more than one step.
        Write("root.rxml", "<Resource><Name>Корень</Name><Parameters><A0.1><description>Общий</description></A0.1></Parameters></Resource>");
        Write("base.rxml", BaseXml.Replace("<Name>", "<parent>root.rxml</parent><Name>"));
        ResourceIMXml res = new ResourceIMXml();
        res.ResourceImFromFile(Write("device.rxml", DeviceXml));
        XmlDocument compiled = res.XmlDocumentCompile;

        // Name comes from base because the child has none, Version 1.1 from the child overrides
        // base's 1.0, A0.1 reaches down from root, and A1.2 is dropped by remove.
        Assert.Equal("Насос", compiled.SelectSingleNode("/Resource/Name").InnerText);
        Assert.Equal("1.1", compiled.SelectSingleNode("/Resource/Version").InnerText);
        Assert.Equal(new[] { "A0.1", "A1.1", "A1.3", "A1.4" },
            compiled.SelectNodes("/Resource/Parameters/*").Cast<XmlNode>().Select(n => n.Name).OrderBy(n => n));
        // A1.1 is merged rather than replaced: type and unit survive from base, while the child
        // adds name and replaces description.
        XmlNode merged = compiled.SelectSingleNode("/Resource/Parameters/A1.1");
        Assert.Equal("d10", merged.Attributes["type"].Value);
        Assert.Equal("A1.1", merged.Attributes["name"].Value);
        Assert.Equal("Температура воды", merged.SelectSingleNode("description").InnerText);
        Assert.Equal("°C", merged.SelectSingleNode("unit").InnerText);
        // An empty hide value deletes the inherited attribute instead of setting it to empty.
        Assert.Null(compiled.SelectSingleNode("/Resource/Parameters/A1.3").Attributes["hide"]);
        // add='true' appends the child's Item after the parent's, giving 1 then 2.
        Assert.Equal(new[] { "1", "2" }, compiled.SelectNodes("/Resource/Items/Item").Cast<XmlNode>().Select(n => n.InnerText));

        // GetParameter takes an XPath into the compiled document and returns null both for a
        // removed node and for one that never existed.
        Assert.Equal("Температура воды", res.GetParameter("/Resource/Parameters/A1.1").Description);
        Assert.Equal("Общий", res.GetParameter("/Resource/Parameters/A0.1").Description);
        Assert.Null(res.GetParameter("/Resource/Parameters/A1.2"));
        Assert.Null(res.GetParameter("/Resource/Parameters/A9.9"));

        ResourceIMXml alone = new ResourceIMXml();
        // An empty parent element must mean no parent; running the load on a task with a
        // ten-second limit turns an endless loop into a test failure instead of a hang.
        Assert.True(Task.Run(() => alone.ResourceImFromFile(Write("alone.rxml", "<Resource><parent/><Name>Один</Name></Resource>"))).Wait(10000));
        Assert.Equal("Один", alone.XmlDocumentCompile.SelectSingleNode("/Resource/Name").InnerText);
    }

    [Fact]
    public void XmlResourceCompilesNodesWithIds()
    {
        Write("base.rxml", "<Resource><Items><Item id='1'>1</Item></Items><Modes><Mode id='auto'>Авто</Mode></Modes></Resource>");
        ResourceIMXml res = new ResourceIMXml();
        res.ResourceImFromFile(Write("device.rxml", "<Resource><parent>base.rxml</parent><Items><Item>2</Item></Items>" +
            "<Modes><Mode id='auto'>Автомат</Mode></Modes><G id='1'>x</G><G id='1'>y</G><G>z</G></Resource>"));
        XmlDocument compiled = res.XmlDocumentCompile;
        // The child's Item without id ends up after the parent's Item with id 1, while the Mode
        // with id auto is overwritten in place, so Modes holds only Автомат.
        Assert.Equal(new[] { "1", "2" }, compiled.SelectNodes("/Resource/Items/Item").Cast<XmlNode>().Select(n => n.InnerText));
        Assert.Equal("Автомат", compiled.SelectSingleNode("/Resource/Modes").InnerText);
        // Two G elements share id 1 and a third has none; only the survival of the id-less G is
        // pinned.
        Assert.NotNull(compiled.SelectSingleNode("/Resource/G[.='z']"));
    }

    [Fact]
    public void XmlResourceCompilesNewNodes()
    {
        Write("base.rxml", BaseXml);
        ResourceIMXml res = new ResourceIMXml();
        // new='true' replaces the inherited node wholesale, so base's type attribute and unit
        // element are gone and only the child's content remains.
        res.ResourceImFromFile(Write("device.rxml",
            "<Resource><parent>base.rxml</parent><Parameters><A1.1 new='true'><description>Заменён</description></A1.1></Parameters></Resource>"));
        XmlNode replaced = res.XmlDocumentCompile.SelectSingleNode("/Resource/Parameters/A1.1");
        Assert.Null(replaced.Attributes["type"]);
        Assert.Null(replaced.SelectSingleNode("unit"));
        Assert.Equal("Заменён", replaced.SelectSingleNode("description").InnerText);
    }

    [Fact]
    public void GetParametersLeavesOutWhatTheChildRemoves()
    {
        ResourceIMXml res = LoadDevice();
        List<ParameterInfo> parameters = res.GetParameters();
        // GetParameters lists exactly the compiled Parameters children, so removed A1.2 is absent
        // and new A1.4 present.
        Assert.Equal(new[] { "A1.1", "A1.3", "A1.4" }, parameters.Select(p => p.Key).OrderBy(k => k));
        Assert.Equal(
            res.XmlDocumentCompile.SelectNodes("/Resource/Parameters/*").Cast<XmlNode>().Select(n => n.Name).OrderBy(n => n),
            parameters.Select(p => p.Key).OrderBy(k => k));
        ParameterInfo overridden = parameters.Single(p => p.Key == "A1.1");
        Assert.Equal("Температура воды", overridden.Description);
        // Unit is expected to be null even though the compiled A1.1 keeps base's unit element;
        // A1.4's type t yields a Time value.
        Assert.Null(overridden.Unit);
        Assert.IsType<Time>(parameters.Single(p => p.Key == "A1.4").Value);
    }

    [Fact]
    public void SortParametersNodeOrdersHeaderAndParameters()
    {
        XmlDocument doc = new XmlDocument();
        // Parameters and header elements are deliberately out of order.
        doc.LoadXml("<Resource><Parameters><A1.10/><Extra/><B1.1/><A1.2/><X1 name='A0.5'/></Parameters>" +
                    "<Version>1.0</Version><Groups/><Name>Насос</Name></Resource>");
        string sorted = Path.Combine(_dir, "sorted.rxml");
        // SortParametersNode writes the sorted document to the given path, which is reloaded to
        // check what was saved.
        ResourceIMXml.SortParametersNode(doc, sorted);
        XmlDocument result = new XmlDocument();
        result.Load(sorted);
        Assert.Equal(new[] { "Name", "Version", "Parameters", "Groups" },
            result.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.Name));
        // Header order becomes Name, Version, Parameters, Groups. Extra comes first, X1 sorts by
        // its name attribute A0.5 ahead of A1.2, and A1.2 precedes A1.10, so the numeric parts
        // compare as numbers, not as text.
        Assert.Equal(new[] { "Extra", "X1", "A1.2", "A1.10", "B1.1" },
            result.SelectNodes("/Resource/Parameters/*").Cast<XmlNode>().Select(n => n.Name));
    }

    [Fact]
    public void TransferNodeCopiesEveryChildBetweenDocuments()
    {
        XmlDocument source = new XmlDocument();
        source.LoadXml("<Root><From><A>1</A><B>2</B><C/></From></Root>");
        XmlDocument dest = new XmlDocument();
        dest.LoadXml("<Root><To/></Root>");
        // The source node still has all three children afterwards, so TransferNode copies them
        // into the other document rather than moving them.
        ResourceIMXml.TransferNode(dest, dest.SelectSingleNode("/Root/To"), source.SelectSingleNode("/Root/From"));
        Assert.Equal("<To><A>1</A><B>2</B><C /></To>", dest.SelectSingleNode("/Root/To").OuterXml);
        Assert.Equal(3, source.SelectSingleNode("/Root/From").ChildNodes.Count);
    }

    [Fact]
    public void CollectionFindsResourcesByIdAndVersion()
    {
        Write("base.rxml", BaseXml);
        // The child now lives in sub, so its parent path climbs one folder.
        Write("sub/device.rxml", DeviceXml.Replace("base.rxml", "..\\base.rxml"));
        Write("sub/other.rxml", "<Resource><Id>16</Id><Version>2.0</Version><Parameters/></Resource>");
        // LoadCollection searches subfolders by default and finds all three files;
        // TopDirectoryOnly on the root sees only base.rxml, and in sub alone version 9.9 matches
        // nothing.
        ResourceImXmlCollection all = ResourceImXmlCollection.LoadCollection(_dir);
        Assert.Equal(3, all.Count);
        Assert.Single(ResourceImXmlCollection.LoadCollection(_dir, SearchOption.TopDirectoryOnly));
        Assert.Null(ResourceImXmlCollection.LoadCollection(Path.Combine(_dir, "sub"), SearchOption.TopDirectoryOnly).Find(2587, new Version(9, 9)).FirstOrDefault());

        // device.rxml has no Id of its own but inherits 2587 from base through compilation, so
        // both files match, and FindWithBiggestVersion keeps 1.1 over 1.0.
        Assert.Equal(2, all.Find(2587).Count);
        Assert.Equal("16", all.Find(16).Single().XmlDocumentCompile.SelectSingleNode("/Resource/Id").InnerText);
        Assert.EndsWith("base.rxml", all.Find(2587, new Version(1, 0)).Single().FileName);
        Assert.EndsWith("device.rxml", all.FindWithBiggestVersion(2587).Single().FileName);
        Assert.Empty(all.Find(7));

        // Ids written as 0x hex text are parsed as numbers, so 0x0A1B matches the integer id;
        // b.rxml at 1.2 beats a.rxml at 1.0, and c.rxml is alone with id 7.
        Write("hex/a.rxml", "<Resource><Id>0x0A1B</Id><Version>1.0</Version><Parameters/></Resource>");
        Write("hex/b.rxml", "<Resource><Id>0x0A1B</Id><Version>1.2</Version><Parameters/></Resource>");
        Write("hex/c.rxml", "<Resource><Id>7</Id><Version>3.0</Version><Parameters/></Resource>");
        ResourceImXmlCollection hex = ResourceImXmlCollection.LoadCollection(Path.Combine(_dir, "hex"));
        Assert.EndsWith("b.rxml", hex.FindWithBiggestVersion(0x0A1B).Single().FileName);
        Assert.EndsWith("c.rxml", hex.FindWithBiggestVersion(7).Single().FileName);
    }
}
