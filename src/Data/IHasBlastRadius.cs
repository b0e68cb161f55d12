/*
 * Blast data: a radius, a radius time, and an Effect.
 */
using JALNERO.Data;

namespace JALNERO.Data
{
	public interface IHasBlastRadius
	{
		float GetRadiusTime();

		float GetRadius();

		Effect GetEffect();
	}
}
