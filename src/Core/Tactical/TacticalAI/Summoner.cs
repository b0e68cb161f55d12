/*
 * Lets an AI faction bring reinforcements into a battle, paid for from credits that build up in
 * the star systems it owns next to the battle location. The constructor values the faction's and
 * the local player's ships, works out an advantage multiplier from them, and scales each owned
 * link's credit value by it. update() is meant to be called every frame: once a second it adds to
 * each link's built-up balance, and once the start-up delay has passed it queues the faction's
 * waiting hyperspace ships to jump in. summon() spends a requested value on random preferred ships
 * that arrive from the link with the largest balance, then sets that balance to zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Data;
using UnityEngine;

namespace JALNERO.Core.Tactical.TacticalAI
{
	/// <summary>
	/// Controls an AI Faction's habit of summoning ships in a system
	/// with increased control at higher difficulties.
	/// Initially the payout is to be high, to alleviate difficulty increase.
	/// </summary>
	public class Summoner
	{
		private GameOptions gameOptions;
		
		public StarSystem battleLocation;

		/// <summary>
		/// Per-second earning base for each owned link, already scaled by advantageMultiplier.
		/// </summary>
		public Dictionary<StarSystem,float> connectedOwnedSystemsCreditValues;
		/// <summary>
		/// Balance each link has built up since it was last drawn on by summon(); it starts at
		/// zero.
		/// </summary>
		public Dictionary<StarSystem,float> builtUpCreditValue;
		public List<StarSystem> connectedOwnedSystems;
		public int playerCreditValue;
		private Ticker ticker;
		private float startedAt;
		private float initialJumpInDelay = 5f;
		private bool initialJumpInComplete;

		public  Faction faction;
		private GameState.State state;

		private float advantageMultiplier = 1f;
		private float advantageMultiplierMultiplier = 1.25f;

		public Summoner(Faction f, StarSystem l, GameState.State state)
		{
			this.state = state;
			gameOptions = state.gameOptions;
			ticker=new Ticker(1f);
			startedAt = Time.time;
			faction = f;
			battleLocation=l;
			connectedOwnedSystemsCreditValues=new Dictionary<StarSystem, float>();
			builtUpCreditValue=new Dictionary<StarSystem, float>();
			connectedOwnedSystems = new List<StarSystem>();

			List<ShipStock> shipsOfPlayerFaction = new List<ShipStock>();
			float systemCredits = 0;
			for (int s = 0; s < battleLocation.links.Count; s++) //for each connected system
			{
				// Only links that this faction owns become reinforcement sources; the credit value
				// stored for each one is taken from the ships active at the battle location.
				if (battleLocation.links[s].getOwners().Contains(faction))
				{
					IList<ShipStock> lss = ShipStock.getStock(battleLocation.activeShips);
					List<ShipStock> factionShips = new List<ShipStock>();
					for (int ls = 0; ls < lss.Count; ls++)
					{
						if (lss[ls].getFaction() == faction)
						{
							factionShips.Add(lss[ls]);
						}

						if (lss[ls].getFaction() == state.factionStates.localPlayerFaction)
						{
							shipsOfPlayerFaction.Add(lss[ls]);
						}
					}

					float creditvalueOfLocalStock = ShipStock.getCreditValue(factionShips);
					
					systemCredits += creditvalueOfLocalStock;
					connectedOwnedSystemsCreditValues.Add(battleLocation.links[s], creditvalueOfLocalStock);
					builtUpCreditValue.Add(battleLocation.links[s], 0);
					connectedOwnedSystems.Add(battleLocation.links[s]);
				}
			}
			float localPlayerCreditValues = ShipStock.getCreditValue(shipsOfPlayerFaction);
			
			// The player's ship value against the faction's, plus 25%. With the player at 500 and
			// the faction at 400, this gives 500/400*1.25 = 1.5625. With the player at 200, it
			// gives 0.625 and is raised to 1, so a weaker player never shrinks the faction's
			// income.
			advantageMultiplier = localPlayerCreditValues / systemCredits *
				advantageMultiplierMultiplier;
			if (advantageMultiplier < 1)
			{
				advantageMultiplier = 1;
			}
			
			for (int s = 0; s < connectedOwnedSystems.Count; s++)
			{
				connectedOwnedSystemsCreditValues[connectedOwnedSystems[s]] *= advantageMultiplier;
			}
		}

		private void doInitialJumpIn()
		{
			IList<ShipStock> lss = ShipStock.getStock(battleLocation.hyperspaceShips);
			Debug.Log("Ships found:"+lss.Count.ToString());
			// Only AI factions have their ships queued automatically. This runs once, from
			// update(), after initialJumpInDelay seconds.
			if (faction.isAi)
			{
				Debug.Log("Faction is AI");
				for (int j = 0; j < lss.Count; j++)
				{
					if (lss[j].getFaction() == faction)
					{
						lss[j].jumpQueued = true;
						Debug.Log("Setting jump queue");	
					}
				}
			}
		}
		
		public void update()
		{

			if (ticker.tick())
			{
				for (int s = 0; s < connectedOwnedSystems.Count; s++)
				{
					float creditValue = connectedOwnedSystemsCreditValues[connectedOwnedSystems[s]];
					// The ticker fires about once a second. A link valued at 1000 on difficulty 2
					// gains 1000*0.07*2 = 140 a second.
					builtUpCreditValue[connectedOwnedSystems[s]] += creditValue *(0.07f*gameOptions.difficulty);
				}
			}

			if (!initialJumpInComplete && Time.time>startedAt+initialJumpInDelay)
			{
				doInitialJumpIn();
				initialJumpInComplete = true;
			}
		}
		
	/// <summary>
	///  Summons ships for a set amount of trade, arriving from the connected star system with the highest built-up trade.
	/// </summary>

		public void summon(int value, bool urgent = false)
		{
			bool doIt = urgent;
			float urgency = 0.1f;
			//work out if any system serviceable
			//find highest credits-built-up system
			StarSystem jumpLinkWithMostToSpend=null;
			float creditsOfJumpLinkWithMostToSpend=0;
			for (int i=0;i<connectedOwnedSystems.Count;i++)
			{
				float creditsInThisJumpLink = builtUpCreditValue[connectedOwnedSystems[i]];
				// The comparison is strict, so a link is only chosen if its balance is above zero.
				// Otherwise the source stays null.
				if (creditsInThisJumpLink>creditsOfJumpLinkWithMostToSpend)
				{
					creditsOfJumpLinkWithMostToSpend = creditsInThisJumpLink;
					jumpLinkWithMostToSpend = connectedOwnedSystems[i];
				}
			}

			// Without the urgent flag, the best balance must be above 90% of the value. For value
			// 1000, it needs more than 900.
			if (!urgent && creditsOfJumpLinkWithMostToSpend> value-(value*urgency))
            {
            	doIt = true;
            }

			if (doIt)
			{
				//spend that value immediately
				float valueRemaining = value;
				List<ShipData> availableShipsToBuy = faction.getPreferredShips();
				// Each pass drops ships that cost more than what is left and buys a random
				// affordable one. The loop ends when nothing is affordable.
				while (valueRemaining>0 && availableShipsToBuy.Count>0)
				{
					List<ShipData> removeFromList = new List<ShipData>();
					for (int i = 0; i < availableShipsToBuy.Count; i++)
					{
						if (availableShipsToBuy[i].tradeCost>valueRemaining)
						{
							removeFromList.Add(availableShipsToBuy[i]);
						}
					}

					for (int i = 0; i < removeFromList.Count; i++)
					{
						availableShipsToBuy.Remove(removeFromList[i]);
					}

					if (availableShipsToBuy.Count>0)
					{
						ShipStock summonedSquadronFlagship = new ShipStock(availableShipsToBuy[UnityEngine.Random.Range(0,availableShipsToBuy.Count)].prefabName, faction, battleLocation, state) as ShipStock;
						summonedSquadronFlagship.arrivedFrom = jumpLinkWithMostToSpend;
						summonedSquadronFlagship.setStatus(StockItemStatus.Hyperspace);
						summonedSquadronFlagship.jumpQueued = true;
						valueRemaining -=
							(summonedSquadronFlagship as ShipStock).getGameData<ShipData>()
							.tradeCost;

					}
					else
					{
						valueRemaining = 0;
					}
					
				}

				// The whole balance is cleared, not just reduced by what was spent. An urgent
				// summon with no source link clears nothing.
				if (jumpLinkWithMostToSpend != null)
				{
					builtUpCreditValue[jumpLinkWithMostToSpend] = 0;
				}
			}
		}

	}
}
