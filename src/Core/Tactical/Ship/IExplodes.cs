namespace JALNERO.Core.Tactical.Ship
{
	public interface IExplodes
	{
		/// <summary>
		/// subExplosion marks the smaller explosion of a subsystem.
		/// </summary>
		void explode(bool subExplosion = false);

		// Explodable subsystems are usually external
		bool hasSubExplosions();

		// Disintegration is a projectile without any shock damage
		bool hasDisintegrate();
	}
}
