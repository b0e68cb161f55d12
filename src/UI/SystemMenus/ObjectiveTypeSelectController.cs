/*
 * Builds one menu item per VictoryCondition value from a template and writes the picked value into
 * the skirmish setup's options. init rebuilds the list. Each item carries its enum value as data
 * and calls back objectiveTypeSelected, which casts it back. Created objects are kept so that each
 * rebuild destroys the previous ones first.
 */
using JALNERO.Core;
using JALNERO.UI.Widgets.Dropdown;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.SystemMenus
{
    public class ObjectiveTypeSelectController : MonoBehaviour
    {
        
        

        
        public GameObject objectiveTypeList;
        
        public GameObject objectiveTypeTemplate;
        public Text objectiveTypeDropdownText;
        public SkirmishSetupController skirmishSetupController;
        /// <summary>
        /// Holds the items from the last rebuild, so repeated init calls replace the list instead
        /// of stacking duplicate entries.
        /// </summary>
        public List<GameObject> objectiveTypeListItems = new List<GameObject>();
        

        public void init()
        {
            updateObjectiveTypeList();
        }

        /// <summary>
        /// data is the value stored in MenuItem.data by updateObjectiveTypeList.
        /// </summary>
        public void objectiveTypeSelected(object data)
        {
            skirmishSetupController.skirmishOptions.objectiveType = (VictoryConditionInfo.VictoryCondition)data;
        }

        
        public void updateObjectiveTypeList()
        {
            foreach (GameObject go in objectiveTypeListItems)
            {
                Destroy(go);
            }
            objectiveTypeListItems.Clear();
            MenuItem.DataDelegate cb = new MenuItem.DataDelegate(objectiveTypeSelected);

            foreach (VictoryConditionInfo.VictoryCondition vc in Enum.GetValues(typeof(VictoryConditionInfo.VictoryCondition)).Cast<VictoryConditionInfo.VictoryCondition>())
            {
                GameObject go = UIController.createFromTemplate(this.objectiveTypeTemplate);
                MenuItem mi = go.GetComponent<MenuItem>();
                mi.label.text = vc.ToString();
                mi.data = vc;
                mi.init(cb);
                objectiveTypeListItems.Add(go);
            }

            // Shows the objective type currently held in the skirmish options, which is the
            // setDefault value when SkirmishSetupController.OnEnable has just run init.
            this.objectiveTypeDropdownText.text = skirmishSetupController.skirmishOptions.objectiveType.ToString();            
        }        
    }
}
