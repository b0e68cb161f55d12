/*
 * Attribute carrying a free-text description string, stored exactly as passed in.
 */
using System;

namespace JALNERO.Core.Attributes
{
	class DustFleetEditorDocAttribute : Attribute
	{
		public string description;
		
		public DustFleetEditorDocAttribute(string description)
		{
			this.description = description;
		}
	}
}
