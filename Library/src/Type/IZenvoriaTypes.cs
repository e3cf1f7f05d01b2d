/*
 * Marks the maker's parameter value types; it declares no members.
 */
using System;

namespace Library.Type
{
	public interface IZenvoriaTypes
	{
	}
}
