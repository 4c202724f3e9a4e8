// The host's part: builds both levels in code and plays scene N. Each line read, `FRAMES KEY...`, holds
// those keys (KeyCode names) for that many frames, then prints each object's position.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		// args[0] must parse as an integer and index the builders passed in Start: 0 plays
		// CharacterLevel, 1 BallLevel.
		Start(int.Parse(args[0]));
		// Reading stops at end of input, where ReadLine gives null, or once a frame has set
		// quitting; a blank line matches no pattern and is skipped.
		while (!Engine.quitting && Console.ReadLine() is string line)
			if (line.Split(' ', StringSplitOptions.RemoveEmptyEntries) is [var frames, .. var keys])
			{
				// Run clears the held keys first, so keys missing from a line are released; an
				// unknown KeyCode name or a non-integer count throws.
				Engine.Run(int.Parse(frames), keys.Select(Enum.Parse<KeyCode>).ToArray());
				Engine.objects.ForEach(o => Console.WriteLine($"{o.name} {o.transform.position:F2}"));
			}
		if (Engine.quitting) Console.WriteLine("Quit");
	}

	public static void Start(int scene) => Engine.Start(scene, CharacterLevel, BallLevel);

	static void CharacterLevel()
	{
		Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40));
		// Walls centred 15.5 out with thickness 1 leave inner faces at ±15 and span 31 along the
		// other axis; e.g. (15.5, 0) gives size (1, 4, 31).
		foreach (var (x, z) in new[] { (15.5f, 0f), (-15.5f, 0f), (0f, 15.5f), (0f, -15.5f) })
			Box("Wall", new Vector3(x, 2, z), new Vector3(x == 0 ? 31 : 1, 4, z == 0 ? 31 : 1));
		var player = Character("Player", 0).AddComponent<CaracterController>();
		(player.gameObject.tag, player.legs, player.jump, player.jumpinterval) = ("Player", 1, 8, 10);
		new GameObject("Camera").AddComponent<CameraController>();
		var enemy = Character("Enemy", -12).AddComponent<Enemy>();
		(enemy.legs, enemy.raiseCentre, enemy.speed, enemy.range, enemy.attacktime) = (1.5f, 0.5f, 3, 2, 0.5f);
		var gem = Box("Jewel", new Vector3(8, 1, 8), new Vector3(1, 1, 1));
		gem.isTrigger = true;
		gem.gameObject.AddComponent<jewel>();
	}

	static void BallLevel()
	{
		Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(10, 1, 10));
		var ball = Box("Ball", new Vector3(0, 3, 0), new Vector3(1, 1, 1));
		ball.bounciness = 0.6f;
		ball.gameObject.AddComponent<Rigidbody>();
		ball.gameObject.AddComponent<AudioSource>();
		ball.gameObject.AddComponent<BouncyControll>();
	}

	static Collider Box(string name, Vector3 position, Vector3 size)
	{
		var box = new GameObject(name).AddComponent<Collider>();
		(box.transform.position, box.size) = (position, size);
		return box;
	}

	// The player and the enemy hold themselves up, without gravity.
	static GameObject Character(string name, float z)
	{
		// Centre y 1 and height 1.6 put the bottom at 0.2, above the floor top at 0 and farther
		// than Step's contact offset.
		var body = Box(name, new Vector3(0, 1, z), new Vector3(1, 1.6f, 1)).gameObject;
		body.AddComponent<Rigidbody>().useGravity = false;
		body.AddComponent<Animator>();
		return body;
	}
}
