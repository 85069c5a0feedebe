// The scenes, as Unity would load them from its scene files: each builder makes the objects a
// scene holds, with the values the inspector would give them, and wires the scripts' fields.
using System;
using System.Linq;
using UnityEngine;

public static class Scenes
{
	/// The edition the Globals object is set to, from the setting TCT_EDITION: "prime" (the
	/// default), "tactical" or "demo".
	public static string Edition { get { return Environment.GetEnvironmentVariable("TCT_EDITION") ?? "prime"; } }

	/// <summary>
	/// Each mission scene name is bound to a lambda that builds the shared mission layout for its
	/// MissionTypes value.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("MainMenu", BuildMainMenu);
		Engine.RegisterScene("InfantryMission", () => BuildMission(MissionTypes.Infantry));
		Engine.RegisterScene("SpaceShipMission", () => BuildMission(MissionTypes.SpaceShip));
	}

	/// <summary>
	/// The child copies the parent's layer when it is made, so a parent's layer must be set before
	/// its children are created; later changes don't reach children that already exist.
	/// </summary>
	static GameObject Make(string name, GameObject parent = null, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) { go.transform.parent = parent.transform; go.layer = parent.layer; }
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Any non-null key, even the empty string, adds a UILocalize, which callers then fetch with
	/// GetComponent&lt;UILocalize&gt;(); a null key adds none.
	/// </summary>
	static UILabel Label(string name, GameObject parent, string key = null, bool active = true)
	{
		GameObject go = Make(name, parent, active);
		UILabel label = go.AddComponent<UILabel>();
		if (key != null) go.AddComponent<UILocalize>().key = key;
		return label;
	}

	static GameObject Button(string name, GameObject parent, bool active = true)
	{
		GameObject go = Make(name, parent, active);
		go.AddComponent<UIButton>();
		return go;
	}

	static GameObject Animated(string name, GameObject parent, bool active = true)
	{
		GameObject go = Make(name, parent, active);
		go.AddComponent<Animation>();
		return go;
	}

	// ### MAIN MENU ###

	static void BuildMainMenu()
	{
		// Globals is built first and stays outside the UI root; its key and object arrays are
		// filled in step, so each key lines up with the object or cost at the same index.
		GameObject globalsObject = Make("Globals");
		Globals globals = globalsObject.AddComponent<Globals>();
		globals.gameVersion = 1.2f;
		// All three flags compare the same edition text, so at most one is true, and any edition
		// but the three leaves all false.
		globals.tacticalAdvantageEdition = Edition == "tactical";
		globals.primeEdition = Edition == "prime";
		globals.demoEdition = Edition == "demo";
		// Eighteen missions, numbered 0 to 17, made by MakeMission.
		globals.availableMissions = Enumerable.Range(0, 18).Select(MakeMission).ToArray();
		globals.weaponKeys = (WeaponModels[])Enum.GetValues(typeof(WeaponModels));
		globals.weaponObjects = globals.weaponKeys.Select(k => {
			// Engine.Prefab wraps the bare object before its WeaponStats is added, whereas
			// ItemPrefab adds the stats first.
			GameObject prefab = Engine.Prefab(new GameObject(k.ToString()));
			WeaponStats stats = prefab.AddComponent<WeaponStats>();
			stats.weaponModel = k;
			// Only Scat1_Pistol and M310_Pistol contain Pistol, so they become pistols and the
			// other six models rifles.
			stats.weaponType = k.ToString().Contains("Pistol") ? WeaponTypes.Pistol : WeaponTypes.Rifle;
			// Every weapon but Hornet_Launcher is marked as one the player's characters can carry.
			stats.playerCharacterWeapon = k != WeaponModels.Hornet_Launcher;
			return prefab;
		}).ToArray();
		// ItemModels names the values 0 to 7; the casts 8 to 24 have no name, so their prefabs are
		// named by number, for example "8".
		globals.itemKeys = Enumerable.Range(0, 25).Select(i => (ItemModels)i).ToArray();
		globals.itemObjects = globals.itemKeys.Select(k => ItemPrefab(k, 1)).ToArray();
		globals.CTCKeys = (CTCModels[])Enum.GetValues(typeof(CTCModels));
		// Cost grows by 50 per enum position: ctcVehicleRepair (0) costs 100, ctcCloaking (2) 200
		// and ctcDeployTurret (10) 600.
		globals.CTCCosts = globals.CTCKeys.Select(k => 100 + 50 * (int)k).ToArray();

		GameObject iap = Make("IAPManager");
		iap.AddComponent<IAPManager>();

		GameObject root = Make("UI Root (3D)");
		// The layer is set before any child is made, so every window built under the root through
		// Make carries it too.
		root.layer = 9;
		TCTUIController ui = root.AddComponent<TCTUIController>();
		// The UIRoot sits on the same object as the controller.
		ui.UI2DRoot = root.AddComponent<UIRoot>();
		ui.frameOrange = new Color(1, 0.5f, 0);
		ui.frameBlue = new Color(0, 0.5f, 1);

		ui.HeaderControlsTopRight = Animated("HeaderControlsTopRight", root);
		// The back button is a child of the header controls rather than of the root.
		ui.backButton = Button("BackButton", ui.HeaderControlsTopRight).GetComponent<UIButton>();
		ui.UITitles = Animated("Titles", root);
		HeaderController header = ui.UITitles.AddComponent<HeaderController>();
		ui.TitleControls = header;
		header.logo = Make("Logo", ui.UITitles);
		header.header = Make("Header", ui.UITitles);
		header.titleLabels = new[] { Label("Title1", header.header, "titleMission").GetComponent<UILocalize>(), Label("Title2", header.header, "titleSelect").GetComponent<UILocalize>() };
		ui.cepValueLabel = Label("CEPValue", root);
		ui.editionCreditsLabel = Label("EditionCredits", root);
		ui.UI3DScene = Make("UI3DScene", root);

		ui.MenuMain = Animated("MenuMain", root);
		// These six buttons are stored in no field; they are reached by name, as the click and
		// send commands do.
		foreach (string name in new[] { "1-StartGame", "2-Options", "3-Database", "4-EditSquad", "5-Login", "6-QuitGame" }) Button(name, ui.MenuMain);
		ui.MenuOptions = Animated("MenuOptions", root);
		ui.controlsButton = Button("ControlsButton", ui.MenuOptions);
		ui.statsButton = Button("StatsButton", ui.MenuOptions);
		ui.restoreTransactionsButton = Button("RestoreButton", ui.MenuOptions);
		ui.optionsButton01Label = Label("OptionsButton01", ui.MenuOptions, "titleMission").GetComponent<UILocalize>();
		ui.MenuOptionsLeft = Make("MenuOptionsLeft", root);

		// Mission select, with its campaign and skirmish tabs.
		ui.MissionSelectUI = Make("MissionSelect", root, false);
		MissionController missionController = ui.MissionSelectUI.AddComponent<MissionController>();
		missionController.uiController = ui;
		// Both tabs send their change to the UI root, where the controller lives, under their own
		// function names, and share MissionSelect as their radio group; only the campaign tab
		// starts checked.
		ui.campaignMissionCheckbox = Tab("CampaignTab", ui.MissionSelectUI, root, "CampaignMissionsTab", true);
		ui.skirmishMissionCheckbox = Tab("SkirmishTab", ui.MissionSelectUI, root, "SkirmishMissionsTab", false);
		ui.missionMenuPanel = Make("MissionPanel", ui.MissionSelectUI).AddComponent<UIDraggablePanel>();
		// The grid is a child of the draggable panel.
		ui.missionMenuGrid = Make("MissionGrid", ui.missionMenuPanel.gameObject).AddComponent<UIGrid>();
		ui.missionMenuItemPrefab = MissionItemPrefab();
		ui.difficultySelectPanel = Make("DifficultySelect", root, false);
		ui.debugMenu = Make("DebugMenu", root, false);

		// Briefing.
		ui.MissionBriefObjectivesWindow = Animated("MissionBriefObjectives", root, false);
		MissionBriefingController briefing = ui.MissionBriefObjectivesWindow.AddComponent<MissionBriefingController>();
		ui.missionBriefingBodyTextPanel = Make("BodyPanel", ui.MissionBriefObjectivesWindow).AddComponent<UIDraggablePanel>();
		// The empty key still adds the UILocalize that the controller field needs.
		ui.missionBriefingBodyText = Label("BodyText", ui.missionBriefingBodyTextPanel.gameObject, "").GetComponent<UILocalize>();
		ui.missionBriefingTitleText = Label("TitleText", ui.MissionBriefObjectivesWindow, "").GetComponent<UILocalize>();
		ui.primaryObjectivesPanel = Make("PrimaryPanel", ui.MissionBriefObjectivesWindow).AddComponent<UIDraggablePanel>();
		ui.primaryObjectivesGrid = Make("PrimaryGrid", ui.primaryObjectivesPanel.gameObject).AddComponent<UIGrid>();
		ui.secondaryObjectivesPanel = Make("SecondaryPanel", ui.MissionBriefObjectivesWindow).AddComponent<UIDraggablePanel>();
		// Of the briefing panels, only the secondary one also carries a UIPanel.
		ui.secondaryObjectivesPanel.gameObject.AddComponent<UIPanel>();
		ui.secondaryObjectivesGrid = Make("SecondaryGrid", ui.secondaryObjectivesPanel.gameObject).AddComponent<UIGrid>();
		briefing.secondaryColumn = ui.secondaryObjectivesPanel.gameObject;
		ui.MissionBriefDetailsWindow = Animated("MissionBriefDetails", root);
		// The objective prefab holds a label and a texture as children, parented to the prefab
		// object by Make.
		ui.primaryObjectivePrefab = Engine.Prefab(new GameObject("ObjectiveItem"));
		Label("ObjectiveLabel", ui.primaryObjectivePrefab, "");
		Make("ObjectiveImage", ui.primaryObjectivePrefab).AddComponent<UITexture>();
		ui.missionLoadingWindow = Make("MissionLoading", root, false);

		// Character select.
		ui.CharacterUI = Make("CharacterSelect", root, false);
		CharSelectController characters = ui.CharacterUI.AddComponent<CharSelectController>();
		characters.uiController = ui;
		characters.squadLabel = Label("Squad", ui.CharacterUI);

		// Dialogs.
		ui.loginDialogWindow = Make("LoginDialog", root, false);
		ui.loginDialogWindow.AddComponent<UIControlManager>();
		GameObject loginDialogue = Make("Dialogue", ui.loginDialogWindow);
		// The inputs are named Username and Password, the names the type command finds them by.
		ui.usernameInput = Make("Username", loginDialogue).AddComponent<UIInput>();
		ui.passwordInput = Make("Password", loginDialogue).AddComponent<UIInput>();
		Button("Confirm", loginDialogue);
		ui.resetDialogWindow = Make("SelectionDialog", root, false);
		ui.resetDialogWindow.AddComponent<UIControlManager>();
		// The reset dialog sits 50 units above its parent's origin.
		ui.resetDialogWindow.transform.localPosition = new Vector3(0, 50, 0);
		GameObject resetDialogue = Make("Dialogue", ui.resetDialogWindow);
		Label("Label", Make("TitleBar", resetDialogue), "");
		Label("Description", resetDialogue, "");
		Button("Yes", resetDialogue);
		Button("No", resetDialogue);
		ui.generalDialogWindow = Make("GeneralDialog", root, false);
		ui.generalDialogMessage = Label("Message", ui.generalDialogWindow, "").GetComponent<UILocalize>();
		ui.generalDialogErrorText = Label("ErrorText", ui.generalDialogWindow);
		ui.creditsDialogWindow = Make("CreditsDialog", root, false);
		Make("CreditsContentPanel", Make("CreditsDialogue", ui.creditsDialogWindow));
		ui.unlockMissionDialogWindow = Make("UnlockMissionDialog", root, false);
		ui.unlockMissionDialogTitle = Label("Title", ui.unlockMissionDialogWindow, "").GetComponent<UILocalize>();
		ui.unlockMissionDialogDescription = Label("Description", ui.unlockMissionDialogWindow, "").GetComponent<UILocalize>();
		ui.unlockMissionCostValue = Label("Cost", ui.unlockMissionDialogWindow);
		ui.QualityWindow = Make("QualityWindow", root, false);
		ui.QualityButtons = new GameObject[3];
		ui.QualityButtonCheckmarks = new UISprite[3];
		// Three quality buttons, Quality0 to Quality2, each with its own Checkmark sprite, stored
		// at the same index in both arrays.
		for (int i = 0; i < 3; i++)
		{
			ui.QualityButtons[i] = Button("Quality" + i, ui.QualityWindow);
			ui.QualityButtonCheckmarks[i] = Make("Checkmark", ui.QualityButtons[i]).AddComponent<UISprite>();
		}
		// The field holds the note's GameObject, not its label.
		ui.qualityNoteLabel = Label("QualityNote", ui.QualityWindow, "", false).gameObject;
		ui.qualityWindowFrame = Make("Frame", ui.QualityWindow).transform;
		ui.controlsWindow = Make("ControlsWindow", root, false);
		ui.controlsNoteLabel = Label("ControlsNote", ui.controlsWindow, "").GetComponent<UILocalize>();
		ui.demoEndAd = Make("DemoEndAd", root, false);
		ui.demoEndTexture = ui.demoEndAd.AddComponent<UITexture>();

		// Database screen.
		GameObject managerObject = Make("MainMenuManager");
		ui.mainMenuManager = managerObject.AddComponent<MainMenuManager>();
		ui.mainMenuManager.uiRoot = root;
		ui.databaseScreen = Make("Database", root, false);
		ui.mainMenuManager.databaseMenu = ui.databaseScreen;
		ui.databaseCatPanel = Make("DatabaseCategories", ui.databaseScreen);
		ui.databaseItemPanel = Make("DatabaseItems", ui.databaseScreen);
	}

	/// <summary>
	/// Missions 2 and 9 are space missions and 17 the only skirmish. Each has 2 + i % 3 objectives,
	/// and those from index 2 on are optional: mission 5 has four, two optional, while mission 3
	/// has two, none optional.
	/// </summary>
	static Mission MakeMission(int i)
	{
		bool space = i == 2 || i == 9;
		return new Mission {
			missionNumber = i,
			missionType = space ? MissionTypes.SpaceShip : MissionTypes.Infantry,
			isSkirmish = i == 17,
			missionSceneName = space ? "SpaceShipMission" : "InfantryMission",
			missionObjectives = Enumerable.Range(0, 2 + i % 3).Select(o => new MissionObjective { objectiveOptional = o >= 2 }).ToArray()
		};
	}

	/// <summary>
	/// The receiver gets the message named by function; the parent's transform groups the tabs as
	/// radio buttons.
	/// </summary>
	static UICheckbox Tab(string name, GameObject parent, GameObject receiver, string function, bool startsChecked)
	{
		UICheckbox tab = Make(name, parent).AddComponent<UICheckbox>();
		tab.eventReceiver = receiver;
		tab.functionName = function;
		tab.startsChecked = startsChecked;
		tab.radioButtonRoot = parent.transform;
		return tab;
	}

	/// <summary>
	/// A mission entry prefab: a MissionItem with its sprite and its locked and completed icons as
	/// children.
	/// </summary>
	static GameObject MissionItemPrefab()
	{
		GameObject prefab = Engine.Prefab(new GameObject("MissionItem"));
		MissionItem item = prefab.AddComponent<MissionItem>();
		item.MissionSprite = Make("Sprite", prefab).AddComponent<UISprite>();
		item.lockedIcon = Make("Locked", prefab);
		item.completedIcon = Make("Completed", prefab);
		return prefab;
	}

	static GameObject ItemPrefab(ItemModels model, int quantity)
	{
		GameObject item = new GameObject(model.ToString());
		ItemStats stats = item.AddComponent<ItemStats>();
		stats.itemModel = model;
		stats.itemQuantity = quantity;
		// Only the medical kit is a medical item, usable on oneself or a friendly unit and limited
		// to infantry; every other model, Locked and GrenadeLauncher included, becomes a grenade
		// aimed at terrain or enemies.
		if (model == ItemModels.Medicalkit)
		{
			stats.itemType = ItemTypes.Medical;
			stats.canTargetSelf = stats.canTargetFriendlyUnit = true;
			stats.targetUnitTypes.Add(UnitTypes.Infantry);
		}
		else
		{
			stats.itemType = ItemTypes.Grenade;
			stats.canTargetTerrain = stats.canTargetEnemyUnit = true;
		}
		// Prefab is called last, once the stats are set.
		return Engine.Prefab(item);
	}

	// ### MISSIONS ###

	static void BuildMission(MissionTypes type)
	{
		// The MainCamera tag lets Camera.main find this camera, which ground raycasts and Show
		// use; it sits 50 units above the origin.
		GameObject mainCamera = Make("Main Camera");
		mainCamera.tag = "MainCamera";
		mainCamera.transform.position = new Vector3(0, 50, 0);
		mainCamera.AddComponent<Camera>();
		GameObject uiCamera = Make("UI Camera");
		uiCamera.layer = 9;
		// At x 1000 the UI camera lies well outside the 400-unit ground.
		uiCamera.transform.position = new Vector3(1000, 50, 0);
		uiCamera.AddComponent<Camera>();
		uiCamera.AddComponent<UICamera>();

		GameObject ground = Make("Ground");
		ground.layer = 18;
		// Centered half a unit down with a height of 1, the ground's top face lies at y = 0 and
		// spans -200 to 200 on x and z.
		ground.transform.position = new Vector3(0, -0.5f, 0);
		ground.AddComponent<BoxCollider>().size = new Vector3(400, 1, 400);

		GameObject level = Make("LevelManager");
		level.AddComponent<LevelManager>().missionType = type;
		Make("CameraControl").AddComponent<CameraControlManager>();

		GameObject control = Make("UnitControl");
		// All five gesture recognizers sit on the control object and are handed to the manager
		// directly.
		UnitControlManager ucm = control.AddComponent<UnitControlManager>();
		ucm.tapGesture = control.AddComponent<TapGestureRecognizer>();
		ucm.dragGesture = control.AddComponent<DragGestureRecognizer>();
		ucm.rotateGesture = control.AddComponent<RotationGestureRecognizer>();
		ucm.pinchGesture = control.AddComponent<PinchGestureRecognizer>();
		ucm.longPressGesture = control.AddComponent<LongPressGestureRecognizer>();
		ucm.dragLineRenderer = Make("DragLine", control).AddComponent<LineRenderer>();
		ucm.grenadeRangeLineRenderer = Make("GrenadeRange", control).AddComponent<LineRenderer>();
		// Both line renderers start hidden.
		ucm.dragLineRenderer.enabled = ucm.grenadeRangeLineRenderer.enabled = false;

		// The HUD is built before the units.
		BuildHud(ucm);
		// Only infantry missions get the squad and portraits, which need the UI camera to be
		// placed.
		if (type == MissionTypes.Infantry) BuildInfantryUnits(ucm, uiCamera.GetComponent<Camera>());
		else BuildSpaceUnits();
	}

	static void BuildHud(UnitControlManager ucm)
	{
		GameObject hudObject = Make("HUDManager");
		// Set before any HUD child is made, so every window and label inherits the layer.
		hudObject.layer = 9;
		HUDManager hud = hudObject.AddComponent<HUDManager>();
		hud.unitControlManager = ucm;
		hud.messageWindow = Make("MessageWindow", hudObject, false);
		hud.messageTitle = Label("MessageTitle", hud.messageWindow);
		hud.messageText = Label("MessageText", hud.messageWindow);
		hud.tutorialWindow = Make("TutorialWindow", hudObject, false);
		hud.tutorialText = Label("TutorialText", hud.tutorialWindow);
		hud.optionsWindow = Make("OptionsWindow", hudObject, false);
		hud.defaultActionMarker = Make("DefaultAction", hudObject, false);
		hud.defaultActionLabel = Label("DefaultActionLabel", hud.defaultActionMarker);
		hud.selectionInfoWindow = Make("SelectionInfo", hudObject, false);
		hud.selectionInfoText = Label("SelectionInfoText", hud.selectionInfoWindow);
		hud.selectionDialog = Make("SelectionDialog", hudObject, false);
		hud.selectionDialogTitle = Label("SelectionDialogTitle", hud.selectionDialog);
		hud.selectionDialogText = Label("SelectionDialogText", hud.selectionDialog);
		hud.selectionDialogCost = Label("SelectionDialogCost", hud.selectionDialog);
		hud.selectionDialogYesButton = Button("Yes", hud.selectionDialog);
		hud.selectionDialogNoButton = Button("No", hud.selectionDialog);
		hud.selectionHighlight = Make("SelectionHighlight", hudObject, false);
		hud.shieldQuantityLabel = Label("ShieldQuantity", hudObject);
		hud.shieldLevelLabel = Label("ShieldLevel", hudObject);
		hud.blasterLabel = Label("Blaster", hudObject);

		GameObject menuObject = Make("ContextMenu", hudObject);
		HUDContextMenu menu = menuObject.AddComponent<HUDContextMenu>();
		// Nine context buttons, ContextButton0 to ContextButton8, start hidden, each with a
		// UILabel beside its UIButton.
		menu.buttons = Enumerable.Range(0, 9).Select(i => {
			GameObject button = Button("ContextButton" + i, menuObject, false);
			button.AddComponent<UILabel>();
			return button;
		}).ToArray();
	}

	/// <summary>
	/// Show finds units by the unit tag; the collider centre sits one unit above the unit's
	/// position.
	/// </summary>
	static GameObject Unit(string name, Vector3 position, int layer, UnitOwnerTypes owner, UnitTypes type, int savedIndex = -1)
	{
		GameObject unit = Make(name);
		unit.tag = "unit";
		unit.layer = layer;
		unit.transform.position = position;
		unit.AddComponent<SphereCollider>().center = new Vector3(0, 1, 0);
		// A VehicleShip gets a ShipManager, any other type a plain BaseManager; both are handled
		// as BaseManager.
		BaseManager manager = type == UnitTypes.VehicleShip ? unit.AddComponent<ShipManager>() : unit.AddComponent<BaseManager>();
		manager.savedStatsIndex = savedIndex;
		// Every unit starts at 50 of 50 hit points with its object name as its unit name.
		manager.thisUnitStats = new UnitStats { unitName = name, unitOwner = owner, unitType = type, MaxHitPoints = 50, HitPoints = 50 };
		return unit;
	}

	/// <summary>
	/// Each item comes from a fresh prefab with quantity 2, which is instantiated and the copy
	/// parented to the unit; only the copies are returned, in the order given.
	/// </summary>
	static GameObject[] Equip(GameObject unit, params ItemModels[] items)
	{
		return items.Select(model => {
			GameObject item = UnityEngine.Object.Instantiate(ItemPrefab(model, 2));
			item.transform.parent = unit.transform;
			return item;
		}).ToArray();
	}

	static void BuildInfantryUnits(UnitControlManager ucm, Camera uiCamera)
	{
		string[] squad = { "Crater", "Mash", "Roach", "Thumper" };
		ItemModels[] kit = { ItemModels.FlashGrenade, ItemModels.Medicalkit, ItemModels.APGGrenade, ItemModels.APGGrenade };
		GameObject portraitBar = Make("Portraits");
		portraitBar.layer = 9;
		for (int i = 0; i < 4; i++)
		{
			// Squad members 0 to 3 get saved stats indexes 0 to 3 and stand at x = -6, -2, 2 and
			// 6, on z = -4.
			GameObject unit = Unit(squad[i], new Vector3(-6 + 4 * i, 0, -4), 11, UnitOwnerTypes.Player, UnitTypes.Infantry, i);
			BaseManager manager = unit.GetComponent<BaseManager>();
			// Crater gets a flash grenade, Mash the medical kit, Roach and Thumper an APG grenade,
			// and each a grenade launcher in the second slot.
			manager.equippedItems = Equip(unit, kit[i], ItemModels.GrenadeLauncher);
			// Rifle first, then pistol, both read from Globals.weaponModels, which must hold these
			// two models when a mission is built.
			manager.weapons = new[] { Globals.weaponModels[WeaponModels.FG45_Rifle], Globals.weaponModels[WeaponModels.M310_Pistol] }.Select(w => w.GetComponent<WeaponStats>()).ToArray();

			// The portrait sits on the UI layer where the UI camera shows it: bottom left.
			GameObject portrait = Make("Portrait" + i, portraitBar);
			// Portraits step 80 pixels right from (40, 40), so portrait 0 is at x 40 and portrait
			// 3 at x 280; only the ray origin's x and z are kept, with y set to 0.
			Ray ray = uiCamera.ScreenPointToRay(new Vector3(40 + 80 * i, 40, 0));
			portrait.transform.position = new Vector3(ray.origin.x, 0, ray.origin.z);
			portrait.AddComponent<BoxCollider>().size = new Vector3(3, 2, 3);
			HUDCharacterSelector selector = portrait.AddComponent<HUDCharacterSelector>();
			selector.unitTransform = unit.transform;
			selector.unitControlManager = ucm;
			selector.selectedMarker = Make("Selected", portrait, false);
		}
		// The APC needs a pilot and holds one passenger, its Driver child.
		GameObject apc = Unit("APC", new Vector3(0, 0, 8), 11, UnitOwnerTypes.Player, UnitTypes.VehicleWheeled);
		apc.GetComponent<BaseManager>().thisUnitStats.hasCapacity = true;
		CarryingCapacity apcSeats = apc.AddComponent<CarryingCapacity>();
		apcSeats.requirePilot = true;
		apcSeats.passengers.Add(Make("Driver", apc).transform);
		// The buggy has the Vehicle owner type and no passengers.
		GameObject buggy = Unit("Buggy", new Vector3(10, 0, 8), 11, UnitOwnerTypes.Vehicle, UnitTypes.VehicleWheeled);
		buggy.GetComponent<BaseManager>().thisUnitStats.hasCapacity = true;
		buggy.AddComponent<CarryingCapacity>().requirePilot = true;
		Unit("Turret", new Vector3(14, 0, -4), 11, UnitOwnerTypes.Player, UnitTypes.Turret);
		// Rook starts stunned and Sarge dead, so NotDeadYet is false for Sarge only.
		Unit("Rook", new Vector3(-6, 0, -12), 11, UnitOwnerTypes.Player, UnitTypes.Infantry).GetComponent<BaseManager>().currentOrder = UnitOrderTypes.Stunned;
		Unit("Sarge", new Vector3(-2, 0, -12), 11, UnitOwnerTypes.Player, UnitTypes.Infantry).GetComponent<BaseManager>().currentOrder = UnitOrderTypes.DEAD;
		// The two rebels are AI-owned and sit on layer 8, apart from the player's units on 11.
		Unit("Rebel1", new Vector3(0, 0, 16), 8, UnitOwnerTypes.AI, UnitTypes.Infantry).GetComponent<BaseManager>().thisUnitStats.unitFaction = UnitFactionTypes.Rebel;
		Unit("Rebel2", new Vector3(8, 0, 16), 8, UnitOwnerTypes.AI, UnitTypes.Infantry).GetComponent<BaseManager>().thisUnitStats.unitFaction = UnitFactionTypes.Rebel;

		GameObject cover = Make("Cover1");
		cover.layer = 14;
		cover.transform.position = new Vector3(4, 0, 4);
		cover.AddComponent<BoxCollider>().size = new Vector3(2, 1, 1);
		// Only Cover1 carries the Cover component; the wall is a plain collider on its own layer.
		cover.AddComponent<Cover>();
		GameObject wall = Make("Wall");
		wall.layer = 15;
		wall.transform.position = new Vector3(-12, 0, 4);
		wall.AddComponent<BoxCollider>().size = new Vector3(1, 3, 6);
	}

	static void BuildSpaceUnits()
	{
		GameObject ship = Unit("Falcon", Vector3.zero, 11, UnitOwnerTypes.Player, UnitTypes.VehicleShip);
		ShipManager manager = ship.GetComponent<ShipManager>();
		UnitStats stats = manager.thisUnitStats;
		stats.shieldUses = 2;
		stats.maxShieldHP = 100;
		// Four slots: three missiles made from grenade models and a blaster made from the Locked
		// model, renamed Missile-A, Missile-B, Missile-C and Blaster by index.
		manager.equippedItems = Equip(ship, ItemModels.FragGrenade, ItemModels.APGGrenade, ItemModels.FlashGrenade, ItemModels.Locked);
		manager.equippedItems[0].name = "Missile-A";
		manager.equippedItems[1].name = "Missile-B";
		manager.equippedItems[2].name = "Missile-C";
		manager.equippedItems[3].name = "Blaster";
		// One AI fighter sits 15 units ahead on z.
		Unit("Raider", new Vector3(0, 0, 15), 8, UnitOwnerTypes.AI, UnitTypes.VehicleFighterShip);
	}
}
