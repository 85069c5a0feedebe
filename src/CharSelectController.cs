/*
 * Holds the data the character select screen works from, filled by the populate methods, and opens
 * or closes the screen. Opening activates it, reports the current UI and lists the squad; closing
 * deactivates it and tells the UI controller.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// The character select screen: the squad, and the weapons, items and CTCs they can be given.
public class CharSelectController : MonoBehaviour
{
	public TCTUIController uiController;
	public UILabel squadLabel;
	public BetterList<WeaponStats> weaponData;
	public Dictionary<CTCModels, int> ctcData;
	public ItemStats[] itemData;

	public void populateWeaponData(BetterList<WeaponStats> weapons) { weaponData = weapons; }

	public void PopulateCTCData() { ctcData = Globals.ctcCostList; }

	public void popItemData(ItemStats[] items) { itemData = items; }

	public void openCharacterSelect()
	{
		NGUITools.SetActive(gameObject, true);
		uiController.setCurrentUI("Character-Select");
		// Needs Globals.myPlayerStats to be set; the squad names are joined with commas.
		squadLabel.text = string.Join(", ", Globals.myPlayerStats.playerCharacters.Select(c => c.unitName));
	}

	public void closeCharacterSelect()
	{
		NGUITools.SetActive(gameObject, false);
		uiController.characterSelectClosed();
	}
}
