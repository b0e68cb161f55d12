/*
 * Attribute holding one fields string, stored exactly as passed in.
 */
using System;

namespace JALNERO.Core.Attributes
{
	class HideEditorFieldsAttribute : Attribute
	{
		public string fields;
		
		public HideEditorFieldsAttribute(string fields)
		{
			this.fields = fields;
		}
	}
}
