/*
 * Shows the local player's resource, protomatter and research figures for a location they own,
 * taken from the player's outfitting station there, and hides itself when the player is not an
 * owner.
 */
using JALNERO.Data;
using JALNERO.Database.Localization;
using System;   
using UnityEngine;
using UnityEngine.UI;
using JALNERO.Core.Starmap;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.GameState;
using TMPro;

namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    public class ProductionInfoController : MonoBehaviour
    {
        // Used by editor.

        
        public TextMeshProUGUI resourcesCount;
        public TextMeshProUGUI protomatterCount;
        public TextMeshProUGUI researchCount;
        
        public void init(FactionStates factionStates, StarSystem location)
        {
            // Shared ownership counts; the player only needs to be one of the owners.
            if (location.getOwners().Contains(factionStates.localPlayerFaction))
            {
                int resources = 0;
                int protomatter = 0;
                int research = 0;
                // With no station of the player's faction here, all three values stay 0.
                ShipStock outfittingShipStock = location.getOutfittingStation(factionStates.localPlayerFaction);
                if (outfittingShipStock != null)
                {
                    // Resources add extraction to the bonus, while protomatter and research use
                    // only their bonus.
                    resources += (outfittingShipStock.getResourceBonus() + outfittingShipStock.getResourceExtraction());
                    protomatter += outfittingShipStock.getProtomatterBonus();
                    research += outfittingShipStock.getResearchBonus();
                }
                
                if (resources >= 0)
                {
                    // Signs are written by hand: 5 gives "+5" in white, 0 gives "0" in white, and
                    // -3 goes to the else branch and gives "-3" in red.
                    this.resourcesCount.text = resources > 0 ? "+" + resources.ToString() : resources.ToString();
                    this.resourcesCount.color = Color.white;
                }
                else
                {
                    // The minus sign is prefixed to the absolute value, so the text reads the same
                    // as the plain negative number.
                    this.resourcesCount.text = "-" + Mathf.Abs(resources).ToString();   
                    this.resourcesCount.color = Color.red;  
                }
                if (protomatter >= 0)
                {
                       
                    this.protomatterCount.text = protomatter > 0 ? "+" + protomatter.ToString() : protomatter.ToString();
                    this.protomatterCount.color = Color.white;
                }
                else
                {
                    this.protomatterCount.text = "-" + Mathf.Abs(protomatter).ToString();
                    this.protomatterCount.color = Color.red;  
                        
                }
                if (research >= 0)
                {
                    this.researchCount.text = research > 0 ? "+" + research.ToString() : research.ToString();   
                    this.researchCount.color = Color.white; 
                }
                else
                {
                    this.researchCount.text = "-" + Mathf.Abs(research).ToString();
                    this.researchCount.color = Color.red; 
                }
                
                this.gameObject.SetActive(true);
            }
            else
            {
                // Non-owners see no figures at all rather than zeros.
                this.gameObject.SetActive(false);
            }
             
        }

       
    }
}
