// Stand-in for UnityEngine's Resources, TextAsset, AudioClip, AudioSource, PlayerPrefs,
// SystemInfo and Handheld (the engine is not here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Loads assets, keeps preferences and a device id in files under the persistent data folder,
	/// and records audio and vibration calls only as flags or counts; Resources caches each file or
	/// blank asset by path, so later loads return the same object.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) => Load(path, null);

		/// <summary>
		/// A host-registered prefab; else a file under Resources/ beside the program (.txt/.json:
		/// TextAsset, .wav: AudioClip); else, for an asset type, a blank one of that type.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			GameObject prefab = Engine.FindPrefab(path);
			if (prefab != null && (type == null || type.IsInstanceOfType(prefab))) return prefab;

			Object file = LoadFile(path);
			if (file != null && (type == null || type.IsInstanceOfType(file))) return file;

			// A missing asset of an asset type gives a blank named object here, unlike Unity,
			// which returns null.
			if (type == null || !IsAssetType(type)) return null;
			string key = path + "|" + type.FullName;
			if (!loaded.TryGetValue(key, out Object blank))
			{
				blank = (Object)Activator.CreateInstance(type, true);
				blank.name = LastPart(path);
				loaded[key] = blank;
			}
			return blank;
		}

		static Object LoadFile(string path)
		{
			if (loaded.TryGetValue(path, out Object asset)) return asset;
			string baseName = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			foreach (string ext in new[] { ".txt", ".json", ".wav" })
			{
				if (!File.Exists(baseName + ext)) continue;
				if (ext == ".txt" || ext == ".json")
					asset = new TextAsset { text = File.ReadAllText(baseName + ext) };
				else
					asset = new AudioClip();
				asset.name = LastPart(path);
				loaded[path] = asset;
				return asset;
			}
			return null;
		}

		static bool IsAssetType(Type type)
		{
			return typeof(Object).IsAssignableFrom(type) && !type.IsAbstract
				&& !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject);
		}

		static string LastPart(string path) => path.Substring(path.LastIndexOf('/') + 1);

		internal static void Reset() => loaded.Clear();
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; } = "";
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = true;

		public void Stop() => isPlaying = false;

		public void PlayOneShot(AudioClip clip) { }
	}

	/// <summary>Kept in PlayerPrefs.json in persistentDataPath, written on every change.</summary>
	public static class PlayerPrefs
	{
		sealed class Stored
		{
			public Dictionary<string, string> strings = new Dictionary<string, string>();
			public Dictionary<string, int> ints = new Dictionary<string, int>();
		}

		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
		static Stored prefs = new Stored();

		static string FilePath
		{
			get { return string.IsNullOrEmpty(Application.persistentDataPath) ? null : Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		public static string GetString(string key) => GetString(key, "");

		public static string GetString(string key, string defaultValue) => prefs.strings.TryGetValue(key, out string value) ? value : defaultValue;

		public static int GetInt(string key) => GetInt(key, 0);

		public static int GetInt(string key, int defaultValue) => prefs.ints.TryGetValue(key, out int value) ? value : defaultValue;

		public static void SetString(string key, string value)
		{
			Remove(key);
			prefs.strings[key] = value;
			// Each set writes the file at once, unlike Unity, which writes on Save or on quit.
			Save();
		}

		public static void SetInt(string key, int value)
		{
			Remove(key);
			prefs.ints[key] = value;
			Save();
		}

		public static void DeleteKey(string key)
		{
			Remove(key);
			Save();
		}

		public static void Save()
		{
			string path = FilePath;
			if (path != null) File.WriteAllText(path, JsonSerializer.Serialize(prefs, options));
		}

		static void Remove(string key)
		{
			prefs.strings.Remove(key);
			prefs.ints.Remove(key);
		}

		/// <summary>Reads the file in persistentDataPath, or starts empty.</summary>
		internal static void Load()
		{
			prefs = new Stored();
			string path = FilePath;
			if (path == null || !File.Exists(path)) return;
			try
			{
				prefs = JsonSerializer.Deserialize<Stored>(File.ReadAllText(path), options) ?? new Stored();
			}
			catch (Exception e)
			{
				Debug.LogError("PlayerPrefs: could not read " + path + ": " + e.Message);
			}
		}
	}

	public static class SystemInfo
	{
		static string deviceId;

		/// <summary>A new id the first time, kept in a file in persistentDataPath.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (deviceId != null) return deviceId;
				string dir = Application.persistentDataPath;
				string path = string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, "device-id");
				if (path != null && File.Exists(path)) deviceId = File.ReadAllText(path).Trim();
				if (string.IsNullOrEmpty(deviceId))
				{
					deviceId = Guid.NewGuid().ToString("N");
					if (path != null) File.WriteAllText(path, deviceId);
				}
				return deviceId;
			}
		}

		internal static void Forget() => deviceId = null;
	}

	public static class Handheld
	{
		/// <summary>How many times Vibrate was called.</summary>
		public static int VibrateCount;

		/// <summary>
		/// Only counts calls; nothing vibrates.
		/// </summary>
		public static void Vibrate() => VibrateCount++;
	}
}
