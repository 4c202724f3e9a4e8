// Plays the example's scenes; the engine's world is static, so one test at a time.
using System;
using System.IO;
using System.Numerics;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelTests
{
	readonly StringWriter output = new();

	/// <summary>
	/// xUnit builds a new instance per test, so output holds only this test's prints, which several
	/// tests compare whole.
	/// </summary>
	public LevelTests() => Console.SetOut(output);

	static GameObject Find(string name) => Engine.objects.Find(o => o.name == name);
	/// <summary>
	/// Found again on each use, so after a reload it returns the new scene's player.
	/// </summary>
	static CaracterController Player => GameObject.FindWithTag("Player").GetComponent<CaracterController>();
	static Rigidbody Ball => Find("Ball").GetComponent<Rigidbody>();

	static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{expected} != {actual}");

	[Fact]
	public void PlayerWalksTurnsAndHoversUntilAWall()
	{
		Program.Start(0);
		Engine.Run(51, KeyCode.UpArrow);
		Near(new Vector3(0, 1, 5), Player.transform.position);
		Engine.Run(45, KeyCode.RightArrow);
		Engine.Run(200, KeyCode.DownArrow);
		// The wall at x -15.5 has its inner face at -15 and the player is 1 wide, so the wall
		// stops its centre at -14.5.
		Near(new Vector3(-14.5f, 1, 5.1f), Player.transform.position);
		Assert.Equal(-1, Player.GetComponent<Animator>().GetFloat("move"));
	}

	[Fact]
	public void PlayerJumpsOnceJumpintervalFramesHavePassed()
	{
		Program.Start(0);
		// The tenth frame with Space held matches jumpinterval 10; its y velocity is the jump of 8
		// set in Program.
		Engine.Run(9, KeyCode.Space);
		Engine.Run(1, KeyCode.Space, KeyCode.UpArrow);
		Near(new Vector3(0, 8, 7.5f), Player.GetComponent<Rigidbody>().velocity);
		Assert.Equal("Scene 0 loaded\nPlayer: Jump\n", output.ToString());
	}

	[Fact]
	public void CameraFollowsThePlayerWhileItLives()
	{
		Program.Start(0);
		var (camera, player) = (Find("Camera").transform, Player.transform);
		Engine.Run(20, KeyCode.UpArrow, KeyCode.RightArrow);
		Near(player.position + player.rotation * new Vector3(0, 4, -6), camera.position);
		// The camera aims 2 above the player from 4 up and 6 back, a gap of (0, -2, 6), whose
		// length is the square root of 40.
		Near(camera.position + camera.forward * MathF.Sqrt(40), player.position + 2 * Vector3.up);
		Player.die();
		var at = camera.position;
		Engine.Run(10, KeyCode.RightArrow);
		Near(at, camera.position);
	}

	[Fact]
	public void EscapeQuits()
	{
		Program.Start(0);
		// Run checks quitting before each frame, so only one of the five frames runs and time
		// stops at 0.02.
		Engine.Run(5, KeyCode.Escape);
		Assert.True(Engine.quitting);
		Assert.Equal(0.02f, Time.time);
	}

	[Fact]
	public void EnemyChasesWithinTwentyMetresUntilInRangeOrAtAWall()
	{
		Program.Start(0);
		var enemy = Find("Enemy").GetComponent<Rigidbody>();
		enemy.transform.rotation = Quaternion.AngleAxis(90, Vector3.up);
		Engine.Run(10);
		Near(new Vector3(MathF.Sqrt(0.75f), 0, 0.5f), enemy.transform.forward);
		Engine.Run(30);
		Assert.Equal(3, enemy.velocity.Z, 0.05f);
		// Cases: the player 26 away, beyond twenty; the player 1.9 away, within range 2; the enemy
		// facing the wall at z -15.5, whose inner face is 1.5 ahead.
		foreach (var (at, player) in new[] { (-12f, 14f), (-12f, -10.1f), (-13.5f, -18f) })
		{
			(enemy.position, Player.transform.position) = (new Vector3(0, 1, at), new Vector3(0, 1, player));
			enemy.transform.rotation = Quaternion.AngleAxis(player > at ? 0 : 180, Vector3.up);
			Engine.Run(2);
			Assert.Equal(0, enemy.velocity.Z);
		}
		// Above the walls its forward ray hits nothing, so it walks on.
		enemy.position = new Vector3(0, 5, -12);
		Engine.Run(1);
		Assert.Equal(-3, enemy.velocity.Z, 0.05f);
	}

	[Fact]
	public void EnemyKillsThePlayerInItsRayAfterAttacktime()
	{
		Program.Start(0);
		// 20 frames are 0.4 s, short of attacktime 0.5; 30 frames, 0.6 s, pass it.
		Find("Enemy").transform.position = new Vector3(0, 1, -2.2f);
		Engine.Run(20);
		Assert.True(Player.alive);
		Engine.Run(10);
		Assert.False(Player.alive);
		Assert.Contains("Enemy: attack", output.ToString());
	}

	[Fact]
	public void DeathStopsThePlayerAndReloadsTheLevel()
	{
		Program.Start(0);
		Engine.Run(1);
		var dead = Player;
		dead.die();
		Engine.Run(15, KeyCode.UpArrow);
		Near(new Vector3(0, 1, 0), dead.transform.position);
		Assert.Same(dead, Player);
		Engine.Run(10);
		Assert.Equal("Scene 0 loaded\nPlayer: Die\nScene 0 loaded\n", output.ToString());
	}

	[Fact]
	public void JewelReloadsTheLevelForThePlayerOnly()
	{
		Program.Start(0);
		var jewel = Find("Jewel").transform.position;
		// The enemy enters the jewel's trigger first without a reload; the player's entry adds the
		// second load.
		Find("Enemy").transform.position = jewel;
		Engine.Run(2);
		Player.transform.position = jewel;
		Engine.Run(1);
		Assert.Equal("Scene 0 loaded\nScene 0 loaded\n", output.ToString());
	}

	[Fact]
	public void BallSteersAlongItsHeadingWithinContactTime()
	{
		Program.Start(1);
		Ball.position = new Vector3(0, 0.5f, 0);
		Engine.Run(10, KeyCode.D);
		Engine.Run(50, KeyCode.UpArrow);
		Engine.Run(10, KeyCode.UpArrow, KeyCode.DownArrow);
		Near(4.8f * new Vector3(MathF.Cos(0.1f), 0, MathF.Sin(0.1f)), Ball.velocity with { Y = 0 });
		(Ball.position, Ball.velocity) = (new Vector3(0, 20, 0), Vector3.Zero);
		Engine.Run(40);
		Engine.Run(10, KeyCode.UpArrow);
		Assert.Equal(0, Ball.velocity.X);
	}

	[Fact]
	public void EachNewContactPlaysTheBallAtSpeedSquaredOverFifty()
	{
		Program.Start(1);
		foreach (var speed in new[] { -5, -10, 0 })
		{
			(Ball.position, Ball.velocity) = (new Vector3(0, speed == 0 ? 0.5f : 0.55f, 0), new Vector3(0, speed, 0));
			Engine.Run(10);
		}
		Assert.Equal("Scene 1 loaded\nBall: sound 0.54\nBall: sound 1.00\nBall: sound 0.00\n", output.ToString());
	}

	[Fact]
	public void BallBelowMinusTenReloadsTheLevel()
	{
		Program.Start(1);
		var ball = Ball;
		Engine.Run(100, KeyCode.UpArrow);
		while (Ball == ball) Engine.Run(1);
		// The old ball keeps the position where the reload caught it; the new ball has not moved,
		// as Load runs at a frame's end.
		Assert.InRange(ball.position.Y, -10.5f, -10);
		Near(new Vector3(0, 3, 0), Ball.position);
	}
}
