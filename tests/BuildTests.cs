/*
 * Tests for the Test scene's build screen, driven by scripted input. Each test loads the scene,
 * then runs frames, touches, clicks and waits, and queues button presses through GUI.Press. A
 * queued press is answered by the first matching button in the next frame run, so every press
 * needs a frame (or a wait) before its effect can be asserted. Results are read back from several
 * places: scene objects, the Fortifications stock lists, the static ShopPhase.dosh, the mode flags
 * on BuildPhase, and the recorded GUI lines from Screen(). Those lines follow GUIElement.ToString:
 * the kind, then the style name, then the quoted text.
 */
using UnityEngine;
using Xunit;

public class BuildTests : GameTest
{
	static BuildPhase Builder => Find<BuildPhase>("Build Camera");
	static Fortifications Forts => Find<Fortifications>("Fortifications");
	/// <summary>
	/// A slot counts as filled when its GridPiece reports taken; tests use this to tell a placement
	/// or sale from a click that did nothing.
	/// </summary>
	static bool Taken(string slot) => Find<GridPiece>(slot).taken;

	// The Test scene with its items pressable: a tap in the left inventory column.
	static void Start()
	{
		Load("Test");
		// Before this tap the items are only Labels. Half a second after it they become Buttons,
		// as the first test checks, so later presses can find them.
		Run("frame", "touch 0 Began 100 540", "frame", "touch 0 Ended 100 540", "wait 0.5");
	}

	[Fact]
	public void BuildScreenPlacesTurnsAndFillsSlots()
	{
		Load("Test");
		Run("frame");
		// Style Wall, text "2": the Wall item shows its stock of two, which placing one drops to
		// 1.
		Assert.Contains("Label Wall \"2\"", Screen());
		Run("touch 0 Began 100 540", "frame", "touch 0 Ended 100 540", "wait 0.5");
		Assert.Contains("Button Wall \"2\"", Screen());
		// The click at the screen centre (960, 540) lands on Grid 1, and the new wall is parented
		// to that slot.
		Run("press Wall", "frame", "click 960 540");
		Transform wall = Find("Wall(Clone)").transform;
		Assert.True(Taken("Grid 1"));
		Assert.Equal(Find("Grid 1").transform, wall.parent);
		Assert.Equal(1, Forts.shopStructureList[0].amountOwned);
		Assert.Contains("Button RotateRight", Screen());
		Run("press RotateRight", "frame");
		Assert.Equal(90, wall.eulerAngles.y, 2);
		// From 90, two left turns give 90 - 90 - 90 = -90, which eulerAngles reports as 270.
		Run("press RotateLeft", "frame", "press RotateLeft", "frame", "press Accept", "wait 0.3");
		Assert.Equal(270, wall.eulerAngles.y, 2);
		// Accept ends rotation and removes the rotate buttons, but placement goes on while stock
		// remains.
		Assert.False(Builder.rotatingItem);
		Assert.DoesNotContain("RotateRight", Screen());
		// Wall still in stock, so placement goes on: pressing Wall ends it, then a troop goes on the
		// turned wall's Troop Slot 0, now at world (0, 4, -3).
		Run("press Wall", "frame", "press Rifleman", "frame", "click 960 475");
		Assert.True(Find<GridPiece>("Troop Slot 0").taken);
		Assert.Equal("Troop Slot 0", Find("Rifleman(Clone)").transform.parent.name);
		Assert.Equal(1, Forts.shopSoldierList[0].amountOwned);
		Run("press Rifleman", "frame", "press Turret", "frame", "click 960 540");
		Assert.True(Find<GridPiece>("Turret Slot").taken);
		Assert.Equal("Turret Slot", Find("Turret(Clone)").transform.parent.name);
		// The only turret is placed (1 to 0), so placement ends and the Turret item, which has no
		// stock left, is no longer drawn.
		Assert.Equal(0, Forts.shopTurretList[0].amountOwned);
		Assert.False(Builder.placingItem);
		Assert.DoesNotContain("Turret \"", Screen());
	}

