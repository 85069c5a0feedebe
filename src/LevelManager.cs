/*
 * Awake copies the inspector settings into statics and resets the per-mission flags; Start lists
 * the player's units and counts living infantry. The resupply event starts a countdown that Update
 * runs down, after which one player unit gets a Resupplied message.
 */
using UnityEngine;

/// The mission scene's settings and state, for the scripts that read them as statics.
public class LevelManager : MonoBehaviour
{
	public MissionTypes missionType;
	public bool indoorLevel;
	public float resupplyTime = 5f;

	public static MissionTypes currentMissionType;
	public static BetterList<GameObject> currentPlayerUnits = new BetterList<GameObject>();
	public static bool isIndoorLevel;
	public static bool gameOver;
	public static bool resupplyInProgress;
	public static int bioHumans;

	float resupplyTimer;

	void Awake()
	{
		currentMissionType = missionType;
		isIndoorLevel = indoorLevel;
		gameOver = false;
		resupplyInProgress = false;
		// A new list each Awake, so units of an earlier mission scene are not carried over.
		currentPlayerUnits = new BetterList<GameObject>();
	}

	void Start()
	{
		bioHumans = 0;
		foreach (GameObject unit in GameObject.FindGameObjectsWithTag("unit"))
		{
			BaseManager manager = unit.GetComponent<BaseManager>();
			if (manager == null || manager.thisUnitStats.unitOwner != UnitOwnerTypes.Player) continue;
			currentPlayerUnits.Add(unit);
			if (manager.thisUnitStats.unitType == UnitTypes.Infantry && manager.NotDeadYet()) bioHumans++;
		}
	}

	void OnEnable() { Messenger.AddListener("level_resupply_shuttle", ResupplyShuttle); }

	void OnDisable() { Messenger.RemoveListener("level_resupply_shuttle", ResupplyShuttle); }

	/// Sends the shuttle, paid for with one of the player's resupplies; it arrives after resupplyTime.
	void ResupplyShuttle()
	{
		// A call while a shuttle is on its way does nothing and spends nothing.
		if (resupplyInProgress) return;
		resupplyInProgress = true;
		Globals.myPlayerStats.shipResupplies--;
		resupplyTimer = resupplyTime;
		Debug.Log("Resupply shuttle on its way");
	}

	void Update()
	{
		if (!resupplyInProgress) return;
		resupplyTimer -= Time.deltaTime;
		// With resupplyTime 5 and 0.02 s frames, the shuttle arrives after about 250 frames.
		if (resupplyTimer > 0) return;
		resupplyInProgress = false;
		// Only the unit listed first in Start is told; ShipManager has a Resupplied handler.
		currentPlayerUnits[0].SendMessage("Resupplied", SendMessageOptions.DontRequireReceiver);
		Debug.Log("Resupply shuttle arrived");
	}
}
