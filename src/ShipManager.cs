/*
 * Awake records the shield uses and item quantities the ship starts with, so Resupplied can
 * restore them; Update drains shield points in step with the time left. Orders go through the
 * inherited Give.
 */
using UnityEngine;

/// The player's ship: missiles in item slots 0-2, the blaster in slot 3, and shields that
/// wear off over shieldDuration seconds of game time.
public class ShipManager : BaseManager
{
	public int missileIndex;
	public int blasterShots;
	public float shieldDuration = 10f;
	float shieldTimeLeft;
	int startShieldUses;
	int[] startQuantities;

	protected override void Awake()
	{
		base.Awake();
		startShieldUses = thisUnitStats.shieldUses;
		// One start quantity per equipped item, in slot order; each equipped item needs an
		// ItemStats.
		startQuantities = System.Array.ConvertAll(equippedItems, i => i.GetComponent<ItemStats>().itemQuantity);
	}

	void Update()
	{
		if (shieldTimeLeft <= 0) return;
		shieldTimeLeft = System.Math.Max(0f, shieldTimeLeft - Time.deltaTime);
		// Rounded up, so points reach 0 only when time runs out: maxShieldHP 100, shieldDuration
		// 10 and 2.5 s left give 25, and 0.01 s left gives 1.
		thisUnitStats.currentShieldHP = (int)System.Math.Ceiling(thisUnitStats.maxShieldHP * shieldTimeLeft / shieldDuration);
	}

	public int CurrentMissileIndex() { return missileIndex; }

	void SwapMissile()
	{
		int missiles = System.Math.Min(3, equippedItems.Length);
		// Cycles through the first three slots only, 0, 1, 2, 0; with two items it goes 0, 1, 0.
		missileIndex = (missileIndex + 1) % missiles;
		Debug.Log(thisUnitStats.unitName + ": missile " + equippedItems[missileIndex].name);
	}

	void ActivateShields()
	{
		if (thisUnitStats.shieldUses <= 0) return;
		thisUnitStats.shieldUses--;
		thisUnitStats.currentShieldHP = thisUnitStats.maxShieldHP;
		shieldTimeLeft = shieldDuration;
		Give(UnitOrderTypes.Shields, null, transform.position);
	}

	void FocusFireOrder(Transform target) { Give(UnitOrderTypes.FocusFire, target, target.position); }

	protected override void OrderUseItem(ItemPackage package)
	{
		// Slot 3 is the blaster: it is counted and ordered without any quantity check.
		if (package.itemIndex == 3)
		{
			blasterShots++;
			Give(UnitOrderTypes.UseItem, null, transform.position);
			return;
		}
		// Missile slots go on to BaseManager only while their quantity is above 0.
		if (equippedItems[package.itemIndex].GetComponent<ItemStats>().itemQuantity > 0) base.OrderUseItem(package);
	}

	/// The resupply shuttle has arrived: shields and missiles are back to what the ship started with.
	void Resupplied()
	{
		thisUnitStats.shieldUses = startShieldUses;
		for (int i = 0; i < startQuantities.Length; i++) equippedItems[i].GetComponent<ItemStats>().itemQuantity = startQuantities[i];
		GameObject.Find("HUDManager").GetComponent<HUDManager>().UpdateShieldQuantity(thisUnitStats.shieldUses);
	}
}
