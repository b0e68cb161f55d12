/*
 * Shows one mission objective as a row in the mission details panel: its text, a tick or fail
 * mark, and a colour for active or inactive. MissionDetailsUI creates the row, calls init with the
 * objective, then calls updateDetails whenever the objective's condition changes. Progress updates
 * make the text pop to 1.2 scale, which Update eases back to normal. When a target ship is set,
 * hovering highlights the row and clicking focuses the tactical camera on that ship.
 */
using System.Collections.Generic;
using JALNERO.Core;
using JALNERO.Core.DFScript;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.UI;
using JALNERO.Database.Localization;
using JALNERO.UI.Animation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical
{
    public class MissionDetailsItemUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public MissionDetailsUI missionDetailsUI;
        public IMissionObjective missionObjectiveData;
        public TextPrinter description;
        public Image checkMark;
        public Image checkMarkFail;
        public Image hover;
        public OperationsControl target;

        Transform textTransform;
        float restoreSizeAt;
        public Color activeColor;
        public Color disabledColor;

        /// <summary>
        /// Caches the text transform that Update and updateDetails scale.
        /// </summary>
        void Awake()
        {
            hover.gameObject.SetActive(false);
            textTransform = description.transform;
        }

        /// <summary>
        /// After restoreSizeAt passes, each frame moves the scale a fraction of the way to 1, about
        /// 5% at 60 fps (0.0167 × 3), so the shrink slows as it nears normal size.
        /// </summary>
        void Update()
        {
            if (restoreSizeAt < Time.time)
            {
                textTransform.localScale = Vector3.Lerp(textTransform.localScale, Vector3.one, Time.deltaTime * 3f);
            }
        }

        public void init(IMissionObjective missionObjectiveData)
        {
            this.missionObjectiveData = missionObjectiveData;
        }

        /// <summary>
        /// fromUpdate marks a progress step: the text is set with setTextInstant and the row
        /// enlarges to 1.2 for half a second before shrinking. Otherwise the text is assigned
        /// normally with no size change.
        /// </summary>
        public void updateDetails(bool fromUpdate = false)
        {
            setChecked(missionObjectiveData.getConditionCompletionState());
            if (fromUpdate)
            {
                description.setTextInstant(missionObjectiveData.getText());
                textTransform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                restoreSizeAt = Time.time + 0.5f;
            }
            else
            {
                description.text = missionObjectiveData.getText();
            }

            if (missionObjectiveData.isActive())
            {
                description.color = activeColor;
                
            }
            else
            {
                description.color = disabledColor;
            }
        }

        public void setText(string text)
        {
            description.text = text;
        }

        /// <summary>
        /// Complete shows the tick and Incomplete shows neither mark; every other state, failure
        /// included, shows the fail mark.
        /// </summary>
        public void setChecked(ConditionCompletionState status)
        {
            if (status == ConditionCompletionState.Complete)
            {
                checkMark.gameObject.SetActive(true);
                checkMarkFail.gameObject.SetActive(false);
            }
            else if (status == ConditionCompletionState.Incomplete)
            {
                checkMark.gameObject.SetActive(false);
                checkMarkFail.gameObject.SetActive(false);
            }
            else
            {
                checkMark.gameObject.SetActive(false);
                checkMarkFail.gameObject.SetActive(true);
            }
        }

        public void setTarget(OperationsControl ops)
        {
            target = ops;
        }

        /// <summary>
        /// Reads only the tick, so a failed objective reports false just like an incomplete one.
        /// </summary>
        public bool isChecked()
        {
            return checkMark.gameObject.activeSelf;
        }
        
        /// <summary>
        /// Rows without a target never highlight and ignore clicks.
        /// </summary>
        public void OnPointerEnter(PointerEventData data)
        {
            if (target != null)
            {
                hover.gameObject.SetActive(true);
            }
        }

        public void OnPointerExit(PointerEventData data)
        {
            if (target != null)
            {
                hover.gameObject.SetActive(false);
            }
        }

        public void OnPointerClick(PointerEventData data)
        {
            if (target != null)
            {
                Service<TacticalSceneService>.GetInstance().getCameraPositionScript().setCameraFocus(new List<GameObject>() { target.gameObject });
            }
        }
    }
}
