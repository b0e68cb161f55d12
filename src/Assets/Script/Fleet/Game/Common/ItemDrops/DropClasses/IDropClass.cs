namespace Assets.Script.Fleet.Game.Common.ItemDrops.DropClasses
{
	/// <summary>
	/// Drops apply classes are essentially containers for a drop
	/// that implements all the necessary methods for that drop to be applied to save data
	/// each drop class has a unique name which is not shown to the player, but used to filter and save drops in save data
	/// everytime a drop class is added here, the save version needs to be incremented
	/// otherwise the previous version score will be applied
	/// </summary>
	interface IDropClass
	{
		/// <summary>
		/// Tries to apply the drop to the profile save data if it is not applied already
		/// </summary>
		void apply();

		/// <summary>
		/// Reports whether apply has already put this drop into the profile save data.
		/// </summary>
		bool isApplied();
	}
}
