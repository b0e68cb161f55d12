/*
 * Fills a ship detail panel from either a live ShipStock or a LoadoutData preset. ModuleList
 * counts modules by their ModuleData, then clones a hidden row template once per distinct module.
 * Each row is labelled with the localized name, plus an " xN" suffix when N is above one.
 * AttributeListItem is the row component that receives the icon and label. IconList shows or hides
 * six capability icons from the same two sources. Each ModuleList.init first clears the rows left
 * by the previous call, so one panel can be reused for another ship without rows piling up.
 */
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;
using JALNERO.Database.Localization;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical.ShipList.Ship
{
    public class ModuleList : MonoBehaviour
    {
        /// <summary>
        /// Hidden prototype row; every listed row is a clone of it, so it must carry an
        /// AttributeListItem component.
        /// </summary>
        public GameObject template;
        /// <summary>
        /// Rows made by the last buildList; clearList destroys exactly these and leaves the
        /// template untouched.
        /// </summary>
        public List<GameObject> listedObjects;

        private List<ModuleStock> ms;
        /// <summary>
        /// Module count per ModuleData from the latest init; rebuilt from scratch on each init so
        /// counts never carry over between ships.
        /// </summary>
        private Dictionary<ModuleData, int> moduleTypeCount;

        /// <summary>
        /// Runs each time the object becomes enabled, including when buildList re-enables a panel
        /// it had hidden, so the template never shows as an extra row.
        /// </summary>
        private void OnEnable()
        {
            template.gameObject.SetActive(false);
        }

        public void init(ShipStock shipStock)
        {
            clearList();

            // Only the values of the attached-module dictionary are used; its keys are dropped.
            ms = shipStock.getAllAttached<ModuleStock>().Values.ToList();

            moduleTypeCount = new Dictionary<ModuleData, int>();

            // Tallies by ModuleData: modules A, A, B give {A: 2, B: 1}, which buildList turns into
            // the rows "A x2" and "B".
            for (int i = 0; i < ms.Count; i++)
            {
                if (moduleTypeCount.ContainsKey(ms[i].getGameData<ModuleData>()) == false)
                {
                    moduleTypeCount.Add(ms[i].getGameData<ModuleData>(), 1);
                }
                else
                {
                    moduleTypeCount[ms[i].getGameData<ModuleData>()]++;
                }
            }

            buildList(moduleTypeCount);
        }

        /// <summary>
        /// Same tally as the ShipStock overload, but read from the preset's module entries through
        /// getModuleData.
        /// </summary>
        public void init(LoadoutData loadoutData)
        {
            clearList();

            moduleTypeCount = new Dictionary<ModuleData, int>();

            for (int i = 0; i < loadoutData.shipPresetData.modules.Count; i++)
            {
                if (moduleTypeCount.ContainsKey(loadoutData.shipPresetData.modules[i].getModuleData()) == false)
                {
                    moduleTypeCount.Add(loadoutData.shipPresetData.modules[i].getModuleData(), 1);
                }
                else
                {
                    moduleTypeCount[loadoutData.shipPresetData.modules[i].getModuleData()]++;
                }
            }

            buildList(moduleTypeCount);
        }

        public void clearList()
        {
            // Created lazily so the first call works even when the list was not assigned in the
            // inspector.
            if (listedObjects == null)
            {
                listedObjects = new List<GameObject>();
            }

            for (int i = 0; i < listedObjects.Count; i++)
            {
                // Unity destroys the object at the end of the frame; the references are dropped
                // right away, so the next build starts from an empty list.
                Destroy(listedObjects[i]);
            }

            listedObjects.Clear();
        }

        /// <summary>
        /// The parameter shadows the field of the same name, and init passes that field in. An
        /// empty tally hides the whole panel instead of showing an empty list.
        /// </summary>
        public void buildList(Dictionary<ModuleData, int> moduleTypeCount)
        {
            if (moduleTypeCount.Count > 0)
            {
                gameObject.SetActive(true);

                foreach (var kp in moduleTypeCount)
                {
                    var item = UIController.createFromTemplate(template, true, true).GetComponent<AttributeListItem>();
                    item.icon.sprite = kp.Key.icon;
                    // A single module shows the bare name; any higher count gets a suffix, so
                    // three of one module reads as the name followed by " x3".
                    if (kp.Value == 1)
                    {
                        item.label.text = Localize.GetText(kp.Key.getTranslationKey("displayName"), kp.Key.displayName);
                    }
                    else
                    {
                        item.label.text = Localize.GetText(kp.Key.getTranslationKey("displayName"), kp.Key.displayName) + " x" + kp.Value.ToString();
                    }

                    // Tracked so the next clearList can destroy it.
                    listedObjects.Add(item.gameObject);
                }
            }
            else 
            {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Row component the template must carry; buildList writes the module icon and label into these
    /// two references.
    /// </summary>
    public class AttributeListItem : MonoBehaviour
    {
        public Image icon;
        public TextMeshProUGUI label;
    }

    public class IconList : MonoBehaviour
    {
        public GameObject detailsRepairIcon;
        public GameObject detailsHangarIcon;
        public GameObject detailsAntiMissileIcon;
        public GameObject detailsAntiAirIcon;
        public GameObject detailsHarvestIcon;
        public GameObject detailsCaptureIcon;

        /// <summary>
        /// Sets every icon on each call, both on and off, so reusing the panel for another ship
        /// never leaves a stale icon from the previous one.
        /// </summary>
        public void init(ShipStock ship)
        {
            if (ship.canRepair())
            {
                detailsRepairIcon.SetActive(true);
            }
            else
            {
                detailsRepairIcon.SetActive(false);
            }

            if (ship.hasHangar())
            {
                detailsHangarIcon.SetActive(true);
            }
            else
            {
                detailsHangarIcon.SetActive(false);
            }

            if (ship.hasAA())
            {
                detailsAntiAirIcon.SetActive(true);
            }
            else
            {
                detailsAntiAirIcon.SetActive(false);
            }

            if (ship.hasAM())
            {
                detailsAntiMissileIcon.SetActive(true);
            }
            else
            {
                detailsAntiMissileIcon.SetActive(false);
            }

            if (ship.canHarvest())
            {
                detailsHarvestIcon.SetActive(true);
            }
            else
            {
                detailsHarvestIcon.SetActive(false);
            }

            if (ship.canCapture())
            {
                detailsCaptureIcon.SetActive(true);
            }
            else
            {
                detailsCaptureIcon.SetActive(false);
            }
        }

        /// <summary>
        /// Mirror of the ShipStock overload, driven by the loadout's own capability checks with the
        /// same icon mapping.
        /// </summary>
        public void init(LoadoutData loadoutData)
        {
            if (loadoutData.canRepair())
            {
                detailsRepairIcon.SetActive(true);
            }
            else
            {
                detailsRepairIcon.SetActive(false);
            }

            if (loadoutData.hasHangar())
            {
                detailsHangarIcon.SetActive(true);
            }
            else
            {
                detailsHangarIcon.SetActive(false);
            }

            if (loadoutData.hasAA())
            {
                detailsAntiAirIcon.SetActive(true);
            }
            else
            {
                detailsAntiAirIcon.SetActive(false);
            }

            if (loadoutData.hasAM())
            {
                detailsAntiMissileIcon.SetActive(true);
            }
            else
            {
                detailsAntiMissileIcon.SetActive(false);
            }

            if (loadoutData.canHarvest())
            {
                detailsHarvestIcon.SetActive(true);
            }
            else
            {
                detailsHarvestIcon.SetActive(false);
            }

            if (loadoutData.canCapture())
            {
                detailsCaptureIcon.SetActive(true);
            }
            else
            {
                detailsCaptureIcon.SetActive(false);
            }
        }
    }
}
