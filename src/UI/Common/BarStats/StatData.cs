/*
 * Carries one row of a stat list, holding its text, colors, numbers, row kind and toggle tag;
 * StatListController builds these and the stat item components read them.
 */
using UnityEngine;

namespace JALNERO.UI.Common.BarStats {
	public class StatData {
		public enum StatType {
			ItemWithGraph,
			Header,
			SectionHeader,
			SectionHeaderWithStat,
			Item,
            ItemWithText
		}
		
		public Sprite icon = null;
		public Color iconColor = Color.white;
		
		public string name = null;
		public Color nameColor = Color.white;

		public string stringValue = "";
		public Color valueColor = Color.white;
		
		public float value = 0;
		/// <summary>
		/// Graph rows divide value and change by this, so value 50 with the default 100 fills half
		/// the bar.
		/// </summary>
		public float maximum = 100;
		public float change = 0;

		public StatType statType;
		public bool isHealthBar = false;

		public bool isToggle;
		public string toggleTag = "";
	}
}
