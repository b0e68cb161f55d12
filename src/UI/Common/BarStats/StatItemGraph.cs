/*
 * Stat row with a bar that shows a value against its maximum, together with a pending change drawn
 * on extra layers and a value color picked by the sign of that change.
 */
using JALNERO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Common.BarStats {
	public class StatItemGraph : AbstractStatItem {
		public Image graph;
		public Image graphExtra;
		public Image graphLess;

		public bool isHealthBar = false;

		public override void init(StatData stat) {
			this.isHealthBar = stat.isHealthBar;
			this.nameText.text = stat.name;
			this.nameText.color = stat.nameColor;
			
			this.value.text = stat.stringValue;
			this.value.color = stat.valueColor; 
			this.icon.sprite = stat.icon;
			this.icon.color = stat.iconColor;
			
			// Both are fractions of the maximum: value 50, change -20 and maximum 100 give 0.5 and
			// -0.2.
			float fillAmount = stat.value / stat.maximum; 
			float changeAmount = stat.change / stat.maximum;

			// For a loss, graphLess keeps the old level and graph drops to the new one; with the
			// numbers above that is 0.5 behind 0.3.
			if (changeAmount < 0) {
				graphExtra.fillAmount = 0;
				graphLess.fillAmount = fillAmount;
				graph.fillAmount = fillAmount + changeAmount;
				
				this.value.color = Colors.getDecreaseColor();
			} else if (changeAmount > 0) {
				// For a gain, graphExtra reaches the new level behind graph: value 50 and change
				// 20 give 0.7 behind 0.5.
				graphExtra.fillAmount = fillAmount + changeAmount;
				graphLess.fillAmount = 0;
				graph.fillAmount = fillAmount;
				
				this.value.color = Colors.getIncreaseColor();
			} else {
				graphExtra.fillAmount = 0;
				graphLess.fillAmount = 0;
				graph.fillAmount = fillAmount;
				
				this.value.color = Colors.getUnchangedColor();
			}

			// The bar color comes from the current fill before the change is applied, not from the
			// level after it.
			if (isHealthBar) {
				this.graph.color = Colors.getBarColor(fillAmount, Bars.Hull);
			}
			this.toggleTag = stat.toggleTag;
		}
	}
}
