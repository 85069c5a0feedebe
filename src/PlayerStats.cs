/*
 * Every field is public with an initial value, so XmlSerializer writes each one and a new save
 * starts with empty lists and firstGame set.
 */
using System.Collections.Generic;

/// The player's save; Storage writes and reads it as XML.
public class PlayerStats
{
	public float gameVersion;
	public int playerCEP;
	public List<WeaponModels> unlockedWeapons = new List<WeaponModels>();
	public List<ItemModels> unlockedItems = new List<ItemModels>();
	public bool[] campaignsUnlocked = new bool[1];
	public bool[] completedCampaigns = new bool[1];
	/// <summary>
	/// Indexed by the number in a MissionItem's object name, as MissionController reads it.
	/// </summary>
	public List<bool> playerMissionsUnlocked = new List<bool>();
	public List<bool> playerMissionsCompleted = new List<bool>();
	public List<bool> skirmishModesUnlocked = new List<bool>();
	public List<UnitStats> playerCharacters = new List<UnitStats>();
	public int totalCEPEarnedAndBought;
	public int totalCampaignCEPEarned;
	public int totalSkirmishCEPEarned;
	public int difficultyLevel;
	public bool firstGame = true;
	public int shipResupplies;
}
