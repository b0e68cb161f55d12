/*
 * Attribute holding a list of field names, passed as variadic constructor arguments.
 */
using System;

namespace JALNERO.Core.Attributes
{
	class JSONOutputSkipAttribute : Attribute
	{
		public string[] fieldNames;
		
		public JSONOutputSkipAttribute(params string[] fieldNames)
		{
			this.fieldNames = fieldNames;
		}
	}
}
