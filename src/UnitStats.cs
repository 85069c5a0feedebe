/*
 * Public fields with initial values, so XmlSerializer can save a squad member inside PlayerStats
 * and elements missing from a save keep these defaults.
 */
using System.Collections.Generic;

/// A unit's stats: the squad's are saved with PlayerStats, the others set by the mission scene.
public class UnitStats
{
	public string unitName;
	public bool hasPortrait;
	public int attackMeleeBase;
	public int attackMelee;
	public int attackRangedBase;
	public int attackRanged;
	public int MaxHitPoints;
	public int HitPoints;
	public float speed;
	public float sensorRadius;
	public List<CTCModels> unitCTCs = new List<CTCModels>();
	public UnitFactionTypes unitFaction;
	public UnitOwnerTypes unitOwner;
	public UnitTypes unitType;
	public WeaponModels[] unitWeapons = new WeaponModels[0];
	public ItemModels[] unitItems = new ItemModels[0];
	public List<WeaponTypes> weaponBonusTypes = new List<WeaponTypes>();
	public bool canMove = true;
	public bool canFireRanged = true;
	public bool canMelee = true;
	public bool hasCapacity;
	/// <summary>
	/// ShipManager spends one shield use per activation and keeps currentShieldHP between 0 and
	/// maxShieldHP.
	/// </summary>
	public int shieldUses;
	public int currentShieldHP;
	public int maxShieldHP;
}
