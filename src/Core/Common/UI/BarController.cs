/*
 * Sets an Image's fill to a 0–1 value. When useHealthBarColours is on, the fill is red below 0.25,
 * yellow below 0.60 and green otherwise; for example, 0.6 is green.
 */
using UnityEngine;
using UnityEngine.UI;

using JALNERO.UI;

namespace JALNERO.Core.Common.UI {
	public class BarController : MonoBehaviour {
		public Image bar;
		public bool useHealthBarColours = true;

		public void setValue (float newValue) {
			bar.fillAmount = newValue;

			if (useHealthBarColours) {
				if (newValue < 0.25f) {
					bar.color = Colors.healthBarRed;
				} else if (newValue < 0.60f) {
					bar.color = Colors.healthBarYellow;
				} else {
					bar.color = Colors.healthBarGreen;
				}
			}
		}
	}
}
