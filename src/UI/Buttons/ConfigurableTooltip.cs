/*
 * Shows its GameObject appearDelay seconds after showWithDelay through Invoke and hides it at once
 * in cancelShow; a repeated showWithDelay restarts the pending delay.
 */
using UnityEngine;

namespace JALNERO.UI.Buttons
{
public class ConfigurableTooltip : MonoBehaviour
{
    public float appearDelay = 0.5f;

    public TMPro.TextMeshProUGUI label;

    public void Awake()
    {
    }

    public void setLabel(string newText)
	{
		label.text = newText;
	}

	public void showWithDelay()
	{
        cancelShow();

		Invoke("show", appearDelay);
	}

    public void show()
    {
        gameObject.SetActive(true);
    }

    public void cancelShow()
    {
        CancelInvoke("show");
        gameObject.SetActive(false);
    }
}
}
