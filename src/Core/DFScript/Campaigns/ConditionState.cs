/*
 * Three campaign condition outcomes: still incomplete, completed, or failed.
 */
namespace JALNERO.Core.DFScript.Campaigns
{
	public enum ConditionState
	{
		Incomplete,
		Complete,
		Failed
	}
}
