/*
 * Actions a mission script can issue: objective, trigger and timer control, must-complete and
 * must-not-fail list edits, spawning, messages, wormholes, faction changes, standing orders,
 * cutscenes and item group destruction. Values follow declaration order, so inserting a member
 * mid-list shifts the later numbers.
 */
namespace JALNERO.Core.DFScript.Missions
{
	public enum MissionCommand
	{
		ActivateObjective,
		DeactivateObjective,
		ActivateTrigger,
		DeactivateTrigger,
		AddToMustCompleteObjectives,
		RemoveFromMustCompleteObjectives,
		AddToMustNotFailObjectives,
		RemoveFromMustNotFailObjectives,
		SpawnItemGroup,
		SpawnItemGroupAtPosition,
		MissionMessageLegacy,
		MissionMessageLegacyCustom,
		MissionMessage,
		ActivateTimer,
		DeactivateTimer,
		CompleteObjective,
		FailObjective,
		UseWormhole,
		SetFaction,
		ForcePlayerArrival,
		StandingOrderAttack,
		StandingOrderCapture,
		StandingOrderGuard,
		DestroyItemGroup,
		PlaySimpleCutscene,
		PlayCutscene,
		ResetTimer
	}
}
