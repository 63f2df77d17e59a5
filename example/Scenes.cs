/*
 * Builds the game's two scenes and its prefabs in code. Setup has to run first: it fills the
 * static skin, material, animator-controller and prefab fields, turns each prefab hierarchy into
 * an asset through Engine.Prefab, and registers the two scene builders that Engine.LoadScene later
 * calls. The test scene shares one item database among the shop, spawner and save script, and
 * hands the inactive player and spawner to the build camera's BuildPhase. Small helpers create
 * named objects at local positions, add layered box colliders, and assemble guns, troops, turrets
 * and bugs.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.ImageEffects;

// The game's two scenes and its prefabs, built in code with the objects and values that the scene
// files hold. Layers: 0 bugs, 8 grid slots, 9 structures, 10 projectiles, 11 troops, 12 turrets.
public static class Scenes
{
	/// <summary>
	/// These fields are filled once by Setup and read by the scene builders, so loading a scene
	/// before Setup would find them null.
	/// </summary>
	static GUISkin skin;
	static Material free, taken;
	static RuntimeAnimatorController normal, minigun, droneFiring;
	static GameObject bullet, grenade, deathSound, wall, vanguard, rifleman, sniper, turret, flameTurret;
	static GameObject[] bugs, bosses;

	public static void Setup()
	{
		// One custom style per name; ShopPhase draws each buy button with the item's name as its
		// style, so the gun and grenade names here match shop entries.
		skin = new GUISkin { name = "Skin", customStyles = new[] { "Health", "Shield", "Jet", "Helmet", "DownArrow", "UpArrow", "AnalogueBG", "AnalogueStick", "Grenade", "Fire", "Jetpack", "M1 Garand", "M1911", "Railgun", "BFG" }.Select(n => new GUIStyle(n)).ToArray() };
		free = new Material { name = "Free" };
		taken = new Material { name = "Taken", color = Color.red };
		// After the name, the strings are read as key and value pairs: normal maps Fire to Shoot,
		// Melee to ResetMelee and so on, and minigun differs only in its first key, Firing.
		normal = Controller("Normal", "Fire", "Shoot", "Reload", "Reload", "Melee", "ResetMelee", "ThrowGrenade", "ThrowGrenade");
		minigun = Controller("Minigun", "Firing", "Shoot", "Reload", "Reload", "Melee", "ResetMelee", "ThrowGrenade", "ThrowGrenade");
		droneFiring = Controller("Drone", "Firing", "Shoot");

		bullet = Obj("Bullet");
		Box(bullet, 0.2f, 0.2f, 0.2f, 10);
		bullet.AddComponent<Rigidbody>();
		bullet.AddComponent<Bullet>();
		// As a prefab the bullet leaves the scene and gets no messages; each gun holds its
		// Rigidbody (see MakeGun).
		Engine.Prefab(bullet);
		grenade = Obj("Grenade");
		Box(grenade, 0.3f, 0.3f, 0.3f, 10);
		grenade.AddComponent<Rigidbody>();
		Engine.Prefab(grenade);
		deathSound = Obj("Death Sound");
		deathSound.AddComponent<AudioSource>();
		Engine.Prefab(deathSound);

		wall = Obj("Wall");
		wall.tag = "Wall";
		// 10 wide, 4 tall and 2 deep on layer 9, so its top is at height 4, where the slots below
		// sit.
		Box(wall, 10, 4, 2, 9);
		wall.AddComponent<Renderer>();
		Structure structure = wall.AddComponent<Structure>();
		structure.maxHealth = structure.health = 100;
		// Each instantiated wall gets its own copy of this ItemInfo, because Engine's Instantiate
		// copies serializable plain classes by value, so Structure.Die counts the loss on that
		// copy.
		structure.info = Item("Wall", null, ItemInfo.ItemType.Structures, 100, 0);
		// The slots stand on the wall's top (height 4): troop pads 3 units left and right of
		// centre, the turret pad in the middle, each 2 by 2.
		structure.troopPositions = new[] { Slot("Troop Slot 0", wall.transform, -3, 4, 0, 2), Slot("Troop Slot 1", wall.transform, 3, 4, 0, 2) };
		structure.turretPositions = new[] { Slot("Turret Slot", wall.transform, 0, 4, 0, 2) };
		// The slots start hidden and without colliders, so rays masked to layer 8, like the build
		// camera's 1 << 8, don't hit them while they are off.
		foreach (GridPiece slot in structure.troopPositions.Concat(structure.turretPositions))
		{
			slot.GetComponent<Renderer>().enabled = false;
			slot.GetComponent<Collider>().enabled = false;
		}
		Engine.Prefab(wall);
		// Only the Vanguard has a speed above zero, so only it gets a NavMeshAgent; riflemen and
		// snipers stand still.
		vanguard = Troop("Vanguard", Ally.TroopType.Vanguard, 15);
		vanguard.GetComponent<Ally>().attackRange = 30;
		rifleman = Troop("Rifleman", Ally.TroopType.Rifleman, 0);
		sniper = Troop("Sniper", Ally.TroopType.Sniper, 0);
		turret = MakeTurret("Turret", Turret.TurretType.Normal);
		flameTurret = MakeTurret("Flame Turret", Turret.TurretType.Special);
		// Kept in the order Warrior, Acid, Spider, the same order as TestScene's enemyKills names
		// and its three chance values.
		bugs = new[] { Bug("Warrior Bug", Enemies.EnemyType.Warrior, 20, "Player"), Bug("Acid Bug", Enemies.EnemyType.Acid, 15, "Wall"), Bug("Spider Bug", Enemies.EnemyType.Spider, 10, "Player") };
		// The bosses reuse the Warrior and Acid types with 300 and 600 health, so the queen also
		// targets walls.
		bosses = new[] { Bug("Boss Beetle", Enemies.EnemyType.Warrior, 300, "Player"), Bug("Boss Queen", Enemies.EnemyType.Acid, 600, "Wall") };

		Engine.RegisterScene("MainMenu", MainMenuScene);
		Engine.RegisterScene("Test", TestScene);
	}

	static void MainMenuScene()
	{
		Common();
		GameObject menu = Obj("Menu");
		menu.AddComponent<AudioSource>();
		MainMenu mainMenu = menu.AddComponent<MainMenu>();
		mainMenu.skin = skin;
		mainMenu.animClips = new[] { Tex("Intro 1"), Tex("Intro 2"), Tex("Intro 3") };
		mainMenu.pressNoise = Clip("Press");
		mainMenu.pressSmallNoise = Clip("Small Press");
		Fading(menu);
		GameObject camera = Obj("Menu Camera", menu.transform);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<ScreenSpaceAmbientOcclusion>();

		GameObject timeScale = Obj("Time Scale");
		timeScale.AddComponent<TextMeshProUGUI>();
		timeScale.AddComponent<AdjustTimeScale>();
		Obj("Look Camera").AddComponent<MouseLook>();
		Obj("Spinning Cube").AddComponent<FSP_ContinuousRotation>().Y = 90;
		GameObject pivot = Obj("Showcase Pivot");
		Obj("Showcase Camera", null, 0, 5, -20).AddComponent<showcasecam>().rotationPoint = pivot.transform;
		GameObject joint = Obj("Joint");
		joint.AddComponent<VisualizeJoint>();
		// A chain in which Elbow sits 1 above Joint and Wrist 1 above Elbow, so Wrist is at height
		// 2 in world space.
		Obj("Wrist", Obj("Elbow", joint.transform, 0, 1, 0).transform, 0, 1, 0);
	}

	static void TestScene()
	{
		Common();
		// Fields are set after AddComponent throughout: Engine sends Awake and OnEnable only after
		// this builder returns, so ShopPhase.Awake already finds itemDatabase.
		Fortifications forts = Obj("Fortifications").AddComponent<Fortifications>();
		// The last number is the starting amountOwned: two walls and one Vanguard at the start.
		forts.shopStructureList = new[] { Item("Wall", wall, ItemInfo.ItemType.Structures, 100, 2), Item("Vanguard", vanguard, ItemInfo.ItemType.Structures, 150, 1) };
		forts.shopSoldierList = new[] { Item("Rifleman", rifleman, ItemInfo.ItemType.Soldiers, 50, 2), Item("Sniper", sniper, ItemInfo.ItemType.Soldiers, 80, 1) };
		forts.shopTurretList = new[] { Item("Turret", turret, ItemInfo.ItemType.Turrets, 120, 1), Item("Flame Turret", flameTurret, ItemInfo.ItemType.Turrets, 150, 0) };
		// Weapons follow the order of the player's possibleGuns, and the M1 Garand is owned and
		// free. Weapons and consumables pass type 0, which is ItemType.Structures.
		forts.shopWeaponList = new[] { Item("M1 Garand", null, 0, 0, 1), Item("M1911", null, 0, 50, 1), Item("Railgun", null, 0, 200, 0), Item("BFG", null, 0, 400, 0) };
		forts.shopConsumableList = new[] { Item("Grenade", null, 0, 20, 2), Item("Drone", null, 0, 100, 0), Item("Dual Wield", null, 0, 60, 0) };

		GameObject grid = Obj("Grid Pieces");
		// Six 10 by 10 pads in two rows of three: i % 3 picks x of -12, 0 or 12 and i / 3 picks z
		// of 0 or 12, leaving 2-unit gaps; Grid 4, for example, sits at (0, 0, 12).
		for (int i = 0; i < 6; i++)
			Slot("Grid " + i, grid.transform, -12 + 12 * (i % 3), 0, 12 * (i / 3), 10);

		GameObject droneMount = Obj("Drone Mount");
		GameObject droneObject = Obj("Drone", droneMount.transform, 2, 0, 0);
		Drone drone = droneObject.AddComponent<Drone>();
		// The drone's gun has no offhand copy, and mask 1 selects only layer 0, the bugs.
		drone.currentGun = MakeGun(droneObject, "Drone Gun", 2, 240, 100, false);
		drone.animator = droneObject.AddComponent<Animator>();
		drone.animator.runtimeAnimatorController = droneFiring;
		drone.mask = 1;
		// The mount stays inactive here; both the player controller and the build phase hold it.
		droneMount.SetActive(false);

		GameObject spawnerObject = Obj("Spawner");
		Spawner spawner = spawnerObject.AddComponent<Spawner>();
		spawner.bugsToSpawn = bugs;
		spawner.bosses = bosses;
		spawner.chance = new float[] { 60, 90, 100 };
		spawner.spawnPoints = new[] { Obj("Spawn West", null, -30, 0, 90).transform, Obj("Spawn East", null, 30, 0, 90).transform };
		spawner.enemiesInWave = 10;
		spawner.moneyPerWave = 100;
		spawner.difficultyMultiplier = 1.2f;
		spawner.enemyKills = new[] { "Warrior", "Acid", "Spider" }.Select(n => new EnemyKills { enemyName = n }).ToArray();
		spawner.itemDatabase = forts;
		spawner.skin = skin;
		spawnerObject.SetActive(false);

		GameObject player = Player(spawner, droneMount);

		GameObject build = Obj("Build Camera", null, 0, 50, 0);
		// 50 units up and pitched 90 degrees, so it looks straight down on the grid.
		build.transform.rotation = Quaternion.Euler(90, 0, 0);
		build.tag = "MainCamera";
		build.AddComponent<Camera>().orthographicSize = 25;
		build.AddComponent<AudioSource>();
		Fading(build);
		ShopPhase shop = build.AddComponent<ShopPhase>();
		// Disabled so BuildPhase draws first; the shop's Back button enables BuildPhase and
		// disables the shop again.
		shop.enabled = false;
		shop.itemDatabase = forts;
		shop.skin = skin;
		shop.pressNoise = Clip("Press");
		BuildPhase builder = build.AddComponent<BuildPhase>();
		builder.skin = skin;
		builder.shop = shop;
		builder.mask = 1 << 8;
		builder.thingsToActivate = new[] { player, spawnerObject };
		builder.drone = droneMount;
		SavingData saving = build.AddComponent<SavingData>();
		saving.builder = builder;
		saving.forts = forts;
		saving.spawner = spawner;
		spawner.playerBuilder = new[] { player, build };

		Obj("Ads").AddComponent<PlayRewardedAd>();
	}

	// The player: controller, pause menu, fader, camera with four guns (each with its offhand copy).
	static GameObject Player(Spawner spawner, GameObject droneMount)
	{
		GameObject player = Obj("Player", null, 0, 0, -30);
		player.tag = "Player";
		GameObject camera = Obj("Player Camera", player.transform, 0, 1.6f, 0);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>();
		// All four share one local spot under the camera, each with an offhand copy. Total bullets
		// are six magazines, so the M1 Garand carries 8 × 6 = 48.
		Gun[] guns =
		{
			MakeGun(Obj("M1 Garand", camera.transform, 0.3f, -0.2f, 0.5f), "M1 Garand", 5, 120, 8, true),
			MakeGun(Obj("M1911", camera.transform, 0.3f, -0.2f, 0.5f), "M1911", 3, 240, 7, true),
			MakeGun(Obj("Railgun", camera.transform, 0.3f, -0.2f, 0.5f), "Railgun", 40, 30, 4, true),
			MakeGun(Obj("BFG", camera.transform, 0.3f, -0.2f, 0.5f), "BFG", 10, 600, 100, true),
		};
		foreach (Gun gun in guns.Skip(1))
			gun.gameObject.SetActive(false);
		player.AddComponent<CharacterController>();
		player.AddComponent<AudioSource>();
		PlayerController controller = player.AddComponent<PlayerController>();
		controller.maxHealth = 100;
		controller.maxArmour = 10;
		controller.maxHeight = 20;
		controller.cam = camera.transform;
		controller.anim = player.AddComponent<Animator>();
		controller.anim.runtimeAnimatorController = normal;
		controller.currentGun = guns[0];
		controller.possibleGuns = guns;
		controller.gunsThatCanBeUsed = new bool[guns.Length];
		controller.leftHand = Obj("Left Hand", camera.transform);
		controller.grenade = grenade.GetComponent<Rigidbody>();
		controller.grenadePoint = Obj("Grenade Point", camera.transform, 0, 0, 1).transform;
		controller.skin = skin;
		controller.injuries = new[] { Tex("Injury"), Tex("Armour Hit") };
		controller.animClips = Enumerable.Range(0, 5).Select(i => Clip("Player Sound " + i)).ToArray();
		controller.normalMinigun = new[] { normal, minigun };
		controller.drone = droneMount;
		controller.spawny = spawner;
		Pause pause = player.AddComponent<Pause>();
		pause.skin = skin;
		pause.pressNoise = Clip("Press");
		pause.pressSmallNoise = Clip("Small Press");
		Fading(player);
		player.SetActive(false);
		return player;
	}

	// What both scenes hold: a light and a model with three levels of detail.
	static void Common()
	{
		Obj("Sun").AddComponent<Light>();
		GameObject model = Obj("Detail Model");
		LODGroup group = model.AddComponent<LODGroup>();
		Renderer[] levels = Enumerable.Range(0, 3).Select(i => Obj("LOD" + i, model.transform).AddComponent<Renderer>()).ToArray();
		group.SetLODs(new[] { new LOD(0.6f, new[] { levels[0] }), new LOD(0.3f, new[] { levels[1] }), new LOD(0.1f, new[] { levels[2] }) });
		model.AddComponent<DetailSetting>();
	}

	static void Fading(GameObject g)
	{
		FadeGUI fade = g.AddComponent<FadeGUI>();
		fade.skin = skin;
		fade.help = Tex("Help");
	}

	/// <summary>
	/// The parent is set before the local position, so x, y, z are relative to the parent, or world
	/// coordinates when it is null.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		var g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	// A box collider standing on the object's origin.
	static void Box(GameObject g, float x, float y, float z, int layer)
	{
		Collider box = g.AddComponent<Collider>();
		box.size = new Vector3(x, y, z);
		// Half the height up: the wall's 4-unit box spans 0 to 4.
		box.center = new Vector3(0, y / 2, 0);
		g.layer = layer;
	}

	/// <summary>
	/// A square pad of the given size, 0.5 thick, on layer 8, showing the free material and holding
	/// both materials for GridPiece.
	/// </summary>
	static GridPiece Slot(string name, Transform parent, float x, float y, float z, float size)
	{
		GameObject g = Obj(name, parent, x, y, z);
		Box(g, size, 0.5f, size, 8);
		g.AddComponent<Renderer>().material = free;
		GridPiece piece = g.AddComponent<GridPiece>();
		piece.freeMaterial = free;
		piece.takenMaterial = taken;
		return piece;
	}

	// A gun on g, its barrel under an aim point; a player's gun has its offhand copy as child 0.
	static Gun MakeGun(GameObject g, string name, float damage, float shotsPerMinute, int magazine, bool offhand)
	{
		// The offhand copy is built first, so it becomes child 0 before Aim; it is made with
		// offhand false, so the recursion stops after one level, and it starts inactive 0.6 to the
		// left.
		if (offhand)
			MakeGun(Obj(name, g.transform, -0.6f, 0, 0), name, damage, shotsPerMinute, magazine, false).gameObject.SetActive(false);
		GameObject aim = Obj("Aim", g.transform);
		Gun gun = g.AddComponent<Gun>();
		gun.aimPoint = aim.transform;
		gun.firePoints = new[] { Obj("Barrel", aim.transform, 0, 0, 0.5f).transform };
		gun.bullet = bullet.GetComponent<Rigidbody>();
		gun.bulletDamage = damage;
		gun.shotsPerMinute = shotsPerMinute;
		gun.ammoPerMag = magazine;
		gun.totalBullets = gun.totalBulletsLeft = magazine * 6;
		g.AddComponent<AudioSource>().clip = Clip(name + " Shot");
		return gun;
	}

	static GameObject Troop(string name, Ally.TroopType type, float speed)
	{
		GameObject g = Obj(name);
		g.tag = "Ally";
		Box(g, 1, 2, 1, 11);
		GameObject ragdoll = Obj("Ragdoll", g.transform, 0, 1, 0);
		Box(ragdoll, 0.5f, 0.5f, 0.5f, 11);
		// The ragdoll starts with its collider off and its body kinematic.
		ragdoll.GetComponent<Collider>().enabled = false;
		ragdoll.AddComponent<Rigidbody>().isKinematic = true;
		if (speed > 0)
			g.AddComponent<NavMeshAgent>();
		g.AddComponent<AudioSource>();
		Ally ally = g.AddComponent<Ally>();
		ally.troopType = type;
		ally.maxHealth = 50;
		ally.moveSpeed = speed;
		ally.mask = 1;
		ally.animator = g.AddComponent<Animator>();
		// Snipers fire 25-damage shots at 30 a minute, every other troop 4 damage at 300 a minute,
		// each from a 30-round magazine (180 bullets in all).
		ally.currentGun = MakeGun(Obj(name + " Gun", g.transform, 0, 1.5f, 0.5f), name + " Gun", type == Ally.TroopType.Sniper ? 25 : 4, type == Ally.TroopType.Sniper ? 30 : 300, 30, false);
		return Engine.Prefab(g);
	}

	static GameObject MakeTurret(string name, Turret.TurretType type)
	{
		GameObject g = Obj(name);
		g.layer = 12;
		g.AddComponent<AudioSource>();
		Turret t = g.AddComponent<Turret>();
		t.turretType = type;
		t.mask = 1;
		if (type == Turret.TurretType.Normal)
			t.currentGun = MakeGun(Obj(name + " Gun", g.transform, 0, 1, 0.5f), name + " Gun", 3, 300, 50, false);
		else
			t.element = Obj("Flames", g.transform, 0, 1, 1).AddComponent<ParticleSystem>();
		return Engine.Prefab(g);
	}

	static GameObject Bug(string name, Enemies.EnemyType type, float health, string target)
	{
		GameObject g = Obj(name);
		g.tag = "Enemy";
		Box(g, 2, 2, 2, 0);
		Obj("Body", g.transform).AddComponent<Renderer>().material = new Material { name = name, color = new Color(0.4f, 0.3f, 0.1f) };
		Enemies bug = g.AddComponent<Enemies>();
		bug.arrow = Obj("Arrow", g.transform, 0, 3, 0);
		bug.arrow.SetActive(false);
		bug.maxHealth = bug.health = health;
		bug.enemyType = type;
		bug.targetTag = target;
		bug.agent = g.AddComponent<NavMeshAgent>();
		bug.currentAnim = g.AddComponent<Animator>();
		g.AddComponent<AudioSource>();
		bug.hit = Clip("Bug Hit");
		bug.deathSound = deathSound;
		// Keyed on type, not name, so Boss Queen gets acid particles too.
		if (type == Enemies.EnemyType.Acid)
			bug.acidParticles = Obj("Acid", g.transform, 0, 1, 1).AddComponent<ParticleSystem>();
		return Engine.Prefab(g);
	}

	static ItemInfo Item(string name, GameObject prefab, ItemInfo.ItemType type, int price, int owned) =>
		new ItemInfo { itemName = name, itemPrefab = prefab, itemType = type, price = price, amountOwned = owned };

	static RuntimeAnimatorController Controller(string name, params string[] events)
	{
		var controller = new RuntimeAnimatorController { name = name };
		// An odd number of event strings would read past the array's end and throw; every call
		// here passes pairs.
		for (int i = 0; i < events.Length; i += 2)
			controller.events[events[i]] = events[i + 1];
		return controller;
	}

	static Texture Tex(string name) => new Texture { name = name };
	static AudioClip Clip(string name) => new AudioClip { name = name };
}
