/*
 * Moves this object's caret sibling to the InputField text component's position, two units lower,
 * each time the field is selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FixInputFieldCaret : MonoBehaviour, ISelectHandler
{
	public void OnSelect(BaseEventData eventData)
	{
		InputField input = gameObject.GetComponent<InputField>();
		
		if (input != null)
		{
			RectTransform textComponenttransform = (RectTransform)input.textComponent.transform;

			// The caret is found by name among the siblings: this object's own name followed by "
			// Input Caret".
			RectTransform inputCaretTransform = (RectTransform)transform.parent.Find(gameObject.name + " Input Caret");
			Debug.Log(inputCaretTransform);
			if (inputCaretTransform != null && textComponenttransform != null)
			{
				inputCaretTransform.localPosition = new Vector3(textComponenttransform.localPosition.x, textComponenttransform.localPosition.y - 2, textComponenttransform.localPosition.z);
			}
		}
	}
}
