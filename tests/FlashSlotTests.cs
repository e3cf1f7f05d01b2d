/*
 * Builds synthetic flash-slot images with big-endian fields at fixed offsets and checks what
 * ArrayByteTOFlashStruct parses from them: header fields, journal counters, record arrays,
 * register groups and parts that depend on version. Parsed slots are saved with BinaryFormatter
 * and loaded back through DataImSerializationBinder, including under older type names. Single
 * journal records are also read from bytes and converted from their older structures.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Library;
using Library.DataIm;
using Xunit;

// The PDU's flash-slot image, saving and loading a slot, and journal records.
public class FlashSlotTests
{
    /// <summary>
    /// These helpers write big-endian, with the high word of a 32-bit value first, and Be reads a
    /// big-endian 16-bit value back.
    /// </summary>
    static void Put16(byte[] b, int at, int v) { b[at] = (byte)(v >> 8); b[at + 1] = (byte)v; }
    static void Put32(byte[] b, int at, uint v) { Put16(b, at, (int)(v >> 16)); Put16(b, at + 2, (int)v); }
    static short Be(byte[] b, int at) { return (short)(b[at] << 8 | b[at + 1]); }
    static readonly byte[] Date = { 0x15, 0x30, 0x25, 0x10, 0x24, 0x12 }; // 2024-12-25 10:15:30 in BCD

    /// <summary>
    /// Ties each register to the byte pair at at plus twice its index, so a record read from a
    /// shifted offset fails.
    /// </summary>
    static void AssertRegisters(short[] registers, byte[] image, int at)
    {
        for (int i = 0; i < registers.Length; i++)
            Assert.Equal(Be(image, at + 2 * i), registers[i]);
    }

    /// <summary>
    /// Bytes after the 200-byte header get the pattern i*31+7, so neighbouring offsets differ and a
    /// record read from the wrong place fails its check. The header is zeroed, and only the fields
    /// below are set in it.
    /// </summary>
    static byte[] Image(byte versionIm, byte pduMajor, byte pduMinor)
    {
        byte[] b = new byte[254000];
        for (int i = 0; i < b.Length; i++) b[i] = (byte)(i * 31 + 7);
        Array.Clear(b, 0, 200);
        Put16(b, 0, 0x0102);
        b[2] = versionIm;
        b[3] = 5;
        for (int i = 0; i < 6; i++) b[4 + i] = (byte)(i + 1);
        // Bytes 10 to 15 are the minute, second, day, hour, year and month fields. They hold 30 to
        // 35, so each offset can be told apart.
        for (int i = 10; i < 16; i++) b[i] = (byte)(i + 20);
        Put16(b, 16, -2);
        // Journal j, in the order emergency, command, change, diagnostic, recovery, problem, has
        // its current quantity and 32-bit total in a 6-byte step from 18. Its current record and
        // maximum are 16-bit arrays from 78 and 118. A total of 2 under a maximum of 500 gives two
        // records.
        for (int j = 0; j < 6; j++)
        {
            Put16(b, 18 + 6 * j, 40 + j);  // current quantity
            Put32(b, 20 + 6 * j, 2);       // total
            Put16(b, 78 + 2 * j, 60 + j);  // current record
            Put16(b, 118 + 2 * j, 500);    // max quantity
        }
        Put32(b, 56, 2);
        Put16(b, 130, 12);
        Put32(b, 198436, 2);
        Put16(b, 198506, 100);
        // These are the tech and emergency block registers and the value read as
        // SerialNumberClearIm; the six bytes at 144 are read as DateTimeClearIm.
        Put16(b, 138, 0x0506);
        Put16(b, 140, -3);
        Put16(b, 142, 0x1234);
        Array.Copy(Date, 0, b, 144, 6);
        // The PDU version is the major byte at 1397 and the minor byte at 1398.
        b[1397] = pduMajor;
        b[1398] = pduMinor;
        // Only the first change record gets a valid date and source 1. The second keeps pattern
        // bytes and is expected to read as a wrong date.
        Array.Copy(Date, 0, b, 176400 + 2, 6);
        Put16(b, 176400 + 8, 1);
        return b;
    }

    [Fact]
    public void SlotImageGivesHeaderJournalsAndGroups()
    {
        byte[] image = Image(12, 4, 6);
        PDUFlashSlot slot = new PDUFlashSlot();
        slot.ArrayByteTOFlashStruct(image);

        Assert.Equal(0x0102, slot.statusRegister);
        Assert.Equal(12, slot.numberVerIM);
        Assert.Equal(5, slot.addressModBusIM);
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, slot.numberIdIM);
        Assert.Equal(new byte[] { 30, 31, 32, 33, 34, 35 }, new[] { slot.minute, slot.second, slot.day, slot.hour, slot.year, slot.month });
        Assert.Equal(-2, slot.commandRegister);
        Assert.Equal(0x0506, slot.currentStatusTechRegisterBlock);
        Assert.Equal(-3, slot.currentStatusEmergencyRegisterBlock);
        Assert.Equal(new ushort[] { 40, 41, 42, 43, 44, 45 }, new[] { slot.currentQuantityOfEmergencyRecords, slot.currentQuantityOfCommandRecords,
            slot.currentQuantityOfChangeRecords, slot.currentQuantityOfDiagnosticRecords, slot.currentQuantityOfRecoveryRecords, slot.currentQuantityOfProblemRecords });
        Assert.Equal(new uint[] { 2, 2, 2, 2, 2, 2 }, new[] { slot.totalOfEmergencyRecords, slot.totalOfCommandRecords, slot.totalOfChangeRecords,
            slot.totalOfDiagnosticRecords, slot.totalOfRecoveryRecords, slot.totalOfProblemRecords });
        Assert.Equal(new ushort[] { 60, 61, 62, 63, 64, 65 }, new[] { slot.currentEmergencyRecord, slot.currentCommandRecord, slot.currentChangeRecord,
            slot.currentDiagnosticRecord, slot.currentRecoveryRecord, slot.currentProblemRecord });
        Assert.Equal(new ushort[] { 500, 500, 500, 500, 500, 500 }, new[] { slot.maxQuantityOfEmergencyRecords, slot.maxQuantityOfCommandRecords,
            slot.maxQuantityOfChangeRecords, slot.maxQuantityOfDiagnosticRecords, slot.maxQuantityOfRecoveryRecords, slot.maxQuantityOfProblemRecords });
        Assert.Equal(new Version(4, 6), slot.VersionPdu);
        Assert.Equal(image, slot.FlashBinData);

        Assert.Equal(2, slot.emrgencyRecords.Length);
        // Emergency records are 270 bytes each, starting at 1400. Each holds five pre-emergency
        // blocks of 20 registers at 40-byte steps, then 35 emergency registers at +200.
        for (int i = 0; i < 2; i++)
        {
            int at = 1400 + 270 * i;
            for (int k = 0; k < 5; k++)
                AssertRegisters(slot.emrgencyRecords[i].Preemergency[k].Registers, image, at + 40 * k);
            Assert.Equal(35, slot.emrgencyRecords[i].Emergency.Registers.Length);
            AssertRegisters(slot.emrgencyRecords[i].Emergency.Registers, image, at + 200);

            CommandRecord command = slot.commandRecords[i];
            // Command records are 16 bytes each from 136400: the tech register, 8 raw time bytes,
            // the parameter at +10 and its value at +12.
            at = 136400 + 16 * i;
            Assert.Equal((ushort)Be(image, at), command.techRegister);
            Assert.Equal(new ArraySegment<byte>(image, at + 2, 8), command.time);
            Assert.Equal((ushort)Be(image, at + 10), command.techParametr);
            Assert.Equal((ushort)Be(image, at + 12), command.techParametrValue);
            Assert.Null(command.IdCommand);

            // Change records are also 16 bytes each from 176400, with the parameter at +0 and the
            // new value at +10.
            at = 176400 + 16 * i;
            Assert.Equal((ushort)Be(image, at), slot.changeRecords[i].parameter);
            Assert.Equal((ushort)Be(image, at + 10), slot.changeRecords[i].newValueParameter);

            // Recovery records hold 110 registers each from 240800, monthly totals hold 250 from
            // 192400, and MSP events hold 23 from 199400.
            Assert.Equal(110, slot.recoveryRecords[i].Registers.Length);
            AssertRegisters(slot.recoveryRecords[i].Registers, image, 240800 + 220 * i);
            Assert.IsType<Library.DataImV5.TotalEmergencyMonthV5>(slot.TotalEmergencyMonths[i]);
            Assert.Equal(250, slot.TotalEmergencyMonths[i].Registers.Length);
            AssertRegisters(slot.TotalEmergencyMonths[i].Registers, image, 192400 + 500 * i);
            Assert.Equal(23, slot.EventMsps[i].Registers.Length);
            AssertRegisters(slot.EventMsps[i].Registers, image, 199400 + 46 * i);
        }
        Assert.Equal(new DateTime(2024, 12, 25, 10, 15, 30), slot.changeRecords[0].DateTime.DateTime);
        Assert.Equal((ushort)1, slot.changeRecords[0].Source);
        Assert.True(slot.changeRecords[1].DateTime.DateTimeWrong);
        Assert.Equal(2, slot.TotalEmergencyMonths.Length);
        Assert.Equal(2, slot.EventMsps.Length);

        // Groups B and D start at 200 and 400, and the 300-register group G starts at 600.
        AssertRegisters(slot.GroupB, image, 200);
        AssertRegisters(slot.GroupD, image, 400);
        Assert.Equal(300, slot.GroupG.Length);
        AssertRegisters(slot.GroupG, image, 600);
        Assert.Equal(0x1234, slot.SerialNumberClearIm);
        Assert.Equal(new DateTime(2024, 12, 25, 10, 15, 30), slot.DateTimeClearIm.DateTime);
    }

    [Fact]
    public void SlotImageKeepsToTheMaximumAndToTheVersions()
    {
        // PDU version 255.255 reads as 3.0, which leaves the version-dependent parts null or zero.
        // The command journal's total is raised to 7 and its maximum cut to 3, so the record count
        // is capped at the maximum.
        byte[] image = Image(12, 255, 255);
        Put32(image, 26, 7);
        Put16(image, 120, 3);
        PDUFlashSlot slot = new PDUFlashSlot();
        slot.ArrayByteTOFlashStruct(image);
        Assert.Equal(3, slot.commandRecords.Length);
        Assert.Equal(new Version(3, 0), slot.VersionPdu);
        Assert.Null(slot.TotalEmergencyMonths);
        Assert.Null(slot.EventMsps);
        Assert.Null(slot.GroupB);
        Assert.Equal(0, slot.SerialNumberClearIm);
        Assert.Null(slot.DateTimeClearIm);

        slot = new PDUFlashSlot();
        // IM version 10 with PDU 4.0 keeps the monthly totals and the serial number but drops
        // group B and the MSP events, so each part has its own version condition.
        slot.ArrayByteTOFlashStruct(Image(10, 4, 0));
        Assert.Null(slot.GroupB);
        Assert.Equal(2, slot.TotalEmergencyMonths.Length);
        Assert.Null(slot.EventMsps);
        Assert.Equal(0x1234, slot.SerialNumberClearIm);
    }

    static byte[] Save(object o, SerializationBinder binder = null)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            new BinaryFormatter { Binder = binder }.Serialize(stream, o);
            return stream.ToArray();
        }
    }

    /// <summary>
    /// Loading always uses DataImSerializationBinder, so type names written differently still
    /// resolve to the current types.
    /// </summary>
    static object Load(byte[] data)
    {
        using (MemoryStream stream = new MemoryStream(data))
            return new BinaryFormatter { Binder = new DataImSerializationBinder() }.Deserialize(stream);
    }

    [Fact]
    public void SavedSlotLoadsBackWhole()
    {
        PDUFlashSlot slot = new PDUFlashSlot();
        slot.ArrayByteTOFlashStruct(Image(12, 4, 6));
        byte[] saved = Save(slot);
        PDUFlashSlot loaded = (PDUFlashSlot)Load(saved);

        Assert.Equal(new Version(5, 6, 0, 0), loaded.Version);
        Assert.Equal(new Version(4, 6), loaded.VersionPdu);
        Assert.Equal(slot.FlashBinData, loaded.FlashBinData);
        Assert.Equal(slot.GroupG, loaded.GroupG);
        Assert.Equal(slot.TotalEmergencyMonths[1].Registers, loaded.TotalEmergencyMonths[1].Registers);
        Assert.Equal(slot.EventMsps[1].Registers, loaded.EventMsps[1].Registers);
        Assert.Equal(slot.emrgencyRecords[1].Emergency.Registers, loaded.emrgencyRecords[1].Emergency.Registers);
        Assert.Equal(slot.DateTimeClearIm.DateTime, loaded.DateTimeClearIm.DateTime);
        Assert.Equal(saved, Save(loaded));
    }

    // Writes record types under the names that older builds gave them.
    class OldNames : SerializationBinder
    {
        /// <summary>
        /// Types from Library.DataIm, and PDUFlashSlot itself, are written as PDU_01 plus the class
        /// name with no assembly. Other types get null, which keeps their usual name.
        /// </summary>
        public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            assemblyName = null;
            typeName = serializedType.Namespace == "Library.DataIm" || serializedType == typeof(PDUFlashSlot) ? "PDU_01." + serializedType.Name : null;
        }

        public override Type BindToType(string assemblyName, string typeName) { return null; }
    }

    [Fact]
    public void SlotSavedUnderOlderTypeNamesLoads()
    {
        PDUFlashSlot slot = new PDUFlashSlot();
        slot.ArrayByteTOFlashStruct(Image(12, 3, 2));
        byte[] old = Save(slot, new OldNames());
        // Without the binder the formatter cannot resolve the PDU_01 names and throws.
        Assert.Throws<SerializationException>(() => new BinaryFormatter().Deserialize(new MemoryStream(old)));
        PDUFlashSlot loaded = (PDUFlashSlot)Load(old);
        Assert.Equal(slot.changeRecords[0].DateTime.DateTime, loaded.changeRecords[0].DateTime.DateTime);
        Assert.Equal(slot.emrgencyRecords[1].Preemergency[4].Registers, loaded.emrgencyRecords[1].Preemergency[4].Registers);
        Assert.Equal(slot.GroupB, loaded.GroupB);
        Assert.Equal(slot.GroupG, loaded.GroupG);
    }

    /// <summary>
    /// A minimal UserSerialize subclass whose serialization constructor forwards to the base, used
    /// to see the version stamp that a copy receives.
    /// </summary>
    [Serializable]
    class Stamped : UserSerialize
    {
        public Stamped() { }
        protected Stamped(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Fact]
    public void CopiesKeepTheirContentAndVersionStamp()
    {
        ParameterInfo info = new ParameterInfo(new[] { "Температура", "vd10", "r0 50", "default 20.5", "ModBus rw 16" });
        ParameterInfo copy = (ParameterInfo)Utils.CopyObject(info);
        Assert.NotSame(info, copy);
        Assert.Equal("20,5", copy.Value.ToString());
        Assert.Equal(16, copy.Register.Address);
        Assert.Null(Utils.CopyObject(null));

        // The copy's Version is the version of the assembly that defines the type, which here is
        // the test assembly.
        Stamped stamped = (Stamped)Utils.CopyObject(new Stamped());
        Assert.Equal(typeof(Stamped).Assembly.GetName().Version, stamped.Version);
    }

    [Fact]
    public void JournalRecordsDeserializeAndConvert()
    {
        // Two filler bytes come first so that offset 2 is exercised. They are followed by 0x0102,
        // the BCD date, 0x0002, 0x0007 and two zero bytes.
        byte[] b = { 9, 9, 0x01, 0x02, 0x15, 0x30, 0x25, 0x10, 0x24, 0x12, 0x00, 0x02, 0x00, 0x07, 0, 0 };
        var change = new Library.StructDataIm.V1.ChangeRecord();
        // Deserialize returns the offset just past the record, not its length: the 12-byte change
        // record read from offset 2 returns 14.
        Assert.Equal(14, change.Deserialize(b, 2, null, null));
        Assert.Equal(0x0102, change.Parameter);
        Assert.Equal(new DateTime(2024, 12, 25, 10, 15, 30), change.DateTime.DateTime);
        Assert.Equal((ushort)2, change.Source);
        Assert.Equal(7, change.NewValueParameter);

        var command = new Library.StructDataIm.V1.CommandRecord();
        // The 8 time bytes include the 0x0002 that StopCode also reports. That puts the parameter
        // at 7 and takes its value from the zero tail, ending at 16.
        Assert.Equal(16, command.Deserialize(b, 2, null, null));
        Assert.Equal(0x0102, command.TechRegister);
        Assert.Equal(new byte[] { 0x15, 0x30, 0x25, 0x10, 0x24, 0x12, 0x00, 0x02 }, command.Time);
        Assert.Equal((ushort)2, command.StopCode);
        Assert.Equal(7, command.TechParametr);
        Assert.Equal(0, command.TechParametrValue);

        ChangeRecord oldChange = new ChangeRecord();
        Assert.Equal(14, oldChange.FillRecord(b, 2, new Version(12, 0)));
        var converted = Library.StructDataIm.V1.ChangeRecord.ConvertFromOldStruct(oldChange);
        Assert.Equal(change.DateTime, converted.DateTime);
        Assert.Equal(change.Source, converted.Source);
        Assert.Equal(change.Parameter, converted.Parameter);
        Assert.Equal(change.NewValueParameter, converted.NewValueParameter);

        CommandRecord oldCommand = new CommandRecord();
        // Read from offset 0, the older layout puts the two 9s in the tech register, the next 8
        // bytes in the time, then 2 and 7 as parameter and value.
        oldCommand.FillRecord(b, 0, new Version(12, 0));
        var convertedCommand = Library.StructDataIm.V1.CommandRecord.ConvertFromOldStruct(oldCommand);
        Assert.Equal(0x0909, convertedCommand.TechRegister);
        Assert.Equal(2, convertedCommand.TechParametr);
        Assert.Equal(7, convertedCommand.TechParametrValue);
        Assert.Equal(new byte[] { 0x01, 0x02, 0x15, 0x30, 0x25, 0x10, 0x24, 0x12 }, convertedCommand.Time);
        Assert.Null(convertedCommand.IdCommand);

        // Each byte equals its index, so register i is the byte pair at offset+2i. Both state
        // types read 20 registers: from 2 they end at 42 with 0x2829, and from 0 they end at 40
        // with 0x2627.
        byte[] states = new byte[44];
        for (int i = 0; i < states.Length; i++) states[i] = (byte)i;
        var pmu = new Library.StructDataIm.V5_1.ChangeStatePmu();
        Assert.Equal(42, pmu.Deserialize(states, 2, null, null));
        Assert.Equal(0x0203, pmu.Registers[0]);
        Assert.Equal(0x2829, pmu.Registers[19]);
        var di = new Library.StructDataIm.V5_1.ChangeStateDi();
        Assert.Equal(40, di.Deserialize(states, 0, null, null));
        Assert.Equal(0x2627, di.Registers[19]);
    }
}
