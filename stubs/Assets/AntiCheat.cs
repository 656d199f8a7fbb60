// Stand-in for Anti-Cheat Toolkit (CodeStage store asset): the obscured types hold their value plainly and
// ObscuredPrefs stores through PlayerPrefs under its own key space.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		readonly int value;
		ObscuredInt(int value) { this.value = value; }
		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.value; }
		public static ObscuredInt operator ++(ObscuredInt v) { return new ObscuredInt(v.value + 1); }
		public static ObscuredInt operator --(ObscuredInt v) { return new ObscuredInt(v.value - 1); }
		public override string ToString() { return value.ToString(); }
	}

	public sealed class ObscuredString
	{
		readonly string value;
		ObscuredString(string value) { this.value = value; }
		public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
		public static implicit operator string(ObscuredString value) { return value?.value; }
		public override string ToString() { return value; }
	}

	public static class ObscuredPrefs
	{
		/// <summary>
		/// Keys and values go into PlayerPrefs as plain text here; Anti-Cheat Toolkit's
		/// ObscuredPrefs encrypts both.
		/// </summary>
		const string Space = "ACTk:";
		public static bool HasKey(string key) { return PlayerPrefs.HasKey(Space + key); }
		public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(Space + key); }
		public static void SetInt(string key, int value) { PlayerPrefs.SetInt(Space + key, value); }
		public static int GetInt(string key, int fallback = 0) { return PlayerPrefs.GetInt(Space + key, fallback); }
		public static void SetString(string key, string value) { PlayerPrefs.SetString(Space + key, value); }
		public static string GetString(string key, string fallback = "") { return PlayerPrefs.GetString(Space + key, fallback); }
		public static void SetBool(string key, bool value) { SetInt(key, value ? 1 : 0); }
		public static bool GetBool(string key, bool fallback = false) { return GetInt(key, fallback ? 1 : 0) != 0; }
		public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(Space + key, value); }
		public static float GetFloat(string key, float fallback = 0) { return PlayerPrefs.GetFloat(Space + key, fallback); }
	}
}
