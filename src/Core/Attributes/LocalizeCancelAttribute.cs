/*
 * Attribute storing field names given as params arguments, in the order given.
 */
using System;

namespace JALNERO.Core.Attributes
{
	public class LocalizeCancelAttribute : Attribute
	{
		public string[] fieldNames;
		
		public LocalizeCancelAttribute(params string[] fieldNames)
		{
			this.fieldNames = fieldNames;
		}
	}
}
