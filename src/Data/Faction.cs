/*
 * Holds one faction's editor-exposed settings, with allies and enemies stored as id references and
 * resolved into lazily built caches. Ally and enemy lists are matched against a faction list the
 * caller passes in, such as FactionData's full list, and stay cached until addAlly or addEnemy
 * clears them. Preferred ships and stations are looked up by prefab name through
 * GameDataGlobal.find on their first request and then kept for the life of the instance. The
 * half-transparent map colour is cached the same way.
 */
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core.Attributes;
using UnityEngine;

namespace JALNERO.Data
{
	[JSONOutputSkip(new[] { "prefabName", "tradeCost" })]
	public class Faction : GameData
	{
		[ExposeInEditor]
		public bool active;

		[ExposeInEditor]
		public List<FactionReference> enemies = new List<FactionReference>();

		[ExposeInEditor]
		public List<FactionReference> allies = new List<FactionReference>();
		public int factionId;

		[ExposeInEditor]
		[LocalizedTextField]
		public string name;

		[ExposeInEditor]
		public int priority;

		[ExposeInEditor]
		public Color line1 = new Color(0.8f, 0.8f, 0.8f, 1f);

		public Color line2 = new Color(0f, 0f, 0f, 1f);

		[ExposeInEditor]
		public Color areas = new Color(0.2f, 0.2f, 0.8f, 1f);

		[ExposeInEditor]
		public Color mapColor = new Color(0.2f, 0.2f, 0.8f, 1f);

		[ExposeInEditor]
		[EditorShowIf("isAi", true)]
		public float aiMovementChance = 1f;

		[ExposeInEditor]
		[EditorShowIf("isAi", true)]
		public float aiStationBuildChance = 1f;

		[ExposeInEditor]
		[EditorShowIf("isAi", true)]
		public float aiShipBuildChance = 1f;

		[ExposeInEditor]
		[EditorShowIf("isAi", true)]
		public float aiCostMultiplier = 1f;

		[ExposeInEditor]
		public List<ShipDataReference> preferredShipsAndStations = new List<ShipDataReference>();

		[ExposeInEditor]
		public bool countForControl = true;

		// A null value here means the list is not built yet; getAllies and getEnemies test for
		// null before rebuilding.
		private List<Faction> allyLookUp;
		private List<Faction> enemyLookUp;
		// An alpha of 0 marks this colour as not yet computed, because getMapColorAlpha always
		// stores an alpha of 0.5.
		private Color mapColorAlphaLookup = new Color(0, 0, 0, 0);

		[ExposeInEditor]
		public bool isAi;

		[ExposeInEditor]
		public FactionUniqueType uniqueType;

		[ExposeInEditor]
		public bool includeInStationPrepopulate;
		private FactionData factionData;
		private List<ShipData> shipLookup;
		private List<ShipData> shipLookupNoFighters;
		private ShipData shipLookupResult;
		private List<ShipData> stationLookup;
		private ShipData stationLookupResult;

		public Faction()
		{
		}

		public Faction(int factionId)
		{
			this.factionId = factionId;
		}

		public void setFactionData(FactionData factionData)
		{
			this.factionData = factionData;
		}

		// Drops any existing ally or enemy entry for f first, so a faction is never both ally and
		// enemy; clears both caches so the next getEnemies and getAllies rebuild them.
		public void addEnemy(Faction f)
		{
			removeRelationship(f);
			enemies.Add(new FactionReference { factionId = f.factionId });
			enemyLookUp = null;
			allyLookUp = null;
		}

		// Same as addEnemy; both caches are cleared, since removeRelationship may also have
		// dropped f from enemies.
		public void addAlly(Faction f)
		{
			removeRelationship(f);
			allies.Add(new FactionReference { factionId = f.factionId });
			allyLookUp = null;
			enemyLookUp = null;
		}

