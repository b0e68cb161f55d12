using System;

namespace JALNERO.Core.Attributes
{
	/**
	 * Marks a condition to always be active at the start of a mission or campaign.
	 */
	class ConditionAlwaysActiveAtStartAttribute : Attribute
	{
		/// <summary>
		/// Marker only. The condition's start state is read from whether the attribute is present.
		/// </summary>
		public ConditionAlwaysActiveAtStartAttribute()
		{
		}
	}
}
