/*
 * Base class for serial game tests: each instance points saved data at a fresh temp folder, resets
 * shared static game state and captures console output before setting up scenes. Dispose restores
 * standard output and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the example does, with its own data folder, and drives it with the
// example's typed commands.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// A new GUID per instance keeps one test's saved files from reaching another.
	/// </summary>
	readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected readonly StringWriter log = new StringWriter();

	protected GameTest()
	{
		Application.persistentDataPath = data;
		Time.timeScale = 1;
		// These statics outlive a test, so each test resets them.
		ShopPhase.dosh = 0;
		PlayerController.changingWeapons = false;
		Console.SetOut(log);
		Scenes.Setup();
	}

	protected static void Load(string scene) => Engine.LoadScene(scene);

	protected static void Run(params string[] lines)
	{
		foreach (string line in lines)
			Commands.Run(line);
	}

	/// <summary>
	/// Joins everything GUI recorded, one entry per line.
	/// </summary>
	protected static string Screen() => string.Join("\n", GUI.recorded);

	protected static GameObject Find(string name) => GameObject.Find(name);

	protected static T Find<T>(string name) where T : Component => Find(name).GetComponent<T>();

	public void Dispose()
	{
		Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
		// The folder may never have been created.
		if (Directory.Exists(data))
			Directory.Delete(data, true);
	}
}
