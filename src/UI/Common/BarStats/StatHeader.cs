/*
 * Header row of a stat list that can be clicked to collapse or expand the rows sharing its toggle
 * tag. A click flips the arrow state and fires a Toggle event with the tag, which
 * StatListController handles.
 */
using JALNERO.Core.Supervisor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JALNERO.UI.Common.BarStats {
	public class StatHeader : AbstractStatItem, IPointerClickHandler {
		public bool isToggle;
		public bool toggleState = false;
		
		public Image arrowSide;
		public Image arrowDown;

		void Start() {
			updateSelf();
		}
		
		/// <summary>
		/// Sets only the icon, the name and the tag; the header shows no value text.
		/// </summary>
		public override void init(StatData stat) {
			this.icon.sprite = stat.icon;
			this.icon.color = stat.iconColor;
			this.nameText.text = stat.name;
			this.nameText.color = stat.nameColor;
			this.toggleTag = stat.toggleTag;
		}

		
		public void toggle() {
			if (toggleState == false) {
				toggleState = true;
			} else {
				toggleState = false;
			}
			updateSelf();
		}

		/// <summary>
		/// When isToggle is false both arrows are hidden, whatever toggleState is, so a plain
		/// header shows no arrow.
		/// </summary>
		void updateSelf() {
			if (toggleState == true) {
				arrowSide.gameObject.SetActive(false);
				arrowDown.gameObject.SetActive(true);
			} else {
				arrowSide.gameObject.SetActive(true);
				arrowDown.gameObject.SetActive(false);
			}

			if (isToggle == false) {
				arrowSide.gameObject.SetActive(false);
				arrowDown.gameObject.SetActive(false);
			}
		}
		
		public void OnPointerClick(PointerEventData data) {
			toggle();
			// The header flips its own arrow first and then broadcasts its tag, so every listener
			// with rows under that tag hides or shows them.
			SupervisorService.GetInstance().events.FireToggle(this.toggleTag);
		}


	}
}
