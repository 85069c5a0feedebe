/*
 * Listens while enabled for HUD events on the Messenger and opens or fills the matching window;
 * other scripts call its public methods for the shield and blaster gauges. The blaster gauge
 * climbs back from 0 to 100% in Update after RechargeBlaster empties it. The buy dialog keeps the
 * package it was last shown with, so the Yes handler knows what to charge.
 */
using UnityEngine;

/// The mission HUD: messages, tutorials, the options window, the order preview, unit info,
/// the buy dialog, the selection marker, and the ship's shield and blaster gauges.
public class HUDManager : MonoBehaviour
{
	public UnitControlManager unitControlManager;
	public GameObject messageWindow;
	public UILabel messageTitle;
	public UILabel messageText;
	public GameObject tutorialWindow;
	public UILabel tutorialText;
	public GameObject optionsWindow;
	public GameObject defaultActionMarker;
	public UILabel defaultActionLabel;
	public GameObject selectionInfoWindow;
	public UILabel selectionInfoText;
	public GameObject selectionDialog;
	public UILabel selectionDialogTitle;
	public UILabel selectionDialogText;
	public UILabel selectionDialogCost;
	public GameObject selectionDialogYesButton;
	public GameObject selectionDialogNoButton;
	public GameObject selectionHighlight;
	public UILabel shieldQuantityLabel;
	public UILabel shieldLevelLabel;
	public UILabel blasterLabel;
	/// <summary>
	/// Starts full, so Update does nothing until RechargeBlaster sets it to 0.
	/// </summary>
	float blasterCharge = 1f;
	SelectionDialogPanelPackage selectionDialogPackage;

	void Awake()
	{
		// Hooked in Awake, not OnEnable, so each handler is added once and stays while the HUD is
		// disabled.
		UIEventListener.Get(selectionDialogYesButton).onClick += SelectionDialogYes;
		UIEventListener.Get(selectionDialogNoButton).onClick += SelectionDialogNo;
	}

	void OnEnable()
	{
		Messenger<string, string>.AddListener("hud_message", ShowMessage);
		Messenger<string>.AddListener("hud_tutorial", ShowTutorial);
		Messenger.AddListener("hud_options", ShowOptions);
		Messenger<UnitOrderTypes, Vector3>.AddListener("hud_default_action", ShowDefaultAction);
		Messenger.AddListener("hud_default_action_hide", HideDefaultAction);
		Messenger<Transform>.AddListener("hud_selection_info", ShowSelectionInfo);
		Messenger<SelectionDialogPanelPackage>.AddListener("hud_selection_dialog_show", ShowSelectionDialog);
		Messenger<SelectionHighlightPackage>.AddListener("selection_highlight", SelectionHighlight);
	}

	void OnDisable()
	{
		Messenger<string, string>.RemoveListener("hud_message", ShowMessage);
		Messenger<string>.RemoveListener("hud_tutorial", ShowTutorial);
		Messenger.RemoveListener("hud_options", ShowOptions);
		Messenger<UnitOrderTypes, Vector3>.RemoveListener("hud_default_action", ShowDefaultAction);
		Messenger.RemoveListener("hud_default_action_hide", HideDefaultAction);
		Messenger<Transform>.RemoveListener("hud_selection_info", ShowSelectionInfo);
		Messenger<SelectionDialogPanelPackage>.RemoveListener("hud_selection_dialog_show", ShowSelectionDialog);
		Messenger<SelectionHighlightPackage>.RemoveListener("selection_highlight", SelectionHighlight);
	}

	void Update()
	{
		if (blasterCharge >= 1f) return;
		// Fills linearly over the cool-down limit in seconds: with a 4-second limit and 0.5 s
		// frames it gains 0.125 a frame and is full after 8 frames; Min stops it at exactly 1.
		blasterCharge = System.Math.Min(1f, blasterCharge + Time.deltaTime / unitControlManager.BlasterCoolDownTimerLimit);
		// Truncated, not rounded, so 0.999 shows 99%.
		blasterLabel.text = (int)(blasterCharge * 100) + "%";
	}

