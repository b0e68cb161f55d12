/*
 * A two-sided card for one item drop. The hidden side shows a supply crate sprite chosen by the
 * boxed drop's rarity; the revealed side shows the drop's award in one of five containers. init
 * picks the starting side from the kind of drop. showRevealedSide opens a still-closed boxed drop
 * the first time it runs, then fills the container that matches the award type. The revealed flag
 * limits award setup to once per card; later calls only flip the two sides.
 */
using JALNERO.Core.Common;
using JALNERO.Core.Common.DropAwards;
using JALNERO.Core.Common.ItemDrops;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Modals
{
    public class RewardItem : MonoBehaviour
    {
        public GameObject unrevealedSide;
        public GameObject revealedSide;

        public Image unrevealedImage;

        [Header("Award Type Containers")]
        public GameObject revealedShip;
        public GameObject revealedCash;
        public GameObject revealedBlueprint;
        public GameObject revealedResearch;
        public GameObject revealedProtomatter;
        
        [Header("Blueprint Award")]
        public Image blueprintImage;
        public Image blueprintBorder;
        public Text blueprintName;
        public Text blueprintEffectText;
        public GameObject blueprintNewContainer;
        
        [Header("Ship Award")]
        public Image revealedShipImage;
        public Image revealedShipBorder;
        public Text revealedShipName;
        public Text revealedShipEffectText;
        
        [Header("Cash Award")]
        public Text revealedCashAmount;
        
        [Header("Research Award")]
        public Text revealedResearchAmount;
        
        [Header("Protomatter Award")]
        public Text revealedProtomatterAmount;

        /// <summary>
        /// The drop this card shows. It is set by init, which must run before either side is shown.
        /// </summary>
        private IDrop itemDrop;
        /// <summary>
        /// Set to true on the first showRevealedSide call and guards the one-time opening and award
        /// setup. It is never reset here, so a reused card keeps it.
        /// </summary>
        public bool revealed;

        /// <summary>
        /// A boxed drop shows its crate side until opened and its award side once opened. An
        /// UnboxedDrop always shows the award side. A drop that matches neither check leaves both
        /// sides as they were.
        /// </summary>
        public void init(IDrop drop)
        {
            this.itemDrop = drop;
            IBoxedDrop boxedDrop = this.itemDrop as IBoxedDrop;
            if (boxedDrop is not null)
            {
                if (!boxedDrop.isOpened())
                {
                    this.showHiddenSide();
                }
                else
                {
                    this.showRevealedSide();
                }
            }

            if (this.itemDrop is UnboxedDrop)
            {
                this.showRevealedSide();
            }
        }

        public void showHiddenSide()
        {
            this.unrevealedSide.SetActive(true);
            this.revealedSide.SetActive(false);
            IBoxedDrop boxedDrop = this.itemDrop as IBoxedDrop;
            if (boxedDrop is not null)
            {
                // Common, Uncommon and Rare map to green, blue and purple crate sprites loaded
                // from Resources. Any other rarity leaves the current sprite unchanged.
                switch (boxedDrop.getRarity())
                {
                    case ItemDropFactory.Rarity.Common:
                        this.unrevealedImage.sprite = Resources.Load<Sprite>("UI/renders/pickup/supply_green");
                        break;
                    case ItemDropFactory.Rarity.Uncommon:
                        this.unrevealedImage.sprite = Resources.Load<Sprite>("UI/renders/pickup/supply_blue");
                        break;
                    case ItemDropFactory.Rarity.Rare:
                        this.unrevealedImage.sprite = Resources.Load<Sprite>("UI/renders/pickup/supply_purple");
                        break;
                    default:
                        break;
                }
            }
        }

        public void showRevealedSide()
        {
            this.unrevealedSide.SetActive(false);
            this.revealedSide.SetActive(true);

            if (!this.revealed)
            {
                this.revealed = true;
                Debug.Log("Not revealed");
                // The box is opened before getAward is read, so the award comes from the opened
                // drop.
                if (this.itemDrop is IBoxedDrop)
                {
                    Debug.Log("Will reveal");
                    IBoxedDrop boxedDrop = this.itemDrop as IBoxedDrop;

                    if (!boxedDrop.isOpened())
                    {
                        boxedDrop.open();
                    }
                }

                // Award types are checked in order: resource, research, protomatter, ship.
                // Anything else falls through to the blueprint branch, so an unlisted award type
                // is shown as a blueprint.
                if (this.itemDrop.getAward() is ResourceAward)
                {
                    this.revealedShip.SetActive(false);
                    this.revealedCash.SetActive(true);
                    this.revealedResearch.SetActive(false);
                    this.revealedProtomatter.SetActive(false);
                    this.revealedBlueprint.SetActive(false);
                    // Resource, research and protomatter awards put their getDescription text into
                    // the amount label.
                    this.revealedCashAmount.text = this.itemDrop.getAward().getDescription();
                }
                else if (this.itemDrop.getAward() is ResearchAward)
                {
                    this.revealedShip.SetActive(false);
                    this.revealedCash.SetActive(false);
                    this.revealedResearch.SetActive(true);
                    this.revealedProtomatter.SetActive(false);
                    this.revealedBlueprint.SetActive(false);
                    this.revealedResearchAmount.text = this.itemDrop.getAward().getDescription();
                }
                else if (this.itemDrop.getAward() is ProtomatterAward)
                {
                    this.revealedShip.SetActive(false);
                    this.revealedCash.SetActive(false);
                    this.revealedResearch.SetActive(false);
                    this.revealedProtomatter.SetActive(true);
                    this.revealedBlueprint.SetActive(false);
                    this.revealedProtomatterAmount.text = this.itemDrop.getAward().getDescription();
                }
                else if (this.itemDrop.getAward() is ShipAward)
                {
                    this.revealedShip.SetActive(true);
                    this.revealedCash.SetActive(false);
                    this.revealedResearch.SetActive(false);
                    this.revealedProtomatter.SetActive(false);
                    this.revealedBlueprint.SetActive(false);
                    this.revealedShipImage.sprite = this.itemDrop.getAward().getIcon();
                    this.revealedShipName.text = this.itemDrop.getAward().getName();
                    this.revealedShipEffectText.text = this.itemDrop.getAward().getDescription();
                }
                else
                {
                    //its a blueprint
                    this.revealedShip.SetActive(false);
                    this.revealedCash.SetActive(false);
                    this.revealedResearch.SetActive(false);
                    this.revealedProtomatter.SetActive(false);
                    this.revealedBlueprint.SetActive(true);
                    this.blueprintImage.sprite = this.itemDrop.getAward().getIcon();
                    this.blueprintName.text = this.itemDrop.getAward().getName();
                    this.blueprintEffectText.text = this.itemDrop.getAward().getDescription();

                    // Turret blueprints are drawn at 80% opacity; all other blueprints are fully
                    // opaque.
                    if (this.itemDrop.getAward() is TurretBlueprintAward)
                    {
                        this.blueprintImage.color = new Color(1,1,1,0.8f);
                    } else
                    {
                        this.blueprintImage.color = new Color(1, 1, 1, 1);
                    }

                    // A newly gained blueprint swaps its effect text for the "new" container. When
                    // the blueprint is not new, neither object is touched here.
                    if (this.itemDrop.getAward().wasNew())
                    {
                        this.blueprintEffectText.gameObject.SetActive(false);
                        this.blueprintNewContainer.SetActive(true);
                    }
                }
            }

        }
    }
}
