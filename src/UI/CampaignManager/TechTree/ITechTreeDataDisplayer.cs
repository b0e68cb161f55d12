/*
 * Receives tech tree item clicks, right clicks, and mouse enter and exit events, and reports the
 * currently selected item's data.
 */
using JALNERO.Data;

namespace JALNERO.UI.CampaignManager.TechTree
{
	public interface ITechTreeDataDisplayer
	{
		void techTreeItemClick(TechTreeUIItem techTreeItemData);

		void techTreeItemRightClick(TechTreeUIItem techTreeItemData);

		void techTreeItemMouseEnter(TechTreeUIItem techTreeItemData);

		void techTreeItemMouseExit(TechTreeUIItem techTreeItemData);

		TechTreeItemData getSelectedItemData();
	}
}
