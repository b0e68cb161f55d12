/*
 * Contract for an award that can be applied, displayed and queried for status.
 */
using UnityEngine;

namespace JALNERO.Core.Common.DropAwards
{
	public interface IAward
	{
		void applyAward();

		bool isApplied();

		Sprite getIcon();

		string getName();

		string getDescription();

		bool isFulfilled();

		bool wasNew();
	}
}
