namespace JALNERO.Core.Common.ItemDrops
{
	/// <summary>
	/// Represents an item that contains a Drop
	/// and has the ability to be opened to reveal and apply its inner drop
	/// </summary>
	interface IBoxedDrop
	{
		/**
		 * Is the box has been opened
		 */
		bool isOpened();

		/**
		 * Tries to opens the box and apply its inner drop
		 */
		void open();

		/**
		 * Returns the rarity of the box
		 */
		ItemDropFactory.Rarity getRarity();
	}
}
