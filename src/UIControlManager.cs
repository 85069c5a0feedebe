using UnityEngine;

/// Turns the buttons of a dialog on and off.
public class UIControlManager : MonoBehaviour
{
	public void enableControls() { SetButtons(true); }

	public void disableControls() { SetButtons(false); }

	void SetButtons(bool state)
	{
		foreach (UIButton button in GetComponentsInChildren<UIButton>()) button.isEnabled = state;
	}
}
