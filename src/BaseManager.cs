/*
 * Holds one unit's mission state and takes orders as messages: each Order method works out a
 * target and a point and hands them to Give, which records the order, target and position and logs
 * them. Awake swaps in saved stats for squad members, refills their hit points, and takes the
 * first weapon as current when none is set.
 */
using UnityEngine;

/// A unit in a mission: its stats, equipment, and the orders it is given. A squad member
/// (savedStatsIndex 0-3) takes its stats from the player's save.
public class BaseManager : MonoBehaviour
{
	public UnitStats thisUnitStats = new UnitStats();
	public int savedStatsIndex = -1;
	public GameObject[] equippedItems = new GameObject[0];
	public WeaponStats[] weapons = new WeaponStats[0];
	public WeaponStats currentWeaponStats;
	public UnitOrderTypes currentOrder = UnitOrderTypes.Idle;
	public UnitOrderTypes goalOrder = UnitOrderTypes.Idle;
	public Transform currentTarget;
	public Vector3 targetPosition;
	public bool selected;

	/// <summary>
	/// A squad member's stats come from the saved list at its index; with no saved stats, the stats
	/// the scene gave it stay.
	/// </summary>
	protected virtual void Awake()
	{
		if (savedStatsIndex >= 0 && Globals.myPlayerStats != null)
		{
			thisUnitStats = Globals.myPlayerStats.playerCharacters[savedStatsIndex];
			thisUnitStats.HitPoints = thisUnitStats.MaxHitPoints;
		}
		if (currentWeaponStats == null && weapons.Length > 0) currentWeaponStats = weapons[0];
	}

	public UnitOrderTypes CurrentUnitOrder() { return currentOrder; }
	public UnitOrderTypes GoalUnitOrder() { return goalOrder; }
	public Transform CurrentUnitTarget() { return currentTarget; }
	/// <summary>
	/// Only DEAD counts as dead, so a stunned unit still returns true.
	/// </summary>
	public bool NotDeadYet() { return currentOrder != UnitOrderTypes.DEAD; }

	void UnitSelected(bool isSelected) { selected = isSelected; }
	void SetGoalOrder(UnitOrderTypes order) { goalOrder = order; }

	/// <summary>
	/// Move, walk and defend aim at the ground under the screen point; the attack and embark orders
	/// aim at the target's own position.
	/// </summary>
	void OrderMove(Vector3 screenPoint) { Give(UnitOrderTypes.Move, null, Ground(screenPoint)); }
	void OrderWalk(Vector3 screenPoint) { Give(UnitOrderTypes.Stealth, null, Ground(screenPoint)); }
	void OrderDefend(Vector3 screenPoint) { Give(UnitOrderTypes.Defend, null, Ground(screenPoint)); }
	void OrderRangedAttack(Transform target) { Give(UnitOrderTypes.AttackRanged, target, target.position); }
	void OrderMeleeAttack(Transform target) { Give(UnitOrderTypes.AttackMelee, target, target.position); }
	void OrderIncapacitateAttack(Transform target) { Give(UnitOrderTypes.AttackIncapacitate, target, target.position); }
	void OrderEmbark(Transform vehicle) { Give(UnitOrderTypes.Mount, vehicle, vehicle.position); }
	void OrderDeployPassengers(Vector3 point) { Give(UnitOrderTypes.Dismount, null, point); }
	void OrderRetreat() { Give(UnitOrderTypes.Retreat, null, transform.position); }
	void OrderRevive(bool paid) { Give(UnitOrderTypes.Revive, null, transform.position); }

	void OrderSwapWeapons()
	{
		// Steps to the next weapon and wraps: with two weapons, index 0 goes to 1 and 1 back to 0.
		// A current weapon missing from the list gives IndexOf -1 and so index 0. The SwapWeapon
		// order is given even with one weapon.
		if (weapons.Length > 1) currentWeaponStats = weapons[(System.Array.IndexOf(weapons, currentWeaponStats) + 1) % weapons.Length];
		Give(UnitOrderTypes.SwapWeapon, null, transform.position);
	}

	/// Uses one of the item in the package's slot.
	protected virtual void OrderUseItem(ItemPackage package)
	{
		equippedItems[package.itemIndex].GetComponent<ItemStats>().itemQuantity--;
		Give(UnitOrderTypes.UseItem, package.targetTransform, package.targetPosition);
	}

	protected void Give(UnitOrderTypes order, Transform target, Vector3 position)
	{
		currentOrder = order;
		currentTarget = target;
		targetPosition = position;
		Debug.Log(thisUnitStats.unitName + ": " + order + (target != null ? " " + target.name : " at " + position));
	}

	/// The ground point under a screen point, or where the unit stands when there is none.
	Vector3 Ground(Vector3 screenPoint)
	{
		RaycastHit hit;
		// The mask holds only the walkable and T4M layers, so other colliders, units included,
		// don't stop the ray.
		int layers = (1 << Globals.layerWalkable) + (1 << Globals.layerT4M);
		if (Physics.Raycast(Camera.main.ScreenPointToRay(screenPoint), out hit, Mathf.Infinity, layers)) return hit.point;
		return transform.position;
	}
}
