// Stand-in for the anti-cheat package (namespace CodeStage.AntiCheat.ObscuredTypes): the obscured values behave
// as the values they hold, and ObscuredPrefs keeps its values in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		/// <summary>
		/// In this stub the value is held as is, unlike the package's obscured types, which keep it
		/// encrypted in memory.
		/// </summary>
		readonly int m_Value;

		public ObscuredInt (int _Value)
		{
			m_Value = _Value;
		}

		public static implicit operator ObscuredInt (int _Value)
		{
			return new ObscuredInt (_Value);
		}

		public static implicit operator int (ObscuredInt _Value)
		{
			return _Value.m_Value;
		}

		public override string ToString ()
		{
			return m_Value.ToString ();
		}
	}

	public struct ObscuredLong
	{
		readonly long m_Value;

		public ObscuredLong (long _Value)
		{
			m_Value = _Value;
		}

		public static implicit operator ObscuredLong (long _Value)
		{
			return new ObscuredLong (_Value);
		}

		public static implicit operator long (ObscuredLong _Value)
		{
			return _Value.m_Value;
		}

		public override string ToString ()
		{
			return m_Value.ToString ();
		}
	}

	public struct ObscuredBool
	{
		readonly bool m_Value;

		public ObscuredBool (bool _Value)
		{
			m_Value = _Value;
		}

		public static implicit operator ObscuredBool (bool _Value)
		{
			return new ObscuredBool (_Value);
		}

		public static implicit operator bool (ObscuredBool _Value)
		{
			return _Value.m_Value;
		}

		public override string ToString ()
		{
			return m_Value.ToString ();
		}
	}

	/// <summary>Preferences kept in memory and written to prefs.json under Application.persistentDataPath by Save.</summary>
	public static class ObscuredPrefs
	{
		static Dictionary<string, string> s_Values;
		static string s_File;

		public static string CryptoKey { get; set; }

		static Dictionary<string, string> Values
		{
			get {
				// Values go to a plain JSON file in this stub, while the package keeps them
				// encrypted in PlayerPrefs.
				string file = Path.Combine (Application.persistentDataPath, "prefs.json");
				if (s_Values == null || s_File != file) {
					s_File = file;
					s_Values = File.Exists (file) ? JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (file)) : new Dictionary<string, string> ();
				}
				return s_Values;
			}
		}

		/// <summary>Forgets what is in memory, as a new run of the program does; the saved file stays.</summary>
		internal static void Unload ()
		{
			s_Values = null;
		}

		public static bool HasKey (string _Key)
		{
			return Values.ContainsKey (_Key);
		}

		public static void Save ()
		{
			string json = JsonSerializer.Serialize (Values);
			File.WriteAllText (s_File, json);
		}

		static string Get (string _Key, string _Default)
		{
			string value;
			return Values.TryGetValue (_Key, out value) ? value : _Default;
		}

		public static int GetInt (string _Key)
		{
			return int.Parse (Get (_Key, "0"));
		}

		public static void SetInt (string _Key, int _Value)
		{
			Values [_Key] = _Value.ToString ();
		}

		public static long GetLong (string _Key, long _Default = 0)
		{
			return long.Parse (Get (_Key, _Default.ToString ()));
		}

		public static void SetLong (string _Key, long _Value)
		{
			Values [_Key] = _Value.ToString ();
		}

		public static bool GetBool (string _Key, bool _Default = false)
		{
			return bool.Parse (Get (_Key, _Default.ToString ()));
		}

		public static void SetBool (string _Key, bool _Value)
		{
			Values [_Key] = _Value.ToString ();
		}

		public static string GetString (string _Key)
		{
			return Get (_Key, "");
		}

		public static void SetString (string _Key, string _Value)
		{
			Values [_Key] = _Value;
		}
	}
}
