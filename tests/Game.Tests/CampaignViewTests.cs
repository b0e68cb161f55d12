using System.Linq;
using JALNERO.Core.GameState;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CampaignViewTests
    {
        /// What the player's `show NAME` reads: the texts of the active object of that name and its children.
        static string[] shown(string name)
        {
            GameObject go = GameObject.Find(name);
            return go.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).Concat(go.GetComponentsInChildren<Text>().Select(t => t.text)).ToArray();
        }

        /// The threat meter shows a dit per threat level and the breakdown the production and upkeep;
        /// a ship ordered, then End Turn: the threat rises by one and the built ship's upkeep shows.
        [Fact]
        public void ThreatMeterAndBreakdownFollowTheTurn()
        {
            GameStart.newDataFolder();
            State state = GameStart.storyCampaign();
            FactionStates fs = state.factionStates;
            string[] breakdown() => new[] { fs.getIncomingResources(fs.localPlayerFaction).stations, fs.getIncomingResources(fs.localPlayerFaction).ships,
                fs.getIncomingResources(fs.localPlayerFaction).locations, fs.getUpkeepResourceCost(fs.localPlayerFaction).stations,
                fs.getUpkeepResourceCost(fs.localPlayerFaction).ships }.Select(v => v.ToString()).ToArray();
            Assert.Equal(1, state.campaign.threatLevel);
            Assert.Single(shown("Threat"));
            string[] before = breakdown();
            Assert.Equal(before, shown("Breakdown"));

            foreach (string line in new[] { "click Sol Gate", "click Station", "click Construction", "click Build", "click Purchase" }) GameStart.line(line);
            Assert.True(GameStart.turn());
            Host.RunFrames(60);

            Assert.Equal(2, state.campaign.threatLevel);
            Assert.Equal(2, shown("Threat").Length);
            Assert.NotEqual(before, breakdown());
            Assert.Equal(breakdown(), shown("Breakdown"));
        }

        /// The fleet's arrival at the start lights the unread light; opening the list puts it out.
        [Fact]
        public void UnreadLightGoesOffOnceTheListIsOpened()
        {
            State state = GameStart.storyCampaign();
            Assert.True(state.notificationController.hasUnread);
            Assert.NotNull(GameObject.Find("Unread"));

            GameStart.line("set Notifications true");

            Assert.False(state.notificationController.hasUnread);
            Assert.Null(GameObject.Find("Unread"));
        }

        /// The Outfitting tab lists the tech: the starting fleet's Knight unlocked at mark 1, the Recon
        /// frigate (researched in the tech tree) locked.
        [Fact]
        public void TechUnlocksListTheTechWithMarksAndLocks()
        {
            GameStart.storyCampaign();
            GameStart.line("click Outfitting");

            Assert.Equal(new[] { "Knight", "Mark", "1" }, shown("Tech Unlocks").SkipWhile(t => t != "Knight").Take(3));
            Assert.Equal(new[] { "Recon frigate", "Locked" }, shown("Tech Unlocks").SkipWhile(t => t != "Recon frigate").Take(2));
        }
    }
}
