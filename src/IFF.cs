/*
 * Tracks the faction of a ship's OperationsControl and keeps other parts of the ship in step with
 * it: the IFFManager registration, the renderer colours, the stock record and the AI weapon
 * behaviour. setFaction moves the registration from the old faction to the new one, recolours
 * every child renderer and can fire the ship-captured event. getFaction assigns the local player's
 * faction on first use without firing that event. destroy removes the registration.
 */
using JALNERO;
using JALNERO.Core;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Data;
using JALNERO.Data.GameState;
using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData;
using UnityEngine;


public class IFF
{

	public OperationsControl ops;

	public Faction faction;

	public IFF(OperationsControl ops)
	{
		this.ops = ops;
	}

	/// <summary>
	/// Resolves the id through the current match's campaign faction data, then uses the Faction
	/// overload.
	/// </summary>
	public void setFaction(int factionId, bool setColor = true, bool fireEvent = true)
	{
		Match match = Service<SupervisorService>.GetInstance().match;
		setFaction(match.state.campaignPackage.factionData.getById(factionId), setColor, fireEvent);
	}

	public void setFaction(Faction faction, bool setColor = true, bool fireEvent = true)
	{
		// The ship is deregistered under its current faction before it is registered under the new
		// one.
		IFFManager.deRegister(ops, this.faction);
		this.faction = faction;		
		IFFManager.register(ops, faction);

		setFactionColor(faction.areas, faction.line1, faction.line2);

		if (ops.databaseShip != null)
		{
			if (ops.databaseShip.shipStock != null)
			{
				ops.databaseShip.shipStock.setFaction(faction);
			}
		}
		// Every faction change resets the AI to fire at will.
		ops.aiControl.setWeaponBehaviour(WeaponBehaviours.FireAtWill);

		if (fireEvent)
		{
			Service<SupervisorService>.GetInstance().events.FireShipCaptured(ops);
		}
	}

	public void setFactionColor(Color areas, Color line1, Color line2)
	{
		Renderer[] renderers = ops.gameObject.GetComponentsInChildren<Renderer>();

		// One shared MaterialPropertyBlock overrides the three shader colours on each renderer
		// without creating new material instances.
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		block.SetColor("_Lines1", line1);
		block.SetColor("_Lines2", line2);
		block.SetColor("_Areas", areas);

		foreach (Renderer rend in renderers)
		{
			rend.SetPropertyBlock(block);
		}
	}


	public Faction getFaction()
	{
		if (faction == null)
		{
			setFaction(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction, false, false);
		}

		return faction;
	}

	public void destroy()
	{
		IFFManager.deRegister(ops, faction);
	}
}
