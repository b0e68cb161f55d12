/*
 * How a standing attack order picks targets: by item group or by rule.
 */
namespace JALNERO.Core.DFScript.Missions.Commands
{
	public enum StandingOrderAttackType {
		ItemGroup,
		ByRule
	}
}
