/*
 * Animation that can jump to its start or end state, or play either direction.
 */
namespace JALNERO.UI.Animation
{
	public interface IGBAnimation
	{
		void StartState();
		void EndState();
		void Play();
		void PlayBackwards();
	}
}