	[Fact]
	public void SellAndRepairPayTheRightShare()
	{
		Start();
		Forts.shopStructureList[0].price = 150;
		ShopPhase.dosh = 70;
		// Places one of the two walls on Grid 1 and accepts it, leaving a full-health wall for the
		// repair and sell steps.
		Run("press Wall", "frame", "click 960 540", "press Accept", "wait 0.3");
		// A click on an empty slot in repair or sell mode does nothing.
		Run("press Repair", "frame", "click 701 540", "set Wall(Clone) Structure.health 50", "click 960 540");
		// Half health: the repair costs 150 - 150 * 0.5 = 75, more than the 70 held.
		Structure wall = Find<Structure>("Wall(Clone)");
		Assert.Equal(50, wall.health);
		Assert.Equal(70, ShopPhase.dosh);
		ShopPhase.dosh = 80;
		// With 80 held the same 75 repair goes through: health returns to 100 and 80 - 75 = 5 is
		// left.
		Run("click 960 540");
		Assert.Equal(100, wall.health);
		Assert.Equal(5, ShopPhase.dosh);
		// In sell mode the click on empty Grid 0 again does nothing; the full-health wall then
		// sells for the full 150, so 5 + 150 = 155.
		Run("press Sell", "frame", "click 701 540", "click 960 540");
		Assert.Equal(155, ShopPhase.dosh);
		Assert.False(Taken("Grid 1"));
		Assert.Null(Find("Wall(Clone)"));
		// The last wall, damaged: a confirmation first, No keeps it, Yes pays a quarter (150/4).
		Run("press Wall", "frame", "click 960 540", "press Accept", "wait 0.3", "set Wall(Clone) Structure.health 50");
		Run("press Sell", "frame", "click 960 540");
		// A quarter of 150 is 37.5, shown and paid as 37, so Yes below brings 155 + 37 = 192.
		Assert.Contains("Amount Refunded: 37", Screen());
		Run("press No", "frame");
		Assert.NotNull(Find("Wall(Clone)"));
		Assert.Equal(155, ShopPhase.dosh);
		Run("click 960 540", "press Yes", "frame");
		Assert.Equal(192, ShopPhase.dosh);
		Assert.Null(Find("Wall(Clone)"));
		Assert.False(Taken("Grid 1"));
		// log is the test base's record of logged messages; no step may throw, including the
		// confirmation path.
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void BuildCameraPansZoomsAndScrolls()
	{
		Load("Test");
		// Dragging 216 px to the left pans the camera along x.
		Run("frame", "drag 960 540 744 540", "wait 0.3");
		Transform cam = Find("Build Camera").transform;
		Assert.Equal(10, cam.position.x, 2);
		Run("drag 250 200 1500 900", "wait 0.3", "drag 250 200 1500 900", "wait 0.3");
		Assert.Equal(new Vector3(-60, 50, -53), cam.position);
		Camera camera = cam.GetComponent<Camera>();
		Run("press Plus", "frame");
		Assert.Equal(20, camera.orthographicSize);
		// Three more presses from 20 stop at 10 instead of going lower, so 10 is the zoom floor;
		// seven Minus presses below likewise stop at 40.
		Run("press Plus", "frame", "press Plus", "frame", "press Plus", "frame", "frame");
		Assert.Equal(10, camera.orthographicSize);
		for (int i = 0; i < 7; i++)
			Run("press Minus", "frame");
		Run("frame");
		Assert.Equal(40, camera.orthographicSize);
		// Pinch out: the gap grows from 300 to 302 px, 2 * 5 closer.
		Run("touch 0 Began 800 540", "touch 1 Began 1100 540", "frame", "touch 0 Moved 799 540", "touch 1 Moved 1101 540", "frame");
		// The pinch moves the size from 40 by 10, to 30.
		Assert.Equal(30, camera.orthographicSize);
		// The slider (GUI y 324..756 for 10..40) follows the held pointer and does not pan.
		Run("drag 1588 700 1588 612", "frame");
		Assert.Equal(20, camera.orthographicSize, 2);
		// The camera keeps the position of the earlier drags, since the slider drag does not pan
		// it.
		Assert.Equal(new Vector3(-60, 50, -53), cam.position);
		ShopPhase shop = Find<ShopPhase>("Build Camera");
		Run("press Down", "frame");
		Assert.Equal(1920 / 10.1f, shop.invScrolls[0].y, 2);
		Run("press Up", "frame");
		Assert.Equal(0, shop.invScrolls[0].y, 2);
		// A finger moving in the right column scrolls it at half speed.
		Run("touch 0 Began 1800 540", "frame", "touch 0 Moved 1800 600", "frame");
		// The finger moves 60 px, which scrolls the right inventory column by 30.
		Assert.Equal(30, shop.invScrolls[1].y, 2);
	}

	[Fact]
	public void ShopBuysWhatCanBePaidAndGoesBack()
	{
		Load("Test");
		Run("frame");
		ShopPhase.dosh = 200;
		Run("press Shop", "frame", "frame");
		ShopPhase shop = Find<ShopPhase>("Build Camera");
		Assert.True(shop.enabled);
		// The shop and build scripts share the Build Camera object and are swapped by enabling one
		// and disabling the other.
		Assert.False(Builder.enabled);
		Assert.Contains("Label label \"Flame Turret\\nPrice: 150\\nOwned: 0\"", Screen());
		Run("press Flame Turret", "frame");
		// Buying the Flame Turret for 150 takes the 200 down to 50 and adds one to its stock.
		Assert.Equal(50, ShopPhase.dosh);
		Assert.Equal(1, Forts.shopTurretList[1].amountOwned);
		Run("press Wall", "frame");
		// A Wall costs more than the 50 left, so neither the money nor the wall stock of 2
		// changes.
		Assert.Equal(50, ShopPhase.dosh);
		Assert.Equal(2, Forts.shopStructureList[0].amountOwned);
		Run("press Back", "frame", "frame");
		Assert.True(Builder.enabled);
		Assert.False(shop.enabled);
		// Back on the build screen the inventory shows the bought turret with a count of 1.
		Assert.Contains("Flame Turret \"1\"", Screen());
	}

	[Fact]
	public void PlayStartsRoundWithOwnedDrone()
	{
		Load("Test");
		ItemInfo drone = Forts.shopConsumableList[1];
		drone.amountOwned = 1;
		Run("frame", "press Play", "frame");
		Assert.NotNull(Find("Player"));
		Assert.NotNull(Find("Spawner"));
		Assert.NotNull(Find("Drone Mount"));
		// Play uses up the owned drone (1 to 0) to add the Drone Mount, and the build camera is
		// gone once the round starts.
		Assert.Equal(0, drone.amountOwned);
		Assert.Null(Find("Build Camera"));
	}

	[Fact]
	public void PlayWithoutDroneLeavesItOff()
	{
		Load("Test");
		Run("frame", "press Play", "frame");
		Assert.NotNull(Find("Player"));
		Assert.Null(Find("Drone Mount"));
		Assert.Equal(0, Forts.shopConsumableList[1].amountOwned);
	}

	[Fact]
	public void RefuseGivesTheUnitBackAndReturnsToPlacement()
	{
		Start();
		Run("press Wall", "frame", "click 960 540", "press Refuse", "frame");
		Assert.Null(Find("Wall(Clone)"));
		Assert.False(Taken("Grid 1"));
		// Refuse removes the wall and returns it to stock (1 back to 2) while keeping placement
		// mode on.
		Assert.Equal(2, Forts.shopStructureList[0].amountOwned);
		Assert.False(Builder.rotatingItem);
		Assert.True(Builder.placingItem);
		Run("wait 0.2", "click 701 540");
		// The click at (701, 540) hits Grid 0, showing that placement still works after Refuse.
		Assert.True(Taken("Grid 0"));
		Assert.Equal(1, Forts.shopStructureList[0].amountOwned);
	}

	[Fact]
	public void ShopDuringAcceptOrRefuseLeavesAWorkingBuildScreen()
	{
		Start();
		Run("press Wall", "frame", "click 960 540", "press Shop", "frame", "press Back", "frame", "frame");
		Assert.Contains("Button Play", Screen());
		// Leaving through the shop keeps the unaccepted wall on Grid 1, and the build screen shows
		// Play again.
		Assert.Equal(Find("Grid 1").transform, Find("Wall(Clone)").transform.parent);
		Run("press Wall", "frame", "click 701 540");
		Assert.True(Taken("Grid 0"));
		// Placement still works after coming back: the next wall fills Grid 0 and is offered
		// Accept.
		Assert.Contains("Button Accept", Screen());
	}

	// Sell, Repair or an item pressed during Accept/Refuse ends it: the wall stays as turned.
	[Fact]
	public void ModeChangeDuringAcceptOrRefuseKeepsThePlacedWall()
	{
		Start();
		Run("press Wall", "frame", "click 960 540", "press Sell", "frame", "press Refuse", "frame");
		Assert.True(Taken("Grid 1"));
		Assert.False(Builder.rotatingItem);
		Run("press Sell", "frame", "press Wall", "frame", "click 701 540", "press Rifleman", "frame", "press Refuse", "frame");
		Assert.True(Taken("Grid 0"));
		// Both walls stand, on Grid 1 and Grid 0, and both stock units are used up.
		Assert.Equal(2, Find("Grid Pieces").GetComponentsInChildren<Structure>().Length);
		Assert.Equal(0, Forts.shopStructureList[0].amountOwned);
	}

	[Fact]
	public void VanguardLeavesPlacementAtZeroStockRightAway()
	{
		Start();
		Run("press Vanguard", "frame", "click 960 540");
		Assert.True(Taken("Grid 1"));
		// Vanguard had one unit, so its single placement empties the stock, and the rotate step is
		// skipped along with placement.
		Assert.Equal(0, Forts.shopStructureList[1].amountOwned);
		Assert.False(Builder.placingItem);
		Assert.False(Builder.rotatingItem);
		Assert.DoesNotContain("RotateRight", Screen());
		Assert.DoesNotContain("Vanguard", Screen());
	}

	[Fact]
	public void SellRepairAndPlacementExcludeEachOther()
	{
		Start();
		Run("press Wall", "frame", "press Sell", "frame");
		Assert.True(Builder.sellingItem);
		Assert.False(Builder.placingItem);
		Run("press Repair", "frame");
		Assert.True(Builder.repairingItem);
		Assert.False(Builder.sellingItem);
		Run("press Wall", "frame");
		Assert.True(Builder.placingItem);
		Assert.False(Builder.repairingItem);
		// A second Sell press turns selling off again, leaving no mode on at all.
		Run("press Sell", "frame", "press Sell", "frame");
		Assert.False(Builder.sellingItem);
		Assert.False(Builder.placingItem);
	}
}
