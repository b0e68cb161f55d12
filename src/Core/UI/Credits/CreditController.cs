/*
 * Fills one credits entry each time it is enabled, printing the person's name through the text
 * printer and showing their picture.
 */
using UnityEngine;

using JALNERO.UI.Animation;
using UnityEngine.UI;

namespace JALNERO.Core.UI.Credits {
  public class CreditController : MonoBehaviour {
    public string personName;
    public Sprite image;

    [Header("Elements")]
    public TextPrinter textPrinter;
    public Image uiImage;

    public void OnEnable() {
      textPrinter.setText(personName);
      uiImage.sprite = image;
    }
  }
}
