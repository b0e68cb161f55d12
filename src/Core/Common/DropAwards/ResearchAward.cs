/*
 * Drop award that adds an amount of research to the local player's faction when applied; it is
 * always fulfilled and never reported as new.
 */
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using UnityEngine;

namespace JALNERO.Core.Common.DropAwards
{
    public class ResearchAward : IAward
    {
        private bool _isApplied = false;
        private float amount;
        private static Sprite resourcesImage;

        public ResearchAward(Common.ItemDrops.ItemDropFactory.Rarity rarity)
        {
            // The rarity is not read: every award built this way is worth 100.
            amount = 100f;
            // Only this constructor loads the icon; because the field is static, one load serves
            // all later instances, including those built from an amount.
            if (resourcesImage == null) resourcesImage = Resources.Load("Resources/UI/icons/managerIcons/research") as Sprite;
        }

        public ResearchAward(int amount)
        {
            this.amount = amount;
        }

        public bool isFulfilled()
        {
            return true;
        }

        public bool isApplied()
        {
            return _isApplied;
        }

        public void applyAward()
        {

            Faction lpf = Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction;
            // The float amount is truncated to int before it is added under the faction's id.
            Service<SupervisorService>.GetInstance().match.state.factionStates.addToResearch(lpf.factionId, (int)amount);

            _isApplied = true;
        }

        public Sprite getIcon()
        {
            return resourcesImage;
        }

        public string getName()
        {
            return "Research Award";
        }

        public string getDescription()
        {
            return amount.ToString();
        }

        public bool wasNew()
        {
            return false;
        }
    }
}
