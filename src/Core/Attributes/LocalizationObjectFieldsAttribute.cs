/*
 * Marker attribute carrying no data, with an empty parameterless constructor.
 */
using System;

namespace JALNERO.Core.Attributes
{
	class LocalizationObjectFieldsAttribute : Attribute
	{
		public LocalizationObjectFieldsAttribute()
		{
		}
	}
}
