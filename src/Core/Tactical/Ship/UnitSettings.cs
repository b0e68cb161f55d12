/*
 * Holds per-unit inspector settings for a scenario: debug output, faction and XP overrides,
 * loadout mode, hangar launch mode, module and turret names, and whether the unit starts under
 * animation overrides.
 */
using UnityEngine;
using JALNERO.Core.DFScript.Missions;

namespace JALNERO.Core.Tactical.Ship
{
	public class UnitSettings : MonoBehaviour
	{
		[Header("Debug Settings")] public bool debugOutput;

		[Header("Scenario Settings")] public bool useInspectorFaction;
		public int overrideFactionId;
		public LoadoutMode loadoutMode;
		public bool useInspectorXp;
		public float startingXp;

		[Header("Animation Settings")]
		public bool startWithAnimationOverrides = false;
		private AnimationOverrides animationOverrides;

		/// <summary>
		/// Reuses an AnimationOverrides component if there is one, or adds one. It also adds an
		/// Animator and sets the start flag.
		/// </summary>
		public void setAnimationOverrideAtStart()
		{
			animationOverrides = gameObject.GetComponent<AnimationOverrides>();
			if (animationOverrides == null)
			{
				animationOverrides = gameObject.AddComponent<AnimationOverrides>();
			}
			gameObject.AddComponent<Animator>();
			startWithAnimationOverrides = true;
		}

		/// <summary>
		/// Fetches the component lazily when setAnimationOverrideAtStart has not already cached it.
		/// </summary>
		public AnimationOverrides getAnimationOverridesObject()
		{
			if (animationOverrides == null)
			{
				animationOverrides = gameObject.GetComponent<AnimationOverrides>();
			}
			return animationOverrides;
		}

		public enum LoadoutMode
		{
			Default,
			UseInspector,
			UseInspectorAsOverlay
		}

		public HangarLaunchMode hangarLaunchMode = HangarLaunchMode.Hold;

		public string[] modules = new string[0];
		public string[] turrets = new string[0];
	}
}
