using UnityEngine;

/// Who a vehicle carries; one that needs a pilot can't be ordered about empty.
public class CarryingCapacity : MonoBehaviour
{
	public bool requirePilot;
	public BetterList<Transform> passengers = new BetterList<Transform>();

	public int NumberOfPassengers() { return passengers.size; }
}
