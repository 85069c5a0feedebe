/*
 * Tests how Globals boots, saves and merges the player's progress: building the tables, reading
 * settings, creating or keeping the local save, creating and updating the cloud record, choosing
 * between local and cloud saves, granting a cloud CEP bonus, changing quality and signing in to
 * the cloud. Each test starts from GameTest's clean state, sets prefs, environment variables or
 * cloud records, boots the main menu, and then runs frames or broadcasts messages before checking
 * stats, prefs, the log, on-screen labels and the cloud file.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GlobalsTests : GameTest
{
	[Fact]
	public void Boot_builds_tables_reads_settings_and_creates_a_save_when_there_is_none()
	{
		// Set in memory only, which is enough because the prefs stub serves later reads from the
		// same dictionary.
		PlayerPrefs.SetInt("controls", (int)ControlTypes.Touchscreen);
		Boot();
		Assert.Equal(ControlTypes.Touchscreen, Globals.currentControlType);
		Assert.Equal(8, Globals.weaponModels.Count);
		Assert.Equal(350, Globals.ctcCostList[CTCModels.ctcMedic]);
		Assert.Equal(3, Globals.qualityLevel);
		// 200 is the start a default-edition player gets, the same as the Prime row of the theory
		// below.
		Assert.Equal(200, Stats.playerCEP);
		Assert.Contains("<playerCEP>200</playerCEP>", PlayerPrefs.GetString("player", ""));
	}

	[Fact]
	public void Boot_replaces_an_unreadable_save_and_keeps_a_readable_one_with_its_tutorials()
	{
		// Text that is not a save at all: boot has to fall back to a new player's 200 CEP and log
		// a warning.
		Prefs("player", "not a save");
		Boot();
		Assert.Equal(200, Stats.playerCEP);
		Assert.Contains(logs, l => l.StartsWith("Warning Error loading save game"));

		Prefs("player", SaveWith(cep: 640, totalCep: 0, campaignCep: 0));
		var shown = new BetterList<string>();
		shown.Add("tIntro");
		Prefs("tutorial", Storage.SerializeToString(shown));
		// Restart keeps the prefs file but resets the statics, so the second Boot reads the
		// readable save and the tutorial list that were just stored.
		Restart();
		Boot();
		Assert.Equal(640, Stats.playerCEP);
		Assert.True(Globals.tutorialMessagesShown.Contains("tIntro"));
	}

	[Theory]
	[InlineData("tactical", 1000, true, "Tactical Advantage Edition")]
	[InlineData(null, 200, true, "Prime Edition")]
	[InlineData("demo", 200, false, "Demo Edition")]
	public void New_player_gets_the_editions_start(string edition, int cep, bool tutorialUnlocked, string label)
	{
		// The null row clears the variable, which gives the "Prime Edition" start.
		Environment.SetEnvironmentVariable("TCT_EDITION", edition);
		Boot();
		Assert.Equal(label, Text("EditionCredits"));
		Assert.Equal(cep, Stats.playerCEP);
		// Only the tactical edition starts with unlocked weapons, two of them.
		Assert.Equal(edition == "tactical" ? 2 : 0, Stats.unlockedWeapons.Count);
		Assert.Equal(18, Stats.playerMissionsUnlocked.Count);
		Assert.Equal(18, Stats.playerMissionsCompleted.Count);
		Assert.True(Stats.playerMissionsUnlocked[0]);
		// Index 16 is the mission whose unlock the demo row expects to be false and the other
		// editions expect to be true.
		Assert.Equal(tutorialUnlocked, Stats.playerMissionsUnlocked[16]);
		Assert.True(Stats.campaignsUnlocked[0] && Stats.skirmishModesUnlocked[0]);
		Assert.Equal(new[] { "Crater", "Mash", "Roach", "Thumper" }, Stats.playerCharacters.Select(c => c.unitName));
	}

	[Fact]
	public void Save_after_a_failed_lookup_creates_the_record_then_updates_it()
	{
		// A player ID with no cloud record, so the lookup fails and the save that follows creates
		// the record.
		Prefs("playerID", "42");
		Boot();
		Engine.Frame();
		// Reads the text between "<playerCEP>" and the next "<" in the stored XML, which is "200"
		// for a new player.
		Assert.Equal("200", Cloud("42").Get<string>("playerStats").Split("<playerCEP>")[1].Split('<')[0]);
		Stats.playerCEP = 333;
		Stats.totalCEPEarnedAndBought = 500;
		Broadcast("globals_save_player");
		Assert.Equal(500, Cloud("42").Get<int>("cepTotalEarned"));
		Assert.Contains("<playerCEP>333</playerCEP>", PlayerPrefs.GetString("player", ""));
		// Still a single record, so the second save updated the existing one instead of adding
		// another.
		Assert.Equal(1, CloudCount);
	}

	[Fact]
	public void Save_without_a_known_record_looks_it_up_before_creating_or_updating()
	{
		Boot();
		// Set directly without prefs, so no record is known and the save has to look one up first.
		Globals.playerID = "77";
		Broadcast("globals_save_player");
		Assert.NotNull(Cloud("77"));
		// Forgetting the cached object makes the next save look the record up again; a count of 1
		// afterwards shows it found and updated the record instead of creating a second.
		ParseStatus.Instance.playerSaveParseObject = null;
		Stats.totalCampaignCEPEarned = 90;
		Broadcast("globals_save_player");
		Assert.Equal(1, CloudCount);
		Assert.Equal(90, Cloud("77").Get<int>("cepCampaignScore"));
	}

	/// Player "5" has a local save and a cloud save; the game boots.
	static void LocalAndCloud(string local, string cloud, int? cepBonus = null)
	{
		Prefs("playerID", "5");
		Prefs("player", local);
		CloudRecord("5", cloud, cepBonus);
		Boot();
	}

	[Fact]
	public void A_better_cloud_save_replaces_a_fresh_local_one()
	{
		// A local save with all zeros counts as fresh, so the cloud save with 900 CEP replaces it
		// without asking.
		LocalAndCloud(SaveWith(cep: 0, totalCep: 0, campaignCep: 0), SaveWith(cep: 900, totalCep: 1200, campaignCep: 300));
		Engine.Frame();
		Assert.Equal(900, Stats.playerCEP);
		Assert.Contains("<playerCEP>900</playerCEP>", PlayerPrefs.GetString("player", ""));
	}

	[Fact]
	public void A_better_cloud_save_over_a_played_one_asks_and_applies_only_when_confirmed()
	{
		// The local save has progress (total 400, campaign 100), so the better cloud save only
		// raises a dialog and the 300 CEP stays until the player says yes.
		LocalAndCloud(SaveWith(cep: 300, totalCep: 400, campaignCep: 100), SaveWith(cep: 900, totalCep: 1200, campaignCep: 300));
		Engine.Frame(40);
		Assert.Equal(300, Stats.playerCEP);
		Assert.Equal("Load Cloud Save", Text("Label"));
		Send("ConfirmSelectionYesButton");
		Assert.Equal(900, Stats.playerCEP);
	}

	[Fact]
	public void A_local_save_as_good_as_the_cloud_one_stays()
	{
		// Both totals are 1200, so the local save is kept even though the cloud has more CEP (900
		// against 300) and more campaign CEP (300 against 100).
		LocalAndCloud(SaveWith(cep: 300, totalCep: 1200, campaignCep: 100), SaveWith(cep: 900, totalCep: 1200, campaignCep: 300));
		Engine.Frame(40);
		Assert.Equal(300, Stats.playerCEP);
		Assert.Contains("Log Local save is newer or equal to cloud save", logs);
		Assert.False(Active("SelectionDialog"));
	}

	[Fact]
	public void A_cloud_cep_bonus_is_granted_once_and_cleared_on_the_server()
	{
		// The cloud save holds zeros and is not loaded; only its bonus counts, so 300 local CEP
		// plus 50 gives 350, and setting the bonus to 0 on the server keeps a later boot from
		// granting it again.
		LocalAndCloud(SaveWith(cep: 300, totalCep: 1200, campaignCep: 100), SaveWith(cep: 0, totalCep: 0, campaignCep: 0), cepBonus: 50);
		Engine.Frame();
		Assert.Equal(350, Stats.playerCEP);
		Assert.Equal("You have been awarded bonus CEP!", Text("Message"));
		Assert.Equal(0, Cloud("5").Get<int>("cepBonus"));
	}

	[Fact]
	public void Quality_takes_a_level_the_engine_has_and_refuses_one_it_has_not()
	{
		Boot();
		// QualitySettings has six names, so 5 is the highest valid level and 6 is refused: the
		// level stays 5 and a warning is logged.
		Engine.Invoke(() => Messenger<int, bool>.Broadcast("globals_set_quality", 5, true));
		Assert.Equal(5, QualitySettings.GetQualityLevel());
		Assert.Equal(5, PlayerPrefs.GetInt("quality"));
		Engine.Invoke(() => Messenger<int, bool>.Broadcast("globals_set_quality", 6, true));
		Assert.Equal(5, Globals.qualityLevel);
		Assert.Contains("Warning Quality level 6 not available", logs);
	}

	[Fact]
	public void Cloud_sign_in_finds_or_creates_the_save_and_says_so()
	{
		// The value is the account ID and the name separated by a colon, as the checks on the
		// record's name and the saved playerID below show.
		System.Environment.SetEnvironmentVariable("TCT_FACEBOOK_ACCOUNT", "1001:Ada");
		Boot();
		Send("OMCloudSave");
		Send("ConfirmSelectionYesButton");
		Engine.Frame();
		Assert.Equal("Connected to the cloud save.", Text("Message"));
		Assert.Equal("Ada", Cloud("1001").Get<string>("name"));
		Assert.Equal("1001", PlayerPrefs.GetString("playerID", ""));
	}

	[Fact]
	public void A_failed_cloud_sign_in_says_it_cannot_connect()
	{
		Boot();
		// The constructor cleared TCT_FACEBOOK_ACCOUNT, so this login has no account to use and
		// fails.
		Broadcast("globals_facebook_login");
		Assert.Equal("Can't connect to the cloud save.", Text("Message"));
		Assert.Null(ParseStatus.Instance.playerSaveParseObject);
	}
}

