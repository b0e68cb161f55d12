/*
 * Drives one ship's entry in the tactical ship list. A button starts either from a ShipStock,
 * showing a dimmed deploying state and listening for the NewShip event, or from a live
 * OperationsControl. When NewShip reports the same stock, the listener is removed and the button
 * rebinds to the arrived ship through init(OperationsControl). From then on, Update refreshes the
 * hull bar and job icon from the live ship. Clicks select ships through ShipSelection, and
 * hovering registers the stock in ShipSelection.overButton. A details panel, reparented under
 * detailsFolder, opens while the pointer is over the button or the panel.
 */
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using TMPro;
using JALNERO.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;
using JALNERO.Database;
using JALNERO.Database.Localization;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship.AI;
using GBInput = JALNERO.Core.GBInput;

namespace JALNERO.UI.Tactical.ShipList.Ship 
{
	public class ShipButton : MonoBehaviour, IPointerClickHandler, ISelectable, IPointerEnterHandler, IPointerExitHandler
	{
		/// <summary>
		/// Wrapped ship data for this entry; built from the stock in init(ShipStock) or taken from
		/// the ship in init(OperationsControl).
		/// </summary>
		public Database.DatabaseShip ds;

		public Image activeButton;
		public Image inactiveButton;
		/// <summary>
		/// Starts false, so the first Update swaps the active image in; the two setters use it to
		/// touch GameObjects only on a real change.
		/// </summary>
		protected bool isActive;

		public TextMeshProUGUI designName;
		public Image picture;
		public Image rankIcon;

		public Image healthBar;
		public Image healthBarBG;
		public Image spinner;
		public Image buttonImage;
		public Button button;
		public Image selectedImage;

		public Text commandPointCost;
		public Image orderIcon;

		public GameObject detailsFolder;

		public GameObject repairIcon;
		public GameObject hangarIcon;
		public GameObject antiMissileIcon;
		public GameObject antiAirIcon;
		public GameObject harvestIcon;
		public GameObject captureIcon;

		public GameObject detailsRepairIcon;
		public GameObject detailsHangarIcon;
		public GameObject detailsAntiMissileIcon;
		public GameObject detailsAntiAirIcon;
		public GameObject detailsHarvestIcon;
		public GameObject detailsCaptureIcon;

		/// <summary>
		/// ops, go and h stay null while the ship is still deploying; Update and the pointer
		/// handlers test ops before reading any of them.
		/// </summary>
		public OperationsControl ops;
		public GameObject go;
		public Hull h;

		public GameObject detailsPanel;
		public Text detailsMarkNumber;
		public Image detailsIcon;

		public GameObject detailsRankContainer;
		public TextMeshProUGUI detailsRankName;
		public Image detailsRankIcon;
		public StrongList detailsStrongList;
		public ModuleList detailsModuleList;
		public WeaponList detailsWeaponList;
		protected IconService iconService;
		protected CommandPointService commandPointService;
		/// <summary>
		/// Hover flags for the button and its details panel; Update keeps the panel open while
		/// either is true.
		/// </summary>
		protected bool isOverDetails;
		protected bool isOverButton;

		/// <summary>
		/// True only between init(ShipStock) and the matching arrival, so OnDestroy unsubscribes
		/// only while the handler is still registered.
		/// </summary>
		protected bool eventsAdded;

		/// <summary>
		/// Tracks click timing so OnPointerClick can tell single, double and triple presses apart.
		/// </summary>
		protected GBInput.PressTime pressTime;

		public JALNERO.Core.Tactical.Tutorial.TutorialElement tutorialElement; 

		public JALNERO.Core.GameState.LoadoutManager loadoutManager;

		// Use this for initialization
		private void Start ()
		{
			// Hides the details panel and caches the services; Update reads iconService, which is
			// set here before the first frame runs.
			UIController.startAnimation(transform.gameObject);

			detailsPanel.SetActive(false);

			iconService = Service<IconService>.GetInstance();
			commandPointService = Service<CommandPointService>.GetInstance();
			pressTime = new GBInput.PressTime();
		}

		public void OnDestroy()
		{
			// commonInit reparents the panel under detailsFolder, so it is no longer a child of
			// this object and must be destroyed explicitly.
			Destroy(detailsPanel);

			if(eventsAdded)
			{
				Service<SupervisorService>.GetInstance().events.NewShip -= updateForArrivedShip;
			}
		}

