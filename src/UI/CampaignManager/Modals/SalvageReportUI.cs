/*
 * Fills the salvage page with one RewardItem per drop in the battle report's drop logger and keeps
 * the buttons in step with those drops. Each frame, Update scans the logged drops: while any boxed
 * drop is still closed, Reveal All is shown and Close is hidden; once none remain, Reveal All
 * hides and Close appears. revealAll shows the award side of every card, which opens their boxes.
 */
using JALNERO.Core.Common.ItemDrops;
using JALNERO.Core.Tactical.Tutorial;
using JALNERO.UI.Animation;
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.Modals
{
    public class SalvageReportUI : MonoBehaviour
    {
        public BattleReport battleReport;
        public TextPrinter systemName;
        public GameObject salvageItemListContainer;
        public GameObject salvageItemTemplate;
        public List<RewardItem> listItems;
        public GameObject autoBattleNote;
        public GameObject noSalvageNote;
        public GameObject revealAllButton;
        public GameObject closeButton;


        void Start()
        {
            if (this.listItems is null)
                this.listItems = new List<RewardItem>();
            this.salvageItemTemplate.SetActive(false);
        }
        /// <summary>
        /// battleReport must be set by init before this page becomes active, because Update reads
        /// it every frame.
        /// </summary>
        void Update()
        {
            List<IDrop> drops = this.battleReport.dropLogger.getList();
            bool unrevealedDropsFound = false;
            for (int n = 0; n < drops.Count; n++)
            {
                // Stops at the first closed boxed drop. Unboxed drops never keep the Reveal All
                // button visible.
                if (drops[n] is IBoxedDrop iboxedDrop) {
                    if (!iboxedDrop.isOpened())
                    {
                        unrevealedDropsFound = true;
                        break;
                    }
                }
            }

            if (unrevealedDropsFound)
            {
                this.revealAllButton.SetActive(true);
                this.closeButton.SetActive(false);
            }
            else
            {
                this.revealAllButton.SetActive(false);
                // Acts only when Close is switching on, so the tutorial tag is set once each time
                // Close appears rather than every frame.
                if (!this.closeButton.activeSelf)
                {
                    this.closeButton.SetActive(true);
                    this.closeButton.GetComponent<TutorialElement>().SetTutorialTag("missionreport/close");
                }
            }

        }

        public void init(BattleReport battleReport)
        {
            this.exit();
            // Both notes are reset before the list is built, because setUpList may turn one of
            // them on.
            this.autoBattleNote.SetActive(false);
            this.noSalvageNote.SetActive(false);

            this.battleReport = battleReport;
            this.setUpList(this.salvageItemListContainer, battleReport.dropLogger.getList());

            if (battleReport.mission != null && battleReport.mission.location != null)
            {
                // Unlike the other pages, the system name here is the location's raw name, not a
                // localized one.
                this.systemName.setText(battleReport.mission.location.name);
            }
        }

        public void setUpList(GameObject listContainer, List<IDrop> items)
        {
            for (int n = 0; n < items.Count; n++)
            {
                GameObject go = UIController.createFromTemplate(this.salvageItemTemplate, true, true);
                go.transform.SetParent(listContainer.transform, false);
                RewardItem item = go.GetComponent<RewardItem>();
                item.init(items[n]);
                this.listItems.Add(item);
            }

            // An empty drop list shows the auto-battle note after an auto battle and the
            // no-salvage note otherwise.
            if (items.Count == 0)
            {
                if (this.battleReport.autoBattle)
                {
                    this.autoBattleNote.SetActive(true);
                }
                else
                {
                    this.noSalvageNote.SetActive(true);
                }
            }
        }

        public void revealAll()
        {
            Debug.Log(this.listItems.Count);
            for(int n = 0; n < this.listItems.Count; n++)
            {
                this.listItems[n].showRevealedSide();
            }
        }

        public void exit()
        {
            for (int n = 0; n < this.listItems.Count; n++)
            {
                Destroy(this.listItems[n].gameObject);
            }
            this.listItems.Clear();
        }
    }
}
