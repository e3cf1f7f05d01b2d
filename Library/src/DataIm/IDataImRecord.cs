/*
 * Declares filling a record from a byte buffer at an index.
 */
using System;

namespace Library.DataIm
{
	public interface IDataImRecord
	{
		int FillRecord(byte[] buffer, int startIndex, Version versionIm);
	}
}
