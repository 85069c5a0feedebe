/*
 * Listens for the show and hide events only while enabled, fills and labels the buttons from a
 * package's order list, and keeps a public static flag telling whether the menu is up.
 */
using UnityEngine;

/// The order menu: one button a slot of the package it is shown; a pressed button broadcasts
/// "unitcontrol_menu_order" with its order and slot.
public class HUDContextMenu : MonoBehaviour
{
	public static bool contextMenuShowing;
	public GameObject[] buttons;
	/// <summary>
	/// Kept from the last Show so a press can map its button back to an order; Hide leaves it
	/// unchanged.
	/// </summary>
	UnitOrderTypes[] actions = new UnitOrderTypes[0];

	void Awake()
	{
		contextMenuShowing = false;
		foreach (GameObject button in buttons) UIEventListener.Get(button).onClick += ButtonPressed;
	}

	void OnEnable()
	{
		Messenger<ContextPackage>.AddListener("hudcontext_show", Show);
		Messenger.AddListener("hudcontext_hide", Hide);
		Messenger.AddListener("hudsubcontext_hide", Hide);
	}

	void OnDisable()
	{
		Messenger<ContextPackage>.RemoveListener("hudcontext_show", Show);
		Messenger.RemoveListener("hudcontext_hide", Hide);
		Messenger.RemoveListener("hudsubcontext_hide", Hide);
	}

	void Show(ContextPackage package)
	{
		actions = package.ButtonActions;
		for (int i = 0; i < buttons.Length; i++)
		{
			// Slots past the end of the package's list, or holding None, hide their button: three
			// orders on five buttons leave buttons 3 and 4 hidden.
			bool used = i < actions.Length && actions[i] != UnitOrderTypes.None;
			buttons[i].SetActive(used);
			if (used) buttons[i].GetComponent<UILabel>().text = actions[i].ToString();
		}
		contextMenuShowing = true;
	}

	void Hide()
	{
		foreach (GameObject button in buttons) button.SetActive(false);
		contextMenuShowing = false;
	}

	void ButtonPressed(GameObject button)
	{
		int index = System.Array.IndexOf(buttons, button);
		Messenger<UnitOrderTypes, int>.Broadcast("unitcontrol_menu_order", actions[index], index);
	}
}
