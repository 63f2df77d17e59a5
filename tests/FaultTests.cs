using UnityEngine;
using Xunit;

// The four faults that gave wrong results, each through the round as the build screen starts it.
public class FaultTests : GameTest
{
	static PlayerController StartRound()
	{
		Load("Test");
		Run("press Play", "frame");
		return Find<PlayerController>("Player");
	}

	[Fact]
	public void HitThatEmptiesArmourKillsAtZeroHealth()
	{
		PlayerController player = StartRound();
		player.armour = 2;
		player.health = 1;
		player.TakeDamage(5);
		Assert.True(player.dead);
		Assert.Equal(0, player.health);
	}

	[Fact]
	public void FullDiagonalStickIsNoFasterThanStraight()
	{
		PlayerController player = StartRound();
		Run("touch 0 Began 300 300", "frame", "touch 0 Moved 408 408", "frame");
		Vector3 start = player.transform.position;
		Run("touch 0 Stationary 408 408", "frame");
		Vector3 step = player.transform.position - start;
		// A full deflection on both axes is 4 units a second on each, slowed to 70%.
		Assert.Equal(4 * 0.7f * System.MathF.Sqrt(2) / 60, new Vector3(step.x, 0, step.z).magnitude, 3);
	}

	[Fact]
	public void DroneStopsFiringAtTargetItCannotSee()
	{
		Load("Test");
		Find<Fortifications>("Fortifications").shopConsumableList[1].amountOwned = 1;
		Run("press Play", "frame");
		Drone drone = Find<Drone>("Drone");
		drone.attackTarget = Object.FindObjectOfType<Enemies>().transform;
		drone.canSeeTarget = false;
		drone.animator.SetBool("Firing", true);
		Run("frame");
		Assert.False(drone.animator.GetBool("Firing"));
	}

	[Fact]
	public void FinishedTouchInWaveSummaryIsNotReadAgain()
	{
		StartRound();
		Run("touch 0 Ended 960 540", "frame", "wait 0.5");
		Assert.False(Find<Spawner>("Spawner").IsInvoking("SetCanClick"));
	}
}
