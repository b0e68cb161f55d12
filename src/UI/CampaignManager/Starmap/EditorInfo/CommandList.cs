using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.Starmap.EditorInfo
{
    /// <summary>
    /// An item representing a list of narrative commands (used by editor).
    /// </summary>
    public class CommandList : MonoBehaviour
    {
        // Used by editor.
        public Command commandTemplate;
        /// <summary>
        /// Filled by other hubs' actuator lists; emptied by EditorInfoManager.clearLists.
        /// </summary>
        public List<Command> commands;

        private void Start()
        {
            this.commandTemplate.gameObject.SetActive(false);
        }
    }
}
