/*
 * Describes one shop item: its name, prefab, category, price, and how many are owned and lost.
 */
using UnityEngine;

[System.Serializable]
public class ItemInfo
{
	public enum ItemType { Structures, Soldiers, Turrets }

	public string itemName;
	public GameObject itemPrefab;
	public ItemType itemType;
	public int price;
	public int amountOwned;
	public int amountLost;
}
