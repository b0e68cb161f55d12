/*
 * Shows one ship in a fleet panel with its icon, rank, count, damage bar and missing-turret
 * marker. It also shows a ship info popup when the pointer is over it. It has two init paths: one
 * for a real ShipStock, which can be dragged and shows damage, and one for a ShipPresetData in a
 * panel with no fleet, which stays passive. The getters give the data the drop handlers need to
 * move the ship.
 */
namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    using JALNERO.Core.Common.UI;
    using JALNERO.Core.GameState.Stock;
    using JALNERO.Core.Starmap;
    using JALNERO.Core.Supervisor;
    using JALNERO.Database.Localization;
    using JALNERO.Data;
    using JALNERO.UI.CampaignManager.Fitting;

    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    using Service = JALNERO.Service<JALNERO.Core.IconService>;

    /// <summary>
    /// UI Container for a single ship in a StarFleet. Part of the Fleet Dropper system.
    /// </summary>
    public class FleetItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public HubDataManager hubDataManager;
        public FactionFleet factionFleet;

        /// <summary>
        /// Both init paths set this to 1, so each item stands for a single ship.
        /// </summary>
        private int count;
        private ShipPresetData shipPresetData;
        private ShipData shipData;
        /// <summary>
        /// Stays null for items built from presets; OnPointerEnter uses that to pick which data to
        /// show.
        /// </summary>
        private ShipStock shipStock;
        private StarSystem location;
        private Faction f;
        public Image hoverImage;

        public Image icon;
        public Text countText;
        public Image rankIcon;
        public FleetItemDragHandler fleetItemDragHandler;
        public ShipInfo shipInfo;
        public BarController healthBarController;
        public Image missingTurretsImage;

        /// <summary>
        /// Holds the localized display name; initFromShipData sets it.
        /// </summary>
        public string testname;

        /// <summary>
        /// Needs factionFleet and its fleet to be set beforehand, because the drag rule reads them.
        /// </summary>
        public void init(ShipStock item, StarSystem location, Faction f)
        {
            this.shipData = item.getGameData<ShipData>();
            
            this.shipStock = item;
            this.initFromShipData(this.shipData);

            // The rank index is worked out from the ship's experience.
            this.rankIcon.sprite = Service.GetInstance().getRankIcon(VeterancyData.getRankFromXp(shipStock.getXp()).rankIndex);
            this.setCount(1);
            this.setLocation(location);
            this.setFaction(f);

            // Dragging is allowed only for ships of the local player's fleets that are not
            // retreating.
            if (this.factionFleet.fleet.faction != Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction
                || this.factionFleet.fleet.isRetreating())
            {
                this.fleetItemDragHandler.enabled = false;
            }
            else
            {
                this.fleetItemDragHandler.enabled = true;
            }

            // The health bar appears only when the hull is below its maximum, so undamaged ships
            // show no bar.
            if (item.getHull() < item.getMaxHull())
            {
                this.healthBarController.gameObject.SetActive(true);
                this.healthBarController.setValue(item.getHullAsFraction());
            }
            else
            {
                this.healthBarController.gameObject.SetActive(false);
            }

            if (item.loadoutData == null)
            {
                Service<SupervisorService>.GetInstance().match.state.loadoutManager.getDefaultLoadout(item.getPrefabName());
            }

            this.missingTurretsImage.gameObject.SetActive(item.isMissingTurrets());
        }

        /// <summary>
        /// Preset items have no experience, so they get rank index 0. They cannot be dragged and
        /// show no damage or missing turrets.
        /// </summary>
        public void init(ShipPresetData item, StarSystem location, Faction f)
        {
            this.shipPresetData = item;
            this.shipData = GameDataGlobal.find<ShipData>(item.shipPrefabName);

            this.initFromShipData(this.shipData);

            this.rankIcon.sprite = Service.GetInstance().getRankIcon(0);
            this.setCount(1);
            this.setLocation(location);
            this.setFaction(f);
            
            this.fleetItemDragHandler.enabled = false;
            this.healthBarController.gameObject.SetActive(false);
            this.missingTurretsImage.gameObject.SetActive(false);
        }

        private void initFromShipData(ShipData shipData)
        {
            this.icon.sprite = shipData.renderedSprite;
            // The ShipData's own displayName is passed as the second argument.
            this.testname = Localize.GetText(shipData.getTranslationKey("displayName"), shipData.displayName);
        }

        public void setCount(int count)
        {
            this.countText.text = count.ToString();
            this.count = count;
        }

        public int getCount()
        {
            return this.count;
        }

        public void setLocation(StarSystem location)
        {
            this.location = location;
        }

        public StarSystem getLocation()
        {
            return this.location;
        }

        public void setFaction(Faction f)
        {
            this.f = f;
        }

        public Faction getFaction()
        {
            return this.f;
        }

        public ShipData getShipData()
        {
            return this.shipData;
        }

        public ShipStock getShip()
        {
            return this.shipStock;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Real ships fill the popup from their stock; preset items fill it from the preset.
            if (this.shipStock != null)
            {
                this.shipInfo.populateShipData(this.shipStock);
            }
            else
            {
                this.shipInfo.populateShipData(this.shipPresetData);
            }
            
            this.shipInfo.gameObject.SetActive(true);
            this.hoverImage.gameObject.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            this.shipInfo.gameObject.SetActive(false);
            this.hoverImage.gameObject.SetActive(false);
        }
    }
}
