/*
 * Declares conversion of a value to and from Modbus registers.
 */
using System;

namespace Library.Type
{
	public interface IModBusConvertible
	{
		short[] ToModBusRegisters();
		void FromModBusRegisters(short[] arrayModbus);
	}
}
