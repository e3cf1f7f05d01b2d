/*
 * Declares parsing operator text into a value and returning its display text.
 */
using System;
using Library.Type;

namespace Library.Type
{
	public interface IValidateInput
	{
		string Validate(string inputStr);
	}
}
