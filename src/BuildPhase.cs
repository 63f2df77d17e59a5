/*
 * Runs the build phase on an orthographic camera. Update handles pinch zoom, drag panning within
 * screen-edge limits, and taps that raycast onto grid pieces to place, sell or repair items. OnGUI
 * draws the money box, two scrolling inventory columns, zoom controls, a sell dialog,
 * rotate/accept/refuse buttons for a newly placed structure, and the Sell, Repair, Play and Shop
 * buttons. The two methods share state through the placingItem, rotatingItem, sellingItem and
 * repairingItem flags. Taps and item buttons are gated by canPress, which in this class only
 * SetCanClick sets true, always through a delayed Invoke. Grid pieces are shown and made clickable
 * per mode, and TurnOffGrid hides them again.
 */
using UnityEngine;

public class BuildPhase : MonoBehaviour 
{
	public GUISkin skin;
	/// <summary>
	/// Supplies the inventory lists (shopLists), the two column scroll positions (invScrolls), the
	/// item database and the press sound used throughout.
	/// </summary>
	public ShopPhase shop;
	public ItemInfo itemToPlace;
	public Structure itemToSell;
	[HideInInspector]
	public Transform[] gridPositions;
	/// <summary>
	/// Holds the first touch, read again on each repaint pass while a column is being scrolled.
	/// </summary>
	Touch touch;
	/// <summary>
	/// Gates both the inventory buttons and the place, sell and repair taps in Update; while false,
	/// items are drawn as labels of the same size so the layout does not shift.
	/// </summary>
	public bool canPress = false;
	/// <summary>
	/// Modes: Sell and Repair each switch off placement, and rotatingItem is only set while a
	/// freshly placed structure awaits Accept or Refuse.
	/// </summary>
	public bool placingItem = false;
	public bool rotatingItem = false;
	public bool sellingItem = false;
	public bool repairingItem = false;
	/// <summary>
	/// Holds the structure just placed; it is parented to its grid piece, which Refuse relies on to
	/// free the slot.
	/// </summary>
	public Transform itemToRotate;
	/// <summary>
	/// Set once a held press has moved off its start point; it blocks taps until 0.2 s after
	/// release.
	/// </summary>
	public bool moving = false;
	/// <summary>
	/// World point under the cursor when the press began; panning keeps this point under the
	/// finger.
	/// </summary>
	public Vector3 dragOrigin;
	public Vector3 difference;
	/// <summary>
	/// Blocks panning while true; set by a pinch or by a press on the zoom column, and cleared only
	/// on mouse release.
	/// </summary>
	bool zooming = false;
	/// <summary>
	/// Activated by Play; the first element's transform is handed to each placed structure as its
	/// player.
	/// </summary>
	public GameObject[] thingsToActivate;
	public GameObject drone;

	public LayerMask mask; // the layers that the raycast will check for
	public float orthographicZoomSensitivity = 5f;
	/// <summary>
	/// Camera orthographic size as the zoom controls see it; OnGUI writes it to the camera on each
	/// pass.
	/// </summary>
	private float zoomPos = 25f;

	void Awake()
	{
		// Needs an object named "Grid Pieces" in the scene; each direct child becomes a structure
		// slot, hidden until a mode shows it.
		Transform grid = GameObject.Find("Grid Pieces").transform;
		gridPositions = new Transform[grid.childCount];
		for(int i = 0; i < gridPositions.Length; i++)
		{
			gridPositions[i] = grid.GetChild(i);
		}
		foreach(Transform gridPos in gridPositions)
		{
			gridPos.GetComponent<Renderer>().enabled = false;
		}
	}

