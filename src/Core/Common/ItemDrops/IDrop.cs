using JALNERO.Core.Common.DropAwards;

namespace JALNERO.Core.Common.ItemDrops
{
	/// <summary>
	/// Interface for Items Drops
	/// </summary>
	public interface IDrop
	{
		/// <summary>
		/// Get the award that is given with this IDrop
		/// </summary>
		/// <returns>The award of this drop</returns>
		IAward getAward();
	}
}
