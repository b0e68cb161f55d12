namespace JALNERO.Core.DFScript
{
	/**
	 * Defines different states for conditions.
	 */
	public enum ConditionCompletionState
	{
		/// <summary>
		/// Shared completion states for conditions. Complete and Failed are both end states.
		/// </summary>
		Incomplete,
		Complete,
		Failed
	}
}
