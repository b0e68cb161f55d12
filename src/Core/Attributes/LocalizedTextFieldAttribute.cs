/*
 * Marker attribute with no fields and no constructor arguments.
 */
using System;

namespace JALNERO.Core.Attributes
{
	class LocalizedTextFieldAttribute : Attribute
	{
		public LocalizedTextFieldAttribute()
		{
		}
	}
}
