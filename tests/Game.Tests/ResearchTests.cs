/*
 * Tests the research economy: a fitted research lab earns research each turn, the tech tree spends
 * it to unlock tech, and tech levels survive export and import. research opens the tree from the
 * research counter, finds the item by its label, optionally marks it unreachable, clicks it and
 * reports whether it now shows as researched. Tests start a story campaign, set research directly
 * where needed and check both the tree item and state.tech.
 */
using System.Linq;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;
using JALNERO.UI.CampaignManager.TechTree;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ResearchTests
    {
        /// The tech tree opened by the research counter, and the item labelled with the tech
        /// clicked; unreachable marks it as the tree marks an item whose parents are unresearched.
        static bool research(State state, string label, bool unreachable = false)
        {
            GameStart.line("click Research");
            // Single throws unless exactly one tree item has this label.
            TechTreeUIItem item = Object.FindObjectsOfType<TechTreeUIItem>().Single(i => i.configurableButton.text.textComponentTM.text == label);
            // Marked before the click, so the click meets an item that the tree treats as
            // unreachable.
            if (unreachable) item.setResearchableState(false);
            GameStart.line("click " + label);
            // This is the item's displayed state, not the tech store; callers check state.tech
            // separately when that matters.
            return item.getResearchedState();
        }

        [Fact]
        public void ResearchLabFittedInTheModuleEditorIsPaidAndEarnsResearchEachTurn()
        {
            State state = GameStart.storyCampaign();
            Faction me = StoryCampaign.player(state);
            ShipStock station = StoryCampaign.home(state).getStation(me);
            Assert.Contains(state.tech.getAllUnlockedModules(me), m => m.prefabName == "Modules/researchLab");

            int funds = StoryCampaign.funds(state);

            // The station's module editor: the refinery's slot, then the lab among the modules it takes.
            GameStart.line("click Sol Gate");
            GameStart.line("click Station");
            GameStart.line("click Ore refinery");
            GameStart.line("click Research lab");
            // Attachment 9 is the refinery's slot, which now holds the lab.
            Assert.Equal("Modules/researchLab", station.getAttachment<ModuleStock>(9).getPrefabName());
            // Funds drop by exactly the lab's tradeCost and nothing more.
            Assert.Equal(funds - GameDataGlobal.find<ModuleData>("Modules/researchLab").tradeCost, StoryCampaign.funds(state));

            Assert.Equal(0, state.factionStates.getResearch(me.factionId));
            StoryCampaign.turn();
            // One turn with the powered lab takes research from 0 to 25.
            Assert.Equal(25, state.factionStates.getResearch(me.factionId));

            // Unpowered, the lab earns nothing the next turn, so research stays at 25.
            station.getAttachment<ModuleStock>(9).isPowered = false;
            StoryCampaign.turn();
            Assert.Equal(25, state.factionStates.getResearch(me.factionId));
        }

        [Fact]
        public void ResearchingAHullFromTheTreeSpendsResearchAndOpensItAtTheShipyard()
        {
            State state = GameStart.storyCampaign();
            Faction me = StoryCampaign.player(state);
            ShipData recon = GameDataGlobal.find<ShipData>("Prefabs/Units/Ships/recon-frigate");
            Assert.False(state.tech.isUnlocked(me, recon));
            // With 30 research and the recon frigate costing 25, the purchase leaves 5, as checked
            // below.
            state.factionStates.setResearch(me.factionId, 30, true);

            Assert.True(research(state, "Recon frigate"));

            Assert.True(state.tech.isUnlocked(me, recon));
            Assert.Equal(5, state.factionStates.getResearch(me.factionId));
            var yard = StoryCampaign.home(state).getStation(me).shipyard;
            // Unlocking the hull makes the home shipyard list a build entry with the frigate's
            // weight class.
            Assert.Contains(yard.getBuildData(false), b => b.weightClass == recon.weightClass);
        }

        [Fact]
        public void TreeRefusesTechThatIsUnaffordableUnreachableOrOwned()
        {
            State state = GameStart.storyCampaign();
            Faction me = StoryCampaign.player(state);
            // 39 is enough for the recon frigate (25) but is expected to fall short of the repair
            // bay.
            state.factionStates.setResearch(me.factionId, 39, true);

            // Refused as unaffordable.
            Assert.False(research(state, "Repair bay"));
            // Refused although affordable, because the item is marked unreachable.
            Assert.False(research(state, "Recon frigate", unreachable: true));
            // Owned already: shown researched, and not paid for again.
            Assert.True(research(state, "Research lab"));
            // Research stays at 39: no refused or already-owned item charged anything.
            Assert.Equal(39, state.factionStates.getResearch(me.factionId));
            Assert.False(state.tech.isUnlocked(me, GameDataGlobal.find<ModuleData>("Modules/repairBay")));
        }

        [Fact]
        public void TechLevelsSurviveExportAndImport()
        {
            State state = GameStart.storyCampaign();
            Faction me = StoryCampaign.player(state);
            ModuleData bay = GameDataGlobal.find<ModuleData>("Modules/repairBay");
            // Adding the same tech twice raises its level to 2.
            state.tech.add(me, bay);
            state.tech.add(me, bay);

            // The snapshot holds level 2 of the bay and no recon frigate; the two additions after
            // it must be undone by the import.
            var saved = state.tech.exportStateData();
            state.tech.add(me, bay);
            state.tech.add(me, GameDataGlobal.find<ShipData>("Prefabs/Units/Ships/recon-frigate"));
            state.tech.importStateData(saved);

            Assert.Equal(2, state.tech.getLevel(me, bay));
            Assert.True(state.tech.isUnlocked(me, bay));
            // The Knight is unlocked from the campaign's start and is still unlocked after the
            // import.
            Assert.True(state.tech.isUnlocked(me, GameDataGlobal.find<ShipData>("Prefabs/Units/Ships/Knight")));
            Assert.False(state.tech.isUnlocked(me, GameDataGlobal.find<ShipData>("Prefabs/Units/Ships/recon-frigate")));
        }
    }
}
