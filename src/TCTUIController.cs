/*
 * Drives the front-end menu scene: the main and options menus, mission selection and briefing, the
 * database screen, the dialogs, in-app purchase unlocks and the hand-off into a mission scene. The
 * currentUI string records which screen is active, and the Escape key and BackButtonSelected both
 * branch on it to decide where "back" leads. Screens open and close by playing a named clip
 * forward or in reverse through PlayAnimation, or with NGUI tweens whose finish callbacks
 * deactivate windows by method name. Player progress lives in Globals.myPlayerStats, and changes
 * are saved by broadcasting messages rather than by calling a save method directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;


public class TCTUIController : MonoBehaviour {

// ### MENU ###
	public string currentUI;
	private HeaderController titleScript;
	/// <summary>
	/// Tells ShowSelectionPanel and ConfirmSelectionYesButton which of the three uses the shared
	/// confirmation dialog is serving; it must be set before the panel is shown.
	/// </summary>
	private SelectionPanelModeTypes currentSelectionPanelMode;
	private bool leftOptionsMenuShowing;

	public GameObject HeaderControlsTopRight;
	public HeaderController TitleControls;
	public GameObject MissionSelectUI;
	public GameObject CharacterUI;
	public GameObject UI3DScene;
	public GameObject UITitles;
	public GameObject MenuMain;
	public GameObject MenuOptions;
	public GameObject MenuOptionsLeft;
	public GameObject MissionBriefObjectivesWindow;
	public GameObject MissionBriefDetailsWindow;
	public GameObject loginDialogWindow;
	public GameObject databaseScreen;
	public GameObject databaseCatPanel;
	public GameObject databaseItemPanel;
	public GameObject creditsDialogWindow;
	public GameObject resetDialogWindow;
	public GameObject generalDialogWindow;

	public Color frameOrange;
	public Color frameBlue;
	public UILocalize generalDialogMessage;
	public UILabel generalDialogErrorText;

	public MainMenuManager mainMenuManager;
	public UIInput usernameInput;
	public UIInput passwordInput;

	/// <summary>
	/// The inspector value is copied to the back button in Start. After that, toggleBackButton
	/// flips it on every call, so opening and closing a screen must each toggle exactly once to
	/// keep the header animation and the flag in step.
	/// </summary>
	public bool BackButtonEnabled = false;
	public UILabel cepValueLabel;
	public UIRoot UI2DRoot;
	
	public UILabel editionCreditsLabel;
	
	
// ### MISSION SELECT ###
	public UIDraggablePanel missionMenuPanel;
	public UIGrid missionMenuGrid;
	public GameObject missionMenuItemPrefab;
	public UICheckbox campaignMissionCheckbox;
	public UICheckbox skirmishMissionCheckbox;
	public GameObject debugMenu;
	public GameObject difficultySelectPanel;
	
	/// <summary>
	/// Objective rows cloned for the current briefing; they are destroyed and the list cleared
	/// before each rebuild.
	/// </summary>
	private BetterList<GameObject> objectiveItemsList;
	/// <summary>
	/// Mission tiles cloned by SetupMissions; it stays null until the first build, which
	/// ClearMissions checks for.
	/// </summary>
	private BetterList<GameObject> missionMenuGridItemsList;
	public UIDraggablePanel missionBriefingBodyTextPanel;
	public UILocalize missionBriefingBodyText;
	public UILocalize missionBriefingTitleText;
	public GameObject primaryObjectivePrefab;
	public UIDraggablePanel primaryObjectivesPanel;
	public UIGrid primaryObjectivesGrid;
	public UIDraggablePanel secondaryObjectivesPanel;
	public UIGrid secondaryObjectivesGrid;
	public GameObject missionLoadingWindow;
	public GameObject unlockMissionDialogWindow;
	public UILocalize unlockMissionDialogTitle;
	public UILocalize unlockMissionDialogDescription;
	public UILabel unlockMissionCostValue;
	
	public GameObject QualityWindow;
	public GameObject[] QualityButtons;
	public UISprite[] QualityButtonCheckmarks;
	public GameObject qualityNoteLabel;
	public Transform qualityWindowFrame;
	
	public GameObject controlsWindow;
	public GameObject controlsButton;
	public UILocalize controlsNoteLabel;
	public GameObject statsButton;
	public GameObject restoreTransactionsButton;
	public UILocalize optionsButton01Label;
	
	public GameObject demoEndAd;
	public UITexture demoEndTexture;
	
	/// <summary>
	/// The first notification for each mission tab only clears its flag, so the list is built from
	/// the second checked notification onward.
	/// </summary>
	private bool firstCheckCampaign = true;
	private bool firstCheckSkirmish = true;
	
	/// <summary>
	/// Selects which product the unlock dialog and purchase use: 4 picks the campaign product, 17
	/// the skirmish product, and 0 means none pending.
	/// </summary>
	public int missionToUnlock = 0;
	
// ### CHARACTER SELECT ###	
	private CharSelectController charController;
	
	private string[] primaryWeaponNames;
	private int[] primaryWeaponEnumIDs;
	public WeaponStats[] primaryWeaponStats;
	
	private string[] secondaryWeaponNames;
	private int[] secondaryWeaponEnumIDs;
	public WeaponStats[] secondaryWeaponStats;
	
	private string[] itemNames;
	private ItemStats[] itemStats;
	private int[] itemEnumIDs;
	private string[] itemDescriptions;
	
// ### GLOBALS ###
	public string selectedMission;
	public string[] playerData;
	
// ### TITLE DATA ###
	private string[] titleMissionSelect;
	private string[] titleMissionBriefing;
	private string[] titleLoading;
	
	public UIButton backButton;

	
	private static Dictionary<string, int> hm;

	private static Dictionary<string, int> hn;


	/// <summary>
	/// Order matters: initData must run before initControls because initControls hands the
	/// itemStats array built there to the character controller. A non-null Globals.currentMission
	/// skips the main menu and goes straight to mission selection.
	/// </summary>
	void Start () {
		SpecifyMainMenu();
		
		titleScript = UITitles.GetComponent<HeaderController>();
		charController = CharacterUI.GetComponent<CharSelectController>();
		
		backButton.isEnabled = BackButtonEnabled;
	
		initData();
		initControls();

		openUIIntro();
		
		if(Globals.currentMission == null){
			openMainMenu();
		}else {
			SelectMission();
		}
				
		// Must exist before openMissionBriefing runs, since that method iterates and clears it.
		objectiveItemsList = new BetterList<GameObject>();
		
		for(int i =0; i < QualityButtons.Length; i++) {
			UIEventListener.Get(QualityButtons[i]).onClick += QualityButtonSelected;	
		}
		
		editionCreditsLabel.enabled = true;
		if(Globals.tacticalAdvantage) {
			editionCreditsLabel.text = Localization.Localize("tacticalAdvantage");
		}else if(Globals.primeVersion) {
			editionCreditsLabel.text = Localization.Localize("primeEdition");
		}else if(Globals.demo) {
			editionCreditsLabel.text = Localization.Localize("demoEdition");
		}else {
			editionCreditsLabel.enabled = false;
		}
		
		
		controlsButton.SetActive(true);
		statsButton.SetActive(false);
		restoreTransactionsButton.SetActive(false);
		optionsButton01Label.Localize();
	}
	
	void Update() {
		
		// Refreshed every frame so the label tracks the value after purchases, loads or resets
		// without any explicit update call.
		if(Globals.myPlayerStats != null) {
			cepValueLabel.text = Globals.myPlayerStats.playerCEP.ToString();
		}
		
		// Escape closes whatever is on top, in this priority: the quality window, the controls
		// window, the options menu, then the difficulty panel. Otherwise it follows the
		// back-button logic.
		if(Input.GetKeyUp(KeyCode.Escape)) {
			if(QualityWindow.activeSelf) {
				QualityWindow.SetActive(false);
			}else if(controlsWindow.activeSelf) {
				controlsWindow.SetActive(false);
			}else if(currentUI == "Options-Menu"){
				OMBack();	
			}else if(difficultySelectPanel.activeSelf) {
				difficultySelectPanel.SetActive(false);
				openMainMenu();
			}else {
				BackButtonSelected();	
			}
		}	
	}
	
	void OnEnable() {
		// The subscription is paired with OnDisable, so "tctui_general_message" broadcasts open
		// the general dialog only while this component is enabled.
		Messenger<string>.AddListener("tctui_general_message", ShowGeneralDialog);
	}
	
	void OnDisable() {
		Messenger<string>.RemoveListener("tctui_general_message", ShowGeneralDialog);
	}
	
	void DebugMenu() {
		debugMenu.SetActive(!debugMenu.activeInHierarchy);	
	}
	
	void DebugMode(bool isChecked) {
		Globals.gameDebugMode = isChecked;	
	}
	
	void DebugMissionUnlock() {
		Globals.myPlayerStats.playerMissionsUnlocked[0] = true;
		Globals.myPlayerStats.playerMissionsUnlocked[1] = true;
		Globals.myPlayerStats.playerMissionsUnlocked[2] = true;
		Globals.myPlayerStats.playerMissionsUnlocked[3] = true;
		Globals.myPlayerStats.playerMissionsCompleted[0] = true;
		Globals.myPlayerStats.playerMissionsCompleted[1] = true;
		Globals.myPlayerStats.playerMissionsCompleted[2] = true;
	}
	
	void DebugAllMissionUnlock() {
		// Marks indices 0 to 15 unlocked and completed and index 16 unlocked only, so the progress
		// arrays need at least 17 entries.
		for(int i=0; i < 16; i++) {
			Globals.myPlayerStats.playerMissionsUnlocked[i] = true;
			Globals.myPlayerStats.playerMissionsCompleted[i] = true;	
		}
		Globals.myPlayerStats.playerMissionsUnlocked[16] = true;
		Globals.myPlayerStats.completedCampaigns[0] = true;
		Globals.myPlayerStats.campaignsUnlocked[0] = true;
	}
	
	void ResetTransactions() {
		IAPManager.ClearPurchaseHistory();
	}
	
	void ResetAchievements() {
		StatsManager.Instance.ResetAchievements();
	}
	
	/// <summary>
	/// If the product was already bought, the unlock is granted, missionToUnlock is reset and
	/// progress is saved without showing anything. Otherwise the dialog opens, showing the store's
	/// localized price when it is non-empty and the hard-coded label otherwise.
	/// </summary>
	public void ShowUnlockMissionDialog() {
		if(!IAPManager.isInitialized) {
			ShowGeneralDialog("noIAPUnlockMissions");	
			return;
		}
		
		string id = string.Empty;
		if(missionToUnlock == 4) {
			unlockMissionDialogTitle.key = "titleUnlockCampaign";
			unlockMissionDialogDescription.key = "unlockCampaignLyrius";
			unlockMissionCostValue.text = "$4.99 USD";
			id = "com.inc3000ad.lodtactics.lyriuscampaign";
		}else if(missionToUnlock == 17) {
			unlockMissionDialogTitle.key = "titleUnlockMission";
			unlockMissionDialogDescription.key = "unlockSkirmish01";
			unlockMissionCostValue.text = "$1.99 USD";
			id = "com.inc3000ad.lodtactics.skirmish01";
		}
		
		// The loop stops at the first product whose Id matches; if none matches, nothing is
		// granted or shown.
		foreach(PurchasableItem item in IAPManager.AllPurchasableItems()) {
			if(item.Id == id) {
				if(IAPManager.GetPurchaseCountByPurchase(item) > 0) {
					if(missionToUnlock == 4) {
						Globals.myPlayerStats.campaignsUnlocked[0] = true;
					}else if (missionToUnlock == 17){
						Globals.myPlayerStats.skirmishModesUnlocked[0] = true;
					}
					missionToUnlock = 0;
					Messenger.Broadcast("globals_save_player");
				}else {
					if(item.localizedPriceString != null && item.localizedPriceString != string.Empty) {
						unlockMissionCostValue.text = item.localizedPriceString;	
					}
					
					unlockMissionDialogTitle.Localize();
					unlockMissionDialogDescription.Localize();
					unlockMissionDialogWindow.SetActive(true);
				}
				break;	
			}	
		}
	}

	/// <summary>
	/// Shows the in-progress message first, then starts the purchase with this object as the
	/// receiver. Closing the unlock dialog resets missionToUnlock to 0 right after the purchase
	/// starts.
	/// </summary>
	void UnlockMissionPurchase() {
		string id = string.Empty;
		
		if(missionToUnlock == 4) {
			id = "com.inc3000ad.lodtactics.lyriuscampaign";
		}else if(missionToUnlock == 17) {
			id = "com.inc3000ad.lodtactics.skirmish01";
		}

		foreach(PurchasableItem item in IAPManager.AllPurchasableItems()) {
			if(item.Id == id) {
				ShowGeneralDialog("iapInProgress");
				IAPManager.InitiatePurchase(item, this.gameObject);
				CloseUnlockMissionDialog();
				break;	
			}	
		}	
	}
	
	/// <summary>
	/// Outcome handlers for purchases and restores; each swaps the general dialog's message or
	/// closes it.
	/// </summary>
	void PurchaseCompleted(PurchasableItem item) {
		ShowGeneralDialog("iapComplete");	
	}
	
	void IAPPurchaseCancelled(PurchasableItem item) {
		CloseGeneralDialog();	
	}
	
	void IAPPurchaseFailed(PurchasableItem item) {
		ShowGeneralDialog("iapFailed");	
	}
	
	/// <summary>
	/// Checks every non-consumable product with a purchase count above zero, maps each known
	/// product Id to its unlock flag, then saves once after the loop.
	/// </summary>
	void IAPRestoreSuccess() {
		ShowGeneralDialog("iapRestoreSuccess");	
		
		foreach(PurchasableItem item in IAPManager.AllPurchasableItems()) {
			if(item.PurchaseType == PurchaseType.NonConsumable) {
				if(IAPManager.GetPurchaseCountByPurchase(item) > 0) {
					if(item.Id == "com.inc3000ad.lodtactics.lyriuscampaign") {
						Globals.myPlayerStats.campaignsUnlocked[0] = true;
					}else if(item.Id == "com.inc3000ad.lodtactics.skirmish01") {
						Globals.myPlayerStats.skirmishModesUnlocked[0] = true;
					}
				}
			}
		}
		Messenger.Broadcast("globals_save_player");
	}
	
	void IAPRestoreFailed() {
		ShowGeneralDialog("iapRestoreFailed");
	}
	
	void CloseUnlockMissionDialog() {
		missionToUnlock = 0;
		unlockMissionDialogWindow.SetActive(false);	
	}
	
	void SpecifyMainMenu() {
		GameObject ObjQuitGame = MenuMain.transform.FindChild("6-QuitGame").gameObject;
		UIButton buttonQuitGame = ObjQuitGame.GetComponent<UIButton>();
	
		buttonQuitGame.isEnabled = true;
		
		// Fixes the UI root's reference height so the layout scales from a 768-pixel-tall design.
		UI2DRoot.manualHeight = 768;
	}

	
	public void openUIIntro() {
		PlayAnimation(true, "cSelect_header", UITitles.animation);
	}
	
	
	/// <summary>
	/// Clearing the current mission here matters, because the Character-Select back branch checks
	/// it to choose between the briefing and the main menu.
	/// </summary>
	public void openMainMenu() {
		Globals.currentMission = null;
		setCurrentUI("Main-Menu");
		UITitles.GetComponent<HeaderController>().fadeLogo(true);
		PlayAnimation(true, "mainMenu_intro", MenuMain.animation);
	}
	
	public void openOptionsMenu() {
		setCurrentUI("Options-Menu");
		UITitles.GetComponent<HeaderController>().fadeLogo(true);
		PlayAnimation(true, "optionsMenu_introWin", MenuOptions.animation);	
	}
	
	/// <summary>
	/// Localization keys are built from the mission number. For mission 3, the body key is
	/// "missionBriefing3" and the title key is "missionTitle3".
	/// </summary>
	public void openMissionBriefing() {
		NGUITools.SetActive(MissionBriefObjectivesWindow, true);
				
		TitleControls.updateText(titleMissionBriefing);
		PlayAnimation(true, "cSelect_headerRefresh", UITitles.animation);
								
		PlayAnimation(true, "missionBrief_objWin", MissionBriefObjectivesWindow.animation);
		PlayAnimation(true, "missionBrief_detailWin", MissionBriefDetailsWindow.animation);
		
		missionBriefingBodyText.key = "missionBriefing" + Globals.currentMission.missionNumber.ToString();
		missionBriefingBodyText.Localize();
		missionBriefingTitleText.key = "missionTitle" + Globals.currentMission.missionNumber.ToString();
		missionBriefingTitleText.Localize();
		missionBriefingBodyTextPanel.ResetPosition();

		// Old rows are destroyed immediately so the grid repositions over the new children only.
		foreach(GameObject obj in objectiveItemsList) {
			DestroyImmediate(obj);	
		}
				
		objectiveItemsList.Clear();
		
		bool hasOptionalObjectives = false;
		for(int i=0; i < Globals.currentMission.missionObjectives.Length; i++) {
			GameObject newObjectiveItem = null;

			if(!Globals.currentMission.missionObjectives[i].objectiveOptional) {
				newObjectiveItem = NGUITools.AddChild(primaryObjectivesGrid.gameObject, primaryObjectivePrefab);				
			}else {
				hasOptionalObjectives = true;
				newObjectiveItem = NGUITools.AddChild(secondaryObjectivesGrid.gameObject, primaryObjectivePrefab);
			}
			
			UILocalize objectiveText = newObjectiveItem.transform.Find("ObjectiveLabel").GetComponent<UILocalize>();
			// The objective number is one-based. Index 0 of mission 3 gives "mission3Objective1",
			// and the same key loads the image "ObjectiveImages/mission3Objective1".
			objectiveText.key = "mission" + Globals.currentMission.missionNumber.ToString() + "Objective" + (i+1).ToString();
			objectiveText.Localize();
			
			UITexture objectiveImage = newObjectiveItem.transform.Find("ObjectiveImage").GetComponent<UITexture>();
			objectiveImage.mainTexture = (Texture)Resources.Load("ObjectiveImages/" + objectiveText.key);

			objectiveItemsList.Add(newObjectiveItem);
		}
		
		primaryObjectivesGrid.Reposition();
		primaryObjectivesPanel.ResetPosition();
		
		// With no optional objectives the controller uses a single-column layout and the secondary
		// grid is left alone; otherwise the secondary grid is laid out and its panel redrawn.
		if(!hasOptionalObjectives) {
			MissionBriefObjectivesWindow.GetComponent<MissionBriefingController>().SetLayoutSingle(true);
		}else {
			MissionBriefObjectivesWindow.GetComponent<MissionBriefingController>().SetLayoutSingle(false);
			secondaryObjectivesGrid.Reposition();
			secondaryObjectivesPanel.GetComponent<UIPanel>().UpdateDrawcalls();
			secondaryObjectivesPanel.GetComponent<UIPanel>().Refresh();
		}
	}
	
	/// <summary>
	/// Only Infantry missions go through character selection; every other type loads its scene
	/// immediately.
	/// </summary>
	public void missionAccepted(){
		
		closeMissionBriefing();
		
		if(Globals.currentMission.missionType != MissionTypes.Infantry){
			StartGameSelected();	
		}else {
			charController.openCharacterSelect();
			this.toggleBackButton();
		}
	}
	
	public void closeMissionBriefing() {
		PlayAnimation(false, "missionBrief_objWin", MissionBriefObjectivesWindow.animation);	
		PlayAnimation(false, "missionBrief_detailWin", MissionBriefDetailsWindow.animation);
	}
	
	void DeactivateObjectivesUI() {
		NGUITools.SetActive(MissionBriefObjectivesWindow, false);
	}
	
	/// <summary>
	/// Acts only when currentUI already reads "Mission-Briefing"; any other value leaves the screen
	/// closed.
	/// </summary>
	public void missionSelectClosed() {
		switch(currentUI) {
			case "Mission-Briefing":
					openMissionBriefing();
					break;	
		}
	}
	
	public void DeactivateMissionSelect() {
		NGUITools.SetActive(MissionSelectUI, false);
	}
	
	public void characterSelectClosed() {
	}
	
	public void MMStartGame() {
		
		PlayAnimation(false, "mainMenu_intro", MenuMain.animation);
		SelectDifficulty();
	}
	
	public void MMOptions() {
		PlayAnimation(false, "mainMenu_intro", MenuMain.animation);
		openOptionsMenu();
	}
	
	public void MMDatabase() {
		TitleControls.HideHeader();
		setCurrentUI("Database");
		PlayAnimation(false, "mainMenu_intro", MenuMain.animation);
		
		this.toggleBackButton();
		
		
		mainMenuManager.ShowDatabaseMenu();
		
		TweenAlpha.Begin(databaseScreen, 0.7f, 1f);
		
		TweenPosition tween = TweenPosition.Begin(databaseScreen, 0.5f, Vector3.zero);
		tween.method = UITweener.Method.EaseOut;
		
		TweenAlpha.Begin(databaseCatPanel, 1f, 1f);
		TweenAlpha.Begin(databaseItemPanel, 1f, 1f);
	}
	
	public void MMGetLOD() {
		Application.OpenURL("http://www.studio.example/");
	}
	
	/// <summary>
	/// Disables every main-menu button so nothing responds while the application shuts down.
	/// </summary>
	void MMQuitGame() {
		Application.Quit();
		
		UIButton[] buttons = MenuMain.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in buttons) {
			button.isEnabled = false;	
		}
	}
	
	void MMTrainingVideos() {
		Application.OpenURL("http://www.youtube.com/user/ExampleGamesChannel");	
	}
	
	void MMLogin() {
		NGUITools.SetActive(loginDialogWindow, true);
		
		GameObject dialogue = loginDialogWindow.transform.Find("Dialogue").gameObject;
				
		// The dialog slides down to y = -50 as it fades in; CloseLogin tweens it back to the
		// origin.
		Vector3 endPos = new Vector3(0, -50, 0);
		
		TweenPosition tween = TweenPosition.Begin(dialogue, 1f, endPos);
		tween.method = UITweener.Method.EaseOut;
		
		TweenAlpha alpha = TweenAlpha.Begin(dialogue, 1f, 1f);
		alpha.method = UITweener.Method.EaseInOut;
		
		loginDialogWindow.GetComponent<UIControlManager>().enableControls();
	}
	
	void MMEditSquad() {
		PlayAnimation(false, "mainMenu_intro", MenuMain.animation);
		charController.openCharacterSelect();
	}
	
	public void OMQuality() {
		QualityWindow.SetActive(true);
		
		// Maps the six quality levels onto three buttons in pairs: 0 and 1 give button 0, 2 and 3
		// give button 1, 4 and 5 give button 2. Any other level is used unchanged as the button
		// index.
		int i = Globals.qualityLevel;
		switch(i) {
		case 0:
		case 1:
			i = 0;
			break;
		case 2:
		case 3:
			i = 1;
			break;
		case 4:
		case 5:
			i = 2;
			break;
		}
		
		for(int j=0; j < QualityButtons.Length; j++) {
			if(j == i) {
				QualityButtonCheckmarks[j].enabled = true;
			}else {
				QualityButtonCheckmarks[j].enabled = false;				
			}
		}
		
		qualityNoteLabel.GetComponent<UILocalize>().key = "qualityAdvancedWin";
		qualityNoteLabel.SetActive(true);
		// Only the Y scale changes, stretching the frame to 712 to fit the note label shown above.
		qualityWindowFrame.localScale = new Vector3(qualityWindowFrame.localScale.x, 712f, qualityWindowFrame.localScale.z);
	}
		
	/// <summary>
	/// Maps a button back to a quality level: button 0 sends 1, button 1 sends 3, button 2 sends 4.
	/// For example, pressing button 1 broadcasts level 3, which OMQuality later shows under button
	/// 1 again because 3 falls in the 2–3 pair.
	/// </summary>
	void QualityButtonSelected(GameObject sender) {
		for(int i =0; i < QualityButtons.Length; i++) {
			if(sender == QualityButtons[i]) {
				QualityButtonCheckmarks[i].enabled = true;
				int j = i;
				switch(i) {
				case 0:
					j = 1;
					break;
				case 1:
					j = 3;
					break;
				case 2:
					j = 4;
					break;
				}
				Messenger<int, bool>.Broadcast("globals_set_quality", j, true);
				Globals.qualitySettingsChangedManually = true;
			}else {
				QualityButtonCheckmarks[i].enabled = false;	
			}					
		}	
	}
	
	void OMControls() {
		controlsWindow.SetActive(true);
	}
	
	void QualityClose() {
		QualityWindow.SetActive(false);
	}

	
	public void OMBack() {
		PlayAnimation(false, "optionsMenu_introWin", MenuOptions.animation);
		openMainMenu();
	}
	
	public void OMRestore() {
		IAPManager.RestoreTransactions(this.gameObject);
	}
	
	public void OMCredits() {
		NGUITools.SetActive(creditsDialogWindow, true);
		
		GameObject dialogue = creditsDialogWindow.transform.FindChild("CreditsDialogue").gameObject;
		GameObject content = dialogue.transform.FindChild("CreditsContentPanel").gameObject;
		
		Vector3 endPos = new Vector3(0f, 0f, 0f);
		TweenPosition tween = TweenPosition.Begin(creditsDialogWindow, 0.5f, endPos);
		tween.method = UITweener.Method.EaseOut;
		
		TweenAlpha tweenAlpha1 = TweenAlpha.Begin(dialogue, 0.5f, 1f);
		tweenAlpha1.method = UITweener.Method.EaseOut;
		
		TweenAlpha tweenAlpha2 = TweenAlpha.Begin(content, 1f, 1f);
		tweenAlpha2.method = UITweener.Method.EaseOut;
	}
	
	public void OMResetGame() {
		currentSelectionPanelMode = SelectionPanelModeTypes.ResetGame;
		ShowSelectionPanel();
	}
	
	public void OMStats() {
		StatsManager.Instance.ShowLeaderboardUI();		
	}
	
	public void OMCloudSave() {
		// A cloud save needs both network reachability and an available Parse service. With no
		// save object yet the login panel opens; otherwise the player is told a cloud save already
		// exists.
		if(Application.internetReachability != NetworkReachability.NotReachable && ParseStatus.Instance.parseAvailable) {
			if(ParseStatus.Instance.playerSaveParseObject == null) {
				currentSelectionPanelMode = SelectionPanelModeTypes.LoginCloudSave;
				ShowSelectionPanel();
			}else {
				ShowGeneralDialog("cloudSaveAlready");
			}
		}else {
			ShowGeneralDialog("cloudSaveCannotConnect");
		}
	}
	
	/// <summary>
	/// One dialog serves three purposes; its title and description keys come from
	/// currentSelectionPanelMode. Its controls are enabled only when the slide-in tween finishes,
	/// through the callback named below.
	/// </summary>
	void ShowSelectionPanel() {
		NGUITools.SetActive(resetDialogWindow, true);
		
		GameObject dialogue = resetDialogWindow.transform.FindChild("Dialogue").gameObject;
		
		Vector3 endPos = new Vector3(0f, 0f, 0f);
		TweenPosition tween = TweenPosition.Begin(resetDialogWindow, 0.8f, endPos);
		tween.method = UITweener.Method.EaseOut;
		tween.eventReceiver = this.gameObject;
		// NGUI invokes this callback by method name, so renaming EnableResetGameControls breaks it
		// without a compile error. The same applies to DeactivateReset, DeactivateCredits,
		// DeactivateLogin and DeactivateDatabase.
		tween.callWhenFinished = "EnableResetGameControls";
		
		TweenAlpha tweenAlpha = TweenAlpha.Begin(dialogue, 0.5f, 1f);
		tweenAlpha.method = UITweener.Method.EaseOut;
		
		UILocalize title = dialogue.transform.Find("TitleBar/Label").GetComponent<UILocalize>();
		UILocalize description = dialogue.transform.Find("Description").GetComponent<UILocalize>();
		
		switch(currentSelectionPanelMode) {
		case SelectionPanelModeTypes.ResetGame:
			title.key = "titleReset";
			description.key = "resetGameDescriptionNoCloud";
			break;
		case SelectionPanelModeTypes.OverwriteLocalSave:
			title.key = "titleLoadCloudSave";
			description.key = "loadCloudSaveDescription";
			break;
		case SelectionPanelModeTypes.LoginCloudSave:
			title.key = "titleLoginCloudSave";
			description.key = "loginCloudSave";
			break;
		}
				
		title.Localize();
		description.Localize();
	}
	
	
	
	void OverwriteLocalGame() {
		currentSelectionPanelMode = SelectionPanelModeTypes.OverwriteLocalSave;
		ShowSelectionPanel();
	}
	
	void SelectDifficulty() {
		// The difficulty panel appears only while firstGame is true; StartGameSelected clears that
		// flag once a mission launches.
		if(Globals.myPlayerStats.firstGame) {
			difficultySelectPanel.SetActive(true);
		}else {
			SelectMission();
		}
	}
	
	void DifficultyNormalSelected() {
		Globals.myPlayerStats.difficultyLevel = 0;
		difficultySelectPanel.SetActive(false);
		SelectMission();
	}
	
	void DifficultyHardcoreSelected() {
		Globals.myPlayerStats.difficultyLevel = 1;
		difficultySelectPanel.SetActive(false);
		SelectMission();
	}
	
	void ControlTouchSelected() {
		SetControlType(ControlTypes.Touchscreen);
	}
	
	void ControlKeyboardSelected() {
		SetControlType(ControlTypes.KeyboardMouse);
	}
	
	void SetControlType(ControlTypes control) {
		Globals.currentControlType = control;
		// Persists the control type as an integer under the "controls" key so it survives
		// restarts.
		PlayerPrefs.SetInt("controls", (int)Globals.currentControlType);
		PlayerPrefs.Save();
		controlsWindow.SetActive(false);
	}

	/// <summary>
	/// Toggles the back button on entry, which BackButtonSelected undoes from "Mission-Select". It
	/// rebuilds whichever mission tab is checked, then may open the campaign unlock prompt or, in
	/// the demo, the end advert, depending on the state of mission index 3.
	/// </summary>
	void SelectMission() {
		NGUITools.SetActive(MissionSelectUI, true);
		MissionSelectUI.GetComponent<MissionController>().openUI();
		
		this.toggleBackButton();
				
		if(campaignMissionCheckbox.isChecked) {
			CampaignMissionsTab(true);
		}else if(skirmishMissionCheckbox.isChecked) {
			SkirmishMissionsTab(true);	
		}
		
		if(!Globals.demo) {
			if(!Globals.myPlayerStats.campaignsUnlocked[0] && Globals.myPlayerStats.playerMissionsUnlocked[3] && !Globals.myPlayerStats.playerMissionsCompleted[3]) {
				missionToUnlock = 4;
				ShowUnlockMissionDialog();
			}else if(Globals.myPlayerStats.playerMissionsUnlocked[1] && Globals.myPlayerStats.playerMissionsCompleted[0] && !Globals.myPlayerStats.playerMissionsCompleted[1]){
			}
		}else {
			if(Globals.myPlayerStats.playerMissionsUnlocked[3]) {
				ShowDemoEndAd();
			}
		}
		
		
		
		
	}
	
	public void ShowDemoEndAd() {
		demoEndTexture.mainTexture = (Texture)Resources.Load("Demo_End_Ad");
		demoEndAd.SetActive(true);
	}
	
	void OpenWebsite() {
		Application.OpenURL("http://www.studio.example/game/");	
	}
	
	void CloseDemoEndAd() {
		demoEndAd.SetActive(false);
	}
	
	void CampaignMissionsTab(bool isChecked) {
		// The first call, checked or not, only clears the flag; later checked calls rebuild the
		// campaign list, and unchecked calls do nothing.
		if(!firstCheckCampaign && isChecked) {
			SetupMissions(false);	
		}else if (firstCheckCampaign) {
			firstCheckCampaign = false;
		}
	}
	
	void SkirmishMissionsTab(bool isChecked) {
		if(!firstCheckSkirmish && isChecked) {
			SetupMissions(true);	
		}else if (firstCheckSkirmish) {
			firstCheckSkirmish = false;
		}
	}
	
	/// <summary>
	/// Tiles are named and given sprites from the mission's global index: index 5 becomes "05" with
	/// sprite "mission_05". The unlocked and completed flags use that same index, so those arrays
	/// must be at least as long as Globals.missions.
	/// </summary>
	void SetupMissions(bool skirmishSelected) {
		ClearMissions();
		
		missionMenuPanel.ResetPosition();
		
		missionMenuGridItemsList = new BetterList<GameObject>();

		for(int i=0; i < Globals.missions.Length; i++) {
			// Keeps a mission when its skirmish flag equals the requested tab.
			if((skirmishSelected && Globals.missions[i].isSkirmish) || (!skirmishSelected && !Globals.missions[i].isSkirmish)) {
				GameObject clone = NGUITools.AddChild(missionMenuGrid.gameObject, missionMenuItemPrefab);
				clone.name = i.ToString("00");
				MissionItem script = clone.GetComponent<MissionItem>();
				script.myMission = Globals.missions[i];
				script.missionUnlocked = Globals.myPlayerStats.playerMissionsUnlocked[i];
				script.missionCompleted = Globals.myPlayerStats.playerMissionsCompleted[i];
	
				script.MissionSprite.spriteName = "mission_" + i.ToString("00");
				script.setStatus();
				script.MissionControl = MissionSelectUI;
				missionMenuGridItemsList.Add(clone);
			}
		}
		
		missionMenuGrid.Reposition();
		missionMenuPanel.ResetPosition();
	}
	
	void ClearMissions() {
		if(missionMenuGridItemsList == null) {
			return;	
		}
		
		for(int i=0; i < missionMenuGridItemsList.size; i++) {
			DestroyImmediate(missionMenuGridItemsList[i]);	
		}
		
		missionMenuGridItemsList.Clear();	
	}
	
	void EnableResetGameControls() {
		resetDialogWindow.GetComponent<UIControlManager>().enableControls();
	}
	
	/// <summary>
	/// Applies the confirmed choice for the current mode, then always starts closing the panel.
	/// </summary>
	public void ConfirmSelectionYesButton() {
		switch(currentSelectionPanelMode) {
		case SelectionPanelModeTypes.ResetGame:
			Messenger.Broadcast("globals_create_new_player");
			MissionSelectUI.GetComponent<MissionController>().enableReqMissions();
			break;
		case SelectionPanelModeTypes.OverwriteLocalSave:
			Messenger.Broadcast("globals_overwrite_local_stats");
			MissionSelectUI.GetComponent<MissionController>().enableReqMissions();
			break;
		case SelectionPanelModeTypes.LoginCloudSave:
			BackButtonSelected();
			Messenger.Broadcast("globals_facebook_login");
			break;
		}
		CloseSelectionPanel();	
	}
	
	public void CloseSelectionPanel() {
		// Controls are disabled before the fade so the buttons can't be pressed again while the
		// dialog fades out.
		resetDialogWindow.GetComponent<UIControlManager>().disableControls();
		GameObject dialogue = resetDialogWindow.transform.FindChild("Dialogue").gameObject;
		TweenAlpha tweenAlpha = TweenAlpha.Begin(dialogue, 0.5f, 0f);
		tweenAlpha.method = UITweener.Method.EaseOut;		
		tweenAlpha.eventReceiver = this.gameObject;
		tweenAlpha.callWhenFinished = "DeactivateReset";
	}
	
	void DeactivateReset() {
		// Parks the dialog at y = 50 so the next ShowSelectionPanel slides it down to the origin.
		Vector3 hiddenPos = new Vector3 (0f, 50f, 0f);
		resetDialogWindow.transform.localPosition = hiddenPos;
		NGUITools.SetActive(resetDialogWindow, false);
	}
	
	public void CloseCredits() {
		GameObject dialogue = creditsDialogWindow.transform.FindChild("CreditsDialogue").gameObject;
		GameObject content = dialogue.transform.FindChild("CreditsContentPanel").gameObject;
		
		// The window slides to y = -100 while fading, then DeactivateCredits snaps it to y = 100,
		// which OMCredits tweens from on the next open.
		Vector3 startPos = new Vector3(0f, -100f, 0f);
		
		TweenPosition tween = TweenPosition.Begin(creditsDialogWindow, 0.5f, startPos);
		tween.method = UITweener.Method.EaseIn;
		
		TweenAlpha tweenAlpha1 = TweenAlpha.Begin(content, 0.5f, 0f);
		tweenAlpha1.method = UITweener.Method.EaseInOut;
		
		TweenAlpha tweenAlpha2 = TweenAlpha.Begin(dialogue, 0.6f, 0f);
		tweenAlpha2.method = UITweener.Method.EaseInOut;
		tweenAlpha2.eventReceiver = this.gameObject;
		tweenAlpha2.callWhenFinished = "DeactivateCredits";
	}
	
	void DeactivateCredits() {
		Vector3 hiddenPos = new Vector3 (0f, 100f, 0f);
		creditsDialogWindow.transform.localPosition = hiddenPos;
		NGUITools.SetActive(creditsDialogWindow, false);
	}
	
	void CloseLogin() {
		GameObject dialogue = loginDialogWindow.transform.Find("Dialogue").gameObject;
		
		Vector3 startPos = new Vector3(0f, 0f, 0f);
		
		TweenPosition tween = TweenPosition.Begin(dialogue, 0.5f, startPos);
		tween.method = UITweener.Method.EaseIn;
		
		TweenAlpha alpha = TweenAlpha.Begin(dialogue, 0.5f, 0f);
		alpha.method = UITweener.Method.EaseInOut;
		alpha.eventReceiver = this.gameObject;
		alpha.callWhenFinished = "DeactivateLogin";
	}
	
	void DeactivateLogin() {
		NGUITools.SetActive(loginDialogWindow, false);
	}
	
	void ConfirmLogin() {
		// The typed credentials are handed over before the dialog starts fading out.
		mainMenuManager.LoginToServer(usernameInput.text, passwordInput.text);
		CloseLogin();
	}
	
	void ShowErrorMessage(string error) {
		generalDialogErrorText.text = error;	
	}
	
	void ShowGeneralDialog(string messageKey) {
		generalDialogMessage.key = messageKey;
		generalDialogMessage.Localize();
		NGUITools.SetActive(generalDialogWindow, true);
	}
	
	void CloseGeneralDialog() {
		generalDialogErrorText.text = string.Empty;
		NGUITools.SetActive(generalDialogWindow, false);
	}
	
	void StartGameSelected() {
		// Clearing firstGame here stops the difficulty panel from appearing on later starts.
		Globals.myPlayerStats.firstGame = false;
		
		if(currentUI == "Character-Select") {
			charController.closeCharacterSelect();
			PlayAnimation(true, "cSelect_headerRefresh", UITitles.animation);
			titleScript.updateText(titleLoading);
		}
		
		missionLoadingWindow.SetActive(true);

		// The transition prefab must be assigned before LoadLevel so the load uses that
		// transition.
		GameEnvironment.Instance.SceneManager.TransitionPrefab = "Transitions/SMTransitionWithUserFeedback";
		GameEnvironment.Instance.SceneManager.LoadLevel(Globals.currentMission.missionSceneName);
	}
	
// ### INIT DATA ###
		
	void initData() {
		
		playerData = new string[6];
		playerData[0] = "Player Name";
		playerData[1] = "Selected Character";
		playerData[2] = "Selected Primary Weapon";
		playerData[3] = "Selected Secondary Weapon";
		playerData[4] = "Selected Item 1";
		playerData[5] = "Selected Item 2";
		
		// Two-key title pairs passed to the header controller when the header text changes.
		titleMissionSelect = new string[2];
		titleMissionSelect[0] = "titleMission";
		titleMissionSelect[1] = "titleSelect";
		
		titleMissionBriefing = new string[2];
		titleMissionBriefing[0] = "titleMission";
		titleMissionBriefing[1] = "titleBriefing";
		
		titleLoading = new string[2];
		titleLoading[0] = "titleLoading";
		titleLoading[1] = "titleMission";
		
		// Each entry is cast to ItemModels to look up that model's ItemStats, so itemStats keeps
		// the same order as this list.
		itemEnumIDs = new int[]{0,1,2,3,4,5,6,7,8,9,10,11,12,14,15,16,17,21,23,24};
		itemStats = new ItemStats[itemEnumIDs.Length];
		for(int i=0; i < itemStats.Length; i++) {
			itemStats[i] = Globals.itemModels[(ItemModels)itemEnumIDs[i]].GetComponent<ItemStats>();
		}
	}
	
	/// <summary>
	/// Only weapons flagged playerCharacterWeapon are passed to character selection; item data
	/// comes from the array initData filled.
	/// </summary>
	void initControls() {
		
		BetterList<WeaponStats> weaponList = new BetterList<WeaponStats>();
		foreach(GameObject weaponItem in Globals.weaponModels.Values) {
			WeaponStats stats = weaponItem.GetComponent<WeaponStats>();
			if(stats.playerCharacterWeapon) {
				weaponList.Add(stats);
			}
		}
		charController.populateWeaponData(weaponList);
		charController.PopulateCTCData();
		
		charController.popItemData(itemStats);
	}
	
	//************** MENU CONTROLLER FUNCTIONS *************

// ### MENU CONTROL ###
	
	public void setCurrentUI(string _label) {
		currentUI = _label;
	}

	/// <summary>
	/// The offset defaults to zero, so calls without an argument also reset the header's position.
	/// The toggle clip plays forward when the button becomes enabled and in reverse when it becomes
	/// disabled.
	/// </summary>
	public void toggleBackButton(Vector3 offset = new Vector3()) {
		HeaderControlsTopRight.transform.localPosition = offset;
		BackButtonEnabled = !BackButtonEnabled;
		PlayAnimation(BackButtonEnabled, "header_backToggle", HeaderControlsTopRight.animation);	
	}
	
	public void BackButtonSelected() {
		switch(currentUI) {
			case "Mission-Select":
				toggleBackButton();
				setCurrentUI("Main-Menu");
				openMainMenu();
				MissionSelectUI.GetComponent<MissionController>().closeUI();
				break;
			case "Mission-Briefing":
				// Back from the briefing acts only once the briefing controller reports its UI is
				// open; otherwise the key press is ignored.
				if(MissionBriefObjectivesWindow.GetComponent<MissionBriefingController>().uiOpen) {
					setCurrentUI("Mission-Select");
					closeMissionBriefing();
					NGUITools.SetActive(MissionSelectUI, true);
					MissionSelectUI.GetComponent<MissionController>().openUI();
				}
				break;
			case "Character-Select":
					// A chosen mission returns the player to its briefing and toggles the back
					// button. Otherwise the main menu opens, which is the path taken after
					// MMEditSquad.
					if(Globals.currentMission != null){
						setCurrentUI("Mission-Briefing");
						PlayAnimation(true, "cSelect_headerRefresh", UITitles.animation);
						titleScript.updateText(titleMissionBriefing);
						openMissionBriefing();
						toggleBackButton();
					}else {
						setCurrentUI("Main-Menu");
						openMainMenu();
					}
					charController.closeCharacterSelect();
					break;
			case "Character-Edit":
					toggleBackButton();
					CharacterUI.SendMessage("closeCharacterEdit", SendMessageOptions.DontRequireReceiver);
					setCurrentUI("Character-Select");
					break;
			case "Database":
					toggleBackButton();
					setCurrentUI("Main-Menu");
					openMainMenu();
					TitleControls.ShowHeader();
		
					// Reverses MMDatabase's slide-in; the screen's fade-out finishing triggers
					// DeactivateDatabase to hide the menu.
					Vector3 endPos = new Vector3(0f, -50f, 100f);
					TweenPosition tween = TweenPosition.Begin(databaseScreen, 0.5f, endPos);
					tween.method = UITweener.Method.EaseIn;
					tween.delay = 0.1f;
					
					
					
					TweenAlpha dbAlpha = TweenAlpha.Begin(databaseScreen, 0.6f, 0f);
					dbAlpha.eventReceiver = this.gameObject;
					dbAlpha.callWhenFinished = "DeactivateDatabase";
					
					TweenAlpha.Begin(databaseCatPanel, 0.5f, 0f);
					TweenAlpha.Begin(databaseItemPanel, 0.5f, 0f);
					break;
			default:
					Debug.Log("UI ERROR: No Back Button Navigation set for currentUI");
					break;
		}
	}
	
	void DeactivateDatabase() {
		mainMenuManager.HideDatabaseMenu();
	}
	
	/// <summary>
	/// Pushes the current flag onto the button's enabled state without toggling it.
	/// </summary>
	public void toggleBackButtonState() {
		backButton.isEnabled = BackButtonEnabled;
	}

/********************* HELPER FUNC ***********************/
	private void PlayAnimation(bool isForward, string animationName, Animation animationController){
		// Forward play rewinds to the start at speed 1. Reverse play sets speed to -1 and jumps to
		// the clip's end, so a 0.5-second clip runs from 0.5 back to 0. The same clip therefore
		// serves both opening and closing a screen.
		if(isForward){
			animationController[animationName].speed =1;
			animationController.Rewind(animationName);
		} else {
			animationController[animationName].speed = -1;
			animationController[animationName].time = animationController[animationName].length;
		}
		animationController.Play(animationName);
	}		
}
