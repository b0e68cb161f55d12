/*
 * Section heading row that shows only a name and carries the toggle tag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Common.BarStats {
	public class StatSectionHeader : AbstractStatItem {
		public override void init(StatData stat) {
			this.nameText.text = stat.name;
			this.toggleTag = stat.toggleTag;
		}
	}
}
