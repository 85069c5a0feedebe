using UnityEngine;

/// One mission in the mission select grid. Clicking an unlocked one makes it the current
/// mission and opens its briefing; a locked one is offered for sale.
public class MissionItem : MonoBehaviour
{
	public Mission myMission;
	public bool missionUnlocked;
	public bool missionCompleted;
	public UISprite MissionSprite;
	public GameObject MissionControl;
	public GameObject lockedIcon;
	public GameObject completedIcon;

	public void setStatus()
	{
		lockedIcon.SetActive(!missionUnlocked);
		completedIcon.SetActive(missionCompleted);
	}

	void OnClick()
	{
		MissionController missionController = MissionControl.GetComponent<MissionController>();
		if (missionUnlocked)
		{
			Globals.currentMission = myMission;
			missionController.uiController.setCurrentUI("Mission-Briefing");
			missionController.closeUI();
		}
		else
		{
			missionController.uiController.missionToUnlock = myMission.missionNumber;
			missionController.uiController.ShowUnlockMissionDialog();
		}
	}
}
