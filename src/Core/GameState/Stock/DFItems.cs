/*
 * Enums for a stock item's status, sorting and scene entry and exit, plus the interfaces stock
 * items implement. IStock<T> covers game data, prefab, position, faction, adding to and removing
 * from the scene, destruction, upgrade level and cost; IStockAttachment extends it with the ship
 * and port it is attached to. IStockBase manages attachments by integer port, and IStockHull
 * covers hull values, destruction and a damage log.
 */
using JALNERO.Data;
using JALNERO.Database;

namespace JALNERO.Core.GameState.Stock
{
	/// <summary>
	/// Besides the plain states, Active and Hyperspace each have a HiddenDuringMission variant;
	/// Null and Erased are separate members.
	/// </summary>
	public enum StockItemStatus
	{
		Active,
		Market,
		Hyperspace,
		Storage,
		Docked,
		Destroyed,
		Null,
		Erased,
		Active_HiddenDuringMission,
		Hyperspace_HiddenDuringMission
	}
	public enum StockItemSort
	{
		Name,
		Cost,
		Null
	}

	public enum StockItemSortDir
	{
		Asc,
		Desc,
		Null
	}

	/// <summary>
	/// Four ways to bring an item into a scene, the type of addToScene's argument.
	/// </summary>
	public enum SceneAddMethod
	{
		AtPosition,
		ByWormhole,
		FromHyperspace,
		FindPosition
	}

	public enum SceneRemoveMethod
	{
		ToHyperspace,
		Dock,
		Destroyed
	}

	/// <summary>
	/// Interface for working with Attachment of a given DFItem to a given port of an Attachable item
	/// </summary>
	public interface IStockAttachment : IStock<IStockAttachment>
	{

		void setAttachedShip(ShipStock ship, int port);

		void unsetAttachedShip();

		ShipStock getAttachedShip();
		
		int getAttachedShipPort();

		void erase();

	}



	/// <summary>
	/// Internal, unlike the other interfaces here, so it is visible only inside its assembly.
	/// </summary>
	internal interface IStockBase
	{
		Systems getSystems();

		System.Collections.Generic.Dictionary<int , T> getAllAttached<T>() where T : class, IStockAttachment;
		
		T getAttachment<T>(int port) where T : class, IStockAttachment;

		bool attachItem(IStockAttachment item, int port);

		IStockAttachment detachItem(int port);

		IStockAttachment clearPort(int port);

		bool isClearPort(int port);
	}


	/// <summary>
	/// Interface for working with Hull for a given DFShip
	/// </summary>
	public interface IStockHull
	{
		float getHull();

		void setHull(float newHull);

		float getMaxHull();

		bool isHullRepaired();

		void destroy();
		JALNERO.Core.GameState.Stock.Item.Ship.DamageLog getDamageLog();
	}


	/// <summary>
	/// Interface to be implemented by all items
	/// </summary>
	public interface IStock<T>
	{
		U getGameData<U> () where U : GameDataGlobal;
		string getPrefabName();
		void setPosition(UnityEngine.Vector3 pos, UnityEngine.Quaternion rot);
		Faction getFaction();
		void setFaction(Faction faction);
		
		UnityEngine.GameObject addToScene(SceneAddMethod method);
		void removeFromScene(SceneRemoveMethod method);
		void destroy();

		bool isDestroyed();
		bool isDemoItem();
		void setUpgradeLevel(int level);
		int getUpgradeLevel();
		void setCost(int cost);
		int getCost();
	}
	
	
}
