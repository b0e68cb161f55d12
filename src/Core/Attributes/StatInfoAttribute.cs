/*
 * Attribute describing a stat by name, with optional unit, type hint, icon, stat type and tags.
 * Omitted options become empty strings, null, StatType.Item, and a tags array holding just
 * "default".
 */
using System;
using JALNERO.UI.Common.BarStats;

namespace JALNERO.Core.Attributes
{
	public class StatInfoAttribute : Attribute
	{
		public string statName;
		public string unit;
		public Type typeHint;
		public string icon;
		public StatData.StatType statType;
		public string[] tags;

		public StatInfoAttribute(string statName, string unit = "", Type typeHint = null, string icon = "",
			StatData.StatType statType = StatData.StatType.Item, string[] tags = null)
		{
			this.statName = statName;
			this.unit = unit;
			this.typeHint = typeHint;
			this.icon = icon;
			this.statType = statType;
			this.tags = tags == null ? new[] { "default" } : tags;
		}
	}
}
