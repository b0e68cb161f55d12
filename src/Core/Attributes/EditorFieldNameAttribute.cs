/*
 * Attribute holding a short name string, stored unchanged from its constructor argument.
 */
using System;

namespace JALNERO.Core.Attributes
{
	public class EditorFieldNameAttribute : Attribute
	{
		public string shortName;
		
		public EditorFieldNameAttribute(string shortName)
		{
			this.shortName = shortName;
		}
	}
}
