/*
 * Supplies a list of extra translatable LocalizedTextField entries.
 */
using System.Collections.Generic;
using JALNERO.Data.Localization;

namespace JALNERO.Data
{
	interface IHasLocalizationInterface
	{
		List<LocalizedTextField> getExtraTranslatableFields();
	}
}
