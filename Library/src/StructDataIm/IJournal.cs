/*
 * Declares a journal exposing offsets and records, deserialized from a buffer with two versions.
 */
using System;
using Library.StructDataIm;

namespace Library.StructDataIm
{
	public interface IJournal
	{
		int Offset { get; }
		int QuantityOffset { get; }
		int MaxQuantityOffset { get; }
		RecordCollection Records { get; }
		int Deserialize(byte[] buffer, Version versionIm, Version versionPdu);
	}
}
