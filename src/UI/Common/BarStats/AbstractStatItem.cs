/*
 * Base for one row of a stat list: holds the row's icon, name and value widgets and its toggle
 * tag, and leaves filling them from a StatData to each subclass.
 */
using JALNERO.Core.Supervisor;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JALNERO.UI.Common.BarStats {
	public abstract class AbstractStatItem : MonoBehaviour , IStatItem {
		public Image icon;
		public JALNERO.UI.Animation.TextPrinter nameText;
		public TextMeshProUGUI value;

		public Image iconBg;
		public Image nameTextBg;
		public Image valueBg;

		public string toggleTag = "";
		
		public abstract void init(StatData statData);

		/// <summary>
		/// Tints only the three background images; the icon and the text keep their own colors.
		/// </summary>
		public void setColor(Color c) {
			this.iconBg.color = c;
			this.nameTextBg.color = c;
			this.valueBg.color = c;
		}
	}
}
