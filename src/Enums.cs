/// <summary>
/// Enumerations shared across the game: language, control and platform choices, weapon, item and
/// CTC models, unit kinds, owners and factions, mission types, the orders a unit can hold, and
/// gesture and dialog states.
/// </summary>
public enum Languages { englishUS }

// Saved in PlayerPrefs as integers: keep the order.
public enum ControlTypes { Touchscreen, KeyboardMouse }

public enum AndroidPlatform { GooglePlay, Amazon }

/// <summary>
/// Scenes picks the pistol type by whether a name contains Pistol, so renaming a model can change
/// its type.
/// </summary>
public enum WeaponModels { FG45_Rifle, CL1_Lance, Scat1_Pistol, PL12_Sniper, GPMG_MachineGun, M310_Pistol, RT41_Shotgun, Hornet_Launcher }

/// <summary>
/// The named values run 0 to 7, while Scenes casts 0 to 24 to this type.
/// </summary>
public enum ItemModels { Locked, FragGrenade, FlashGrenade, APGGrenade, Medicalkit, CloakUnit, ArmorCL1, GrenadeLauncher }

public enum CTCModels { ctcVehicleRepair, ctcEnergyLance, ctcCloaking, ctcMech, ctcGroundVehicle, ctcMedic, ctcSniper, ctcSupport, ctcLauncher, ctcMachineGun, ctcDeployTurret }

public enum WeaponTypes { Rifle, Pistol }

public enum ItemTypes { Grenade, Medical, Repair }

public enum UnitFactionTypes { Marine, Rebel }

public enum UnitOwnerTypes { Player, AI, Vehicle }

public enum UnitTypes { Infantry, Android, Turret, SetPiece, VehicleMech, VehicleTank, VehicleWheeled, VehicleShip, VehicleFighterShip }

public enum MissionTypes { Infantry, SpaceShip }

public enum UnitOrderTypes
{
	None, Idle, Close, Move, MoveToCover, MoveAll, Stealth, StealthAll, Defend, Engage, AttackRanged, AttackMelee,
	/// <summary>
	/// NotDeadYet tests only DEAD, so Stunned still counts as alive.
	/// </summary>
	AttackIncapacitate, AttackAll, Mount, Dismount, Carried, UseItem, SwapWeapon, Retreat, Revive, Stats, Stunned, DEAD,
	FocusFire, Shields, SwapMissiles, Resupply
}

public enum InputGestureTypes { None, Pinch, Rotate }

public enum DragHoldState { None, Waiting, Holding, Cancelled }

public enum SelectionPanelModeTypes { ResetGame, OverwriteLocalSave, LoginCloudSave }

public enum SelectionDialogPanelMode { BuyResupply }
