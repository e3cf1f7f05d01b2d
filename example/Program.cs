/*
 * Example caller of Library: prints the parameters of an XML resource merged with its parents and
 * validates operator input through them, or reads a PDU flash-slot image and prints its journals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Library;
using Library.Type;

namespace Example
{
    internal static class Program
    {
        /// <summary>
        /// Exactly two arguments with "--slot" first read a slot image. "--slot" with any other
        /// count, or no arguments at all, prints usage and returns 1. Otherwise args[0] is a
        /// resource file and the remaining arguments are KEY=TEXT pairs.
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "--slot")
            {
                PrintSlot(File.ReadAllBytes(args[1]));
                return 0;
            }
            if (args.Length == 0 || args[0] == "--slot")
            {
                Console.WriteLine("Example.exe RESOURCE.rxml [KEY=TEXT ...]");
                Console.WriteLine("Example.exe --slot IMAGE");
                return 1;
            }

            // Only loading and merging are timed, so the printed time leaves out the console
            // output.
            PerfCounter counter = new PerfCounter();
            counter.Start();
            ResourceIMXml resource = new ResourceIMXml();
            resource.ResourceImFromFile(args[0]);
            List<ParameterInfo> parameters = resource.GetParameters();
            float seconds = counter.Finish();

            foreach (ParameterInfo parameter in parameters)
                PrintParameter(parameter);
            Console.WriteLine("Загружено за {0:F4} с", seconds);

            // Split with a limit of 2 keeps any further '=' inside the text, so "A=1=2" gives key
            // "A" and text "1=2".
            for (int i = 1; i < args.Length; i++)
            {
                string[] pair = args[i].Split(new[] { '=' }, 2);
                ParameterInfo parameter = parameters.Find(p => p.Key == pair[0]);
                // Without an '=' the split yields one part, so pair[0] is the whole argument and
                // the lookup can run before the length check.
                if (parameter == null || pair.Length != 2)
                {
                    Console.WriteLine("{0}: нет такого параметра", args[i]);
                    continue;
                }
                try
                {
                    // Validate returns the accepted value's text and leaves the new value in
                    // Value, so the registers shown are those of the input. A refused input throws
                    // into the catch.
                    string text = parameter.Validate(pair[1]);
                    // A value type that does not implement IModBusConvertible makes this cast
                    // throw, and the catch reports it like a refused input.
                    short[] registers = ((IModBusConvertible)parameter.Value).ToModBusRegisters();
                    Console.WriteLine("{0} = {1}: регистры {2}", pair[0], text, string.Join(" ", registers));
                }
                catch (Exception e)
                {
                    // The allowed-values message spans several lines, and replacing the breaks
                    // keeps each result on one console line.
                    Console.WriteLine("{0} = {1}: {2}", pair[0], pair[1], e.Message.Replace("\n", " "));
                }
            }
            return 0;
        }

        /// <summary>
        /// Optional parts are printed only when the description sets them; the type name is taken
        /// from the current Value.
        /// </summary>
        private static void PrintParameter(ParameterInfo p)
        {
            Console.WriteLine("{0}: {1}", p.Key, p.Description);
            Console.WriteLine("  тип {0}, по умолчанию {1}", p.Value.GetType().Name, p.ValueDefault);
            if (p.MinValue != null || p.MaxValue != null)
                Console.WriteLine("  диапазон {0}..{1}", p.MinValue, p.MaxValue);
            if (p.RangeValue != null)
                foreach (RangeItem item in p.RangeValue)
                    Console.WriteLine("  значение {0}", item);
            if (p.DescriptionBit != null)
                foreach (BitDescription bit in p.DescriptionBit)
                    Console.WriteLine("  бит {0}: {1}", bit.BitNumber, bit.Description);
            if (!string.IsNullOrEmpty(p.Unit))
                Console.WriteLine("  единица {0}", p.Unit);
            if (p.Register != null)
                Console.WriteLine("  ModBus {0} ({1}, {2} рег.)", p.Register.Address, p.Register.Attribute, p.Register.Length);
        }

        /// <summary>
        /// Prints the header versions and date, then each journal's count and, when that journal is
        /// not empty, its first record.
        /// </summary>
        private static void PrintSlot(byte[] image)
        {
            PDUFlashSlot slot = new PDUFlashSlot();
            slot.ArrayByteTOFlashStruct(image);
            // The date is read again from the raw image, as the six BCD bytes that start at the
            // minute field's offset.
            Console.WriteLine("Версия ИМ {0}, версия ПДУ {1}, дата {2}", slot.numberVerIM, slot.VersionPdu,
                new DateTimeIm(image, (int)PDUFlashSlot.SlotOffsetMap.minute));

            Console.WriteLine("Аварии: {0}", slot.emrgencyRecords.Length);
            if (slot.emrgencyRecords.Length != 0)
                Console.WriteLine("  первая: {0}", string.Join(" ", slot.emrgencyRecords[0].Emergency.Registers));
            Console.WriteLine("Команды: {0}", slot.commandRecords.Length);
            if (slot.commandRecords.Length != 0)
                Console.WriteLine("  первая: регистр {0}, параметр {1} = {2}", slot.commandRecords[0].techRegister,
                    slot.commandRecords[0].techParametr, slot.commandRecords[0].techParametrValue);
            Console.WriteLine("Изменения: {0}", slot.changeRecords.Length);
            if (slot.changeRecords.Length != 0)
                Console.WriteLine("  первое: {0}, параметр {1} = {2}, источник {3}", slot.changeRecords[0].DateTime,
                    slot.changeRecords[0].parameter, slot.changeRecords[0].newValueParameter,
                    Library.Convert.GetNameSource(slot.changeRecords[0].Source));
            Console.WriteLine("Восстановления: {0}", slot.recoveryRecords.Length);
            if (slot.recoveryRecords.Length != 0)
                Console.WriteLine("  первое: {0}", string.Join(" ", slot.recoveryRecords[0].Registers));
        }
    }
}
