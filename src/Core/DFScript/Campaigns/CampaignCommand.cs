/*
 * Campaign script actions on objectives and triggers, on the must-complete and must-not-fail
 * objective lists, and for spawning a mission.
 */
namespace JALNERO.Core.DFScript.Campaigns
{
	public enum CampaignCommand
	{
		ActivateObjective,
		DeactivateObjective,
		ActivateTrigger,
		DeactivateTrigger,
		CompleteObjective,
		FailObjective,
		AddToMustCompleteObjectives,
		RemoveFromMustCompleteObjectives,
		AddToMustNotFailObjectives,
		RemoveFromMustNotFailObjectives,
		SpawnMission
	}
}
