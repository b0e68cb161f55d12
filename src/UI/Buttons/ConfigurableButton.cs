/*
 * Wraps a Unity Button with actions and payloads set from code, a keyboard shortcut badge, a
 * delayed tooltip and LeanTween highlight flashes. Left clicks run the primary action, right
 * clicks the secondary one, and a shortcut release goes through forceClick; each action is
 * followed by the shared callback. Awake subscribes to the SupervisorService input-category event
 * and OnDestroy unsubscribes, so the shortcut badge hides whenever its input is disabled.
 */
using JALNERO.Core.GBInput;
using JALNERO.Core.Supervisor;
using JALNERO.UI.Animation;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JALNERO.Core.Tactical.Tutorial;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace JALNERO.UI.Buttons
{
public class ConfigurableButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	[Header("Main elements")]
	public GameObject textContainer;
	public GameObject iconContainer;
	public GameObject shortcutContainer;
	public Button button;
	public ConfigurableTooltip toolTip;

	[Header("Configurables")]
	public Image buttonIcon;
	public Image buttonIconOverlay;
	public TextSetter text;
	public TMPro.TextMeshProUGUI shortcutTextTM;
	public Text shortcutText;
	
	public string shortcut = "";
	private bool shortcutEnabled = true;

	public bool useToolTip = false;
	public bool useToolTipEvenWhenDisabled = false;

	public UnityEngine.Localization.LocalizedStringTable controlsStringTable;

	[Header("Other")]
	public GameObject selectedOverlay;

	private Action<object> primaryAction;
	private Action<object> secondaryAction;
	private Action<object> callbackAction;
	private object primaryPayload;
	private object secondaryPayload;
	private object callbackPayload;

	private Action<object> mouseEnterAction;
	private Action<object> mouseExitAction;
	private object mouseEnterPayload;
	private object mouseExitPayload;

	public TutorialElement tutorialElement;

	[Header("Animation")]
	public Image highlight;

	/// <summary>
	/// Applies the inspector shortcut, fills the timer overlay fully, makes the highlight
	/// transparent and starts with the tooltip hidden.
	/// </summary>
	public void Awake()
	{
		setKeyShortcut(shortcut);
		setTimerFill(1);

		highlight.color = new Color(highlight.color.r, highlight.color.g, highlight.color.b, 0);
		toolTip.gameObject.SetActive(false);

		Service<SupervisorService>.GetInstance().events.InputCategoryEnableChange += inputCategoryChange;
	}

	#region LOCALIZATION
	/// <summary>
	/// When no table is assigned, this waits until Unity Localization has finished initialising and
	/// then refers to the "Controls" table. Before that it returns and leaves the field as it was
	/// for getInputAsString.
	/// </summary>
	void attemptLocalizationSetup()
    {
		if(this.controlsStringTable == null || this.controlsStringTable.TableReference == null)
        {
			if (!LocalizationSettings.InitializationOperation.IsDone)
			{
				Debug.Log("Localization not initialized yet");
				return;
			}

			controlsStringTable = new LocalizedStringTable("Controls");
			
		}
	}
	#endregion

    public void OnDestroy()
    {
		Service<SupervisorService>.GetInstance().events.InputCategoryEnableChange -= inputCategoryChange;
	}

    public void setPrimaryAction(Action<object> newPrimary, object payload = null)
	{
		primaryAction = newPrimary;
		primaryPayload = payload;
	}

	public void setSecondaryAction(Action<object> newSecondary, object payload = null)
	{
		secondaryAction = newSecondary;
		secondaryPayload = payload;
	}

	public void setCallbackAction(Action<object> newCallback, object payload = null)
	{
        callbackAction = newCallback;
		callbackPayload = payload;
    }

	public void setMouseEnterAction(Action<object> mouseEnter, object payload = null)
	{
		mouseEnterAction = mouseEnter;
		mouseEnterPayload = payload;
	}

	public void setMouseExitAction(Action<object> mouseExit, object payload = null)
	{
		mouseExitAction = mouseExit;
		mouseExitPayload = payload;
	}

	public void setIcon(Sprite icon)
	{
		if(icon != null)
        {
			iconContainer.SetActive(true);
			buttonIcon.sprite = icon;
			buttonIconOverlay.sprite = icon;
		}
		else
        {
			iconContainer.SetActive(false);
		}
	}

	public void setIconColor(Color c)
	{
		buttonIcon.color = c;
		buttonIconOverlay.color = c;
	}

	/// <summary>
	/// An empty string turns the tooltip off, including the disabled-state option, and leaves the
	/// old label text in place.
	/// </summary>
	public void setTooltip(string newText, bool alsoUseWhenDisabled = false)
	{
		if(newText != "")
        {
			toolTip.setLabel(newText);
			useToolTip = true;
			useToolTipEvenWhenDisabled = alsoUseWhenDisabled;
		}
		else
        {
			useToolTip = false;
			useToolTipEvenWhenDisabled = false;
		}
	}

	/// <summary>
	/// An empty string only hides the container; the previous text is kept.
	/// </summary>
	public void setText(string newText)
	{
		if(newText != "")
        {
			text.setText(newText);
			textContainer.SetActive(true);
		}
		else
        {
			textContainer.SetActive(false);
		}
	}

	/// <summary>
	/// An empty shortcut, or one whose binding has KeyCode.None, hides the badge. Otherwise the
	/// TextMeshPro label is preferred and the legacy Text is hidden. The final call can hide the
	/// badge again if the input is currently disabled.
	/// </summary>
	public void setKeyShortcut(string inputType)
	{
		attemptLocalizationSetup();

		shortcut = inputType;
		if(inputType == "" || GBInputManager.getBindings()[inputType].keyCode == KeyCode.None)
		{
			shortcutContainer.SetActive(false);
		}
		else
		{
			shortcutContainer.SetActive(true);
			if(shortcutTextTM != null)
			{
				shortcutTextTM.text = GBInputManager.getBindings()[inputType].getInputAsString(-1, controlsStringTable);
				if(shortcutText != null)
					shortcutText.gameObject.SetActive(false);
			}
			else if(shortcutText != null)
			{
				shortcutText.gameObject.SetActive(true);
				shortcutText.text = GBInputManager.getBindings()[inputType].getInputAsString(-1, controlsStringTable);
			}
		}
		updateKeyShortcutEnabledState();
	}

	#region
	/// <summary>
	/// Does nothing for empty or unbound shortcuts, which setKeyShortcut has already hidden.
	/// Otherwise the badge follows GBInputManager.isInputEnabled and is toggled only on a change.
	/// </summary>
	public void updateKeyShortcutEnabledState()
    {
		if (shortcut != "" && GBInputManager.getBindings()[shortcut].keyCode != KeyCode.None)
        {
			shortcutEnabled = GBInputManager.isInputEnabled(shortcut);
            if (shortcutContainer.activeSelf != shortcutEnabled)
                shortcutContainer.SetActive(shortcutEnabled);
        }
    }

	private void inputCategoryChange(object sender, JALNERO.Core.Events.Args.GameEventArgsInputCategory e)
    {
		updateKeyShortcutEnabledState();
    }
	#endregion

	/// <summary>
	/// The overlay is the icon drawn as a fill, so values between 0 and 1 show partial progress.
	/// </summary>
	public void setTimerFill(float amount)
	{
		buttonIconOverlay.fillAmount = amount;
	}

	/// <summary>
	/// Persistent onClick listeners only get the flash here, because the Button receives the same
	/// pointer click and invokes them itself. If both the persistent listeners and primaryAction
	/// exist, the second flash restarts the first. Clicks on a non-interactable button and middle
	/// clicks are ignored.
	/// </summary>
	public void OnPointerClick(PointerEventData data)
	{
		if (data.button == PointerEventData.InputButton.Left && button.interactable)
		{
			if(button.onClick.GetPersistentEventCount() > 0)
            {
				animationSelect();
			}

			if(primaryAction != null)
            {
				animationSelect();

				primaryAction(primaryPayload);
				if (callbackAction != null)
                {
					callbackAction(callbackPayload);
                }
			}
		}
		else if (data.button == PointerEventData.InputButton.Right && button.interactable)
		{
			if(secondaryAction != null)
            {
				animationSelect();

				secondaryAction(secondaryPayload);
				if (callbackAction != null)
				{
					callbackAction(callbackPayload);
				}
			}
		}
	}

    void Update()
    {
        // The interactable check lives here; forceClick itself does not check it.
        if (shortcut != "" && GBInputManager.getUp(shortcut) && button.interactable)
		{
			forceClick();
		}
    }

	/// <summary>
	/// No pointer event reaches the Button on this path, so onClick is invoked directly, followed
	/// by the primary action and callback. The tutorial element then gets a synthetic left click,
	/// as if the pointer had clicked it.
	/// </summary>
	public void forceClick()
    {
		if (button.onClick.GetPersistentEventCount() > 0)
		{
			animationSelect();
			button.onClick.Invoke();
		}

		if (primaryAction != null)
		{
			animationSelect();

			primaryAction(primaryPayload);
			if (callbackAction != null)
			{
				callbackAction(callbackPayload);
			}
		}

		if(useToolTip)
        {
			toolTip.gameObject.SetActive(false);
        }

		if(tutorialElement != null)
		{
			tutorialElement.OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
		}
	}

	/// <summary>
	/// The highlight appears only on interactable buttons. The tooltip needs useToolTip and either
	/// interactability or useToolTipEvenWhenDisabled. mouseEnterAction runs in every case.
	/// </summary>
	public void OnPointerEnter(PointerEventData eventData)
	{
		if (button.interactable)
		{
			animationHighlightOn();

			if(useToolTip)
            {
				toolTip.showWithDelay();
            }
		}
		else if(useToolTipEvenWhenDisabled)
        {
			if(useToolTip)
            {
				toolTip.showWithDelay();
			}
		}

        if (mouseEnterAction != null)
        {
			mouseEnterAction(mouseEnterPayload);
        }
	}

	/// <summary>
	/// Always fades the highlight and cancels the tooltip, whatever the interactable state, so
	/// nothing stays visible after the pointer leaves.
	/// </summary>
	public void OnPointerExit(PointerEventData eventData)
	{
		animationHighlightOff();
		
		if(useToolTip)
        {
			toolTip.cancelShow();
		}

		if (mouseExitAction != null)
        {
			mouseExitAction(mouseExitPayload);
		}
	}

    #region BUTTON ANIMATIONS
    /// <summary>
    /// Each animation first cancels the highlight's running tweens so they don't fight.
    /// setIgnoreTimeScale keeps them moving while Time.timeScale is 0.
    /// </summary>
    public void animationHighlightOn()
    {
		LeanTween.cancel(highlight.rectTransform);
		LeanTween.alpha(highlight.rectTransform, 0.35f, 0.2f).setIgnoreTimeScale(true);
    }

	public void animationHighlightOff()
	{
		LeanTween.cancel(highlight.rectTransform);
		LeanTween.alpha(highlight.rectTransform, 0, 0.2f).setIgnoreTimeScale(true);
	}

	/// <summary>
	/// Snaps the highlight to full alpha, then fades it to 0 over 0.3 seconds as a click flash.
	/// </summary>
	public void animationSelect()
	{
		LeanTween.cancel(highlight.rectTransform);
		highlight.color = new Color(highlight.color.r, highlight.color.g, highlight.color.b, 1);
		LeanTween.alpha(highlight.rectTransform, 0, 0.3f).setIgnoreTimeScale(true);
	}
	#endregion
}
}
