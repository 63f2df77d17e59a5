// Stand-in of the engine's services: the application's data folder and Quit, PlayerPrefs kept in
// a file there, quality levels, JsonUtility over System.Text.Json, Resources over the prefabs the
// start registers, and asynchronous scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public static class Application
	{
		static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "bug-defence");

		// Tests point it at a temporary folder.
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(dataPath); return dataPath; }
			set { dataPath = value; }
		}

		public static void Quit() => Engine.Quit();
	}

	public static class PlayerPrefs
	{
		static string loadedFrom;
		static Dictionary<string, string> values;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, string> Values()
		{
			if (loadedFrom != FilePath)
			{
				loadedFrom = FilePath;
				values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
			}
			return values;
		}

		public static string GetString(string key) => Values().TryGetValue(key, out string v) ? v : "";
		public static bool HasKey(string key) => Values().ContainsKey(key);
		public static void SetString(string key, string value)
		{
			Values()[key] = value;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}
	}

	public static class QualitySettings
	{
		static int level;
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
		};

		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
	}

	public static class Resources
	{
		public static Object Load(string path) =>
			!string.IsNullOrEmpty(path) && Engine.assets.TryGetValue(path, out GameObject g) ? g : null;
	}

	public class AsyncOperation
	{
		internal string sceneName;
		public float progress { get; internal set; }
		public bool allowSceneActivation = true;
		public bool isDone { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	// Loading takes a few frames; progress stops at exactly 0.9 until activation is allowed, then
	// the scene is built at the end of the frame.
	public static class SceneManager
	{
		static readonly List<AsyncOperation> loading = new List<AsyncOperation>();

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation { sceneName = sceneName };
			loading.Add(op);
			return op;
		}

		internal static void Advance()
		{
			foreach (AsyncOperation op in loading.ToArray())
			{
				op.progress = Math.Min(0.9f, op.progress + 0.3f);
				if (op.progress == 0.9f && op.allowSceneActivation)
				{
					op.isDone = true;
					loading.Remove(op);
					Engine.pendingScene = op.sceneName;
				}
			}
		}
	}
}
