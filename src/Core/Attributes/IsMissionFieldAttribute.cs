/*
 * Marker attribute carrying no data and taking no constructor arguments.
 */
using System;

namespace JALNERO.Core.Attributes
{
	class IsMissionFieldAttribute: Attribute
	{
		public IsMissionFieldAttribute()
		{
		}
	}
}
