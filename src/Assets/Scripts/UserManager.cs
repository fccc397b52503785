/*
 * Keeps session-wide user, tournament, version-check and display settings on a single scene object
 * reached through Instance. Instance returns an existing UserManager or creates one that survives
 * scene loads. Other scripts write state through the Set methods and read it back through the Get
 * methods. Tournament kinds are stored by type in a dictionary, and the running tournament is held
 * as one CCurrentTournamentData. The class also caches avatar sprites downloaded over HTTP, saves
 * credits and win sum with ObscuredPrefs, formats large numbers with T/B/M/K suffixes and tests
 * connectivity with a blocking web request.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using CodeStage.AntiCheat.ObscuredTypes;

public class UserManager : MonoBehaviour
{
	private static UserManager 			_instance;
	[HideInInspector]
	public  string 						SlotSceneName;
	[HideInInspector]
	public  bool 						ShowRealScene = false;

	/// <summary>
	/// Read by UpdateControllerScript.CheckVersion; an empty or unparseable value disables the
	/// matching dialog.
	/// </summary>
	public  string 						RequiredMinVersion;
	public  string 						RecommendedMinVersion;

	public  string 						SlotUpdateUrl = "";

	public  string		 				ImageUpdateRecommendedUrl = "";
	public  string		 				ImageUpdateRequiredUrl = "";

	public  string		 				UpdateRecommendedText = "";
	public  string		 				UpdateRequiredText = "";

	public bool							UserIsLock;
	public bool							InternetExists;

	public bool							FailedLoadedAssets;

	/// <summary>
	/// Set by the update dialogs so that the version prompt appears only once while this object
	/// lives.
	/// </summary>
	public bool							UpdateMessageShowed = false;

	public int							AdsBonusVideoRewardCredits = 250;

	private	bool						m_IsGSLoggedIn      = false;
	/// <summary>
	/// Counts consecutive declines of the connect prompt; see SetNeedFBConnect and IsNeedFBConnect.
	/// </summary>
	private	int							m_CancelFBConnectCount = 0;
	private	int							MaxCancelFBConnectCount = 2;

	private	string						m_UserID;
	private	string						m_UserName;
	private	string						m_UserFBId = null;

	/// <summary>
	/// Sprites keyed by id; GetFBPicture fills it, and it is checked before any new download
	/// starts.
	/// </summary>
	private Dictionary<string, Sprite>	m_CasheAvatars		= new Dictionary<string, Sprite>();

	public	int 						SlotSpinRandMin		= 5;
	public	int 						SlotSpinRandMax		= 15;
	public	int 						SlotChanceGetScatterInBonusGame = 20;
	public	int 						MaxLines			= 10;


	//For New Tourniment
	private int							m_TournamentSpinCount = 0;
	private int							m_TournamentTime = 0;
	private int							m_TournamentConnectTime = 0;
	private string 						m_CurrentTournamentType;
	/// <summary>
	/// Keyed by type. Dictionary.Add rejects a duplicate key, so ClearTournamentData must run
	/// before the same types are added again.
	/// </summary>
	private Dictionary<string, CTournamentData>	m_TournamentsData = new Dictionary<string, CTournamentData>();
	private CCurrentTournamentData		m_CurrentTournament = null;
	private int							m_CurrentTournamentEntryCost = 100;
	private int							m_CurrentTournamentBet = 10;
	private int							m_RewardDay = 1;
	private int							m_LinesCount = 15;

	private string						m_PreviorsScene;
	private int							m_TournamentGroupID;

	private int							m_BetIndex;
	private long						m_WinSum;

	public	int							m_BannerIndex;
	public	int							m_VideoIndex;

	public	int							m_InterstitialIndex = -1;

	[HideInInspector]
	public	int							UISettingsIndex = -1;

	public	Text						DebugText;

	int									MsecInSec = 1000;


	public static UserManager Instance
	{
		get
		{
			// OnDestroy sets this flag, so code running during shutdown gets null rather than a
			// newly created object.
			if (applicationIsQuitting)
			{
				Debug.LogWarning("[Singleton] Instance '" + typeof(UserManager) + "' already destroyed on application quit." + " Won't create again - returning null.");
				return null;
			}
			lock(_lock)
			{
				if (_instance == null)
				{
					// Lookup order is the cached instance, then one already in the scene, then a
					// new GameObject. With more than one in the scene, the first one found is
					// returned after an error log.
					_instance = (UserManager)FindObjectOfType(typeof(UserManager));
					if ( FindObjectsOfType(typeof(UserManager)).Length > 1 )
					{
						Debug.LogError ("[Singleton] Something went really wrong " + 
							" - there should never be more than 1 singleton!" + 
							" Reopening the scene might fix it.");
						return _instance;
					}

					if (_instance == null)
					{
						GameObject singleton = new GameObject();
						_instance = singleton.AddComponent<UserManager>();
						singleton.name = "(singleton) " + typeof(UserManager).ToString();

						DontDestroyOnLoad(singleton);

						Debug.Log("[Singleton] An instance of " + typeof(UserManager) + 
							" is needed in the scene, so '" + singleton +
							"' was created with DontDestroyOnLoad.");
					}
					else
					{
						Debug.Log("[Singleton] Using instance already created: " +
							_instance.gameObject.name);
					}
				}				
				return _instance;
			}
		}
	}

	private static bool applicationIsQuitting = false;
	private static System.Object _lock = new System.Object();




	/// <summary>
	/// Destruction of this object for any reason, not only at app exit, makes Instance return null
	/// from then on.
	/// </summary>
	public void OnDestroy ()
	{
		applicationIsQuitting = true;
	}

	public void UpdateInformation (Action<bool> _Callback)
	{
		UserIsLock = false;
	}

	public void GetTornamentNotificationsCount (Action<int> _Callback)
	{
		if (!IsFBLoggedIn ()) {
			_Callback (0);
			return;
		}
	}  

	public void GetFreeCreditsNotificationsCount (Action<int> _Callback)
	{
	}  

	public bool IsFBLoggedIn ()
	{
		return true;
	}

	public bool IsGSLoggedIn ()
	{
		return m_IsGSLoggedIn;
	}

	public bool IsNeedFBConnect ()
	{
		// True until the prompt has been declined MaxCancelFBConnectCount (2) times in a row.
		// Example: SetNeedFBConnect(false) twice gives a count of 2, so this returns false until
		// SetNeedFBConnect(true) resets the count.
		return m_CancelFBConnectCount < MaxCancelFBConnectCount;
	}

	public string GetID ()
	{
		return m_UserID;
	}

	public string GetName ()
	{
		return m_UserName;
	}

	public string GetFBId ()
	{
		return m_UserFBId;
	}

	/// <summary>
	/// A cached sprite reaches the callback at once; otherwise GetFBPicture downloads, caches and
	/// calls back later. A null id returns without calling the callback.
	/// </summary>
	public void GetFBAvatar (string _FBId, Action<Sprite> _Callback, int Size = 210) {		
		if (_FBId == null) {
			return;
		}
		if (m_CasheAvatars.ContainsKey (_FBId)) {
			_Callback (m_CasheAvatars [_FBId]);	
			return;
		}

		StartCoroutine (GetFBPicture (_FBId, _Callback, Size)); 
	}

	/// <summary>
	/// Same lookup as GetFBAvatar, but a caller can yield on it to wait until the callback has run.
	/// </summary>
	public IEnumerator GetFBAvatarCorotiune (string _FBId, Action<Sprite> _Callback, int Size = 210) {		
		if (_FBId == null) {
			yield break;
		}
		if (m_CasheAvatars.ContainsKey (_FBId)) {
			_Callback (m_CasheAvatars [_FBId]);	
		} else {
			yield return StartCoroutine (GetFBPicture (_FBId, _Callback, Size)); 
		}
	}

	public  void UpdateRewardDay ()
	{
	}

	public void SetLoggedIn (bool _IsLoggedIn)
	{
		m_IsGSLoggedIn = _IsLoggedIn;
	}

	public void SetNeedFBConnect (bool _IsNeedFBConnect)
	{
		if (_IsNeedFBConnect) {
			m_CancelFBConnectCount = 0;
		} else {
			m_CancelFBConnectCount++;
		}
	}

	public void SetCurrentTournamentType (string _Type)
	{
		m_CurrentTournamentType = _Type;
	}

	public void SetCurrentTournamentEntryCost (int _CurrentTournamentEntryCost)
	{
		m_CurrentTournamentEntryCost = _CurrentTournamentEntryCost;
	}

	public void SetCurrentTournamentBet (int _CurrentTournamentBet)
	{
		m_CurrentTournamentBet = _CurrentTournamentBet;
	}

	public void SetTournamentSpunCount (int _SpinCount)
	{
		m_TournamentSpinCount = _SpinCount;
	}

	public void SetTournamentTime (int _Time)
	{
		m_TournamentTime = _Time;
	}

	public void SetTournamentConnectTime (int _Time)
	{
		m_TournamentConnectTime = _Time;
	}

	public void AddTournamentData (string _Type, CTournamentData _TournamentData)
	{
		m_TournamentsData.Add (_Type, _TournamentData);
	}

	public void ClearTournamentData ()
	{
		m_TournamentsData.Clear ();
	}

	public void SetCurrentTournament (CCurrentTournamentData _Tournament)
	{
		m_CurrentTournament = _Tournament;
	}

	public void SetLinesCount (int _LinesCount)
	{
		m_LinesCount = _LinesCount;
	}

	public void SetBetIndex (int _BetIndex)
	{
		m_BetIndex = _BetIndex;
	}

	public void SetWinSum (long _WinSum)
	{
		m_WinSum = _WinSum;
	}

	public void SaveUserStates (long _Credits)
	{
		Debug.Log ("SaveUserStates=" + _Credits.ToString ());
		ObscuredPrefs.SetLong ("Credits", _Credits);
		// The bet index is always stored as 0, and the win sum comes from the last SetWinSum call,
		// so that call has to come first.
		ObscuredPrefs.SetInt ("BetIndex", 0);
		ObscuredPrefs.SetLong ("WinSum", m_WinSum);
		ObscuredPrefs.Save ();
	}

	public void SetPreviorsScene (string _PreviorsScene)
	{
		m_PreviorsScene = _PreviorsScene;
	}

	public void SetTournamentGroupID (int _TournamentGroupID)
	{
		m_TournamentGroupID = _TournamentGroupID;
	}

	public string GetCurrentTournamentType ()
	{
		return m_CurrentTournamentType;
	}

	public int GetCurrentTournamentEntryCost ()
	{
		return m_CurrentTournamentEntryCost;
	}

	public int GetCurrentTournamentBet ()
	{
		return m_CurrentTournamentBet;
	}

	public int GetTournamentSpunCount ()
	{
		return m_TournamentSpinCount;
	}

	public int GetTournamentTime ()
	{
		return m_TournamentTime;
	}

	public int GetTournamentConnectTime ()
	{
		return m_TournamentConnectTime;
	}

	public CTournamentData GetTournamentData (string _Type)
	{
		if (_Type == null) {
			return null;
		} else {
			// An unknown type throws KeyNotFoundException; only a null type returns null.
			return m_TournamentsData [_Type];
		}
	}

	public CCurrentTournamentData GetCurrentTournament ()
	{
		return m_CurrentTournament;
	}

	public int GetRewardDay ()
	{
		return m_RewardDay;
	}

	public string GetPreviorsScene ()
	{
		return m_PreviorsScene;
	}

	public int GetTournamentGroupID ()
	{
		return m_TournamentGroupID;
	}

	/// <summary>
	/// Requests a square picture of Size pixels and wraps it in a sprite pivoted at its centre at
	/// 100 pixels per unit. It caches the sprite under the id, then calls back. Two requests for
	/// the same uncached id both download, and the later one replaces the cache entry.
	/// </summary>
	IEnumerator	GetFBPicture (string _FBId, Action<Sprite> _Callback, int Size) {
		WWW www = new WWW ("http://graph.facebook.com/" + _FBId + "/picture?width=" + Size + "&height=" + Size);
		yield return www;
		Texture2D tempPic = new Texture2D (25, 25);
		www.LoadImageIntoTexture (tempPic);
		Sprite Avatar = Sprite.Create (tempPic, new Rect (0, 0, tempPic.width, tempPic.height), new Vector2 (0.5f, 0.5f), 100);
		m_CasheAvatars [_FBId] = Avatar;
		_Callback (Avatar);
	}

	private void SetDebugText (string _Text)
	{
		// Past 560 characters the log is replaced by the new line instead of appended to.
		// DebugText must be assigned.
		if (DebugText.text.Length > 560) {
			DebugText.text = _Text + "\n";
		} else {
			DebugText.text += _Text + "\n";
		}
	}

	public string FormatResult (long Value)
	{
		// Groups thousands with the current culture's separator; zero gives an empty string,
		// because "#" prints no digit for it.
		return Value.ToString ("#,#");
	}

	/// <summary>
	/// Values below one million are shown in full, and integer division truncates larger ones.
	/// Examples: 999,999 gives "999,999"; 2,500,000 gives "2,500K"; 3×10^15 gives "3000T", because
	/// "##" adds no grouping.
	/// </summary>
	public string FormatCredits (long Value)
	{
		if (Value >= 1000000000000000) {
			return (Value / 1000000000000).ToString ("##") + "T";
		} else if (Value >= 1000000000000) {
			return (Value / 1000000000).ToString ("#,#") + "B";
		} else if (Value >= 1000000000) {
			return (Value / 1000000).ToString ("#,#") + "M";
		} else if (Value >= 1000000) {
			return (Value / 1000).ToString ("#,#") + "K";
		} else if (Value >= 1000) {
			return Value.ToString ("#,#");
		}
		return Value.ToString ("#,#");
	}

	public string FormatBet (long Value)
	{
		// Unlike FormatCredits, this uses a suffix from 1,000 up. Example: 1,500 gives "1K" and
		// 2,300,000 gives "2M".
		if (Value >= 1000000000000) {
			return (Value / 1000000000000).ToString ("##") + "T";
		} else if (Value >= 1000000000) {
			return (Value / 1000000000).ToString ("#,#") + "B";
		} else if (Value >= 1000000) {
			return (Value / 1000000).ToString ("#,#") + "M";
		} else if (Value >= 1000) {
			return (Value / 1000).ToString ("#,#") + "K";
		}
		return Value.ToString ("#,#");
	}

	/// <summary>
	/// Blocks the calling thread until the response arrives. It returns text only for a status from
	/// 200 to 298. Any exception yields an empty string, including the one HttpWebRequest throws
	/// for error statuses.
	/// </summary>
	public string GetHtmlFromUri (string resource)
	{
		string html = string.Empty;
		HttpWebRequest req = (HttpWebRequest)WebRequest.Create (resource);
		try {
			using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse ()) {
				bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
				if (isSuccess) {
					using (System.IO.StreamReader reader = new System.IO.StreamReader (resp.GetResponseStream ())) {
						char [] cs = new char[80];
						// One Read may fill fewer than 80 chars; unfilled slots stay '\0' and are
						// still appended to the result.
						reader.Read (cs, 0, cs.Length);
						foreach (char ch in cs) {
							html += ch;
						}
					}
				}
			}
		} catch {
			return string.Empty;
		}
		return html;
	}

	public void CheckInternetConnection ()
	{
		// Online only if the start of the response contains the marker checked below; an empty or
		// different response sets InternetExists to false.
		string ConnectResult = GetHtmlFromUri ("http://google.com");
		if (ConnectResult == string.Empty) {
			InternetExists = false;
		} else if (!ConnectResult.Contains ("schema.org/WebPage")) {
			InternetExists = false;
		} else {
			InternetExists = true;
		}
	}

	public	void SaveStoreListToGameSpark (Action<bool> _Callback)
	{
		_Callback (true);
	}
}
