/*
 * Shows one faction's block in the star system hub data panel: it sets the faction's name and two
 * colours, then creates one fleet panel per fleet from a hidden template. Real fleets come in
 * through init, which must receive the location before the faction is configured because the name
 * lookup reads the faction data through that location's star map. Panels for ships not yet in any
 * fleet come in through addFakeFleet. Both add paths share a running counter that numbers the
 * tutorial tags of the fleet checkboxes.
 */
namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    using System.Collections.Generic;

    using JALNERO.Core.Tactical.Tutorial;
    using JALNERO.Data;
    using JALNERO.UI.Animation;
    using JALNERO.Database.Localization;

    using UnityEngine;
    using UnityEngine.UI;


    /// <summary>
    /// Class for each faction's container in the Star System Hub Data panel.
    /// Holds the faction's fleets.
    /// </summary>
    public class FactionContainer : MonoBehaviour
    {
        /// <summary>
        /// The faction this container shows; set by ConfigureForFaction.
        /// </summary>
        public Faction f;
        
        /// <summary>
        /// Must be set before ConfigureForFaction runs, because the name lookup goes through this
        /// system's star map.
        /// </summary>
        private JALNERO.Core.Starmap.StarSystem location;
        
        public GameObject factionFleetTemplate;
        public GameObject factionFleetContainer;
        public GameObject factionName;

        public Image factionColor;
        public Image factionSecondColor;

        /// <summary>
        /// Counts panels added through either add method, so checkbox tags are numbered 1, 2, 3 and
        /// so on in the order they are added.
        /// </summary>
        private int fleetsAddedCount;
        private TextPrinter factionNameText;

        void Start()
        {
            // The template only serves as the source for copies, so it stays hidden; each copy is
            // activated on its own in the add methods.
            this.factionFleetTemplate.SetActive(false);
        }

        void Update()
        {
        }

        /// <summary>
        /// Builds the container for a faction and its fleets at a location. A fleet that appears in
        /// fleetsToReselect is selected again through the hub data manager, passing true where a
        /// checkbox click passes false.
        /// </summary>
        public void init(Faction f, List<JALNERO.Core.Starmap.StarFleet> fleets, JALNERO.Core.Starmap.StarSystem location, List<JALNERO.Core.Starmap.StarFleet> fleetsToReselect)
        {
            // Has to come before ConfigureForFaction, which reads this.location.
            this.setLocation(location);
            this.ConfigureForFaction(f);

            for (int i = 0; i < fleets.Count; ++i)
            {
                var g = this.addFleet(fleets[i]);

                if (fleetsToReselect.Contains(g.fleet))
                {
                    g.hubDataManager.selectFleet(g, true);
                }
            }
        }

        public void setLocation(JALNERO.Core.Starmap.StarSystem location)
        {
            this.location = location;
        }

        public void ConfigureForFaction(Faction f)
        {
            this.f = f;
            this.factionNameText = this.factionName.GetComponent<TextPrinter>();
            // The translation key is built from the faction id plus "/name", and the faction's own
            // name is passed as the second argument.
            this.factionNameText.text = Localize.GetText(this.location.starMap.state.factionStates.factionDataCollection.getFactionDataTranslationKey(this.f.factionId.ToString()) + "/name", this.f.name);
            this.factionColor.color = f.mapColor;
            this.factionSecondColor.color = f.line1;
        }
        
        /// <summary>
        /// Copies the template under the fleet container, fills it from the fleet, tags its
        /// checkbox for the tutorial, shows it and tints its colour setters with the fleet's
        /// faction map colour.
        /// </summary>
        public FactionFleet addFleet(JALNERO.Core.Starmap.StarFleet fleet)
        {
            GameObject g = (GameObject)Object.Instantiate(this.factionFleetTemplate);
            // Passing false keeps the template's local layout values instead of keeping its world
            // position.
            g.transform.SetParent(this.factionFleetContainer.transform, false);
            FactionFleet factionFleet = g.GetComponent<FactionFleet>();
            factionFleet.init(fleet);

            var tutorialElement = factionFleet.checkBox.AddComponent<TutorialElement>();
            // For example, the first fleet added for faction id 2 is tagged
            // "hubdata/fleetCheckbox/2/1" and the next is tagged ".../2/2".
            tutorialElement.SetTutorialTag("hubdata/fleetCheckbox/" + fleet.getFaction().factionId.ToString() + "/" + (++this.fleetsAddedCount).ToString());

            g.SetActive(true);

            // Passing true also reaches children that are inactive, so hidden images are tinted as
            // well.
            foreach (var colourSetter in g.GetComponentsInChildren<ImageColourSetter>(true))
            {
                colourSetter.setColour(fleet.getFaction().mapColor);
            }
            return factionFleet;
        }

        /// <summary>
        /// Does the same as addFleet but builds the panel from ship preset groups rather than a
        /// StarFleet, and takes its tag and colour from the faction that is passed in.
        /// </summary>
        public FactionFleet addFakeFleet(List<ItemGroupData> ships, Faction f, JALNERO.Core.Starmap.StarSystem location)
        {
            GameObject g = (GameObject)Object.Instantiate(this.factionFleetTemplate);
            g.transform.SetParent(this.factionFleetContainer.transform, false);
            FactionFleet factionFleet = g.GetComponent<FactionFleet>();
            factionFleet.init(ships, f, location);

            var tutorialElement = factionFleet.checkBox.AddComponent<TutorialElement>();
            tutorialElement.SetTutorialTag("hubdata/fleetCheckbox/" + f.factionId.ToString() + "/" + (++this.fleetsAddedCount).ToString());

            g.SetActive(true);

            foreach (var colourSetter in g.GetComponentsInChildren<ImageColourSetter>(true))
            {
                colourSetter.setColour(f.mapColor);
            }
            return factionFleet;
        }
    }
}
