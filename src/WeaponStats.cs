using UnityEngine;

/// A weapon model's stats, on its prefab.
public class WeaponStats : MonoBehaviour
{
	public WeaponModels weaponModel;
	public WeaponTypes weaponType;
	public bool playerCharacterWeapon;
}
