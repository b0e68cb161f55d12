using JALNERO.Data;
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship.Weapons
{
	/// <summary>
	/// Weapon carrying its WeaponData, a Modifier, and the OperationsControl that fired it, each
	/// settable and readable.
	/// </summary>
	interface IWeapon
	{
		void setWeaponData(WeaponData data);

		WeaponData getWeaponData();

		void setModifier(Modifier modifier);

		Modifier getModifier();

		void setFiredBy(OperationsControl ops);

		OperationsControl getFiredBy();
	}
}
