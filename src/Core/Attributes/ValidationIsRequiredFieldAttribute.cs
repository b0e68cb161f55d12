/*
 * Marker attribute with no fields, applied purely by its presence.
 */
using System;

namespace JALNERO.Core.Attributes
{
	public class ValidationIsRequiredFieldAttribute : Attribute
	{
		public ValidationIsRequiredFieldAttribute()
		{
		}
	}
}
