/*
 * Holds game-wide settings and the player's save as static state. The first Globals instance to
 * wake up sets this state once and is kept across scene loads. Awake copies inspector values into
 * statics and builds lookup dictionaries from parallel key and value arrays. It then loads the
 * save from PlayerPrefs and, when online with a stored player ID, asks Parse for a cloud save.
 * LoadPlayer reconciles a loaded save with the one in memory, CreateNewPlayer builds a default
 * save with a starting squad, and SavePlayer writes PlayerPrefs and then updates or creates the
 * Parse record held by ParseStatus. Other code triggers creation, saving, quality changes,
 * overwriting and Facebook login through the Messenger events registered in OnEnable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Parse;
using System.Linq;

public class Globals : MonoBehaviour {
	
	/// <summary>
	/// Copied to the static currentGameVersion on first Awake; it is stamped into new saves and
	/// sent to Parse as a string on every cloud write.
	/// </summary>
	public float gameVersion;
	public static float currentGameVersion;
	public bool unitDebug;
	public bool allowEnemyControl;
	public bool usingRAIN = true;
	public bool debugMode;
	public AndroidPlatform currentAndroidPlatform;
	
	/// <summary>
	/// Edition flags are copied to statics, but CreateNewPlayer reads these instance fields
	/// directly. Its starting-CEP branch checks tactical advantage, then prime, then demo, so only
	/// the first true flag grants starting CEP.
	/// </summary>
	public bool tacticalAdvantageEdition;
	public bool primeEdition;
	public bool demoEdition;

	/// <summary>
	/// Becomes the static missions array. Its length decides how many unlocked and completed
	/// entries a new save gets. CreateNewPlayer sets entry 16 for non-demo builds, so those builds
	/// need at least 17 missions.
	/// </summary>
	public Mission[] availableMissions;
	public static Mission currentMission;
	public static bool MissionOver = false;
	public static bool pauseOrdersMode;
	
	public static int deviceQualityLevel;
	public static int qualityLevel;
	public static int memoryLevel;
	public static bool qualitySettingsChangedManually;
	public static bool voiceChatterEnabled;
	
	public static bool tacticalAdvantage;
	public static bool primeVersion;
	public static bool demo;
	
	public static int attackToHit;
	public static float grenadeThrowingRange;
	
	public static int basePointsRequiredToLevelUpMelee;
	public static int basePointsRequiredToLevelUpRanged;
	
	public static bool unitDebugMode;
	public static bool enemyControlEnabled;
	public static bool usingRAINAI;
	public static bool gameDebugMode;
	public static int layerObstacleAvoidance;
	public static int layerPlayerUnit;
	public static int layerEnemyUnit;
	public static int layerUI;
	public static int layerHexes;
	public static int layerWall;
	public static int layerWeaponBlocker;
	public static int layerCover;
	public static int layerItem;
	public static int layerSensor;
	public static int layerWalkable;
	public static int layerT4M;
	public static int defaultMeleeDamage;
	public static int passengerDamage;
	public static int headshotDamage;
	public static int lootDropChanceCrate;
	public static float headshotChance;
	public static AudioClip meleeHitAudioClip;
	public AudioClip defaultMeleeHitAudio;
	
	public static string playerID;
	public static string playerNickname;
	public static bool smallScreenDevice;
	
	/// <summary>
	/// Paired by index with weaponObjects in Awake, so weaponObjects must be at least as long as
	/// weaponKeys. A repeated key makes Dictionary.Add throw and stops the rest of Awake.
	/// </summary>
	public WeaponModels[] weaponKeys;
	public GameObject[] weaponObjects;

	public ItemModels[] itemKeys;
	public GameObject[] itemObjects;

	/// <summary>
	/// Paired by index with CTCCosts into ctcCostList; the same length and no-duplicate rules as
	/// the weapon arrays apply.
	/// </summary>
	public CTCModels[] CTCKeys;
	public int[] CTCCosts;
	
	public static int unlockItemSlotCost;
	public static int reviveCEPCost;
	public static int resupplyCEPCost;
	public static int secondaryObjectiveCEPBonus;
	
	public static Dictionary<WeaponModels, GameObject> weaponModels;
	public static Dictionary<ItemModels, GameObject> itemModels;
	public static Dictionary<CTCModels, int> ctcCostList;
	
	public static BetterList<Cover> coverList;

	public static Languages currentLanguage;
	
	public static PlayerStats myPlayerStats;
	
	public static float[] difficultyHPModifier;
	public static BetterList<string> tutorialMessagesShown;
	
	public static ControlTypes currentControlType;
	public static string playerOwnerAspect = "playersquad";
	public static string aiOwnerAspect = "enemysoldier";
	public static Color playerRenderBehindColor = Color.green;
	public static Color enemyRenderBehindColor = Color.red;
	public static Color noOwnerRenderBehindColor = Color.white;

	public static CMLGameKeys stateKeys;
	public static CMLGameKeys missionEventKeys;
	public static CMLGameKeys objectiveKeys;

	public static Mission[] missions;
	
	public static int[] voiceChatterConfirmationLines;
	public static int[] voiceChatterMovingLines;
	public static int[] voiceChatterAttackingLines;
	public static int[] voiceChatterEnemySpottedLines;
	public static int[] voiceChatterMedicLines;
	
	public static string facebookAccessToken;
	
	/// <summary>
	/// Static, so only the first Globals to run Awake does the one-time setup. Any later instance
	/// only resets the game keys and cover list at the end of Awake.
	/// </summary>
	private static bool firstLoad = true;

	/// <summary>
	/// Filled from the cloud record's "cepBonus" field in FindOnlineSave. LoadPlayer adds it to
	/// playerCEP only when it is greater than zero; otherwise it keeps whatever value it last held.
	/// </summary>
	private int cepBonus;
	
	/// <summary>
	/// Parse class name used both to query for an existing save and to create a new one; it is set
	/// once in Awake.
	/// </summary>
	private static string parseSaveClassName;
	
	/// <summary>
	/// Keeps the last save deserialized by LoadPlayer, even when it was not adopted, so
	/// OverwriteLocalStats can switch to it after the user chooses.
	/// </summary>
	private PlayerStats tempLoadedPlayerStats;
	private static bool attemptToRetriveSaveFromOnline = true;
	/// <summary>
	/// Set when FindOnlineSave's query faults. The next SavePlayer then creates a new Parse record
	/// straight away instead of querying again, and clears the flag.
	/// </summary>
	private bool alreadyCheckForCloudSave;
	
	private void Awake () {
		if(firstLoad) 
		{
			// Cleared before anything else so that a later Globals in a reloaded scene skips this
			// whole block.
			firstLoad = false;
			gameObject.name = "Globals";
			currentLanguage = Languages.englishUS;
			if(Localization.instance != null)
			{
				Localization.instance.currentLanguage = currentLanguage.ToString();
			}
			// Keeps this object alive across scene loads, so its message listeners and
			// Inspector-assigned references remain in place.
			DontDestroyOnLoad(gameObject);
		
			Application.targetFrameRate = 60;

			parseSaveClassName = "PlayerSaveOther";
			
			currentGameVersion = gameVersion;
			
			tacticalAdvantage = tacticalAdvantageEdition;
			primeVersion = primeEdition;
			demo = demoEdition;
			
			attackToHit = 8;
			grenadeThrowingRange = 15f;
			defaultMeleeDamage = 3;
			passengerDamage = 10000000;
			headshotDamage = 1000000;
			headshotChance = 0.15f;
			unlockItemSlotCost = 100;
			reviveCEPCost = 50;
			resupplyCEPCost = 500;
			secondaryObjectiveCEPBonus = 100;
			unitDebugMode = unitDebug;
			usingRAINAI = usingRAIN;
			gameDebugMode = debugMode;
			enemyControlEnabled = allowEnemyControl;
			pauseOrdersMode = true;
			basePointsRequiredToLevelUpMelee = 75;
			basePointsRequiredToLevelUpRanged = 250;
			lootDropChanceCrate = 75;
			
			tutorialMessagesShown = new BetterList<string>();
			
			difficultyHPModifier = new float[] {1.0f, 1.2f};
			
			meleeHitAudioClip = defaultMeleeHitAudio;
			
			layerObstacleAvoidance = 2;
			layerPlayerUnit = 11;
			layerEnemyUnit = 8;
			layerUI = 9;
			layerHexes = 10;
			layerWall = 15;
			layerCover = 14;
			layerItem = 16;
			layerWeaponBlocker = 17;
			layerWalkable = 18;
			layerSensor = 13;
			layerT4M = 30;
			
			// The stored control scheme is an int cast back to the enum; without a saved value the
			// scheme falls back to keyboard and mouse.
			if(PlayerPrefs.HasKey("controls"))
			{
				currentControlType = (ControlTypes)PlayerPrefs.GetInt("controls");
			}
			else
			{
				currentControlType = ControlTypes.KeyboardMouse;
			}

			qualitySettingsChangedManually = false;
			
			deviceQualityLevel = 3;
			// Overwritten a few lines below by the engine's current quality level; the "quality"
			// pref written by SetQualityLevel is not read here.
			qualityLevel = 3;
			memoryLevel = 2;
			
			voiceChatterEnabled = true;
			voiceChatterConfirmationLines = new int[] {0,2,4,17,28};
			voiceChatterMovingLines = new int[] {0,2,13,15,16,17,28};
			voiceChatterAttackingLines = new int[] {0,2,6,17,24,28};
			voiceChatterEnemySpottedLines = new int[] {5,8,24,25};
			voiceChatterMedicLines = new int[] {11,14,23};
			
			smallScreenDevice = false;
			
			qualityLevel = QualitySettings.GetQualityLevel ();
			
			// Must be assigned before LoadPlayer runs below, because CreateNewPlayer loops over
			// missions.Length.
			missions = availableMissions;
			
			weaponModels = new Dictionary<WeaponModels, GameObject>();
			itemModels = new Dictionary<ItemModels, GameObject>();
			ctcCostList = new Dictionary<CTCModels, int>();
			
			// Builds lookup tables from the inspector's parallel arrays; for example,
			// weaponKeys[2] maps to weaponObjects[2].
			for (int i=0; i<weaponKeys.Length; i++)
			{
				weaponModels.Add(weaponKeys[i], weaponObjects[i]);
			}
			for (int i=0; i<itemKeys.Length; i++)
			{
				itemModels.Add(itemKeys[i], itemObjects[i]);
			}
			for (int i=0; i<CTCKeys.Length; i++)
			{
				ctcCostList.Add(CTCKeys[i], CTCCosts[i]);
			}
			
			StatsManager tempManager = StatsManager.Instance;
			
			// myPlayerStats is static, so the save is loaded only if no earlier instance has
			// already produced one.
			if(myPlayerStats == null) {
				
				string tempData = PlayerPrefs.GetString ("player", string.Empty);
				playerID = PlayerPrefs.GetString ("playerID", string.Empty);
				playerNickname = PlayerPrefs.GetString ("playerNick", string.Empty);
			
				// The local save loads first, so myPlayerStats is already set when a cloud result
				// arrives. LoadPlayer can then compare the two saves instead of simply taking the
				// cloud one. An empty string here creates a new player.
				LoadPlayer(tempData);
				
				// A cloud lookup starts only when the network is reachable, ParseStatus reports
				// Parse as available, and a player ID was saved earlier. Otherwise the local save
				// stands.
				if(Application.internetReachability != NetworkReachability.NotReachable && ParseStatus.Instance.parseAvailable) 
				{
					if(playerID == string.Empty) 
					{
						attemptToRetriveSaveFromOnline = false;
					} 
					else 
					{
						attemptToRetriveSaveFromOnline = false;
						FindOnlineSave();
					}
				} 
				else 
				{
					attemptToRetriveSaveFromOnline = false;
				}
			}
			
			// Get tutorial messages from local save
			
			string localTutorialData = PlayerPrefs.GetString ("tutorial", string.Empty);
			// Replaces the empty list created above with the saved tutorial list when one exists.
			if(localTutorialData == string.Empty)
			{
				tutorialMessagesShown = new BetterList<string>();
			}
			else
			{
				tutorialMessagesShown = Storage.Deserialize<BetterList<string>>(localTutorialData);
			}
			
			Debug.Log(SystemInfo.deviceName);
            Debug.Log(SystemInfo.deviceModel);
			
			Debug.Log(SystemInfo.systemMemorySize.ToString());
		}
		
		// These run on every Awake, including later instances, so game keys and cover entries
		// reset whenever a scene containing a Globals loads.
		stateKeys = new CMLGameKeys();
		missionEventKeys = new CMLGameKeys();
		objectiveKeys = new CMLGameKeys();
	
		coverList = new BetterList<Cover>();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	
	/// <summary>
	/// Every handler added here is removed in OnDisable, so a disabled instance stops receiving
	/// these events.
	/// </summary>
	void OnEnable() {
		Messenger.AddListener ("globals_create_new_player", CreateNewPlayer);
		Messenger.AddListener ("globals_save_player", SavePlayer);
		Messenger<int, bool>.AddListener ("globals_set_quality", SetQualityLevel);
		Messenger.AddListener ("globals_overwrite_local_stats", OverwriteLocalStats);
		Messenger.AddListener ("globals_facebook_login", FacebookLogin);
	}
	
	void OnDisable() {
		Messenger.RemoveListener ("globals_create_new_player", CreateNewPlayer);
		Messenger.RemoveListener ("globals_save_player", SavePlayer);
		Messenger<int, bool>.RemoveListener ("globals_set_quality", SetQualityLevel);
		Messenger.RemoveListener ("globals_overwrite_local_stats", OverwriteLocalStats);
		Messenger.RemoveListener ("globals_facebook_login", FacebookLogin);
	}
	
	void FacebookLogin() {
		// Login reports back through two callbacks: one receives the access token, the other the
		// error text.
		Facebook.instance.login(FacebookLoginEvent, FacebookLoginFailedEvent);
	}
	
	/// <summary>
	/// Persists the token as "fbtoken", then asks the Graph API for the user's id and name. A
	/// request error shows the "cloudSaveCannotConnect" message; a non-null result goes on to
	/// ParseFacebookUserID.
	/// </summary>
	void FacebookLoginEvent(string accessToken)
	{
		Debug.Log("facebookLoginEvent");
		
		facebookAccessToken = accessToken;
		PlayerPrefs.SetString ("fbtoken", facebookAccessToken);
		PlayerPrefs.Save();
		
		Facebook.instance.graphRequest("me?fields=id,name",  Prime31.HTTPVerb.GET, ( error, obj ) => {
            if( error != null ) {
				Messenger<string>.Broadcast ("tctui_general_message", "cloudSaveCannotConnect", MessengerMode.DONT_REQUIRE_LISTENER);
                Debug.LogError( error );
            } else if( obj != null ) {
				ParseFacebookUserID( obj );
            }
        });
	}

	
	/// <summary>
	/// Expects the Graph result to be a dictionary with "id" and "name". The Facebook id becomes
	/// playerID, which is the key for the Parse lookup. "cloudSaveConnected" is broadcast as soon
	/// as the query starts, before its result is known.
	/// </summary>
	void ParseFacebookUserID(object obj) {
        var dict = obj as IDictionary;

        playerID = dict["id"] as string;
        playerNickname = dict["name"] as string;
		attemptToRetriveSaveFromOnline = false;
		
		FindOnlineSave();
		Messenger<string>.Broadcast ("tctui_general_message", "cloudSaveConnected", MessengerMode.DONT_REQUIRE_LISTENER);
    }
	
	void FacebookLoginFailedEvent(string error)
	{
		Debug.Log("facebookLoginFailedEvent: " + error);
		Messenger<string>.Broadcast ("tctui_general_message", "cloudSaveCannotConnect", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void FindOnlineSave() {
		Debug.Log ("user ID " + playerID);
		// Stores the ID and nickname only if no ID is saved yet; SavePlayer writes them
		// unconditionally later.
		if(PlayerPrefs.GetString ("playerID", string.Empty) == string.Empty)
		{
			PlayerPrefs.SetString ("playerID", playerID);
			PlayerPrefs.SetString ("playerNick", playerNickname);
			PlayerPrefs.Save();
		}
		
		// The Parse continuations below may run off the main thread. Work that touches Unity, such
		// as SavePlayer and LoadPlayer, is therefore sent through UnityThreadHelper's dispatcher,
		// which must exist first.
		UnityThreadHelper.EnsureHelper();
		
		var query = ParseObject.GetQuery(parseSaveClassName)
			.WhereEqualTo("playerID", playerID);

		// Always return the first object that matches the query.
		query.FirstAsync().ContinueWith(t => {
			// Any fault is treated as "no cloud save", whatever its cause. The error details are
			// logged, and the local save is then pushed to Parse as a new record.
			if (t.IsFaulted) {
				Debug.LogWarning("Unable to locate player on Parse " + t.Exception);
				foreach (var e in t.Exception.InnerExceptions) {
					ParseException parseException = e as ParseException;
					
					Debug.Log("Error message " + e.Message);
					if(parseException != null) Debug.Log("Error code: " + parseException.Code);
					
				}
				
				// Set before dispatching SavePlayer so that call creates the record directly
				// instead of running the same query again.
				alreadyCheckForCloudSave = true;
				
				UnityThreadHelper.Dispatcher.Dispatch(() => {
					SavePlayer();
				});		
			}
			else 
			{
				// Keeping the found record in ParseStatus makes later SavePlayer calls update it
				// rather than create a duplicate.
				ParseStatus.Instance.playerSaveParseObject = t.Result;
				
				string onlinePlayer = ParseStatus.Instance.playerSaveParseObject.Get<string>("playerStats");
				// When the record carries a cepBonus, the bonus is captured in the field and the
				// cloud value is reset to 0 after a first save. This applies the bonus only once
				// across devices. A stored 0 yields cepBonus 0, so nothing is added.
				if(ParseStatus.Instance.playerSaveParseObject.TryGetValue<int>("cepBonus", out cepBonus))
				{
					ParseStatus.Instance.playerSaveParseObject.SaveAsync().ContinueWith(u => {
						ParseStatus.Instance.playerSaveParseObject["cepBonus"] = 0;
						ParseStatus.Instance.playerSaveParseObject.SaveAsync();
					}); // async save, we don't bother
				}
				
				ParseStatus.Instance.playerKey = t.Result.ObjectId;

				Debug.Log("loaded online player from parse");
				// The cloud stats string goes through the same comparison as the local save; see
				// LoadPlayer.
				UnityThreadHelper.Dispatcher.Dispatch(() => {
					LoadPlayer(onlinePlayer);
				});						
			}
		});
	}

	/// <summary>
	/// Accepts only an index that names an existing, non-empty quality preset. For example, with 6
	/// presets, level 6 or -1 only logs a warning. A valid level is applied, cached in qualityLevel
	/// and persisted as "quality".
	/// </summary>
	void SetQualityLevel(int level, bool expensiveChanges) {
		string[] names = QualitySettings.names;
		if(level >= 0 && level < names.Length && names[level] != null && names[level] != string.Empty)
		{
			QualitySettings.SetQualityLevel(level, expensiveChanges);
			qualityLevel = level;
			PlayerPrefs.SetInt ("quality", level);
			PlayerPrefs.Save();
		}
		else
		{
			Debug.LogWarning("Quality level " + level + " not available");
		}
	}
	
	/// <summary>
	/// Reconciles a serialized save with myPlayerStats. An empty or unreadable save creates a new
	/// player only if none exists. A readable save is adopted when none exists, or when it has more
	/// totalCEPEarnedAndBought and the current stats hold no campaign CEP or player CEP. If the
	/// current stats hold CEP, the UI is asked to resolve the conflict.
	/// </summary>
	void LoadPlayer(string playerData) {
		// CreateNewPlayer replaces any stats already in memory, so an empty string always resets
		// the player.
		if(playerData == string.Empty) {
			CreateNewPlayer();
		} else {
			try
			{
				tempLoadedPlayerStats = Storage.Deserialize<PlayerStats>(playerData);
				// If deserializing returns null while stats already exist, no branch matches and
				// the existing stats are kept.
				if(tempLoadedPlayerStats == null && myPlayerStats == null)
				{
					Debug.LogWarning("Error loading save game, creating new save");
					CreateNewPlayer();
				}
				else if(tempLoadedPlayerStats != null && myPlayerStats == null )
				{
					myPlayerStats = tempLoadedPlayerStats;
					Debug.Log ("loaded player stats");
				}
				// only replace local save if online save is better.
				else if(tempLoadedPlayerStats != null && myPlayerStats != null ) {
					// Strictly greater: equal totals keep the stats already in memory. Example:
					// local total 300 with playerCEP 40 against cloud total 500 asks the user;
					// local total 300 with both CEP counters 0 takes the cloud save and saves it.
					if(tempLoadedPlayerStats.totalCEPEarnedAndBought > myPlayerStats.totalCEPEarnedAndBought)
					{
						if(myPlayerStats.totalCampaignCEPEarned == 0 && myPlayerStats.playerCEP == 0)
						{
							Debug.Log ("Overwriting local stats with loaded player stats as local stats have 0 total cep");
							myPlayerStats = tempLoadedPlayerStats;
							SavePlayer();
						}
						else
						{
							Debug.Log ("Possibly conflicting player stats found when loading, ask user how to proceed");
							
							if(UnityEngine.GameObject.Find("UI Root (3D)") != null)
							{
								UnityEngine.GameObject.Find("UI Root (3D)").SendMessage("OverwriteLocalGame");
							}

							// The early return skips the difficulty and CEP bonus steps below. The
							// loaded save waits in tempLoadedPlayerStats until OverwriteLocalStats
							// is called.
							return;
						}
					}
					else
					{
						Debug.Log ("Local save is newer or equal to cloud save");
					}
				}
			}
			catch(System.Exception ex)
			{
				Debug.LogWarning("Error loading save game, creating new save " + ex);
				// A thrown error keeps existing stats; a fresh player is made only when nothing is
				// loaded yet.
				if(myPlayerStats == null)
				{
					CreateNewPlayer();
				}
			}
		}

		
		// Every path above leaves myPlayerStats non-null before this point. Difficulty level 1
		// lowers the crate loot chance from Awake's 75 to 50; other levels leave the current value
		// unchanged.
		if(myPlayerStats.difficultyLevel == 1)
		{
			lootDropChanceCrate = 50;
		}
		
		// if we had CEP awarded and can contact cloud, add it now to total
		if(cepBonus > 0) {
			// The bonus is added only to the in-memory stats; it reaches storage on the next
			// SavePlayer. The dialog appears only when the MainMenu scene is loaded.
			myPlayerStats.playerCEP += cepBonus;
			
			if(Application.loadedLevelName == "MainMenu")
			{
				if(UnityEngine.GameObject.Find("UI Root (3D)") != null)
				{
					UnityEngine.GameObject.Find("UI Root (3D)").SendMessage("ShowGeneralDialog", "cepBonusAwarded");
				}
			}
		}
	}
	
	/// <summary>
	/// Builds the default save, including edition perks, mission flags and the four starting squad
	/// members, then saves it at once. It reads the instance edition fields, not the static copies.
	/// </summary>
	void CreateNewPlayer() {
		Debug.Log ("Creating New Player");
		myPlayerStats = new PlayerStats();
		myPlayerStats.gameVersion = currentGameVersion;
		
		if(tacticalAdvantageEdition)
		{
			myPlayerStats.playerCEP = 1000;
			myPlayerStats.unlockedWeapons.Add(WeaponModels.RT41_Shotgun);
			myPlayerStats.unlockedWeapons.Add(WeaponModels.Hornet_Launcher);
			myPlayerStats.unlockedItems.Add(ItemModels.FragGrenade);
			myPlayerStats.unlockedItems.Add(ItemModels.CloakUnit);
			myPlayerStats.unlockedItems.Add(ItemModels.ArmorCL1);
		}
		else if(primeEdition)
		{
			myPlayerStats.playerCEP = 200;
			myPlayerStats.campaignsUnlocked[0] = true; // campaign one
		}
		else if(demoEdition)
		{
			myPlayerStats.playerCEP = 200;
		}
		
		// One unlocked flag and one completed flag per mission, all false at first. Entry 0, and
		// the tutorial entry in non-demo builds, are then unlocked.
		for (int i=0; i<missions.Length; i++) {
			myPlayerStats.playerMissionsUnlocked.Add(false);
		}
		for (int i=0; i<missions.Length; i++) {
			myPlayerStats.playerMissionsCompleted.Add(false);
		}
		myPlayerStats.playerMissionsUnlocked[0] = true;

		if(!demoEdition)
		{
			myPlayerStats.playerMissionsUnlocked[16] = true; // tutorial mission
		}
		
		if(primeEdition)
		{
			// The skirmish list gets one entry either way, and the assignment below sets entry 0
			// to true whatever was added.
			myPlayerStats.skirmishModesUnlocked.Add(true);
		}
		else
		{
			myPlayerStats.skirmishModesUnlocked.Add(false); // fight for the ravine	
		}
		
		// Indexes campaignsUnlocked directly, so a fresh PlayerStats must already contain entry 0.
		myPlayerStats.campaignsUnlocked[0] = true; // campaign one
		myPlayerStats.skirmishModesUnlocked[0] = true; // fight for the ravine
		
		// Each squad member's current melee and ranged attack start equal to their base values,
		// and each gets an empty weapon bonus list.
		UnitStats craterStats = new UnitStats();
		craterStats.unitName = "Crater";
		craterStats.hasPortrait = true;
		craterStats.attackMeleeBase = 3;
		craterStats.attackMelee = craterStats.attackMeleeBase;
		craterStats.attackRangedBase = 4;
		craterStats.attackRanged = craterStats.attackRangedBase;
		craterStats.MaxHitPoints = 40;
		craterStats.speed = 4f;
		craterStats.sensorRadius = 25f;
		craterStats.unitCTCs = new List<CTCModels>();
		craterStats.unitCTCs.Add(CTCModels.ctcVehicleRepair);
		craterStats.unitCTCs.Add(CTCModels.ctcEnergyLance);
		craterStats.unitCTCs.Add(CTCModels.ctcCloaking);
		craterStats.unitFaction = UnitFactionTypes.Marine;
		craterStats.unitOwner = UnitOwnerTypes.Player;
		craterStats.unitType = UnitTypes.Infantry;
		craterStats.unitWeapons = new WeaponModels[] {WeaponModels.FG45_Rifle, WeaponModels.CL1_Lance};
		craterStats.unitItems = new ItemModels[] {ItemModels.FlashGrenade, ItemModels.Locked};
		craterStats.weaponBonusTypes = new List<WeaponTypes>();
		myPlayerStats.playerCharacters.Add(craterStats);
		
		UnitStats mashStats = new UnitStats();
		mashStats.unitName = "Mash";
		mashStats.hasPortrait = true;
		mashStats.attackMeleeBase = 3;
		mashStats.attackMelee = mashStats.attackMeleeBase;
		mashStats.attackRangedBase = 3;
		mashStats.attackRanged = mashStats.attackRangedBase;
		mashStats.MaxHitPoints = 30;
		mashStats.speed = 5f;
		mashStats.sensorRadius = 25f;
		mashStats.unitCTCs = new List<CTCModels>();
		mashStats.unitCTCs.Add(CTCModels.ctcMech);
		mashStats.unitCTCs.Add(CTCModels.ctcGroundVehicle);
		mashStats.unitCTCs.Add(CTCModels.ctcMedic);
		mashStats.unitCTCs.Add(CTCModels.ctcVehicleRepair);
		mashStats.unitFaction = UnitFactionTypes.Marine;
		mashStats.unitOwner = UnitOwnerTypes.Player;
		mashStats.unitType = UnitTypes.Infantry;
		mashStats.unitWeapons = new WeaponModels[] { WeaponModels.FG45_Rifle, WeaponModels.Scat1_Pistol};
		mashStats.unitItems = new ItemModels[] { ItemModels.Medicalkit, ItemModels.Locked};
		mashStats.weaponBonusTypes = new List<WeaponTypes>();
		myPlayerStats.playerCharacters.Add(mashStats);
		
		UnitStats roachStats = new UnitStats();
		roachStats.unitName = "Roach";
		roachStats.hasPortrait = true;
		roachStats.attackMeleeBase = 3;
		roachStats.attackMelee = roachStats.attackMeleeBase;
		roachStats.attackRangedBase = 4;
		roachStats.attackRanged = roachStats.attackRangedBase;
		roachStats.MaxHitPoints = 30;
		roachStats.speed = 5f;
		roachStats.sensorRadius = 30f;
		roachStats.unitCTCs = new List<CTCModels>();
		roachStats.unitCTCs.Add(CTCModels.ctcGroundVehicle);
		roachStats.unitCTCs.Add(CTCModels.ctcVehicleRepair);
		roachStats.unitCTCs.Add(CTCModels.ctcSniper);
		roachStats.unitCTCs.Add(CTCModels.ctcSupport);
		roachStats.unitFaction = UnitFactionTypes.Marine;
		roachStats.unitOwner = UnitOwnerTypes.Player;
		roachStats.unitType = UnitTypes.Infantry;
		roachStats.unitWeapons = new WeaponModels[] { WeaponModels.FG45_Rifle, WeaponModels.PL12_Sniper};
		roachStats.unitItems = new ItemModels[] { ItemModels.APGGrenade, ItemModels.Locked};
		roachStats.weaponBonusTypes = new List<WeaponTypes>();
		myPlayerStats.playerCharacters.Add(roachStats);
		
		UnitStats thumperStats = new UnitStats();
		thumperStats.unitName = "Thumper";
		thumperStats.hasPortrait = true;
		thumperStats.attackMeleeBase = 4;
		thumperStats.attackMelee = thumperStats.attackMeleeBase;
		thumperStats.attackRangedBase = 5;
		thumperStats.attackRanged = thumperStats.attackRangedBase;
		thumperStats.MaxHitPoints = 70;
		thumperStats.speed = 3f;
		thumperStats.sensorRadius = 20f;
		thumperStats.unitCTCs = new List<CTCModels>();
		thumperStats.unitCTCs.Add(CTCModels.ctcLauncher);
		thumperStats.unitCTCs.Add(CTCModels.ctcMachineGun);
		thumperStats.unitCTCs.Add(CTCModels.ctcDeployTurret);
		thumperStats.unitCTCs.Add(CTCModels.ctcGroundVehicle);
		thumperStats.unitFaction = UnitFactionTypes.Marine;
		thumperStats.unitOwner = UnitOwnerTypes.Player;
		thumperStats.unitType = UnitTypes.Infantry;
		thumperStats.unitWeapons = new WeaponModels[] { WeaponModels.GPMG_MachineGun, WeaponModels.M310_Pistol};
		thumperStats.unitItems = new ItemModels[] { ItemModels.APGGrenade, ItemModels.Locked };
		thumperStats.weaponBonusTypes = new List<WeaponTypes>();
		myPlayerStats.playerCharacters.Add(thumperStats);
		
		// Saving immediately writes the new player to PlayerPrefs and, when possible, to Parse.
		SavePlayer();
	}
	
	/// <summary>
	/// Always writes the save, ID, nickname and tutorial list to PlayerPrefs first. It then syncs
	/// to Parse in one of three ways: update the known record, create one straight away after a
	/// failed lookup, or look the player up and then create or update.
	/// </summary>
	void SavePlayer() {
		string data = Storage.SerializeToString (myPlayerStats);
		PlayerPrefs.SetString ("player", data);
		
		// Save/Load Player's Unique ID
		PlayerPrefs.SetString ("playerID", playerID);
		PlayerPrefs.SetString ("playerNick", playerNickname);
		
		PlayerPrefs.SetString ("tutorial", Storage.SerializeToString(tutorialMessagesShown));
		PlayerPrefs.Save();
		// Without Parse, saving is local only; the local write above has already happened.
		if(ParseStatus.Instance.parseAvailable)
		{
			if(ParseStatus.Instance.playerSaveParseObject != null) 
			{
				Debug.Log ("updating parse object");
				// The record's SaveAsync runs first. Only when it succeeds are the new stats
				// written and saved again; on a fault this call only logs. Scores are read from
				// myPlayerStats when the continuation runs, while the stats string is the one
				// serialized at the start of this call.
				ParseStatus.Instance.playerSaveParseObject.SaveAsync().ContinueWith(t => {
					if (t.IsFaulted) {
						
						Debug.LogWarning("Creating new save on Parse as no previous save exists " + t.Exception);
						foreach (var e in t.Exception.InnerExceptions) {
							ParseException parseException = e as ParseException;
							
							Debug.Log("Error message " + e.Message);
							if(parseException != null) Debug.Log("Error code: " + parseException.Code);
							
						}
					}
					else 
					{
						ParseStatus.Instance.playerSaveParseObject["playerStats"] = data;
						ParseStatus.Instance.playerSaveParseObject["cepCampaignScore"] = myPlayerStats.totalCampaignCEPEarned;
						ParseStatus.Instance.playerSaveParseObject["cepSkirmishScore"] = myPlayerStats.totalSkirmishCEPEarned;
						ParseStatus.Instance.playerSaveParseObject["cepTotalEarned"] = myPlayerStats.totalCEPEarnedAndBought;
						ParseStatus.Instance.playerSaveParseObject["gameVersion"] = currentGameVersion.ToString();
						ParseStatus.Instance.playerSaveParseObject["lastDevice"] = SystemInfo.deviceModel;
						ParseStatus.Instance.playerSaveParseObject.SaveAsync();
					}
				});
			} 
			else if(playerID != null && playerID != string.Empty) 
			{
				// Reached after FindOnlineSave found nothing. Clearing the flag means a later save
				// without a record queries again.
				if(alreadyCheckForCloudSave) {
					alreadyCheckForCloudSave = false;
					
					Debug.Log ("Creating new save on Parse as no previous save exists, already searched on parse for save");
							
					ParseStatus.Instance.playerSaveParseObject = new ParseObject(parseSaveClassName);
					ParseStatus.Instance.playerSaveParseObject["playerStats"] = data;
					ParseStatus.Instance.playerSaveParseObject["playerID"] = playerID;
					ParseStatus.Instance.playerSaveParseObject["name"] = playerNickname;
					ParseStatus.Instance.playerSaveParseObject["cepCampaignScore"] = myPlayerStats.totalCampaignCEPEarned;
					ParseStatus.Instance.playerSaveParseObject["cepSkirmishScore"] = myPlayerStats.totalSkirmishCEPEarned;
					ParseStatus.Instance.playerSaveParseObject["cepTotalEarned"] = myPlayerStats.totalCEPEarnedAndBought;
					ParseStatus.Instance.playerSaveParseObject["gameVersion"] = currentGameVersion.ToString();
					ParseStatus.Instance.playerSaveParseObject["lastDevice"] = SystemInfo.deviceModel;
					ParseStatus.Instance.playerSaveParseObject.SaveAsync();
				}
				else
				{
					Debug.Log ("saving new parse object, checking if an old version exists first");
					
					var query = ParseObject.GetQuery(parseSaveClassName)
						.WhereEqualTo("playerID", playerID);
						
					// Always return the first object that matches the query.
					query.FirstAsync().ContinueWith(t => {
						// A faulted lookup is treated as a missing record, and a new record
						// holding the current stats and ID is created.
						if (t.IsFaulted) {
							
							Debug.LogWarning("Creating new save on Parse as no previous save exists " + t.Exception);
							
							ParseStatus.Instance.playerSaveParseObject = new ParseObject(parseSaveClassName);
							ParseStatus.Instance.playerSaveParseObject["playerStats"] = data;
							ParseStatus.Instance.playerSaveParseObject["playerID"] = playerID;
							ParseStatus.Instance.playerSaveParseObject["name"] = playerNickname;
							ParseStatus.Instance.playerSaveParseObject["cepCampaignScore"] = myPlayerStats.totalCampaignCEPEarned;
							ParseStatus.Instance.playerSaveParseObject["cepSkirmishScore"] = myPlayerStats.totalSkirmishCEPEarned;
							ParseStatus.Instance.playerSaveParseObject["cepTotalEarned"] = myPlayerStats.totalCEPEarnedAndBought;
							ParseStatus.Instance.playerSaveParseObject["gameVersion"] = currentGameVersion.ToString();
							ParseStatus.Instance.playerSaveParseObject["lastDevice"] = SystemInfo.deviceModel;
							ParseStatus.Instance.playerSaveParseObject.SaveAsync();
						}
						else 
						{
							
							// An existing record is adopted, so later saves take the update path
							// above.
							ParseStatus.Instance.playerSaveParseObject = t.Result;
							
							Debug.Log ("updating old parse object");
							ParseStatus.Instance.playerSaveParseObject.SaveAsync().ContinueWith(u => {
								
								ParseStatus.Instance.playerSaveParseObject["playerStats"] = data;
								ParseStatus.Instance.playerSaveParseObject["cepCampaignScore"] = myPlayerStats.totalCampaignCEPEarned;
								ParseStatus.Instance.playerSaveParseObject["cepSkirmishScore"] = myPlayerStats.totalSkirmishCEPEarned;
								ParseStatus.Instance.playerSaveParseObject["cepTotalEarned"] = myPlayerStats.totalCEPEarnedAndBought;
								ParseStatus.Instance.playerSaveParseObject["gameVersion"] = currentGameVersion.ToString();
								ParseStatus.Instance.playerSaveParseObject["lastDevice"] = SystemInfo.deviceModel;
								ParseStatus.Instance.playerSaveParseObject.SaveAsync();
							});
						}
					});
				}
			}
		
		}
	}
	
	/// <summary>
	/// Triggered by the "globals_overwrite_local_stats" message. It switches to the save LoadPlayer
	/// last held back and saves it everywhere; it does nothing if no save has been loaded.
	/// </summary>
	void OverwriteLocalStats()
	{
		if(tempLoadedPlayerStats != null)
		{
			myPlayerStats = tempLoadedPlayerStats;
			SavePlayer();
		}
	}
}
