/*
 * Declares loading a resource from a file, closing it, and getting or setting named objects and
 * parameter information.
 */
using System;
using System.Collections.Generic;

namespace Library
{
	interface IResourceIM
	{
		string FileName { get; set; }
		void ResourceImFromFile(string fileName);
		void Close();

		#region Access to parameters

		object GetObject(string nameObject);
		ParameterInfo GetParameter(string nameObject, Int16 value);
		List<ParameterInfo> GetParameters();
		string[] GetFormatString(string nameObject);
		void SetObject(string nameObject, object o);
		#endregion
	}
}
