/*
 * Rebuilds the loadout list from scratch whenever `init`, a `PortFitting` event, creation, saving
 * or removal occurs. It makes one `LoadoutButton` per loadout of every unlocked ship that has
 * slots and is not a station. The selected loadout lives on the ship selection controller: this
 * class only forwards selection and tells each button to refresh. It also decides whether the
 * faction can afford a loadout and whether the selected ship differs from the selected loadout.
 * `init` should run before any rebuild, since the buttons and several methods use the ship
 * selection controller it stores.
 */
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core.Events.Args;
using JALNERO.Database.Localization;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using UnityEngine;
using UnityEngine.Localization;

namespace JALNERO.UI.CampaignManager.Fitting.Loadouts
{
    public class LoadoutListController : MonoBehaviour
    {
        /// <summary>
        /// Holds only the buttons from the latest rebuild. `updateList` destroys and clears them
        /// each time.
        /// </summary>
        public List<LoadoutButton> loadoutButtons = new List<LoadoutButton>();

        /// <summary>
        /// Hidden in `init`; visible rows are clones made from it.
        /// </summary>
        public LoadoutButton loadoutButtonTemplate;
        public GameObject createButton;
        public GameObject listContainer;
        public GameObject unavailableNotice;

        /// <summary>
        /// Read by each button to choose between full preset costs with free selection and cost
        /// differences with an affordability check.
        /// </summary>
        public bool inConfigurationMode;

        public LocalizedStringTable strategicStringTable;

        private IFittingShipSelectionController shipSelectionController;

        void Start()
        {
            // Subscribed in `Start` and removed in `OnDestroy`, so the event stops calling into a
            // destroyed list.
            Service<SupervisorService>.GetInstance().events.PortFitting += updateList;
        }

        void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.PortFitting -= updateList;
        }

        public void init(IFittingShipSelectionController ssc, bool useConfigurationMode)
        {
            shipSelectionController = ssc;
            inConfigurationMode = useConfigurationMode;
            loadoutButtonTemplate.gameObject.SetActive(false);
            // Called directly with null sender and args, since the rebuild does not use them.
            updateList(null, null);
        }

        public void createNew()
        {
            // Creates the loadout for the selected ship's data and copies its current preset, so a
            // ship must be selected.
            JALNERO.Data.LoadoutData loadout = Service<SupervisorService>.GetInstance().match.state.loadoutManager.addLoadout(shipSelectionController.getSelectedShip().getGameData<ShipData>());
            // The default name is the localized "newLoadout" text wrapped in angle brackets.
            loadout.displayName = "<" + JALNERO.Database.Localization.Localize.GetTranslatedText("newLoadout", strategicStringTable, "") + ">";
            loadout.shipPresetData = shipSelectionController.getSelectedShip().getShipPreset();
            loadout.deleteable = true;
            Debug.Log(Service<SupervisorService>.GetInstance().match.state.loadoutManager.getPresetCost(shipSelectionController.getSelectedShip().getShipPreset()));
            updateList(null, null);
            // The list is rebuilt before selecting, so the new loadout already has a button when
            // selection states refresh.
            selectLoadout(loadout);
        }

        public void createNewBlank()
        {
            JALNERO.Data.LoadoutData loadout = Service<SupervisorService>.GetInstance().match.state.loadoutManager.addLoadout(null);
            loadout.displayName = "<" + JALNERO.Database.Localization.Localize.GetTranslatedText("newLoadout", strategicStringTable, "") + ">";
            // The new preset's only set field is the selected ship's prefab name.
            loadout.shipPresetData = new ShipPresetData() {shipPrefabName = shipSelectionController.getSelectedShip().getShipPreset().shipPrefabName};
            loadout.deleteable = true;
            updateList(null, null);
            selectLoadout(loadout);
        }

        public void saveLoadout(LoadoutData loadout)
        {
            // Saving overwrites the loadout's preset with the selected ship's current preset.
            loadout.shipPresetData = shipSelectionController.getSelectedShip().getShipPreset();
            updateList(null, null);
        }

