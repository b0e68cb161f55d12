/*
 * Marker attribute with no data, tagging elements by its presence alone.
 */
using System;

namespace JALNERO.Core.Attributes
{
	class IsLocationFieldAttribute: Attribute
	{
		public IsLocationFieldAttribute()
		{
		}
	}
}
