using System.Collections.Generic;
using JALNERO.Core.Starmap;
using JALNERO.Data;
using JALNERO.Data.GameState;
using UnityEngine;

namespace JALNERO.Core.GameState.Stock.Interfaces
{
	/// <summary>
	/// Interface to be implemented for how a shipyard should behave. Used for Stock types.
	/// This is used because both buildings and ships (yes, ships) have shipyards.
	/// Both might also have different 'kinds' of shipyards, which is mainly based on what produces an extended range of
	/// certain build times to produce things faster
	/// </summary>
	public interface IShipyard
	{

		/**
		 * Sets the build order (i.e. the type of ship to build). You can only have 1 build item per shipyard.
		 */
		bool setBuildOrder(string buildItemPrefabName, LoadoutData loadout, int count);

		/// <summary>
		/// Current order, as set by setBuildOrder.
		/// </summary>
		StockBuildOrder getBuildOrder();

		/**
		 * The build order count value. Not the "store" count. 
		 */
		int getBuildOrderRemainingCount();

		/**
		 * The build order initial count value. Where we started
		 */
		int getBuildOrderInitialCount();

		/**
		 * Increments an order, e.g. you might be building betwen 1-10 of something, that might go up to 2-10 or 3-10 and so on.
		 */
		void nextBuildOrder();

		/// <summary>
		/// Cancels the current order.
		/// </summary>
		void cancelBuildOrder();

		/**
		 * The time, in turns, that it takes to build that asset at this given port location
		 */
		int getOrderBuildTimeHere();

		/// <summary>
		/// Effect combined from the shipyard's modules.
		/// </summary>
		StrategicEffect getStrategicEffectFromModules();

		/**
		 * Build multiplier, where 1 is 1 and 2 would double the rate.
		 */
		float getBuildMultipleTimeHere();

		/**
		 * Clears up any build progress remaining
		 */
		void completeBuildProgress();

		/**
		 * A float point value that is applied to the build progress turn by turn.
		 * All the modifiers (ship stat bonuses, faction boosts, etc..) are applied in this value
		 */
		float getTurnProgressAmount();

		/**
		 * A 0 to 1 value of the overall progress
		 */
		float getBuildProgress();

		/**
		 * The rough amount of turns remaining only on the current order item
		 */
		int getBuildTurnsRemaining();

		/**
		 * The Protomatter cost for the current order item only
		 */
		int getBuildProtomatterCost();

		/**
		 * Used for the UI in the StarMap. The amount of times this turn that the overall build cost was spent (used to
		 * check if a new order should continue processing).
		 *
		 * This is the FULL order count, not just the '1' of an N-of-Order
		 */
		int getBuildTurnsRemainingOverall();

		/// <summary>
		/// Advances the order and returns a ship when one is finished.
		/// </summary>
		ShipStock updateBuildOrder();

		/// <summary>
		/// Reports whether the whole order is done.
		/// </summary>
		bool isBuildCompleted();

		List<ModuleStock> getShipyardModules();

		/// <summary>
		/// By default includes build data from unpowered modules.
		/// </summary>
		List<BuildData> getBuildData(bool includeUnpowered = true);
		StarSystem getLocation();
		Faction getFaction();
		void setFaction(Faction newFaction);

		/// <summary>
		/// Takes the faction again from whatever decides it, such as the owners of the location.
		/// </summary>
		void updateFaction();
		Sprite getImage();

		/**
		 * Configure this from a StateData object
		 */
		void configureFromState(ShipyardStateData shipStateData);

		/// <summary>
		/// Exports state. configureFromState is its inverse.
		/// </summary>
		ShipyardStateData getData();

		/// <summary>
		/// Clears the order without going through cancelBuildOrder.
		/// </summary>
		void setBuildOrderNull();

		/// <summary>
		/// Whether the UI asks for confirmation and whether loadout costs are added.
		/// </summary>
		bool includeConfirmStep();

		bool includeLoadoutCosts();

		/// <summary>
		/// Camera framing values for showing this shipyard.
		/// </summary>
		float getRadiusViewModifier();
		float getHeightViewModifier();
		float getViewAngle();
		bool isDestroyed();
		
		/**
		 * Returns true if this shipyard has enough power to support its current build order, false if not ("HOLD" state)
		 */
		bool hasEnoughPowerForBuild();
	}
}
