using UnityEngine;

/// A squad member's portrait: a click selects the unit; it shows whether the unit is selected.
public class HUDCharacterSelector : MonoBehaviour
{
	public Transform unitTransform;
	public UnitControlManager unitControlManager;
	public GameObject selectedMarker;
	string eventName;

	void Start()
	{
		eventName = "portrait_select_" + unitTransform.GetComponent<BaseManager>().thisUnitStats.unitName;
		Messenger<bool>.AddListener(eventName, ShowSelected);
	}

	void OnDestroy()
	{
		if (eventName != null) Messenger<bool>.RemoveListener(eventName, ShowSelected);
	}

	void OnClick() { unitControlManager.UnitPortraitSelected(this); }

	void ShowSelected(bool isSelected) { selectedMarker.SetActive(isSelected); }
}