		public void OnDisable()
		{
			// Clears both hover flags and removes the ship from ShipSelection.overButton so a
			// hidden button leaves no stale hover state; null is passed because the exit handlers
			// do not read it.
			OnDetailsPointerExit();
			OnPointerExit(null);
		}
		
		/// <summary>
		/// Shared setup for both init paths: design name, picture, the three detail lists, the
		/// panel parent, capability icons, rank and upgrade level.
		/// </summary>
		protected void commonInit(Database.DatabaseShip ds)
		{
			this.loadoutManager = Service<JALNERO.Core.Supervisor.SupervisorService>.GetInstance().match.state.loadoutManager;

			// A ship with loadout data takes its name from the loadout manager; otherwise the
			// localized display name is used, with displayName as the fallback text.
			if(ds.shipStock.loadoutData != null)
			{
				designName.text = this.loadoutManager.getName(ds.shipStock.loadoutData, ds.shipStock.loadoutData.getShipData());
			}
			else
			{
				designName.text = Localize.GetText(ds.shipData.getTranslationKey("displayName"), ds.shipData.displayName);
			}

			picture.sprite = ds.shipData.renderedSprite;

			detailsModuleList.init(ds.shipStock);
			detailsStrongList.init(ds.shipStock);
			detailsWeaponList.init(ds.shipStock);

			detailsPanel.transform.SetParent(detailsFolder.transform);

			initIcons(ds.shipStock);
			initRank(ds.shipStock);

			detailsMarkNumber.text = ds.shipStock.getUpgradeLevel().ToString();
		}

		public virtual void init(ShipStock ss)
		{
			this.loadoutManager = Service<JALNERO.Core.Supervisor.SupervisorService>.GetInstance().match.state.loadoutManager;

			// Deploying path: the ship exists only as stock, so the button is shown dimmed and
			// non-interactable until NewShip reports it.
			ds = new Database.DatabaseShip(ss);
			
			commonInit(ds);

			setDeploying();

			Service<SupervisorService>.GetInstance().events.NewShip += updateForArrivedShip;
			eventsAdded = true;

			// While deploying, the order icon is shown and the command point cost is hidden; the
			// deployable subclass does the reverse.
			orderIcon.gameObject.SetActive(true);
			commandPointCost.gameObject.SetActive(false);

			if (this.tutorialElement != null)
			{
				this.tutorialElement.SetTutorialTag("shiplist/shipbutton/" + ds.shipData.getPrefabName());
			}
		}

		/// <summary>
		/// Live path, reached directly or from updateForArrivedShip; it caches the hull and game
		/// object for Update and enables the button.
		/// </summary>
		public void init(OperationsControl ops)
		{
			this.ops = ops;
			ds = ops.databaseShip;			
			
			commonInit(ds);

			h = this.ops.getHullObject();
			go = this.ops.gameObject;
			
			setAvailable();

			detailsIcon.sprite = ops.databaseShip.shipData.sprite;

			if (this.tutorialElement != null)
			{
				this.tutorialElement.SetTutorialTag("shiplist/shipbutton/" + ds.shipData.getPrefabName());
			}
		}

		public void initRank(ShipStock ship)
		{
			// Rank name and icon appear in the details only for rankIndex above 0. The button's
			// own rank icon is set for every index, including 0. Both rank containers are optional
			// and null-checked.
			if (ship.veterancyData.rankIndex > 0) 
			{
				detailsRankIcon.sprite = Service<IconService>.GetInstance().getRankIcon(ship.veterancyData.rankIndex);
				detailsRankName.text = Localize.GetText(ship.veterancyData.getTranslationKey("displayName"), ship.veterancyData.displayName);

				if(detailsRankContainer != null)
				{
					detailsRankContainer.SetActive(true);
				}
			}
			else
			{
				if(detailsRankContainer != null)
				{
					detailsRankContainer.SetActive(false);
				}
			}

			if(rankIcon != null)
			{
				rankIcon.sprite = Service<IconService>.GetInstance().getRankIcon(ship.veterancyData.rankIndex);
			}
		}

