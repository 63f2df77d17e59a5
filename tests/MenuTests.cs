/*
 * Tests that drive the MainMenu and Test scenes through scripted frames, presses, keys and axes.
 * They cover the menus, the option buttons, the scene fade-in, pause, saving and loading, the
 * rewarded ad and the small camera and gizmo scripts. Several results live in shared global state
 * rather than in the scene: PlayerPrefs, QualitySettings, Time.timeScale, the static
 * ShopPhase.dosh and Fade.alphaVal, and the save files under Application.persistentDataPath.
 * Because of that, a test sets these values before loading its scene and reads them back
 * afterwards. StartRound and PlaceWall bundle the input needed to reach a running round or a
 * placed, accepted wall.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

// Menus, options, fades, pause, saving, ads and the small scripts, driven as the example does.
public class MenuTests : GameTest
{
	/// <summary>
	/// Tap to show the inventory buttons, place a wall on Grid 1 at the screen centre, then Accept;
	/// this leaves wall stock at 1.
	/// </summary>
	static readonly string[] PlaceWall = { "touch 0 Began 100 540", "frame", "touch 0 Ended 100 540", "wait 0.5", "press Wall", "frame", "click 960 540", "press Accept", "frame" };

	/// <summary>
	/// At detail Low only child 2 is active; Med turns child 1 on, and High turns on children 0 and
	/// 1.
	/// </summary>
	static bool Lod(int i) => Find("Detail Model").transform.GetChild(i).gameObject.activeSelf;

	static string SaveFile(string name) => Path.Combine(Application.persistentDataPath, name);

	// Test scene, Play pressed on the build screen: the player (with its pause menu) is active.
	static void StartRound()
	{
		Load("Test");
		Run("frame", "press Play", "frame", "frame");
	}

	[Fact]
	public void MainMenuPlaysIntroThenLoadsTestAndQuits()
	{
		Load("MainMenu");
		Run("frame");
		// The image is recorded with no style, so its line has two spaces between the kind and the
		// quoted text.
		Assert.Contains("DrawTexture  \"Intro 1\"", Screen());
		Run("wait 1.5");
		Assert.Contains("DrawTexture  \"Intro 3\"", Screen());
		Assert.Equal(0, Find<MainMenu>("Menu").transparency);
		Run("press Play", "frame");
		Assert.Contains("Box LoadingBackground", Screen());
		// Play first shows a loading box, and the scene switches only about half a second later.
		Assert.Equal("MainMenu", Engine.currentScene);
		Run("wait 0.5");
		Assert.Equal("Test", Engine.currentScene);
		Assert.NotNull(Find("Build Camera"));

		Load("MainMenu");
		Run("frame", "press Quit", "frame");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void OptionsSetDetailAndTexturesInBothMenus()
	{
		// Starting from level 0 makes the Low texture choice (level 2) a visible change.
		QualitySettings.SetQualityLevel(0);
		Load("MainMenu");
		// Detail Low (first LowOff), then textures Low (now the first LowOff).
		Run("frame", "press Options", "frame", "press LowOff", "frame", "press LowOff", "frame", "frame");
		Assert.Equal("Low", PlayerPrefs.GetString("Detail"));
		Assert.False(Lod(0));
		Assert.False(Lod(1));
		Assert.True(Lod(2));
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		// The detail and texture rows each now show their Low button as selected.
		Assert.Equal(2, Screen().Split('\n').Count(l => l.StartsWith("Button LowOn")));
		Run("press Back", "frame", "frame");
		Assert.Contains("Button Play", Screen());

		StartRound();
		Assert.False(Lod(0));
		// Pause menu: detail Med, textures Med, then detail High and textures High.
		Run("press Pause", "frame", "press Options", "frame", "press MedOff", "frame", "press MedOff", "frame", "frame");
		Assert.Equal("Med", PlayerPrefs.GetString("Detail"));
		Assert.False(Lod(0));
		Assert.True(Lod(1));
		// Texture choices map to quality levels: Low is 2, Med is 1 and High is 0.
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		Assert.Equal(2, Screen().Split('\n').Count(l => l.StartsWith("Button MedOn")));
		Run("press HighOff", "frame", "press HighOff", "frame", "frame");
		Assert.True(Lod(0));
		Assert.True(Lod(1));
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Run("press Back", "frame", "frame");
		Assert.Contains("Button Options", Screen());
		// Back in the pause menu's options returns to the pause menu rather than the main menu.
		Assert.DoesNotContain("Button Back", Screen());
	}

	[Fact]
	public void SceneFadesInWithShadowsAndAoFromPrefs()
	{
		PlayerPrefs.SetString("Shadows", "True");
		PlayerPrefs.SetString("AO", "True");
		Load("MainMenu");
		Run("frame");
		// The first frame starts fully faded with the sound off; after half a second both have
		// come up.
		Assert.Equal(1, Fade.alphaVal);
		Assert.Equal(0, AudioListener.volume);
		Run("wait 0.5");
		Assert.Equal(0, Fade.alphaVal);
		Assert.Equal(1, AudioListener.volume);
		Assert.Equal(LightShadows.Hard, Find<Light>("Sun").shadows);
		// The AO value saved as True is written back as False and the effect stays off, while
		// Shadows True gives hard shadows.
		Assert.Equal("False", PlayerPrefs.GetString("AO"));
		Assert.False(Find<ScreenSpaceAmbientOcclusion>("Menu Camera").enabled);
	}

	[Fact]
	public void PauseStopsTimeResumesAndQuitsToMenu()
	{
		StartRound();
		Assert.True(Find("Player").activeSelf);
		Run("press Pause", "frame", "frame");
		Assert.Equal(0, Time.timeScale);
		Assert.Contains("Box PauseBackground", Screen());
		Run("press Play", "frame", "frame");
		Assert.Equal(1, Time.timeScale);
		Assert.DoesNotContain("Box PauseBackground", Screen());
		Run("press Pause", "frame", "press Quit", "frame", "wait 0.5");
		Assert.Equal("MainMenu", Engine.currentScene);
		// Quitting from pause lands in the main menu with time running again, even though pause
		// had stopped it.
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void SpaceSavesBResetsAndALoadsBoardStockWaveAndMoney()
	{
		Load("Test");
		Run("frame");
		// The first frame of the Test scene writes a start snapshot, which key B later restores.
		Assert.True(File.Exists(SaveFile("playerInfoStart.dat")));
		Run(PlaceWall);
		Fortifications forts = Find<Fortifications>("Fortifications");
		Assert.True(Find<GridPiece>("Grid 1").taken);
		Assert.Equal(1, forts.shopStructureList[0].amountOwned);
		ShopPhase.dosh = 350;
		Run("wait 0.2", "press Wall", "frame", "press Rifleman", "frame", "click 895 540");
		Run("set Spawner Spawner.currentWave 4", "key Space", "frame");
		// Space writes the current state; the money appears in the JSON as moneyOwned.
		Assert.Contains("\"moneyOwned\":350", File.ReadAllText(SaveFile("playerInfo.dat")));
		// Loaded over the standing wall: the rebuilt wall gets the troop, the old one goes.
		Run("key A", "frame");
		Assert.Equal("Rifleman(Clone)", Find("Troop Slot 0").transform.GetChild(0).name);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Structure>());

		// Key B restores the start snapshot: Grid 1 empty, wall stock back to 2 and money back to
		// 200.
		Run("key B", "frame");
		Assert.False(Find<GridPiece>("Grid 1").taken);
		Assert.Equal(0, Find("Grid 1").transform.childCount);
		Assert.Equal(2, forts.shopStructureList[0].amountOwned);
		Assert.Equal(200, ShopPhase.dosh);

		Run("key A", "frame");
		Transform grid1 = Find("Grid 1").transform;
		Assert.True(grid1.GetComponent<GridPiece>().taken);
		Assert.Equal("Wall(Clone)", grid1.GetChild(0).name);
		Assert.Equal(1, forts.shopStructureList[0].amountOwned);
		// Key A restores the save, including the wave number set before saving.
		Assert.Equal(4, Find<SavingData>("Build Camera").spawner.currentWave);
		Assert.Equal(350, ShopPhase.dosh);
		// The rebuilt wall carries its prefab's item info: repair charges the missing half, sale pays the price.
		Run("wait 0.2", "set Wall(Clone) Structure.health 50", "press Repair", "frame", "click 960 540");
		// At half health the repair costs 350 - 300 = 50, half the prefab's price of 100, and the
		// sale then pays the full 100.
		Assert.Equal(300, ShopPhase.dosh);
		Run("press Sell", "frame", "click 960 540");
		Assert.Equal(400, ShopPhase.dosh);
		Assert.False(grid1.GetComponent<GridPiece>().taken);
	}

	[Fact]
	public void RewardedAdPaysHundredAndSaves()
	{
		Load("Test");
		Run("frame");
		int before = ShopPhase.dosh;
		Run("call Ads ShowRewardedAd");
		Assert.Equal(before + 100, ShopPhase.dosh);
		// The 100 reward is written to the save file at once.
		Assert.Contains("\"moneyOwned\":" + (before + 100), File.ReadAllText(SaveFile("playerInfo.dat")));
	}

	[Fact]
	public void MouseWheelLowersTimeScaleAndShowsIt()
	{
		Load("MainMenu");
		Run("frame", "axis Mouse ScrollWheel -1", "frame");
		Assert.Equal(0.9f, Time.timeScale, 3);
		// One notch down lowers the scale by 0.1, from 1 to 0.9, and the label shows the new
		// value.
		Assert.Equal("Time Scale : 0.9", Find<TMPro.TextMeshProUGUI>("Time Scale").text);
	}

	[Fact]
	public void LookSpinOrbitAndJointGizmos()
	{
		Load("MainMenu");
		Run("axis Mouse X 1", "frame", "axis Mouse Y 1", "frame");
		Vector3 look = Find("Look Camera").transform.localEulerAngles;
		Assert.Equal(15, look.y, 2);
		// One unit on each axis turns the camera by 15 degrees: yaw rises to 15, and pitch goes to
		// -15, reported as 345.
		Assert.Equal(345, look.x, 2);

		Transform cube = Find("Spinning Cube").transform, orbit = Find("Showcase Camera").transform;
		float spin = cube.eulerAngles.y, heading = Heading(orbit.position);
		Run("wait 1");
		// The cube turns 90 degrees in the one second waited.
		Assert.Equal(90, Mathf.DeltaAngle(spin, cube.eulerAngles.y), 1);
		// 20 degrees a second, clockwise seen from above, at the same distance from the pivot.
		Assert.Equal(20, Mathf.DeltaAngle(heading, Heading(orbit.position)), 1);
		Assert.Equal(20, new Vector3(orbit.position.x, 0, orbit.position.z).magnitude, 2);
		// The gizmos draw a sphere of radius 0.01 at the origin and exactly one line, from the
		// origin one unit up.
		Assert.Contains("GizmoSphere  \"(0, 0, 0) r 0.01\"", Screen());
		Assert.Single(Screen().Split('\n'), l => l.StartsWith("GizmoLine  \"(0, 0, 0) to (0, 1, 0)\""));
		Assert.Single(Screen().Split('\n'), l => l.StartsWith("GizmoLine"));
	}

	/// <summary>
	/// Compass angle in degrees around the y axis: 0 along +z and 90 along +x, so it grows when the
	/// point turns clockwise seen from above.
	/// </summary>
	static float Heading(Vector3 p) => (float)(Math.Atan2(p.x, p.z) * 180 / Math.PI);

	// A missing "Detail" key counts as High (menu and models); any "Shadows" but "True" means none.
	[Fact]
	public void MissingDetailIsHighAndOtherShadowsAreOff()
	{
		PlayerPrefs.SetString("Shadows", "False");
		Load("MainMenu");
		Run("frame", "press Options", "frame", "frame");
		// Opening the options does not write the Detail key.
		Assert.False(PlayerPrefs.HasKey("Detail"));
		Assert.True(Lod(0));
		// The first three buttons are the detail row; the second word of each line is the style
		// name, which shows High as the selected one.
		Assert.Equal(new[] { "LowOff", "MedOff", "HighOn" }, Screen().Split('\n').Where(l => l.StartsWith("Button")).Take(3).Select(l => l.Split(' ')[1]));
		Assert.Equal(LightShadows.None, Find<Light>("Sun").shadows);
	}

	// Key A without a save changes nothing; a save is loaded when the scene starts again, and the
	// start snapshot is not overwritten.
	[Fact]
	public void LoadWithoutSaveKeepsStateAndSaveComesBackOnRestart()
	{
		Load("Test");
		Run("frame");
		ShopPhase.dosh = 777;
		Run("key A", "frame");
		Assert.Equal(777, ShopPhase.dosh);
		// The start snapshot holds the scene's starting money of 200, not the 777 set afterwards.
		Assert.Contains("\"moneyOwned\":200", File.ReadAllText(SaveFile("playerInfoStart.dat")));

		Run(PlaceWall);
		Run("key Space", "frame");
		ShopPhase.dosh = 0;
		Load("Test");
		Run("frame");
		Assert.True(Find<GridPiece>("Grid 1").taken);
		Assert.Equal(1, Find<Fortifications>("Fortifications").shopStructureList[0].amountOwned);
		// Reloading the scene brings back the saved wall, stock and money (777, as held at save
		// time) over the 0 set before Load.
		Assert.Equal(777, ShopPhase.dosh);
		Assert.Contains("\"moneyOwned\":200", File.ReadAllText(SaveFile("playerInfoStart.dat")));
	}

	[Fact]
	public void RampAssetHasItsDefaults()
	{
		RampAsset ramp = ScriptableObject.CreateInstance<RampAsset>();
		Assert.False(ramp.up);
		Assert.Equal(16, ramp.size);
		Assert.True(ramp.overwriteExisting);
		Assert.NotNull(ramp.gradient);
	}
}
