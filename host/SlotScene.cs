using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The one builder of scene Slot1 for every slot machine: the slot's objects with every field its scene would set,
/// from the slot's data file (slots/NAME.json: pay lines, reel strips, symbol pays, bet steps, other fields), and
/// blank placeholders where only art or sound would go.
/// </summary>
public static class SlotScene
{
	/// <summary>What the scene has hidden until the slot shows it (a data file's HiddenAtStart names more).</summary>
	static readonly string[] HiddenAtStart = { "StopSpinButton", "AutoButton", "StopAutoButton", "TakeButton", "RiskButton", "CloseRiskButton", "DebugPanel", "m_MenuInfo", "GameOverMenu", "TournamentOverMenu" };
	const int PlaceholderClipsCount = 15;

	static JObject s_Data;
	static List<string> s_Hidden;
	static CSymbolPays[] s_SymbolPays;
	static GameObject s_Prefabs;

	public static void Build ()
	{
		foreach (string Camera in new string[] { "MainCamera", "IconsCamera", "LinesCamera", "UICamera" })
			Scenes.Add<Camera> (Camera, null);
		Scenes.AddUserManager ();
		s_Data = JObject.Parse (File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "slots", Scenes.SlotName + ".json")));
		s_Hidden = new List<string> (HiddenAtStart);
		if (s_Data ["HiddenAtStart"] != null)
			s_Hidden.AddRange (s_Data ["HiddenAtStart"].ToObject<List<string>> ());
		s_SymbolPays = SymbolPays ();
		s_Prefabs = Scenes.Make ("Prefabs", null);
		s_Prefabs.SetActive (false);
		Type SlotType = typeof(CSlotMachineBase).Assembly.GetType ("CSlotMachine" + Scenes.SlotName, true);
		GameObject Root = Scenes.Make ("Slot", null);
		Fill (Root.AddComponent (SlotType));
	}

	/// <summary>
	/// Sets each public field that the data file names, and makes what an unset one refers to. A helper's panels
	/// (GameObject fields) stand on their own; its widgets go into the panel declared before them, and are named
	/// after their owner.
	/// </summary>
	static void Fill (Component _Owner)
	{
		JObject Fields = (JObject)s_Data ["Fields"];
		bool IsSlot = _Owner is CSlotMachineBase;
		GameObject Parent = _Owner.gameObject;
		foreach (FieldInfo Field in _Owner.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance)) {
			string Name = (IsSlot ? "" : _Owner.name + ".") + Field.Name.Replace ("m_", "");
			if (Fields [Field.Name] != null)
				Field.SetValue (_Owner, Fields [Field.Name].ToObject (Field.FieldType));
			else if (Field.GetValue (_Owner) == null || Field.GetValue (_Owner) is List<AudioClip> && ((List<AudioClip>)Field.GetValue (_Owner)).Count == 0)
				Field.SetValue (_Owner, Make (Field.FieldType, Name, IsSlot || Field.FieldType != typeof(GameObject) ? Parent : null));
			if (!IsSlot && Field.FieldType == typeof(GameObject))
				Parent = (GameObject)Field.GetValue (_Owner);
			if (s_Hidden.Contains (Field.Name))
				Hide (Field.GetValue (_Owner));
		}
	}

	static void Hide (object _Object)
	{
		(_Object is Component ? ((Component)_Object).gameObject : (GameObject)_Object).SetActive (false);
	}

	static object Make (Type _Type, string _Name, GameObject _Parent)
	{
		if (_Type == typeof(AudioClip))
			return Placeholder<AudioClip> (_Name);
		if (_Type == typeof(Sprite))
			return Placeholder<Sprite> (_Name);
		if (_Type == typeof(List<AudioClip>)) {
			List<AudioClip> Clips = new List<AudioClip> ();
			for (int i = 0; i < PlaceholderClipsCount; ++i)
				Clips.Add (Placeholder<AudioClip> (_Name + i));
			return Clips;
		}
		if (_Type == typeof(CSymbolPays[]))
			return s_SymbolPays;
		if (_Type == typeof(TextMeshProUGUI[])) {
			TextMeshProUGUI[] Texts = new TextMeshProUGUI[_Name.EndsWith ("PayTexts") ? s_SymbolPays.Length : CRiskGame.PlayerCardsCount];
			for (int i = 0; i < Texts.Length; ++i)
				Texts [i] = Scenes.Add<TextMeshProUGUI> (_Name + (i + 1), _Parent);
			return Texts;
		}
		if (_Type.IsArray && typeof(MonoBehaviour).IsAssignableFrom (_Type.GetElementType ()))
			return Reels (_Type.GetElementType (), _Name, _Parent);
		if (_Type == typeof(Transform))
			return Scenes.Make (_Name, _Parent).transform;
		if (_Type == typeof(GameObject) && _Name.EndsWith ("Prefab"))
			return Scenes.Make (_Name, s_Prefabs);
		if (_Type == typeof(GameObject)) {
			GameObject Go = _Name.EndsWith ("Audio") || _Name.EndsWith ("GameObject") ? Scenes.Make (_Name, _Parent) : Scenes.Panel (_Name, _Parent);
			Go.AddComponent<AudioSource> ();
			return Go;
		}
		if (_Type == typeof(CPayLine))
			return Scenes.Add<CPayLine> (_Name, s_Prefabs);
		if (_Type == typeof(CPayLineConfig))
			return PayLines (_Name, _Parent);
		if (typeof(Component).IsAssignableFrom (_Type)) {
			Component Made = Scenes.Make (_Name, _Parent).AddComponent (_Type);
			if (Made is CMenuInfo)
				Scenes.Panels.Add (Made.gameObject);
			if (!(Made is Button || Made is TextMeshProUGUI || Made is Image))
				Fill (Made);
			return Made;
		}
		return null;
	}

	static T Placeholder<T> (string _Name) where T : UnityEngine.Object, new()
	{
		T Made = new T ();
		Made.name = _Name;
		if (Made is AudioClip)
			(Made as AudioClip).length = 0.3f;
		return Made;
	}

	static CSymbolPays[] SymbolPays ()
	{
		List<CSymbolPays> Pays = new List<CSymbolPays> ();
		foreach (JProperty Symbol in ((JObject)s_Data ["Symbols"]).Properties ()) {
			CSymbolPays Pay = Symbol.Value.ToObject<CSymbolPays> ();
			Pay.Name = Symbol.Name;
			Pays.Add (Pay);
		}
		return Pays.ToArray ();
	}

	static Array Reels (Type _ReelType, string _Name, GameObject _Parent)
	{
		Array Reels = Array.CreateInstance (_ReelType, CSlotMachineBase.ReelsCount);
		Type SymbolType = _ReelType.GetField ("m_Symbols").FieldType.GetGenericArguments () [0];
		for (int i = 0; i < Reels.Length; ++i) {
			Component Reel = Scenes.Make (_Name + i, _Parent).AddComponent (_ReelType);
			Fill (Reel);
			SetStrip (Reel, s_Data [_Name] [i].ToObject<string[]> ());
			IList Symbols = (IList)_ReelType.GetField ("m_Symbols").GetValue (Reel);
			for (int Row = 0; Row < CSlotMachineBase.SymbolsCount; ++Row)
				Symbols.Add (Scenes.Make (Reel.name + ".Symbol" + Row, Reel.gameObject).AddComponent (SymbolType));
			Reels.SetValue (Reel, i);
		}
		return Reels;
	}

	/// <summary>Sets a reel's strip from its symbol types' names.</summary>
	public static void SetStrip (Component _Reel, string[] _Names)
	{
		FieldInfo Strip = _Reel.GetType ().GetField ("Strip");
		Array Types = Array.CreateInstance (Strip.FieldType.GetElementType (), _Names.Length);
		for (int k = 0; k < _Names.Length; ++k)
			Types.SetValue (Enum.Parse (Strip.FieldType.GetElementType (), _Names [k]), k);
		Strip.SetValue (_Reel, Types);
	}

	/// <summary>The pay lines of the data file; none where the slot builds its own.</summary>
	static CPayLineConfig PayLines (string _Name, GameObject _Parent)
	{
		JArray Lines = (JArray)s_Data ["Lines"];
		if (Lines == null)
			return null;
		CPayLineConfig Config = Scenes.Add<CPayLineConfig> (_Name, _Parent);
		Config.LinesCount = Lines.Count;
		Config.CurrentMaxLinesCount = Lines.Count;
		for (int Line = 0; Line < Lines.Count; ++Line) {
			for (int Reel = 0; Reel < CSlotMachineBase.ReelsCount; ++Reel)
				Config.m_Cells [(Line * CSlotMachineBase.SymbolsCount + (int)Lines [Line] [Reel]) * CSlotMachineBase.ReelsCount + Reel] = true;
		}
		return Config;
	}

	/// <summary>What the tournaments menu does before it opens a slot: a current tournament for this device.</summary>
	public static void StartTournament (int _SpinCount, int _Seconds)
	{
		ObscuredPrefs.SetBool ("IsTournamentActive", true);
		ObscuredPrefs.Save ();
		UserManager.Instance.SetCurrentTournament (new CCurrentTournamentData ("tournament", "daily", UserManager.Instance.GetCurrentTournamentBet (), _SpinCount, _Seconds, 0, 0, false, -1, 0));
	}
}
