/*
 * Effect that can be switched on or off and given a duration.
 */
namespace JALNERO.Core.Tactical.Effects
{
	public interface IEffectObject
	{
		void activate();

		void deactivate();

		void setDuration(float duration);
	}
}
