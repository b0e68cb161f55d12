using System.Linq;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;
using JALNERO.Database.Stock.Manager;
using JALNERO.UI.CampaignManager.LoadoutEditor;
using JALNERO.UI.CampaignManager.Modals;
using JALNERO.UI.CampaignManager.Fitting;
using JALNERO.UI.CampaignManager.Fitting.PortList;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class LoadoutTests
    {
        /// On the Outfitting tab, the first ship's loadout list's Create: a new loadout copying its
        /// fitting, "<New loadout>".
        static void createNew()
        {
            GameStart.line("click Outfitting");
            GameStart.line("click Ship");
            GameStart.line("click Loadout", 30);
            GameStart.line("click Create");
        }

        /// In the Design button's loadout editor, the new loadout chosen, its port's row clicked, Change,
        /// the turret chosen as its entry in the equipment list does (the story's tech tree lists no
        /// turrets), Equip, Save and Close; answers the loadout.
        static LoadoutData editAndSave(string turret, int port)
        {
            GameStart.line("click Design");
            GameStart.line("click Loadout");
            GameStart.line("click <New loadout>", 30);
            UnityEngine.Object.FindObjectsOfType<PortButton>().First(b => b.fittingPort.portNumber == port).OnPointerClick(new PointerEventData(EventSystem.current));
            GameStart.line("click Change");
            FittingUIService.selectTurret(GameDataGlobal.find<TurretData>(turret));
            GameStart.line("click Equip");
            GameStart.line("click Save");
            LoadoutData loadout = UnityEngine.Object.FindObjectOfType<LoadoutEditorController>().getSelectedLoadout();
            GameStart.line("click Loadout Editor/Close");
            return loadout;
        }

        /// The campaign screen's Design button opens the loadout editor with a row per loadout of the
        /// unlocked hulls, and shows the first loadout's ship fitted with its turrets.
        [Fact]
        public void TheDesignButtonOpensTheLoadoutEditorWithItsLoadoutsAndTheFirstOnesShip()
        {
            State state = GameStart.storyCampaign();
            GameStart.line("click Design");

            ModalManager modals = UnityEngine.Object.FindObjectOfType<ModalManager>();
            Assert.Equal(ModalManager.ModalTypes.Design, modals.GetCurrentModal());
            Assert.True(modals.loadoutEditorController.gameObject.activeSelf);
            Assert.Contains(modals.loadoutEditorController.loadoutListController.loadoutButtons,
                b => b.loadoutData == state.loadoutManager.getDefaultLoadout("Prefabs/Units/Ships/Knight"));
            ShipStock ship = modals.loadoutEditorController.getSelectedShip();
            Assert.Equal("Prefabs/Units/Ships/Knight", ship.getPrefabName());
            Assert.Equal(new[] { "Turrets/lightLaser", "Turrets/mediumCannon" },
                ship.ops.GetComponentsInChildren<JALNERO.Core.Tactical.Ship.TurretController>().Select(t => t.prefabName));
        }

        /// The Outfitting tab: its first ship (a Knight at the home system) and a cheaper loadout
        /// of its hull, chosen from the loadout list; the cost difference goes to funds.
        [Fact]
        public void ApplyingACheaperLoadoutRefitsTheShipAndRefundsTheDifference()
        {
            State state = GameStart.storyCampaign();
            createNew();
            LoadoutData loadout = editAndSave("Turrets/pointDefence", 1);
            // the new loadout is still the ship's chosen one: the hull's standard (labelled Knight) first, then it
            GameStart.line("click Outfitting");
            GameStart.line("click Loadout", 30);
            GameStart.line("click Loadouts/Knight");
            int before = StoryCampaign.funds(state);
            GameStart.line("click Loadout", 30);
            GameStart.line("click <New loadout>");
            ShipStock ship = UnityEngine.Object.FindObjectOfType<LoadoutSelectorController>().getSelectedShip();

            Assert.Equal("Prefabs/Units/Ships/Knight", ship.getPrefabName());
            Assert.Equal(before + 800 - 400, StoryCampaign.funds(state));
            Assert.Equal("Turrets/pointDefence", ship.getAttachment<TurretStock>(1).getPrefabName());
            Assert.Equal("Turrets/lightLaser", ship.getAttachment<TurretStock>(0).getPrefabName());
            Assert.True(state.loadoutManager.compare(loadout.shipPresetData, ship.getShipPreset()));
        }

        [Fact]
        public void QueuedBuildKeepsTheLoadoutAsOrdered()
        {
            State state = GameStart.storyCampaign();
            ShipStock station = StoryCampaign.home(state).getStation(StoryCampaign.player(state));
            ShipStock knight = StoryCampaign.home(state).getAllShips(StoryCampaign.player(state)).First(s => s.getPrefabName() == "Prefabs/Units/Ships/Knight");
            createNew();
            LoadoutData loadout = editAndSave("Turrets/missileLauncher", 1);
            new Transactions(state).doShipBuild(knight.getGameData<ShipData>(), loadout, station.shipyard, 1, true);

            editAndSave("Turrets/pointDefence", 1);
            StoryCampaign.turn();

            ShipStock built = StoryCampaign.home(state).getAllShips(StoryCampaign.player(state)).Last(s => s.getPrefabName() == "Prefabs/Units/Ships/Knight");
            Assert.NotSame(knight, built);
            Assert.Equal("Turrets/missileLauncher", built.getAttachment<TurretStock>(1).getPrefabName());
        }

        [Fact]
        public void TheLastLoadoutOfAHullCannotBeDeletedAndADeletedDefaultIsReplaced()
        {
            State state = GameStart.storyCampaign();
            string hull = "Prefabs/Units/Ships/Knight";
            LoadoutData standard = state.loadoutManager.getDefaultLoadout(hull);

            Assert.False(state.loadoutManager.deleteLoadout(standard));

            LoadoutData extra = state.loadoutManager.addLoadout(GameDataGlobal.find<ShipData>(hull));
            state.loadoutManager.setDefault(extra);
            Assert.True(state.loadoutManager.deleteLoadout(extra));
            Assert.Same(standard, state.loadoutManager.getDefaultLoadout(hull));
            Assert.Single(state.loadoutManager.getLoadouts(hull));
        }
    }
}
