using UnityEngine;

/// The briefing's objectives window: open while active, one or two objective columns.
public class MissionBriefingController : MonoBehaviour
{
	public bool uiOpen;
	public GameObject secondaryColumn;

	void OnEnable() { uiOpen = true; }

	void OnDisable() { uiOpen = false; }

	public void SetLayoutSingle(bool single) { secondaryColumn.SetActive(!single); }
}