		public void initIcons(ShipStock ship)
		{
			// turn on or off repair icon
			if (ship.canRepair()) 
			{
				repairIcon.SetActive(true);
				detailsRepairIcon.SetActive(true);
			} 
			else 
			{
				repairIcon.SetActive(false);
				detailsRepairIcon.SetActive(false);
			}

			// turn on or off hangar icon
			if (ship.hasHangar()) 
			{
				hangarIcon.SetActive(true);
				detailsHangarIcon.SetActive(true);
			} 
			else 
			{
				hangarIcon.SetActive(false);
				detailsHangarIcon.SetActive(false);
			}

			// turn on or off anti air icon
			if (ship.hasAA()) 
			{
				antiAirIcon.SetActive(true);
				detailsAntiAirIcon.SetActive(true);
			} 
			else 
			{
				antiAirIcon.SetActive(false);
				detailsAntiAirIcon.SetActive(false);
			}

			// turn on or off anti missile icon
			if (ship.hasAM()) 
			{
				antiMissileIcon.SetActive(true);
				detailsAntiMissileIcon.SetActive(true);
			} 
			else 
			{
				antiMissileIcon.SetActive(false);
				detailsAntiMissileIcon.SetActive(false);
			}

			// turn on or off harvest icon
			if (ship.canHarvest()) 
			{
				harvestIcon.SetActive(true);
				detailsHarvestIcon.SetActive(true);
			} 
			else 
			{
				harvestIcon.SetActive(false);
				detailsHarvestIcon.SetActive(false);
			}

			// turn on or off capture icon
			if (ship.canCapture()) 
			{
				captureIcon.SetActive(true);
				detailsCaptureIcon.SetActive(true);
			} 
			else 
			{
				captureIcon.SetActive(false);
				detailsCaptureIcon.SetActive(false);
			}
		}

		/// <summary>
		/// One-shot handler: on the event for this button's own stock, it unsubscribes first and
		/// then switches to the live path.
		/// </summary>
		public void updateForArrivedShip(object sender, GameEventArgs e)
		{
			if(e.ss == ds.shipStock)
			{
				Service<SupervisorService>.GetInstance().events.NewShip -= updateForArrivedShip;
				this.eventsAdded = false;
				init(e.ops);
			}
		}

		public virtual void Update()
		{
			if(ops != null)
			{
				if(h != null)
				{
					// Fill is the hull-to-max ratio, for example 150 of 200 hull gives 0.75; the
					// same ratio picks the bar colour.
					float health = ((float)h.getHull() / (float)h.getMaxHull());
					this.healthBar.fillAmount = health;
					this.healthBar.color = Colors.getBarColor(health, Bars.Hull);
				}

				// The job icon is shown and refreshed whenever the AI has a job and hidden when
				// the job is None; activeSelf guards avoid redundant SetActive calls.
				if(ops.aiControl.state.job != Job.None)
				{
					if(!this.orderIcon.gameObject.activeSelf)
					{
						this.orderIcon.gameObject.SetActive(true);
					}

					this.orderIcon.sprite = this.iconService.getJobIcon(ops.aiControl.state.job);
				}
				else if(this.orderIcon.gameObject.activeSelf)
				{
					this.orderIcon.gameObject.SetActive(false);
				}
			}

			// Runs every frame, so a setButtonInactive call lasts only until the next Update.
			setButtonActive();

			if(isOverDetails || isOverButton)
			{
				activateDetails();
			}
			else
			{
				deactivateDetails();
			}
		}
		
		public void setButtonInactive()
		{
			if (isActive)
			{
				activeButton.gameObject.SetActive(false);
				inactiveButton.gameObject.SetActive(true);

				isActive = false;
			}
		}
		
		public void setButtonActive()
		{
			if (!isActive)
			{
				activeButton.gameObject.SetActive(true);
				inactiveButton.gameObject.SetActive(false);

				isActive = true;
			}	
		}

		/// <summary>
		/// Restores interactivity, hides the spinner and returns the bars and picture to full
		/// opacity. The bars keep their current RGB, so the hull colour set in Update survives.
		/// </summary>
		public void setAvailable()
		{
			button.interactable = true;
			spinner.enabled = false;
			spinner.gameObject.SetActive(false);
			spinner.color = new Color(1,1,1,0);
			Color c = healthBar.color;
			c.a = 1;
			healthBar.color = c;
			Color cb = healthBarBG.color;
			cb.a = 1;
			healthBarBG.color = cb;
			picture.color = new Color(1,1,1,1);

		}

