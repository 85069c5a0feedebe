/*
 * Base for the game's tests: the constructor points prefs and the cloud store at files in a fresh
 * temporary directory, sends the log to a list and calls Restart to reset the engine and the
 * game's statics, and Dispose checks that the engine caught no exceptions before deleting that
 * directory. Tests then Boot the main menu and drive the game by name through Program.Send,
 * Program.Run and messenger broadcasts, reading results back from game objects, prefs and the
 * cloud file. Environment variables and statics are shared by the whole process, which is why the
 * assembly turns off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Parse;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Each test starts the game afresh: its own prefs and cloud files, a reset engine and statics.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets its own directory and its own
	/// prefs and cloud files.
	/// </summary>
	protected readonly string dir = Directory.CreateTempSubdirectory("tct").FullName;
	/// <summary>
	/// Each entry is the log type followed by the text, such as "Warning Error loading save game".
	/// </summary>
	protected readonly List<string> logs = new List<string>();

	protected GameTest()
	{
		// Must come before Restart and Boot: the PlayerPrefs stub reloads whenever the TCT_PREFS
		// path changes, so a new path starts every test from an empty or absent prefs file.
		Environment.SetEnvironmentVariable("TCT_PREFS", Path.Combine(dir, "prefs.json"));
		Environment.SetEnvironmentVariable("TCT_CLOUD_STORE", Path.Combine(dir, "cloud.json"));
		// Cleared because environment variables outlive a test, and a value set by one test would
		// otherwise reach the next.
		Environment.SetEnvironmentVariable("TCT_FACEBOOK_ACCOUNT", null);
		Environment.SetEnvironmentVariable("TCT_EDITION", null);
		Debug.sink = (type, text) => logs.Add(type + " " + text);
		Restart();
	}

	/// As if the game were quit and started again on the same device.
	protected static void Restart()
	{
		Engine.Reset();
		// These flags are non-public statics of Globals, so reflection is the only way to set them
		// back to true.
		foreach (string name in new[] { "firstLoad", "attemptToRetriveSaveFromOnline" })
			typeof(Globals).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
		Globals.myPlayerStats = null;
		Globals.currentMission = null;
		ParseStatus.Instance.playerSaveParseObject = null;
		// Restart leaves the prefs and cloud files alone, so a following Boot reads what the
		// previous run saved.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		QualitySettings.SetQualityLevel(3, true);
		BillingStore.ClearPurchaseHistory();
		Scenes.Register();
	}

	public void Dispose()
	{
		// Any exception the engine caught during the test fails it here, even when every assertion
		// in the test passed.
		Assert.Empty(Engine.Exceptions);
		Directory.Delete(dir, true);
	}

	protected static void Boot()
	{
		Engine.LoadScene("MainMenu");
		Engine.Frame();
	}

	protected static TCTUIController UI { get { return GameObject.Find("UI Root (3D)").GetComponent<TCTUIController>(); } }
	protected static PlayerStats Stats { get { return Globals.myPlayerStats; } }
	protected static void Send(string method, object arg = null) { Program.Send("UI Root (3D)", method, arg); }
	protected static void Key(string name) { Program.Run(new List<string> { "key", name }); }
	protected static void Click(string name) { Program.Send(name, "OnClick", null); }
	protected static bool Active(string name) { return GameObject.Find(name) != null; }
	protected static string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }
	protected static void Broadcast(string message) { Engine.Invoke(() => Messenger.Broadcast(message)); }

	/// <summary>
	/// Saved at once so that the value is on disk as well as in memory.
	/// </summary>
	protected static void Prefs(string key, string value) { PlayerPrefs.SetString(key, value); PlayerPrefs.Save(); }

	/// A save as the game writes it, made from a new player's stats.
	protected static string SaveWith(int cep, int totalCep, int campaignCep)
	{
		var stats = new PlayerStats { playerCEP = cep, totalCEPEarnedAndBought = totalCep, totalCampaignCEPEarned = campaignCep };
		// Eighteen missions with only the first unlocked and none completed, plus one unlocked
		// skirmish mode, giving the same list sizes as a new player's stats.
		for (int i = 0; i < 18; i++) { stats.playerMissionsUnlocked.Add(i == 0); stats.playerMissionsCompleted.Add(false); }
		stats.skirmishModesUnlocked.Add(true);
		return Storage.SerializeToString(stats);
	}

	protected static void CloudRecord(string playerId, string stats, int? cepBonus = null)
	{
		var record = new ParseObject("PlayerSaveOther");
		record["playerID"] = playerId;
		record["playerStats"] = stats;
		if (cepBonus.HasValue) record["cepBonus"] = cepBonus.Value;
		// Returns without waiting, so tests call it before Boot, which is when the game looks the
		// record up.
		record.SaveAsync();
	}

	protected static ParseObject Cloud(string playerId)
	{
		var first = ParseObject.GetQuery("PlayerSaveOther").WhereEqualTo("playerID", playerId).FirstAsync();
		// A faulted query, for example when no record has that player ID, gives null instead of
		// throwing.
		return first.IsFaulted ? null : first.Result;
	}

	/// <summary>
	/// Counts the entries of the top-level JSON array in cloud.json, that is, the number of records
	/// stored in the cloud.
	/// </summary>
	protected int CloudCount { get { return System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(dir, "cloud.json"))).RootElement.GetArrayLength(); } }
}