	public void UpdateShieldQuantity(int quantity) { shieldQuantityLabel.text = quantity.ToString(); }

	/// <summary>
	/// Takes a 0-1 fraction; Math.Round rounds halves to even, so 0.125 shows 12% and 0.456 shows
	/// 46%.
	/// </summary>
	public void UpdateShieldLevel(float level) { shieldLevelLabel.text = (int)System.Math.Round(level * 100) + "%"; }

	public void RechargeBlaster()
	{
		blasterCharge = 0f;
		blasterLabel.text = "0%";
	}

	void ShowMessage(string title, string text)
	{
		// An empty title stays empty instead of being looked up; the body text is always
		// localized.
		messageTitle.text = title == string.Empty ? string.Empty : Localization.Localize(title);
		messageText.text = Localization.Localize(text);
		messageWindow.SetActive(true);
	}

	/// Each tutorial shows once; the ones shown are kept with the save.
	void ShowTutorial(string key)
	{
		if (Globals.tutorialMessagesShown.Contains(key)) return;
		// Recorded before the window opens, so the key counts as shown even if the window is
		// closed unread.
		Globals.tutorialMessagesShown.Add(key);
		tutorialText.text = Localization.Localize(key);
		tutorialWindow.SetActive(true);
	}

	void ShowOptions() { optionsWindow.SetActive(true); }

	void ShowDefaultAction(UnitOrderTypes order, Vector3 position)
	{
		defaultActionMarker.transform.position = position;
		defaultActionLabel.text = order.ToString();
		defaultActionMarker.SetActive(true);
	}

	void HideDefaultAction() { defaultActionMarker.SetActive(false); }

	void ShowSelectionInfo(Transform unit)
	{
		UnitStats stats = unit.GetComponent<BaseManager>().thisUnitStats;
		// One line of name, type and hit points, e.g. "Alpha Infantry HP 7/10".
		selectionInfoText.text = stats.unitName + " " + stats.unitType + " HP " + stats.HitPoints + "/" + stats.MaxHitPoints;
		selectionInfoWindow.SetActive(true);
	}

	void ShowSelectionDialog(SelectionDialogPanelPackage package)
	{
		selectionDialogTitle.text = Localization.Localize(package.title);
		selectionDialogText.text = Localization.Localize(package.description);
		// The cost is a plain number with a fixed CEP suffix, not localized.
		selectionDialogCost.text = package.cepAmount + " CEP";
		selectionDialogPackage = package;
		selectionDialog.SetActive(true);
	}

	/// Yes to a resupply: paid in CEP, added to the player's resupplies, the shuttle called and the
	/// player saved; without the CEP nothing is spent. Either way the dialog closes.
	void SelectionDialogYes(GameObject button)
	{
		// Only BuyResupply has a Yes action; in any other mode Yes just closes the dialog.
		if (selectionDialogPackage.panelMode == SelectionDialogPanelMode.BuyResupply)
		{
			// Exactly enough is accepted: 50 CEP buys a 50-CEP resupply and leaves 0.
			if (Globals.myPlayerStats.playerCEP >= selectionDialogPackage.cepAmount)
			{
				Globals.myPlayerStats.playerCEP -= selectionDialogPackage.cepAmount;
				Globals.myPlayerStats.shipResupplies++;
				// LevelManager's listener for this event sends the shuttle and takes one resupply
				// for it, unless a shuttle is already on its way.
				Messenger.Broadcast("level_resupply_shuttle");
				Messenger.Broadcast("globals_save_player");
			}
			else ShowMessage("titleResupply", "notEnoughCEP");
		}
		selectionDialog.SetActive(false);
	}

	void SelectionDialogNo(GameObject button) { selectionDialog.SetActive(false); }

	void SelectionHighlight(SelectionHighlightPackage package)
	{
		// Moved only when showing, so hiding leaves the marker where it was.
		if (package.showHighlight) selectionHighlight.transform.position = package.position;
		selectionHighlight.SetActive(package.showHighlight);
	}
}
