/*
 * Plain stat row that shows a name, a text value and an optional icon, filled either from separate
 * arguments or from a StatData.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JALNERO.UI.Common.BarStats {
	public class StatItem : AbstractStatItem {
		/// <summary>
		/// Leaves colors, the icon's visibility and toggleTag as they were.
		/// </summary>
		public void init(string name, Sprite spr, string value) {
			this.nameText.text = name;
			this.value.text = value;
			this.icon.sprite = spr;
		}

		public override void init(StatData stat) {
			this.nameText.text = stat.name;
			this.nameText.color = stat.nameColor;

			this.value.text = stat.stringValue;
			this.value.color = stat.valueColor;
			
			// A row without a sprite hides its icon object instead of showing an empty image.
			if (stat.icon != null) {
				this.icon.sprite = stat.icon;
				this.icon.color = stat.iconColor;
				this.icon.gameObject.SetActive(true);
			} else if (this.icon != null) {
				this.icon.gameObject.SetActive(false);
			}

			this.toggleTag = stat.toggleTag;
		}
	}
}
