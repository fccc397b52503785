/*
 * Registers a builder for each scene name with Engine.Scenes. Each builder creates the scene's
 * GameObjects through Make and Add and wires the controller fields by hand. Panel also records its
 * object in Panels, which show lists when active. A UserManager is created only if none exists and
 * is kept across scene loads, so one instance serves both the lobby and the slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Builds each scene's objects and sets the fields that the scene would set in Unity's editor.</summary>
public static class Scenes
{
	public const string StartScene = "CheckBlock";

	/// <summary>Which slot machine scene Slot1 holds: the class name after CSlotMachine.</summary>
	public static string SlotName = "LuckyLadysCharm";

	/// <summary>The objects that `show` reports as panels, open or not.</summary>
	public static readonly List<GameObject> Panels = new List<GameObject> ();

	public static void Register ()
	{
		Engine.Scenes ["CheckBlock"] = BuildCheckBlock;
		Engine.Scenes ["FirstScene"] = BuildLobby;
		// FirstScene and Lobby share one builder, so either name produces the same objects.
		Engine.Scenes ["Lobby"] = BuildLobby;
		Engine.Scenes ["Slot1"] = SlotScene.Build;
	}

	public static GameObject Make (string _Name, GameObject _Parent)
	{
		GameObject go = new GameObject (_Name);
		if (_Parent != null)
			go.transform.SetParent (_Parent.transform);
		return go;
	}

	public static T Add<T> (string _Name, GameObject _Parent) where T : Component
	{
		return Make (_Name, _Parent).AddComponent<T> ();
	}

	public static GameObject Panel (string _Name, GameObject _Parent)
	{
		GameObject panel = Make (_Name, _Parent);
		Panels.Add (panel);
		return panel;
	}

	/// <summary>The scene's UserManager, kept across scene loads, unless one is kept already.</summary>
	public static void AddUserManager ()
	{
		// FindObjectOfType returns null only when no UserManager exists, so a later scene reuses
		// the kept one instead of adding a second.
		if (Object.FindObjectOfType (typeof(UserManager)) == null)
			Object.DontDestroyOnLoad (Add<UserManager> ("UserManager", null));
	}

	static void BuildCheckBlock ()
	{
		Add<Camera> ("MainCamera", null);
		CheckBlockControllerScript check = Add<CheckBlockControllerScript> ("CheckBlock", null);
		check.RootPanelObject = Panel ("BlockPanel", check.gameObject);
		check.TitleText = Add<Text> ("TitleText", check.RootPanelObject);
		check.DescText = Add<Text> ("DescText", check.RootPanelObject);
		check.OpenText = Add<Text> ("OpenText", check.RootPanelObject);
	}

	static void BuildLobby ()
	{
		Add<Camera> ("MainCamera", null);
		AddUserManager ();

		MenuControllerScript menu = Add<MenuControllerScript> ("Menu", null);
		menu.SlotsButton = Add<Button> ("SlotsButton", menu.gameObject);
		menu.LeaderboardButton = Add<Button> ("LeaderboardButton", menu.gameObject);
		menu.TournamentsHistoryButton = Add<Button> ("TournamentsHistoryButton", menu.gameObject);

		UpdateControllerScript update = Add<UpdateControllerScript> ("UpdateDialog", null);
		update.ContentParent = Panel ("UpdatePanel", update.gameObject);
		update.MessageText = Add<Text> ("MessageText", update.ContentParent);
		update.MessageRawImage = Add<RawImage> ("MessageImage", update.ContentParent);
		update.PlayAppButton = Add<Button> ("PlayAppButton", update.ContentParent);
		// The update panel starts hidden, so show lists it only once something activates it.
		update.ContentParent.SetActive (false);
		menu.UpdateController = update;

		CrossPromoControllerScript promo = Add<CrossPromoControllerScript> ("CrossPromo", null);
		promo.gameObject.AddComponent<Animator> ();
		promo.BannerImage = Add<RawImage> ("BannerImage", promo.gameObject);
	}
}
