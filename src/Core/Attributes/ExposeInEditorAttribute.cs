/*
 * Attribute listing field names; the parameterless constructor gives an empty array rather than
 * null.
 */
using System;

namespace JALNERO.Core.Attributes
{
	public class ExposeInEditorAttribute : Attribute
	{
		public string[] fieldNames;
		
		public ExposeInEditorAttribute()
		{
			this.fieldNames = new string[] { };
		}
		
		public ExposeInEditorAttribute(params string[] fieldNames)
		{
			this.fieldNames = fieldNames;
		}
	}
}
