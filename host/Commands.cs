/*
 * Turns each text line into an action on the running scene. Clicks call a component's
 * parameterless method through reflection, keys and waits advance the engine, set writes a field
 * or property, and show prints what is visible. Execute splits the line and routes it; click and
 * key tick the engine once before and once after the action. Find picks the first component that
 * has the named member. Click refuses a method whose scene button is inactive or not interactable.
 * Execute returns false on quit or once Engine.QuitRequested is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The typed commands: what a player's clicks and keys, and the editor's inspector, would do.</summary>
public static class Commands
{
	public const string Help = "commands: click [Component.]Method | wait SECONDS | key KEY | set Component.field VALUE | show | scene NAME | quit";

	/// <summary>Runs one command line; false when the run should end.</summary>
	public static bool Execute (string _Line)
	{
		// Splitting into at most three words keeps everything after the second word in words[2],
		// so "set Text.text hello world" sets "hello world". A command that lacks its argument
		// throws IndexOutOfRangeException, which Program reports as an error line.
		string[] words = _Line.Trim ().Split (new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # count as comments and keep the run going.
		if (words.Length == 0 || words [0].StartsWith ("#"))
			return true;
		switch (words [0]) {
		case "click":
			Engine.Tick ();
			Click (words [1]);
			Engine.Tick ();
			break;
		case "wait":
			// Parsed with the invariant culture, so "0.5" means half a second whatever the
			// machine's locale.
			Engine.Run (float.Parse (words [1], CultureInfo.InvariantCulture));
			break;
		case "key":
			Engine.Tick ();
			// Enum.Parse takes the KeyCode name exactly as written, case-sensitive, as in "key
			// Space"; an unknown name throws ArgumentException.
			Engine.PressKey ((KeyCode)Enum.Parse (typeof(KeyCode), words [1]));
			Engine.Tick ();
			break;
		case "set":
			Set (words [1], words [2]);
			break;
		case "show":
			Show ();
			break;
		case "scene":
			SceneManager.LoadScene (words [1]);
			Engine.Tick ();
			break;
		case "quit":
			return false;
		default:
			// An unknown command prints the usage and keeps the run going.
			Engine.Print (Help);
			break;
		}
		// Even after a successful command, the run ends if the game asked to quit while the
		// command ran.
		return !Engine.QuitRequested;
	}

	/// <summary>
	/// Returns the first component, in Engine.Objects order and then component order, whose runtime
	/// type name equals _Type exactly (any type when null) and which has a public member named
	/// _Member. It throws when nothing matches, so callers never receive null.
	/// </summary>
	static Component Find (string _Type, string _Member)
	{
		foreach (GameObject go in Engine.Objects.ToArray ())
			foreach (Component c in go.GetComponents<Component> ())
				if ((_Type == null || c.GetType ().Name == _Type) && c.GetType ().GetMember (_Member).Length > 0)
					return c;
		throw new ArgumentException ("nothing in the scene has " + (_Type == null ? "" : _Type + ".") + _Member);
	}

	/// <summary>The scene button that calls each method: a player can press it only while it is active and interactable.</summary>
	static readonly Dictionary<string, string> ButtonOf = new Dictionary<string, string> {
		{ "StartSpin", "SpinButton" }, { "StopSpin", "StopSpinButton" },
		{ "OnAutoButtonClick", "AutoButton" }, { "OnStopAutoButtonClick", "StopAutoButton" },
		{ "OnTakeButtonClick", "TakeButton" }, { "OnRiskButtonClick", "RiskButton" },
		{ "OnCloseRiskButtonClick", "CloseRiskButton" }, { "OnInfoButtonClick", "InfoButton" },
		{ "IncBetLine", "IncBetLineButton" }, { "DecBetLine", "DecBetLineButton" },
		{ "IncActivePayLines", "IncLinesButton" }, { "DecActivePayLines", "DecLinesButton" },
		{ "IncActiveLinesLevel", "IncLinesLevelButton" }, { "DecActiveLinesLevel", "DecLinesLevelButton" },
		{ "PlayAppButtonPressed", "PlayAppButton" }
	};

	/// <summary>
	/// LastIndexOf splits the target at its last dot: "CMenuInfo.OnCloseButtonClick" gives type
	/// CMenuInfo and method OnCloseButtonClick. A bare "StartSpin" gives dot -1, so the whole
	/// string is the method and any type may match.
	/// </summary>
	static void Click (string _Target)
	{
		int dot = _Target.LastIndexOf ('.');
		string method = _Target.Substring (dot + 1);
		Component c = Find (dot < 0 ? null : _Target.Substring (0, dot), method);
		string buttonName;
		// Only methods listed in ButtonOf are gated. The button is read from a public field of
		// that name on the same component; with no such field, or a value that is not a Button,
		// the call goes ahead.
		FieldInfo field = ButtonOf.TryGetValue (method, out buttonName) ? c.GetType ().GetField (buttonName) : null;
		Button button = field == null ? null : field.GetValue (c) as Button;
		if (button != null && !(button.gameObject.activeInHierarchy && button.interactable)) {
			Engine.Print ("refused: " + buttonName + " can't be pressed now, " + method + " not called");
			return;
		}
		try {
			// Type.EmptyTypes selects only the overload that takes no parameters.
			c.GetType ().GetMethod (method, Type.EmptyTypes).Invoke (c, null);
		} catch (TargetInvocationException e) {
			// Rethrows the game method's own exception with its original stack trace, so the
			// printed error carries that exception's message and not the reflection wrapper's.
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
		}
	}

	static void Set (string _Target, string _Value)
	{
		// Set requires a dotted Type.member target, and the type name before the dot must match
		// the component's runtime type exactly.
		int dot = _Target.LastIndexOf ('.');
		string member = _Target.Substring (dot + 1);
		Component c = Find (_Target.Substring (0, dot), member);
		FieldInfo f = c.GetType ().GetField (member);
		PropertyInfo p = c.GetType ().GetProperty (member);
		// When both exist, a field of that name takes precedence over a property.
		Type type = f != null ? f.FieldType : p.PropertyType;
		// Enums parse by member name. Other types go through Convert.ChangeType with the invariant
		// culture, so "set CBonusGame.ShowTime 1.5" stores 1.5f.
		object value = type.IsEnum ? Enum.Parse (type, _Value) : Convert.ChangeType (_Value, type, CultureInfo.InvariantCulture);
		if (f != null)
			f.SetValue (c, value);
		else
			p.SetValue (c, value);
	}

	/// <summary>
	/// Prints a reel's symbols on one line, from the last list entry to the first, each through its
	/// ToString. A reel with no symbols, or with an inactive first symbol, prints nothing.
	/// </summary>
	static void ShowReel (Component _Reel)
	{
		IList Symbols = (IList)_Reel.GetType ().GetField ("m_Symbols").GetValue (_Reel);
		if (Symbols.Count == 0 || !((Component)Symbols [0]).gameObject.activeInHierarchy)
			return;
		string Line = "reel " + _Reel.name + ":";
		for (int Row = Symbols.Count - 1; Row >= 0; --Row)
			Line += " " + Symbols [Row];
		Engine.Print (Line);
	}

	/// <summary>Prints the screen: open panels, active texts and buttons, images, animators.</summary>
	public static void Show ()
	{
		Engine.Print ("scene " + Engine.SceneName);
		// Only panels that are active in the hierarchy are reported; destroyed panels compare
		// equal to null and are skipped.
		foreach (GameObject panel in Scenes.Panels)
			if (panel != null && panel.activeInHierarchy)
				Engine.Print ("panel " + panel.name + " open");
		foreach (GameObject go in Engine.Objects.ToArray ()) {
			if (!go.activeInHierarchy)
				continue;
			foreach (Component c in go.GetComponents<Component> ()) {
				// Each component yields at most one line, from the first branch it matches. Reels
				// are recognised by a public m_Symbols field, and a pay line prints only when its
				// ToString contains " drawn".
				if (c is Text && !string.IsNullOrEmpty (((Text)c).text))
					Engine.Print ("text " + go.name + ": " + ((Text)c).text);
				else if (c is TextMeshProUGUI && !string.IsNullOrEmpty (((TextMeshProUGUI)c).text))
					Engine.Print ("text " + go.name + ": " + ((TextMeshProUGUI)c).text);
				else if (c is Button)
					Engine.Print ("button " + go.name + (((Button)c).interactable ? " interactable" : " not interactable"));
				else if (c is RawImage && ((RawImage)c).texture != null)
					Engine.Print ("image " + go.name + ": " + ((RawImage)c).texture.width + "x" + ((RawImage)c).texture.height);
				else if (c is Animator && ((Animator)c).LastTrigger != null)
					Engine.Print ("animator " + go.name + ": " + ((Animator)c).LastTrigger);
				else if (c is CPayLine && c.ToString ().Contains (" drawn"))
					Engine.Print ("payline " + c);
				else if (c.GetType ().GetField ("m_Symbols") != null)
					ShowReel (c);
			}
		}
	}
}