		/// <summary>
		/// Reverse of setAvailable: blocks clicks, makes the spinner opaque, makes both hull bars
		/// fully transparent and halves the picture's alpha.
		/// </summary>
		public void setDeploying()
		{
			button.interactable = false;
			spinner.color = new Color(1,1,1,1);
			Color c = healthBar.color;
			c.a = 0;
			healthBar.color = c;
			Color cb = healthBarBG.color;
			cb.a = 0;
			healthBarBG.color = cb;
			picture.color = new Color(1,1,1,.5f);


		}

		public virtual void OnPointerClick(PointerEventData data)
		{
			switch(data.button)
			{
				case PointerEventData.InputButton.Left:
					// Only left clicks on an interactable, active button do anything; right and
					// middle clicks fall through.
					if (this.button.interactable && isActive)
					{
						pressTime.recordPress();

						// Triple is tested before double so it takes precedence. Both call
						// selectMatchingHull, with false and true respectively. A single press
						// selects just this ship, passing the SelectAdd input state.
						if(pressTime.triplePress())
						{
							ShipSelection.selectMatchingHull(this.ops, false);
						}
						else if(pressTime.doublePress())
						{
							ShipSelection.selectMatchingHull(this.ops, true);
						}
						else
						{
							ShipSelection.selected(new List<GameObject>{this.ops.gameObject}, GBInput.GBInputManager.get("SelectAdd"));
						}
					}
					break;
				case PointerEventData.InputButton.Right:
					break;
				case PointerEventData.InputButton.Middle:
					break;
			}
		}

		public virtual void OnPointerEnter(PointerEventData data)
		{
			this.isOverButton = true;

			// Only live, interactable ships are registered. Inserting at index 0 puts the latest
			// hovered ship first, and the Contains check prevents duplicates.
			if(this.button.interactable && this.ops != null && !JALNERO.Core.ShipSelection.overButton.Contains(this.ops.databaseShip.shipStock))
			{
				JALNERO.Core.ShipSelection.overButton.Insert(0, this.ops.databaseShip.shipStock);
			}
		}

		public virtual void OnPointerExit(PointerEventData data)
		{
			this.isOverButton = false;

			// Removal ignores interactable, so an entry added earlier is still cleared if the
			// button was disabled in between.
			if(this.ops != null && JALNERO.Core.ShipSelection.overButton.Contains(this.ops.databaseShip.shipStock))
			{
				JALNERO.Core.ShipSelection.overButton.Remove(this.ops.databaseShip.shipStock);
			}
		}

		/// <summary>
		/// Details-panel hover hooks; together with isOverButton they keep the panel open while the
		/// pointer moves from the button onto it.
		/// </summary>
		public void OnDetailsPointerEnter()
		{
			this.isOverDetails = true;
		}

		public void OnDetailsPointerExit()
		{
			this.isOverDetails = false;
		}

		public void activateDetails()
		{
			// Position is computed only when the panel turns on, not every frame.
			if(!detailsPanel.activeSelf)
			{
				detailsPanel.SetActive(true);

				float detailsPanelXPosition = transform.position.x;
				
				float detailsWindowRightEdge = detailsPanelXPosition + ((RectTransform)detailsPanel.transform).rect.width;
				
				// Keeps the panel inside the screen. For example, x 1800 with width 300 on a
				// 1920-wide screen gives a right edge of 2100, so x shifts left by 180 to 1620.
				if(detailsWindowRightEdge > Screen.width)
				{
					detailsPanelXPosition -= (detailsWindowRightEdge - Screen.width);
				}
				
				detailsPanel.transform.position = new Vector3(detailsPanelXPosition, detailsFolder.transform.position.y + 10, 0);
			}
		}

		public void deactivateDetails()
		{
			if(detailsPanel.activeSelf)
			{
				detailsPanel.SetActive(false);
			}
		}

		public void updateHighlightState()
		{
			bool selected;

			// Deploying buttons have no game object to look up and are never highlighted.
			if(this.ops != null)
			{
				selected = ShipSelection.selectedShips.Contains(this.ops.gameObject);
			}
			else
			{
				selected = false;
			}
			
			if(selected)
			{
			   this.selectedImage.gameObject.SetActive(true);
			}
			else
			{
			   this.selectedImage.gameObject.SetActive(false);
			}
			
		}
	}
}
