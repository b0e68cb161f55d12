/*
 * Shows one fleet as a row of ship items, sorted by weight class, with its name, selection check,
 * retreat marker and repair icon. The first init overload builds the panel from a real StarFleet
 * and allows selection, renaming and drops only for the local player's faction. The second
 * overload builds a panel that has no fleet and is filled from ship presets, with every control
 * turned off. Both overloads clear the old items first, so calling them again rebuilds the panel
 * rather than adding to it. A panel that ends up with no items destroys its own GameObject.
 */
namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    using System.Collections.Generic;
    using System.Linq;

    using JALNERO.Core.GameState.Stock;
    using JALNERO.Core.Supervisor;
    using JALNERO.Data;

    using TMPro;

    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// UI Container for StarFleet. Holds all Fleet Items.
    /// </summary>
    public class FactionFleet : MonoBehaviour, IDropHandler
    {
        public GameObject fleetItemTemplate;

        /// <summary>
        /// Items made by the last init; clearExisting destroys them before any rebuild.
        /// </summary>
        public List<FleetItem> fleetItems = new List<FleetItem>();
        /// <summary>
        /// Null for panels built from presets; OnDrop tests this to refuse drops on them.
        /// </summary>
        public JALNERO.Core.Starmap.StarFleet fleet;
        public Faction faction;
        public FleetDropper fleetDropper;
        public TextMeshProUGUI fleetName;
        public TMP_InputField fleetNameField;
        public Image fleetNameHoverImage;
        public Image selected;
        public GameObject repairIcon;
        public Image selectedCheck;
        public HubDataManager hubDataManager;
        public GameObject checkBox;
        public GameObject retreatingBox;
        
        void Start()
        {
            this.fleetItemTemplate.SetActive(false);
        }

        /// <summary>
        /// Selects this panel's fleet through the manager, passing false as the second argument.
        /// </summary>
        public void checkboxClick()
        {
            this.hubDataManager.selectFleet(this, false);
        }

        public void updateSelectionStatus()
        {
            // selectedFleets is keyed by StarFleet, so this compares against this panel's fleet
            // and not against the panel itself.
            bool selected = this.hubDataManager.selectedFleets.ContainsKey(this.fleet);
            this.selected.gameObject.SetActive(selected);
            this.selectedCheck.gameObject.SetActive(selected);
        }
        
        /// <summary>
        /// Rebuilds the panel from the fleet it already holds. Drop handlers call it after moving
        /// ships so the panel shows the fleet's current list.
        /// </summary>
        public void init()
        {
            if (this.fleet != null)
            {
                this.init(this.fleet);
            }
            else
            {
                Debug.LogError("No fleet specified");
            }
        }

        /// <summary>
        /// Sets faction and fleet before making the items, because FleetItem.init reads
        /// factionFleet.fleet to decide whether dragging is allowed.
        /// </summary>
        public void init(JALNERO.Core.Starmap.StarFleet fleet)
        {
            this.clearExisting();
            this.faction = fleet.faction;
            this.fleet = fleet;

            // Sorts by weight class in ascending order, so ships with classes 3, 1 and 2 are shown
            // as 1, 2, 3.
            var list = fleet.getList().OrderBy(x => x.getGameData<ShipData>().weightClass).ToList();

            for (int i = 0; i < list.Count; ++i)
            {
                GameObject g = (GameObject)Object.Instantiate(this.fleetItemTemplate);
                // Copies are placed next to the template under the same parent.
                g.transform.SetParent(this.fleetItemTemplate.transform.parent, false);
                g.SetActive(true);
                FleetItem fi = g.GetComponent<FleetItem>();
                fi.init(list[i], fleet.location, fleet.faction);
                this.fleetItems.Add(fi);
            }

            // For other factions the name gives no hover feedback and the selection checkbox is
            // hidden. For the local faction the checkbox is hidden only while the fleet is
            // retreating.
            if (this.fleet.faction != Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction)
            {
                this.fleetNameHoverImage.enabled = false;
                this.selectedCheck.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                this.fleetNameHoverImage.enabled = true;
                this.selectedCheck.transform.parent.gameObject.SetActive(!fleet.isRetreating());
            }
            
            this.fleetNameField.gameObject.SetActive(false);
            // Sets the text without firing change events, so the editor shows the current name
            // without triggering the rename handlers.
            this.fleetNameField.SetTextWithoutNotify(fleet.getName());
            this.fleetName.text = fleet.getName();

            retreatingBox.SetActive(fleet.isRetreating());
            
            // Destroy is deferred until the end of the frame in Unity, so the rest of this method
            // still runs.
            if (this.fleetItems.Count == 0)
            {
                // Destroy this object because no ships are in it.
                Destroy(this.gameObject);
            }

            // The repair icon is shown only when the fleet has damaged ships and the system has a
            // station whose strategic effects give a repair rate above zero.
            ShipStock stockStation = fleet.location.getStation(null, false);
            if (fleet.hasDamagedShips() && stockStation != null && stockStation.getStrategicEffects().shipRepairRate > 0)
            {
                this.repairIcon.SetActive(true);
            }
            else
            {
                this.repairIcon.SetActive(false);
            }
        }

        /// <summary>
        /// Makes one item for each unit in each preset's count. For example, a preset with count 3
        /// gives three items that each show a count of 1. Presets whose prefab name has no ShipData
        /// are skipped.
        /// </summary>
        public void init(List<ItemGroupData> ships, Faction f, JALNERO.Core.Starmap.StarSystem location)
        {
            this.clearExisting();
            this.faction = f;
            this.fleet = null;

            foreach (var shipCount in ships)
            {
                foreach (var shipPreset in shipCount.items)
                {
                    var shipData = GameDataGlobal.find<ShipData>(shipPreset.shipPresetData.shipPrefabName);

                    if (shipData != null)
                    {
                        for (int i = 0; i < shipPreset.count; ++i)
                        {
                            GameObject g = (GameObject)Object.Instantiate(this.fleetItemTemplate);
                            g.transform.SetParent(this.fleetItemTemplate.transform.parent, false);
                            g.SetActive(true);
                            FleetItem fi = g.GetComponent<FleetItem>();
                            fi.init(shipPreset.shipPresetData, location, f);
                            this.fleetItems.Add(fi);
                        }
                    }
                }
            }
           
            this.fleetNameHoverImage.enabled = false;
            this.selectedCheck.transform.parent.gameObject.SetActive(false);
            this.fleetNameField.gameObject.SetActive(false);
            this.fleetName.text = "";

            retreatingBox.SetActive(false);
            
            if (this.fleetItems.Count == 0)
            {
                // Destroy this object because no ships are in it.
                Destroy(this.gameObject);
            }

            this.repairIcon.SetActive(false);
        }

        /// <summary>
        /// Only the local player's fleets can be renamed; the name field is shown and focused.
        /// </summary>
        public void activateEditField()
        {
            if (this.fleet.faction == Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction)
            {
                this.fleetNameField.gameObject.SetActive(true);

                this.fleetNameField.Select();
            }
        }

        /// <summary>
        /// Shows the name the fleet returns after setName, not the raw text from the field.
        /// </summary>
        public void endEdit()
        {
            this.fleet.setName(this.fleetNameField.text);
            this.fleetName.text = this.fleet.getName();
            this.fleetNameField.gameObject.SetActive(false);
        }

        private void clearExisting()
        {
            for (int i = 0; i < this.fleetItems.Count; ++i)
            {
                Destroy(this.fleetItems[i].gameObject);
            }

            this.fleetItems.Clear();
        }

        /// <summary>
        /// Takes a drop only while an item is being dragged and only onto a real fleet of the local
        /// player. The one dragged ship is added to this fleet, and then the source panel and this
        /// panel are rebuilt.
        /// </summary>
        public void OnDrop(PointerEventData data)
        {
            GameObject itemBeingDragged = FleetItemDragHandler.itemBeingDragged;

            if (itemBeingDragged != null && this.fleet != null && this.fleet.faction == Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction)
            {
                FleetItem fleetItem = itemBeingDragged.gameObject.GetComponent<FleetItem>();

                List<ShipStock> items = new List<ShipStock>() { fleetItem.getShip() };
                this.fleet.add(items);
                // The source panel is rebuilt first. If it ends up with no ships it destroys
                // itself.
                fleetItem.factionFleet.init();
                this.init();
                // Hides the new-fleet drop area that the drag handler showed when the drag began.
                this.fleetDropper.transform.parent.gameObject.SetActive(false);
            }
        }
    }
}
