using System;

namespace JALNERO.Core.Attributes
{
	/**
	 * Attribute which marks fields and properties for unpacking in the BarStats and BarStatsView containers.
	 */
	class StatUnpackAttribute : Attribute
	{
		public string title = "";
		
		/// <summary>
		/// An empty title is the default.
		/// </summary>
		public StatUnpackAttribute(string title = "")
		{
			this.title = title;
		}
	}
}
