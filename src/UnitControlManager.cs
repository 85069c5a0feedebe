using System.Linq.Expressions;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Central input router: turns touch gestures, mouse and keyboard into camera messages, unit
/// selection and orders, and toggles Time.timeScale to pause while orders are being chosen.
/// </summary>
public class UnitControlManager : MonoBehaviour 
{
	//*** Properties:
	[SerializeField]
	public HUDManager hudManager;
	[SerializeField]
	public DragGestureRecognizer dragGesture;
	[SerializeField]
	public RotationGestureRecognizer rotateGesture;
	[SerializeField]
	public PinchGestureRecognizer pinchGesture;
	[SerializeField]
	public TapGestureRecognizer tapGesture;
	[SerializeField]
	public LongPressGestureRecognizer longPressGesture;
	[SerializeField]
	public LineRenderer dragLineRenderer;
	[SerializeField]
	public LineRenderer grenadeRangeLineRenderer;	
	public static bool portraitsSelected = false;


	
	//*** Private Properties:
	private Transform grenadeRangeTransform;	//Transform of for the gameObject holding the line renderer for the grenade range.
	private Camera NGUICamera;	//camera used by the NGUI.
	private Transform selectedUnit = null;	//Unit that is selected and receives commands.
	private BaseManager selectedUnitManager;
	private ShipManager playerShipManager;	//Ship Manager of the player.
	private Transform target = null;	//target of the action of the player.
	private Vector3 targetPoint = Vector3.zero;	//target point of the action of the player.
	private Vector3 selectedPoint; //this is used to simulate a target in movment when selecting dragging and a unit.	
	private Rect selectionBoxRect;	//Rect that represents the selection box of the player when dragging a selection box in the screen.
	private bool selectionBoxActive;	//Indication that the current action is a selection box.
	private Texture2D selectionBoxTexture;	//White texture the selection box is drawn with, made once.
	private BetterList<BaseManager> selectedUnitsList;	//List if the units currently selected.
	private BetterList<GameObject> selectionBoxUnitList = new BetterList<GameObject>();	//List to check that the dragging box does not select the same unit twice.
	private BetterList<GameObject> playerUnitsList = new BetterList<GameObject>();	//List of th eplayer's units.
	private InputGestureTypes currentGesture;	//Current finger gesture of the player.
	/// <summary>
	/// Holds the realtimeSinceStartup value when the hold began, not an elapsed time; Holding is
	/// reached once now &gt;= dragHoldTimer + dragHoldTimerLimit.
	/// </summary>
	private float dragHoldTimer = 0.0f;	//Timer which checks how long the player has held the finger over a point when dragging.
	private float dragHoldTimerLimit = 0.4f;	//The limit of the above timer for holding.
	private float minSqrMoveDeltaForHold = 2.0f;	//minimum movement expected when the player is not holding with his finger.
	private DragHoldState currentDragState;	//the current dragging state.
	private DragGestureRecognizer currentDragGesture;	//the current drag gesture of the player.
	private Vector3 lastEndWorldPos = Vector3.zero;	//position point in world coordinates where the point final/intended point for the action is.
	private Vector3 lastEndScreenPos = Vector3.zero;	//position point in screen coordinates where the final/intended point for the action is.
	private float endPosYOffset = 0.0f;	//The offset in the Y-co-ord of the point where the player has his finger.
	private float keyboardRotateSpeed = 1.0f;	//keyboard rotation speed.
	private float keyboardZoomSpeed = 0.7f;	// keyboard zoom speed.

	
	private float blasterCoolDownTimer = 0.0f;	//cooldown timer for the blaster.
	private float blasterCoolDownTimerLimit = 1f;	//cooldown timer limit.
	
	
	public delegate void CommandLineVisible(bool isCommandLineVisible);
	public static event CommandLineVisible onCommandLineVisible;



	
	void Start() 
	{	
		selectedUnitsList = new BetterList<BaseManager>();
		grenadeRangeTransform = grenadeRangeLineRenderer.transform;
		hudManager = GameObject.Find("HUDManager").GetComponent<HUDManager>();
		currentGesture = InputGestureTypes.None;
		currentDragState = DragHoldState.None;
		portraitsSelected = false;
		
		
		// Filter out global finger gestures if the finger is over the UI:

		FingerGestures.GlobalTouchFilter = new FingerGestures.GlobalTouchFilterDelegate(FingerGesturesGlobalFilter);
		
		
		//Obtain the player's units:
		GameObject[] allUnitsArray = GameObject.FindGameObjectsWithTag("unit");
		foreach(GameObject unit in allUnitsArray)
		{
			if(unit.layer == Globals.layerPlayerUnit && unit.GetComponent<BaseManager>().thisUnitStats.unitOwner == UnitOwnerTypes.Player)
			{
				playerUnitsList.Add(unit);
			}
		}
		if(LevelManager.currentMissionType == MissionTypes.SpaceShip)
		{
			selectedUnit = playerUnitsList[0].transform;
			playerShipManager = selectedUnit.GetComponent<ShipManager>();
			hudManager.UpdateShieldQuantity(playerShipManager.thisUnitStats.shieldUses);
		}
		NGUICamera = UICamera.FindCameraForLayer(Globals.layerUI).camera;

	
	}



	/// <summary>
	/// Global FingerGestures filter: a touch whose ray hits a UI-layer collider within 200 units is
	/// rejected, so taps on NGUI widgets never reach the gesture handlers.
	/// </summary>
	private bool FingerGesturesGlobalFilter(int fingerIndex, Vector2 position)
	{
		// determine if ray cast on position hit any UI collider:

		LayerMask layers = 1 << Globals.layerUI;
		Ray ray = NGUICamera.ScreenPointToRay(new Vector3(position.x, position.y, 0));
		
		// Returns true (accept the touch) only when no UI collider was hit.
		return !Physics.Raycast(ray, 200.0f, layers);
	}
	
	
	
