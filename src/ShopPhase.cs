/*
 * Draws the shop screen: the money count, a scrolling list of every item from the database's five
 * lists with a buy button for each, and a Back button. Buying subtracts the price from the static
 * dosh and raises the item's amountOwned. Back hands over to BuildPhase by enabling it and
 * disabling this component, so only one of the two draws its GUI.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopPhase : MonoBehaviour
{
	/// <summary>
	/// Static, so every script can read and change the same balance without holding a reference.
	/// </summary>
	public static int dosh;
	public Vector2[] invScrolls = new Vector2[2]; // BuildPhase's two inventory columns
	public List<ItemInfo[]> shopLists;
	public Fortifications itemDatabase;
	public AudioClip pressNoise;
	public GUISkin skin;
	Vector2 scrollPos;

	void Awake()
	{
		// Built in Awake, which runs even while this component is disabled, as BuildPhase reads it.
		shopLists = new List<ItemInfo[]>();
		shopLists.Add(itemDatabase.shopStructureList);
		shopLists.Add(itemDatabase.shopSoldierList);
		shopLists.Add(itemDatabase.shopTurretList);
		shopLists.Add(itemDatabase.shopWeaponList);
		shopLists.Add(itemDatabase.shopConsumableList);
	}

	void OnGUI()
	{
		GUI.skin = skin;
		GUI.Box(new Rect(Screen.width/8, Screen.height/40, Screen.width/6, Screen.height/8), string.Empty + dosh);

		GUILayout.BeginArea(new Rect(Screen.width/4, Screen.height/6, Screen.width/2, Screen.height/1.6f));
		scrollPos = GUILayout.BeginScrollView(scrollPos);
		foreach(ItemInfo[] list in shopLists)
		{
			foreach(ItemInfo itemInfo in list)
			{
				GUILayout.Label(itemInfo.itemName + "\nPrice: " + itemInfo.price + "\nOwned: " + itemInfo.amountOwned);
				// The item's name is the button's style, so the button can be found by that name.
				if(GUILayout.Button("Buy\n" + itemInfo.price, itemInfo.itemName, GUILayout.Height(Screen.width/10.1f), GUILayout.Width(Screen.width/10.1f)))
				{
					// A price above dosh does nothing and plays no sound, so dosh never goes below
					// zero here.
					if(dosh >= itemInfo.price)
					{
						dosh -= itemInfo.price;
						itemInfo.amountOwned++;
						PlayPressNoise();
					}
				}
			}
		}
		GUILayout.EndScrollView();
		GUILayout.EndArea();

		// Centred at the bottom: on a 1920-wide screen it is 384 wide and about 100 tall, starting
		// at x 768 and 192 above the bottom edge.
		if(GUI.Button(new Rect(Screen.width/2-Screen.width/10, Screen.height-Screen.width/10, Screen.width/5, Screen.width/5/3.835f), string.Empty, "Back"))
		{
			PlayPressNoise();
			GetComponent<BuildPhase>().enabled = true;
			GetComponent<ShopPhase>().enabled = false;
		}
	}

	void PlayPressNoise()
	{
		GetComponent<AudioSource>().PlayOneShot(pressNoise);
	}
}
