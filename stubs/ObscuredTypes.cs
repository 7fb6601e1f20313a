// Stand-in for the anti-cheat ObscuredTypes: a small working replacement. Values are kept XORed
// with a random key of their own in memory, and saved encoded (not as plain text) in PlayerPrefs.
using System;
using System.Linq;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        readonly int key, hidden;

        ObscuredInt(int value)
        {
            key = Random.Shared.Next();
            hidden = value ^ key;
        }

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value.hidden ^ value.key;
    }

    public struct ObscuredBool
    {
        readonly ObscuredInt hidden;

        ObscuredBool(bool value) { hidden = value ? 1 : 0; }

        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool value) => value.hidden != 0;
    }

    public static class ObscuredPrefs
    {
        static readonly byte[] crypto_key = Encoding.UTF8.GetBytes("stand-in prefs key");

        public static int GetInt(string key, int defaultValue) => int.Parse(GetString(key, defaultValue.ToString()));
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

        public static string GetString(string key, string defaultValue)
        {
            string stored = PlayerPrefs.GetString(key, null);
            return stored == null ? defaultValue : Encoding.UTF8.GetString(Xor(Convert.FromBase64String(stored)));
        }

        public static void SetString(string key, string value)
        {
            // Only the value is encoded; the key name goes into PlayerPrefs as given, whereas the
            // anti-cheat library also encrypts key names.
            PlayerPrefs.SetString(key, Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(value))));
        }

        static byte[] Xor(byte[] data) => data.Select((b, i) => (byte)(b ^ crypto_key[i % crypto_key.Length])).ToArray();
    }
}
