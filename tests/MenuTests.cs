/*
 * Drives the front-end menus the way a player would, then checks the resulting UI state, label
 * text, active objects and saved Stats and Globals. It does this by sending named UI messages,
 * clicking, pressing keys and stepping frames. Facts call Boot before driving anything. Settings
 * Boot must see, such as network reachability or the edition environment variable, are set before
 * that call. Engine.Frame(n) steps n frames so that state which changes over time, like a dialog
 * closing, has settled before it is asserted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Read again on every access, so after a tab switch it counts what the grid lists at that
	/// moment.
	/// </summary>
	static int GridItems { get { return GameObject.Find("MissionGrid").transform.childCount; } }

	/// <summary>
	/// Reaches mission select through Start Game and Normal difficulty. The single frame lets the
	/// switch to mission select take effect before callers click grid items.
	/// </summary>
	static void OpenMissionSelect()
	{
		Send("MMStartGame");
		Send("DifficultyNormalSelected");
		Engine.Frame();
	}

	[Fact]
	public void Menu_starts_on_the_main_menu_with_edition_and_cep_or_back_on_mission_select()
	{
		Boot();
		Assert.Equal("Main-Menu", UI.currentUI);
		Assert.Equal("Prime Edition", Text("EditionCredits"));
		Assert.Equal("200", Text("CEPValue"));
		Assert.Equal("mainMenu_intro", GameObject.Find("MenuMain").GetComponent<Animation>().lastPlayed);

		// With a current mission set, reloading MainMenu opens on mission select instead of the
		// main menu.
		Globals.currentMission = Globals.missions[0];
		Engine.LoadScene("MainMenu");
		Engine.Frame();
		Assert.Equal("Mission-Select", UI.currentUI);
	}

	[Fact]
	public void Start_game_asks_difficulty_once_then_lists_campaign_or_skirmish_missions()
	{
		Boot();
		Send("MMStartGame");
		Assert.True(Active("DifficultySelect"));
		Send("DifficultyHardcoreSelected");
		Engine.Frame();
		// The Hardcore choice is stored as difficulty level 1.
		Assert.Equal(1, Stats.difficultyLevel);
		Assert.Equal("Mission-Select", UI.currentUI);
		// A fresh save lists 17 campaign items, and only "00" has its lock icon hidden.
		Assert.Equal(17, GridItems);
		Assert.False(GameObject.Find("00").GetComponent<MissionItem>().lockedIcon.activeSelf);
		Assert.True(GameObject.Find("01").GetComponent<MissionItem>().lockedIcon.activeSelf);
		Click("SkirmishTab");
		// The skirmish tab replaces the grid contents with the single item named "17".
		Assert.Equal(new[] { "17" }, Enumerable.Range(0, GridItems).Select(i => GameObject.Find("MissionGrid").transform.GetChild(i).name));

		Send("BackButtonSelected");
		Engine.Frame(40);
		Assert.False(Active("MissionSelect"));
		// Clearing firstGame is what makes the second Start Game skip the difficulty prompt.
		Stats.firstGame = false;
		Send("MMStartGame");
		Assert.False(Active("DifficultySelect"));
		Assert.Equal("Mission-Select", UI.currentUI);
	}

	[Fact]
	public void Briefing_splits_objectives_and_accepting_leads_to_the_mission()
	{
		Boot();
		OpenMissionSelect();
		// Mission 16 has two primary and one secondary objective, and the secondary row's label
		// holds the text mission16Objective3.
		Click("16");
		Engine.Frame(40);
		Assert.Equal("Mission-Briefing", UI.currentUI);
		Assert.False(Active("MissionSelect"));
		Assert.Equal(2, GameObject.Find("PrimaryGrid").transform.childCount);
		Assert.Equal(1, GameObject.Find("SecondaryGrid").transform.childCount);
		Assert.Equal("mission16Objective3", GameObject.Find("SecondaryGrid").transform.GetChild(0).Find("ObjectiveLabel").GetComponent<UILabel>().text);

		Send("missionAccepted");
		Assert.Equal("Character-Select", UI.currentUI);
		Assert.Equal("Crater, Mash, Roach, Thumper", Text("Squad"));
		Send("StartGameSelected");
		// Starting the game from character select loads InfantryMission and clears firstGame.
		Assert.Equal("InfantryMission", Application.loadedLevelName);
		Assert.False(Stats.firstGame);
	}

	[Fact]
	public void A_spaceship_mission_loads_straight_from_the_briefing()
	{
		Boot();
		// DebugMissionUnlock is sent first so that mission 02 can be chosen. Accepting its
		// briefing skips character select.
		Send("DebugMissionUnlock");
		OpenMissionSelect();
		Click("02");
		Engine.Frame(40);
		Send("missionAccepted");
		Assert.Equal("SpaceShipMission", Application.loadedLevelName);
	}

	[Fact]
	public void Unlocking_a_mission_offers_it_for_sale_and_the_unpaid_store_fails_the_purchase()
	{
		Boot();
		OpenMissionSelect();
		Click("SkirmishTab");
		Click("17");
		Assert.Equal("$1.99 USD", Text("Cost"));
		Assert.Equal("Unlock the skirmish Fight for the Ravine.", Text("Description"));
		// The message is sent inside Engine.Invoke. Right away, the unlock dialog closes and an
		// in-progress message appears. Only the next frame reports the failure and resets
		// missionToUnlock to 0.
		Engine.Invoke(() => GameObject.Find("UI Root (3D)").SendMessage("UnlockMissionPurchase"));
		Assert.Equal("Purchase in progress...", Text("Message"));
		Assert.False(Active("UnlockMissionDialog"));
		Engine.Frame();
		Assert.Equal("The purchase failed.", Text("Message"));
		Assert.Equal(0, UI.missionToUnlock);
	}

	[Fact]
	public void A_recorded_purchase_unlocks_at_once_and_on_restore_and_nothing_else_does()
	{
		Boot();
		// With both unlocks cleared and nothing recorded, restore still reports success but
		// unlocks nothing.
		Stats.campaignsUnlocked[0] = false;
		Stats.skirmishModesUnlocked[0] = false;
		Send("OMRestore");
		Assert.Equal("Purchases restored.", Text("Message"));
		Assert.False(Stats.campaignsUnlocked[0]);

		// A recorded campaign product unlocks only campaign 0 on restore and leaves skirmish 0
		// locked.
		BillingStore.RecordPurchaseForTest("com.inc3000ad.lodtactics.lyriuscampaign");
		Send("OMRestore");
		Assert.True(Stats.campaignsUnlocked[0]);
		Assert.False(Stats.skirmishModesUnlocked[0]);

		// Once the skirmish product is recorded, asking to unlock mission 17 unlocks skirmish 0 at
		// once, and the dialog never opens.
		BillingStore.RecordPurchaseForTest("com.inc3000ad.lodtactics.skirmish01");
		UI.missionToUnlock = 17;
		Engine.Invoke(UI.ShowUnlockMissionDialog);
		Assert.True(Stats.skirmishModesUnlocked[0]);
		Assert.False(Active("UnlockMissionDialog"));
	}

	[Fact]
	public void Without_a_store_missions_cannot_be_unlocked_nor_purchases_restored()
	{
		// Reachability is set before Boot so that the store starts out unavailable.
		Application.internetReachability = NetworkReachability.NotReachable;
		Boot();
		UI.missionToUnlock = 4;
		Engine.Invoke(UI.ShowUnlockMissionDialog);
		Assert.Equal("The store is not available, so missions can't be unlocked now.", Text("Message"));
		Send("OMRestore");
		Assert.Equal("Purchases could not be restored.", Text("Message"));
	}

	[Fact]
	public void Options_set_quality_and_controls_and_open_and_close_credits()
	{
		Boot();
		Send("MMOptions");
		Send("OMQuality");
		// The middle quality checkmark starts on. Quality2 sets qualityLevel to 4 and moves the
		// check to the third button.
		Assert.Equal(new[] { false, true, false }, UI.QualityButtonCheckmarks.Select(c => c.enabled));
		Click("Quality2");
		Assert.Equal(4, Globals.qualityLevel);
		Assert.Equal(new[] { false, false, true }, UI.QualityButtonCheckmarks.Select(c => c.enabled));
		// Escape unwinds one level at a time: first the quality window back to options, then
		// options back to the main menu.
		Key("Escape");
		Assert.False(Active("QualityWindow"));
		Assert.Equal("Options-Menu", UI.currentUI);
		Key("Escape");
		Assert.Equal("Main-Menu", UI.currentUI);

		Send("OMControls");
		Send("ControlTouchSelected");
		// The touch choice is saved under the "controls" pref as the enum's integer value, and the
		// controls window closes.
		Assert.Equal((int)ControlTypes.Touchscreen, PlayerPrefs.GetInt("controls"));
		Assert.False(Active("ControlsWindow"));

		Send("OMCredits");
		Assert.True(Active("CreditsDialog"));
		Send("CloseCredits");
		Engine.Frame(40);
		Assert.False(Active("CreditsDialog"));
		Send("OMStats");
		// The stats button only writes a log line here.
		Assert.Contains("Log Social: leaderboard UI would show here", logs);
	}

	[Fact]
	public void Reset_game_asks_then_starts_a_new_save()
	{
		Boot();
		Stats.playerCEP = 5;
		Send("OMResetGame");
		Assert.Equal("Reset Game", Text("Label"));
		// Yes is checked as enabled after 50 frames. Confirming restores the new-save CEP of 200
		// (from 5) and disables Yes at once. The dialog is gone 40 frames later.
		Engine.Frame(50);
		Assert.True(GameObject.Find("Yes").GetComponent<UIButton>().isEnabled);
		Send("ConfirmSelectionYesButton");
		Assert.Equal(200, Stats.playerCEP);
		Assert.False(GameObject.Find("Yes").GetComponent<UIButton>().isEnabled);
		Engine.Frame(40);
		Assert.False(Active("SelectionDialog"));
	}

	[Fact]
	public void Cloud_save_dialog_depends_on_the_network_and_an_existing_record()
	{
		Boot();
		// Offline gives a connection error. Online with no save object asks the player to sign in.
		// Once a save object exists, the dialog says cloud save is already on.
		Application.internetReachability = NetworkReachability.NotReachable;
		Send("OMCloudSave");
		Assert.Equal("Can't connect to the cloud save.", Text("Message"));
		Send("CloseGeneralDialog");
		Assert.False(Active("GeneralDialog"));
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Send("OMCloudSave");
		Assert.Equal("Sign in to keep your save in the cloud?", Text("Description"));
		ParseStatus.Instance.playerSaveParseObject = new Parse.ParseObject("PlayerSaveOther");
		Send("OMCloudSave");
		Assert.Equal("Cloud save is already on.", Text("Message"));
		// An "iapComplete" broadcast on the general message channel shows the purchase-complete
		// text.
		Engine.Invoke(() => Messenger<string>.Broadcast("tctui_general_message", "iapComplete"));
		Assert.Equal("Purchase complete.", Text("Message"));
	}

	[Fact]
	public void Database_screen_opens_and_goes_back_to_the_main_menu()
	{
		Boot();
		// The Header is hidden while the database is shown and comes back after Escape and 40
		// frames.
		Send("MMDatabase");
		Assert.Equal("Database", UI.currentUI);
		Assert.True(Active("Database"));
		Assert.False(Active("Header"));
		Key("Escape");
		Engine.Frame(40);
		Assert.Equal("Main-Menu", UI.currentUI);
		Assert.False(Active("Database"));
		Assert.True(Active("Header"));
	}

	[Fact]
	public void Login_shows_the_servers_error_and_takes_a_known_user()
	{
		Boot();
		Send("MMLogin");
		// Program.Run with "type" fills a named input field.
		Program.Run(new List<string> { "type", "Username", "ada" });
		Program.Run(new List<string> { "type", "Password", "secret" });
		Send("ConfirmLogin");
		Assert.True(Active("GeneralDialog"));
		Assert.Equal("Can't sign in.", Text("Message"));
		// The failed login shows the server's error in the general dialog, and the login dialog is
		// gone after 60 frames.
		Assert.Equal("invalid login parameters", UI.generalDialogErrorText.text);
		Engine.Frame(60);
		Assert.False(Active("LoginDialog"));

		// Saving a _User record with the typed username lets the next ConfirmLogin succeed without
		// retyping the fields. The error text is left empty and the login is logged.
		var user = new Parse.ParseObject("_User");
		user["username"] = "ada";
		user["password"] = "2bb1b87d13acad6621975845e70f331de99e587ba9d7a8235e210fccde5a0411";
		user.SaveAsync();
		Send("CloseGeneralDialog");
		Send("MMLogin");
		Send("ConfirmLogin");
		Assert.Equal("", UI.generalDialogErrorText.text);
		Assert.Contains("Log Logged in as ada", logs);
	}

	[Fact]
	public void Edit_squad_goes_to_character_select_and_back_to_the_main_menu()
	{
		Boot();
		Send("MMEditSquad");
		Assert.Equal("Character-Select", UI.currentUI);
		Send("BackButtonSelected");
		Assert.Equal("Main-Menu", UI.currentUI);
		Assert.False(Active("CharacterSelect"));
	}

	[Fact]
	public void The_demo_shows_its_end_advert_once_mission_four_is_reached()
	{
		// The edition variable is set before Boot. With missions unlocked, opening mission select
		// shows the demo end advert.
		Environment.SetEnvironmentVariable("TCT_EDITION", "demo");
		Boot();
		Send("DebugMissionUnlock");
		OpenMissionSelect();
		Assert.True(Active("DemoEndAd"));
		Assert.Equal("Demo_End_Ad", GameObject.Find("DemoEndAd").GetComponent<UITexture>().mainTexture.name);
		Send("CloseDemoEndAd");
		Assert.False(Active("DemoEndAd"));
	}

	[Fact]
	public void Links_quit_and_the_debug_menu()
	{
		Boot();
		// MMGetLOD opens a web page, which shows up here as a log line.
		Send("MMGetLOD");
		Assert.Contains("Log Application.OpenURL: http://www.studio.example/", logs);
		Send("DebugMenu");
		Assert.True(Active("DebugMenu"));
		Send("DebugAllMissionUnlock");
		// DebugAllMissionUnlock marks missions completed up to at least index 15.
		Assert.True(Stats.playerMissionsCompleted[15]);
		Send("MMQuitGame");
		Assert.Contains("Log Application.Quit", logs);
		// After quitting, every button under MenuMain is disabled.
		Assert.All(GameObject.Find("MenuMain").GetComponentsInChildren<UIButton>(), b => Assert.False(b.isEnabled));
	}
}
