/*
 * Lists a ship's turret types with counts as icon-and-label rows. From a ShipStock it counts the
 * attached turrets by type. It also counts, as destroyed, the preset turrets whose port has no
 * attached turret, and shows those with destroyedTemplate when one is set. From LoadoutData it
 * counts the preset turrets only and produces no destroyed rows. Each init clears the old rows
 * before buildList adds new ones.
 */
using System.Collections.Generic;
using JALNERO.Core;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using UnityEngine;
using UnityEngine.UI;
using JALNERO.Data;

namespace JALNERO.UI.Tactical.ShipList.Ship 
{
	public class WeaponList : MonoBehaviour 
	{
		public GameObject template;
		
		public GameObject destroyedTemplate;

		public List<GameObject> listedObjects;
        /// <summary>
        /// Attached turrets keyed by port; init(ShipStock) matches preset ports against these keys.
        /// </summary>
        private Dictionary<int, TurretStock> ms;
        private Dictionary<TurretData, int> turretTypeCount;
        private Dictionary<TurretData, int> destroyedTurretTypeCount;
        private LoadoutData myLoadout;
		void OnEnable()
		{
			template.gameObject.SetActive(false);
			
			if(this.destroyedTemplate != null)
			{
				this.destroyedTemplate.gameObject.SetActive(false);
			}
		}

        public void init(ShipStock shipStock)
		{
            this.clearList();

            this.ms = shipStock.getAllAttached<TurretStock>();

            this.turretTypeCount = new Dictionary<TurretData, int>();
            this.destroyedTurretTypeCount = new Dictionary<TurretData, int>();

            foreach(var kvp in this.ms)
            {
                if(!turretTypeCount.ContainsKey(kvp.Value.getGameData<TurretData>()))
                {
                    turretTypeCount.Add(kvp.Value.getGameData<TurretData>(), 1);
                }
                else
                {
                    turretTypeCount[kvp.Value.getGameData<TurretData>()]++;
                }
            }

            myLoadout = shipStock.getLoadout();

            // Example: a preset with turrets on ports 1 to 4 and nothing attached at port 3 yields
            // three live turrets and one destroyed turret of port 3's type.
            for(int i = 0; i < myLoadout.shipPresetData.turrets.Count; i++)
            {
                if(!ms.ContainsKey(myLoadout.shipPresetData.turrets[i].port))
                {
                    if(!destroyedTurretTypeCount.ContainsKey(myLoadout.shipPresetData.turrets[i].getTurretData()))
                    {
                        destroyedTurretTypeCount.Add(myLoadout.shipPresetData.turrets[i].getTurretData(), 1);
                    }
                    else
                    {
                        destroyedTurretTypeCount[myLoadout.shipPresetData.turrets[i].getTurretData()]++;
                    }
                }
            }

            this.buildList(this.turretTypeCount, this.destroyedTurretTypeCount);
		}

		public void init(LoadoutData loadoutData)
		{
			this.clearList();
            this.turretTypeCount = new Dictionary<TurretData, int>();
            this.destroyedTurretTypeCount = new Dictionary<TurretData, int>();

            for(int i = 0; i < loadoutData.shipPresetData.turrets.Count; i++)
            {
                if(!this.turretTypeCount.ContainsKey(loadoutData.shipPresetData.turrets[i].getTurretData()))
                {
                    this.turretTypeCount.Add(loadoutData.shipPresetData.turrets[i].getTurretData(), 1);
                }
                else
                {
                    this.turretTypeCount[loadoutData.shipPresetData.turrets[i].getTurretData()]++;
                }
            }

            this.buildList(this.turretTypeCount, this.destroyedTurretTypeCount);
		}

		/// <summary>
		/// Creates the list on first use, then destroys and forgets every row; buildList does not
		/// clear, so callers run this first.
		/// </summary>
		public void clearList()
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

        public void buildList(Dictionary<TurretData, int> turretTypeCount, Dictionary<TurretData, int> destroyedTurretTypeCount)
        {
            // The whole list hides when there is nothing live or destroyed to show.
            if (turretTypeCount.Count > 0 || destroyedTurretTypeCount.Count > 0)
			{
				this.gameObject.SetActive(true);
			}
			else
			{
				this.gameObject.SetActive(false);
			}

            foreach(var kvp in turretTypeCount)
            {
                this.addItem(this.template, kvp.Key, kvp.Value);
            }

            // Without a destroyed template, destroyed turrets are counted but not shown.
            if(this.destroyedTemplate != null)
            {
                foreach(var kvp in destroyedTurretTypeCount)
                {
                    this.addItem(this.destroyedTemplate, kvp.Key, kvp.Value);
                }
            }
        }

        private void addItem(GameObject template, TurretData td, int amount)
        {
            AttributeListItem w = UIController.createFromTemplate(template, true, true).GetComponent<AttributeListItem>();
            // The icon comes from the weapon data found by the turret's weaponIntName, not from
            // the turret itself.
            w.icon.sprite = GameDataGlobal.find<WeaponData>(td.weaponIntName).largeIcon;

            // A count of 1 shows only the name; larger counts append a multiplier, for example 3
            // gives "name x3".
            if(amount == 1)
            {
                w.label.text = Database.Localization.Localize.GetText(td.getTranslationKey("displayName"), td.displayName);
            }
            else
            {
                w.label.text = Database.Localization.Localize.GetText(td.getTranslationKey("displayName"), td.displayName) + " x" + amount;
            }
            
            this.listedObjects.Add(w.gameObject);
        }
	}
}
