/*
 * Stores values in PlayerPrefs next to a checksum, so a value edited outside these methods reads
 * back as the default. Each write saves the value and three side entries: a scrambled checksum of
 * the type, a randomly chosen key and the value, plus the index of that key and the type name.
 * Each read rebuilds the checksum from the stored value and compares it with the saved one.
 */
using UnityEngine;

public class EncryptedPlayerPrefs {
	public static string[] keys;

	/// <summary>
	/// The static initializer fills keys when the type is first initialized.
	/// </summary>
	public static bool keysInitialized = InitializeKeys();

	public static bool InitializeKeys()
	{
		// The index saved by SaveEncryption and read by CheckEncryption points into this array.
		keys = new string[5]; //needs to match the number of keys you have
		keys[0] = "KEY_PLACEHOLDER_0";
		keys[1] = "KEY_PLACEHOLDER_1";
		keys[2] = "KEY_PLACEHOLDER_2";
		keys[3] = "KEY_PLACEHOLDER_3";
		keys[4] = "KEY_PLACEHOLDER_4";

		return true;
	}

	public static void Init()
	{

	}

	/// <summary>
	/// Maps each character through c + 358 + 57c, then folds the result into 0–122 and lifts values
	/// below 48 by 48. For example, 'A' (65) gives 4128, which is reduced by 122 thirty-three times
	/// to 102.
	/// </summary>
	public static string SimpleEncrypt(string s)
	{
		string d = string.Empty;
		for (int i = 0; i < s.Length; i++)
		{
			char c = s[i];
			int result = c + 358 + c * 57; //just an example, can be whatever arbitrary
			while (result > 122) //goes to z
			{
				result -= 122;
			}
			while (result < 48) //goes to 0
			{
				result += 48;
			}
			d += (char)result;
		}
		return d;
	}
	
	public static void SaveEncryption(string key, string type, string value)
	{
		int usedKey = (int)Mathf.Floor(Random.value * keys.Length);
		string keyToUse = keys[usedKey];
		
		string finalValue = SimpleEncrypt(type+keyToUse+value);
		
		PlayerPrefs.SetString(key+"_checksum", finalValue);
		PlayerPrefs.SetInt(key+"_used_key",usedKey);
		PlayerPrefs.SetString(key+"_type",type);
	}
	
	public static bool CheckEncryption(string key, string type, string value)
	{

		// A missing index reads as 0, and a missing checksum makes the check fail.
		int usedKey = PlayerPrefs.GetInt(key+"_used_key");
		string keyToUse = keys[usedKey];
		
		string checkSum = SimpleEncrypt(type+keyToUse+value);
		
		if(!PlayerPrefs.HasKey(key+"_checksum"))
		{
			return false;
		}
		
		string realChecksum = PlayerPrefs.GetString(key+"_checksum");
		
		return realChecksum == checkSum;
	}
	
	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		SaveEncryption(key, "int", value.ToString());
	}

	public static void SetFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
		// Floats are checked as floor(value * 1000), so 1.2345 is checksummed as "1234".
		SaveEncryption(key, "float", Mathf.Floor(value*1000).ToString());
	}
	
	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		SaveEncryption(key, "string", value);
	}

	public static int GetInt(string key)
	{
		return GetInt(key, 0);
	}
	
	public static float GetFloat(string key)
	{
		return GetFloat(key, 0);
	}
	
	public static string GetString(string key)
	{
		return GetString(key, string.Empty);
	}

	public static int GetInt(string key, int defaultValue)
	{
		int value = PlayerPrefs.GetInt(key);
		if(!CheckEncryption(key, "int", value.ToString()))
		{
			return defaultValue;
		}
		
		return value;
	}
	
	public static float GetFloat(string key, float defaultValue)
	{
		float value = PlayerPrefs.GetFloat(key);
		if(!CheckEncryption(key, "float", Mathf.Floor(value * 1000).ToString()))
		{
			return defaultValue;
		}
		
		return value;
	}
	
	public static string GetString(string key, string defaultValue)
	{
		string value = PlayerPrefs.GetString(key);
		if(!CheckEncryption(key, "string", value))
		{
			return defaultValue;
		}
		
		return value;
	}

	static string getValue(string key, string type)
	{
		if(type == "string")
		{
			return PlayerPrefs.GetString(key);
		}
		else if(type == "int")
		{
			int value = PlayerPrefs.GetInt(key);
			return value.ToString();
		}
		else if(type == "float")
		{
			float value = PlayerPrefs.GetFloat(key);
			return Mathf.Floor(value * 1000).ToString();
		}

		return string.Empty;
	}
	
	/// <summary>
	/// Uses the type stored beside the key to rebuild the value, and returns true only when the
	/// checksum also matches.
	/// </summary>
	public static bool HasKey(string key)
	{
		if(!PlayerPrefs.HasKey(key))
		{
			return false;
		}
		
		string type = PlayerPrefs.GetString(key+"_type");
		string value = getValue(key, type);
		
		if(!CheckEncryption(key, type, value))
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Removes the value and all three side entries, so a later HasKey on this key returns false.
	/// </summary>
	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.DeleteKey(key+"_checksum");
		PlayerPrefs.DeleteKey(key+"_used_key");
		PlayerPrefs.DeleteKey(key+"_type");
	}
}
