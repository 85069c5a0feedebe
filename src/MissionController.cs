using UnityEngine;

/// The mission select screen. When it has closed it tells the menu, which opens the briefing
/// of a chosen mission, then hides the screen.
public class MissionController : MonoBehaviour
{
	public TCTUIController uiController;

	public void openUI()
	{
		uiController.setCurrentUI("Mission-Select");
		TweenAlpha.Begin(gameObject, 0.5f, 1f);
	}

	public void closeUI()
	{
		TweenAlpha tween = TweenAlpha.Begin(gameObject, 0.5f, 0f);
		tween.eventReceiver = gameObject;
		tween.callWhenFinished = "MissionSelectClosed";
	}

	void MissionSelectClosed()
	{
		uiController.missionSelectClosed();
		uiController.DeactivateMissionSelect();
	}

	/// Brings the listed missions' unlocked and completed marks in line with the save.
	public void enableReqMissions()
	{
		foreach (MissionItem item in GetComponentsInChildren<MissionItem>())
		{
			int index = int.Parse(item.name);
			item.missionUnlocked = Globals.myPlayerStats.playerMissionsUnlocked[index];
			item.missionCompleted = Globals.myPlayerStats.playerMissionsCompleted[index];
			item.setStatus();
		}
	}
}
