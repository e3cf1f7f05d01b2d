/*
 * Declares a record with size, sub-records and registers, deserialized from a buffer offset.
 */
using System;
using Library.StructDataIm;

namespace Library.StructDataIm
{
	public interface IRecord
	{
		int Size { get; }
		RecordCollection SubRecords { get; }
		int Deserialize(byte[] buffer, int offset, Version versionIm, Version versionPdu);
		short[] Registers { get; }
	}
}
