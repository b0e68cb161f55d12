/*
 * Two tutorial element kinds: a tagged element or the hub.
 */
namespace JALNERO.Core.DFScript.Campaigns.Conditions
{
	public enum TutorialElementType
	{
		TutorialElementTag,
		Hub
	}
}