	// Use this for initialization
	void Start () 
	{
		// Turns on every troop and turret slot so that the TurnOffGrid call below can leave
		// occupied ones visible and hide the rest, with all colliders off.
		foreach(Structure thing in FindObjectsOfType<Structure>())
		{
			foreach(GridPiece grid in thing.troopPositions)
			{
				grid.GetComponent<Renderer>().enabled = true;
				grid.GetComponent<Collider>().enabled = true;
			}
		}
		foreach(Structure thing in FindObjectsOfType<Structure>())
		{
			foreach(GridPiece grid in thing.turretPositions)
			{
				grid.GetComponent<Renderer>().enabled = true;
				grid.GetComponent<Collider>().enabled = true;
			}
		}
		TurnOffGrid();
		itemToPlace = new ItemInfo();
		placingItem = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Zoom in and out
		if (Input.touchCount == 2) // if two touches on the screen, we zoom in/out
		{
			// Marks a zoom gesture so the panning block below is skipped until the mouse is
			// released.
			zooming = true;
			// store both touches
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);

			// find the position in the previous frame of each touch
			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

			// find the magnitude of the vector (the distance) between the touches in each frame
			float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

			// find the different of these indivudal magnitudes for scaling
			float deltaMagDiff = prevTouchDeltaMag - touchDeltaMag;

			// Fingers closing from 200 to 180 pixels apart give a diff of 20, and 20 × 5 adds 100
			// to zoomPos, which widens the view (zooms out); spreading them narrows it.
			zoomPos += deltaMagDiff * orthographicZoomSensitivity;
			// These writes are overwritten when OnGUI assigns zoomPos to the camera, and OnGUI
			// then clamps zoomPos to 10–40.
			GetComponent<Camera>().orthographicSize = Mathf.Max (zoomPos, 5);
			GetComponent<Camera>().orthographicSize = Mathf.Clamp(GetComponent<Camera>().orthographicSize, 5F, 50);
		}
		else
		{
			// This rect is the plus/slider/minus column from OnGUI; it is symmetric about the
			// screen centre, so flipping the y axis between mouse and GUI coordinates does not
			// move it.
			if(new Rect(Screen.width/8+Screen.width/1.375f-Screen.width/20, Screen.height/2-Screen.height/5f-Screen.width/20, Screen.width/20, Screen.height/2.5f + Screen.width/10).Contains(Input.mousePosition) && Input.GetMouseButtonDown(0))
			{
				zooming = true;
			}
			if(Input.GetMouseButtonUp(0))
			{
				zooming = false;
			}
		}
		// if the mouse is in the right place
		if(new Rect(Screen.width/8, 0, Screen.width/1.33f, Screen.height).Contains(Input.mousePosition) && 
			!new Rect(Screen.width/2-Screen.width/10, 0, Screen.width/5, Screen.width/10).Contains(Input.mousePosition) &&
			!new Rect(Screen.width/1.6f, Screen.height/9.5f-Screen.height/13, Screen.height/13*5.273f, Screen.height/13).Contains(Input.mousePosition) &&
			!new Rect(Screen.width/7, Screen.width/15-Screen.width/6/3.558f, Screen.width/6, Screen.width/6/3.558f).Contains(Input.mousePosition) &&
			!new Rect(Screen.width/8, Screen.height-Screen.height/40-Screen.height/8, Screen.width/6, Screen.height/8).Contains(Input.mousePosition) &&
			!new Rect(Screen.width/8+Screen.width/1.375f-Screen.width/20, Screen.height/2-Screen.height/5f-Screen.width/20, Screen.width/20, Screen.height/2.5f + Screen.width/10).Contains(Input.mousePosition) && !zooming)
		{
			// drag left, right, up, and down
			if(Input.GetMouseButtonDown(0))
			{
				// Panning only runs inside the middle band, outside the money box, Play, Shop,
				// Sell/Repair and zoom rects; those are the OnGUI rects flipped vertically because
				// Input.mousePosition starts at the bottom-left.
				dragOrigin = GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
			}
			// Any movement of the cursor's world point during a held press turns a tap into a
			// drag.
			if(Input.GetMouseButton(0) && GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition) != dragOrigin)
			{
				moving = true;
			}
			if(Input.GetMouseButton(0) && moving)
			{
				// The camera moves so that dragOrigin stays under the cursor: its new x and z are
				// dragOrigin minus the cursor's offset from the camera, and its height is kept.
				difference = GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition) - transform.position;
				float xPos = dragOrigin.x - difference.x;
				float zPos = dragOrigin.z - difference.z;
				// Bounds the pan to x in −60..60 and z in −53..53.
				xPos = Mathf.Clamp(xPos, -60, 60);
				zPos = Mathf.Clamp(zPos, -53, 53);
				transform.position = new Vector3(xPos, transform.position.y, zPos);
			}
			if(Input.GetMouseButtonUp(0) && moving)
			{
				// The delay keeps the release that ends a drag from also counting as a place, sell
				// or repair tap.
				Invoke ("ResetMoving", 0.2f);
			}
			if(moving)
			{
				// No raycast taps are handled while dragging.
				return;
			}
			RaycastHit hit;
			// placing an item
			if(placingItem && !rotatingItem && canPress && Input.GetMouseButtonUp(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, mask))
			{
				// Only a free GridPiece accepts an item; taps on taken slots or other colliders on
				// the mask do nothing.
				if(hit.collider.GetComponent<GridPiece>() && !hit.collider.GetComponent<GridPiece>().taken)
				{
					GameObject placedItem = Instantiate(itemToPlace.itemPrefab, hit.collider.transform.position, Quaternion.identity);
					placedItem.transform.parent = hit.collider.transform;
					// A structure enters rotation mode and waits for Accept or Refuse in OnGUI.
					if(itemToPlace.itemType == ItemInfo.ItemType.Structures && placedItem.GetComponent<Structure>())
					{
						placedItem.GetComponent<Structure>().info = itemToPlace;
						placedItem.GetComponent<Structure>().player = thingsToActivate[0].transform;
						itemToRotate = placedItem.transform;
						rotatingItem = true;
					}
					else if(!placedItem.GetComponent<Structure>()) // the only things that should be here are troops
					{
						// Non-structure items, such as troops, take their slot's rotation instead
						// of being rotated by the player.
						placedItem.transform.rotation = placedItem.transform.parent.rotation;
					}
					hit.collider.GetComponent<GridPiece>().taken = true;
					hit.collider.GetComponent<GridPiece>().SetMaterial();
					PlayPressNoise();
					// The stock count drops at placement; Refuse in OnGUI adds it back.
					itemToPlace.amountOwned--;
					// Troops, turrets and items whose names contain "Van" leave placement here
					// once stock runs out; other structures do so on Accept.
					if(itemToPlace.itemType != ItemInfo.ItemType.Structures || itemToPlace.itemName.Contains("Van"))
					{
						if(itemToPlace.amountOwned == 0)
						{
							placingItem = false;
							TurnOffGrid();
						}
					}
				}
			}
			// selling an item
			RaycastHit hit2;
			// An empty slot holds no Structure and has nothing to sell.
			if(sellingItem && canPress && Input.GetMouseButtonUp(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit2, Mathf.Infinity, mask) && hit2.collider.GetComponentInChildren<Structure>())
			{
				// A press on the slot itself: a damaged structure opens the confirm dialog in
				// OnGUI, and an undamaged one is sold at full price at once.
				if(hit2.collider.GetComponent<GridPiece>())
				{
					if(hit2.collider.GetComponentInChildren<Structure>().health < hit2.collider.GetComponentInChildren<Structure>().maxHealth)
					{
						itemToSell = hit2.collider.GetComponentInChildren<Structure>();
					}
					else
					{
						SellItem(hit2.collider.GetComponentInChildren<Structure>(), hit2.collider.GetComponentInChildren<Structure>().info.price);
					}
				}
				else if(hit2.collider.GetComponentInParent<GridPiece>())
				{
					// A press on a collider below a slot, such as the structure's own, is checked
					// against the structure found from that slot.
					if(hit2.collider.GetComponentInParent<GridPiece>().GetComponentInChildren<Structure>().health < hit2.collider.GetComponentInParent<GridPiece>().GetComponentInChildren<Structure>().maxHealth)
					{
						itemToSell = hit2.collider.GetComponentInChildren<Structure>();
					}
					else
					{
						SellItem(hit2.collider.GetComponentInParent<GridPiece>().GetComponentInChildren<Structure>(), hit2.collider.GetComponentInParent<GridPiece>().GetComponentInChildren<Structure>().info.price);
					}
				}
			}
			// repairing an item
			RaycastHit hit3;
			if(repairingItem && canPress && Input.GetMouseButtonUp(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit3, Mathf.Infinity, mask))
			{
				// Repair needs a slot with a structure below it that is below max health;
				// RepairItem then checks the funds.
				if(hit3.collider.GetComponent<GridPiece>() && hit3.collider.GetComponentInChildren<Structure>() && hit3.collider.GetComponentInChildren<Structure>().health < hit3.collider.GetComponentInChildren<Structure>().maxHealth)
				{
					RepairItem(hit3.collider.GetComponentInChildren<Structure>());
				}
			}
		}
	}
	/// <summary>
	/// IMGUI runs several times per frame (layout, repaint, input events), so buttons here react to
	/// the event pass that carries the click. Later calls draw on top of earlier ones.
	/// </summary>
	void OnGUI()
	{
		GUI.skin = skin;
		skin.box.alignment = TextAnchor.MiddleRight;
		skin.box.contentOffset = new Vector2(-Screen.width/120, 0);
		// The money box text is right-aligned with a small inset; the box style is then put back
		// to centred with no offset for the boxes after it.
		GUI.Box(new Rect(Screen.width/8, Screen.height/40, Screen.width/6, Screen.height/8), string.Empty + ShopPhase.dosh);
		skin.box.alignment = TextAnchor.MiddleCenter;
		skin.box.contentOffset = new Vector2(0, 0);
		GUI.Box(new Rect(Screen.width/8, Screen.height/25, Screen.width/13, Screen.width/13/1.398f), string.Empty, "Money");
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, "Background");


		if(rotatingItem)
		{
			// WorldToScreenPoint measures y from the bottom, so Screen.height − y places these
			// buttons beside the structure in GUI coordinates.
			if(GUI.Button(new Rect(GetComponent<Camera>().WorldToScreenPoint(itemToRotate.position).x + Screen.width/12, Screen.height - GetComponent<Camera>().WorldToScreenPoint(itemToRotate.position).y - Screen.width/40, Screen.width/12, Screen.width/12), string.Empty, "RotateRight"))
			{
				PlayPressNoise();
				// Turns by 90° steps about the vertical axis, with x and z rotation set to zero.
				itemToRotate.eulerAngles = new Vector3(0, itemToRotate.eulerAngles.y + 90, 0);
				PlayPressNoise();
			}
			if(GUI.Button(new Rect(GetComponent<Camera>().WorldToScreenPoint(itemToRotate.position).x - Screen.width/6, Screen.height - GetComponent<Camera>().WorldToScreenPoint(itemToRotate.position).y - Screen.width/40, Screen.width/12, Screen.width/12), string.Empty, "RotateLeft"))
			{
				PlayPressNoise();
				itemToRotate.eulerAngles = new Vector3(0, itemToRotate.eulerAngles.y - 90, 0);
				PlayPressNoise();
			}
			if(GUI.Button(new Rect(GetComponent<Camera>().WorldToScreenPoint(itemToRotate.position).x + Screen.width/12 - Screen.width/14, Screen.height - (GetComponent<Camera>().WorldToScreenPoint(itemToRotate.position).y - Screen.width/40 - Screen.width/24), Screen.width/14, Screen.width/14), string.Empty, "Accept"))
			{
				PlayPressNoise();
				rotatingItem = false;
				// Presses stay blocked until SetCanClick runs 0.1 s later.
				canPress = false;
				Invoke("SetCanClick", 0.1f);
				// This stock check ends placement for structures, which Update leaves to this
				// point.
				if(itemToPlace.amountOwned == 0)
				{
					placingItem = false;
					TurnOffGrid();
				}
				PlayPressNoise();
			}
			if(GUI.Button(new Rect(GetComponent<Camera>().WorldToScreenPoint(itemToRotate.position).x - Screen.width/6 + Screen.width/12, Screen.height - (GetComponent<Camera>().WorldToScreenPoint(itemToRotate.position).y - Screen.width/40 - Screen.width/24), Screen.width/14, Screen.width/14), string.Empty, "Refuse"))
			{
				PlayPressNoise();
				// Frees the slot, removes the structure and returns it to stock, while staying in
				// placement mode for another try.
				itemToRotate.parent.GetComponent<GridPiece>().taken = false;
				itemToRotate.parent.GetComponent<GridPiece>().SetMaterial();
				Destroy(itemToRotate.gameObject);
				itemToPlace.amountOwned++;
				rotatingItem = false;
				canPress = false;
				placingItem = true;
				Invoke("SetCanClick", 0.1f);
				PlayPressNoise();
			}
		}
		// Each Up or Down press scrolls its column by one button height, Screen.width/10.1.
		if(GUI.Button(new Rect(0, 0, Screen.width/8, Screen.height/12f), string.Empty, "Up"))
		{
			PlayPressNoise();
			shop.invScrolls[0].y -= Screen.width/10.1f;
		}
		GUILayout.BeginArea(new Rect(Screen.width/80, Screen.height/10, Screen.width/10, Screen.height/1.25f));
		// The scroll position is kept in shop.invScrolls, so each column remembers its offset
		// between phases.
		shop.invScrolls[0] = GUILayout.BeginScrollView(shop.invScrolls[0]);
		// Dragging a finger inside the column scrolls it at half speed and blocks presses. Presses
		// come back 0.25 s after the finger lifts, so the end of a scroll does not pick an item.
		// OnGUI runs for several events each frame; the touch is read in the repaint pass alone.
		if(Input.touchCount > 0 && Event.current.type == EventType.Repaint)
		{
			touch = Input.touches[0];
			// touch.position is measured from the bottom but this rect from the top; the band runs
			// from 0.1 to 0.9 of the height, the same either way.
			if(new Rect(Screen.width/80, Screen.height/10, Screen.width/10, Screen.height/1.25f).Contains(touch.position))
			{
				if(touch.phase == TouchPhase.Moved)
				{
					canPress = false;
					CancelInvoke("SetCanClick");
					shop.invScrolls[0].y += touch.deltaPosition.y/2;
				}
				else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					Invoke("SetCanClick", 0.25f);
				}
			}
		}
		// The left column lists shopLists 1 and 2, and the right column lists shopLists 0; items
		// with no stock are skipped.
		for(int a = 1; a < 3; a++)
		{
			foreach(ItemInfo itemInfo in shop.shopLists[a])
			{
				if(itemInfo.amountOwned > 0)
				{
					// Each item is drawn with a skin style named after the item, restyled on every
					// pass to the current screen size.
					skin.FindStyle(itemInfo.itemName).fontSize = Screen.height/15;
					skin.FindStyle(itemInfo.itemName).normal.textColor = Color.white;
					skin.FindStyle(itemInfo.itemName).active.textColor = Color.white;
					skin.FindStyle(itemInfo.itemName).fontStyle = FontStyle.Bold;
					skin.FindStyle(itemInfo.itemName).contentOffset = new Vector2(Screen.width/10.1f/7, Screen.width/10.1f/7);
					if(canPress)
					{
						if(GUILayout.Button(itemInfo.amountOwned.ToString(), itemInfo.itemName, GUILayout.Height(Screen.width/10.1f), GUILayout.Width(Screen.width/10.1f)))
						{
							PlayPressNoise();
							// Pressing any item while placing cancels placement, and rotation,
							// instead of switching to the other item.
							if(!placingItem)
							{
								TurnOffGrid();
								repairingItem = false;
								sellingItem = false;
								// Only the slots that suit the item type are shown and made
								// clickable: troop slots, turret slots, or the main grid.
								if(itemInfo.itemType == ItemInfo.ItemType.Soldiers)
								{
									foreach(Structure thing in FindObjectsOfType<Structure>())
									{
										foreach(GridPiece grid in thing.troopPositions)
										{
											grid.GetComponent<Renderer>().enabled = true;
											grid.GetComponent<Collider>().enabled = true;
										}
									}
								}
								else if(itemInfo.itemType == ItemInfo.ItemType.Turrets)
								{
									foreach(Structure thing in FindObjectsOfType<Structure>())
									{
										foreach(GridPiece grid in thing.turretPositions)
										{
											grid.GetComponent<Renderer>().enabled = true;
											grid.GetComponent<Collider>().enabled = true;
										}
									}
								}
								else if(itemInfo.itemType == ItemInfo.ItemType.Structures)
								{
									foreach(Transform gridPos in gridPositions)
									{
										gridPos.GetComponent<Renderer>().enabled = true;
										gridPos.GetComponent<Collider>().enabled = true;
									}
								}
								itemToPlace = itemInfo;
								placingItem = true;
							}
							else
							{
								// A press during placement cancels it, including a structure still
								// being rotated, which keeps its current turn.
								TurnOffGrid();
								itemToPlace = new ItemInfo();
								placingItem = false;
								rotatingItem = false;
							}
						}
					}
					else
					{
						GUILayout.Label(itemInfo.amountOwned.ToString(), itemInfo.itemName, GUILayout.Height(Screen.width/10.1f), GUILayout.Width(Screen.width/10.1f));
					}
				}
				// GetLastRect gives the button just drawn, so the overlay marks the item being
				// placed.
				if(itemInfo == itemToPlace && itemInfo.amountOwned > 0)
				{
					GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, "PlacingOverlay");
				}
			}
		}
		GUILayout.EndScrollView();
		GUILayout.EndArea();
		if(GUI.Button(new Rect(0, Screen.height - Screen.height/12f, Screen.width/8, Screen.height/12f), string.Empty, "Down"))
		{
			PlayPressNoise();
			shop.invScrolls[0].y += Screen.width/10.1f;
		}


		if(GUI.Button(new Rect(Screen.width - Screen.width/8, 0, Screen.width/8, Screen.height/12f), string.Empty, "Up"))
		{
			PlayPressNoise();
			shop.invScrolls[1].y -= Screen.width/10.1f;
		}
		// The right column sits 1.12 column widths in from the right edge, leaving a small margin.
		GUILayout.BeginArea(new Rect(Screen.width - (Screen.width/10*1.12f), Screen.height/10, Screen.width/10, Screen.height/1.25f));
		shop.invScrolls[1] = GUILayout.BeginScrollView(shop.invScrolls[1]);
		if(Input.touchCount > 0 && Event.current.type == EventType.Repaint)
		{
			touch = Input.touches[0];
			if(new Rect(Screen.width - (Screen.width/10*1.12f), Screen.height/10, Screen.width/10, Screen.height/1.25f).Contains(touch.position))
			{
				if(touch.phase == TouchPhase.Moved)
				{
					canPress = false;
					CancelInvoke("SetCanClick");
					shop.invScrolls[1].y += touch.deltaPosition.y/2;
				}
				else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					Invoke("SetCanClick", 0.25f);
				}
			}
		}
		foreach(ItemInfo itemInfo in shop.shopLists[0])
		{
			if(itemInfo.amountOwned > 0)
			{
				skin.FindStyle(itemInfo.itemName).fontSize = Screen.height/15;
				skin.FindStyle(itemInfo.itemName).normal.textColor = Color.white;
				skin.FindStyle(itemInfo.itemName).active.textColor = Color.white;
				skin.FindStyle(itemInfo.itemName).fontStyle = FontStyle.Bold;
				skin.FindStyle(itemInfo.itemName).contentOffset = new Vector2(Screen.width/10.1f/7, Screen.width/10.1f/7);
				if(canPress)
				{
					if(GUILayout.Button(itemInfo.amountOwned.ToString(), itemInfo.itemName, GUILayout.Height(Screen.width/10.1f), GUILayout.Width(Screen.width/10.1f)))
					{
						PlayPressNoise();
						repairingItem = false;
						sellingItem = false;
						// Here a second press during placement cancels it and hides only the main
						// grid.
						if(!placingItem)
						{
							itemToPlace = itemInfo;
							placingItem = true;
							foreach(Transform gridPos in gridPositions)
							{
								gridPos.GetComponent<Renderer>().enabled = true;
								gridPos.GetComponent<Collider>().enabled = true;
							}
						}
						else
						{
							itemToPlace = new ItemInfo();
							placingItem = false;
							rotatingItem = false;
							foreach(Transform gridPos in gridPositions)
							{
								gridPos.GetComponent<Renderer>().enabled = false;
								gridPos.GetComponent<Collider>().enabled = false;
							}
						}
					}
				}
				else
				{
					GUILayout.Label(itemInfo.amountOwned.ToString(), itemInfo.itemName, GUILayout.Height(Screen.width/10.1f), GUILayout.Width(Screen.width/10.1f));
				}
			}
			if(itemInfo == itemToPlace && itemInfo.amountOwned > 0)
			{
				GUI.Box(GUILayoutUtility.GetLastRect(), string.Empty, "PlacingOverlay");
			}
		}
		GUILayout.EndScrollView();
		GUILayout.EndArea();
		if(GUI.Button(new Rect(Screen.width - Screen.width/8, Screen.height - Screen.height/12f, Screen.width/8, Screen.height/12f), string.Empty, "Down"))
		{
			PlayPressNoise();
			shop.invScrolls[1].y += Screen.width/10.1f;
		}


		// Zoom in and out
		if(GUI.Button(new Rect(Screen.width/8+Screen.width/1.375f-Screen.width/20, Screen.height/2-Screen.height/5f-Screen.width/20, Screen.width/20, Screen.width/20), string.Empty, "Plus"))
		{
			// Plus lowers zoomPos by 5, which zooms in; Minus raises it by 5.
			zoomPos -= 5;
		}
		// The slider maps zoomPos onto a 10–40 range.
		zoomPos = GUI.VerticalSlider(new Rect(Screen.width/8+Screen.width/1.375f-Screen.width/20, Screen.height/2-Screen.height/5f, Screen.width/20, Screen.height/2.5f), zoomPos, 10, 40);
		// The thumb height set here applies from the next draw of the slider.
		skin.verticalSliderThumb.fixedHeight = Screen.height/20;
		if(GUI.Button(new Rect(Screen.width/8+Screen.width/1.375f-Screen.width/20, Screen.height/2+Screen.height/5f, Screen.width/20, Screen.width/20), string.Empty, "Minus"))
		{
			zoomPos += 5;
		}
		// The camera takes zoomPos before the clamp below, so a value pushed past 10–40 reaches
		// the camera and is clamped on later passes.
		GetComponent<Camera>().orthographicSize = zoomPos;
		zoomPos = Mathf.Clamp(zoomPos, 10F, 40);


		if(sellingItem && itemToSell != null)
		{
			skin.box.fontSize = Screen.height/20;
			string damage = string.Empty;
			int amountToReceive = itemToSell.info.price;
			// A damaged structure refunds a quarter of its price by integer division, so a price
			// of 150 gives 37; an undamaged one refunds the full price.
			if(itemToSell.health < itemToSell.maxHealth)
			{
				damage = "Item damaged, you will\nnot receive a full refund.";
				amountToReceive = itemToSell.info.price/4;
			}
			GUI.Box(new Rect(Screen.width/4, Screen.height/4, Screen.width/2, Screen.height/2), itemToSell.info.itemName + "\nAmount Refunded: " + amountToReceive + "\n" + damage);
			GUI.Box(new Rect(Screen.width/4+Screen.width/72, Screen.height/4+Screen.height/65, Screen.width/9, Screen.width/9), string.Empty, itemToSell.info.itemName);
			// No closes the dialog and stays in sell mode; Yes sells at the amount shown.
			if(GUI.Button(new Rect(Screen.width/4-Screen.width/10, Screen.height/4+Screen.height/2, Screen.width/5, Screen.width/5/3.835f), string.Empty, "No"))
			{
				PlayPressNoise();
				itemToSell = null;
			}
			if(GUI.Button(new Rect(Screen.width/4+Screen.width/2-Screen.width/10, Screen.height/4+Screen.height/2, Screen.width/5, Screen.width/5/3.835f), string.Empty, "Yes"))
			{
				PlayPressNoise();
				SellItem(itemToSell, amountToReceive);
				itemToSell = null;
			}
		}
		if(GUI.Button(new Rect(Screen.width/2, Screen.height-Screen.width/10, Screen.width/10, Screen.width/10), string.Empty, "Sell"))
		{
			PlayPressNoise();
			repairingItem = false;
			// Sell and Repair toggle and exclude each other, placement and rotation (the placed
			// structure stays as it is turned). Switching a mode off ends this GUI pass early.
			sellingItem = !sellingItem;
			// Entering or leaving sell mode drops any item being placed and any rotation.
			itemToPlace = new ItemInfo();
			placingItem = false;
			rotatingItem = false;
			TurnOffGrid();
			if(sellingItem)
			{
				foreach(Transform gridPos in gridPositions)
				{
					gridPos.GetComponent<Renderer>().enabled = true;
					gridPos.GetComponent<Collider>().enabled = true;
				}
			}
			else
			{
				return;
			}
		}
		if(sellingItem)
		{
			// The overlay over Sell or Repair shows which mode is on.
			GUI.Label(new Rect(Screen.width/2, Screen.height-Screen.width/10, Screen.width/10, Screen.width/10), string.Empty, "PlacingOverlay");
		}
		if(GUI.Button(new Rect(Screen.width/2-Screen.width/10, Screen.height-Screen.width/10, Screen.width/10, Screen.width/10), string.Empty, "Repair"))
		{
			PlayPressNoise();
			sellingItem = false;
			repairingItem = !repairingItem;
			itemToPlace = new ItemInfo();
			placingItem = false;
			rotatingItem = false;
			TurnOffGrid();
			if(repairingItem)
			{
				foreach(Transform gridPos in gridPositions)
				{
					gridPos.GetComponent<Renderer>().enabled = true;
					gridPos.GetComponent<Collider>().enabled = true;
				}
			}
			else
			{
				return;
			}
		}
		if(repairingItem)
		{
			GUI.Label(new Rect(Screen.width/2-Screen.width/10, Screen.height-Screen.width/10, Screen.width/10, Screen.width/10), string.Empty, "PlacingOverlay");
		}
		// Play switches on the play objects and turns off this whole GameObject, which stops
		// Update and OnGUI here.
		if(GUI.Button(new Rect(Screen.width/1.6f, Screen.height-Screen.height/9.5f, Screen.height/13*5.273f, Screen.height/13), string.Empty, "Play"))
		{
			PlayPressNoise();
			foreach(GameObject thing in thingsToActivate)
			{
				thing.SetActive(true);
			}
			// If any of consumable 1 is owned, one is used up to enable the drone for this round.
			if(shop.itemDatabase.shopConsumableList[1].amountOwned > 0)
			{
				drone.SetActive(true);
				shop.itemDatabase.shopConsumableList[1].amountOwned--;
			}
			else
			{
				drone.SetActive(false);
			}
			TurnOffGrid();
			gameObject.SetActive(false);
		}
		if(GUI.Button(new Rect(Screen.width/7, Screen.height-Screen.width/15, Screen.height/13*5.273f, (Screen.height/13*5.273f)/3.558f), string.Empty, "Shop"))
		{
			PlayPressNoise();
			TurnOffGrid();
			sellingItem = false;
			repairingItem = false;
			placingItem = false;
			rotatingItem = false;
			// Leaving for the shop clears every mode and reference, so this phase restarts with
			// nothing selected when it is re-enabled.
			itemToPlace = null;
			itemToRotate = null;
			itemToSell = null;
			// ShopPhase must be on this same GameObject.
			GetComponent<ShopPhase>().enabled = true;
			GetComponent<BuildPhase>().enabled = false;
		}
	}
	/// <summary>
	/// Called only through Invoke, so that presses return after a short delay.
	/// </summary>
	void SetCanClick()
	{
		canPress = true;
	}
	void ResetMoving()
	{
		moving = false;
	}
	/// <summary>
	/// Hides and disables every main grid slot. For troop and turret slots, colliders are always
	/// disabled but taken slots stay visible.
	/// </summary>
	void TurnOffGrid()
	{
		foreach(Transform gridPos in gridPositions)
		{
			gridPos.GetComponent<Renderer>().enabled = false;
			gridPos.GetComponent<Collider>().enabled = false;
		}
		foreach(Structure thing in FindObjectsOfType<Structure>())
		{
			foreach(GridPiece grid in thing.troopPositions)
			{
				if(!grid.taken)
				{
					grid.GetComponent<Renderer>().enabled = false;
				}
				grid.GetComponent<Collider>().enabled = false;
			}
			foreach(GridPiece grid in thing.turretPositions)
			{
				if(!grid.taken)
				{
					grid.GetComponent<Renderer>().enabled = false;
				}
				grid.GetComponent<Collider>().enabled = false;
			}
		}
	}
	/// <summary>
	/// The structure's parent must be its GridPiece, as set at placement; the slot is freed and
	/// marked with SetMaterial before the structure is destroyed.
	/// </summary>
	void SellItem(Structure item, int priceToSell)
	{
		ShopPhase.dosh += priceToSell;
		item.transform.parent.GetComponent<GridPiece>().taken = false;
		item.transform.parent.GetComponent<GridPiece>().SetMaterial();
		Destroy(item.gameObject);
	}
	void RepairItem(Structure itemToRepair)
	{
		// The cost is the price minus the price times health/maxHealth, rounded to a whole number;
		// with too little money, nothing changes.
		int amountToRepair = Mathf.RoundToInt(itemToRepair.info.price - itemToRepair.info.price * (itemToRepair.health/itemToRepair.maxHealth));
		Debug.Log(amountToRepair);
		if(ShopPhase.dosh >= amountToRepair)
		{
			ShopPhase.dosh -= amountToRepair;
			itemToRepair.health = itemToRepair.maxHealth;
		}
	}
	/// <summary>
	/// Plays shop.pressNoise as a one-shot on this object's AudioSource, so overlapping presses do
	/// not cut each other off.
	/// </summary>
	void PlayPressNoise()
	{
		GetComponent<AudioSource>().PlayOneShot(shop.pressNoise);
	}
}
