/*
 * Wraps Unity PlayerPrefs, sends every key through TransformKey and stores bools as the ints 1 and
 * 0. GetValue and SetValue choose the typed call from a runtime type, and doubles are narrowed to
 * float for storage.
 */
using System;
using UnityEngine;

/// <summary>
/// This class provides extended functionality to Unity's player preferences (data systems).
/// </summary>
public class PlayerPrefsX
{
	/// <summary>
	/// Returns the key unchanged, so keys stored here are the same keys PlayerPrefs uses directly.
	/// </summary>
	public static string TransformKey(string key)
	{
		return key;
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(TransformKey(key));
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(TransformKey(key));
	}

	public static void DeleteAll()
	{
		PlayerPrefs.DeleteAll();
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    public static void SetString(string key, string value)
 	{
		key = TransformKey(key);
		
		PlayerPrefs.SetString(key, value);
	}
	
	public static string GetString(string key)
	{
		key = TransformKey(key);
		
		string encryptedValue = PlayerPrefs.GetString(key);

        return encryptedValue;
	}

	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(TransformKey(key), defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(TransformKey(key), value);
	}
	
	public static int GetInt(string key)
	{
		return PlayerPrefs.GetInt(TransformKey(key));
	}

	public static int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(TransformKey(key), defaultValue);
	}
	
	public static void SetFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(TransformKey(key), value);
	}
	
	public static float GetFloat(string key)
	{
		return PlayerPrefs.GetFloat(TransformKey(key));
	}

	public static float GetFloat(string key, float defaultValue)
	{
		return PlayerPrefs.GetFloat(TransformKey(key), defaultValue);
	}
	
	public static void SetBool(string key, bool booleanValue)
	{
		SetInt(key, booleanValue ? 1 : 0);
	}
	
	public static bool GetBool(string key)
	{
		// Only a stored 1 reads as true; 0, any other int, or a missing key reads false.
		return GetInt(key) == 1 ? true : false;
	}

	public static bool GetBool(string key, bool defaultValue)
	{
		// HasKey is checked so a missing key returns defaultValue instead of false.
		if (HasKey(key))
		{
			return GetBool(key);
        }

		return defaultValue;
    }

    public static object GetValue(string key, Type type)
    {
        object value = null;

        // Returns null for a missing key or for any type other than bool, int, float, double or
        // string.
        if (HasKey(key))
        {
            if (type == typeof(bool))
            {
                value = GetBool(key);
            }
            else if (type == typeof(int))
            {
                value = GetInt(key);
            }
            else if (type == typeof(float))
            {
                value = GetFloat(key);
            }
            else if (type == typeof(double))
            {
                // Doubles are stored as float, so 0.1 saved through SetValue reads back as about
                // 0.10000000149.
                value = Convert.ToDouble(GetFloat(key));
            }
            else if (type == typeof(string))
            {
                value = GetString(key);
            }
        }

        return value;
    }

    public static void SetValue(string key, object value)
    {
        if(value is bool)
        {
            SetBool(key, (bool)value);
        }
        else if (value is int)
        {
            SetInt(key, (int)value);
        }
        else if (value is float)
        {
            SetFloat(key, (float)value);
        }
        else if (value is double)
        {
            SetFloat(key, Convert.ToSingle((double)value));
        }
        else if (value is string)
        {
            SetString(key, (string)value);
        }
        else
        {
            // Any other type is saved as its ToString text and reads back only as a string. A null
            // value matches no case and reaches this call, which throws.
            SetString(key, value.ToString());
        }
    }
}
