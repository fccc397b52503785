using System;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Scene Slot1 built by the host for one slot, with reel strips a test can fix before the first frame.</summary>
public abstract class SlotPlay : Play
{
	protected Component m_Slot;

	/// <summary>Builds scene Slot1; each given base reel gets that strip ("ST_A" or "ST_A,ST_B,ST_C"; null keeps the data's).</summary>
	protected void Open (string _Slot, params string[] _BaseReels)
	{
		Scenes.SlotName = _Slot;
		Engine.SwitchScene ("Slot1");
		// Each slot adds its own subclass of CSlotMachineBase, and the first such component is the
		// machine.
		m_Slot = Obj ("Slot").GetComponents<CSlotMachineBase> () [0];
		// The strips are set right after the switch, before the wait lets any frame run.
		for (int i = 0; i < _BaseReels.Length; ++i)
			SetStrip ("BaseReel" + i, _BaseReels [i]);
		Run ("wait 0.5");
	}

	protected static void SetStrip (string _Reel, string _Types)
	{
		if (_Types == null)
			return;
		SlotScene.SetStrip (Obj (_Reel).GetComponents<MonoBehaviour> () [0], _Types.Split (','));
	}

	protected T Get<T> (string _Field)
	{
		// Obscured values are unwrapped so that T can be a plain long, int or bool. Unboxing them
		// straight to T would throw.
		object v = m_Slot.GetType ().GetField (_Field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue (m_Slot);
		if (v is ObscuredLong)
			v = (long)(ObscuredLong)v;
		else if (v is ObscuredInt)
			v = (int)(ObscuredInt)v;
		else if (v is ObscuredBool)
			v = (bool)(ObscuredBool)v;
		return (T)v;
	}

	protected long Credits { get { return Get<long> ("m_Credits"); } }
	protected long Win { get { return Get<long> ("m_WinSum"); } }
	protected bool IsBonusGame { get { return Get<bool> ("m_IsBonusGameActive"); } }

	protected static string[] PayLines ()
	{
		return Array.ConvertAll (UnityEngine.Object.FindObjectsOfType (typeof(CPayLine)), delegate(UnityEngine.Object l) { return l.ToString (); });
	}

	protected static string Text (string _Name)
	{
		// A missing object throws a NullReferenceException here rather than giving a default.
		return Obj (_Name).GetComponent<TextMeshProUGUI> ().text;
	}

	protected static bool Active (string _Name)
	{
		return Obj (_Name).activeInHierarchy;
	}

	protected static bool Interactable (string _Name)
	{
		return Obj (_Name).GetComponent<Button> ().interactable;
	}
}
