using System.Collections.Generic;
using UnityEngine;

/// An item model's stats, on its prefab and on each unit's equipped copy.
public class ItemStats : MonoBehaviour
{
	public ItemModels itemModel;
	public ItemTypes itemType;
	public int itemQuantity;
	public bool canTargetTerrain;
	public bool canTargetSelf;
	public bool canTargetFriendlyUnit;
	public bool canTargetEnemyUnit;
	public bool canUseIndoors = true;
	public List<UnitTypes> targetUnitTypes = new List<UnitTypes>();
}
