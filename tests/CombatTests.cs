/*
 * Drives whole rounds of the game through the GameTest helpers and checks combat: waves, enemies,
 * allies, turrets, the drone, guns and the player. Load brings in the scene and Run feeds it
 * scripted frames, waits, touches, key and button presses, clicks, and set or call commands. Find
 * and Screen then read objects and the drawn text. Each test sets the spawner and any build on the
 * build screen, starts the round with Play, places bugs by hand with Teleport, and then checks
 * state after a timed number of frames.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

// Waves, enemies, allies, turrets, the drone, guns and the player, each through a round that the
// build screen's Play starts.
public class CombatTests : GameTest
{
	/// <summary>
	/// Spawn chances handed to Spawner.chance; with every entry at 100 the rounds here bring
	/// warrior bugs, whose clone name the chase test's call command relies on.
	/// </summary>
	static readonly float[] Warriors = { 100, 100, 100 };
	// A tap makes the inventory pressable, a Wall goes on Grid 1 at (0, 0, 0), Wall placement ends.
	static readonly string[] WallOnGrid1 = { "touch 0 Began 100 540", "frame", "touch 0 Ended 100 540", "wait 0.5", "press Wall", "frame", "click 960 540", "press Accept", "wait 0.3", "press Wall", "frame" };

	/// <summary>
	/// Forts and Bugs search the scene again on each read, so a bug that has been destroyed drops
	/// out of Bugs.
	/// </summary>
	static Fortifications Forts => Find<Fortifications>("Fortifications");
	static Enemies[] Bugs => Object.FindObjectsOfType<Enemies>();
	/// <summary>
	/// Takes the rect of the last GUI entry recorded with that style, which is the newest drawn
	/// bar; it throws if that style was never drawn or its rect is null.
	/// </summary>
	static Rect Bar(string style) => GUI.recorded.Last(e => e.style == style).rect.Value;

	// Build-screen commands, then Play with that many enemies: they are spawned, not yet started.
	static Spawner Play(int enemies, float[] chance, params string[] build)
	{
		Spawner spawner = Find<SavingData>("Build Camera").spawner;
		if (chance != null)
			spawner.chance = chance;
		Run("frame");
		Run(build);
		Run("set Spawner Spawner.enemiesInWave " + enemies, "press Play", "frame");
		return spawner;
	}

	// As the build screen leaves a wall: on a grid slot, which it takes, with its shop entry.
	static Structure WallOn(string grid)
	{
		// Setting info and marking the slot taken matter: the wave test checks that the slot is
		// freed and that amountLost counts the wall once it falls.
		Transform slot = Find(grid).transform;
		Structure wall = Object.Instantiate(Forts.shopStructureList[0].itemPrefab, slot.position, Quaternion.identity).GetComponent<Structure>();
		wall.transform.parent = slot;
		wall.info = Forts.shopStructureList[0];
		slot.GetComponent<GridPiece>().taken = true;
		return wall;
	}

	/// <summary>
	/// Sets the world position directly on the y = 0 plane. The NavMeshAgent stub measures its path
	/// from transform.position on each tick, so the bug carries on from the new spot.
	/// </summary>
	static void Teleport(Enemies bug, float x, float z) => bug.transform.position = new Vector3(x, 0, z);

	[Fact]
	public void WaveSpawnsByChanceCountsDownSummarisesAndPaysOnNext()
	{
		Load("Test");
		Structure wall = WallOn("Grid 1");
		Run("set Spawner Spawner.currentWave 5", "set Spawner Spawner.healthMultiplier 2");
		// Chance 0 for the first kind leaves only acid bugs among the three regular spawns, and a
		// boss comes on top of them: four bugs in all.
		Spawner spawner = Play(3, new float[] { 0, 100, 100 });
		Enemies boss = Bugs.Single(b => b.name.Contains("Boss"));
		Enemies[] acid = Bugs.Where(b => b != boss).ToArray();
		Assert.Equal("Boss Beetle(Clone)", boss.name);
		Assert.Equal(600, boss.health);
		Assert.Equal(3, acid.Length);
		Assert.All(acid, b => Assert.Equal("Acid Bug(Clone) 30", b.name + " " + b.health));
		Run("frame");
		Assert.Contains("Enemies remaining: 3\\nWave: 5", Screen());
		Assert.All(Bugs, b => Assert.True(b.arrow.activeSelf));

		// The wall's destruction frees Grid 1 and adds one to amountLost, and the kill drops the
		// remaining count from 3 to 2.
		wall.TakeDamage(100);
		acid[0].TakeDamage(1000);
		Run("frame");
		Assert.Contains("Enemies remaining: 2", Screen());
		Assert.False(Find<GridPiece>("Grid 1").taken);
		Assert.Equal(1, Forts.shopStructureList[0].amountLost);
		acid[1].TakeDamage(1000);
		acid[2].TakeDamage(1000);
		// After the last kill the summary is still absent at 1.9 s and shows by 2.1 s, listing the
		// kills, the losses and 100 credits.
		Run("wait 1.9");
		Assert.DoesNotContain("Credits", Screen());
		Run("wait 0.2");
		Assert.Contains("label \"Acid bugs: 3\"", Screen());
		Assert.Contains("label \"Wall: 1\"", Screen());
		Assert.Contains("label \"Credits: 100\"", Screen());

		int dosh = ShopPhase.dosh;
		Assert.DoesNotContain("no ad is shown", log.ToString());
		// Next pays the 100 credits, moves to wave 6 with 4 enemies and 120 money per wave, writes
		// the save file, logs the ad line and switches to the shop.
		Run("press Next", "frame");
		Assert.Equal(dosh + 100, ShopPhase.dosh);
		Assert.Equal((6, 4, 120), (spawner.currentWave, spawner.enemiesInWave, spawner.moneyPerWave));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "playerInfo.dat")));
		Assert.Contains("no ad is shown", log.ToString());
		Assert.True(Find<ShopPhase>("Build Camera").enabled);
		Assert.False(Find<BuildPhase>("Build Camera").enabled);
		Assert.False(spawner.gameObject.activeSelf);
	}

	[Fact]
	public void EnemiesChaseFaceAttackSlowAndDieOnce()
	{
		Load("Test");
		WallOn("Grid 1");
		Structure near = WallOn("Grid 4");
		Spawner spawner = Play(1, Warriors);
		Enemies warrior = Bugs.Single();
		Transform player = Find("Player").transform;
		// Puts the warrior 20 units behind the player's side; its target becomes the player and
		// the agent heads to the player's position.
		Teleport(warrior, 0, -20);
		Run("frame");
		Assert.Equal(player, warrior.attackTarget);
		Assert.Equal(player.position, warrior.agent.destination);
		// An acid bug placed at z = 30 takes the wall on Grid 4 as its target and stops near z =
		// 22 with its acid particles playing.
		Enemies acid = Object.Instantiate(spawner.bugsToSpawn[1], new Vector3(0, 0, 30), Quaternion.identity).GetComponent<Enemies>();
		Run("wait 3");
		Assert.InRange(Vector3.Distance(player.position, warrior.transform.position), 0, warrior.stopDistance * 1.25f);
		Assert.True(warrior.Direction(player.position) > 0.9f);
		Assert.True(warrior.currentAnim.GetBool("Attacking"));
		Assert.Equal(near.transform, acid.attackTarget);
		Assert.Equal(22, acid.transform.position.z, 1);
		Assert.True(acid.acidParticles.isPlaying);

		// Slow halves the agent speed from 3.5 to 1.75 and tints the first child blue; both are
		// restored after about 2 s.
		Run("call Warrior Bug(Clone) Slow");
		Assert.Equal(1.75f, warrior.agent.speed);
		Assert.Equal(Color.blue, warrior.transform.GetChild(0).GetComponent<Renderer>().material.color);
		Run("wait 2.1");
		Assert.Equal(3.5f, warrior.agent.speed);
		Assert.Equal(new Color(0.4f, 0.3f, 0.1f), warrior.transform.GetChild(0).GetComponent<Renderer>().material.color);

		warrior.TakeDamage(warrior.health);
		// A hit after death counts no second kill: amountKilled and enemiesKilled both stay at 1.
		warrior.TakeDamage(5);
		Assert.True(warrior.dead);
		Assert.Equal(1, spawner.enemyKills[0].amountKilled);
		Assert.Equal(1, spawner.enemiesKilled);
		// The dead bug is destroyed between 1.9 s and 2.1 s after death.
		Run("wait 1.9");
		Assert.True(warrior);
		Run("wait 0.2");
		Assert.False(warrior);
	}

	[Fact]
	public void AlliesShootTheNearestSeenEnemyAndFallAsRagdolls()
	{
		Load("Test");
		Play(2, Warriors, WallOnGrid1.Concat(new[] { "press Rifleman", "frame", "click 895 540", "press Rifleman", "frame", "press Sniper", "frame", "click 1025 540" }).ToArray());
		Enemies near = Bugs[0];
		Teleport(near, 0, 30);
		Teleport(Bugs[1], 0, 60);
		Run("frame");
		// Health is raised after one frame, once the bug exists in the round, so the allies' shots
		// wear it down without killing it.
		near.health = 1000;
		Ally rifleman = Find<Ally>("Rifleman(Clone)"), sniper = Find<Ally>("Sniper(Clone)");
		Run("wait 1");
		Assert.Equal(near.transform, rifleman.attackTarget);
		Assert.Equal(near.transform, sniper.attackTarget);
		Assert.True(rifleman.currentGun.currentAmmoInMag < 30);
		Assert.True(near.health < 1000);

		// The rifleman's death turns its ragdoll body non-kinematic and frees Troop Slot 0. Under
		// the stub's gravity of 9.81 the body falls about 4.9 units in the next second, well past
		// the 1 unit checked.
		rifleman.TakeDamage(50);
		Transform ragdoll = rifleman.GetComponentInChildren<Rigidbody>().transform;
		float y = ragdoll.position.y;
		Assert.False(ragdoll.GetComponent<Rigidbody>().isKinematic);
		Assert.False(Find<GridPiece>("Troop Slot 0").taken);
		Run("wait 1");
		Assert.True(ragdoll.position.y < y - 1);

		// With the rifleman's bullets landed, the sniper's next shot costs 25 in that very frame.
		int ammo = sniper.currentGun.currentAmmoInMag;
		float before = near.health;
		for (int i = 0; i < 180 && sniper.currentGun.currentAmmoInMag == ammo; i++)
		{
			before = near.health;
			Run("frame");
		}
		Assert.Equal(before - 25, near.health);

		// A Vanguard, placed as a save rebuilds it, chases a seen enemy beyond its attack range
		// and walks back to its start when it sees none.
		Transform grid0 = Find("Grid 0").transform;
		Ally vanguard = Object.Instantiate(Resources.Load("Vanguard") as GameObject, grid0.position, Quaternion.identity).GetComponent<Ally>();
		vanguard.transform.parent = grid0;
		NavMeshAgent agent = vanguard.GetComponent<NavMeshAgent>();
		// The other bug is sent far off at (100, 300), so the near one, held still, is the only
		// enemy the Vanguard can see.
		near.agent.isStopped = true;
		Teleport(near, -12, 60);
		Teleport(Bugs.First(b => b != near), 100, 300);
		Run("wait 1");
		Assert.Equal(near.transform.position, agent.destination);
		Assert.True(vanguard.transform.position.z > 5);
		// At z = 300 the enemy is out of sight, so the Vanguard's destination returns to the Grid
		// 0 position.
		Teleport(near, -12, 300);
		Run("wait 1");
		Assert.Equal(grid0.position, agent.destination);
	}

	[Fact]
	public void TurretsAimAtTheNearestEnemyInFrontAndFlamesBurn()
	{
		Load("Test");
		Play(2, Warriors, WallOnGrid1.Concat(new[] { "press Turret", "frame", "click 960 540" }).ToArray());
		Enemies behind = Bugs[0], ahead = Bugs[1];
		// One bug waits behind the turrets at z = -10 and one ahead at z = 30, so only the one
		// ahead may be chosen.
		Teleport(behind, 0, -10);
		Teleport(ahead, 0, 30);
		Transform slot = Find("Troop Slot 1").transform;
		Turret flames = Object.Instantiate(Resources.Load("Flame Turret") as GameObject, slot.position, slot.rotation).GetComponent<Turret>();
		flames.transform.parent = slot;
		Run("frame");
		// Set after the first frame so the turret's hits lower health without a kill; the loop
		// below waits until the first hit lands.
		ahead.health = 1000;
		Turret turret = Find<Turret>("Turret(Clone)");
		Run("wait 1.5");
		// Retargets every 0.8 s, sight every 0.6 s, then the bullets fly: up to 3 s more for one to land.
		for (int i = 0; i < 180 && ahead.health >= 1000; i++)
			Run("frame");
		Assert.Equal(ahead.transform, turret.attackTarget);
		Assert.True(turret.Direction(ahead.transform.position, turret.transform) > 0.9f);
		Assert.True(turret.currentGun.currentAmmoInMag < 50);
		Assert.True(ahead.health < 1000);
		Assert.True(flames.element.isPlaying);

		// The dead target is dropped; the enemy behind is never taken, so the flames go out.
		ahead.TakeDamage(1000);
		Run("wait 0.7");
		Assert.False(flames.element.isPlaying);
		Run("wait 1.5");
		Assert.True(flames.attackTarget == null);
		Assert.True(turret.attackTarget == null);
	}

	[Fact]
	public void DroneFollowsThePlayerAndFiresWithoutUsingItsMagazine()
	{
		Load("Test");
		// Owning one drone at Play spends it and puts the drone, whose parent sits one unit above
		// the player, into the round.
		Forts.shopConsumableList[1].amountOwned = 1;
		Play(1, Warriors);
		Teleport(Bugs[0], 0, 0);
		Run("frame");
		Bugs[0].health = 1000;
		Drone drone = Find<Drone>("Drone");
		Transform player = Find("Player").transform;
		Assert.Equal(0, Forts.shopConsumableList[1].amountOwned);
		Assert.Equal(player.position + Vector3.up, drone.transform.parent.position);
		player.position = new Vector3(5, 0, -30);
		Run("wait 1.5");
		Assert.Equal(player.position + Vector3.up, drone.transform.parent.position);
		Assert.Equal(Bugs[0].transform, drone.attackTarget);
		Assert.True(drone.animator.GetBool("Firing"));
		Assert.Contains("Bang", log.ToString());
		Assert.True(Bugs[0].health < 1000);
		// The drone keeps firing, as the log's Bang shows, while its magazine stays at 100.
		Assert.Equal(100, drone.currentGun.currentAmmoInMag);
	}

	[Fact]
	public void GunsCoolDownSpreadDamageEmptyAndReload()
	{
		Load("Test");
		Play(1, Warriors);
		Enemies bug = Bugs[0];
		// The bug is placed at z = -24 and its agent is stopped so every shot meets a still
		// target.
		Teleport(bug, 0, -24);
		Run("frame");
		bug.health = 1000;
		bug.agent.isStopped = true;
		PlayerController player = Find<PlayerController>("Player");
		Gun gun = player.currentGun;
		player.yAngle = 10;	// looks down at the bug's body
		// Holding the Fire button: SetShootingAnim sets the animator's Fire, whose event shoots.
		Run("touch 0 Began 1728 350", "frame 3");
		Assert.Equal(7, gun.currentAmmoInMag);
		Assert.False(gun.CanShoot());
		Transform bullet = Find("Bullet(Clone)").transform;
		// A dot product above 0.9996 keeps the bullet within about 1.6 degrees of the fire point's
		// forward axis.
		Assert.True(Vector3.Dot(bullet.forward, gun.firePoints[0].forward) > 0.9996f);
		Run("frame 10");
		// Ten frames later a single bullet has landed, taking 5 from the bug's 1000.
		Assert.Equal(995, bug.health);
		for (int i = 0; i < 900 && gun.currentAmmoInMag > 0; i++)
			Run("frame");
		Assert.True(gun.reloading);
		Assert.False(gun.CanShoot());
		Run("frame 5");
		Assert.Equal(8, gun.currentAmmoInMag);
		// All eight rounds of the magazine have hit: 1000 - 8 * 5 = 960. The reload has refilled
		// the magazine to 8.
		Assert.Equal(960, bug.health);
		Run("touch 0 Ended 1728 350", "frame");

		gun.totalBulletsLeft = 40;
		// Adding 100 to 40 bullets leaves 48 rather than 140.
		gun.AddAmmo(100);
		Assert.Equal(48, gun.totalBulletsLeft);

		// A gun of no player reloads by itself after one second of real time, whatever the scale.
		Gun turretGun = Object.Instantiate((Resources.Load("Turret") as GameObject).GetComponentInChildren<Gun>());
		Run("frame");
		Time.timeScale = 0.5f;
		turretGun.currentAmmoInMag = 1;
		turretGun.Shoot();
		Assert.True(turretGun.reloading);
		// At a time scale of 0.5 the gun is still empty after 0.9 s and full at 50 by 1.1 s.
		Run("wait 0.9");
		Assert.Equal(0, turretGun.currentAmmoInMag);
		Run("wait 0.2");
		Assert.Equal(50, turretGun.currentAmmoInMag);
		Assert.True(turretGun.CanShoot());
	}

	[Fact]
	public void PlayerHudPadLookJetpackWeaponsArmourAndDeath()
	{
		Load("Test");
		// Owning one of the third consumable at Play spends it and gives the player two guns.
		Forts.shopConsumableList[2].amountOwned = 1;
		Play(1, Warriors);
		Run("frame");
		PlayerController player = Find<PlayerController>("Player");
		Transform body = player.transform;
		Assert.True(player.dualling);
		Assert.Equal(0, Forts.shopConsumableList[2].amountOwned);
		Assert.Equal(479.06f, Bar("Health").width, 0.5f);
		Assert.Equal(465.91f, Bar("Shield").width, 0.5f);

		// Armour takes the hits; the third one's overflow comes off health. Recharge after 3 s.
		Run("key Space", "frame", "key Space", "frame", "key Space", "frame");
		// Three hits take the 10 armour to 0 and put the overflow, 2, on health, so the health bar
		// shrinks to 98% of its full width.
		Assert.Equal((0f, 98f), (player.armour, player.health));
		Assert.Equal(0, Bar("Shield").width, 0.5f);
		Assert.Equal(479.06f * 0.98f, Bar("Health").width, 0.5f);
		Run("wait 2.9");
		Assert.False(player.recharging);
		Run("wait 0.2");
		Assert.True(player.recharging);
		Run("wait 4");
		Assert.Equal(10, player.armour);
		Assert.Equal(465.91f, Bar("Shield").width, 0.5f);

		// Firing with both guns spends one round from each, leaving 7 and 7.
		Run("press Fire", "frame");
		Assert.Equal((7, 7), (player.currentGun.currentAmmoInMag, player.secondaryGun.currentAmmoInMag));
		// Melee is set for a single frame and is clear again on the next.
		Run("press Melee", "frame");
		Assert.True(player.anim.GetBool("Melee"));
		Run("frame");
		Assert.False(player.anim.GetBool("Melee"));

		// The move pad: 100 px up of a 108 px radius walks forward at 4 * 100 / 108.
		Run("touch 0 Began 300 300", "frame", "touch 0 Moved 300 400", "frame");
		float z = body.position.z;
		Run("wait 1");
		Assert.Equal(3.7f, body.position.z - z, 1);
		// A second finger dragged 192 px to the right turns the view by 24 degrees, 8 px to the
		// degree, and the body turns with it.
		Run("touch 0 Ended 300 400", "frame", "touch 1 Began 1400 500", "frame", "touch 1 Moved 1592 500", "frame", "touch 1 Ended 1592 500", "frame");
		Assert.Equal(24, player.xAngle, 2);
		Assert.Equal(24, body.eulerAngles.y, 2);

		// The jet bar is drawn with negative height, scaled by fuelRemaining; flight ends within
		// 1.1 s of pressing Jetpack.
		Assert.Equal(-282.9f, Bar("Jet").height, 0.5f);
		Run("press Jetpack", "frame", "wait 0.5");
		Assert.True(player.flying);
		Assert.True(body.position.y > 0.5f);
		Assert.Equal(-282.9f * player.fuelRemaining, Bar("Jet").height, 0.5f);
		Run("wait 0.6");
		Assert.False(player.flying);

		// Each throw spends one grenade, from 2 down to 0, and the button goes once none are left;
		// the 1.1 s wait spaces the two throws apart.
		Run("press Grenade", "frame", "frame");
		Assert.NotNull(Find("Grenade(Clone)"));
		Assert.Equal(1, Forts.shopConsumableList[0].amountOwned);
		Run("wait 1.1", "press Grenade", "frame", "frame");
		Assert.Equal(0, Forts.shopConsumableList[0].amountOwned);
		Assert.DoesNotContain("Button Grenade", Screen());

		// The weapon list offers the M1911 but not the Railgun. Picking it makes the M1911
		// current, keeps the secondary gun active and removes the M1 Garand.
		Run("press DownArrow", "frame", "frame");
		Assert.Contains("Button M1911", Screen());
		Assert.DoesNotContain("Railgun", Screen());
		Run("press M1911", "frame");
		Assert.Equal("M1911", player.currentGun.name);
		Assert.True(player.secondaryGun.gameObject.activeInHierarchy);
		Assert.False(Find("M1 Garand"));

		// With no armour and 4 health, one more hit kills: the death screen shows the waves
		// cleared.
		player.armour = 0;
		player.health = 4;
		Run("key Space", "frame");
		Assert.True(player.dead);
		Assert.Contains("Waves cleared: 0", Screen());
		// The builder object is held before the click so the test can check that it is destroyed
		// once the build screen returns.
		GameObject build = player.spawny.playerBuilder[1];
		Run("click 960 540", "wait 2");
		Assert.Contains("no ad is shown", log.ToString());
		Assert.False(build);
		Assert.True(Find<BuildPhase>("Build Camera").enabled);
	}
}
