namespace JALNERO.Data
{
	/// <summary>
	/// If an ItemGroup spawned by the script is allowed to persist when a mission has ended.
	/// </summary>
	public enum PersistAfterMission
	{
		/// <summary>
		/// IfInHyperSpace keeps a group only while it is in hyperspace.
		/// </summary>
		No,
		IfInHyperSpace,
		Yes
	}
}
