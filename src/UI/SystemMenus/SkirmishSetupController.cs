/*
 * Creates fresh skirmish options each time the screen is enabled, then has the objective type
 * selector rebuild its list against them. launchGame passes the options to the supervisor.
 */
using JALNERO.Core;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using UnityEngine;
using UnityEngine.UI;
using JALNERO.Sys;
using TMPro;
using JALNERO.Menu;

namespace JALNERO.UI.SystemMenus
{
    public class SkirmishSetupController : MonoBehaviour
    {
        public InputField resourceValue;
        public GameOptions skirmishOptions;

        public ObjectiveTypeSelectController objectiveTypeSelectController;

        void OnEnable()
        {
            skirmishOptions = new GameOptions();
            skirmishOptions.setDefault(GameType.Skirmish);
            // This must follow the options creation, because init reads
            // skirmishOptions.objectiveType for its label.
            this.objectiveTypeSelectController.init();
        }

        
        public void launchGame()
        {
            Service<SupervisorService>.GetInstance().jumpMatchInit(SupervisorService.GameMode.Manager, GameType.Skirmish, skirmishOptions);
        }
        public void onResourcesChange(string value)
        {
            int r = 0;
            int.TryParse(value, out r);
        }
    }
}
