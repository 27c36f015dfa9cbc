using UnityEngine;

// The game's saved values (options, clover/request/invite timers, the member they belong to), kept in PlayerPrefs.
// It remembers its keys so that DeleteAll forgets them when another member signs in.
public class SaveManager
{
	const string KEYS = "SaveManager_keys";

	public static int GetInt(string key)
	{
		return PlayerPrefs.GetInt(key);
	}

	public static int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		AddKey(key);
		PlayerPrefs.SetInt(key, value);
	}

	public static long GetLong(string key, long defaultValue)
	{
		return PlayerPrefs.HasKey(key) ? long.Parse(PlayerPrefs.GetString(key)) : defaultValue;
	}

	public static void SetLong(string key, long value)
	{
		AddKey(key);
		PlayerPrefs.SetString(key, value.ToString());
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	public static void DeleteAll()
	{
		foreach(string key in PlayerPrefs.GetString(KEYS, string.Empty).Split('\n'))
			PlayerPrefs.DeleteKey(key);
		PlayerPrefs.DeleteKey(KEYS);
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}

	static void AddKey(string key)
	{
		string keys = PlayerPrefs.GetString(KEYS, string.Empty);
		if(System.Array.IndexOf(keys.Split('\n'), key) < 0)
			PlayerPrefs.SetString(KEYS, keys + "\n" + key);
	}
}