	void Update()
	{
		// ZOOM KEYBOARD:
		if(Input.GetAxis("Mouse ScrollWheel") != 0)
		{
			// Scroll wheel reuses the Pinch gesture state so ProcessTapPress ignores clicks while
			// the wheel is turning; the state is cleared on the first frame the wheel stops.
			currentGesture = InputGestureTypes.Pinch;
			Messenger<float>.Broadcast("camera_zoom",Input.GetAxis("Mouse ScrollWheel"));
		}
		else if(Input.GetAxis("Mouse ScrollWheel") == 0 && currentGesture == InputGestureTypes.Pinch)
		{
			currentGesture = InputGestureTypes.None;
		}
		// KEYSBOARD CONTROLS:
		if(Time.timeScale != 0)
		{
			//CAMERA:
			//Camera Drag:
			if(Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0)
			{
				// Axes are negated and scaled by 10 so the keyboard drag matches the sign and size
				// of a finger drag delta.
				Messenger<Vector2>.Broadcast("camera_drag", new Vector2(Input.GetAxis("Horizontal")*-10, Input.GetAxis("Vertical")*-10.0f));
			}
			//Camera Rotate:
			if(Input.GetAxis("Rotate") != 0)
			{
				Messenger<float>.Broadcast("camera_rotate",Input.GetAxis("Rotate") * keyboardRotateSpeed);
			}
			//Camera Zoom:
			if(Input.GetAxis("Zoom") != 0)
			{
				Messenger<float>.Broadcast("camera_zoom", Input.GetAxis("Zoom") * keyboardZoomSpeed);
			}
		}
		else
		{
			//CAMERA:
			//Camera Drag:
			Vector2 cameraDrag = new Vector2();
			
			if(Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
			{
				cameraDrag.y = -10;
			}
			else if(Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
			{
				cameraDrag.y = 10;
			}

			 
			if(Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
			{
				cameraDrag.x = 10;
			}
			else if(Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
			{
				cameraDrag.x = -10;
			}
			if(cameraDrag != Vector2.zero)
			{
				Messenger<Vector2>.Broadcast("camera_drag", cameraDrag);
			}
			
			//Camera Rotate:
			if(Input.GetKey(KeyCode.Q) || Input.GetKey(KeyCode.Keypad7))
			{
				Messenger<float>.Broadcast("camera_rotate",keyboardRotateSpeed);
			}
			else if(Input.GetKey(KeyCode.E) || Input.GetKey(KeyCode.Keypad9))
			{
				Messenger<float>.Broadcast("camera_rotate",-keyboardRotateSpeed);
			}
			//Camera Zoom:
			if(Input.GetKey(KeyCode.Z) || Input.GetKey(KeyCode.Keypad1))
			{
				// Keys zoom at half the axis rate to keep paused zoom close to the unpaused feel.
				Messenger<float>.Broadcast("camera_zoom", keyboardZoomSpeed/2);
			}
			else if(Input.GetKey(KeyCode.X) || Input.GetKey(KeyCode.Keypad3))
			{
				Messenger<float>.Broadcast("camera_zoom", -(keyboardZoomSpeed/2));
			}
		}
		
		//VIEWING MODES:
		if(Input.GetKeyUp("1")|| Input.GetKeyUp("2") || Input.GetKeyUp("3") || Input.GetKeyUp("4"))
		{
			int savedStatsIndex = 1;
			if(Input.GetKeyUp("1"))
			{
				savedStatsIndex = 1;
			}
			else if(Input.GetKeyUp("2"))
			{
				savedStatsIndex = 2;
			}
			else if(Input.GetKeyUp("3"))
			{
				savedStatsIndex = 3;
			}
			else if(Input.GetKeyUp("4"))
			{
				savedStatsIndex = 4;
			}
			if(LevelManager.currentMissionType == MissionTypes.Infantry)
			{

				for(int i=0;i<LevelManager.currentPlayerUnits.size;i++)
				{
					BaseManager unitManager = LevelManager.currentPlayerUnits[i].GetComponent<BaseManager>();
					if(unitManager.savedStatsIndex == savedStatsIndex-1)
					{
						// With nothing selected, or only this same unit selected, the key makes it
						// the single selection; otherwise it is added as a portrait selection to
						// build a squad.
						if(selectedUnitsList.size == 0 || (selectedUnitsList.size == 1 && selectedUnitsList[0] == unitManager))
						{
							UnitSelected(false,LevelManager.currentPlayerUnits[i].transform);
							// The break stops after the first match so a single-select does not
							// cascade into further selections.
							break;
						}
						else
						{
							UnitSelected(true,LevelManager.currentPlayerUnits[i].transform);
						}
					}
				}
			}
		}
		//ITEMS


		if(LevelManager.currentMissionType == MissionTypes.SpaceShip)
		{
			if(Input.GetButtonUp("FireBlaster"))
			{
				FireBlaster();
			}
			if(Input.GetButtonUp("SwapMissile"))
			{
				SwapMissile();
			}
			if(Input.GetButtonUp("FireMissile"))
			{
				FireMissile();
			}
		}

		//OPTIONS PAUSE:
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			Messenger.Broadcast("hud_options");
		}

		//MOUSE: 
		//Camera rotate:
		if(Input.GetMouseButton(1))
		{
			currentGesture = InputGestureTypes.Rotate;
			Messenger<float>.Broadcast("camera_rotate", Input.GetAxis("Mouse X")*3.0f);
		}
		else if(Input.GetMouseButtonUp(1))
		{
			currentGesture = InputGestureTypes.None;
			// Releasing the right button cancels any pending drag hold so the drag end does not
			// give an order.
			currentDragState = DragHoldState.Cancelled;
		}

		switch (currentDragState)
		{
			//WAITING FOR HOLD:
			case(DragHoldState.Waiting):
				// realtimeSinceStartup keeps advancing while Time.timeScale is 0, so a hold is
				// still detected when the game is paused in orders mode.
				if(Time.realtimeSinceStartup >= dragHoldTimer + dragHoldTimerLimit)
				{
					currentDragState = DragHoldState.Holding;
				}
				break;
			//HELD OVER POINT:
			case(DragHoldState.Holding):
				// A hold is finished by calling OnDragEnd directly with the last drag gesture,
				// before the finger lifts; OnDragEnd then sets the state to Cancelled so the real
				// drag end that follows is ignored.
				OnDragEnd(currentDragGesture);
				currentGesture = InputGestureTypes.None;
				if(Globals.pauseOrdersMode && LevelManager.currentMissionType != MissionTypes.SpaceShip)
				{
					PauseGame(true);
				}
				//Here he means NOT to give the order. But He wants the users to select where the user wants
				//the unit to go to and wants to see all the action set. So this may come a bit strange
				//as the user might want to just simply select this unit and then click where to go to.
				//Because of the way the fingerGestures system works the distinction cannot be done
				//my me and thus is left to the user to decide if to hold or not...
				//I have added a contextMenu for this choice so that the user has the advantage of the
				//quik method and the hold method depending in what the user wants.
				break;
		}
		if(LevelManager.currentMissionType == MissionTypes.SpaceShip)
		{
			// Uses deltaTime so the blaster cooldown does not run while the game is paused.
			blasterCoolDownTimer += Time.deltaTime;
			// Guards the shield ratio against division by zero for ships without shields.
			if(playerShipManager.thisUnitStats.maxShieldHP > 0)
			{
				hudManager.UpdateShieldLevel((float)playerShipManager.thisUnitStats.currentShieldHP/playerShipManager.thisUnitStats.maxShieldHP);
			}
		}
	}
	
	public void OnGUI()
	{
		if(selectionBoxActive)
		{
			// OnGUI has a top-left origin while FingerGestures uses bottom-left, so y is flipped
			// with Screen.height; width and height may be negative when dragging right or up.
			selectionBoxRect = new Rect(dragGesture.Position.x, Screen.height-dragGesture.Position.y, 
				dragGesture.StartPosition.x - dragGesture.Position.x, (Screen.height - dragGesture.StartPosition.y) - (Screen.height-dragGesture.Position.y));
			
			DrawSelectionBox(selectionBoxRect, 1, Color.white);
		}	
	}
	
	
	
	public void DrawSelectionBox(Rect r, float thickness, Color col)
	{
		// Zero or negative thickness would draw nothing useful, so it is skipped.
		if(thickness<=0) return; // Only if positive thickness
		// One 1x1 white texture is made the first time the box is drawn and reused after; the
		// colour comes from GUI.color.
		if(selectionBoxTexture == null)
		{
			selectionBoxTexture = new Texture2D(1, 1);
			selectionBoxTexture.SetPixel(0, 0, new Color(1, 1, 1, 1)); 
			selectionBoxTexture.Apply();
		}
		Texture2D tex = selectionBoxTexture;
		
		GUI.color = col;
		GUI.DrawTexture(new Rect(r.x, r.y, thickness, r.height), tex);
		GUI.DrawTexture(new Rect(r.x, r.y, r.width, thickness), tex);
		GUI.DrawTexture(new Rect(r.x + r.width - thickness, r.y, thickness, r.height), tex);
		GUI.DrawTexture(new Rect(r.x, r.y + r.height - thickness, r.width, thickness), tex);
		
	}
	
	
	
	//***EVENT LISTENING FUNCTIONS: THESE ARE USED TO LISTEN TO THE GESTURES MADE BY THE PLAYER:***
	private void OnEnable()
	{
		tapGesture.OnTap += OnTap;
		dragGesture.OnDragBegin += OnDragBegin;
		dragGesture.OnDragMove += OnDragMove;
		dragGesture.OnDragEnd += OnDragEnd;
		// Drags are refused while a pinch or rotation is active so two-finger camera gestures do
		// not also move or select units.
		dragGesture.SetCanBeginDelegate(CanBeginDrag);
		rotateGesture.OnRotationBegin += OnRotateBegin;
		rotateGesture.OnRotationMove += OnRotateMove;
		rotateGesture.OnRotationEnd += OnRotateEnd;
		pinchGesture.OnPinchBegin += OnPinchBegin;
		pinchGesture.OnPinchMove += OnPinchMove;
		pinchGesture.OnPinchEnd += OnPinchEnd;
		Messenger<UnitOrderTypes,int>.AddListener("unitcontrol_menu_order",OnContextMenuOrder);
	}
	
	
	/// <summary>
	/// Handlers removed here must match those added in OnEnable; any left subscribed keep firing on
	/// a disabled component.
	/// </summary>
	private void OnDisable()
	{
		tapGesture.OnTap -= OnTap;
		dragGesture.OnDragBegin -= OnDragBegin;
		dragGesture.OnDragMove -= OnDragMove;
		dragGesture.OnDragEnd -= OnDragEnd;
		rotateGesture.OnRotationBegin -= OnRotateBegin;
		rotateGesture.OnRotationMove -= OnRotateMove;
		rotateGesture.OnRotationEnd -= OnRotateEnd;
		pinchGesture.OnPinchBegin -= OnPinchBegin;
		pinchGesture.OnPinchMove -= OnPinchMove;
		pinchGesture.OnPinchEnd -= OnPinchEnd;
		Messenger<UnitOrderTypes,int>.RemoveListener("unitcontrol_menu_order",OnContextMenuOrder);
	}
	
	//***FINGERGESTURES FUNCTIONS:
	
	private bool CanBeginDrag(GestureRecognizer gr, FingerGestures.IFingerList touches)
	{
		if(pinchGesture.IsActive || rotateGesture.IsActive)
		{
			return false;
		}
		return true;
	}
	
	
	private bool CanBeginRotate(GestureRecognizer gr, FingerGestures.IFingerList touches)
	{
		return true;
	}
	
	private bool CanBeginPinch(GestureRecognizer gr, FingerGestures.IFingerList touches)
	{
		return true;
	}

	
	//Bullet gun firing:
	void FireBlaster()
	{
		// The blaster only fires after at least blasterCoolDownTimerLimit seconds of game time
		// since the last shot.
		if(!CameraControlManager.cameraAnimationActive && LevelManager.currentMissionType == MissionTypes.SpaceShip && !LevelManager.gameOver && blasterCoolDownTimer >= blasterCoolDownTimerLimit)
		{
			hudManager.RechargeBlaster();
			blasterCoolDownTimer = 0f;
			ItemPackage itemPackage = new ItemPackage();
			// Item slot 3 is the ship's blaster item.
			itemPackage.itemIndex = 3;
			playerUnitsList[0].SendMessage("OrderUseItem",itemPackage);
		}
	}
	//ActivateShields:
	void ActivateShields()
	{
		if(!CameraControlManager.cameraAnimationActive && LevelManager.currentMissionType == MissionTypes.SpaceShip && !LevelManager.gameOver)
		{
			//Shield player:
			playerUnitsList[0].SendMessage("ActivateShields");
			hudManager.UpdateShieldQuantity(playerShipManager.thisUnitStats.shieldUses);
			if(!Globals.tutorialMessagesShown.Contains("tSpaceShields"))
			{
				Messenger<string>.Broadcast("hud_tutorial","tSpaceShields");
			}
		}
	}

	public float BlasterCoolDownTimerLimit
	{
		get{return blasterCoolDownTimerLimit;}
	}
	
	//Missile firing:
	void FireMissile()
	{
		if(!CameraControlManager.cameraAnimationActive && LevelManager.currentMissionType == MissionTypes.SpaceShip && !LevelManager.gameOver)
		{
			//Have the missile target the AI:
			//Fire from player unit:
			if(playerShipManager.thisUnitStats.currentShieldHP <= 0)
			{
				ItemPackage itemPackage = new ItemPackage();
				itemPackage.itemIndex = playerShipManager.CurrentMissileIndex();
				if(playerUnitsList[0] != null)
				{
					playerUnitsList[0].SendMessage("OrderUseItem",itemPackage);
				}
			}
			else
			{
				Messenger<string>.Broadcast("hud_tutorial","tNoMissilesShields");
			}
		}
	}
	void SwapMissile()
	{
		if(!CameraControlManager.cameraAnimationActive && LevelManager.currentMissionType == MissionTypes.SpaceShip && !LevelManager.gameOver)
		{
			if(playerUnitsList[0] != null)
			{
				playerUnitsList[0].SendMessage("SwapMissile", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	
	//TAP GESTURES:
	private void OnTap(TapGestureRecognizer source)
	{
		ProcessTapPress(false,source.Position);
	}
	
	
	
	
	private void OnLongPress(LongPressGestureRecognizer source)
	{
	}
	
	
	
	/// <summary>
	/// Resolves a tap to a unit (select or context menu) or to ground (destination menu). Ignored
	/// while any camera gesture or camera animation is active.
	/// </summary>
	private void ProcessTapPress(bool isLongPress, Vector3 position)
	{
		if(currentGesture != InputGestureTypes.None || CameraControlManager.cameraAnimationActive)
		{
			return;
		}
		
		// Pick radius grows with zoom, clamped to 0.5..3, e.g. zoom 10 gives 2.0; with a selection
		// it drops to 0.5 so taps near units pick the ground for orders.
		float zoomAmount = Mathf.Clamp(0.2f * CameraControlManager.zoomLevel,0.5f,3.0f);
		if(selectedUnitsList.size > 0)
		{
			zoomAmount = 0.5f;
		}
		Transform tapTarget = PickUnit(position,zoomAmount);
		target = null;
		targetPoint = Vector3.zero;
		Ray ray = Camera.mainCamera.ScreenPointToRay(new Vector3(position.x,position.y,0));
		RaycastHit hit;
		// If the ground ray misses, the last valid world point is reused as the destination.
		Vector3 endPos = lastEndWorldPos;
		LayerMask layerMask = 1 << Globals.layerHexes;
		if(Globals.usingRAINAI)
		{
			layerMask = (1 << Globals.layerWalkable) + (1 << Globals.layerT4M);
		}
		if(Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
		{
			endPos = hit.point;
			// Lifted 0.1 above the hit so markers and lines sit slightly above the ground.
			endPos.y+=0.1f;
			lastEndWorldPos = endPos;
			lastEndScreenPos = new Vector3(position.x,position.y,0);
		}
		target = tapTarget;
		
		targetPoint = lastEndScreenPos;
		if(tapTarget != null)
		{
			//Selecting unit via tapping with finger:
			lastEndScreenPos = new Vector3(position.x,position.y,0);
			
			UnitSelected(false,tapTarget);
		}
		else
		{
			//Tap destination:
			//Unless the destination selected is impossible to reach...
			if(selectedUnitManager != null)
			{
				if(selectedUnitManager.NotDeadYet() && selectedUnitManager.thisUnitStats.unitOwner != UnitOwnerTypes.AI)
				{
					ShowContextMenu(null);
				}
				else
				{
					ClearSelectedUnits();
				}
			}
			else
			{
				ShowContextMenu(null);
			}
		}

	}
	
	/// <summary>
	/// Central selection rule set. portraitSelection adds to a multi-selection; a plain tap selects
	/// one unit or opens its menu. Ends by pausing the game, except on early returns.
	/// </summary>
	private void UnitSelected(bool portraitSelection, Transform currentUnit)
	{ 
		portraitsSelected = portraitSelection;
		if(portraitSelection)
		{
			targetPoint = Vector3.zero;
		}
		//Check if unit is of empty vehicle:
		CarryingCapacity selectedCarryingCapacity = currentUnit.GetComponent<CarryingCapacity>();
		if(selectedCarryingCapacity != null)
		{
			// An empty vehicle that needs a pilot is not selectable on its own; with a selection
			// already active it falls through so it can still be a target.
			if(selectedCarryingCapacity.requirePilot && selectedCarryingCapacity.NumberOfPassengers() < 1)
			{
				if(selectedUnitsList.size == 0)
				{
					selectedUnit = null;
					selectedUnitManager = null;
					target = null;
					targetPoint = Vector3.zero;
					return;
				}
			}
		}
		
		//Check what sort of unit has been selected/tapped:
		BaseManager unitManager = currentUnit.GetComponent<BaseManager>();
		// AI units, set pieces, turrets and ships are never added to the selected list; they only
		// become the context-menu target, and become selectedUnit only when nothing else is
		// selected.
		if(unitManager.thisUnitStats.unitOwner == UnitOwnerTypes.AI || 
		   unitManager.thisUnitStats.unitType == UnitTypes.SetPiece || 
		   unitManager.thisUnitStats.unitType == UnitTypes.Turret || 
		   unitManager.thisUnitStats.unitType == UnitTypes.VehicleShip)
		{
			//Here can use context menu while another non portrait unit is selected,
			//However, the non-portrait unit must be cleared from the orders:
			if(selectedUnitsList.size == 0)
			{
				selectedUnit = currentUnit;
				selectedUnitManager = unitManager;

			}
			ShowContextMenu(currentUnit);

		}
		else
		{
			//Tap a selected unit to unselect it and clear it from the selected units:
			if(selectedUnitsList.Contains(unitManager))
			{
				SelectionHighlightPackage highlightPackage = new SelectionHighlightPackage();
				highlightPackage.showHighlight = false;
				Messenger<SelectionHighlightPackage>.Broadcast("selection_highlight",highlightPackage);
				Messenger<bool>.Broadcast("portrait_select_" + unitManager.thisUnitStats.unitName,false, MessengerMode.DONT_REQUIRE_LISTENER);
				currentUnit.SendMessage("UnitSelected",false);
				selectedUnitsList.Remove(unitManager);
				selectedUnit = null;
				selectedUnitManager = null;
				if(selectedUnitsList.size > 0 && !HUDContextMenu.contextMenuShowing)
				{
					return;
				}
				else
				{
					ClearSelectedUnits();
					return;
				}
			}
			//Select a unit:
			else if(!unitManager.NotDeadYet())
			{
				if(selectedUnitsList.size == 0)
				{
					selectedUnit = currentUnit;
					selectedUnitManager = unitManager;
					selectedUnitsList.Add(unitManager);
				}
				ShowContextMenu(currentUnit);
			}
			//Select a unit through the portrait:
			else if(selectedUnitsList.size >= 1 && portraitSelection)
			{
				//Check that this unit is not currently being carried by another unit:
				if(unitManager.CurrentUnitOrder() == UnitOrderTypes.Carried)
				{
					Messenger<bool>.Broadcast("portrait_select_" + unitManager.thisUnitStats.unitName,false, MessengerMode.DONT_REQUIRE_LISTENER);
					Messenger<string,string>.Broadcast("hud_message","titleInVehicle","unitInVehicle");
					return;
				}
				selectedUnit = currentUnit;
				selectedUnitManager = unitManager;
				Messenger.Broadcast("hudsubcontext_hide");
				Messenger.Broadcast("hudcontext_hide");
				if(onCommandLineVisible != null)
				{
					onCommandLineVisible(true);
				}
				
				//Clear ship selection highlight (if any):
				SelectionHighlightPackage highlightPackage = new SelectionHighlightPackage();
				highlightPackage.showHighlight = false;
				Messenger<SelectionHighlightPackage>.Broadcast("selection_highlight",highlightPackage);

				Messenger<bool>.Broadcast("portrait_select_" + unitManager.thisUnitStats.unitName,true, MessengerMode.DONT_REQUIRE_LISTENER);
				HideGrenadeRangeCircle();
				selectedUnitsList.Add(unitManager);
				currentUnit.SendMessage("UnitSelected",true);
			}
			//Tap a unit while one unit is selected:
			else if(selectedUnitsList.size == 1 && !portraitSelection)
			{
				ShowContextMenu(currentUnit);
			}
			//Select  a unit (and deselect previous) from the portrait:
			else
			{
				selectedUnit = currentUnit;
				selectedUnitManager = unitManager;

				
				selectedUnitsList.Add(unitManager);
				if(portraitSelection)
				{
					currentUnit.SendMessage("PlayStandingByVoiceChatter",SendMessageOptions.DontRequireReceiver);
					//Check that this unit is not currently being carried by another unit:
					if(unitManager.CurrentUnitOrder() != UnitOrderTypes.Carried)
					{
						ShowContextMenu(currentUnit);
					}
				}
				else
				{
					//Show command line:
					if(onCommandLineVisible != null)
					{
						onCommandLineVisible(true);
					}
				}
				//After this, check to see if the target is being carried and transfer messages and control to the
				//target unit that has this unit as a passenger:
				//Note: this is the only time this functionality is used, that of interception and transfer
				//of the selected unit to another unit. The protagonist uses this complex set up as you
				//will see in other scripts.
				if(unitManager.CurrentUnitOrder() == UnitOrderTypes.Carried)
				{
					//clear the first portrait selection:
					Messenger<bool>.Broadcast("portrait_select_" + unitManager.thisUnitStats.unitName,false, MessengerMode.DONT_REQUIRE_LISTENER);
					selectedUnit = unitManager.CurrentUnitTarget();
					selectedUnitManager = selectedUnit.GetComponent<BaseManager>();
					currentUnit = selectedUnit;
					unitManager = selectedUnitManager;
					//Show command line:
					if(onCommandLineVisible != null)
					{
						onCommandLineVisible(true);
					}
				}
				else
				{
					currentUnit.SendMessage("UnitSelected",true);
				}
				Messenger<bool>.Broadcast("portrait_select_" + unitManager.thisUnitStats.unitName,true, MessengerMode.DONT_REQUIRE_LISTENER);
				// The grenade circle and ship highlight only appear for a single selection, since
				// they are drawn around one unit.
				if(selectedUnitsList.size == 1)
				{
					ShowGrenadeRangeCircle(currentUnit.position, Globals.grenadeThrowingRange);

					//Highlight ship if portrait is not selected:
					if(!portraitSelection)
					{						
						SelectionHighlightPackage highlightPackage = new SelectionHighlightPackage();
						highlightPackage.position = currentUnit.position;
						highlightPackage.showHighlight = true;
						Messenger<SelectionHighlightPackage>.Broadcast("selection_highlight",highlightPackage);
					}
				}
			}
		}
		PauseGame(true);
	}
	
	//DRAG GESTURES: THIS INCLUDES SELECTINGS:
	
	private void OnDragBegin(DragGestureRecognizer source) 
	{
		//Do nothing if rotating or zooming with mouse:
		if(Input.GetMouseButton(1) || Input.GetMouseButton(2))
		{
			return;
		}
		//Do nothing when animations are active:
		if(CameraControlManager.cameraAnimationActive)
		{
			return;
		}
		if(Time.timeScale != 0)
		{
			// The pick radius is the same zoom-scaled value as for taps, e.g. zoom 5 gives 1.0.
			float zoomAmount = Mathf.Clamp(0.2f * CameraControlManager.zoomLevel,0.5f,3.0f);
			selectedUnit = PickUnit(source.StartPosition,zoomAmount);
			
			target = null;
			targetPoint = new Vector3();
			if(selectedUnit != null)
			{
				selectionBoxActive = false;
				selectedUnitManager = selectedUnit.GetComponent<BaseManager>();
				// Turrets, enemies (unless enemy control is on), vehicles, dead player units and
				// stunned units cannot start a drag order; all leave selectedUnit null.
				if(selectedUnitManager.thisUnitStats.unitType == UnitTypes.Turret)
				{
					selectedUnit = null;
					selectedUnitManager = null;
					return;
				}
				//Check if the selected unit is enemy, if so, do not select it unless its
				//enemy units are enabled (Bootleg debugger):
				if(selectedUnitManager.thisUnitStats.unitOwner == UnitOwnerTypes.AI)
				{
					if(!Globals.enemyControlEnabled)
					{
						selectedUnit = null;
						selectedUnitManager = null;
						return;
					}
				}
				else if(selectedUnitManager.thisUnitStats.unitOwner == UnitOwnerTypes.Vehicle)
				{
					
					if(selectedUnitManager.thisUnitStats.unitType == UnitTypes.VehicleMech || selectedUnitManager.thisUnitStats.unitType == UnitTypes.VehicleTank 
					   || selectedUnitManager.thisUnitStats.unitType == UnitTypes.VehicleWheeled)
					{
						Messenger<string,string>.Broadcast("hud_message",string.Empty,"vehicleEmpty");
					}
					selectedUnit = null;
					selectedUnitManager = null;
					return;
				}
				else if(selectedUnitManager.thisUnitStats.unitOwner == UnitOwnerTypes.Player)
				{
					if(!selectedUnitManager.NotDeadYet())
					{
						selectedUnit = null;
						selectedUnitManager = null;
						return;
					}
				}
				if(selectedUnitManager.CurrentUnitOrder() == UnitOrderTypes.Stunned)
				{
					Messenger<string,string>.Broadcast("hud_message",string.Empty,"unitStunned");
					selectedUnitManager = null;
					selectedUnit = null;
					return;
				}
				dragLineRenderer.enabled=true;
				dragLineRenderer.SetPosition(0,selectedUnit.position);
				dragLineRenderer.SetPosition(1,selectedUnit.position);
				currentDragState = DragHoldState.None;
				// Starts the hold clock at drag begin so a drag that never moves can still become
				// a hold.
				dragHoldTimer = Time.realtimeSinceStartup;
				currentDragGesture = source;
				//Show commandline if the player has selected a soldier:
				if(onCommandLineVisible != null && selectedUnitManager.thisUnitStats.unitType == UnitTypes.Infantry)
				{
					onCommandLineVisible(true);
				}
				if(Globals.pauseOrdersMode && LevelManager.currentMissionType == MissionTypes.Infantry)
				{
					PauseGame(true);
				}
			}
			else
			{
				// Without a unit under the finger, Ctrl plus drag starts a selection box;
				// otherwise the drag pans the camera in OnDragMove.
				if(Globals.currentControlType == ControlTypes.KeyboardMouse)
				{
					if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
					{
						selectionBoxActive = true;
					}
				}
			}
		}
	}
	
	private void OnDragMove(DragGestureRecognizer source) 
	{
		//Do nothing if rotating or zooming with mouse:
		if(Input.GetMouseButton(1) || Input.GetMouseButton(2))
		{
			return;
		}
		//Do nothing when animations are active:
		if(CameraControlManager.cameraAnimationActive)
		{
			return;
		}
		// The drag line is drawn only for a single unit dragged with no menu and no existing
		// selection; any other state pans the camera or updates the box.
		if(selectedUnit != null && !HUDContextMenu.contextMenuShowing && selectedUnitsList.size == 0 && selectedUnitManager.thisUnitStats.unitOwner != UnitOwnerTypes.AI)
		{
			Vector3 startPoint = selectedUnit.transform.position;
			startPoint.y+=0.2f;
			dragLineRenderer.SetPosition(0,startPoint);
			// endPosYOffset shifts the sampled point vertically in screen space, e.g. to aim above
			// a fingertip.
			Ray ray = Camera.mainCamera.ScreenPointToRay(new Vector3(source.Position.x,source.Position.y+endPosYOffset,0));
			RaycastHit hit;
			Vector3 endPos = lastEndWorldPos;
			LayerMask layerMask = 1 << Globals.layerHexes;
			if(Globals.usingRAINAI)
			{
				layerMask = (1 << Globals.layerWalkable) + (1 << Globals.layerT4M);
			}
			if(Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
			{
				endPos = hit.point;
				endPos.y+=0.1f;
				lastEndWorldPos = endPos;
				lastEndScreenPos = new Vector3(source.Position.x,source.Position.y+endPosYOffset,0);
			}	
			LayerMask coverLayerMask = (1 << Globals.layerCover);
			LayerMask enemyLayerMask = (1 << Globals.layerEnemyUnit) + (1 << Globals.layerItem);
			Color endlineColor = Color.green;
			RaycastHit tapHit;
			UnitOrderTypes endLineOrder = UnitOrderTypes.Move;
			// In infantry missions the line colour previews the order: red for an enemy unit,
			// yellow for cover (infantry only), green for a plain move.
			if(LevelManager.currentMissionType == MissionTypes.Infantry)
			{
				if(Physics.Raycast(ray, out tapHit, Mathf.Infinity, enemyLayerMask))
				{
					if(tapHit.collider.CompareTag("unit"))
					{
						endlineColor = Color.red;
						endLineOrder = UnitOrderTypes.AttackRanged;
					}
				}
				else if(selectedUnitManager.thisUnitStats.unitType == UnitTypes.Infantry && Physics.Raycast(ray, Mathf.Infinity, coverLayerMask))
				{
					endLineOrder = UnitOrderTypes.MoveToCover;
					endlineColor = Color.yellow;
				}
				dragLineRenderer.SetColors(endlineColor,endlineColor);
				Messenger<UnitOrderTypes,Vector3>.Broadcast("hud_default_action",endLineOrder,lastEndWorldPos);
			}
					

			dragLineRenderer.SetPosition(1,endPos);
			//***wait so the user can decide if he wants to select something with another unit

			currentDragGesture = source;
			// MoveDelta is per frame: a squared move below 2 counts as the finger resting, e.g. a
			// 1x1 pixel move (sqr 2) already counts as moving.
			if(source.MoveDelta.SqrMagnitude() < minSqrMoveDeltaForHold)
			{
				if(currentDragState != DragHoldState.Holding)
				{
					//Do not reset the hold timer if it's holding at the point
					currentDragState = DragHoldState.Waiting;
				}
			}
			else
			{
				//If the player is not holding, reset the hold timer to Zero:
				//Make sure it's not cancelled:
				if(currentDragState != DragHoldState.Cancelled)
				{
					currentDragState = DragHoldState.Waiting;
					dragHoldTimer = Time.realtimeSinceStartup;
				}
			}
		}
		else
		{
			//Camera drag:
			if(selectionBoxActive)
			{
				for(int i=0;i<playerUnitsList.size;i++)
				{
					Vector3 unitPos = Camera.main.WorldToScreenPoint(playerUnitsList[i].transform.position);
					unitPos.y = Screen.height - unitPos.y;
					// allowInverse is true so the negative-size rect built in OnGUI still tests
					// correctly; unit positions are flipped to the same top-left space first.
					if(selectionBoxRect.Contains(unitPos,true))
					{
						if(!selectionBoxUnitList.Contains(playerUnitsList[i]))
						{
							//First one Show command line
							if(selectionBoxUnitList.size == 0)
							{
								UnitSelected(false,playerUnitsList[i].transform);			
							}
							//Later ones portrait selected.
							else
							{
								UnitSelected(true,playerUnitsList[i].transform);	
							}
							
							selectionBoxUnitList.Add(playerUnitsList[i]);
						}
					}
					else
					{
						//Unselect unit if so the box does not contain it:
						if(selectionBoxUnitList.Contains(playerUnitsList[i]))
						{
							UnitSelected(false,playerUnitsList[i].transform);	
							selectionBoxUnitList.Remove(playerUnitsList[i]);
						}
					}
				}
			}
			else
			{
				Messenger<Vector2>.Broadcast("camera_drag",source.MoveDelta);
			}

		}
	}
	
	private void OnDragEnd(DragGestureRecognizer source) 
	{
		//Do nothing when animations are active:
		if(CameraControlManager.cameraAnimationActive)
		{
			return;
		}
		Messenger.Broadcast("hud_default_action_hide");
		selectionBoxActive = false;
		if(Globals.currentControlType == ControlTypes.KeyboardMouse)
		{
			// The box membership list is reset only for keyboard and mouse, the only control type
			// that can start a box.
			selectionBoxUnitList.Clear();
		}
		
		// Cancelled is set by a completed hold or by a right mouse release; either way the lifting
		// of the finger must not issue a second order.
		if(currentDragState ==  DragHoldState.Cancelled)
		{
			return;
		}

		// An order is given only for a single dragged unit with no menu open and no list
		// selection; other drags end with just the resets above.
		if(selectedUnit != null && !HUDContextMenu.contextMenuShowing && selectedUnitsList.size == 0)
		{	
			if(onCommandLineVisible != null)
			{
				onCommandLineVisible(false);
			}
			dragLineRenderer.enabled=false;
			
			targetPoint = lastEndScreenPos;
			
			//Picks the unit tapped, if tap was on unit: FYI: These sphere cast sizes can be reduced to accurately select players
			//and enemies by a subtle Tap, but have been increased to add ease of play.
			float zoomAmount = Mathf.Clamp(0.1f * CameraControlManager.zoomLevel,0.1f,1.0f);
			target = PickUnit(new Vector3(source.Position.x,source.Position.y + endPosYOffset,0),zoomAmount);

			// Once the dragging has ended, check if the player was trying to select a unit or a location:
			//First check if the player selected unit was one of his/her units and if he has any obstacles on his way
			//and as a result held his position waiting to see other options.
			if(currentDragState ==  DragHoldState.Holding && LevelManager.currentMissionType != MissionTypes.SpaceShip)
			{
				ShowContextMenu(target);
				currentDragState = DragHoldState.Cancelled;
				//Here he means NOT to give the order. But He wants the users to select where the user wants
				//the unit to go to and wants to see all the action set. So this may come a bit strange
				//as the user might want to just simply select this unit and then click where to go to.
				//Because of the way the fingerGestures system works the distinction cannot be done
				//my me and thus is left to the user to decide if to hold or not...
				//I have added a contextMenu for this choice so that the user has the advantage of the
				//quik method and the hold method depending in what the user wants.
			}
			else
			{
				DefaultOrders();
				currentDragState = DragHoldState.None;
				// Unpauses after a drag order unless a portrait squad is still being built.
				if(Globals.pauseOrdersMode && !portraitsSelected)
				{
					PauseGame(false);
				}
			}
		}
	}
	
	
	
	//***ROTATION GESTURES:
	
	private void OnRotateBegin(RotationGestureRecognizer source) 
	{
		currentGesture = InputGestureTypes.Rotate;
		
	}
	
	private void OnRotateMove(RotationGestureRecognizer source) 
	{
		Messenger<float>.Broadcast("camera_rotate",source.RotationDelta * -1);
		currentGesture = InputGestureTypes.Rotate;
	}
	
	private void OnRotateEnd(RotationGestureRecognizer source) 
	{
		currentGesture = InputGestureTypes.None;
		
	}
	
	
	
	//***PINCH GESTURES:
	
	private void OnPinchBegin(PinchGestureRecognizer source) 
	{
		currentGesture = InputGestureTypes.Pinch;
	}
	
	private void OnPinchMove(PinchGestureRecognizer source) 
	{
		currentGesture = InputGestureTypes.Pinch;
		Messenger<float>.Broadcast("camera_zoom",source.Delta * 10);
	}
	
	private void OnPinchEnd(PinchGestureRecognizer source) 
	{
		currentGesture = InputGestureTypes.None;
	}
	
	
	
	
	/// <summary>
	/// Issues the order implied by target and targetPoint. Squad orders apply only with two or more
	/// portrait selections; a single portrait uses that unit. Always clears the selection, except
	/// on the early returns for a target without manager or stats.
	/// </summary>
	private void DefaultOrders()
	{
		//Check if we are using squad orders:
		bool squadOrders = false;
		if(portraitsSelected)
		{
			if(selectedUnitsList.size > 1)
			{
				squadOrders = true;
			}
			else
			{
				// With portraitsSelected set the list is expected to be non-empty; index 0 is read
				// without a size check.
				selectedUnit = selectedUnitsList[0].transform;
			}
		}
		else
		{
			PauseGame(false);
		}
		
		
		if(target != null)
		{
			//Check what was selected and order based on who was selected:
			//First check that the unit is alive: Take care of null reference exception
			//Afther a unit has been killed (Optional, but I thought it'd be good and realistic)
			BaseManager targetManager = target.GetComponent<BaseManager>();
			if(targetManager == null)
			{
				return;
			}
			UnitStats targetStats = targetManager.thisUnitStats;
			if(targetStats == null)
			{
				return;
			}
			//Player (Friendly):
			if(targetStats.unitOwner == UnitOwnerTypes.Player)
			{
				if(!squadOrders)
				{
					if(targetStats.hasCapacity)
					{
						if(selectedUnitManager.thisUnitStats.unitType == UnitTypes.Infantry)
						{
							selectedUnit.SendMessage("SetGoalOrder", UnitOrderTypes.Mount);
							selectedUnit.SendMessage("OrderEmbark", target);
						}
					}
					else
					{
						selectedUnit.SendMessage("SetGoalOrder", UnitOrderTypes.Move);
						// targetPoint is a screen position, not a world point; the unit handles
						// the conversion.
						selectedUnit.SendMessage("OrderMove", targetPoint);
						selectedUnit.SendMessage("PlayMoveVoiceChatter", SendMessageOptions.DontRequireReceiver);
					}
				}
				else
				{
					MoveAllUnits(true,false);
				}
			}
			//Enemy:
			else if(targetStats.unitOwner == UnitOwnerTypes.AI)
			{
				if(!squadOrders)
				{
					selectedUnit.SendMessage("SetGoalOrder", UnitOrderTypes.AttackRanged);
					selectedUnit.SendMessage("OrderRangedAttack", target);
					selectedUnit.SendMessage("PlayAttackVoiceChatter", SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					AttackAllUnits(true);
				}
			}
			//Vehicle:
			else if(targetStats.unitOwner == UnitOwnerTypes.Vehicle)
			{
				//Check that we're not using the squad controls, targeting a vehicle:
				if(squadOrders)
				{
					selectedUnit = selectedUnitsList[0].transform;
				}
				if(selectedUnitManager.thisUnitStats.unitType == UnitTypes.Infantry)
				{
					if(targetStats.hasCapacity)
					{
						selectedUnit.SendMessage("SetGoalOrder", UnitOrderTypes.Mount);
						selectedUnit.SendMessage("OrderEmbark", target);
					}
				}
			}
			
			
		}
		else
		{
			//Order to move:
			if(!squadOrders)
			{
				selectedUnit.SendMessage("SetGoalOrder", UnitOrderTypes.Move);
				selectedUnit.SendMessage("OrderMove", targetPoint);
				selectedUnit.SendMessage("PlayMoveVoiceChatter", SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				MoveAllUnits(true,false);
			}
		}
		ClearSelectedUnits();
	}
	
	
	
	
	
	/// <summary>
	/// Builds the context menu package: nine button slots, with slot 8 always Close; slots 2 and 4
	/// map to item slots 0 and 1, as read back in OnContextMenuOrder.
	/// </summary>
	private void ShowContextMenu(Transform tapTarget)
	{
		//Dismiss command line:
		if(onCommandLineVisible != null)
		{
			onCommandLineVisible(false);
		}
		
		
		bool holdingGrenade = false;
		
		bool squadCommand = false;
		// Two or more selections make this a squad menu; exactly one makes it the active unit so
		// later checks read its stats.
		if(selectedUnitsList.size > 1)
		{
			squadCommand = true;
		}
		else if(selectedUnitsList.size == 1)
		{
			selectedUnit = selectedUnitsList[0].transform;
			selectedUnitManager = selectedUnitsList[0];
		}
		//Setup unit stats if a unit is selected:
		UnitStats selectedUnitStats = null;
		if(selectedUnit != null && selectedUnitManager != null)
		{
			selectedUnitStats = selectedUnitManager.thisUnitStats;
		}
		
		//Setup context menu:
		
 		//Visible options:
		ContextPackage package = new ContextPackage();
		package.ButtonActions = new UnitOrderTypes[9];
		package.Items = new ItemTypes[2];
		package.ItemModels = new ItemModels[2];
		for(int i=0; i< package.ButtonActions.Length;i++)
		{
			package.ButtonActions[i] = UnitOrderTypes.None;
		}
		//Every selection has the close button:
		package.ButtonActions[8] = UnitOrderTypes.Close;


		//==================================
		//OPTIONS:
		//PORTRAIT OPTIONS:
		if(tapTarget == null)
		{
			//TAP ON EMPTY HEX: PORTRAIT
			//TAP ON EMPTY HEX: PORTRAIT
			//TAP ON EMPTY HEX: PORTRAIT
			if(LevelManager.currentMissionType == MissionTypes.SpaceShip)
			{
				// In spaceship missions a tap on empty space shows no menu at all.
				return;
			}
			package.targetPoint = lastEndWorldPos;
			package.ButtonActions[0] = UnitOrderTypes.Move;
			if(!squadCommand && selectedUnitStats != null)
			{

				// Checks the stats item list length but loops over the manager's equippedItems;
				// the two arrays are assumed to match.
				if(selectedUnitStats.unitItems.Length > 0)
				{
					//Check that there is a valid item:
					for(int i=0 ;i < selectedUnitManager.equippedItems.Length; i++)
					{
						if(selectedUnitManager.equippedItems[i] == null) //only use this item if it's not null
						{
							continue;
						}
						ItemStats itemStats = selectedUnitManager.equippedItems[i].GetComponent<ItemStats>();
						if(itemStats != null)
						{
							if(itemStats.itemQuantity > 0)
							{
								if(itemStats.canTargetTerrain)
								{
									//Indoor level check:
									if(LevelManager.isIndoorLevel && !itemStats.canUseIndoors)
									{
										continue;
									}
									// The grenade launcher is offered only while the current
									// weapon is a rifle.
									if(itemStats.itemModel == ItemModels.GrenadeLauncher)
									{
										if(selectedUnitManager.currentWeaponStats.weaponType != WeaponTypes.Rifle)
										{
											continue;
										}
									}
									// Item slot i is shown on button 2 for i 0 and button 4
									// otherwise, and Items and ItemModels have length 2, so only
									// two equipped items are supported.
									if(i == 0)
									{
										package.ButtonActions[2] = UnitOrderTypes.UseItem;
									}
									else
									{
										package.ButtonActions[4] = UnitOrderTypes.UseItem;
									}	
									package.Items[i] = itemStats.itemType;
									package.ItemModels[i] = itemStats.itemModel;
								}
								//Set the hasGrenade flag:
								if(itemStats.itemType == ItemTypes.Grenade)
								{
									holdingGrenade = true;
								}
							}
						}
					}
				}
				//Infantry related items:
				if(selectedUnitStats.canMove && selectedUnitStats.unitType == UnitTypes.Infantry)
				{
					package.ButtonActions[1] = UnitOrderTypes.Stealth;
					package.ButtonActions[6] = UnitOrderTypes.MoveAll;
				}
				if(selectedUnitStats.canFireRanged)
				{
					package.ButtonActions[3] = UnitOrderTypes.Defend;
				}
				// Dismount overwrites MoveAll in slot 6 when the unit carries others; for retreat
				// below, the later assignment wins.
				if(selectedUnitStats.hasCapacity)
				{
					package.ButtonActions[6] = UnitOrderTypes.Dismount;
				}
				if(!selectedUnitStats.hasPortrait && selectedUnitStats.unitType != UnitTypes.SetPiece)
				{
					if(selectedUnitStats.unitType != UnitTypes.VehicleFighterShip && selectedUnitStats.unitType != UnitTypes.VehicleShip)
					{
						package.ButtonActions[5] = UnitOrderTypes.Stats;
					}
				}
			}
			else if(squadCommand)
			{
				package.ButtonActions[1] = UnitOrderTypes.StealthAll;
			}
			//Show default menu:
			else
			{
				package.ButtonActions[0] = UnitOrderTypes.None;
				package.ButtonActions[1] = UnitOrderTypes.StealthAll;
				package.ButtonActions[6] = UnitOrderTypes.MoveAll;
			}

		}
		//TAP ON SELECTED UNIT: PORTRAIT
		//TAP ON SELECTED UNIT: PORTRAIT
		//TAP ON SELECTED UNIT: PORTRAIT
		else if(tapTarget == selectedUnit && !squadCommand)
		{
			target = tapTarget;
			BaseManager unitManager = target.GetComponent<BaseManager>();
			UnitStats unitStats = unitManager.thisUnitStats;
			package.targetPoint = target.transform.position;
			//Player (Friendly):
			if(unitStats != null)
			{
				//Friendly unit:
				if(unitStats.unitOwner == UnitOwnerTypes.Player)
				{
					//Mission specific options:
					//SpaceShip targeting:
					if(LevelManager.currentMissionType == MissionTypes.SpaceShip)
					{
						package.ButtonActions[1] = UnitOrderTypes.SwapMissiles;
						if(!LevelManager.resupplyInProgress)
						{
							package.ButtonActions[2] = UnitOrderTypes.Resupply;
						}
						package.ButtonActions[3] = UnitOrderTypes.Shields;
					}
					else if(unitManager.CurrentUnitOrder() != UnitOrderTypes.Stunned && unitManager.CurrentUnitOrder() != UnitOrderTypes.DEAD)
					{
						//Can this one fire...
						if(selectedUnitStats.canFireRanged)
						{
							//Can swap weapons:
							if(selectedUnitStats.unitType == UnitTypes.Infantry && selectedUnitStats.unitWeapons.Length > 1)
							{
								package.ButtonActions[1] = UnitOrderTypes.SwapWeapon;
							}
							//Allow turrets to be called out:
							if(selectedUnitStats.unitType != UnitTypes.Turret || selectedUnitStats.unitType != UnitTypes.SetPiece)
							{
								//If the unit is on Defend mode, show the engage button:
								if(unitManager.GoalUnitOrder() == UnitOrderTypes.Defend)
								{
									package.ButtonActions[3] = UnitOrderTypes.Engage;
								}
								else
								{
									package.ButtonActions[3] = UnitOrderTypes.Defend;
								}
							}
						}
						//Yours can dismount:
						if(selectedUnitStats.hasCapacity)
						{
							package.ButtonActions[6] = UnitOrderTypes.Dismount;
						}
						//Only yours can retreat as well:
						if(selectedUnitStats.canMove && selectedUnitStats.unitType == UnitTypes.Infantry)
						{
							package.ButtonActions[6] = UnitOrderTypes.Retreat;
						}
						//Check if there are items available:
						if(selectedUnitManager.equippedItems.Length > 0)
						{
							//Check that there is a valid item:
							for(int i=0 ;i < selectedUnitManager.equippedItems.Length; i++)
							{
								if(selectedUnitManager.equippedItems[i] == null) //only use this item if it's not null
								{
									continue;
								}
								ItemStats itemStats = selectedUnitManager.equippedItems[i].GetComponent<ItemStats>();
								if(itemStats != null)
								{
									if(itemStats.itemQuantity > 0)
									{
										//Check if the example is repearing an object that needs no repair:
										if(itemStats.canTargetSelf)
										{
											//Indoor level check:
											if(LevelManager.isIndoorLevel && !itemStats.canUseIndoors)
											{
												continue;
											}
											
											// A medical item on self is hidden when the unit is at
											// full health.
											if(itemStats.itemType == ItemTypes.Medical && itemStats.targetUnitTypes.Contains(selectedUnitStats.unitType)
											   && selectedUnitStats.HitPoints == selectedUnitStats.MaxHitPoints)
											{
												continue;
											}
											if(i == 0)
											{
												package.ButtonActions[2] = UnitOrderTypes.UseItem;
											}
											else
											{
												package.ButtonActions[4] = UnitOrderTypes.UseItem;
											}	
											package.Items[i] = itemStats.itemType;
											package.ItemModels[i] = itemStats.itemModel;
										}
										//Set the hasGrenade flag:
										if(itemStats.itemType == ItemTypes.Grenade)
										{
											holdingGrenade = true;
										}
									}
								}
							}
						}

					}
					else if(unitManager.CurrentUnitOrder() == UnitOrderTypes.DEAD && LevelManager.bioHumans > 0)
					{
						package.ButtonActions[1] = UnitOrderTypes.Revive;
					}
				}
				//Enemy unit:
				else if(unitStats.unitOwner == UnitOwnerTypes.AI)
				{
					target = tapTarget;

					package.targetPoint = target.transform.position;
					//Level speecific items:
					if(LevelManager.currentMissionType == MissionTypes.Infantry)
					{
						package.ButtonActions[1] = UnitOrderTypes.AttackAll;
					}
					else if(LevelManager.currentMissionType == MissionTypes.SpaceShip)
					{
						package.ButtonActions[2] = UnitOrderTypes.FocusFire;
					}
					
				}
				
				if(selectedUnitStats.unitType != UnitTypes.SetPiece && selectedUnitStats.unitType!= UnitTypes.VehicleFighterShip && selectedUnitStats.unitType!= UnitTypes.VehicleShip)
				{
					if(LevelManager.currentMissionType != MissionTypes.SpaceShip)
					{
						package.ButtonActions[5] = UnitOrderTypes.Stats;
					}
				}
			}
		}
		//TAP ON OTHER OBECTS:
		//TAP ON OTHER OBECTS:
		//TAP ON OTHER OBECTS:
		//TAP ON OTHER OBECTS:
		//TAP ON OTHER OBECTS:
		//TAP ON OTHER OBECTS:
		//TAP ON OTHER OBECTS:
		//TAP ON OTHER OBECTS:
		//TAP ON OTHER OBECTS:
		//TAP ON OTHER OBECTS:
		else
		{		
			BaseManager unitManager = tapTarget.GetComponent<BaseManager>();
			UnitStats unitStats = unitManager.thisUnitStats;
			package.targetPoint = tapTarget.transform.position;

			if(unitStats != null && !squadCommand)
			{
				//Player (Friendly):
				if(unitStats.unitOwner == UnitOwnerTypes.Player)
				{
					//Check if there are items available:
					if(selectedUnitManager.equippedItems.Length > 0)
					{
						//Check that there is a valid item:
						for(int i=0 ;i < selectedUnitManager.equippedItems.Length; i++)
						{
							if(selectedUnitManager.equippedItems[i] == null) //only use this item if it's not null
							{
								continue;
							}
							ItemStats itemStats = selectedUnitManager.equippedItems[i].GetComponent<ItemStats>();
							if(itemStats != null)
							{
								if(itemStats.itemQuantity > 0)
								{
									//Check if the example is repearing an object that needs no repair:
									if(itemStats.canTargetFriendlyUnit)
									{
										//Indoor level check:
										if(LevelManager.isIndoorLevel && !itemStats.canUseIndoors)
										{
											continue;
										}
										if(itemStats.itemType == ItemTypes.Medical || itemStats.itemType == ItemTypes.Repair)
										{
											//match unit with medical facilities:
											if(itemStats.targetUnitTypes.Contains(unitStats.unitType) && unitStats.HitPoints < unitStats.MaxHitPoints)
											{
												if(i == 0)
												{
													package.ButtonActions[2] = UnitOrderTypes.UseItem;
												}
												else
												{
													package.ButtonActions[4] = UnitOrderTypes.UseItem;
												}	
												package.Items[i] = itemStats.itemType;
												package.ItemModels[i] = itemStats.itemModel;
											}
										}
									}
									//Set the hasGrenade flag:
									if(itemStats.itemType == ItemTypes.Grenade)
									{
										holdingGrenade = true;
									}
								}
							}
						}
					}
					//Show mount button on player vehicles only:
					//This in only available when not in a squad command:
					if(unitStats.hasCapacity)
					{
						package.ButtonActions[0] = UnitOrderTypes.Mount;
					}
					else
					{
						package.ButtonActions[0] = UnitOrderTypes.None;
					}
				}
				//Enemy unit:
				else if(unitStats.unitOwner == UnitOwnerTypes.AI)
				{
					//Check if there are items available:
					if(selectedUnitManager.equippedItems.Length > 0)
					{
						//Check that there is a valid item:
						for(int i=0 ;i < selectedUnitManager.equippedItems.Length; i++)
						{
							if(selectedUnitManager.equippedItems[i] == null) //only use this item if it's not null
							{
								continue;
							}
							ItemStats itemStats = selectedUnitManager.equippedItems[i].GetComponent<ItemStats>();
							if(itemStats != null)
							{
								if(itemStats.itemQuantity > 0)
								{
									//Check if the example is repearing an object that needs no repair:
									if(itemStats.canTargetEnemyUnit)
									{
										//Indoor level check:
										if(LevelManager.isIndoorLevel && !itemStats.canUseIndoors)
										{
											continue;
										}
										if(itemStats.itemModel == ItemModels.GrenadeLauncher)
										{
											if(selectedUnitManager.currentWeaponStats.weaponType != WeaponTypes.Rifle)
											{
												continue;
											}
										}
										if(i == 0)
										{
											package.ButtonActions[2] = UnitOrderTypes.UseItem;
										}
										else
										{
											package.ButtonActions[4] = UnitOrderTypes.UseItem;
										}	
										package.Items[i] = itemStats.itemType;
										package.ItemModels[i] = itemStats.itemModel;
									}
									//Set the hasGrenade flag:
									if(itemStats.itemType == ItemTypes.Grenade)
									{
										holdingGrenade = true;
									}
								}
							}
						}
					}
					// On difficulty level 0 an enemy currently in melee cannot be targeted, and
					// the player gets a message instead of attack buttons.
					if(Globals.myPlayerStats.difficultyLevel == 0 && unitManager.CurrentUnitOrder() == (UnitOrderTypes.AttackMelee))
					{
						Messenger<string,string>.Broadcast("hud_message","cannotAttack","cannotAttackDescription");
					}
					else
					{
						if(LevelManager.currentMissionType == MissionTypes.Infantry)
						{
							package.ButtonActions[1] = UnitOrderTypes.AttackAll;
							package.ButtonActions[0] = UnitOrderTypes.AttackRanged;
						}
						else if(LevelManager.currentMissionType == MissionTypes.SpaceShip)
						{
							package.ButtonActions[2] = UnitOrderTypes.FocusFire;
						}
					}
					//This only shows melee attack button for those units infantry or turret.
					//Cannot melee vehicles for obvious reasons:
					if(selectedUnitStats.canMelee)
					{
						if(unitStats.unitType == UnitTypes.Infantry || unitStats.unitType == UnitTypes.SetPiece)
						{
							package.ButtonActions[3] = UnitOrderTypes.AttackMelee;
							//If already in melee attack, do not show these buttons.
							if(unitManager.CurrentUnitOrder() != UnitOrderTypes.AttackMelee && unitManager.CurrentUnitOrder() != UnitOrderTypes.AttackRanged)
							{
								//Enemy Androids are ONLY killed, not incapacitated.
								if(selectedUnitStats.unitType != UnitTypes.Android && unitStats.unitType != UnitTypes.SetPiece)
								{
									package.ButtonActions[5] = UnitOrderTypes.AttackIncapacitate;
								}
							}
						}
					}

				}
				//Vehicle:
				else if(unitStats.unitOwner == UnitOwnerTypes.Vehicle)
				{
					//Mounting:
					if(unitStats.hasCapacity && selectedUnitStats.unitType == UnitTypes.Infantry)
					{
						package.ButtonActions[0] = UnitOrderTypes.Mount;
					}
					//Vehicle Specific Items:
					//Not Turrets or vehicles:
					if(unitStats.unitType != UnitTypes.Infantry || unitStats.unitType != UnitTypes.SetPiece)
					{
						//Check if there are items available:
						for(int i=0 ;i < selectedUnitManager.equippedItems.Length; i++)
						{
							if(selectedUnitManager.equippedItems[i] == null) //only use this item if it's not null
							{
								continue;
							}
							ItemStats itemStats = selectedUnitManager.equippedItems[i].GetComponent<ItemStats>();
							if(itemStats != null)
							{
								if(itemStats.itemQuantity > 0)
								{
									//Specific items:
									//Repair:
									if(itemStats.itemType == ItemTypes.Repair && itemStats.targetUnitTypes.Contains(unitStats.unitType))
									{
										//Indoor level check:
										if(LevelManager.isIndoorLevel && !itemStats.canUseIndoors)
										{
											continue;
										}
										if(i == 0)
										{
											package.ButtonActions[2] = UnitOrderTypes.UseItem;
										}
										else
										{
											package.ButtonActions[4] = UnitOrderTypes.UseItem;
										}	
										package.Items[i] = itemStats.itemType;
										package.ItemModels[i] = itemStats.itemModel;
									}
									//Set the hasGrenade flag:
									if(itemStats.itemType == ItemTypes.Grenade)
									{
										holdingGrenade = true;
									}
								}
							}
						}
						
					}
				}
			}
			else if(unitStats != null && squadCommand)
			{
				//Enemy:
				if(unitStats.unitOwner == UnitOwnerTypes.AI)
				{
					package.ButtonActions[0] = UnitOrderTypes.AttackRanged;
					package.ButtonActions[1] = UnitOrderTypes.AttackAll;
				}
				//Player (Friendly):
				else if(unitStats.unitOwner == UnitOwnerTypes.Player)
				{
					package.ButtonActions[0] = UnitOrderTypes.Move;
					package.ButtonActions[6] = UnitOrderTypes.MoveAll;
					package.ButtonActions[1] = UnitOrderTypes.Stealth;
				}
			}
		}
		
		Messenger<ContextPackage>.Broadcast("hudcontext_show",package);
		if(holdingGrenade)
		{
			ShowGrenadeRangeCircle(selectedUnit.position, Globals.grenadeThrowingRange);
		}
		// Forces a garbage collection on every menu open, which can stall a frame.
		System.GC.Collect();
	}
	
	
	
	
	//CONTEXT MENU LISTENING FUNCTION:
	private void OnContextMenuOrder(UnitOrderTypes order, int buttonID)
	{
		//Hide grenade range circle;
		HideGrenadeRangeCircle();
		
		//Clear ship selection highlight (if any):
		SelectionHighlightPackage highlightPackage = new SelectionHighlightPackage();
		highlightPackage.showHighlight = false;
		Messenger<SelectionHighlightPackage>.Broadcast("selection_highlight",highlightPackage);
		
		if(selectedUnitManager != null)
		{
			Messenger<bool>.Broadcast("portrait_select_" + selectedUnitManager.thisUnitStats.unitName,false, MessengerMode.DONT_REQUIRE_LISTENER);
		}
		// The single-unit branch covers a plain selection or one portrait; squads use the second
		// branch and no-selection menus the third.
		if(!portraitsSelected && selectedUnit != null || (portraitsSelected && selectedUnitsList.size == 1 && selectedUnit != null))
		{
			if(LevelManager.currentMissionType == MissionTypes.SpaceShip)
			{
				// In spaceship missions orders always go to the player's ship regardless of what
				// was tapped.
				selectedUnit = playerUnitsList[0].transform;
			}
			UnitStats unitStats = selectedUnitManager.thisUnitStats;
			if(unitStats != null)
			{
				selectedUnit.SendMessage("SetGoalOrder",order); //This makes sure we always give a goal order message when order is created to allow interaction with orders system.
				switch(order)
				{
					case(UnitOrderTypes.UseItem):
						ItemPackage itemPackage = new ItemPackage();
						// Button IDs 2 and 4 map to item slots 0 and 1; any other ID leaves the
						// package's default index.
						if(buttonID == 2)
						{
							itemPackage.itemIndex = 0;
						}
						else if(buttonID == 4)
						{
							itemPackage.itemIndex = 1;
						}
						itemPackage.targetPosition = lastEndWorldPos;
						itemPackage.targetTransform = target;
						//If the item is of a falsenade, then don't let it be targeted against the wall,
						//This new version only blocks attempts to use against a wall:
						bool blockFalsenade = false;
						if(selectedUnitManager.equippedItems[itemPackage.itemIndex].GetComponent<ItemStats>().canTargetTerrain)
						{
							LayerMask wallLayerMask = 1 << Globals.layerWall;
							// Terrain-targeted items are blocked when any wall collider lies
							// within 1 unit of the target point.
							Collider[] hitColliders = Physics.OverlapSphere(lastEndWorldPos, 1.0f, wallLayerMask);
							
							for(int i=0;i<hitColliders.Length; i++)
							{
								if(hitColliders[i].gameObject.layer == Globals.layerWall)
								{
									blockFalsenade = true;
									break;
								}
							}
						}
						if(blockFalsenade)
						{
							Messenger<string,string>.Broadcast("hud_message",string.Empty,"blocked");
						}
						else
						{
							selectedUnit.SendMessage("OrderUseItem",itemPackage);
						}
						break;
					case(UnitOrderTypes.Dismount):
						selectedUnit.SendMessage("OrderDeployPassengers", PickLocation(targetPoint));
						break;
					case(UnitOrderTypes.Mount):
						selectedUnit.SendMessage("OrderEmbark",target);
						break;
					case(UnitOrderTypes.Defend):
						selectedUnit.SendMessage("OrderDefend", targetPoint);
						break;
					case(UnitOrderTypes.AttackMelee):
						selectedUnit.SendMessage("OrderMeleeAttack", target);
						selectedUnit.SendMessage("PlayAttackVoiceChatter", SendMessageOptions.DontRequireReceiver);
						break;
					case(UnitOrderTypes.AttackRanged):
						selectedUnit.SendMessage("OrderRangedAttack", target);
						selectedUnit.SendMessage("PlayAttackVoiceChatter", SendMessageOptions.DontRequireReceiver);
						break;
					case(UnitOrderTypes.SwapWeapon):
						selectedUnit.SendMessage("OrderSwapWeapons");
						break;
					case(UnitOrderTypes.Retreat):
						selectedUnit.SendMessage("OrderRetreat");
						break;
					case(UnitOrderTypes.Stealth):
						selectedUnit.SendMessage("OrderWalk", targetPoint);
						selectedUnit.SendMessage("PlayStealthVoiceChatter", SendMessageOptions.DontRequireReceiver);
						break;
					case(UnitOrderTypes.AttackAll):
						AttackAllUnits(false);
						break;
					case(UnitOrderTypes.MoveAll):
						MoveAllUnits(false,false);
						break;
					case(UnitOrderTypes.Stats):
						Messenger<Transform>.Broadcast("hud_selection_info", selectedUnit);
						// Stats returns before ClearSelectedUnits so the selection survives while
						// the info panel is shown.
						return;
					case(UnitOrderTypes.AttackIncapacitate):
						selectedUnit.SendMessage("OrderIncapacitateAttack", target);
						selectedUnit.SendMessage("PlayAttackVoiceChatter", SendMessageOptions.DontRequireReceiver);
						break;
					case(UnitOrderTypes.Revive):
						selectedUnit.SendMessage("OrderRevive",false);
						break;
					//This is used to call back deployed support from defend mode:
					case(UnitOrderTypes.Engage):
						selectedUnit.SendMessage("SetGoalOrder", UnitOrderTypes.Idle);	//This is the same as recalling the unit to Idle.
						selectedUnit.SendMessage("PlayConfirmationVoiceChatter", SendMessageOptions.DontRequireReceiver);
						break;
					case(UnitOrderTypes.Close):
						selectedUnit.SendMessage("SetGoalOrder", UnitOrderTypes.Idle);	//This is the same as recalling the unit to Idle.
						break;
					case(UnitOrderTypes.FocusFire):
						selectedUnit.SendMessage("FocusFireOrder", target);
						break;
					case(UnitOrderTypes.Shields):
						ActivateShields();
						break;
					case(UnitOrderTypes.SwapMissiles):
						SwapMissile();
						break;
					case(UnitOrderTypes.Resupply):
						if(Globals.myPlayerStats.shipResupplies > 0)
						{
							Messenger.Broadcast("level_resupply_shuttle");
						}
						else
						{
							SelectionDialogPanelPackage package = new SelectionDialogPanelPackage();
							package.cepAmount = Globals.resupplyCEPCost;
							package.description = "resupply";
							package.title = "titleResupply";
							package.panelMode = SelectionDialogPanelMode.BuyResupply;
							Messenger<SelectionDialogPanelPackage>.Broadcast("hud_selection_dialog_show",package);
							// Without resupplies a buy dialog opens; returning keeps the selection
							// for after the purchase.
							return;
						}
						break;
					default:
						DefaultOrders();
						break;
				}
			}
		}
		else if(portraitsSelected && selectedUnitsList.size > 1)
		{
			switch(order)
			{
				case(UnitOrderTypes.MoveAll):
					MoveAllUnits(false,false);
					break;
				case(UnitOrderTypes.AttackAll):
					AttackAllUnits(false);
					break;
				case(UnitOrderTypes.StealthAll):
					MoveAllUnits(true,true);
					break;
				case(UnitOrderTypes.Close):
					//Do nothing...
					break;
				default:
					DefaultOrders();
					break;
			}
		}
		else
		{
			switch(order)
			{
				case(UnitOrderTypes.MoveAll):
					MoveAllUnits(false,false);
					break;
				case(UnitOrderTypes.StealthAll):
					MoveAllUnits(false,true);
					break;
				case(UnitOrderTypes.Close):
					//Do nothing...
					break;
			}
		}
		// Every handled order ends by clearing selection, which also unpauses the game.
		ClearSelectedUnits();
	}
	
	
	
	//ORDER ALL UNITS TO MOVE:
	//This function order all the units to move travelling to the location where the player
	//wants them to move, however, it will order the units to move to special points in the locaiton, points
	//that will eventually lead to the place where the player has ordered them to go to...
	//e.g.: if the player orders move all to Cooling Tower, the units will go and cover up first in
	//generated points to then be ordered to either move to the tower or to defend at a location close
	//to it...
	private void MoveAllUnits(bool selectedOnly, bool stealth)
	{

		//First find how many units to use in this calculation and order them to move,
		float radiusX = 1.0f; //to be divided in half and used as neg and and pos. values at spawn time.
		int numOfUnits = 1;
		BetterList<GameObject> unitsList = new BetterList<GameObject>();
		//Add units to the list:
		//Only the selected ones...
		if(selectedOnly)
		{
			foreach(BaseManager unit in selectedUnitsList)
			{
				//Don't sent vehicles to get out, they're already there:
				//So they can cover emphasis too...
				//Or if they're being carried...
				if(unit.thisUnitStats.unitType == UnitTypes.Infantry && unit.CurrentUnitOrder() != UnitOrderTypes.Carried)
				{
					unitsList.Add(unit.gameObject);
				}
			}
		}
		//All of them...
		else
		{
			foreach(GameObject unit in playerUnitsList)
			{
				BaseManager unitManager = unit.GetComponent<BaseManager>();
				if(unitManager.thisUnitStats.unitType == UnitTypes.Infantry && unitManager.CurrentUnitOrder() != UnitOrderTypes.Carried)
				{
					unitsList.Add(unit);
				}
			}
		}
		numOfUnits = unitsList.size;
		if(numOfUnits == 0)
		{
			return;
		}
		//Unit Spawn points list:
		BetterList<Vector3> spawnPoints = new BetterList<Vector3>();
		
		//Increment radius when there are more civies around (all of them)...
		//Don't do this on indoor levels, the radius is too great for
		//smaller indoor levels and will cause the units to reach across walls:
		
		float scatterRadius = radiusX * numOfUnits;
		// Compared against squared distance, so points must lie more than 2 units apart.
		float spawnMargins = 4.0f;
		if(LevelManager.isIndoorLevel)
		{
			// Indoor levels shrink the scatter radius by 1.3 so points stay inside rooms, e.g. 4
			// units give ±3.08 instead of ±4.
			scatterRadius = (radiusX/1.3f) * numOfUnits;
		}
		//Give stealth the heads up:
		if(stealth)
		{
			unitsList[0].SendMessage("PlayStealthVoiceChatter", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			unitsList[0].SendMessage("PlayMoveVoiceChatter", SendMessageOptions.DontRequireReceiver);
		}
		//Is there a cover in the way? Get cover positions if so:
		LayerMask coverLayerMask = (1 << Globals.layerCover);
		Collider[] coverColliders = Physics.OverlapSphere(lastEndWorldPos, 5.0f, coverLayerMask);
		//Check for walls closest to the unit postion:
		BetterList<Collider> thisCoverColliders = new BetterList<Collider>();
		foreach(Collider collider in coverColliders)
		{
			thisCoverColliders.Add(collider);
		}
		
		//Close
		Ray ray = Camera.main.ScreenPointToRay(targetPoint);
		RaycastHit hit;
		Collider tapCollider = null;
		if(Physics.Raycast(ray, out hit, Mathf.Infinity, coverLayerMask))
		{
			tapCollider = hit.collider;
		}
		
		for(int i=0; i < numOfUnits; i++)
		{
			Vector3 spawnPoint = Vector3.zero;
			//First use the tap point cover if the cover is available:
			if(i == 0 && tapCollider != null)
			{		
				spawnPoint = tapCollider.transform.position;
				//Remove this cover!
				if(thisCoverColliders.Contains(tapCollider))
				{
					thisCoverColliders.Remove(tapCollider);
				}					
			}
			//Enter this only if it's on a cover level: Any types of cover, even walls, but not inside buildings or ships (infiltration or Ground
			else if(thisCoverColliders.size > 0)
			{
				//Find the closest cover to the lastEndPoint
				float closestCoverDistance = 10000.0f; //HUGE!
				int closestCoverIndex=0;
				for(int c=0; c < thisCoverColliders.size; c++)
				{
					//If c is not zero (first cover), find the closest distance:
					float distance = Vector3.SqrMagnitude(thisCoverColliders[c].transform.position - lastEndWorldPos);
					//Reset the point to cover up to.
					if(distance < closestCoverDistance)
					{
						closestCoverDistance = distance;
						closestCoverIndex = c;
					}
				}
				//By Now we've got a point:
				spawnPoint = thisCoverColliders[closestCoverIndex].transform.position;
				//Delete this cover from the list.
				thisCoverColliders.RemoveAt(closestCoverIndex);
				
			}
			//Get new random points: All others get new points:
			else
			{
				// After 20 failed attempts the last random point is used even if it overlaps.
				int maxAttempts = 20;
				//Spawn controlled attempts to set spawn point of enimies in the wall holder:
				for(int p=0; p < maxAttempts; p++)
				{
					//Generate spawn spot for this unit:
					spawnPoint = new Vector3(lastEndWorldPos.x + UnityEngine.Random.Range(-scatterRadius,scatterRadius), 
					                         lastEndWorldPos.y ,
					                         lastEndWorldPos.z + UnityEngine.Random.Range(-scatterRadius,scatterRadius));
					bool foundSpawnOverlap = false;
					foreach(Vector3 point in spawnPoints)
					{
						Vector3 tempDistance = point - spawnPoint;
						//Use squared magnitude to avoid more expensive sqrt calculation to work out real distance:
						if(Vector3.SqrMagnitude(tempDistance) <= spawnMargins)
						{
							foundSpawnOverlap = true;
						}
					}
					//Check if there's something in the way, specially on buildings. I didn't implement the Walkable layer in the calculation above because
					//it adds a lot of cost and delay when the user presses execute. To cheat it there's a check here only on infiltration maps. In the worst case the player selects sitting
					//units to go to a point outside the walls avoid the use of the walkable layer when this case generates two points and RAIN tries to move to
					//the other. (i hope)
					if(!foundSpawnOverlap && LevelManager.isIndoorLevel)
					{
						// Indoors a candidate is rejected when a ray through its screen position
						// hits no walkable or terrain layer.
						Ray randomPointRay = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(spawnPoint));
						int layers = (1 << Globals.layerWalkable) + (1 << Globals.layerT4M);
						if(!Physics.Raycast(randomPointRay, Mathf.Infinity, layers))
						{
							foundSpawnOverlap = true;
						}
					}
					if(foundSpawnOverlap)
					{
						continue;
					}
					else
					{
						spawnPoints.Add(spawnPoint);
						break;
					}
				}
			}
			//Order Unit to move or to stealth.
			Vector3 screenSpawnPoint = Camera.main.WorldToScreenPoint(spawnPoint);				
			if(stealth)
			{
				unitsList[i].SendMessage("SetGoalOrder", UnitOrderTypes.Stealth);
				unitsList[i].SendMessage("OrderWalk", screenSpawnPoint, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				unitsList[i].SendMessage("SetGoalOrder", UnitOrderTypes.Move);
				unitsList[i].SendMessage("OrderMove", screenSpawnPoint, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	
	//ORDER ALL UNITS TO ATTACK:
	//This function order all the units to attack the unit tapped on, however,
	//it will check that they're in range otherwise they wont actually attack...
	//The attack scripts are called via SendMessage so for example, when selecting
	//an inappropriate melee to an appropriate ranged weapon, no attack will
	//be possible and so no order will be issued making non-sense of the actual instruction.
	//Only rebel troopers will attack in ranged mode, all others will attack in melee mode
	//only if they're close enough.
	private void AttackAllUnits(bool selectedOnly)
	{
		//Add units to the list:
		//Only the selected ones...
		if(selectedOnly)
		{
			if(target != null)
			{
				// Voice chatter plays once from the first unit rather than from each attacker.
				selectedUnitsList[0].SendMessage("PlayAttackVoiceChatter", SendMessageOptions.DontRequireReceiver);
				foreach(BaseManager unit in selectedUnitsList)
				{
					unit.SendMessage("OrderRangedAttack", target, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		//All of them...
		//** No silhoutte cover available to use here
		else
		{
			if(target != null)
			{
				playerUnitsList[0].SendMessage("PlayAttackVoiceChatter", SendMessageOptions.DontRequireReceiver);
				foreach(GameObject unit in playerUnitsList)
				{
					unit.transform.SendMessage("OrderRangedAttack", target, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	
	//Function uses angle calculations to find the segment
	//amount of points around the edge of the unit pointed to by the tap:
	private void ShowGrenadeRangeCircle(Vector3 center, float radius)
	{
		float segments = 64.0f;
		// Dividing by segments minus 1 makes the last vertex land back on angle 0 and close the
		// circle, e.g. 64 vertices at 360/63 degrees apart.
		float segmentsRads = (360.0f/(segments-1.0f)) * Mathf.Deg2Rad;
		float theta = 0;
		grenadeRangeTransform.position = center;
		grenadeRangeLineRenderer.SetVertexCount((int)segments);
		for(int i=0; i < (int)segments; i++)
		{
			// Positions are local to the renderer's transform, which is moved to the centre, and
			// raised by 1 to sit above the ground.
			grenadeRangeLineRenderer.SetPosition(i,new Vector3(radius*Mathf.Cos(theta),1.0f,radius*Mathf.Sin(theta)));
			theta += segmentsRads;
		}
		grenadeRangeLineRenderer.enabled = true;
	}
	
	private void HideGrenadeRangeCircle()
	{
		grenadeRangeLineRenderer.enabled = false;
	}
	
	//Ground position pick:
	private Vector3 PickLocation(Vector2 screenPos)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPos);
		RaycastHit hit;
		LayerMask layerMask = 1 << Globals.layerHexes;
		if(Globals.usingRAINAI)
		{
			layerMask = (1 << Globals.layerWalkable) + (1 << Globals.layerT4M);
		}
		if(Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
		{
			Debug.Log(hit.collider.name);
			return hit.point;
		}
		// A miss returns the world origin, which callers receive as a real position.
		return new Vector3();
	}
	//Character pick:
	//To improve accuracy, since most units will be small in screen display we need to make the
	//sphere cast a little bigger at the end of the ray to pick the character more accurately.
	//AS such the spherecast becomes a sort of fat cylinder projection...
	//FOR THIS RESON IT CAN SOMETIMES CAUSE MORE THAN ONE GAMEOBJECT TO BE PICKED.
	private Transform PickUnit(Vector2 screenPos, float spherecastSize)
	{

		
		//Pos is on a touch screen so spherecast:
		spherecastSize /= 2;
		Ray ray = Camera.main.ScreenPointToRay(screenPos);
		LayerMask layerMask = (1 << Globals.layerEnemyUnit) + (1 << Globals.layerPlayerUnit);
		RaycastHit[] hits = Physics.SphereCastAll(ray, spherecastSize, Mathf.Infinity, layerMask);
		if(hits.Length > 0)
		{
			BetterList<Transform> unitsHit = new BetterList<Transform>();
			for(int i=0; i<hits.Length;i++)
			{
				// Colliders may sit on child objects, so the tag is checked on the hit and on its
				// root, and the manager is taken from the root.
				if(hits[i].transform.root.CompareTag("unit") || hits[i].transform.CompareTag("unit"))
				{
					BaseManager baseManager = hits[i].transform.root.GetComponent<BaseManager>();
					if(baseManager != null)
					{
						if(baseManager.NotDeadYet())
						{
							unitsHit.Add(hits[i].transform);
						}
						else
						{
							if(baseManager.thisUnitStats.unitOwner == UnitOwnerTypes.Player && baseManager.thisUnitStats.unitType == UnitTypes.Infantry)
							{							
								unitsHit.Add(hits[i].transform);
							}
						}
					}
				}
			}
			//If two or more units are selected by the spherecast, select the closest one:
			if(unitsHit.size > 1)
			{
				LayerMask hitUnitsWalkable = (1 << Globals.layerEnemyUnit) + (1 << Globals.layerPlayerUnit) +(1 << Globals.layerWalkable);			
				RaycastHit hit2;
				
				if(Physics.Raycast(ray, out hit2, Mathf.Infinity, hitUnitsWalkable))
				{
					//Hitting the player or enemy or walkable region here:
					Transform closestTarget = unitsHit[0];
					float closestDistance = Vector3.SqrMagnitude(closestTarget.position - hit2.point);
					for(int i=0;i<unitsHit.size;i++)
					{
						//If a character is tapped priority is given to it because spherecast size is used to aid in tapping a character:
						if(unitsHit[i] == hit2.transform)
						{
							return unitsHit[i];
						}
						
						float newDistance = Vector3.SqrMagnitude(unitsHit[i].position - hit2.point);
						if(newDistance < closestDistance)
						{
							closestTarget = unitsHit[i];
							closestDistance = newDistance;
						}
					}
					return closestTarget;
				}
				else
				{
					return unitsHit[0];
				}			
			}
			else if(unitsHit.size == 1)
			{
				return unitsHit[0];
			}
			
		}
		return null;	
		
	}
	
	public void UnitPortraitSelected(HUDCharacterSelector selector)
	{
		UnitSelected(true,selector.unitTransform);
	}
	
	/// <summary>
	/// Clears all selection state and UI, and always unpauses the game.
	/// </summary>
	private void ClearSelectedUnits()
	{
		for(int i = 0; i < selectedUnitsList.size; i++)
		{
			Messenger<bool>.Broadcast("portrait_select_" + selectedUnitsList[i].thisUnitStats.unitName,false, MessengerMode.DONT_REQUIRE_LISTENER);
			selectedUnitsList[i].SendMessage("UnitSelected",false);
		}
		PauseGame(false);
		selectedUnitsList.Clear();
		portraitsSelected = false;
		if(onCommandLineVisible != null)
		{
			onCommandLineVisible(false);
		}
		Messenger.Broadcast("hudsubcontext_hide");
		Messenger.Broadcast("hudcontext_hide");
		HideGrenadeRangeCircle();
		selectedUnit = null;
		selectedUnitManager = null;
	}
	
	/// <summary>
	/// Pausing is done by setting Time.timeScale to 0, which also freezes Time.deltaTime-driven
	/// timers; drag-hold timing uses realtimeSinceStartup for that reason.
	/// </summary>
	private void PauseGame(bool pause)
	{
		if(pause)
		{
			Time.timeScale = 0;
		}
		else
		{
			Time.timeScale = 1.0f;
		}
	}
}
