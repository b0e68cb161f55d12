/*
 * Shows the weight classes a ship's turrets are strong against. Each turret type's per-class
 * modifiers are weighted by how many of that type the ship carries and averaged over all turrets.
 * The averages are filtered through getModifierList with strongThreshold, and each remaining class
 * becomes one icon-and-label row cloned from the template. The list hides itself when no class
 * remains, and each init first destroys the previous rows.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core;
using JALNERO.Data;

namespace JALNERO.UI.Tactical.ShipList.Ship 
{
	public class StrongList : MonoBehaviour 
	{
        public GameObject template;

        private float strongThreshold = 1.24f;
		public List<GameObject> listedObjects;
		void OnEnable()
		{
			// The template stays hidden and serves only as the source for clones.
			template.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Destroys rows from an earlier init so repeated calls do not stack entries.
		/// </summary>
		private void initCommon()
		{
			if(this.listedObjects == null)
			{
				this.listedObjects = new List<GameObject>();
			}
			
			for(int i = 0; i < listedObjects.Count; i++)
			{
				Destroy(listedObjects[i]);
			}
			
			this.listedObjects.Clear();
		}

        public void init(ShipStock shipStock)
		{
            this.initCommon();

            // Uses the turrets currently attached to the ship; the LoadoutData overload uses the
            // preset's turrets instead.
            List<TurretData> ss = shipStock.getAllAttached<TurretStock>().Values.Select(x => x.getGameData<TurretData>()).ToList();

            this.init(ss);
		}
		
		public void init(LoadoutData loadoutData)
		{
            this.initCommon();

            List<TurretData> ss = loadoutData.shipPresetData.turrets.Select(x=>x.getTurretData()).ToList();

            this.init(ss);
		}

		void init(List<TurretData> turrets)
		{
            IconService iconService = Service<IconService>.GetInstance();

            Dictionary<TurretData, Dictionary<WeightClass, float>> modifiers = new Dictionary<TurretData, Dictionary<WeightClass, float>>();

            for(int i = 0; i < turrets.Count; i++)
            {
                // Each distinct turret data is looked up once; duplicates are handled by the count
                // below.
                if(!modifiers.ContainsKey(turrets[i]))
                {
                    modifiers.Add(turrets[i], turrets[i].modifier.getModifierList(0));
                }
            }

            Modifier finalModifier = new Modifier();

            // Every class starts at 0, so a class a turret type does not mention adds nothing to
            // the sum but still counts in the divisor.
            foreach(WeightClass val in System.Enum.GetValues(typeof(WeightClass)))
            {
                finalModifier.setModifier(val, 0);
            }

            foreach(var kvp in modifiers)
            {
                // Example: two turrets of A with 1.5 for a class and one turret of B without that
                // class sum to 3.0, and dividing by 3 turrets gives 1.0.
                int count = turrets.Count(x=> x == kvp.Key);

                foreach(var kvpInner in kvp.Value)
                {
                    float modifierAmount = finalModifier.getModifier(kvpInner.Key);
                    finalModifier.setModifier(kvpInner.Key, modifierAmount + (kvpInner.Value * count));
                }
            }

            foreach(WeightClass val in System.Enum.GetValues(typeof(WeightClass)))
            {
                float modifierAmount = finalModifier.getModifier(val);

                // With no turrets the division is skipped and every class stays 0.
                if(turrets.Count > 0)
                {
                    modifierAmount /= turrets.Count;
                }

                finalModifier.setModifier(val, modifierAmount);
            }

            Dictionary<WeightClass, float> bigweaps = finalModifier.getModifierList(strongThreshold);

            if (bigweaps.Count > 0)
			{
				this.gameObject.SetActive(true);
			}
			else
			{
				this.gameObject.SetActive(false);
			}

			foreach(var big in bigweaps)
			{
                WeightClassData wcd = WeightClassData.getFromEnum(big.Key);
				AttributeListItem w = UIController.createFromTemplate(this.template, true, true).GetComponent<AttributeListItem>();
				w.icon.sprite = iconService.getWeightClassIcon(big.Key);
				w.label.text = Database.Localization.Localize.GetText(wcd.getTranslationKey("displayName"), wcd.displayName);
				this.listedObjects.Add(w.gameObject);
			}
        }
	}
}
