using UnityEngine;

// The item database.
public class Fortifications : MonoBehaviour
{
	public ItemInfo[] shopStructureList;
	public ItemInfo[] shopSoldierList;
	public ItemInfo[] shopTurretList;
	public ItemInfo[] shopWeaponList; // in the order of PlayerController.possibleGuns
	public ItemInfo[] shopConsumableList; // 0 grenade, 1 drone, 2 dual wield
}
