/*
 * Declares one editor-exposed, localized text field, displayName, for item group metadata.
 */
using JALNERO.Core.Attributes;

namespace JALNERO.Database.GameData.DFScript.Metadata
{
	internal class ItemGroupDataMetadata
	{
		[ExposeInEditor]
		[LocalizedTextField]
		public string displayName = "";
	}
}
