// Stands in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): masked values and
// ObscuredPrefs, which hands on to the game's own EncryptedPlayerPrefs.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// The value is only XOR-masked with a random key here; the toolkit's types can also report
	/// memory tampering through its cheating detector, which this stub lacks.
	/// </summary>
	public struct ObscuredInt
	{
		int key, hidden;
		int Value => hidden ^ key;
		public ObscuredInt(int v) { key = System.Random.Shared.Next(); hidden = v ^ key; }
		public static implicit operator ObscuredInt(int v) => new ObscuredInt(v);
		public static implicit operator int(ObscuredInt o) => o.Value;
		public static ObscuredInt operator ++(ObscuredInt o) => o.Value + 1;
		public static ObscuredInt operator --(ObscuredInt o) => o.Value - 1;
		public override bool Equals(object o) => o is ObscuredInt x && x.Value == Value;
		public override int GetHashCode() => Value.GetHashCode();
		public override string ToString() => Value.ToString();
	}

	public struct ObscuredFloat
	{
		int key, hidden;
		float Value => System.BitConverter.Int32BitsToSingle(hidden ^ key);
		public ObscuredFloat(float v) { key = System.Random.Shared.Next(); hidden = System.BitConverter.SingleToInt32Bits(v) ^ key; }
		public static implicit operator ObscuredFloat(float v) => new ObscuredFloat(v);
		public static implicit operator float(ObscuredFloat o) => o.Value;
		public static ObscuredFloat operator ++(ObscuredFloat o) => o.Value + 1;
		public static ObscuredFloat operator --(ObscuredFloat o) => o.Value - 1;
		public override bool Equals(object o) => o is ObscuredFloat x && x.Value == Value;
		public override int GetHashCode() => Value.GetHashCode();
		public override string ToString() => Value.ToString();
	}

	public struct ObscuredBool
	{
		int key, hidden;
		bool Value => (hidden ^ key) != 0;
		public ObscuredBool(bool v) { key = System.Random.Shared.Next(); hidden = (v ? 1 : 0) ^ key; }
		public static implicit operator ObscuredBool(bool v) => new ObscuredBool(v);
		public static implicit operator bool(ObscuredBool o) => o.Value;
		public override bool Equals(object o) => o is ObscuredBool x && x.Value == Value;
		public override int GetHashCode() => Value.GetHashCode();
		public override string ToString() => Value.ToString();
	}

	public static class ObscuredPrefs
	{
		public static int GetInt(string key, int defaultValue) => EncryptedPlayerPrefs.GetInt(key, defaultValue);
		public static void SetInt(string key, int value) => EncryptedPlayerPrefs.SetInt(key, value);
		public static float GetFloat(string key, float defaultValue) => EncryptedPlayerPrefs.GetFloat(key, defaultValue);
		public static void SetFloat(string key, float value) => EncryptedPlayerPrefs.SetFloat(key, value);
		public static string GetString(string key, string defaultValue) => EncryptedPlayerPrefs.GetString(key, defaultValue);
		public static void SetString(string key, string value) => EncryptedPlayerPrefs.SetString(key, value);
		public static bool HasKey(string key) => EncryptedPlayerPrefs.HasKey(key);
		public static void Save() => PlayerPrefs.Save();
	}
}
