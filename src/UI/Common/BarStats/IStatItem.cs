/*
 * Stat display item initialised from a single StatData.
 */
namespace JALNERO.UI.Common.BarStats
{
	interface IStatItem
	{
		void init(StatData statData);
	}
}
