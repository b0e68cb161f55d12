/*
 * Builds the tech unlock browser each time it is enabled. It destroys the items from the last
 * showing, then creates one TechUnlockItem from a hidden template for every entry returned by the
 * match's tech state. Each item is placed under the ship, turret or module container according to
 * its data type. Hovering an item calls updateData, which passes the data to the TechUnlockData
 * panel.
 */
using System.Collections.Generic;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.Fitting.TechUnlocks
{
    public class TechUnlockController: MonoBehaviour
    {
        public List<TechUnlockItem> techUnlockItems;
        public TechUnlockItem templateItem;
        public GameObject shipList;
        public GameObject turretList;
        public GameObject moduleList;
       
        public TechUnlockData techUnlockData;
        
      
     

        void Awake()
        {
            // Awake runs before the first OnEnable, so the list exists before OnEnable iterates
            // it.
            techUnlockItems = new List<TechUnlockItem>();
            templateItem.gameObject.SetActive(false);
        }


        void OnEnable()
        {
            // destroy old TechUnlockItemObject children
            for (int i = 0; i < techUnlockItems.Count; i++)
            {
                Destroy(techUnlockItems[i].gameObject);
            }
            techUnlockItems.Clear();

            List<GameDataGlobal> items = SupervisorService.GetInstance().match.state.tech.getAllTech();
            for (int i = 0; i < items.Count; i++)
            {
                TechUnlockItem tu = UIController.createFromTemplate<TechUnlockItem>(templateItem.gameObject, true, true);
                tu.init(items[i]);
                techUnlockItems.Add(tu);

                // Entries of any other type are not reparented and stay wherever
                // createFromTemplate put them.
                if (items[i] is TurretData)
                {
                    tu.transform.transform.SetParent(turretList.transform);
                }
                else if (items[i] is ShipData)
                {
                    tu.transform.transform.SetParent(shipList.transform);
                }
                else if (items[i] is ModuleData)
                {
                    tu.transform.transform.SetParent(moduleList.transform);
                }
            } 
        }

        public void updateData(GameData gameData)
        {
            techUnlockData.initStats(gameData);
        }

    }
}
