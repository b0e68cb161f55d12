// The battle's scene builders ("battle", and the performance test's "battleTest2", which boots its
// own match): the main camera, the map controller with the battle's UI, the victory screen
// and the system menus in the Tactical mode.
using System.Collections.Generic;
using Assets.Script.Fleet.Game.Tactical;
using Assets.Script.Fleet.UI.Tactical;
using Assets.Scripts.DF.Core.Tactical;
using JALNERO.Core.Tactical;
using JALNERO.Editors.Unity.Mission;
using JALNERO.Core.Tactical.PhotoMode;
using JALNERO.Core.Tactical.UI;
using JALNERO.Core.Tactical.UI.ShipList;
using JALNERO.UI;
using JALNERO.UI.Animation;
using JALNERO.UI.Buttons;
using JALNERO.UI.SystemMenus;
using JALNERO.UI.Tactical;
using JALNERO.UI.Tactical.CommandPalette;
using JALNERO.UI.Tactical.MissionMessages;
using JALNERO.UI.Tactical.Modules;
using JALNERO.UI.Tactical.Notifications;
using JALNERO.UI.Tactical.ShipBuild;
using JALNERO.UI.Tactical.ShipList;
using JALNERO.UI.Tactical.ShipList.Ship;
using JALNERO.UI.Tactical.ShipUI;
using JALNERO.UI.Tactical.StationManager;
using JALNERO.UI.Tactical.TacticalNotifications;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// The battle: the main camera (the camera script moves it), the music player, the map
        /// controller with its UI (the canvas it hides and shows, the UI references), the mouse
        /// pointer, the victory screen and the system menus (pause, restart, withdraw, photo mode).
        static void buildBattle(Scene scene)
        {
            // The whole battle hierarchy hangs under this root, and it is switched on only at the
            // end of the method. Every component added below therefore gets its references
            // assigned before the root is activated.
            GameObject root = inactive("Battle");
            GameObject cameraObject = child(root, "Main Camera");
            cameraObject.tag = "MainCamera";
            // The tag set just above is what lets Unity's Camera.main find this camera.
            // CameraPosition is added to the same object further down, and the map controller
            // keeps that reference as its camera script.
            cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<Skybox>();
            MusicPlayer music = child(root, "Music").AddComponent<MusicPlayer>();
            // The music player's AudioSource sits on its own Music object, so its playback is
            // separate from the overview's and the photo mode's AudioSources.
            music.audioSource = music.gameObject.AddComponent<AudioSource>();
            // The track list starts empty. A music player built here has no tracks until something
            // fills this list.
            music.tracks = new List<MusicPlayer.MusicTrack>();

            // Everything on screen is parented under this Canvas. The gameplay UI, the mouse
            // pointer, the command UI, the system menus and the victory screen are all built
            // beneath it.
            GameObject canvas = rect(root, "Canvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasScaler>();
            MapController map = child(root, "Map Controller").AddComponent<MapController>();
            // uiRoot is the canvas itself, the object the map controller hides and shows as a
            // whole.
            map.uiRoot = canvas;
            map.cameraScript = cameraObject.AddComponent<CameraPosition>();
            // This table name matches the "Tactical" table that every LocalizedString in this file
            // reads from.
            map.tacticalStringTable = new LocalizedStringTable("Tactical");
            // gameUI must run before overview, because overview takes activeGameControls from the
            // references it returns.
            map.gameplayUiReferences = gameUI(canvas);
            // The Overview object goes under the battle root, beside the camera. Its vignette and
            // its button are placed under Active Game Controls.
            overview(root, map.gameplayUiReferences.activeGameControls);
            // The pointer's Box image is a child of the pointer, so it moves and hides with it.
            MousePointer pointer = child(canvas, "Mouse Pointer").AddComponent<MousePointer>();
            pointer.boxImage = rect(pointer.gameObject, "Box").AddComponent<Image>();

            // Unity's UI raises clicks and hovers only through an EventSystem in the scene.
            // Without one, none of the buttons wired in this file would respond.
            child(root, "Event System").AddComponent<EventSystem>();

            // The menu controller is built before the victory screen because the victory screen's
            // Load and Quit buttons call into it and into its pause menu controller.
            SystemMenuController menu = systemMenus(canvas, SystemMenuController.OperatingMode.Tactical, null);
            victoryScreen(canvas, menu);
            // Switching the root on last means no component wakes with half-wired fields. Objects
            // deactivated earlier, such as templates, the command plate and the hidden victory
            // parts, stay off.
            root.SetActive(true);
        }

        /// The performance test: the battle with the story's first mission at Sol Gate, where the
        /// story's fleet and station wait and the mission brings the D-SEC patrol in; the map
        /// controller starts it when the scene is loaded with no match.
        static void buildPerformanceTest(Scene scene)
        {
            // The mission holder is a top-level object of its own, not a child of the battle root.
            // It exists before buildBattle runs, so it is already in place when the battle objects
            // are activated.
            MissionDataHolder mission = new GameObject("Mission").AddComponent<MissionDataHolder>();
            // These three strings name the campaign, the star system and the mission by resource
            // path and id. runMission on the next lines asks for the mission to actually run.
            mission.campaignData = "campaign/story";
            mission.starSystemData = "sol-gate";
            mission.missionData = "story-first-contact";
            mission.runMission = true;
            buildBattle(scene);
        }

        /// The ships' outline material (a hovered or selected ship's renderers take it once): the outline shader's.
        static Material outlineMaterial(string path)
        {
            // new Material copies the loaded Blank material. The shader swap on the next line then
            // changes only this copy, not the shared asset that the overview's pancake also uses.
            Material material = new Material(Resources.Load<Material>("Materials/Blank"));
            // Shader.Find looks the shader up by its name in the Shader Graphs menu path. The
            // material keeps Blank's other settings with this shader.
            material.shader = Shader.Find("Shader Graphs/Outline");
            return material;
        }

        /// The battle's UI references, each with its own templates and buttons.
        static GameUIReferences gameUI(GameObject canvas)
        {
            // Game UI is the parent of all the gameplay panels. The Active Game Controls object
            // created next is the subset that other code can show or hide as a group.
            GameObject go = rect(canvas, "Game UI");
            GameUIReferences ui = go.AddComponent<GameUIReferences>();
            ui.activeGameControls = rect(go, "Active Game Controls");
            // controls is just a shorter alias for activeGameControls. The order, withdraw and
            // command point panels go under it, while notifications, messages, the timer, ship
            // markers and photo mode go directly under Game UI.
            GameObject controls = ui.activeGameControls;
            ui.photoModeController = photoMode(go);
            // The notification manager is built inline before missionDetails because that method
            // stores this same manager for its objective notices.
            ui.notificationManager = child(go, "Notifications").AddComponent<NotificationManager>();
            ui.notificationManager.title = child(ui.notificationManager.gameObject, "Title").AddComponent<TextMeshProUGUI>();
            ui.notificationManager.subtitle = child(ui.notificationManager.gameObject, "Subtitle").AddComponent<TextMeshProUGUI>();
            ui.notificationManager.description = child(ui.notificationManager.gameObject, "Description").AddComponent<TextMeshProUGUI>();
            ui.notificationManager.background = child(ui.notificationManager.gameObject, "Background").AddComponent<Image>();
            ui.missionDetailsUi = missionDetails(controls, ui.notificationManager);
            ui.missionMessageManager = missionMessages(go);
            ui.missionTimerManager = child(go, "Mission Timer").AddComponent<MissionTimerManager>();
            // The timer's title and time text sit inside Box, so whatever hides or shows timerBox
            // takes both with it.
            ui.missionTimerManager.timerBox = child(ui.missionTimerManager.gameObject, "Box");
            ui.missionTimerManager.title = printer(ui.missionTimerManager.timerBox, "Title");
            ui.missionTimerManager.timerText = child(ui.missionTimerManager.timerBox, "Time").AddComponent<Text>();
            ui.shipListUI = shipList(controls);
            ui.deployButtonHighlighter = deployList(controls);
            // Ship, turret and line markers each get their own group under Ship UI. The two
            // templates are placed inside their groups, and the line group gets no template here.
            ui.shipUiManager = rect(go, "Ship UI").AddComponent<ShipUIManager>();
            ui.shipUiManager.shipUI_group = rect(ui.shipUiManager.gameObject, "Ships");
            ui.shipUiManager.shipUITurret_group = rect(ui.shipUiManager.gameObject, "Turrets");
            ui.shipUiManager.shipUILine_group = rect(ui.shipUiManager.gameObject, "Lines");
            ui.shipUiManager.shipDetailedUITemplate = shipUI(ui.shipUiManager.shipUI_group);
            ui.shipUiManager.turretDetailedUITemplate = turretUI(ui.shipUiManager.shipUITurret_group);
            // Game Speed carries two readouts, the normal speed and an editor speed, each a
            // container with its own Value text.
            ui.gameSpeedController = child(controls, "Game Speed").AddComponent<GameSpeedController>();
            ui.gameSpeedController.gameSpeedContainer = child(ui.gameSpeedController.gameObject, "Speed");
            ui.gameSpeedController.gameSpeedValue = child(ui.gameSpeedController.gameSpeedContainer, "Value").AddComponent<TextMeshProUGUI>();
            ui.gameSpeedController.gameSpeedEditorContainer = child(ui.gameSpeedController.gameObject, "Editor Speed");
            ui.gameSpeedController.gameSpeedEditorValue = child(ui.gameSpeedController.gameSpeedEditorContainer, "Value").AddComponent<TextMeshProUGUI>();
            // This keyedButton goes on the Game Speed object itself, so the speed panel is the
            // button, bound to the ToggleSpeed input.
            keyedButton(ui.gameSpeedController.gameObject, "Game Speed", "ToggleSpeed", ui.gameSpeedController.handleButtonPress);
            // The shortcut controller is created before both station lists because each list
            // receives it. After they are built, it is pointed back at the module list and the
            // modules panel, giving two-way links.
            ui.shortcutController = child(controls, "Shortcuts").AddComponent<ShortcutController>();
            ui.stationBuildListManager = stationList(controls, "Station Builds", false, ui.shortcutController);
            // The build queues take both the Game UI object and the Station Builds list object, so
            // they are built only after that list exists.
            ui.stationBuildListManager.buildQueuesUi = buildQueues(go, ui.stationBuildListManager.gameObject);
            // The two station lists differ only by the modules flag. "Station Builds" (false) gets
            // build progress rows, and "Station Modules" (true) gets ability buttons.
            ui.stationModuleListManager = stationList(controls, "Station Modules", true, ui.shortcutController);
            ui.shortcutController.stationModulePanelController = ui.stationModuleListManager;
            ModulePanelController modules = child(controls, "Modules").AddComponent<ModulePanelController>();
            modules.shortcutController = ui.shortcutController;
            // This ability button template is separate from the station rows' templates. Each call
            // to abilityButton makes its own inactive Ability object under the given parent.
            modules.abilityButtonTemplate = abilityButton(modules.gameObject);
            ui.shortcutController.modulePanelController = modules;
            carrierPanel(controls);
            // These two keyed buttons switch the shortcut controller's ship-module and
            // station-module shortcut modes, bound to their own inputs.
            keyedButton(controls, "Ship Module Shortcuts", "ShipModuleShortcuts", ui.shortcutController.toggleModuleShortcutsMode);
            keyedButton(controls, "Station Module Shortcuts", "StationModuleShortcuts", ui.shortcutController.toggleStationModuleShortcutsMode);
            // The command UI goes directly on the canvas, outside Game UI and Active Game
            // Controls.
            commandUI(canvas);
            // The palette receives the same ModulePanelController built above, so the modules
            // panel must exist before this call.
            commandPalette(controls, modules);
            withdraw(controls);
            commandPoints(controls);
            tacticalNotifications(go);
            return ui;
        }

        /// A button with a key: a ConfigurableButton whose shortcut is the input of that name (as
        /// InputInit binds it), its click wired to the handler.
        static ConfigurableButton keyedButton(GameObject parent, string name, string input, UnityAction onClick)
        {
            ConfigurableButton b = configurableButton(parent, name);
            b.shortcut = input;
            // AddPersistentListener, from UnityEditor.Events, stores the handler in the button's
            // serialized onClick. The wiring is saved with the built scene, whereas a runtime
            // AddListener call would not be.
            UnityEventTools.AddPersistentListener(b.button.onClick, onClick);
            return b;
        }

        /// The move order's plate and guide lines (and the point in space a move order goes to).
        static void commandUI(GameObject canvas)
        {
            // The plate and sphere start inactive. The CommandUI component shows them when it
            // needs them.
            CommandUI command = rect(canvas, "Command UI").AddComponent<CommandUI>();
            command.plate = child(command.gameObject, "Plate");
            command.plate.SetActive(false);
            command.sphere = child(command.gameObject, "Sphere");
            command.sphere.SetActive(false);
        }

        /// The command palette, shown while one of the player's ships is selected: the orders (a
        /// button each, under the name the orders page looks it up by, with its order's input), the
        /// tactics, weapons and hangars pages, and the modules panel with the ships' ability buttons.
        static void commandPalette(GameObject parent, ModulePanelController modules)
        {
            GameObject go = child(parent, "Command Palette");
            // The palette links its sub-pages by fields. The module container comes from the
            // caller, and commandContainer is set once the order buttons exist.
            CommandPalette palette = go.AddComponent<CommandPalette>();
            palette.moduleContainer = modules;
            Orders orders = child(go, "Orders").AddComponent<Orders>();
            // Each label is an entry in the Tactical table whose key is spelled exactly as the
            // field name, such as attackOrderLabel for attackOrderLabel.
            orders.attackOrderLabel = new LocalizedString("Tactical", "attackOrderLabel");
            orders.attackTurretsOrderLabel = new LocalizedString("Tactical", "attackTurretsOrderLabel");
            orders.moveOrderLabel = new LocalizedString("Tactical", "moveOrderLabel");
            orders.retreatOrderLabel = new LocalizedString("Tactical", "retreatOrderLabel");
            orders.guardOrderLabel = new LocalizedString("Tactical", "guardOrderLabel");
            orders.captureOrderLabel = new LocalizedString("Tactical", "captureOrderLabel");
            orders.repairOrderLabel = new LocalizedString("Tactical", "repairOrderLabel");
            orders.stopOrderLabel = new LocalizedString("Tactical", "stopOrderLabel");
            orders.holdFireOrderLabel = new LocalizedString("Tactical", "holdFireOrderLabel");
            orders.mineNearestAsteroidOrderLabel = new LocalizedString("Tactical", "mineNearestAsteroidOrderLabel");
            orders.detonateOrderLabel = new LocalizedString("Tactical", "detonateOrderLabel");
            // Each row pairs a child object name with the input its order uses. Row 0 makes an
            // object "Stop" whose inputType is "OrderStop". The last row pairs the object
            // "Evacuate" with "OrderRetreat", so the names need not match.
            string[,] buttons = {
                { "Stop", "OrderStop" }, { "Move", "OrderMove" }, { "Attack", "OrderAttack" },
                { "AttackTurrets", "OrderAttackTurrets" }, { "Guard", "OrderGuard" }, { "Capture", "OrderCapture" },
                { "Repair", "OrderRepair" }, { "HoldFireToggle", "OrderHoldFire" }, { "MineNearest", "OrderMineNearest" },
                { "Detonate", "OrderDetonate" }, { "Evacuate", "OrderRetreat" } };
            // GetLength(0) counts the rows of the two-column table, which is 11 here. Adding a row
            // adds a button with no other change.
            for (int i = 0; i < buttons.GetLength(0); i++)
            {
                // The CommandPaletteButton is added to the same GameObject the configurable button
                // lives on. Its inputType and its Orders back-reference are then set from the
                // table row.
                CommandPaletteButton b = configurableButton(orders.gameObject, buttons[i, 0]).gameObject.AddComponent<CommandPaletteButton>();
                b.inputType = buttons[i, 1];
                b.orders = orders;
            }
            palette.commandContainer = orders;

            Tactics tactics = child(go, "Tactics").AddComponent<Tactics>();
            // Enum.GetNames returns the enum's member names in declaration order. The dropdown
            // gets one row per name, so adding a priority to the enum adds a row here.
            tactics.subsystemTargetList = dropDown(tactics.gameObject, "Subsystem Target", System.Enum.GetNames(typeof(JALNERO.Core.Tactical.Ship.AI.AIControl.SubsystemPriorities)));
            tactics.enemyTargetList = dropDown(tactics.gameObject, "Enemy Target", System.Enum.GetNames(typeof(JALNERO.Core.Tactical.Ship.AI.AIControl.EnemyPriorities)));
            // The check and half-check sprites are loaded once here, and the weapon row template
            // later reuses these same two sprites.
            tactics.check = Resources.Load<Sprite>("UI/Check");
            tactics.halfCheck = Resources.Load<Sprite>("UI/Half Check");
            // Each toggle is wired to a zero-argument Tactics handler, which checkToggle attaches
            // as a void listener.
            tactics.weaponStatus = checkToggle(tactics.gameObject, "Weapons Free", tactics.weaponsFree);
            tactics.maneuverStatus = checkToggle(tactics.gameObject, "Maneuver", tactics.maneuver);
            // formations and names are parallel arrays matched by index, so names[2] "Cross" gets
            // formationCrossButton. The loop runs over names.Length, so formations needs at least
            // as many entries.
            UnityAction[] formations = { tactics.formationLineButton, tactics.formationWallButton, tactics.formationCrossButton, tactics.formationClawButton, tactics.formationDeltaButton };
            string[] names = { "Line", "Wall", "Cross", "Claw", "Delta" };
            for (int i = 0; i < names.Length; i++)
            {
                ConfigurableButton b = configurableButton(tactics.gameObject, names[i]);
                // The formation buttons carry a CommandPaletteButton like the order buttons, but
                // no inputType or Orders reference is set on them.
                b.gameObject.AddComponent<CommandPaletteButton>();
                UnityEventTools.AddPersistentListener(b.button.onClick, formations[i]);
            }

            Weapons weapons = child(go, "Weapons").AddComponent<Weapons>();
            button(weapons.gameObject, "Enable All", weapons.enableAllButton);
            button(weapons.gameObject, "Disable All", weapons.disableAllButton);
            // The weapon row is a hidden template stored as weaponButtonTemplate. Its Button,
            // WeaponButton, name text and toggle all sit on or under this one object.
            GameObject row = child(weapons.gameObject, "Weapon");
            row.SetActive(false);
            row.AddComponent<Button>();
            WeaponButton weapon = row.AddComponent<WeaponButton>();
            weapon.nameText = child(row, "Name").AddComponent<Text>();
            // The row reuses the Tactics page's check and half-check sprites instead of loading
            // its own.
            weapon.check = tactics.check;
            weapon.halfCheck = tactics.halfCheck;
            // Passing null as the handler makes checkToggle skip the listener, so this toggle has
            // no persistent wiring.
            weapon.toggle = checkToggle(row, "Toggle", null);
            weapons.weaponButtonTemplate = row;

            Hangars hangars = child(go, "Hangars").AddComponent<Hangars>();
            // The hangars page gets only a Launch button wired to its launch handler.
            button(hangars.gameObject, "Launch", hangars.launchButton);
        }

        /// A dropdown: clicking it opens its list, a row (MenuItem) per value, labelled with it, which
        /// sets the caption.
        static GameObject dropDown(GameObject parent, string name, string[] values)
        {
            GameObject go = child(parent, name);
            // The clickable Button sits on the dropdown object itself, and the Caption text is
            // what each row writes its value into.
            go.AddComponent<Button>();
            Text caption = child(go, "Caption").AddComponent<Text>();
            GameObject list = child(go, "List");
            // The dropdown Button is given the List object as the thing it opens.
            go.AddComponent<JALNERO.UI.Widgets.Dropdown.Button>().dropDownList = list;
            foreach (string value in values)
            {
                // Each row's object is named after its value, and its label text is set to the
                // same value. The enum name therefore appears both as the object name and as the
                // displayed text.
                JALNERO.UI.Widgets.Dropdown.MenuItem item = child(list, value).AddComponent<JALNERO.UI.Widgets.Dropdown.MenuItem>();
                item.label = child(item.gameObject, "Label").AddComponent<Text>();
                item.label.text = value;
                item.button = item.gameObject.AddComponent<Button>();
                // Every row keeps the shared caption and list, so choosing any row can update the
                // one caption and close the one list.
                item.dropDownLabel = caption;
                item.dropDownList = list;
            }
            // The method returns the List object, not the dropdown's root. Callers such as the
            // Tactics page therefore store the list of rows.
            return list;
        }

        /// A toggle with its check mark (the graphic the page sets to the check or half-check sprite).
        static Toggle checkToggle(GameObject parent, string name, UnityAction onChange)
        {
            Toggle toggle = child(parent, name).AddComponent<Toggle>();
            // The toggle's graphic is the Check image, the image the toggle shows or hides with
            // its state.
            toggle.graphic = child(toggle.gameObject, "Check").AddComponent<Image>();
            // AddVoidPersistentListener lets a zero-argument handler listen to onValueChanged,
            // which is a UnityEvent<bool>. The bool value is not passed on. A null handler leaves
            // the event empty.
            if (onChange != null) UnityEventTools.AddVoidPersistentListener(toggle.onValueChanged, onChange);
            return toggle;
        }

        /// Withdraw, offered once the player's ships are all gone, and its countdown with Cancel Withdraw.
        static void withdraw(GameObject parent)
        {
            GameObject go = child(parent, "Withdraw");
            WithdrawController withdraw = go.AddComponent<WithdrawController>();
            // Offer and Countdown are two sibling containers. Offer holds the Withdraw button, and
            // Countdown holds the counter and Cancel Withdraw.
            withdraw.withdrawContainer = child(go, "Offer");
            button(withdraw.withdrawContainer, "Withdraw", withdraw.withdrawButtonHandler);
            withdraw.withdrawCancelContainer = child(go, "Countdown");
            // Only the countdown starts hidden, so a freshly built panel shows the Offer
            // container.
            withdraw.withdrawCancelContainer.SetActive(false);
            withdraw.withdrawCancelCounter = child(withdraw.withdrawCancelContainer, "Counter").AddComponent<TextMeshProUGUI>();
            button(withdraw.withdrawCancelContainer, "Cancel Withdraw", withdraw.withdrawCancelHandler);
        }

        /// The player's command points: the bar, its highlight and the value.
        static void commandPoints(GameObject parent)
        {
            CommandPointsUIController points = child(parent, "Command Points").AddComponent<CommandPointsUIController>();
            // The bar and its highlight are separate Images under Command Points, and the number
            // is a plain Text.
            points.commandPointBar = child(points.gameObject, "Bar").AddComponent<Image>();
            points.commandPointBarHighlight = child(points.gameObject, "Highlight").AddComponent<Image>();
            points.commandPointValue = child(points.gameObject, "Value").AddComponent<Text>();
        }

        /// The feed of battle notifications (arrivals, ships under fire, abilities): a row each (the
        /// template), which closes itself when it expires.
        static void tacticalNotifications(GameObject parent)
        {
            GameObject go = rect(parent, "Tactical Notifications");
            TacticalNotificationManager feed = go.AddComponent<TacticalNotificationManager>();
            // This Notification row is the feed's item template, and rows are made from it.
            GameObject row = rect(go, "Notification");
            TacticalNotificationItem item = row.AddComponent<TacticalNotificationItem>();
            item.text = child(row, "Text").AddComponent<TextMeshProUGUI>();
            // Each row has a RawImage for a camera view next to its text.
            item.cameraView = child(row, "Camera View").AddComponent<RawImage>();
            // AnimatableUIElement is added to the same row as TacticalNotificationItem, so copies
            // of the template carry it too.
            row.AddComponent<AnimatableUIElement>();
            feed.itemTemplate = item;
            // Each notification string is an entry in the Tactical table whose key equals the
            // field name.
            feed.yourShipsExitingHyperspaceNotification = new LocalizedString("Tactical", "yourShipsExitingHyperspaceNotification");
            feed.alliedShipsExitingHyperspaceNotification = new LocalizedString("Tactical", "alliedShipsExitingHyperspaceNotification");
            feed.enemyShipsExitingHyperspaceNotification = new LocalizedString("Tactical", "enemyShipsExitingHyperspaceNotification");
            feed.shipsExitingHyperspaceNotification = new LocalizedString("Tactical", "shipsExitingHyperspaceNotification");
            feed.yourShipsTakingFireNotification = new LocalizedString("Tactical", "yourShipsTakingFireNotification");
            feed.alliedShipsTakingFireNotification = new LocalizedString("Tactical", "alliedShipsTakingFireNotification");
            feed.alliedAbilityArrivedNotification = new LocalizedString("Tactical", "alliedAbilityArrivedNotification");
        }

        /// The zoomed-out overview (the plane under the map, the vignette, the ambience) and its
        /// button, Overview (Space).
        static void overview(GameObject root, GameObject controls)
        {
            GameObject go = child(root, "Overview");
            OverviewManager overview = go.AddComponent<OverviewManager>();
            overview.pancake = child(go, "Pancake");
            // sharedMaterial assigns the Blank asset itself, without a copy. The pancake's
            // material is therefore the same asset that outlineMaterial copies from.
            overview.pancake.AddComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("Materials/Blank");
            // pancakeOnCol is a Color in RGBA order with alpha 0.3, which makes it partly
            // transparent.
            overview.pancakeOnCol = new Color(0.2f, 0.4f, 0.6f, 0.3f);
            overview.vignette = rect(controls, "Vignette").AddComponent<Image>();
            // The overview gets the mixer from Resources/Audio/Mixer and its own AudioSource on
            // the Overview object.
            overview.audioMixer = Resources.Load<AudioMixer>("Audio/Mixer");
            overview.audioSource = go.AddComponent<AudioSource>();
            // The Overview button is placed under Active Game Controls and bound to the
            // TacticalOverview input, calling the overview's toggle.
            keyedButton(controls, "Overview", "TacticalOverview", overview.toggle);
        }

        /// <summary>
        /// Builds the photo mode controller under Game UI: its UI object, a dialog with a
        /// screenshot image, a fader and an AudioSource, all under one Photo Mode object that
        /// gameUI stores on the references.
        /// </summary>
        static PhotoModeController photoMode(GameObject parent)
        {
            GameObject go = child(parent, "Photo Mode");
            PhotoModeController photo = go.AddComponent<PhotoModeController>();
            photo.photoModeUi = child(go, "UI");
            // The dialog's Screenshot image is a child of the dialog, so it shows and hides with
            // it.
            photo.photoModeDialog = child(go, "Dialog").AddComponent<PhotoModeDialog>();
            photo.photoModeDialog.screenshotUiImage = child(photo.photoModeDialog.gameObject, "Screenshot").AddComponent<Image>();
            // fader(go) gives photo mode its own fader. The victory screen also calls fader, and
            // the two calls take different parents.
            photo.fader = fader(go);
            photo.audioSource = go.AddComponent<AudioSource>();
            return photo;
        }

        /// The mission's title, description and a row per objective (the row template), and the
        /// objective-complete notice.
        static MissionDetailsUI missionDetails(GameObject parent, NotificationManager notifications)
        {
            GameObject go = child(parent, "Mission Details");
            // The details panel keeps the notification manager passed in from gameUI, the same one
            // the references hold.
            MissionDetailsUI details = go.AddComponent<MissionDetailsUI>();
            details.missionTitle = printer(go, "Title");
            details.missionDescription = printer(go, "Description");
            details.notificationManager = notifications;
            // The Objective child is the row template, stored as mdTemplate, and it links back to
            // the details panel.
            MissionDetailsItemUI item = child(go, "Objective").AddComponent<MissionDetailsItemUI>();
            item.missionDetailsUI = details;
            item.description = printer(item.gameObject, "Text");
            // Each objective row has separate images for a completed check, a failed mark and a
            // hover highlight.
            item.checkMark = child(item.gameObject, "Check").AddComponent<Image>();
            item.checkMarkFail = child(item.gameObject, "Fail").AddComponent<Image>();
            item.hover = child(item.gameObject, "Hover").AddComponent<Image>();
            details.mdTemplate = item;
            // The objective notice is its own object with a Container, a text and an AudioSource
            // for its sound.
            details.objectiveNotification = child(go, "Objective Notice").AddComponent<ObjectiveNotification>();
            details.objectiveNotification.container = child(details.objectiveNotification.gameObject, "Container");
            details.objectiveNotification.messageText = child(details.objectiveNotification.container, "Text").AddComponent<TextMeshProUGUI>();
            details.objectiveNotification.sfx = details.objectiveNotification.gameObject.AddComponent<AudioSource>();
            return details;
        }

        /// <summary>
        /// Builds the mission message panel under Game UI: a regular message box with title, text,
        /// icon and a labelled button, and a separate tutorial box with text and a labelled button.
        /// </summary>
        static MissionMessageManager missionMessages(GameObject parent)
        {
            GameObject go = child(parent, "Mission Messages");
            MissionMessageManager m = go.AddComponent<MissionMessageManager>();
            m.messageBox = child(go, "Message");
            // Title, Text and the button Label all go through printer, while the icon is a plain
            // Image.
            m.title = printer(m.messageBox, "Title");
            m.description = printer(m.messageBox, "Text");
            m.icon = child(m.messageBox, "Icon").AddComponent<Image>();
            m.messageButtonContainer = child(m.messageBox, "Button");
            m.messageButtonText = printer(m.messageButtonContainer, "Label");
            // The tutorial box is a sibling of the regular message box, not a child of it, so each
            // can be shown on its own.
            m.tutorialMessageBox = child(go, "Tutorial Message");
            m.tutorialDescription = printer(m.tutorialMessageBox, "Text");
            m.tutorialButtonContainer = child(m.tutorialMessageBox, "Button");
            m.tutorialButtonText = printer(m.tutorialButtonContainer, "Label");
            return m;
        }

        /// The player's ships in the battle: a group per selection group (the group template) with
        /// a button per ship (the ship template).
        static ShipList shipList(GameObject parent)
        {
            GameObject go = rect(parent, "Ship List");
            ShipList list = go.AddComponent<ShipList>();
            // The ship template is a ShipButton built by shipButton, and the list keeps only its
            // GameObject.
            list.shipListItemTemplate = shipButton<ShipButton>(go, "Ship").gameObject;
            list.selectionGroupItemTemplate = rect(go, "Selection Group");
            // The SelectionGroupUI sits on the template object itself. Its Ships child's transform
            // is the grid that ship buttons are placed into.
            SelectionGroupUI group = list.selectionGroupItemTemplate.AddComponent<SelectionGroupUI>();
            group.label = child(group.gameObject, "Label").AddComponent<TextMeshProUGUI>();
            group.labelVert = child(group.gameObject, "Label Vertical").AddComponent<TextMeshProUGUI>();
            group.buttonGrid = rect(group.gameObject, "Ships").transform;
            return list;
        }

        /// The ships waiting in hyperspace: a deploy button each (the template) and Deploy All,
        /// on the button that the deploy highlighter marks.
        static DeployButtonHighlighter deployList(GameObject parent)
        {
            GameObject go = rect(parent, "Deploy List");
            ShipDeployList list = go.AddComponent<ShipDeployList>();
            // deployListPanel is the Deploy List object itself. activeListPanel is created under
            // the parent as a sibling, not inside the deploy list.
            list.deployListPanel = go;
            list.activeListPanel = rect(parent, "Active List");
            // shipButton is called with ShipButtonDeployable, so the deploy template gets every
            // common ship button part plus the two limit labels added after it.
            ShipButtonDeployable b = shipButton<ShipButtonDeployable>(go, "Deploy Ship");
            b.limitReachedLabel = child(b.gameObject, "Limit Reached");
            b.limitReachedLabelMouseOver = child(b.gameObject, "Limit Reached Over");
            list.shipListItemTemplate = b.gameObject;
            button(go, "Deploy All", list.deployAll);
            // The Deploy button sits under the parent, outside the deploy list, and calls list.on.
            // The highlighter added to it is what gameUI stores as deployButtonHighlighter.
            Button deploy = button(parent, "Deploy", list.on);
            return deploy.gameObject.AddComponent<DeployButtonHighlighter>();
        }

        /// A ship's button: its name first (the label a click finds it by), picture, bars, icons
        /// and the details panel with the ship's weapons, modules and what it is strong against.
        static T shipButton<T>(GameObject parent, string name) where T : ShipButton
        {
            GameObject go = rect(parent, name);
            // AddComponent<T> adds the requested subclass, so callers can set that subclass's own
            // fields after this returns, as deployList does.
            T b = go.AddComponent<T>();
            b.designName = child(go, "Name").AddComponent<TextMeshProUGUI>();
            b.button = go.AddComponent<Button>();
            b.activeButton = child(go, "Active").AddComponent<Image>();
            b.inactiveButton = child(go, "Inactive").AddComponent<Image>();
            b.picture = child(go, "Picture").AddComponent<Image>();
            b.rankIcon = child(go, "Rank").AddComponent<Image>();
            b.healthBar = child(go, "Health").AddComponent<Image>();
            b.healthBarBG = child(go, "Health Background").AddComponent<Image>();
            b.spinner = child(go, "Spinner").AddComponent<Image>();
            b.selectedImage = child(go, "Selected").AddComponent<Image>();
            b.commandPointCost = child(go, "Cost").AddComponent<Text>();
            b.orderIcon = child(go, "Order").AddComponent<Image>();
            // The ability icons are plain GameObjects that are simply shown or hidden, unlike the
            // Images above that carry sprites or fills.
            b.repairIcon = child(go, "Repair");
            b.hangarIcon = child(go, "Hangar");
            b.antiMissileIcon = child(go, "Anti Missile");
            b.antiAirIcon = child(go, "Anti Air");
            b.harvestIcon = child(go, "Harvest");
            b.captureIcon = child(go, "Capture");
            b.detailsFolder = child(go, "Details Folder");
            // The details panel repeats the same icon names (Repair, Hangar and so on) under its
            // own object, so its children are separate from the ones on the button.
            b.detailsPanel = rect(go, "Details");
            GameObject d = b.detailsPanel;
            b.detailsRepairIcon = child(d, "Repair");
            b.detailsHangarIcon = child(d, "Hangar");
            b.detailsAntiMissileIcon = child(d, "Anti Missile");
            b.detailsAntiAirIcon = child(d, "Anti Air");
            b.detailsHarvestIcon = child(d, "Harvest");
            b.detailsCaptureIcon = child(d, "Capture");
            b.detailsMarkNumber = child(d, "Mark").AddComponent<Text>();
            b.detailsIcon = child(d, "Icon").AddComponent<Image>();
            b.detailsRankContainer = child(d, "Rank");
            b.detailsRankName = child(b.detailsRankContainer, "Name").AddComponent<TextMeshProUGUI>();
            b.detailsRankIcon = child(b.detailsRankContainer, "Icon").AddComponent<Image>();
            b.detailsStrongList = child(d, "Strong Against").AddComponent<StrongList>();
            // The three lists each get their own template from attributeItem, built inside that
            // list's object.
            b.detailsStrongList.template = attributeItem(b.detailsStrongList.gameObject);
            b.detailsModuleList = child(d, "Modules").AddComponent<JALNERO.UI.Tactical.ShipList.Ship.ModuleList>();
            b.detailsModuleList.template = attributeItem(b.detailsModuleList.gameObject);
            b.detailsWeaponList = child(d, "Weapons").AddComponent<WeaponList>();
            b.detailsWeaponList.template = attributeItem(b.detailsWeaponList.gameObject);
            return b;
        }

        /// The stations of the neighbouring systems: a row each (the row template) with its
        /// ability buttons (modules) or its build progress (builds).
        static StationListManager stationList(GameObject parent, string name, bool modules, ShortcutController shortcuts)
        {
            // The name given by the caller becomes the object name, and one method builds both
            // station lists.
            GameObject go = child(parent, name);
            StationListManager list = go.AddComponent<StationListManager>();
            list.shortcutController = shortcuts;
            list.stationListContainer = child(go, "Stations");
            list.emptyMessage = child(go, "Empty");
            StationListItem item = child(list.stationListContainer, "Station").AddComponent<StationListItem>();
            item.locationName = child(item.gameObject, "Location").AddComponent<TextMeshProUGUI>();
            // modulesList and buildProgress are always set as opposites from the one flag, so a
            // row is either a modules row or a build row.
            item.modulesList = modules;
            item.buildProgress = !modules;
            // The ability button list starts empty even on build rows, so it is never null.
            item.abilityButtons = new List<AbilityButton>();
            // Only module rows get an Abilities container and template. Only build rows get the
            // progress controller below.
            if (modules)
            {
                item.abilitiesContainer = child(item.gameObject, "Abilities");
                item.abilityButtonTemplate = abilityButton(item.abilitiesContainer);
            }
            else
            {
                BuildProgressUIController progress = child(item.gameObject, "Build Progress").AddComponent<BuildProgressUIController>();
                progress.barValue = child(progress.gameObject, "Bar").AddComponent<Image>();
                progress.itemImage = child(progress.gameObject, "Item").AddComponent<Image>();
                progress.busyContainer = child(progress.gameObject, "Busy");
                progress.idleContainer = child(progress.gameObject, "Idle");
                progress.noYardContainer = child(progress.gameObject, "No Yard");
                // The CanvasGroup on the progress object is stored as inactiveBg.
                progress.inactiveBg = progress.gameObject.AddComponent<CanvasGroup>();
                item.buildProgressUIController = progress;
            }
            list.stationItemTemplate = item;
            return list;
        }

        /// A module's ability button (a template, inactive): its button, the cost.
        static AbilityButton abilityButton(GameObject parent)
        {
            GameObject go = child(parent, "Ability");
            // Deactivating the template before adding AbilityButton keeps the template itself
            // hidden. Only copies made from it would be shown.
            go.SetActive(false);
            AbilityButton ability = go.AddComponent<AbilityButton>();
            // The cost sits in its own container beside the button, with an icon and a value text.
            ability.configurableButton = configurableButton(go, "Button");
            ability.costContainer = child(go, "Cost");
            ability.costIcon = child(ability.costContainer, "Icon").AddComponent<Image>();
            ability.costValue = child(ability.costContainer, "Value").AddComponent<TextMeshProUGUI>();
            return ability;
        }

        /// A ship's marker over the map (the template): its name, bars and icons in the detailed,
        /// simple and tiny forms, the mission target marks and label.
        static GameObject shipUI(GameObject parent)
        {
            GameObject go = rect(parent, "Ship");
            // The marker template is inactive, so it never shows on its own.
            go.SetActive(false);
            ShipUI ui = go.AddComponent<ShipUI>();
            // Detailed, Simple and Tiny are three sibling forms, each with its own health bar and
            // group number. Only the detailed form has the name, rank and capture numbers.
            ui.detailed = rect(go, "Detailed");
            ui.simple = rect(go, "Simple");
            ui.tiny = rect(go, "Tiny");
            ui.nameText = child(ui.detailed, "Name").AddComponent<TextMeshProUGUI>();
            ui.detailedRankImage = child(ui.detailed, "Rank").AddComponent<Image>();
            ui.detailedHealthBar = child(ui.detailed, "Health").AddComponent<Image>();
            ui.detailedCaptureBarOuter = child(ui.detailed, "Capture").AddComponent<Image>();
            ui.detailedCaptureBarCapturing = child(ui.detailed, "Capturing").AddComponent<Image>();
            ui.detailedCaptureBarDefending = child(ui.detailed, "Defending").AddComponent<Image>();
            ui.detailedCaptureNumberCapturing = child(ui.detailed, "Capturing Number").AddComponent<Text>();
            ui.detailedCaptureNumberDefending = child(ui.detailed, "Defending Number").AddComponent<Text>();
            ui.detailedGroupNumber = child(ui.detailed, "Group").AddComponent<Text>();
            ui.simpleHealthBar = child(ui.simple, "Health").AddComponent<Image>();
            ui.simpleCaptureBarOuter = child(ui.simple, "Capture").AddComponent<Image>();
            ui.simpleCaptureBarCapturing = child(ui.simple, "Capturing").AddComponent<Image>();
            ui.simpleCaptureBarDefending = child(ui.simple, "Defending").AddComponent<Image>();
            ui.simpleGroupNumber = child(ui.simple, "Group").AddComponent<Text>();
            ui.tinyHealthBar = child(ui.tiny, "Health").AddComponent<Image>();
            ui.tinyGroupNumber = child(ui.tiny, "Group").AddComponent<Text>();
            // The mission target marks sit on the marker root, outside the three forms, so they do
            // not belong to any one form.
            ui.missionTargetDestroy = child(go, "Destroy").AddComponent<Image>();
            ui.missionTargetProtect = child(go, "Protect").AddComponent<Image>();
            ui.missionTargetCapture = child(go, "Capture").AddComponent<Image>();
            ui.missionTargetApproach = child(go, "Approach").AddComponent<Image>();
            ui.missionTargetEvacDestination = child(go, "Evac").AddComponent<Image>();
            ui.missionTargetArrow = child(go, "Arrow").AddComponent<Image>();
            ui.itemIcon = child(go, "Icon").AddComponent<Image>();
            ui.missionLabelContainer = child(go, "Mission Label");
            ui.missionLabel = child(ui.missionLabelContainer, "Text").AddComponent<TextMeshProUGUI>();
            return go;
        }

        /// A turret's marker (the template): its bars, lines and label.
        static GameObject turretUI(GameObject parent)
        {
            GameObject go = rect(parent, "Turret");
            go.SetActive(false);
            TurretUI ui = go.AddComponent<TurretUI>();
            // All of the turret marker's parts are under Inner, so hiding Inner hides the whole
            // marker while the root stays active.
            ui.inner = rect(go, "Inner");
            ui.healthBar = rect(ui.inner, "Health").AddComponent<Image>();
            ui.healthBarOuter = rect(ui.inner, "Health Outer").AddComponent<Image>();
            ui.angledLine = rect(ui.inner, "Angled Line").AddComponent<Image>();
            ui.line = rect(ui.inner, "Line").AddComponent<Image>();
            ui.label = child(ui.inner, "Label").AddComponent<TextMeshProUGUI>();
            ui.missionTargetDestroy = child(ui.inner, "Destroy").AddComponent<Image>();
            return go;
        }

        /// The victory and defeat screen: Continue returns to the campaign screen, Load opens the
        /// load box, Restart restarts the mission, Quit asks to quit to the title.
        static void victoryScreen(GameObject parent, SystemMenuController menu)
        {
            GameObject go = child(parent, "Victory Screen");
            VictoryStateUIController victory = go.AddComponent<VictoryStateUIController>();
            // The victory screen calls fader for its own fader under its own object.
            victory.fader = fader(go);
            victory.background = child(go, "Background");
            victory.victoryText = child(go, "Victory");
            victory.defeatText = child(go, "Defeat");
            victory.buttonsContainer = child(go, "Buttons");
            // Each button stores its GameObject on the controller, and Continue and Restart call
            // the controller's own handlers.
            victory.continueButton = button(victory.buttonsContainer, "Continue", victory.returnToManager).gameObject;
            // Load calls the system menu's goLoad, so it depends on the menu controller built
            // before this method.
            victory.loadButton = button(victory.buttonsContainer, "Load", menu.goLoad).gameObject;
            victory.restartButton = button(victory.buttonsContainer, "Restart", victory.restartMission).gameObject;
            // Quit opens the system menu on its quit-to-title confirm.
            Button quit = button(victory.buttonsContainer, "Quit", menu.goTop);
            // Persistent listeners run in the order they were added. menu.goTop runs first, then
            // the pause menu's quit-to-menu handler.
            UnityEventTools.AddPersistentListener(quit.onClick, menu.pauseMenuController.handleQuitToMenuButton);
            // These four parts start hidden, while the victory screen's root object and fader stay
            // active.
            foreach (GameObject hidden in new[] { victory.background, victory.victoryText, victory.defeatText, victory.buttonsContainer })
            {
                hidden.SetActive(false);
            }
        }
    }
}
