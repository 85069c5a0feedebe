using UnityEngine;

/// The buttons of the context menu, by slot, with the items behind the item slots.
public class ContextPackage
{
	public UnitOrderTypes[] ButtonActions;
	public ItemTypes[] Items;
	public ItemModels[] ItemModels;
	public Vector3 targetPoint;
}
