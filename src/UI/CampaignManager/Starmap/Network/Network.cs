/*
 * Keeps one status icon for each linked pair of star systems inside a faction's power networks on
 * the starmap. NetworkStarmapUIController.Update walks the faction's cached networks and handles
 * every link whose two ends are in the same network and at least one end is visible to the local
 * player. For each such link it creates or reuses an icon at the link's midpoint and
 * re-initialises it, and it switches off icons left untouched. initialisedThisUpdate limits each
 * icon to one init or deactivation per call. Afterwards Update refreshes hub power states, may
 * play one power sound and create a low-power notification, and refreshes the selected hub.
 * NetworkStatusIcon.init compares supply with usage to show an ok or bad state, animating changes
 * and recolouring the link through Links.
 */
using JALNERO.Core.Campaign;
using JALNERO.Core.Campaign.Notifications;
using JALNERO.Core.Starmap;
using JALNERO.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Starmap.Network
{
    public class NetworkStarmapUIController
    {
        private StarmapUI starmapUI;
        private NetworkManager networkManager;

        /// <summary>
        /// Every icon created so far. Nothing is removed from it: icons are found again by their
        /// endpoint pair and reused.
        /// </summary>
        public List<NetworkStatusIcon> networkStatusIconList = new List<NetworkStatusIcon>();

        /// <summary>
        /// Icons already initialised or deactivated during the current Update call. It is cleared
        /// at the start of each call.
        /// </summary>
        public List<NetworkStatusIcon> initialisedThisUpdate = new List<NetworkStatusIcon>();

        public NetworkStarmapUIController(StarmapUI starmapUI)
        {
            this.starmapUI = starmapUI;
            networkManager = starmapUI.starMapObject.networkManager;
        }

        public void Update(Faction forFaction)
        {
            initialisedThisUpdate.Clear();
            List<NetworkManager.Network> factionNetworks = networkManager.cachedNetworks[forFaction];
            List<StarSystem> locationList = null;

            for (int ni = 0; ni < factionNetworks.Count; ni++)
            {
                // Systems belonging to this network. It is used to test whether a link's far end
                // lies in the same network.
                locationList = factionNetworks[ni].allItems.Select(x => x.location).ToList();
                for (int i = 0; i < factionNetworks[ni].allItems.Count; i++)
                {
                    for (int j = 0; j < factionNetworks[ni].allItems[i].location.links.Count; j++)
                    {
                        // Each link is met once from each end, so A-B is visited at A and again at
                        // B. GetNetworkStatusIcon matches either order, and initialisedThisUpdate
                        // makes the first visit in an update the one that decides the icon's
                        // state.
                        if (locationList.Contains(factionNetworks[ni].allItems[i].location.links[j]))
                        {
                            if (factionNetworks[ni].allItems[i].location.isVisible(starmapUI.starMapObject.state.factionStates.localPlayerFaction) || factionNetworks[ni].allItems[i].location.links[j].isVisible(starmapUI.starMapObject.state.factionStates.localPlayerFaction))
                            {
                                NetworkStatusIcon networkStatusIcon = GetNetworkStatusIcon(factionNetworks[ni].allItems[i].location, factionNetworks[ni].allItems[i].location.links[j]);
                                if (networkStatusIcon == null)
                                {
                                    networkStatusIcon = UIController.createFromTemplate<NetworkStatusIcon>(starmapUI.networkStatusIconTemplate.gameObject, true, true);
                                    networkStatusIconList.Add(networkStatusIcon);
                                    // The midpoint between the two hubs is set only when the icon
                                    // is created. Reused icons keep their position.
                                    networkStatusIcon.transform.position = Vector3.Lerp(starmapUI.findHub(factionNetworks[ni].allItems[i].location).transform.position, starmapUI.findHub(factionNetworks[ni].allItems[i].location.links[j]).transform.position, 0.5f);
                                }
                                if (initialisedThisUpdate.Contains(networkStatusIcon))
                                {
                                    continue;
                                }
                                // The trailing continue skips the deactivation path below for a
                                // link that was handled here.
                                networkStatusIcon.init(factionNetworks[ni], new StarSystem[] { factionNetworks[ni].allItems[i].location, factionNetworks[ni].allItems[i].location.links[j] }, starmapUI.links);
                                initialisedThisUpdate.Add(networkStatusIcon);
                                continue;
                            }
                        }
                        // Reached when the far end is outside this network or neither end is
                        // visible. An existing icon is switched off unless some visit earlier in
                        // this update already handled it.
                        NetworkStatusIcon networkStatusIconDisable = GetNetworkStatusIcon(factionNetworks[ni].allItems[i].location, factionNetworks[ni].allItems[i].location.links[j]);
                        if (networkStatusIconDisable != null && !initialisedThisUpdate.Contains(networkStatusIconDisable))
                        {
                            networkStatusIconDisable.DeactivateIfOn();
                            initialisedThisUpdate.Add(networkStatusIconDisable);
                        }
                    }
                }
            }
            // Icons for links no longer inside any network of this faction are switched off.
            for (int i = 0; i < networkStatusIconList.Count; i++)
            {
                if (!initialisedThisUpdate.Contains(networkStatusIconList[i]))
                {
                    networkStatusIconList[i].DeactivateIfOn();
                }
            }
            // Runs after the icons are updated. Each hub refreshes its lower-power state.
            for (int i = 0; i < starmapUI.hubs.Count; i++)
            {
                starmapUI.hubs[i].updateLowerPowerState();
            }

            // Playing notification sound
            bool wasCalled = false;
            // Sound plays only for the local player's faction and only when an audio source
            // exists. The first network with a raised flag plays one sound, with power-down
            // checked before power-up. Only that network's flag is reset, so other networks keep
            // their flags for a later update. urgentNetwork is set only by a power-down.
            NetworkManager.Network urgentNetwork = null;
            if (starmapUI.strategicUIAudio != null && (forFaction == starmapUI.starMapObject.state.factionStates.localPlayerFaction))
            {
                for (int fn = 0; fn < factionNetworks.Count; fn++)
                {
                    if (!wasCalled)
                    {
                        if (factionNetworks[fn].itemsWerePoweredDown)
                        {
                            starmapUI.strategicUIAudio.playNetworkPowerdown();
                            wasCalled = true;
                            factionNetworks[fn].itemsWerePoweredDown = false;
                            if (urgentNetwork == null)
                            {
                                urgentNetwork = factionNetworks[fn];
                            }
                            continue;
                        }
                        if (factionNetworks[fn].itemsWerePoweredUp)
                        {
                            starmapUI.strategicUIAudio.playNetworkPowerup();
                            wasCalled = true;
                            factionNetworks[fn].itemsWerePoweredUp = false;
                            continue;
                        }
                    }
                }
            }

            // Report firstLowPower discovered by this faction network

            if (urgentNetwork != null)
            {
                // Finds the first item whose location has low power. It stays null if no location
                // does, and is passed to the notification as it is.
                StarSystem firstLowPowerSystem = null;
                for (int ipp = 0; ipp < urgentNetwork.allItems.Count; ipp++)
                {
                    if (firstLowPowerSystem == null)
                    {
                        if (urgentNetwork.allItems[ipp].location.hasLowPower())
                        {
                            firstLowPowerSystem = urgentNetwork.allItems[ipp].location;
                        }
                    }
                }
                // Creates a LowPower notification for the local faction, naming the system found
                // above.
                Notification notification = new Notification(starmapUI.starMapObject.state.factionStates.localPlayerFaction, firstLowPowerSystem, NotificationController.NotificationType.LowPower, starmapUI.starMapObject.state, null, null);
            }
            if (starmapUI.hubDataManager != null)
            {
                starmapUI.hubDataManager.refreshSelectedHub();
            }
        }

        /// <summary>
        /// Linear search that ignores endpoint order. Returns null when no icon covers the pair.
        /// </summary>
        public NetworkStatusIcon GetNetworkStatusIcon(StarSystem s1, StarSystem s2)
        {
            for (int i = 0; i < networkStatusIconList.Count; i++)
            {
                if (networkStatusIconList[i].betweenStarSystems[0] == s1 && networkStatusIconList[i].betweenStarSystems[1] == s2 || networkStatusIconList[i].betweenStarSystems[0] == s2 && networkStatusIconList[i].betweenStarSystems[1] == s1)
                {
                    return networkStatusIconList[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Status marker for one link inside a network. It shows ok or bad power, runs its own
    /// show/hide animation and recolours the link line.
    /// </summary>
    public class NetworkStatusIcon : MonoBehaviour
    {
        public Image borderOk;
        public Image borderBad;
        public GameObject networkOkText;
        public GameObject networkBadText;
        public TMPro.TextMeshProUGUI powerDescriptionText;
        public LocalizedStringTable strategicStringTable;
        public GameObject details;

        /// <summary>
        /// Previous shown state and health. init and DeactivateIfOn compare against them, so
        /// animations and link recolouring run only on a change.
        /// </summary>
        public bool lastActiveState = false;
        public bool lastNetworkHealth = true;
        public JALNERO.Core.Tactical.Tutorial.TutorialElement tutorialElement;

        public StarSystem[] betweenStarSystems;

        private NetworkManager.Network network;
        private JALNERO.UI.Animation.IGBAnimation ourAnimation;
        private JALNERO.UI.Animation.IGBAnimation[] badBorderAnimation;
        private Links linksManager;
        /// <summary>
        /// Makes the tutorial tag be set only on the first init, built from the two systems'
        /// refNames in the order given then.
        /// </summary>
        private bool hadFirstInit = false;

        public void init(NetworkManager.Network network, StarSystem[] betweenStarSystems, Links linksManager)
        {
            this.network = network;
            this.betweenStarSystems = betweenStarSystems;
            this.linksManager = linksManager;
            // Animation components are looked up on the first init and cached.
            if (ourAnimation == null)
            {
                ourAnimation = GetComponent<JALNERO.UI.Animation.IGBAnimation>();
            }
            if (badBorderAnimation == null)
            {
                badBorderAnimation = borderBad.gameObject.GetComponents<JALNERO.UI.Animation.IGBAnimation>();
            }

            int totalUsage = network.GetTotalUsage();
            int totalPowerBuilding = network.GetTotalSupply();

            // The "networkInfoPowerStatus" format gets supply as {0} and usage as {1}.
            powerDescriptionText.text = string.Format(strategicStringTable.GetTable().GetEntry("networkInfoPowerStatus").LocalizedValue, totalPowerBuilding, totalUsage);

            // When supply and usage are both zero, the icon is switched off rather than shown as
            // ok.
            if (totalUsage == 0 && totalPowerBuilding == 0)
            {
                DeactivateIfOn();
            }
            else
            {
                // Only usage above supply is bad, so an equal amount counts as ok. Supply 5 with
                // usage 5 is ok; usage 6 is bad.
                if (totalUsage > totalPowerBuilding)
                {
                    ActivateIfOff();
                    networkOkText.SetActive(false);
                    networkBadText.SetActive(true);
                    borderOk.gameObject.SetActive(false);
                    borderBad.gameObject.SetActive(true);
                    // On a change from healthy to bad, the bad-border animations play backwards
                    // and the link takes the bad networked colour.
                    if (lastNetworkHealth == true)
                    {
                        for (int i = 0; i < badBorderAnimation.Length; i++)
                        {
                            badBorderAnimation[i].PlayBackwards();
                        }
                        linksManager.RevealNewColor(betweenStarSystems[0], betweenStarSystems[1], Links.lineColNetworkedBad);
                    }
                    lastNetworkHealth = false;
                }
                else
                {
                    ActivateIfOff();
                    networkOkText.SetActive(true);
                    networkBadText.SetActive(false);
                    borderOk.gameObject.SetActive(true);
                    // Recovering from bad plays the bad-border animations forward. Otherwise, an
                    // icon that wasn't active before has any leftover bad border hidden directly.
                    if (lastNetworkHealth == false)
                    {
                        for (int i = 0; i < badBorderAnimation.Length; i++)
                        {
                            badBorderAnimation[i].Play();
                        }
                    }
                    else
                    {
                        if (lastActiveState == false && borderBad.gameObject.activeSelf)
                        {
                            borderBad.gameObject.SetActive(false);
                        }
                    }
                    // The link gets the healthy networked colour when recovering from bad or when
                    // the icon wasn't active before.
                    if (lastNetworkHealth == false || lastActiveState == false)
                    {
                        linksManager.RevealNewColor(betweenStarSystems[0], betweenStarSystems[1], Links.lineColNetworked);
                    }
                    lastNetworkHealth = true;
                }
            }
            details.SetActive(false);

            // Updates the icon's own show/hide animation and lastActiveState: it is hidden when
            // there is neither supply nor usage, and shown otherwise.
            if (totalUsage == 0 && totalPowerBuilding == 0)
            {
                if (lastActiveState == true)
                {
                    ourAnimation.Play();
                    lastActiveState = false;
                }
            }
            else
            {
                if (lastActiveState == false)
                {
                    gameObject.SetActive(true);
                    ourAnimation.PlayBackwards();
                    lastActiveState = true;
                }
            }

            if (!hadFirstInit)
            {
                tutorialElement.SetTutorialTag("starmap/networkStatusIcon/" + betweenStarSystems[0].refName + "/" + betweenStarSystems[1].refName);
            }
            hadFirstInit = true;
        }

        /// <summary>
        /// Acts only when the GameObject is inactive: it activates it and plays the show animation
        /// backwards.
        /// </summary>
        public void ActivateIfOff()
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                ourAnimation.PlayBackwards();
            }
        }

        /// <summary>
        /// Plays the hide animation only while the GameObject is active. The link returns to its
        /// base colour only if the icon was last shown. Resetting both flags makes the next init
        /// treat the icon as newly shown and healthy.
        /// </summary>
        public void DeactivateIfOn()
        {
            if (gameObject.activeSelf)
            {
                ourAnimation.Play();
            }
            if (lastActiveState == true)
            {
                linksManager.RevealNewColor(betweenStarSystems[0], betweenStarSystems[1], Links.lineCol);
            }
            lastActiveState = false;
            lastNetworkHealth = true;
        }
    }

}
