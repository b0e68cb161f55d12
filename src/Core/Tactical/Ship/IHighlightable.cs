using UnityEngine;

namespace JALNERO.Core.Tactical.Ship
{
	public interface IHighlightable
	{
		/**
		 * Highlight this object with a colour
		 */
		void highlightOn(Color c);

		/**
		 * Highlight this object with pulsating colour
		 */
		void highlightOnPulse(Color c, Color c2, float rate);

		/**
		 * Unhighlight this object
		 */
		void highlightOff();

		/// <summary>
		/// Reports whether a highlight is showing.
		/// </summary>
		bool isHighlighted();
	}
}
