// Stand-in for PlayerPrefs Elite (global static): values stored in UnityEngine.PlayerPrefs under the same key (ints,
// floats and strings as themselves, booleans as 1/0, int arrays as "1|2|3", string arrays as a JSON array), each
// with a verification hash of key + value under key + "_verify"; Verify* fails when the value was changed or written
// without it.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

public static class PlayerPrefsElite
{
    const string VerifySuffix = "_verify";
    const string Salt = "PlayerPrefsElite.stand-in";

    static string Hash(string key, string value)
    {
        byte[] bytes = SHA256.HashData(Encoding.UTF8.GetBytes(Salt + "\n" + key + "\n" + value));
        return Convert.ToHexString(bytes, 0, 16);
    }

    static void Sign(string key, string value) => PlayerPrefs.SetString(key + VerifySuffix, Hash(key, value));

    static bool Check(string key, string value) =>
        PlayerPrefs.HasKey(key) && PlayerPrefs.GetString(key + VerifySuffix, null) == Hash(key, value);

    static string Text(int value) => value.ToString(CultureInfo.InvariantCulture);
    static string Text(float value) => value.ToString("R", CultureInfo.InvariantCulture);

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        Sign(key, Text(value));
    }

    public static int GetInt(string key) => PlayerPrefs.GetInt(key, 0);

    public static bool VerifyInt(string key) => Check(key, Text(PlayerPrefs.GetInt(key, 0)));

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
        Sign(key, Text(value));
    }

    public static float GetFloat(string key) => PlayerPrefs.GetFloat(key, 0f);

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        Sign(key, value);
    }

    public static string GetString(string key) => PlayerPrefs.GetString(key, "");

    public static bool VerifyString(string key) => Check(key, PlayerPrefs.GetString(key, ""));

    public static void SetBoolean(string key, bool value) => SetInt(key, value ? 1 : 0);

    public static bool GetBoolean(string key) => GetBoolean(key, false);

    public static bool GetBoolean(string key, bool defaultValue) => PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key, 0) != 0 : defaultValue;

    public static bool VerifyBoolean(string key) => VerifyInt(key);

    public static void SetIntArray(string key, int[] value) => SetString(key, string.Join("|", Array.ConvertAll(value ?? new int[0], Text)));

    public static int[] GetIntArray(string key)
    {
        string text = PlayerPrefs.GetString(key, "");
        if (string.IsNullOrEmpty(text)) return new int[0];
        return Array.ConvertAll(text.Split('|'), s => int.Parse(s, CultureInfo.InvariantCulture));
    }

    public static void SetStringArray(string key, string[] value) => SetString(key, JsonSerializer.Serialize(value ?? new string[0]));

    public static string[] GetStringArray(string key)
    {
        string text = PlayerPrefs.GetString(key, "");
        return string.IsNullOrEmpty(text) ? new string[0] : JsonSerializer.Deserialize<string[]>(text);
    }

    public static bool VerifyArray(string key) => VerifyString(key);
}