		public bool hasAlly(int allyId)
		{
			// Reads the stored id references directly, so unlike getAllies it needs neither the
			// cache nor a faction list.
			return allies.Count(item => item.factionId == allyId) > 0;
		}
		
		public bool hasEnemy(int enemyId)
		{
			return enemies.Count(item => item.factionId == enemyId) > 0;
		}

		private void removeRelationship(Faction f)
		{
			enemies.RemoveAll(item => item.factionId == f.factionId);
			allies.RemoveAll(item => item.factionId == f.factionId);
		}

		// Keeps the order of allFactions, not of allies. An ally id that matches no entry in
		// allFactions is left out.
		private void buildAlliesLookup(List<Faction> allFactions)
		{
			allyLookUp = new List<Faction>();
			for (var i = 0; i < allFactions.Count; i++)
			{
				if (allies.Count(item => item.factionId == allFactions[i].factionId) > 0)
				{
					allyLookUp.Add(allFactions[i]);
				}
			}
		}
		
		private void buildEnemiesLookup(List<Faction> allFactions)
		{
			enemyLookUp = new List<Faction>();
			for (var i = 0; i < allFactions.Count; i++)
			{
				if (enemies.Count(item => item.factionId == allFactions[i].factionId) > 0)
				{
					enemyLookUp.Add(allFactions[i]);
				}
			}
		}

		// allFactions is only read when the cache is empty, so a later call with a different list
		// still gets the first result. The cached list itself is returned, not a copy.
		public List<Faction> getAllies(List<Faction> allFactions)
		{
			if(allyLookUp == null){
				buildAlliesLookup(allFactions);
			}
			return allyLookUp;
		}
		
		public List<Faction> getEnemies(List<Faction> allFactions)
		{
			if(enemyLookUp == null){
				buildEnemiesLookup(allFactions);
			}
			return enemyLookUp;
		}

		// Both lists are built together on the first call. For example, a preferred list of
		// fighter F, frigate C and station S gives shipLookup [F, C] and shipLookupNoFighters [C],
		// since stations are kept out of both.
		public List<ShipData> getPreferredShips(bool includeFighters=true)
		{
			if(shipLookup == null){

				shipLookup = new List<ShipData>();
				shipLookupNoFighters = new List<ShipData>();
				for (var a = 0; a < preferredShipsAndStations.Count; a++)
				{
					shipLookupResult = GameDataGlobal.find<ShipData>(preferredShipsAndStations[a].shipDataPrefabName);
					if (shipLookupResult.weightClass != JALNERO.Core.WeightClass.Fighter && !shipLookupResult.isStation)
					{
							shipLookupNoFighters.Add(shipLookupResult);
					}
					if (!shipLookupResult.isStation)
					{
						shipLookup.Add(shipLookupResult);
					}
				}
			}
			if(includeFighters){
				return shipLookup;
			}
			return shipLookupNoFighters;
			
		}

		// Keeps only the preferred entries flagged isStation, in the order they appear in
		// preferredShipsAndStations. The list is built once and reused on later calls.
		public List<ShipData> getPreferredStations()
		{
			if(stationLookup == null){
				stationLookup = new List<ShipData>();
				for (var a = 0; a < preferredShipsAndStations.Count; a++)
				{
					stationLookupResult = GameDataGlobal.find<ShipData>(preferredShipsAndStations[a].shipDataPrefabName);
					if (stationLookupResult.isStation)
					{
						stationLookup.Add(stationLookupResult);
					}
				}
			}
			return stationLookup;
		}

		// Copies mapColor with alpha set to 0.5, so the default (0.2, 0.2, 0.8, 1) becomes (0.2,
		// 0.2, 0.8, 0.5). Once computed, the value is not recalculated if mapColor changes.
		public Color getMapColorAlpha()
		{
			if (mapColorAlphaLookup.a == 0)
			{
				mapColorAlphaLookup = new Color(mapColor.r, mapColor.g, mapColor.b, 0.5f);
			}

			return mapColorAlphaLookup;
		}
	}
}
