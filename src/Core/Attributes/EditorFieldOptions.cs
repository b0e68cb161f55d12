/*
 * Attribute storing editor field options, of which MultilineInput is the only one; the constructor
 * sets options alone, leaving value, op and both array fields null.
 */
using System;

namespace JALNERO.Core.Attributes
{
	public class EditorFieldOptions : Attribute
	{
		public enum EditorFieldOption
		{
			MultilineInput
		}
		
		public EditorFieldOption[] options;
		public string value;
		public int[] intArrayValue;
		public string[] stringArrayValue;
		public string op;
		
		public EditorFieldOptions(params EditorFieldOption[] options)
		{
			this.options = options;
		}
	}
}
