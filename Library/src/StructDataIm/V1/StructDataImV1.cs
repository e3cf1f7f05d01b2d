/*
 * Reads journal records of two kinds from a byte buffer: ChangeRecord for parameter changes and
 * CommandRecord for executed commands, each also buildable from the matching Library.DataIm record
 * type. Deserialize reads fields at fixed positions from offset and returns the offset just past
 * them, so a caller can read records back to back.
 */
using System;
using System.Runtime.InteropServices;
using Library.DataIm;


namespace Library.StructDataIm.V1
{
    /// <summary>
    /// Класс сервирует чтобы экземпляры этого класса могли сериализоваться и записываться в файл журнала, 
    /// классы - наследники служат для реализации записи журнала конкретного устройства
    /// </summary>
    [Serializable]
    public class ChangeRecord : IRecord
    {
        public ushort Parameter;
        public ushort NewValueParameter;
        private DateTimeIm _dateTime;
        private ushort? _source;

        public DateTimeIm DateTime
        {
            get
            {
                return _dateTime;
            }
        }
        public ushort? Source
        {
            get
            {
                return _source;
            }
        }


        /// <summary>
        /// Size is set to 16. SubRecords and Registers have private setters that this class does
        /// not assign, so both stay null.
        /// </summary>
        public ChangeRecord()
        {
            Size = 16;
        }

        public int Size { get; protected set; }

        public RecordCollection SubRecords { get; private set; }

        public int Deserialize(byte[] buffer, int offset, Version versionIm, Version versionPdu)
        {
            // Layout from offset: Parameter 2 bytes, date and time 6, source 2, new value 2.
            // Example: offset 0 reads bytes 0 to 11 and returns 12.
            uint offs = (uint)offset;
            ushort source = 0;
            Convert.ArrayByteToVar(out Parameter, buffer, offs);
            offs += (uint)Marshal.SizeOf(Parameter);
            _dateTime = new DateTimeIm(buffer, (int)offs);
            offs += 6;

            Convert.ArrayByteToVar(out source, buffer, offs);
            _source = source;
            offs += (uint)Marshal.SizeOf(_source);
            Convert.ArrayByteToVar(out NewValueParameter, buffer, offs);
            offs += (uint)Marshal.SizeOf(NewValueParameter);

            return (int)offs;
        }

        public short[] Registers { get; private set; }

        /// <summary>
        /// Maps the older record's fields, while Size comes from the constructor.
        /// </summary>
        public static ChangeRecord ConvertFromOldStruct(Library.DataIm.ChangeRecord v)
        {
            return new ChangeRecord
            {
                _dateTime = v.DateTime,
                _source = v.Source,
                NewValueParameter = v.newValueParameter,
                Parameter = v.parameter
            };
        }
    }

    /// <summary>
    /// Класс сервирует чтобы экземпляры этого класса могли сериализоваться и записываться в файл журнала, 
    /// классы - наследники служат для реализации записи журнала конкретного устройства
    /// </summary>
    [Serializable]
    public class CommandRecord : IRecord
    {
        public UInt16 TechRegister;
        public byte[] Time = new byte[8];
        public UInt16 TechParametr;
        public UInt16 TechParametrValue;
        /// <summary>
        /// Дискретные входы после выполнения команды
        /// </summary>
        public UInt16? StatusDInput;
        /// <summary>
        /// Дискретные выходы после выполнения команды
        /// </summary>
        public UInt16? StatusDOut;
        /// <summary>
        /// Deserialize sets StopCode but not IdCommand or the status fields, which come only from
        /// ConvertFromOldStruct or a derived class.
        /// </summary>
        public UInt16? IdCommand;
        public UInt16? StopCode;

        public CommandRecord()
        {
            Size = 16;
        }

        public int Size { get; protected set; }

        public RecordCollection SubRecords { get; protected set; }

        /// <summary>
        /// Вычитывает объект из массива
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="versionIm"></param>
        /// <param name="versionPdu"></param>
        /// <returns>Смещение завершения чтения объекта</returns>
        public virtual int Deserialize(byte[] buffer, int offset, Version versionIm, Version versionPdu)
        {
            // Layout from offset: TechRegister 2 bytes, Time 8, TechParametr 2, TechParametrValue
            // 2. StopCode is read from bytes 6 and 7 of the Time block, so those bytes appear in
            // both. Example: offset 10 reads bytes 10 to 23, takes StopCode from 16, and returns
            // 24.
            uint offs = (uint)offset;
            Convert.ArrayByteToVar(out TechRegister, buffer, offs);
            offs += (uint)Marshal.SizeOf(TechRegister);
            Array.Copy(buffer, (Int32)offs, Time, 0, Time.Length);

            UInt16 stopCode;
            Convert.ArrayByteToVar(out stopCode, buffer, offs + 6);
            StopCode = stopCode;
            offs += (uint)Time.Length;
            Convert.ArrayByteToVar(out TechParametr, buffer, offs);
            offs += (uint)Marshal.SizeOf(TechParametr);
            Convert.ArrayByteToVar(out TechParametrValue, buffer, offs);
            offs += (uint)Marshal.SizeOf(TechParametrValue);

            // The span read here is 14 bytes, so this throws only when Size has been set below 14,
            // which only a derived class can do through the protected setter.
            if (offs - offset > this.Size)
                throw new IndexOutOfRangeException(GetType() + @": индекс не может превышать размер журнала!");
            else
                return (int)offs;
        }

        public short[] Registers { get; private set; }

        /// <summary>
        /// Copies the older record's fields; StopCode is not among them and stays null.
        /// </summary>
        public static CommandRecord ConvertFromOldStruct(Library.DataIm.CommandRecord v)
        {
            return new CommandRecord
            {
                IdCommand = v.IdCommand,
                StatusDInput = v.StatusDInput,
                StatusDOut = v.StatusDOut,
                TechParametr = v.techParametr,
                TechParametrValue = v.techParametrValue,
                TechRegister = v.techRegister,
                Time = v.time
            };
        }
    }
}