        public void removeLoadout(LoadoutData loadout)
        {
            Service<SupervisorService>.GetInstance().match.state.loadoutManager.deleteLoadout(loadout);
            updateList(null,null);
        }

        public bool canAffordLoadout(LoadoutData loadout)
        {
            // Funds plus cost difference must not go below zero. With 500 funds, a difference of
            // -300 leaves 200 and is affordable, while -600 leaves -100 and is not. A result of
            // exactly zero counts as affordable.
            if (Service<SupervisorService>.GetInstance().match.state.factionStates.getFunds(shipSelectionController.getSelectedShip().getFaction().factionId) + 
                Service<SupervisorService>.GetInstance().match.state.loadoutManager.getCostDifference(shipSelectionController.getSelectedShip().getShipPreset(), loadout) >= 0)
            {
                return true;
            }
            return false;
        }

        public void updateList(object sender, GameEventArgs e)
        {

            for (int i = 0; i < loadoutButtons.Count; i++)
            {
                Destroy(loadoutButtons[i].gameObject);
            }

            loadoutButtons.Clear();

            unavailableNotice.SetActive(false);
            State match = Service<SupervisorService>.GetInstance().match.state;

            List<ShipData> availableShips = new List<ShipData>();

            foreach (KeyValuePair<string, ShipData> pair in ShipData.list)
            {
                // A ship qualifies only if it has slots, is unlocked for the local player faction
                // and is not a station.
                if (pair.Value.slots.Count > 0 && match.tech.isUnlocked(match.factionStates.localPlayerFaction, pair.Value) && !pair.Value.isStation)
                {
                    availableShips.Add(pair.Value);
                }
            }

            List<LoadoutData> loadouts = new List<LoadoutData>();

            for (int i = 0; i < availableShips.Count; i++)
            {
                // Loadouts are grouped per ship, in the enumeration order of `ShipData.list`.
                loadouts.AddRange(match.loadoutManager.getLoadouts(availableShips[i].getPrefabName()));
            }

            for (int i = 0; i < loadouts.Count; i++)
            {
                LoadoutButton newLoadoutButton = UIController.createFromTemplate<LoadoutButton>(loadoutButtonTemplate.gameObject, true);
                newLoadoutButton.init(this, loadouts[i], shipSelectionController);
                for (int j = 0; j < loadoutButtons.Count; j++)
                {
                    // This compares the turret collections by reference. A match means two
                    // loadouts share one collection, so editing one would change the other. The
                    // code only logs a warning.
                    if (loadoutButtons[j].loadoutData.shipPresetData.turrets == loadouts[i].shipPresetData.turrets)
                    {
                        Debug.LogWarning("Reused loadout ref!");
                    }
                }
                loadoutButtons.Add(newLoadoutButton);
            }
            
            // Keeps the create button after all rebuilt loadout buttons.
            createButton.transform.SetAsLastSibling();
        }

        public void selectFirstLoadout()
        {
            // `First()` throws when the list holds no buttons.
            selectLoadout(loadoutButtons.First().loadoutData);
        }

        public void selectLoadout(LoadoutData loadoutData)
        {
            
            shipSelectionController.setSelectedLoadout(loadoutData);
            updateSelectedStates();

            // Selecting a loadout closes the list by deactivating it.
            gameObject.SetActive(false);
        }

        public void updateSelectedStates()
        {
            for (int i = 0; i < loadoutButtons.Count; i++)
            {
                loadoutButtons[i].updateSelectedState();
            }
        }

        public LoadoutData getSelectedLoadout()
        {
            return shipSelectionController.getSelectedLoadout();
        }

        public bool isShipDifferentToLoadout()
        {
            // True when the loadout manager's comparison finds the selected loadout's preset
            // differs from the selected ship's current preset.
            return !Service<SupervisorService>.GetInstance().match.state.loadoutManager.compare(getSelectedLoadout().shipPresetData, shipSelectionController.getSelectedShip().getShipPreset());
        }
    }
}
