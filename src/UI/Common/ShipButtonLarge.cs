/*
 * Drives one ship button in a selection list, which can stand for a hull type, a saved loadout
 * design, or a stocked ship with its own hull damage and upgrade level. Each init overload fills
 * the labels and icons for its kind. The stock overload runs the hull overload first, then adds
 * its loadout name, health bar and upgrade mark. A click passes the most specific of these to the
 * select controller, and updateHighlightState asks that same controller what is selected to toggle
 * the highlight.
 */
using JALNERO.Core;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Tutorial;
using JALNERO.Data;
using JALNERO.Database;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JALNERO.UI.Common {
    public class ShipButtonLarge : MonoBehaviour, IPointerClickHandler, Interfaces.ISelectable {

        public JALNERO.Core.Tactical.Ship.OperationsControl ops;
        public JALNERO.Data.ShipData shipData;
        
        public LoadoutData loadoutData;
        public DatabaseShip databaseShip;


        public TextMeshProUGUI loadoutName;
        public TextMeshProUGUI hullName;

        public TextMeshProUGUI loadoutNameShadow;
        public TextMeshProUGUI hullNameShadow;

        public Image icon;
        public Image renderedIcon;
        public Image buttonImage;
        public Button button;
        public Image selectedImage;



        public Image healthBar;
        public Image healthBarBg;

        public Text markNumber;
        /// <summary>
        /// Starts true, so a hull-only button ignores clicks until updateLockedState has run and
        /// cleared it.
        /// </summary>
        public bool isLocked = true;

        private TutorialElement tutorialElement;
        public string tutorialContext = "shipyard";

        public GameObject lockedImageContainer;
        private State state;
        private Interfaces.IShipSelectController shipListController;


        public void init(ShipStock shipStock, Interfaces.IShipSelectController shipListController)
        {
            loadoutData = shipStock.loadoutData;
            state = Service<SupervisorService>.GetInstance().match.state;
            // The hull overload hides loadoutName and sets shipData, the controller and the hull
            // label. The lines after it switch the loadout label back on and may hide the hull
            // label again.
            init(shipStock.getGameData<ShipData>(), shipListController);
            loadoutName.text = state.loadoutManager.getName(loadoutData, shipStock.getGameData<ShipData>());
            loadoutName.gameObject.SetActive(true);
            // Only non-default loadouts show the hull name under their own name; a default loadout
            // shows its name alone.
            if (loadoutData != null && state.loadoutManager.isDefault(loadoutData) == false)
            {
                hullName.text = shipStock.getGameData<ShipData>().getDisplayName();
                hullName.gameObject.SetActive(true);
            }
            else
            {
                hullName.gameObject.SetActive(false);
            }

            // databaseShip is set after the inner init, so the locked state is updated again here.
            databaseShip = new DatabaseShip(shipStock);
            updateLockedState();

            if (healthBarBg != null)
            {
                // Fill is current hull over the systems' maximum. For example, 30 of 120 gives
                // 0.25, and that ratio also picks the bar colour.
                float hullHealth = (float)databaseShip.shipStock.getHull() / (float)databaseShip.shipStock.getSystems().getMaxHull();
                healthBar.fillAmount = hullHealth;

                healthBar.color = Colors.getBarColor(hullHealth, Bars.Hull);
                healthBarBg.gameObject.SetActive(true);
            }
            

        }

        public void init(JALNERO.Data.LoadoutData loadoutData, Interfaces.IShipSelectController shipListController)
        {
            this.loadoutData = loadoutData;
            state = Service<SupervisorService>.GetInstance().match.state;
            // The hull type is looked up by the prefab name in the loadout's preset.
            shipData = GameDataGlobal.find<ShipData>(loadoutData.shipPresetData.shipPrefabName);
            loadoutName.text = state.loadoutManager.getName(loadoutData, shipData);

            if (loadoutData != null && state.loadoutManager.isDefault(loadoutData) == false)
            {
                hullName.text = shipData.getDisplayName();
                hullName.gameObject.SetActive(true);
            }
            else
            {
                hullName.gameObject.SetActive(false);
            }

            if (icon != null) {
                icon.sprite = shipData.sprite;
            }

            renderedIcon.sprite = shipData.renderedSprite;

            this.shipListController = shipListController;

            // Designs carry no damage, so the health bar is hidden.
            if (healthBarBg != null)
            {
                healthBarBg.gameObject.SetActive(false);
            }

            updateLockedState();


            tutorialElement = GetComponent<TutorialElement>();
            if (tutorialElement != null)
            {
                // Unlike the hull overload, this tag always uses the shipyard prefix and ignores
                // tutorialContext.
                tutorialElement.SetTutorialTag("shipyard/shipbutton/" + shipData.prefabName);
            }
        }

        public void init(ShipData shipData, Interfaces.IShipSelectController shipListController)
        {

            if (tutorialElement == null)
            {
                tutorialElement = GetComponent<TutorialElement>();
            }

            if (loadoutName != null)
            {
                loadoutName.gameObject.SetActive(false);
            }
  
            state = Service<SupervisorService>.GetInstance().match.state;
            // With no hull given, the button shows a placeholder label and hides both icons, and
            // it keeps its earlier shipData, controller and lock state.
            if (shipData != null)
            {
                hullName.text = shipData.getDisplayName();
                hullName.gameObject.SetActive(true);

                if (icon != null)
                {
                    icon.sprite = shipData.sprite;
                    icon.gameObject.SetActive(true);
                }

                renderedIcon.sprite = shipData.renderedSprite;
                renderedIcon.gameObject.SetActive(true);

                this.shipData = shipData;
                this.shipListController = shipListController;

                if (healthBarBg != null)
                {
                    healthBarBg.gameObject.SetActive(false);
                }
                
                updateLockedState();

                if (tutorialElement != null)
                {
                    // The tag joins tutorialContext, the /shipbutton/ segment and the hull's
                    // prefab name.
                    tutorialElement.SetTutorialTag(tutorialContext + "/shipbutton/" + shipData.prefabName);
                }

            }
            else
            {
                hullName.text = "None selected";
                renderedIcon.gameObject.SetActive(false);
                if (icon != null)
                {
                    icon.gameObject.SetActive(false);
                }
            }
        }

        public TutorialElement getTutorialElement()
        {
            return tutorialElement;
        }

        /// <summary>
        /// The button is locked only when three things hold: the local player's faction has not
        /// unlocked the hull, it is not a stocked ship, and a lock overlay exists. A button without
        /// lockedImageContainer is never locked. Unlocked buttons show a mark, which is the
        /// faction's tech level for the hull or the stocked ship's own upgrade level.
        /// </summary>
        public void updateLockedState()
        {
            if (Service<SupervisorService>.GetInstance().match.state.tech.isUnlocked(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction, shipData) == false
                && databaseShip == null && lockedImageContainer != null)
            {
                lockedImageContainer.SetActive(true);
                isLocked = true;
            }
            else
            {
                if (lockedImageContainer != null)
                {
                    lockedImageContainer.SetActive(false);
                }

                isLocked = false;
                if (databaseShip == null)
                {
                    markNumber.text = Service<SupervisorService>.GetInstance().match.state.tech.getLevel(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction, shipData).ToString();
                }
                else
                {
                    markNumber.text = databaseShip.shipStock.getUpgradeLevel().ToString();
                }
            }
        }

        public void OnPointerClick(PointerEventData data)
        {
            // Only the left button selects. A stocked ship wins over a loadout, and a bare hull is
            // passed only when it is unlocked.
            if (data.button == PointerEventData.InputButton.Left)
            {
                if (shipListController != null)
                {
                    if (databaseShip != null)
                        shipListController.selectShip(databaseShip.shipStock);
                    else if (loadoutData != null)
                        shipListController.selectShip(loadoutData);
                    else if (!isLocked)
                        shipListController.selectShip(shipData);
                }
            }
        }

        /// <summary>
        /// Matching runs in a different order from clicks: loadout first, then stocked ship, then
        /// hull. shipListController must already be set, since it is used here without a check.
        /// </summary>
        public void updateHighlightState()
        {
            bool select = false;

            if (loadoutData != null)
            {
                // The object casts make these reference comparisons, bypassing any overloaded ==
                // on the compared types.
                select = (object)shipListController.getSelectedDesign() == (object)loadoutData;
            }
            else if (databaseShip != null)
            {
                select = (object)shipListController.getSelectedShip() == (object)databaseShip.shipStock;
            }
            else
            {
                select = (object)shipListController.getSelectedShipData() == (object)shipData;
            }

            if (select)
            {
                selectedImage.gameObject.SetActive(true);
            }
            else
            {
                selectedImage.gameObject.SetActive(false);
            }

        }


    }
}
