/*
 * Shows the match's game speed in one of two UI panels, chosen by whether the campaign is running
 * from the editor. `init` must run first: it stores the match, picks the panel and subscribes to
 * guided-mode changes, and before it `match` is null. In normal play the button switches speed
 * between fixed values and refreshes the label, and guided mode resets the speed and hides the
 * panel. In editor mode `Update` polls the match and rewrites the editor label only when the speed
 * has changed.
 */
using UnityEngine;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Events.Args;

namespace JALNERO.Core.Tactical
{
    public class GameSpeedController : MonoBehaviour
    {
        public GameObject gameSpeedEditorContainer;
        public TMPro.TextMeshProUGUI gameSpeedEditorValue;

        public GameObject gameSpeedContainer;
        public TMPro.TextMeshProUGUI gameSpeedValue;

        private Match match;
        private bool editorMode = false;
        /// <summary>
        /// Starts at 0, so in editor mode the first `Update` that sees a nonzero speed writes the
        /// label.
        /// </summary>
        private float lastGameSpeedSetting = 0;


        private void Awake()
        {
            
        }

        private void OnDestroy()
        {
            // Removes the handler that `init` attaches; the two must stay paired.
            Service<SupervisorService>.GetInstance().events.TutorialSetGuidedMode -= guidedModeChangeHandler;
        }

        private void guidedModeChangeHandler(object sender, GameEventArgsBool e)
        {
            // The editor panel ignores guided mode, and only the normal panel is reset and hidden.
            if(!editorMode)
            {
                if(e.setting)
                {
                    // The speed is reset and the label refreshed before hiding, so the label is
                    // already correct when the panel is shown again.
                    match.resetGameSpeed();
                    updateText();
                    gameSpeedContainer.SetActive(false);
                }
                else
                {
                    gameSpeedContainer.SetActive(true);
                }
            }
        }

        public void init(Match match)
        {
            this.match = match;
            editorMode = match.state.campaign.campaignData.getRunningFromEditor();

            // `editorMode` is fixed here for the life of this controller, and both `Update` and
            // the guided-mode handler branch on it.
            if(editorMode)
            {
                gameSpeedEditorContainer.SetActive(true);
                gameSpeedContainer.SetActive(false);
            }
            else
            {
                gameSpeedEditorContainer.SetActive(false);
                gameSpeedContainer.SetActive(true);
                // Only the normal label is written here; the editor label is filled by `Update`.
                updateText();
            }


            Service<SupervisorService>.GetInstance().events.TutorialSetGuidedMode += guidedModeChangeHandler;
        }

        private void Update()
        {
            // `editorMode` is false until `init`, so the short-circuit keeps `Update` from reading
            // the still-null `match`.
            if (editorMode && lastGameSpeedSetting != match.getGameSpeed())
            {
                gameSpeedEditorValue.text = match.getGameSpeed().ToString();
                lastGameSpeedSetting = match.getGameSpeed();
            }
        }

        public void handleButtonPress()
        {
            // Rounded speed 1 goes to 3, and any other rounded speed goes to 2. For example 1 → 3,
            // then 3 → 2, then 2 stays 2.
            if (Mathf.RoundToInt(match.getGameSpeed()) == 1)
            {
                match.setGameSpeedAbsolute(3);
            }
            else
            {
                match.setGameSpeedAbsolute(2);
            }
            updateText();
        }

        public void OnEnable()
        {
            // `OnEnable` can run before `init`; the null-conditional then yields null, which
            // concatenates as empty text.
            UnityEngine.Debug.Log("Speed control enable: " + match?.getGameSpeed().ToString() + "x");
            if (!editorMode && match != null)
            {
                UnityEngine.Debug.Log("Speed control update text: " + match.getGameSpeed().ToString() + "x");
                updateText();
            }
        }

        private void updateText()
        {
            // A speed of 2 is shown as "2x".
            gameSpeedValue.text = match.getGameSpeed().ToString() + "x";
        }

    }
}
