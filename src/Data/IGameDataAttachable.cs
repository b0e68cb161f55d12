/*
 * Attachable item data: port size, module type, and whether it is for a station.
 */
using JALNERO.Data;

namespace JALNERO.Data
{
	public interface IGameDataAttachable
	{
		JALNERO.Core.PortSizes getPortSize();

		JALNERO.Core.PortModuleTypes getModuleType();

		bool forStation();
	}
}
