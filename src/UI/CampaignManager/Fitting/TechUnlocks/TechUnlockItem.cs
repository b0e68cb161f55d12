/*
 * Represents one tech entry. It shows a mark level when the local player's faction has unlocked it
 * and a locked icon when it has not, plus a localized name and an icon chosen by data type.
 * Hovering reports the entry to techUnlockController, which init does not set, so that field must
 * already be assigned.
 */
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.Database.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Fitting.TechUnlocks
{
    public class TechUnlockItem : MonoBehaviour, IPointerEnterHandler
    {
        public Image icon;

        public Text nameLabel;

        public Text markLevel;
    
        public GameObject markContainer;

        public GameObject lockedIcon;
        public TechUnlockController techUnlockController;

        private GameDataGlobal gameData;


        public void init(GameDataGlobal newGameData)
        {       
            gameData = newGameData;
            bool isUnlocked = SupervisorService.GetInstance().match.state.tech.isUnlocked(SupervisorService.GetInstance().match.state.factionStates.localPlayerFaction, gameData);
            // markNo stays 0 for locked tech, and it is only read and shown when the entry is
            // unlocked.
            int markNo = 0;
            if (isUnlocked)
            {
                markNo = SupervisorService.GetInstance().match.state.tech.getLevel(SupervisorService.GetInstance().match.state.factionStates.localPlayerFaction, gameData);
                markContainer.SetActive(true);
                markLevel.text = markNo.ToString();
                lockedIcon.SetActive(false);
            }
            else
            {
                markContainer.SetActive(false);
                lockedIcon.SetActive(true);
            }
          

            nameLabel.text = Localize.GetText(gameData.getTranslationKey("displayName"), gameData.displayName);

            if (gameData is TurretData)
            {
                TurretData td = (TurretData) gameData;
                icon.sprite = td.largeIcon;
            }
            else if (gameData is ShipData)
            {
                ShipData sd = (ShipData) gameData;
                // Ships use their rendered sprite, while turrets use largeIcon and modules use
                // icon.
                icon.sprite = sd.renderedSprite;
            }
            else if (gameData is ModuleData)
            {
                ModuleData sd = (ModuleData) gameData;
                icon.sprite = sd.icon;
            }
        }

        public void OnPointerEnter(PointerEventData data)
        {
            techUnlockController.updateData(gameData);
        }
    
    
    }
}
