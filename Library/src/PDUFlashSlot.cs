/*
 * Decodes one slot image of non-volatile flash into header counters, 16-bit register groups and
 * typed record arrays, and carries that decoded state through custom serialization.
 * ArrayByteTOFlashStruct is the entry point for raw bytes. It keeps a copy of the image, reads
 * fields at the offsets in SlotOffsetMap, derives a layout version from bytes 1397–1398 and uses
 * it to decide which optional regions to decode. GetObjectData writes every field under string
 * keys together with the writing assembly's version. The protected constructor reads them back and
 * uses that stored version to skip keys that older streams lack.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Library.DataIm;

namespace Library
{
    /// <summary>
    /// Because the class implements ISerializable, formatters call GetObjectData to write and the
    /// protected (SerializationInfo, StreamingContext) constructor to read, so the key names in
    /// both must stay in step.
    /// </summary>
    [Serializable()]
    public class PDUFlashSlot: ISerializable
    {
        /// <summary>
        /// Filled with six bytes copied from offset 4. Its initializer also gives the deserializing
        /// constructor a non-null array for numberIdIM.GetType().
        /// </summary>
        public byte[] numberIdIM = new byte[6]; // ID ИМ (для пультов 6 байт)
        public byte addressModBusIM;  // Адрес МВ на шине Modbus1 (резерв)
        public short commandRegister; // Регистр команд (запись) Ô67Ô7Å
        public byte day;             // День
        public byte hour;            // Час
        /// <summary>
        /// These four arrays start as 500 null entries, and both ArrayByteTOFlashStruct and the
        /// deserializing constructor replace them. The initializers still matter, because the
        /// constructor asks each array for its type before assigning it.
        /// </summary>
        public DataIm.EmergencyRecord[] emrgencyRecords = new DataIm.EmergencyRecord[500];
        public DataIm.CommandRecord[] commandRecords = new DataIm.CommandRecord[500];
        public DataIm.RecoveryRecord[] recoveryRecords = new DataIm.RecoveryRecord[500];
        public DataIm.ChangeRecord[] changeRecords = new DataIm.ChangeRecord[500];
        public ushort currentChangeRecord;             // Текущая запись в группе записей об изменении ОКН
        public ushort currentCommandRecord;            // Текущая запись в группе записей о командах
        public ushort currentDiagnosticRecord;         // Текущая запись в группе записей о диагностике
        public ushort currentEmergencyRecord;          // Текущая запись в массиве записей об аварии
        public ushort currentProblemRecord;            // Текущая запись в группе записей об отказах
        public ushort currentQuantityOfChangeRecords;         // Текущее количество записей об изменении ОКН
        public ushort currentQuantityOfCommandRecords;        // Текущее количество записей о командах
        public ushort currentQuantityOfDiagnosticRecords;     // Текущее количество записей о диагностике
        public ushort currentQuantityOfEmergencyRecords;      // Текущее количество записей об аварии
        public ushort currentQuantityOfProblemRecords;        // Текущее количество записей об отказах
        public ushort currentQuantityOfRecoveryRecords;       // Текущее количество записей о восстановлениях
        public ushort currentRecoveryRecord;           // Текущая запись в группе записей о восстановлениях
        public short currentStatusEmergencyRegisterBlock; // Текущий регистр блокировок аварийных состояний ОКН (чтение-запись) 
        public short currentStatusTechRegisterBlock;      // Текущий регистр блокировок технологических состояний ОКН (чтение-запись)
        public ushort maxQuantityOfChangeRecords;      // макс количество записей об изменении ОКН
        public ushort maxQuantityOfCommandRecords;     // макс количество записей о командах ОКН
        public ushort maxQuantityOfDiagnosticRecords;  // макс количество записей о диагностике ОКН
        public ushort maxQuantityOfEmergencyRecords;   // макс количество записей об аварии ОКН
        public ushort maxQuantityOfProblemRecords;     // макс количество записей об отказах ОКН
        public ushort maxQuantityOfRecoveryRecords;    // макс количество записей о восстановлениях ОКН
        public byte minute;                          // Минуты
        public byte month;                           // Месяцы
        public byte numberVerIM;        // Номер версии протокола ИМ Число (0...255), младший байт первого регистра в посылке.
        public byte second;                          // Секундa
        public byte slotNotEmpty;   // Слот непустой
        public short statusRegister;    // Флаг обнаружения ошибки CRC (контроля целостности посылки): одна из двух возможных причин отображается в регистре состояния. 
        public uint totalOfChangeRecords;              // Общее количество записей об изменении ОКН
        public uint totalOfCommandRecords;             // Общее количество записей о командах ОКН
        public uint totalOfDiagnosticRecords;          // Общее количество записей о диагностике ОКН
        public uint totalOfEmergencyRecords;           // Общее количество записей об аварии ОКН
        public uint totalOfProblemRecords;             // Общее количество записей об отказах ОКН
        public uint totalOfRecoveryRecords;            // Общее количество записей о восстановлениях ОКН
        public byte year;                            // Год
        protected DateTimeIm _dateTimeClearIm;
        /// <summary>
        /// Holds a full copy of the last buffer passed to ArrayByteTOFlashStruct. After
        /// deserialization it may be null.
        /// </summary>
        protected byte[] _flashBinData; // Образ энергонезависимой флэш-памяти МВ Число (0...255), 
        // начиная с младшего байта регистра 0. Отображать посылкой 20Ä7 с адреса 0, через 500 байт.
        protected ushort _serialNumberClearIm;
        protected Version _versionPdu;
        /// <summary>
        /// This runs in both constructors, taking the version from the calling assembly's file. The
        /// deserializing constructor then overwrites it with the stored value, and GetObjectData
        /// replaces it with the defining assembly's version.
        /// </summary>
        private Version _version = AssemblyName.GetAssemblyName(Assembly.GetCallingAssembly().Location).Version;
        

        /// <summary>
        /// Stays null until a buffer with a layout of 3.2 or later is decoded, or a stream that
        /// passes the 5.5 gate is read.
        /// </summary>
        public DateTimeIm DateTimeClearIm
        {
            get { return _dateTimeClearIm; }
        }
        /// <summary>
        /// Byte offsets inside a slot image for header fields, plus region starts, element counts
        /// and slot base addresses, converted to uint or int at each use. Header fields sit their
        /// own sizes apart: the ushort at 18 occupies 18–19, the uint total at 20 occupies 20–23,
        /// and the next counter starts at 24.
        /// </summary>
        [Serializable()]
        public enum SlotOffsetMap : uint
        {
            statusRegister = 0,
            numberVerIM = 2,
            addressModBusIM = 3,
            numberIdIM = 4,
            minute = 10,
            second = 11,
            day = 12,
            hour = 13,
            year = 14,
            month = 15,
            commandRegister = 16,
            currentQuantityOfEmergencyRecords = 18,
            totalOfEmergencyRecords = 20,
            currentQuantityOfCommandRecords = 24,
            totalOfCommandRecords = 26,
            currentQuantityOfChangeRecords = 30,
            totalOfChangeRecords = 32,
            currentQuantityOfDiagnosticRecords = 36,
            totalOfDiagnosticRecords = 38,
            currentQuantityOfRecoveryRecords = 42,
            totalOfRecoveryRecords = 44,
            currentQuantityOfProblemRecords = 48,
            totalOfProblemRecords = 50,
            CurrentQuantityOfTotalEmergencyRecords = 54,
            TotalOfTotalEmergencyRecords = 56,

            /// <summary>
            /// These event counters lie far past the header, inside the data area, and only
            /// DownloadEventMsp reads them.
            /// </summary>
            CurrentQuantityOfEventMspRecords = 198434,
            TotalOfEventMspRecords = 198436,




            currentEmergencyRecord = 78,
            currentCommandRecord = 80,
            currentChangeRecord = 82,
            currentDiagnosticRecord = 84,
            currentRecoveryRecord = 86,
            currentProblemRecord = 88,
            maxQuantityOfEmergencyRecords = 118,
            maxQuantityOfCommandRecords = 120,
            maxQuantityOfChangeRecords = 122,
            maxQuantityOfDiagnosticRecords = 124,
            maxQuantityOfRecoveryRecords = 126,
            maxQuantityOfProblemRecords = 128,
            MaxQuantityOfTotalEmergencyRecords = 130,
            MaxQuantityOfEventMspRecords = 198506,


            currentStatusTechRegisterBlock = 138,
            currentStatusEmergencyRegisterBlock = 140,

            //group registers
            GroupB = 200,
            GroupD = 400,
            GroupG = 600,

            /// <summary>
            /// The sizes count 16-bit registers, so the three groups lie back to back: GroupB
            /// covers bytes 200–399, GroupD 400–599 and GroupG 600–1199 (300 × 2 bytes).
            /// </summary>
            GroupBSize = 100,
            GroupDSize = 100,
            GroupGSize = 300,
            /// <summary>
            /// Emergency records start at byte 1400. Later regions begin at literal offsets in
            /// ArrayByteTOFlashStruct: 136400, 176400, 192400, 199400 and 240800.
            /// </summary>
            EmergencyRecords = 1400,
            EmergencyRecordsSize = 270,
            
            /// <summary>
            /// Two single bytes, major then minor, decoded into _versionPdu.
            /// </summary>
            VersionPdu = 1397,
            slotNotEmpty = 1399,
            
            /// <summary>
            /// Slot bases step by 254000 bytes, and slots 5–8 repeat that step starting from
            /// 16777216 (2^24).
            /// </summary>
            slot1 = 0,
            slot2 = 254000,
            slot3 = 508000,
            slot4 = 762000,

            slot5 = 16777216,
            slot6 = 17031216,
            slot7 = 17285216,
            slot8 = 17539216
        }

        /// <summary>
        /// Leaves all fields at their initializers; ArrayByteTOFlashStruct fills them from raw
        /// bytes.
        /// </summary>
        public PDUFlashSlot()
        {
        }
        /// <summary>
        /// Restores the state that GetObjectData wrote. The stored _version decides which optional
        /// keys are read, and SerializationInfo.GetValue throws SerializationException for a key
        /// that is absent, so every gate must match the stream versions that carry the key.
        /// </summary>
        protected PDUFlashSlot(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The empty Version gives Version.GetType() a non-null target. If the read fails,
                // _version becomes null, and a null Version compares below every version, so each
                // Version gate further down is skipped.
                _version = new Version();
                _version = (Version)info.GetValue("_version", Version.GetType());
            }
            catch
            {
                _version = null;
            }
            // Header fields are read for every stream with no version check.
            statusRegister = info.GetInt16("statusRegister");
            numberVerIM = info.GetByte("numberVerIM");
            addressModBusIM = info.GetByte("addressModBusIM");
            numberIdIM = (byte[])info.GetValue("numberIdIM", numberIdIM.GetType());

            minute = info.GetByte("minute");
            second = info.GetByte("second");
            day = info.GetByte("day");
            hour = info.GetByte("hour");
            year = info.GetByte("year");
            month = info.GetByte("month");
            commandRegister = info.GetInt16("commandRegister");
            currentQuantityOfEmergencyRecords = info.GetUInt16("currentQuantityOfEmergencyRecords");
            totalOfEmergencyRecords = info.GetUInt32("totalOfEmergencyRecords");
            currentQuantityOfCommandRecords = info.GetUInt16("currentQuantityOfCommandRecords");
            totalOfCommandRecords = info.GetUInt32("totalOfCommandRecords");
            currentQuantityOfChangeRecords = info.GetUInt16("currentQuantityOfChangeRecords");
            totalOfChangeRecords = info.GetUInt32("totalOfChangeRecords");
            currentQuantityOfDiagnosticRecords = info.GetUInt16("currentQuantityOfDiagnosticRecords");
            totalOfDiagnosticRecords = info.GetUInt32("totalOfDiagnosticRecords");
            currentQuantityOfRecoveryRecords = info.GetUInt16("currentQuantityOfRecoveryRecords");
            totalOfRecoveryRecords = info.GetUInt32("totalOfRecoveryRecords");
            currentQuantityOfProblemRecords = info.GetUInt16("currentQuantityOfProblemRecords");
            totalOfProblemRecords = info.GetUInt32("totalOfProblemRecords");

            currentEmergencyRecord = info.GetUInt16("currentEmergencyRecord");
            currentCommandRecord = info.GetUInt16("currentCommandRecord");
            currentChangeRecord = info.GetUInt16("currentChangeRecord");
            currentDiagnosticRecord = info.GetUInt16("currentDiagnosticRecord");
            currentRecoveryRecord = info.GetUInt16("currentRecoveryRecord");
            currentProblemRecord = info.GetUInt16("currentProblemRecord");

            maxQuantityOfEmergencyRecords = info.GetUInt16("maxQuantityOfEmergencyRecords");
            maxQuantityOfCommandRecords = info.GetUInt16("maxQuantityOfCommandRecords");
            maxQuantityOfChangeRecords = info.GetUInt16("maxQuantityOfChangeRecords");
            maxQuantityOfDiagnosticRecords = info.GetUInt16("maxQuantityOfDiagnosticRecords");
            maxQuantityOfRecoveryRecords = info.GetUInt16("maxQuantityOfRecoveryRecords");
            maxQuantityOfProblemRecords = info.GetUInt16("maxQuantityOfProblemRecords");
            currentStatusTechRegisterBlock = info.GetInt16("currentStatusTechRegisterBlock");
            currentStatusEmergencyRegisterBlock = info.GetInt16("currentStatusEmergencyRegisterBlock");

            // Month summaries and the layout version are read only from streams written by 5.3 or
            // later. Otherwise _versionPdu stays null and the register groups below are also
            // skipped.
            if (Version >= new Version(5,3))
            {
                // The empty array only supplies the element type for GetValue; the same pattern
                // repeats for each optional key below.
                _totalEmergencyMonths = new DataIm.TotalEmergencyMonth[0];
                _totalEmergencyMonths = (DataIm.TotalEmergencyMonth[])info.GetValue("_totalEmergencyMonths", _totalEmergencyMonths.GetType());
                _versionPdu = new Version();
                _versionPdu = (Version)info.GetValue("_versionPdu", _versionPdu.GetType());
            }
            // GetObjectData stores the groups even when they are null, so they can come back null
            // even when this gate passes.
            if (_versionPdu != null && _versionPdu >= new Version(3, 2))
            {
                GroupB = new short[0];
                GroupB = (short[])info.GetValue("GroupB", GroupB.GetType());
                GroupD = new short[0];
                GroupD = (short[])info.GetValue("GroupD", GroupD.GetType());
                GroupG = new short[0];
                GroupG = (short[])info.GetValue("GroupG", GroupG.GetType());
            }
            if (Version > new Version(5,5))
            {
                _eventMsps = new DataIm.EventMsp[0];
                _eventMsps = (DataIm.EventMsp[])info.GetValue("_eventMsps", _eventMsps.GetType());
                _serialNumberClearIm = info.GetUInt16("_serialNumberClearIm");
                _dateTimeClearIm = new DateTimeIm();
                _dateTimeClearIm = (DateTimeIm)info.GetValue("_dateTimeClearIm", _dateTimeClearIm.GetType());
            }
                // The four record arrays are read for every stream version.
                emrgencyRecords = (DataIm.EmergencyRecord[])info.GetValue("emrgencyRecords", emrgencyRecords.GetType());
                commandRecords = (DataIm.CommandRecord[])info.GetValue("commandRecords", commandRecords.GetType());
                changeRecords = (DataIm.ChangeRecord[])info.GetValue("changeRecords", changeRecords.GetType());
                recoveryRecords = (DataIm.RecoveryRecord[])info.GetValue("recoveryRecords", recoveryRecords.GetType());

            // _flashBinData may be missing even from 5.6+ streams. A failed read logs to the
            // console and leaves null, so FlashBinData callers must allow null.
            if (Version >= new Version(5,6))
            {
                try
                {
                    _flashBinData = new byte[0];
                    _flashBinData = (byte[])info.GetValue("_flashBinData", _flashBinData.GetType());
                }
                catch
                {
                    Console.WriteLine(string.Format("{0}: _flashBinData Элемент не существует", this));
                    _flashBinData = null;
                }
            }
        }

        public byte[] FlashBinData
        {
            get { return _flashBinData; }
        }

        public ushort SerialNumberClearIm
        {
            get { return _serialNumberClearIm; }
        }

        public Version Version
        {
            get
            {
                return _version;
            }
        }

        /// <summary>
        /// Callers can set this, but ArrayByteTOFlashStruct overwrites it from the buffer.
        /// </summary>
        public Version VersionPdu
        {
            get { return _versionPdu; }
            set { _versionPdu = value; }
        }

        /// <summary>
        /// Register values assembled big-endian, filled only when the layout is at least 3.2 and
        /// numberVerIM exceeds 10. Otherwise they keep their earlier value, which is null on a new
        /// instance.
        /// </summary>
        public short[] GroupB;
        public short[] GroupD;
        public short[] GroupG;

        /// <summary>
        /// Decodes a raw slot image and always returns 0. The buffer must reach the last byte that
        /// any enabled region reads, or indexing or Array.Copy throws. numberVerIM is read first
        /// because every record FillRecord receives it as Version(numberVerIM, 0).
        /// </summary>
        public virtual int ArrayByteTOFlashStruct(byte[] buffer)
        {
            // A separate copy, so later changes to the caller's buffer do not show through
            // FlashBinData.
            _flashBinData = new byte[buffer.Length];
            Array.Copy(buffer, _flashBinData, buffer.Length);
            Convert.ArrayByteToVar(out statusRegister, buffer, (uint)SlotOffsetMap.statusRegister);
            Convert.ArrayByteToVar(out numberVerIM, buffer, (uint)SlotOffsetMap.numberVerIM);
            Convert.ArrayByteToVar(out addressModBusIM, buffer, (uint)SlotOffsetMap.addressModBusIM);
            // The six ID bytes occupy offsets 4–9, which is why minute starts at 10.
            Array.Copy(buffer, (int)SlotOffsetMap.numberIdIM, numberIdIM, 0, numberIdIM.Length);
            Convert.ArrayByteToVar(out minute, buffer, (uint)SlotOffsetMap.minute);
            Convert.ArrayByteToVar(out second, buffer, (uint)SlotOffsetMap.second);
            Convert.ArrayByteToVar(out day, buffer, (uint)SlotOffsetMap.day);
            Convert.ArrayByteToVar(out hour, buffer, (uint)SlotOffsetMap.hour);
            Convert.ArrayByteToVar(out year, buffer, (uint)SlotOffsetMap.year);
            Convert.ArrayByteToVar(out month, buffer, (uint)SlotOffsetMap.month);
            Convert.ArrayByteToVar(out commandRegister, buffer, (uint)SlotOffsetMap.commandRegister);
            // Per-kind counters are read as ushort and totals as uint, matching the 2- and 4-byte
            // gaps in SlotOffsetMap.
            Convert.ArrayByteToVar(out currentQuantityOfEmergencyRecords, buffer, (uint)SlotOffsetMap.currentQuantityOfEmergencyRecords);
            Convert.ArrayByteToVar(out totalOfEmergencyRecords, buffer, (uint)SlotOffsetMap.totalOfEmergencyRecords);
            Convert.ArrayByteToVar(out currentQuantityOfCommandRecords, buffer, (uint)SlotOffsetMap.currentQuantityOfCommandRecords);
            Convert.ArrayByteToVar(out totalOfCommandRecords, buffer, (uint)SlotOffsetMap.totalOfCommandRecords);
            Convert.ArrayByteToVar(out currentQuantityOfChangeRecords, buffer, (uint)SlotOffsetMap.currentQuantityOfChangeRecords);
            Convert.ArrayByteToVar(out totalOfChangeRecords, buffer, (uint)SlotOffsetMap.totalOfChangeRecords);
            Convert.ArrayByteToVar(out currentQuantityOfDiagnosticRecords, buffer, (uint)SlotOffsetMap.currentQuantityOfDiagnosticRecords);
            Convert.ArrayByteToVar(out totalOfDiagnosticRecords, buffer, (uint)SlotOffsetMap.totalOfDiagnosticRecords);
            Convert.ArrayByteToVar(out currentQuantityOfRecoveryRecords, buffer, (uint)SlotOffsetMap.currentQuantityOfRecoveryRecords);
            Convert.ArrayByteToVar(out totalOfRecoveryRecords, buffer, (uint)SlotOffsetMap.totalOfRecoveryRecords);
            Convert.ArrayByteToVar(out currentQuantityOfProblemRecords, buffer, (uint)SlotOffsetMap.currentQuantityOfProblemRecords);
            Convert.ArrayByteToVar(out totalOfProblemRecords, buffer, (uint)SlotOffsetMap.totalOfProblemRecords);

            Convert.ArrayByteToVar(out currentEmergencyRecord, buffer, (uint)SlotOffsetMap.currentEmergencyRecord);
            Convert.ArrayByteToVar(out currentCommandRecord, buffer, (uint)SlotOffsetMap.currentCommandRecord);
            Convert.ArrayByteToVar(out currentChangeRecord, buffer, (uint)SlotOffsetMap.currentChangeRecord);
            Convert.ArrayByteToVar(out currentDiagnosticRecord, buffer, (uint)SlotOffsetMap.currentDiagnosticRecord);
            Convert.ArrayByteToVar(out currentRecoveryRecord, buffer, (uint)SlotOffsetMap.currentRecoveryRecord);
            Convert.ArrayByteToVar(out currentProblemRecord, buffer, (uint)SlotOffsetMap.currentProblemRecord);

            Convert.ArrayByteToVar(out maxQuantityOfEmergencyRecords, buffer, (uint)SlotOffsetMap.maxQuantityOfEmergencyRecords);
            Convert.ArrayByteToVar(out maxQuantityOfCommandRecords, buffer, (uint)SlotOffsetMap.maxQuantityOfCommandRecords);
            Convert.ArrayByteToVar(out maxQuantityOfChangeRecords, buffer, (uint)SlotOffsetMap.maxQuantityOfChangeRecords);
            Convert.ArrayByteToVar(out maxQuantityOfDiagnosticRecords, buffer, (uint)SlotOffsetMap.maxQuantityOfDiagnosticRecords);
            Convert.ArrayByteToVar(out maxQuantityOfRecoveryRecords, buffer, (uint)SlotOffsetMap.maxQuantityOfRecoveryRecords);
            Convert.ArrayByteToVar(out maxQuantityOfProblemRecords, buffer, (uint)SlotOffsetMap.maxQuantityOfProblemRecords);
            Convert.ArrayByteToVar(out currentStatusTechRegisterBlock, buffer, (uint)SlotOffsetMap.currentStatusTechRegisterBlock);
            Convert.ArrayByteToVar(out currentStatusEmergencyRegisterBlock, buffer, (uint)SlotOffsetMap.currentStatusEmergencyRegisterBlock);
            // The two bytes form major.minor; bytes 4 and 6, for example, give 4.6, which enables
            // both optional downloads below.
            _versionPdu = new Version(buffer[(uint)SlotOffsetMap.VersionPdu], buffer[(uint)SlotOffsetMap.VersionPdu + 1]);
            // When both bytes are 255 the layout is treated as 3.0. That is below every gate here,
            // so groups, month summaries, events and the serial/date pair are all skipped.
            if (_versionPdu == new Version(255, 255))
            {
                _versionPdu = new Version(3, 0);
            }
            if (_versionPdu >= new Version(3, 2) && numberVerIM > 10)
            {
                GroupB = new short[(uint)SlotOffsetMap.GroupBSize];
                GroupD = new short[(uint)SlotOffsetMap.GroupDSize];
                GroupG = new short[(uint)SlotOffsetMap.GroupGSize];
                // Each register takes buffer[a] as its high byte and buffer[a+1] as its low byte.
                // For 0xFF, 0x10: (short)(0xFF << 8) is −256, and adding 16 gives −240, which is
                // 0xFF10.
                int a = (int)SlotOffsetMap.GroupB;
                for (int i = 0; i < GroupB.Length; i++)
                {
                    GroupB[i] = buffer[a];
                    GroupB[i] = (short)(GroupB[i] << 8);
                    GroupB[i] += buffer[a + 1];
                    a += 2;
                }
                a = (int)SlotOffsetMap.GroupD;
                for (int i = 0; i < GroupD.Length; i++)
                {
                    GroupD[i] = buffer[a];
                    GroupD[i] = (short)(GroupD[i] << 8);
                    GroupD[i] += buffer[a + 1];
                    a += 2;
                }
                a = (int)SlotOffsetMap.GroupG;
                for (int i = 0; i < GroupG.Length; i++)
                {
                    GroupG[i] = buffer[a];
                    GroupG[i] = (short)(GroupG[i] << 8);
                    GroupG[i] += buffer[a + 1];
                    a += 2;
                }
            }
            
            // The record count is the smaller of the total and the maximum: a total of 1200 with a
            // maximum of 500 gives 500 records, a total of 3 gives 3, and a zero in either gives
            // an empty array.
            int j = (int)SlotOffsetMap.EmergencyRecords;
            if (totalOfEmergencyRecords < maxQuantityOfEmergencyRecords)
            {
                emrgencyRecords = new DataIm.EmergencyRecord[totalOfEmergencyRecords];
            }
            else
            {
                emrgencyRecords = new DataIm.EmergencyRecord[maxQuantityOfEmergencyRecords];
            }
            // Records are packed back to back from 1400. Each takes 40 bytes per preemergency
            // entry followed by 70 bytes for the emergency part, and j carries on across records.
            for (int i = 0; i < emrgencyRecords.Length; i++)
            {
                emrgencyRecords[i] = new DataIm.EmergencyRecord();
                // temp is reused for every part and always read from offset 0; only the copied
                // prefix changes between parts.
                byte[] temp = new byte[100];
                for (int k = 0; k < emrgencyRecords[i].Preemergency.Length; k++)
                {
                    Array.Copy(buffer, j, temp, 0, 40);
                    j += 40;
                    emrgencyRecords[i].Preemergency[k].FillRecord(temp, 0, new Version(numberVerIM, 0)); 
                }
                Array.Copy(buffer, j, temp, 0, 70);
                j += 70;
                emrgencyRecords[i].Emergency.FillRecord(temp, 0, new Version(numberVerIM, 0));
            }

            // Command records are 16 bytes each from 136400, so the 40000 bytes up to 176400 hold
            // at most 2500.
            j = 136400;
            if (totalOfCommandRecords < maxQuantityOfCommandRecords)
            {
                commandRecords = new DataIm.CommandRecord[totalOfCommandRecords];
            }
            else
            {
                commandRecords = new DataIm.CommandRecord[maxQuantityOfCommandRecords];
            }
            for (int i = 0; i < commandRecords.Length; i++)
            {
                commandRecords[i] = new DataIm.CommandRecord();
                byte[] temp = new byte[16];
                Array.Copy(buffer, j, temp, 0, temp.Length);
                j += temp.Length;
                commandRecords[i].FillRecord(temp, 0, new Version(numberVerIM, 0));
            }
            // Change records are 16 bytes each from 176400, so the 16000 bytes before 192400 hold
            // 1000.
            j = 176400;
            if (totalOfChangeRecords < maxQuantityOfChangeRecords)
            {
                changeRecords = new DataIm.ChangeRecord[totalOfChangeRecords];
            }
            else
            {
                changeRecords = new DataIm.ChangeRecord[maxQuantityOfChangeRecords];
            }
            for (int i = 0; i < changeRecords.Length; i++)
            {
                changeRecords[i] = new DataIm.ChangeRecord();
                byte[] temp = new byte[16];
                Array.Copy(buffer, j, temp, 0, temp.Length);
                j += temp.Length;
                changeRecords[i].FillRecord(temp, 0, new Version(numberVerIM, 0));
            }
            // Recovery records are 220 bytes each from 240800, so up to the next slot base at
            // 254000 there is room for 60.
            j = 240800;
            if (totalOfRecoveryRecords < maxQuantityOfRecoveryRecords)
            {
                recoveryRecords = new DataIm.RecoveryRecord[totalOfRecoveryRecords];
            }
            else
            {
                recoveryRecords = new DataIm.RecoveryRecord[maxQuantityOfRecoveryRecords];
            }
            for (int i = 0; i < recoveryRecords.Length; i++)
            {
                recoveryRecords[i] = new DataIm.RecoveryRecord();
                byte[] temp = new byte[220];
                Array.Copy(buffer, j, temp, 0, temp.Length);
                j += temp.Length;
                recoveryRecords[i].FillRecord(temp, 0, new Version(numberVerIM, 0));
            }
            // Month summaries need layout 4.0 and events need 4.6. Both depend on _versionPdu, and
            // the month summaries also on numberVerIM, so these calls must follow the header
            // reads.
            if (_versionPdu >= new Version(4,0))
                DownloadTotalEmergency(buffer);
            if (_versionPdu >= new Version(4,6))
                DownloadEventMsp(buffer);
            if (_versionPdu >= new Version(3, 2))
            {
                // A ushort at 142 and a DateTimeIm at 144, directly after the emergency block
                // register at 140, read from literal offsets.
                Convert.ArrayByteToVar(out _serialNumberClearIm, buffer, 142);
                _dateTimeClearIm = new DateTimeIm(buffer, 144);
            }
            return 0;
        }

        /// <summary>
        /// Fills EventMsps with min(uint slot count at 198436, ushort display maximum at 198506)
        /// records of 46 bytes each from 199400. A zero in either count gives an empty array.
        /// </summary>
        protected void DownloadEventMsp(byte[] buffer)
        {
            uint slotQntMsp;
            ushort viewedQntMsp;
            int j = 199400; // Позиция
            Convert.ArrayByteToVar(out slotQntMsp, buffer, (uint)SlotOffsetMap.TotalOfEventMspRecords); // Количество в слоте
            Convert.ArrayByteToVar(out viewedQntMsp, buffer, (uint)SlotOffsetMap.MaxQuantityOfEventMspRecords); // Количество отображаемое МПУ

            EventMsps = new DataIm.EventMsp[slotQntMsp < viewedQntMsp ? slotQntMsp : viewedQntMsp];

            for (int i = 0; i != EventMsps.Length; i++)
            {
                byte[] temp = new byte[46];
                Array.Copy(buffer, j, temp, 0, temp.Length);
                j += temp.Length;
                EventMsps[i] = new DataIm.EventMsp();
                EventMsps[i].FillRecord(temp);
            }
        }

        /// <summary>
        /// The count is the smaller of the uint at 56 and the ushort at 130. Records sit 500 bytes
        /// apart from 192400, and FillRecord reads straight from buffer at offset j rather than
        /// from a copied temp.
        /// </summary>
        protected void DownloadTotalEmergency(byte[] buffer)
        {
            uint slotQntTotalEmergency;
            ushort viewedQntTotalEmergency;
            int j = 192400; // Позиция
            Convert.ArrayByteToVar(out slotQntTotalEmergency, buffer, (uint)SlotOffsetMap.TotalOfTotalEmergencyRecords); // Количество в слоте
            Convert.ArrayByteToVar(out viewedQntTotalEmergency, buffer, (uint)SlotOffsetMap.MaxQuantityOfTotalEmergencyRecords); // Количество отображаемое МПУ

            TotalEmergencyMonths = new DataIm.TotalEmergencyMonth[slotQntTotalEmergency < viewedQntTotalEmergency ? slotQntTotalEmergency : viewedQntTotalEmergency];

            for (int i = 0; i != TotalEmergencyMonths.Length; i++)
            {
                // Each element is created as a DataImV5.TotalEmergencyMonthV5 and stored in the
                // TotalEmergencyMonth array. The 7000 bytes from 192400 to 199400 fit 14 such
                // 500-byte records.
                TotalEmergencyMonths[i] = new DataImV5.TotalEmergencyMonthV5();
                TotalEmergencyMonths[i].FillRecord(buffer, j, new Version(numberVerIM, 0));
                j += 500;
            }
        }

        private DataIm.EventMsp[] _eventMsps;
        private DataIm.TotalEmergencyMonth[] _totalEmergencyMonths;
        public DataIm.EventMsp[] EventMsps
        {
            get
            {
                return _eventMsps;
            }
            set { _eventMsps= value; }
        }
        public DataIm.TotalEmergencyMonth[] TotalEmergencyMonths
        {
            get
            {
                return _totalEmergencyMonths;
            }
            set { _totalEmergencyMonths = value; }
        }


        #region Serialize
        /// <summary>
        /// As an explicit interface implementation it is reached only through ISerializable.
        /// _version is refreshed to the defining assembly's version before writing, and every key
        /// is written, nulls included, while the constructor reads the optional keys only behind
        /// its version gates.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            _version = AssemblyName.GetAssemblyName(Assembly.GetAssembly(GetType()).Location).Version;

            info.AddValue("_version", _version);
            info.AddValue("statusRegister", statusRegister);
            info.AddValue("numberVerIM", numberVerIM);
            info.AddValue("addressModBusIM", addressModBusIM);
            info.AddValue("numberIdIM", numberIdIM);
            info.AddValue("minute", minute);
            info.AddValue("second", second);
            info.AddValue("day", day);
            info.AddValue("hour", hour);
            info.AddValue("year", year);
            info.AddValue("month", month);
            info.AddValue("commandRegister", commandRegister);
            info.AddValue("currentQuantityOfEmergencyRecords", currentQuantityOfEmergencyRecords);
            info.AddValue("totalOfEmergencyRecords", totalOfEmergencyRecords);
            info.AddValue("currentQuantityOfCommandRecords", currentQuantityOfCommandRecords);
            info.AddValue("totalOfCommandRecords", totalOfCommandRecords);
            info.AddValue("currentQuantityOfChangeRecords", currentQuantityOfChangeRecords);
            info.AddValue("totalOfChangeRecords", totalOfChangeRecords);
            info.AddValue("currentQuantityOfDiagnosticRecords", currentQuantityOfDiagnosticRecords);
            info.AddValue("totalOfDiagnosticRecords", totalOfDiagnosticRecords);
            info.AddValue("currentQuantityOfRecoveryRecords", currentQuantityOfRecoveryRecords);
            info.AddValue("totalOfRecoveryRecords", totalOfRecoveryRecords);
            info.AddValue("currentQuantityOfProblemRecords", currentQuantityOfProblemRecords);
            info.AddValue("totalOfProblemRecords", totalOfProblemRecords);
            info.AddValue("currentEmergencyRecord", currentEmergencyRecord);
            info.AddValue("currentCommandRecord", currentCommandRecord);
            info.AddValue("currentChangeRecord", currentChangeRecord);
            info.AddValue("currentDiagnosticRecord", currentDiagnosticRecord);
            info.AddValue("currentRecoveryRecord", currentRecoveryRecord);
            info.AddValue("currentProblemRecord", currentProblemRecord);
            info.AddValue("maxQuantityOfEmergencyRecords", maxQuantityOfEmergencyRecords);
            info.AddValue("maxQuantityOfCommandRecords", maxQuantityOfCommandRecords);
            info.AddValue("maxQuantityOfChangeRecords", maxQuantityOfChangeRecords);
            info.AddValue("maxQuantityOfDiagnosticRecords", maxQuantityOfDiagnosticRecords);
            info.AddValue("maxQuantityOfRecoveryRecords", maxQuantityOfRecoveryRecords);
            info.AddValue("maxQuantityOfProblemRecords", maxQuantityOfProblemRecords);
            info.AddValue("currentStatusTechRegisterBlock", currentStatusTechRegisterBlock);
            info.AddValue("currentStatusEmergencyRegisterBlock", currentStatusEmergencyRegisterBlock);

            // These keys are read back only from streams passing the 5.3 gate (months, layout
            // version), the 5.5 gate (events, serial/date pair) or the 5.6 gate (flash copy).
            info.AddValue("_totalEmergencyMonths", _totalEmergencyMonths);
            info.AddValue("_eventMsps", _eventMsps);
            info.AddValue("_versionPdu", _versionPdu);

            info.AddValue("GroupB", GroupB);
            info.AddValue("GroupD", GroupD);
            info.AddValue("GroupG", GroupG);

            info.AddValue("emrgencyRecords", emrgencyRecords);
            info.AddValue("commandRecords", commandRecords);
            info.AddValue("changeRecords", changeRecords);
            info.AddValue("recoveryRecords", recoveryRecords);

            info.AddValue("_serialNumberClearIm", _serialNumberClearIm);
            info.AddValue("_dateTimeClearIm", _dateTimeClearIm);
            info.AddValue("_flashBinData", _flashBinData);

        }
        #endregion




    }


}
