using System.Collections.Generic;
using JALNERO.Core.Starmap;

namespace JALNERO.UI.Common.Starmap
{
	///Designed to be placed on the main parent of the UI managing the Hub datadisplay elements
	public interface IHubDataDisplayer
	{
		/// <summary>
		/// isChangedSelection is false when the same system is reselected.
		/// </summary>
		void selectStarSystem(StarSystem starSystem, bool isChangedSelection = true);

		void registerChange();

		StarSystem getSelectedStarSystem();

		void refreshSelectedHub();

		void secondaryAction(StarSystem starSystem);

		/// <summary>
		/// Fleets currently selected in the hub view.
		/// </summary>
		List<StarFleet> getSelectedFleets();
	}
}
