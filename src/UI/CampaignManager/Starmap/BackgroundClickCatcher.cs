/*
 * Receives pointer clicks through Unity's event system and does nothing with them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace JALNERO.UI.CampaignManager.Starmap
{
    public class BackgroundClickCatcher : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData data)
        {
        }
    }
}
