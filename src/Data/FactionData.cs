/*
 * Owns a campaign's faction table. prepare pads the table to a fixed number of id slots, sorts it,
 * indexes it by id and collects the active factions; getById and getActiveFactions reflect the
 * last prepare call. Relationship queries pass the full faction list on to Faction. The class also
 * gathers shipyards and stations across star systems, for one faction or for all when none is
 * given. It builds localization entries for active factions under a key that includes the campaign
 * id, so setCampaignPackage must be called before any key is built.
 */
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core.Attributes;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.GameState.Stock.Interfaces;
using JALNERO.Core.Starmap;
using JALNERO.Data.Localization;
using UnityEngine;

namespace JALNERO.Data
{
	[JSONOutputSkip(new[] { "prefabName", "displayName", "tradeCost" })]
	public class FactionData : GameData, IHasLocalizationInterface
	{
		public List<Faction> factions = new List<Faction>();
		private Dictionary<int, Faction> listById = new Dictionary<int, Faction>();
		private List<Faction> activeFactions = new List<Faction>();
		// Sets how many ids prepare fills, so ids 0 to 15. A faction with a higher id is kept but
		// gets no placeholder neighbours.
		private int maximumSlots = 16;
		private CampaignPackage campaignPackage;

		// Fills every id 0..15 not already used with a placeholder, e.g. with ids 0 and 3 present,
		// 1, 2 and 4..15 become "Faction 1", "Faction 2" and so on, then sorts by id. Duplicate
		// ids make listById.Add throw; activeFactions is cleared and rebuilt on each call.
		public void prepare()
		{
			List<int> emptyIndex = new List<int>();

			bool found = true;
			Faction newFaction;
			for (var a = 0; a < maximumSlots; a++)
			{
				found = true;
				for (var b = 0; b < factions.Count; b++)
				{
					if (factions[b].factionId == a)
					{
						found = false;
					}
				}

				if (found)
				{
					emptyIndex.Add(a);
				}
			}

			for (var i = 0; i < emptyIndex.Count; i++)
			{
				newFaction = new Faction(emptyIndex[i]);
				newFaction.name = "Faction " + emptyIndex[i];
				factions.Add(newFaction);
			}

			// OrderBy returns a new list, so any list previously taken from the factions field no
			// longer reflects the sorted and padded table.
			factions = factions.OrderBy(f => f.factionId).ToList();

			listById.Clear();
			activeFactions.Clear();

			for (var k = 0; k < factions.Count; k++)
			{
				listById.Add(factions[k].factionId, factions[k]);
				if (factions[k].active)
				{
					activeFactions.Add(factions[k]);
				}
			}
		}

		public List<Faction> getAllies(Faction f)
		{
			return f.getAllies(factions);
		}

		public List<Faction> getEnemies(Faction f)
		{
			return f.getEnemies(factions);
		}

		public List<Faction> getActiveFactions()
		{
			// Returns a copy so callers can't change the cached list, though the Faction objects
			// inside are shared.
			return new List<Faction>(activeFactions);
		}

		// A null f matches every faction. Location shipyards are added only when
		// includeLocationShipyards is set. A fleet shipyard is added once for each matching ship
		// that has build data, with no check for repeats.
		public List<IShipyard> getShipyards(List<StarSystem> starSystems, Faction f = null, bool includeLocationShipyards = false)
		{
			// First find all fleets with at least some buildable items
			List<IShipyard> fleetsToBuildIn = new List<IShipyard>();
			List<ShipStock> shipInFleet;
			for (int a = 0; a < starSystems.Count; a++)
			{
				if (includeLocationShipyards && (f == null || starSystems[a].shipyard.getFaction() == f))
				{
					fleetsToBuildIn.Add(starSystems[a].shipyard);
				}
				for (var b = 0; b < starSystems[a].fleets.Count; b++)
				{
					shipInFleet = starSystems[a].fleets[b].getList();
					for (var c = 0; c < shipInFleet.Count; c++)
					{
						if (shipInFleet[c].getFaction() == f || f == null)
						{
							if (shipInFleet[c].shipyard.getBuildData(true).Count > 0)
							{
								fleetsToBuildIn.Add(shipInFleet[c].shipyard);
							}
						}
					}
				}
			}
			return fleetsToBuildIn;
		}
		
		public List<ShipStock> getStations(List<StarSystem> starSystems, Faction f = null)
		{
			List<ShipStock> stationsToBuildFrom = new List<ShipStock>();
			ShipStock test;
			for (int a = 0; a < starSystems.Count; a++)
			{
				// Takes at most one station from each system, and skips systems whose getStation
				// returns null.
				test = starSystems[a].getStation(f, false);
				if (test != null)
				{
					stationsToBuildFrom.Add(test);
				}
			}
			return stationsToBuildFrom;
		}

		// Scans every public field of Faction and uses the first LocalizedTextFieldAttribute it
		// finds. For faction 2's name field, the key is "FactionData:" + campaignId +
		// "/factionData/factions/2/name", with the field's current value as the base text.
		// Inactive factions are skipped.
		public virtual List<LocalizedTextField> getExtraTranslatableFields()
		{
			List<LocalizedTextField> ret = new List<LocalizedTextField>();
			for (var a = 0; a < factions.Count; a++)
			{
				if (factions[a].active)
				{
					System.Reflection.FieldInfo[] fields = typeof(Faction).GetFields();
					for (var b = 0; b < fields.Length; b++)
					{
						object[] atts = fields[b].GetCustomAttributes(true);

						LocalizedTextFieldAttribute found = null;
						foreach (var att in atts)
						{
							if (found == null)
							{
								found = att as LocalizedTextFieldAttribute;
							}
						}

						if (found != null)
						{
							ret.Add(new LocalizedTextField
							{
								identifier =
									getFactionDataTranslationKey(factions[a].factionId + "/" + fields[b].Name),
								baseText = fields[b].GetValue(factions[a]).ToString()
							});
						}
					}
					
				}
			}

			return ret;
		}

		public string getFactionDataTranslationKey(string objRefName)
		{
			return getBaseTranslationKey() + "/factions/" + objRefName;
		}

		public string getBaseTranslationKey()
		{
			return GetType().Name + ":" + getCampaignPackage().campaignData.campaignId + "/factionData";
		}

		public void setCampaignPackage(CampaignPackage cp)
		{
			campaignPackage = cp;
		}

		public CampaignPackage getCampaignPackage()
		{
			return campaignPackage;
		}

		// Returns null for any id that the last prepare call did not index, including every id
		// before prepare has run.
		public Faction getById(int id)
		{
			Faction ret;
			if (listById.TryGetValue(id, out ret))
			{
				return ret;
			}
			return null;
		}
	}
}
