namespace JALNERO.UI.Animation
{
	/// <summary>
	/// A UI element that can animate itself away.
	/// </summary>
	public interface IAnimatable
	{
		/// <summary>
		/// Plays the element's closing animation; with destroyAfter set the object is destroyed
		/// once it has finished.
		/// </summary>
		void off(bool destroyAfter);
	}
}
