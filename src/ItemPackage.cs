using UnityEngine;

/// What a unit is told when it uses an item: which slot, at what.
public class ItemPackage
{
	public int itemIndex;
	public Vector3 targetPosition;
	public Transform targetTransform;
}
