/*
 * Writes a float into a TextMeshPro label, as-is or as a rounded percentage: 0.456 becomes "46%".
 */
using JALNERO.UI.Interfaces;
using TMPro;

using UnityEngine;

namespace JALNERO.Core.UI.Utility {
  public class UpdateLabel : MonoBehaviour {
    public TextMeshProUGUI textLabel;

    public void updateFloat(float value) {
      textLabel.text = value.ToString();
    }

    public void updateFloatAsPercent(float value) {
      textLabel.text = Mathf.Round(value * 100).ToString() + "%";
    }
  }
}
