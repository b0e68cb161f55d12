using UnityEngine;

namespace JALNERO.Data
{
	/**
	 *
	 * All data, including possible techUnlocks, are defined in script.
	 * This extension allows those classes to be shown in the techtree, with icon and name
	 *
	 */
	public interface IGameDataTechUnlock {

		/// <summary>
		/// Key name for the tech unlock.
		/// </summary>
		string getPrefabName();

		/**
		 * Returns the icon for this data's unlock image
		 */
		Sprite getIcon();

		/**
		 * Returns the display name
		 */
		string getDisplayName();

		/**
		 * Readability shortcut. Should we display it in techtree or not? Can set false in Facing
		 */
		bool getVisibleOnTechTree();

		/// <summary>
		/// Description text shown for the unlock.
		/// </summary>
		string getDescription();

	}
}
