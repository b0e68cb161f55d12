/*
 * Internal contract for setting a course to a star system.
 */
using JALNERO.Core.Starmap;

namespace JALNERO.UI.Common.Starmap
{
	internal interface IStarMapOrderController
	{
		void setCourseTo(StarSystem starSystem);
	}
}
