/*
 * Class-level attribute, repeatable on one class, pairing a displayed function name with an
 * internal function name, both stored as given.
 */
using System;

namespace JALNERO.Core.Attributes
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class EditorFunctionAttribute : Attribute
	{
		public string functionName;
		public string functionInternalName;
		
		public EditorFunctionAttribute(string functionName, string functionInternalName)
		{
			this.functionName = functionName;
			this.functionInternalName = functionInternalName;
		}
	}
}
