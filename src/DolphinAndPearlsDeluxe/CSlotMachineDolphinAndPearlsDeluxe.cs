/*
 * Runs one slot machine scene. It loads saved or tournament state, spins the active reel set,
 * collects the landed symbols into a grid, scores pay lines and scatters, then cycles the win
 * animations until the player takes or risks the win. Reels report back in two ways:
 * OnSymbolFinished fires as each symbol lands and drives the scatter slow-down, and
 * OnSymbolStopped counts down m_SpinedSymbolsCount so that CheckPayLines runs once every moving
 * symbol has stopped. Update times each won line, and HideWonEffect steps to the next one; after
 * the last it starts free spins, continues the bonus, auto-spins or replays the list. Credits,
 * stake, lines and bonus state are shared fields that SavePlayerStates writes either to
 * ObscuredPrefs and UserManager or to the tournament game. Start must load this state before Init
 * builds lines, reels and the UI from it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[RequireComponent (typeof(AudioSource))]
public class CSlotMachineDolphinAndPearlsDeluxe : CSlotMachineBase
{

	/// <summary>
	/// Cell size in world units. CoordToPos scales grid offsets by it, and the label offset step is
	/// its height divided by LabelOnSymbol.
	/// </summary>
	public static Vector2 CellSize = new Vector2(1.4f, 1.29f);
	/// <summary>
	/// Number of slots one cell height is split into when pay line labels stack on the same row.
	/// </summary>
	public static int LabelOnSymbol = 5;
	/// <summary>
	/// CPLT_FromLeftToRight starts lines at cell 0 and starts the reels in order. Any other value
	/// scans lines from their last cell and starts the reels in reverse order.
	/// </summary>
	public ECheckPayLinesType CheckType;

	// prefab objects
	public int DefaultBetIndex;
	/// <summary>
	/// Both the base and the bonus reel sets are initialised. SetCurrentReel points m_Reels at one
	/// set and hides the other set's symbols.
	/// </summary>
	public CReelDolphinAndPearlsDeluxe[] BaseReel;
	public CReelDolphinAndPearlsDeluxe[] BonusReel;
	public CPayLine PayLineBase;
	public CPayLineConfig PayLinesConfig;
	/// <summary>
	/// Credits used when no "Credits" key is saved, and always in tournaments.
	/// </summary>
	public long DefaultCredits = 1000;
	public float SpinSpeed = 0.5f;
	public float SpinTime = 2.0f;
	public float ScatterSpinSpeed = 0.7f;
	public float ScatterSpinTime = 1.5f;
	/// <summary>
	/// Bounds for UnityEngine.Random.Range(int, int), whose upper bound is exclusive, so offsets
	/// run from RandMin to RandMax - 1. Start replaces both values from UserManager.
	/// </summary>
	public int RandMin = -5;
	public int RandMax = 5;
	/// <summary>
	/// Percent chance, out of 100, that a bonus spin keeps its random offset. Otherwise each reel's
	/// offset is replaced by one that lands no scatter. Start replaces this value from UserManager.
	/// </summary>
	public int ChanceGetScatterInBonusGame = 2;
	/// <summary>
	/// Reel start stagger: the i-th reel started waits ReelDelayTime * i seconds.
	/// </summary>
	public float ReelDelayTime = 0.4f;
	public float ShowStopSpinButtonTimeOut = 1.6f;
	/// <summary>
	/// Free spins granted by a scatter win. They are added to the remaining spins when the win
	/// comes during a bonus.
	/// </summary>
	public int BonusSpinCount = 10;

	public CMenuInfo m_MenuInfo;
	// UI
	public Image BaseUIPanelImage;
	public TextMeshProUGUI LinesText;
	public TextMeshProUGUI CreditsText;
	public TextMeshProUGUI BetText;
	public TextMeshProUGUI BetLineText;
	public TextMeshProUGUI WinText;
	public Button InfoButton;
	public Button AutoButton;
	public Button StopAutoButton;
	public Button RiskButton;
	public Button CloseRiskButton;
	public Button DecBetLineButton;
	public Button IncBetLineButton;
	public Button DecLinesButton;
	public Button IncLinesButton;
	public Button TakeButton;
	public Button SpinButton;
	public Button StopSpinButton;
	public Sprite TakeButtonEnabledSprite;
	public Sprite TakeButtonDisabledSprite;
	public Sprite RiskButtonEnabledSprite;
	public Sprite RiskButtonDisabledSprite;

	/// <summary>
	/// Per-line bet values indexed by m_BetLineIndex. GetBet reads them outside tournaments.
	/// </summary>
	public int [] BetLineConfig;
	public CBonusGameDolphinAndPearlsDeluxe m_BonusGame;
	public CRiskGameDolphinAndPearlsDeluxe m_RiskGame;

	// Audio
	public AudioClip ReelSpin;
	public AudioClip ReelSpinBonus;
	public AudioClip ReelStop;
	public AudioClip AutoStart;
	public AudioClip AutoStop;
	public AudioClip BackClose;
	public AudioClip Bet;
	public AudioClip InfoClose;
	public AudioClip InfoNext;
	public AudioClip Lines;
	public AudioClip TakeWon;

	public GameObject ButtonsAudio;
	public List<AudioClip> Scatters;
	public List<AudioClip> IconsWonShort;
	public List<AudioClip> IconsWonMiddle;
	public List<AudioClip> IconsWonLong;
	public AudioClip IconsWonScatter;
	public AudioClip IconsWonScatterLong;
	public AudioClip RiskWon;
	public AudioClip RiskLost;
	public AudioClip WaitingTakeWon;
	public GameObject BonusBackgroundGroup;

	[HideInInspector] public AudioSource m_ButtonsAudio;
	public CAdsSystem m_AdsSystem;
	public GameObject DebugPanel;

	/// <summary>
	/// Won-count thresholds: a count above 2 and below 5 picks the middle clip, and 5 or more picks
	/// the long clip with the extra effect time.
	/// </summary>
	private int ShortWonEffectIconCount = 2;
	private int ExtraWonEffectIconCount = 5;

	// buttons disabled timeouts
	private float m_ButtonDisabledTimeout;
	private float ButtonDisabledTime = 0.3f;
	/// <summary>
	/// Display time per won line after the first pass. The first pass uses each line's own show
	/// time.
	/// </summary>
	private float WonEffectShowSecondTime = 1.0f;
	private float WonEffectTime = 2.0f;
	private float ExtraWonEffectTime = 4.0f;
	public float BonusSetingIconTimeout = 0.25f;
	public float BonusPlayEffectTimeout = 0.3f;
	public float AutoSpinTimeout = 0.5f;
	public float ExitTimeout = 1.0f;

	private float ScatterEffectTime = 6.0f;
	/// <summary>
	/// True during the first pass through the won lines. It picks the per-line timeout and decides
	/// whether the take/risk waiting animation starts after the pass.
	/// </summary>
	private bool m_IsWonEffectShowFirstTime = true;

	/// <summary>
	/// The obscured types keep their values encoded in memory but are read and written here like
	/// plain numbers.
	/// </summary>
	private ObscuredLong m_Credits = 0;
	private ObscuredInt m_BetLineIndex = 0;
	private ObscuredInt m_ActivePayLinesCount = 0;
	private ObscuredLong m_WinSum = 0;
	public ObscuredBool m_IsTournamentActive = false;
	private ObscuredBool m_IsBonusGameActive = false;
	/// <summary>
	/// Stored as an int so it can be saved; -1 is used when nothing is saved.
	/// </summary>
	private ObscuredInt m_BonusIconType = -1;
	/// <summary>
	/// Remaining free spins. StartSpin decrements it before spinning, so it is zero during the last
	/// free spin.
	/// </summary>
	private ObscuredInt m_BonusSpinCount = 0;

	private CReelDolphinAndPearlsDeluxe[] m_Reels;
	private CReelDolphinAndPearlsDeluxe[] m_Reels_Base;
	private CReelDolphinAndPearlsDeluxe[] m_Reels_Bonus;
	private CPayLine[] m_PayLines;
	/// <summary>
	/// Landed symbols as [reel, row], filled by OnSymbolFinished. Entries stay null until a symbol
	/// lands, and CheckPayLines reads pay line cells as (x = reel, y = row).
	/// </summary>
	private CSymbolDolphinAndPearlsDeluxe[,] m_Symbols;
	/// <summary>
	/// Symbols still moving. It is set from the sum that each reel's StartSpin returns and
	/// decremented by OnSymbolStopped; zero or less means the reels are idle.
	/// </summary>
	private int m_SpinedSymbolsCount;
	/// <summary>
	/// Per reel, how many visible rows have landed. Reaching SymbolsCount means that reel is
	/// finished.
	/// </summary>
	private int[] m_SpinedReels;
	/// <summary>
	/// Per-row counters of labels already placed on each side. Each offset request takes the next
	/// slot.
	/// </summary>
	private int[] m_LeftLabelPositionYOffsets;
	private int[] m_RightLabelPositionYOffsets;
	private List<CWonLineDolphinAndPearlsDeluxe> m_WonLines;
	/// <summary>
	/// Entry of m_WonLines currently on display.
	/// </summary>
	private int m_WonLinesIndex;
	private bool m_IsWonEffectEnabled, m_IsRiskGameActive, m_CanShowStopSpinButton;
	private float m_WonEffectTime, m_EffectTimeout, m_ShowStopSpinButtonTime;
	private bool m_IsAutoSpin, m_WasBonusGamePlaing;
	private int m_ScatterCount;
	/// <summary>
	/// Allows at most one scatter slow-down per spin. StopSpin clears it, and so does the first
	/// slow-down.
	/// </summary>
	private bool m_CanContinueSpin;
	private float PlayWaitingEffectTime = 2.0f;
	private bool m_IsWaitingEnabled = false;
	private Coroutine m_WaitingCoroutine;
	private AudioSource m_Audio;
	private AudioSource m_BonusBackAudio;

	/// <summary>
	/// Only ET_Grayscale turns on symbol greying and darkening; pay line labels darken in every
	/// mode.
	/// </summary>
	private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;
	/// <summary>
	/// Per-line bet in tournaments, replaced by the saved tournament data.
	/// </summary>
	private int m_TournamentBet = 10;

	public CTournamentGame m_TournamentGame;

	/// <summary>
	/// Frame rate is lowered during setup. The crypto key is set before LoadPlayerStates so that
	/// ObscuredPrefs can decode, and state is loaded before Init, which reads credits, lines and
	/// bonus flags.
	/// </summary>
	private void Start ()
	{
		if (m_AdsSystem != null)
			m_AdsSystem.ShowBanners ();

		// Keeps the screen from dimming during play.
		Screen.sleepTimeout = (int) SleepTimeout.NeverSleep;

		QualitySettings.vSyncCount = 0;
		// Init restores vsync and 40 fps at its end.
		Application.targetFrameRate = 10;

		// Forces one aspect ratio on all four cameras so the symbol, line and UI layers line up.
		GameObject.Find ("MainCamera").GetComponent<Camera> ().aspect = DisplayAspect;
		GameObject.Find ("IconsCamera").GetComponent<Camera> ().aspect = DisplayAspect;
		GameObject.Find ("LinesCamera").GetComponent<Camera> ().aspect = DisplayAspect;
		GameObject.Find ("UICamera").GetComponent<Camera> ().aspect = DisplayAspect;

		m_Audio = GetComponent<AudioSource> ();
		m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource> ();
		m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource> ();

		RandMin = UserManager.Instance.SlotSpinRandMin;
		RandMax = UserManager.Instance.SlotSpinRandMax;
		ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

		// Must be set before any ObscuredPrefs read in LoadPlayerStates.
		ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;
		LoadPlayerStates ();

		Init ();
	}

	/// <summary>
	/// Pay lines and reels must exist before the panels are initialised and before
	/// SetBaseGameControlsVisible hides lines.
	/// </summary>
	private void Init ()
	{
		InitPayLines ();
		InitReels ();
		InitSymbols ();

		m_BonusGame.Init (this);
		m_RiskGame.Init (this);
		m_TournamentGame.Init (this);
		m_MenuInfo.Init (this);

		SetBaseGameControlsVisible (!m_IsTournamentActive);

		// Resumes an interrupted bonus. With spins left, the bonus panel is restored and a spin
		// starts at once; with none left, play drops back to the base reels.
		if (m_IsBonusGameActive) {
			if (m_BonusSpinCount > 0) {
				m_BonusGame.LoadGame ();
				StartSpin ();
			} else {
				m_IsBonusGameActive = false;
				SetCurrentReel (false);
			}
		}

		if (m_IsTournamentActive)
			m_TournamentGame.StartGame ();

		// A win left pending in the saved state is credited at load, except during a bonus, where
		// it is kept for the bonus total.
		if (!m_IsBonusGameActive && m_WinSum > 0) {
			m_Credits += m_WinSum;
			AddTournamentsScore (m_WinSum);
			m_WinSum = 0;
		}

		WinText.text = UserManager.Instance.FormatCredits (m_WinSum);
		CreditsText.text = UserManager.Instance.FormatCredits (m_Credits);
		BetText.text = UserManager.Instance.FormatBet (GetBet () * m_ActivePayLinesCount);
		BetLineText.text = UserManager.Instance.FormatBet (GetBet ());

		UpdateBetLineControls ();
		// Created only here, after the StartSpin above may already have run; HideAllWonEffects
		// checks it for null for that reason.
		m_WonLines = new List<CWonLineDolphinAndPearlsDeluxe> ();
		m_IsAutoSpin = false;
		m_ScatterCount = 0;

		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 40;
	}

	/// <summary>
	/// Runs three timers: the click cooldown, the delayed stop button and the rotation of won
	/// lines.
	/// </summary>
	private void Update ()
	{
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
			m_ButtonDisabledTimeout += Time.deltaTime;

		// The stop button appears only after ShowStopSpinButtonTimeOut seconds of a manual spin.
		if (m_CanShowStopSpinButton) {
			m_ShowStopSpinButtonTime += Time.deltaTime;
			if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut) {
				StopSpinButton.gameObject.SetActive (true);
				m_ShowStopSpinButtonTime = 0;
				m_CanShowStopSpinButton = false;
			}
		}

		if (!m_IsWonEffectEnabled)
			return;

		// When the current line's timeout passes, HideWonEffect moves to the next line.
		m_WonEffectTime += Time.deltaTime;
		if (m_WonEffectTime > m_EffectTimeout) {	
			HideWonEffect ();
		}
	}

	/// <summary>
	/// Charges the stake when due, starts every reel with a random offset and a staggered delay,
	/// and resets the counters that the reel callbacks use.
	/// </summary>
	public void StartSpin ()
	{
		m_ScatterCount = 0;
		m_CanContinueSpin = true;
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects ();

		// Bonus spins are free and use up one spin, and tournament spins are counted by the
		// tournament game. Base spins deduct bet times lines: a bet of 5 on 10 lines costs 50.
		if (m_IsBonusGameActive) {
			--m_BonusSpinCount;
			m_BonusGame.SetSpinCountText (m_BonusSpinCount);
		} else if (m_IsTournamentActive) {
			m_TournamentGame.Spin ();
		} else {
			m_Credits -= GetBet () * (int)m_ActivePayLinesCount;
			CreditsText.text = UserManager.Instance.FormatCredits (m_Credits);
			// Cleared on each paid spin so that the video ad after taking a win follows only a
			// finished bonus.
			m_WasBonusGamePlaing = false;
		}

		SpinButton.interactable = false;
		// Manual base spins show the Auto button and arm the stop button timer.
		if (!m_IsAutoSpin && !m_IsBonusGameActive) {
			m_CanShowStopSpinButton = true;
			m_ShowStopSpinButtonTime = 0;
			AutoButton.gameObject.SetActive (true);
		}

		m_SpinedSymbolsCount = 0;
		int reelCount = m_Reels.Length;
		for (int i = 0; i < reelCount; i++) {
			// In right-to-left mode the last reel starts first. With 5 reels, i = 0 maps to reel
			// 4, which gets delay 0.
			int index = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? i : reelCount - 1 - i;
			int spinOffset = UnityEngine.Random.Range (RandMin, RandMax);
			// A roll of 0..99 at or above the chance replaces the offset. With a chance of 2, only
			// rolls 0 and 1 keep it.
			if (m_IsBonusGameActive && UnityEngine.Random.Range (0, 100) >= ChanceGetScatterInBonusGame)
				spinOffset = m_Reels [index].GetSpinOffsetWithoutScatter (spinOffset);

			// The sum of the reels' StartSpin results is the number of OnSymbolStopped calls to
			// wait for.
			m_SpinedSymbolsCount += m_Reels [index].StartSpin (SpinTime, SpinSpeed, ReelDelayTime * i, spinOffset);
			// Every entry is zeroed over the loop, ready for the landing counts in
			// OnSymbolFinished.
			m_SpinedReels [i] = 0;
		}

		UpdateBetLineControls ();
		// Saves right after the stake is taken, so the charge and the bonus spin count persist.
		SavePlayerStates ();

		if (!m_IsBonusGameActive)
			m_Audio.PlayOneShot (ReelSpin);
	}

	/// <summary>
	/// Player stop: silences the spin sound, hides the stop button, blocks any scatter slow-down
	/// and tells each reel to stop.
	/// </summary>
	public void StopSpin ()
	{
		m_Audio.Stop ();
		StopSpinButton.gameObject.SetActive (false);
		m_CanShowStopSpinButton = false;
		m_CanContinueSpin = false;
		foreach (CReelDolphinAndPearlsDeluxe reel in m_Reels) {
			reel.StopSpin ();
		}
	}

	public float GetSpinSpeed ()
	{
		return SpinSpeed;
	}

	public Vector2 GetCellSize ()
	{
		return CellSize;
	}

	public int GetReelsCount ()
	{
		return CSlotMachineBase.ReelsCount;
	}

	public long GetWinSum ()
	{
		return m_WinSum;
	}

	public int GetBet ()
	{
		return GetBetByIndex (m_BetLineIndex);
	}

	/// <summary>
	/// In tournaments the index is ignored and the fixed tournament bet is returned.
	/// </summary>
	public int GetBetByIndex (int BetIndex)
	{
		return m_IsTournamentActive ? m_TournamentBet : BetLineConfig [BetIndex];
	}

	public override bool IsBonusGameActive ()
	{
		return m_IsBonusGameActive;
	}

	public void SetBonusIconType (ESymbolTypeDolphinAndPearlsDeluxe _BonusType)
	{
		m_BonusIconType = (int)_BonusType;
	}

	public ESymbolTypeDolphinAndPearlsDeluxe GetBonusIconType ()
	{
		return (ESymbolTypeDolphinAndPearlsDeluxe)((int)m_BonusIconType);
	}

	public int GetBonusSpinCount ()
	{
		return m_BonusSpinCount;
	}

	/// <summary>
	/// Each reel gets its index and this machine as parent and is shifted by a random offset so the
	/// starting screen varies. The set matching the restored bonus flag is then made current.
	/// </summary>
	private void InitReels ()
	{
		m_Reels_Base = new CReelDolphinAndPearlsDeluxe[CSlotMachineBase.ReelsCount];
		m_Reels_Bonus = new CReelDolphinAndPearlsDeluxe[CSlotMachineBase.ReelsCount];
		m_SpinedReels = new int[CSlotMachineBase.ReelsCount];
		for (int i = 0; i < CSlotMachineBase.ReelsCount; i++) {
			CReelDolphinAndPearlsDeluxe reel = BaseReel [i];
			reel.Init (this, i);
			reel.GetComponent<Transform> ().SetParent (transform);
			reel.MoveOn (UnityEngine.Random.Range (RandMin, RandMax));
			m_Reels_Base [i] = reel;
		}

		for (int i = 0; i < CSlotMachineBase.ReelsCount; i++) {
			CReelDolphinAndPearlsDeluxe reel = BonusReel [i];
			reel.Init (this, i);
			reel.GetComponent<Transform> ().SetParent (transform);
			reel.MoveOn (UnityEngine.Random.Range (RandMin, RandMax));
			m_Reels_Bonus [i] = reel;
		}

		SetCurrentReel (m_IsBonusGameActive);
	}

	/// <summary>
	/// m_Reels is the set that spins, stops and slow-downs use, so switching it also switches which
	/// symbols are visible.
	/// </summary>
	public void SetCurrentReel (bool IsBonusGameActive)
	{
		if (!IsBonusGameActive) {
			Debug.Log ("SET BASE REELS");
			m_Reels = m_Reels_Base;
			SetVisibleStatusReel (m_Reels_Base, true);
			SetVisibleStatusReel (m_Reels_Bonus, false);
		} else {
			Debug.Log ("SET BONUS REELS");
			m_Reels = m_Reels_Bonus;
			SetVisibleStatusReel (m_Reels_Base, false);
			SetVisibleStatusReel (m_Reels_Bonus, true);
		}
	}

	private void SetVisibleStatusReel (CReelDolphinAndPearlsDeluxe[] ReelList, bool IsVisible)
	{
		foreach (CReelDolphinAndPearlsDeluxe reel in ReelList) {
			foreach (CSymbolDolphinAndPearlsDeluxe symbol in reel.m_Symbols) {
				symbol.gameObject.SetActive (IsVisible);
			}
		}
	}
	/// <summary>
	/// Zeroes the label slot counters and creates one CPayLine per configured line from its colour
	/// and cells. The false argument marks a normal line; CreateScatterLine passes true.
	/// </summary>
	private void InitPayLines ()
	{
		m_LeftLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
		m_RightLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
		for (int i=0; i<CSlotMachineBase.SymbolsCount; ++i) {
			m_LeftLabelPositionYOffsets [i] = 0;
			m_RightLabelPositionYOffsets [i] = 0;
		}

		int linesCount = PayLinesConfig.GetLinesCount ();
		m_PayLines = new CPayLine[linesCount];
		for (int i = 0; i < linesCount; i++) {
			CPayLine line = Instantiate (PayLineBase);
			line.Init (this, i, linesCount,
			           PayLinesConfig.GetLineColor (i), PayLinesConfig.GetLineCells (i),
			           false,
			           PayLinesConfig.LeftLabelX,
			           PayLinesConfig.RighLabelX,
			           true, true);
			line.GetComponent<Transform> ().SetParent (transform);
			m_PayLines [i] = line;
		}
	}

	/// <summary>
	/// Builds a line through the scatter cells. It is not added to m_PayLines, so the next
	/// CheckPayLines destroys it.
	/// </summary>
	private CPayLine CreateScatterLine (List<Vector2> _Cells)
	{
		CPayLine line = Instantiate (PayLineBase);
		line.Init (this, 0, 0,
		           PayLinesConfig.GetScatterColor (), _Cells.ToArray (),
		           true,
		           PayLinesConfig.LeftLabelX,
		           PayLinesConfig.RighLabelX,
		           true, true);
		line.GetComponent<Transform> ().SetParent (transform);
		return line;
	}
	
	private void InitSymbols ()
	{
		m_Symbols = new CSymbolDolphinAndPearlsDeluxe[CSlotMachineBase.ReelsCount, CSlotMachineBase.SymbolsCount];
	}

	/// <summary>
	/// Called as a symbol lands. Indices outside 0..SymbolsCount - 1 are ignored. Once a reel has
	/// all its rows, it checks that reel for a scatter and picks the stop sound.
	/// </summary>
	public void OnSymbolFinished (int _ReelIndex, int _SymbolIndex, CSymbolDolphinAndPearlsDeluxe _Symbol)
	{
		if (_SymbolIndex >= 0 && _SymbolIndex < CSlotMachineBase.SymbolsCount) {
			m_Symbols [_ReelIndex, _SymbolIndex] = _Symbol;
			m_SpinedReels [_ReelIndex]++;

			if (_Symbol.GetSymbolType () == ESymbolTypeDolphinAndPearlsDeluxe.ST_SCATTER)
				m_ScatterCount++;

			int reelCount = m_Reels.Length;
			if (m_SpinedReels [_ReelIndex] == CSlotMachineBase.SymbolsCount) {
				bool isScatter = false;
				for (int i = 0; i < CSlotMachineBase.SymbolsCount; i++)
					if (m_Symbols [_ReelIndex, i].GetSymbolType () == ESymbolTypeDolphinAndPearlsDeluxe.ST_SCATTER) {
						isScatter = true;
						break;
					}
				
				// Slow spin when this reel shows a scatter and the scatters so far plus the reels
				// still to stop could reach 3. With 5 reels, reel 2 stopping with 1 scatter
				// counted gives 1 + 5 - 2 - 1 = 3.
				bool needSlowSpin = isScatter &&
					m_ScatterCount + reelCount - _ReelIndex - 1 >= 3;

				// Scatters is indexed by m_ScatterCount - 1, so each further scatter plays the
				// next clip.
				AudioClip stopSoundClip = needSlowSpin ?
					Scatters [m_ScatterCount - 1] : ReelStop;
				
				m_Audio.PlayOneShot (stopSoundClip);
				// With two or more scatters and reels still spinning, the remaining reels spin
				// longer: the next gets ScatterSpinTime and each later one half that more, e.g.
				// 1.5, 2.25 and 3.0 s.
				if (m_CanContinueSpin && m_ScatterCount >= 2 && _ReelIndex < reelCount - 1) {
					// Switches to the bonus spin sound once the stop clip has finished.
					StartCoroutine (DelayAction (stopSoundClip.length, () => {
						m_Audio.Stop ();
						m_Audio.PlayOneShot (ReelSpinBonus);
					}));

					float spinSpeedDelay = ScatterSpinTime;
					for (int i = _ReelIndex; i < reelCount - 1; i++) {
						m_Reels [i + 1].ContinueSpin (spinSpeedDelay, ScatterSpinSpeed);
						spinSpeedDelay += ScatterSpinTime / 2;
					}
					
					m_CanContinueSpin = false; 
				} 
			} 
		}
	}

	/// <summary>
	/// When the last counted symbol stops, it waits for ReelStop's length so the stop sound
	/// completes, then scores the grid.
	/// </summary>
	public void OnSymbolStopped (int _ReelIndex, int _SymbolIndex, CSymbolDolphinAndPearlsDeluxe _Symbol)
	{
		--m_SpinedSymbolsCount;
		if (m_SpinedSymbolsCount > 0)
			return;

		m_Audio.Stop ();

		StartCoroutine (DelayAction (ReelStop.length, () => {
			CheckPayLines ();
			StopSpinButton.gameObject.SetActive (false);
			m_CanShowStopSpinButton = false;
		}));
	}

	/// <summary>
	/// Callback from the bonus panel. The first flag tells whether a bonus was already running; the
	/// second ends it. When it ends, the bonus is marked for a later ad and take/risk starts
	/// waiting. Otherwise the next free spin starts, after CheckBonusGameIcon's delay if a bonus
	/// was already running.
	/// </summary>
	public void OnHidedBonusPanel (bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		bool needShowScatterAnimation = _IsBonusGameActive;

		m_IsBonusGameActive = !_IsBonusGameFinished;

		SavePlayerStates ();

		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects ();
		m_IsAutoSpin = false;
	
		if (_IsBonusGameFinished) {
			m_WasBonusGamePlaing = true;
			SetBonusIconType (ESymbolTypeDolphinAndPearlsDeluxe.ST_INVALID);
			PlayWaitingTakeWon ();
		} else {
			if (needShowScatterAnimation) {
				float seconds = CheckBonusGameIcon ();
				StartCoroutine (DelayAction (seconds, () => {
					StartSpin ();
				}));
			} else {
				StartSpin ();
			}
		}
	}

	/// <summary>
	/// Locks Take and Risk while a card result is pending.
	/// </summary>
	public void OnRiskGameCardSelected ()
	{
		TakeButton.interactable = false;
		RiskButton.interactable = false;
	}

	/// <summary>
	/// A loss zeroes the win and leaves only Close. A win doubles it (40 becomes 80). A dead heat
	/// keeps the win unchanged but re-enables Take.
	/// </summary>
	public void OnRiskGameFinished (ERiskResult _Result)
	{
		RiskButton.interactable = true;
		if (_Result == ERiskResult.RR_Lost) {
			TakeButton.interactable = false;
			RiskButton.gameObject.SetActive (false);
			CloseRiskButton.gameObject.SetActive (true);
			m_WinSum = 0;
			WinText.text = UserManager.Instance.FormatCredits (m_WinSum);
			SetTournamentsWin (m_WinSum);
			SavePlayerStates ();
			m_Audio.PlayOneShot (RiskLost);
		} else {
			TakeButton.interactable = true;
			PlayWaitingTakeWon ();

			if (_Result == ERiskResult.RR_DeadHeat)
				return;
			
			m_WinSum *= 2;
			WinText.text = UserManager.Instance.FormatCredits (m_WinSum);
			SetTournamentsWin (m_WinSum);
			SavePlayerStates ();
			m_Audio.PlayOneShot (RiskWon);
		}
	}

	/// <summary>
	/// After the risk panel hides, re-checks affordability and the tournament end.
	/// </summary>
	public void OnRiskGameHided ()
	{
		CheckCredits ();
		CheckTournamentsGame ();
	}

	/// <summary>
	/// Waits ExitTimeout so the close sound plays, then shuts down ads and loads the scene.
	/// </summary>
	public override void ExitToLobby ()
	{
		m_ButtonsAudio.PlayOneShot (BackClose);
		StartCoroutine (DelayAction (ExitTimeout, () => {
			if (m_AdsSystem != null)
				m_AdsSystem.Shutdown ();
			SceneManager.LoadScene ("Lobby");
		}));
	}

	public override void ExitToFreeCredits ()
	{
		m_ButtonsAudio.PlayOneShot (BackClose);
		StartCoroutine (DelayAction (ExitTimeout, () => {
			if (m_AdsSystem != null)
				m_AdsSystem.Shutdown ();
			UserManager.Instance.SetPreviorsScene ("Slot1");
			SceneManager.LoadScene ("FreeCredits");
		}));
	}

	public override void ExitToTournaments ()
	{
		m_ButtonsAudio.PlayOneShot (BackClose);
		StartCoroutine (DelayAction (ExitTimeout, () => {
			if (m_AdsSystem != null)
				m_AdsSystem.Shutdown ();
			SceneManager.LoadScene ("TournamentsMenu");
		}));
	}

	/// <summary>
	/// These four steppers move one value by one. The Set methods below reject out-of-range values
	/// and clicks inside the cooldown.
	/// </summary>
	public void IncActivePayLines ()
	{
		SetActivePayLinesCount (m_ActivePayLinesCount + 1);
	}

	public void DecActivePayLines ()
	{
		SetActivePayLinesCount (m_ActivePayLinesCount - 1);
	}

	public void IncBetLine ()
	{
		SetBetLineIndex (m_BetLineIndex + 1);
	}

	public void DecBetLine ()
	{
		SetBetLineIndex (m_BetLineIndex - 1);
	}

	/// <summary>
	/// Debug path: grants one free spin and opens the bonus panel as a scatter win would. The
	/// tournament UI is hidden only when a bonus is entered fresh.
	/// </summary>
	public void OnCheatBonusButtonClick ()
	{
		m_BonusSpinCount = 1;
		m_BonusGame.ShowPanel (m_IsBonusGameActive, false);
		if (m_IsTournamentActive && !m_IsBonusGameActive)
			m_TournamentGame.SetUIVisible (false, true);
		m_IsBonusGameActive = true;
	}

	public void OnCheatSwitchEffectButtonClick ()
	{
		DebugPanel.SetActive (!DebugPanel.activeSelf);
	}

	/// <summary>
	/// Clears the won display before showing the info menu, then refreshes the pay table for the
	/// current bet and lines.
	/// </summary>
	public void OnInfoButtonClick ()
	{
		if (!IsButtonClickEnabled ())
			return;

		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects ();

		m_MenuInfo.ShowInfoMenu ();

		TryUpdateMenuInfo ();
		m_ButtonsAudio.PlayOneShot (InfoClose);
	}

	/// <summary>
	/// Only sets the flag and the buttons; no spin starts here. The next spin comes from
	/// CheckPayLines or HideWonEffect, which take the win and call StartSpin after AutoSpinTimeout.
	/// </summary>
	public void OnAutoButtonClick ()
	{
		if (!IsButtonClickEnabled ())
			return;
		
		m_IsAutoSpin = true;
		AutoButton.gameObject.SetActive (false);
		StopAutoButton.gameObject.SetActive (true);
		SpinButton.interactable = false;
		StopSpinButton.gameObject.SetActive (false);
		m_CanShowStopSpinButton = false;
		m_ButtonsAudio.PlayOneShot (AutoStart);
	}

	/// <summary>
	/// If a win is on display when auto stops, Take, Risk and Spin come back so the player can act
	/// on it.
	/// </summary>
	public void OnStopAutoButtonClick ()
	{
		if (!IsButtonClickEnabled ())
			return;
		
		m_IsAutoSpin = false;
		if (m_IsWonEffectEnabled) {
			AutoButton.gameObject.SetActive (false);
			TakeButton.gameObject.SetActive (true);
			RiskButton.gameObject.SetActive (true);
			SpinButton.interactable = true;
		} else {
			AutoButton.gameObject.SetActive (true);
		}
		StopAutoButton.gameObject.SetActive (false);
		m_ButtonsAudio.PlayOneShot (AutoStop);
	}

	/// <summary>
	/// An open risk panel is closed first, so the take uses the win the risk game left.
	/// </summary>
	public void OnTakeButtonClick ()
	{
		if (!IsButtonClickEnabled ())
			return;

		if (m_IsRiskGameActive)
			OnCloseRiskButtonClick ();

		StopWaitingEfect ();

		TakeButton.gameObject.SetActive (false);
		RiskButton.gameObject.SetActive (false);
		TakeWin ();
		TryShowVideoAds ();
	}

	/// <summary>
	/// Clears the won display so the risk panel is shown alone. This path has no click cooldown
	/// check.
	/// </summary>
	public void OnRiskButtonClick ()
	{
		m_IsRiskGameActive = true;
		StopWaitingEfect ();

		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects ();

		RiskButton.interactable = false;
		m_RiskGame.ShowPanel ();
	}

	/// <summary>
	/// Leaves Risk and Take hidden but interactable, ready for the next win.
	/// </summary>
	public void OnCloseRiskButtonClick ()
	{
		m_ButtonsAudio.PlayOneShot (InfoClose);
		m_IsRiskGameActive = false;

		m_RiskGame.HidePanel ();
		RiskButton.gameObject.SetActive (false);
		RiskButton.interactable = true;
		CloseRiskButton.gameObject.SetActive (false);
		TakeButton.gameObject.SetActive (false);
		TakeButton.interactable = true;
		TryShowVideoAds ();
	}

	/// <summary>
	/// Moves the win into credits. Sound, display update and saving happen only when there was a
	/// win. CheckCredits may then lower the stake or refill credits, and the tournament end is
	/// checked.
	/// </summary>
	private void TakeWin ()
	{
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects ();
		m_Credits += m_WinSum;

		if (m_WinSum > 0 && m_Credits > 0) {
			m_Audio.PlayOneShot (TakeWon);
			CreditsText.text = UserManager.Instance.FormatCredits (m_Credits);
			AddTournamentsScore (m_WinSum);
			m_WinSum = 0;
			WinText.text = UserManager.Instance.FormatCredits (m_WinSum);
			SetTournamentsWin (m_WinSum);
			SavePlayerStates ();
		}

		CheckCredits ();
		CheckTournamentsGame ();
	}

	/// <summary>
	/// Lowers the bet index, then the line count, to the largest values that credits plus the
	/// pending win cover. Example: 30 credits, bets {1, 2, 5} at index 2, 10 lines: 50 &gt; 30, 20
	/// &lt;= 30, so index 1 and 10 lines. If one line at that bet is still unaffordable, credits
	/// reset to 1000, a video ad is shown and the check runs again.
	/// </summary>
	private bool CheckCredits ()
	{
		if (m_IsTournamentActive)
			return true;
		
		bool canSpin = false;
		long credits = m_Credits + m_WinSum;
		for (int i = m_BetLineIndex; i >= 0; --i)
			if (GetBetByIndex (i) * m_ActivePayLinesCount <= credits) {
				m_BetLineIndex = i;
				break;
			}

		for (int i = m_ActivePayLinesCount; i >= 1; --i)
			if (GetBet () * i <= credits) {
				m_ActivePayLinesCount = i;
				canSpin = true;
				break;
			}

		UpdateBetLineControls ();
	
		if (!canSpin) {
			m_Credits = 1000;
			CreditsText.text = UserManager.Instance.FormatCredits (m_Credits);
			if (m_AdsSystem != null)
				m_AdsSystem.ShowVideo ();
			return CheckCredits ();
		}

		return true;
	}

	/// <summary>
	/// Disables every control, then shows the game over menu, or the tournament result with its
	/// score.
	/// </summary>
	public void GameOver ()
	{
		InfoButton.interactable = false;
		AutoButton.gameObject.SetActive (false);
		AutoButton.interactable = false;
		StopAutoButton.gameObject.SetActive (false);
		RiskButton.interactable = false;
		DecBetLineButton.interactable = false;
		IncBetLineButton.interactable = false;
		DecLinesButton.interactable = false;
		IncLinesButton.interactable = false;
		TakeButton.interactable = false;
		SpinButton.interactable = false;
		StopSpinButton.interactable = false;
		m_ButtonsAudio.PlayOneShot (InfoClose);

		if (!m_IsTournamentActive) {
			m_MenuInfo.ShowGameOverMenu ();
		} else {
			m_TournamentGame.GameOver ();
			m_MenuInfo.ShowTournamentOverMenu (m_TournamentGame.GetScore ());
		}
	}

	/// <summary>
	/// Ignored inside the cooldown or outside 1..number of lines. The old lines are hidden and the
	/// first _Count lines shown, so the active lines are always a prefix of m_PayLines.
	/// </summary>
	private void SetActivePayLinesCount (int _Count)
	{
		if (!IsButtonClickEnabled ())
			return;
		
		if (_Count < 1 || _Count > m_PayLines.Length)
			return;

		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects ();

		for (int i = 0; i < m_ActivePayLinesCount; i++)
			m_PayLines [i].HideLine ();

		m_ActivePayLinesCount = _Count;
		for (int i = 0; i < m_ActivePayLinesCount; i++)
			m_PayLines [i].ShowLine (m_MenuInfo.isActiveAndEnabled);

		UpdateBetLineControls ();
		TryUpdateMenuInfo ();
		m_ButtonsAudio.PlayOneShot (Lines);
		SavePlayerStates ();
	}

	/// <summary>
	/// Ignored inside the cooldown or outside BetLineConfig. Clears the won display and saves the
	/// new index.
	/// </summary>
	private void SetBetLineIndex (int _Index)
	{
		if (!IsButtonClickEnabled ())
			return;
		
		if (_Index < 0 || _Index >= BetLineConfig.Length)
			return;
		
		m_BetLineIndex = _Index;
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects ();
		UpdateBetLineControls ();
		TryUpdateMenuInfo ();
		m_ButtonsAudio.PlayOneShot (Bet);
		SavePlayerStates ();
	}

	/// <summary>
	/// Refreshes the stake texts. The +/- buttons work only when idle: no auto, bonus, won display,
	/// risk, moving symbols or pending win. The + buttons also need the higher stake to fit
	/// credits: with bet 2, 9 lines and 19 credits, 10 lines would cost 20, so + lines is off.
	/// </summary>
	private void UpdateBetLineControls ()
	{
		BetText.text = UserManager.Instance.FormatBet (GetBet () * m_ActivePayLinesCount);
		LinesText.text = m_ActivePayLinesCount.ToString ();
		BetLineText.text = UserManager.Instance.FormatBet (GetBet ());

		bool canIncLines = m_ActivePayLinesCount < m_PayLines.Length && GetBet () * (m_ActivePayLinesCount + 1) <= m_Credits;
		bool canIncBetLine = m_BetLineIndex < BetLineConfig.Length - 1 && GetBetByIndex (m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;
		bool canUpdateLines = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

		IncLinesButton.interactable = canUpdateLines && canIncLines;
		IncBetLineButton.interactable = canUpdateLines && canIncBetLine;
		DecLinesButton.interactable = canUpdateLines && m_ActivePayLinesCount > 1;
		DecBetLineButton.interactable = canUpdateLines && m_BetLineIndex > 0;

		for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
			m_PayLines [i].HideLine ();
	}

	/// <summary>
	/// Tournament mode hides the base stake and credit UI and every pay line.
	/// </summary>
	private void SetBaseGameControlsVisible (bool _IsVisible)
	{
		BaseUIPanelImage.gameObject.SetActive (_IsVisible);
		LinesText.gameObject.SetActive (_IsVisible);
		BetText.gameObject.SetActive (_IsVisible);
		BetLineText.gameObject.SetActive (_IsVisible);
		CreditsText.gameObject.SetActive (_IsVisible);
		WinText.gameObject.SetActive (_IsVisible);
		DecBetLineButton.gameObject.SetActive (_IsVisible);
		IncBetLineButton.gameObject.SetActive (_IsVisible);
		DecLinesButton.gameObject.SetActive (_IsVisible);
		IncLinesButton.gameObject.SetActive (_IsVisible);

		if (!_IsVisible) {
			for (int i = 0; i < m_PayLines.Length; i++)
				m_PayLines [i].HideLine ();
		}
	}

	/// <summary>
	/// Updates the pay table only while the info menu is showing.
	/// </summary>
	private void TryUpdateMenuInfo ()
	{
		if (!m_MenuInfo.isActiveAndEnabled)
			return;

		m_MenuInfo.GetPayTableInfo ().UpdatePayInfoControls (GetBet (), m_ActivePayLinesCount);
	}

	/// <summary>
	/// Centres the grid on the origin using integer halves. With 5 reels and 3 rows, cell (0, 0)
	/// maps to (-2 * 1.4, -1 * 1.29) = (-2.8, -1.29).
	/// </summary>
	public override Vector2 CoordToPos (Vector2 _Coord)
	{
		return new Vector2 ((_Coord.x - CSlotMachineBase.ReelsCount / 2) * CellSize.x, (_Coord.y - CSlotMachineBase.SymbolsCount / 2) * CellSize.y);
	}

	/// <summary>
	/// Each call for a row takes the next slot, fanning labels out around the row centre. Counters
	/// 0, 1, 2, 3, 4 give 0, -1, +1, -2, +2 steps of CellSize.y / 5. Counters are reset only in
	/// InitPayLines.
	/// </summary>
	public override float GetLeftLabelPositionYOffset (int _SymbolIndex)
	{
		float offset = CellSize.y / LabelOnSymbol;
		int index = m_LeftLabelPositionYOffsets [_SymbolIndex];
		m_LeftLabelPositionYOffsets [_SymbolIndex] = index + 1;

		if (index % 2 != 0)
			index = -index - 1;
		return index / 2.0f * offset;
	}

	/// <summary>
	/// Same fan-out as the left side, with its own counters.
	/// </summary>
	public override float GetRightLabelPositionYOffset (int _SymbolIndex)
	{
		float offset = CellSize.y / LabelOnSymbol;
		int index = m_RightLabelPositionYOffsets [_SymbolIndex];
		m_RightLabelPositionYOffsets [_SymbolIndex] = index + 1;

		if (index % 2 != 0)
			index = index * -1 - 1;
		return index / 2.0f * offset;
	}

	/// <summary>
	/// Scores the stopped grid. It clears the last won lines, destroying scatter line objects, then
	/// scores each active line and the scatters, adds the amounts to m_WinSum and saves. Last it
	/// decides what comes next: show wins, continue the bonus or auto-spin. Bonus spins triple
	/// every amount.
	/// </summary>
	private void CheckPayLines ()
	{
		long multiplier = IsBonusGameActive () ? 3 : 1;

		m_WonLinesIndex = 0;
		m_IsWonEffectEnabled = false;
		foreach (var WonLine in m_WonLines)
			if (System.Array.IndexOf (m_PayLines, WonLine.m_PayLine) < 0)
				Destroy (WonLine.m_PayLine.gameObject);
		m_WonLines.Clear ();

		// For Common Lines
		for (int lineIndex = 0; lineIndex < m_ActivePayLinesCount; lineIndex++) {
			List<int> wonIndices = new List<int> ();
			List<CSymbolDolphinAndPearlsDeluxe> wonSymbols = new List<CSymbolDolphinAndPearlsDeluxe> ();

			List<int> wonIndicesWild = new List<int> ();
			List<CSymbolDolphinAndPearlsDeluxe> wonSymbolsWild = new List<CSymbolDolphinAndPearlsDeluxe> ();
			Vector2[] cells = PayLinesConfig.GetLineCells (lineIndex);
			int startIndex = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? 0 : cells.Length - 1;
			bool wildExist = false;
			CSymbolDolphinAndPearlsDeluxe curSymbol = m_Symbols [(int)cells [startIndex].x, (int)cells [startIndex].y];
			ESymbolTypeDolphinAndPearlsDeluxe curType = curSymbol.GetSymbolType ();
			ESymbolTypeDolphinAndPearlsDeluxe type = (curType == ESymbolTypeDolphinAndPearlsDeluxe.ST_WILD) ?
                                                     ESymbolTypeDolphinAndPearlsDeluxe.ST_INVALID : curType;
		
			bool isExistTypeSymbol = false;
			wonIndices.Add (startIndex);
			wonSymbols.Add (curSymbol);

			if (curSymbol.GetSymbolType () != ESymbolTypeDolphinAndPearlsDeluxe.ST_WILD)
				isExistTypeSymbol = true;

			if (curType == ESymbolTypeDolphinAndPearlsDeluxe.ST_WILD) {
				wonIndicesWild.Add (startIndex);
				wonSymbolsWild.Add (curSymbol);
				wildExist = true;
			}

			bool isJustStartWild = false;
			ESymbolTypeDolphinAndPearlsDeluxe tempType = ESymbolTypeDolphinAndPearlsDeluxe.ST_WILD;
		
			for (int i = 1; i < cells.Length; i++) {
				int index = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? i : startIndex - i;

				CSymbolDolphinAndPearlsDeluxe nextSymbol = m_Symbols [(int)cells [index].x, (int)cells [index].y];
				ESymbolTypeDolphinAndPearlsDeluxe nextType = nextSymbol.GetSymbolType ();
				// A scatter on either side ends the run, since scatters pay separately below.
				if (nextType == ESymbolTypeDolphinAndPearlsDeluxe.ST_SCATTER ||
                    type == ESymbolTypeDolphinAndPearlsDeluxe.ST_SCATTER)
					break;

				// The run ends at the first symbol that is neither the run's type nor wild.
				if (type != ESymbolTypeDolphinAndPearlsDeluxe.ST_INVALID && type != nextType &&
					nextType != ESymbolTypeDolphinAndPearlsDeluxe.ST_WILD) {
					break;
				}
			
				// curSymbol follows the last non-wild symbol, whose cost and minimum size pay the
				// line.
				if (nextType != ESymbolTypeDolphinAndPearlsDeluxe.ST_WILD) {
					type = nextType;
					curSymbol = nextSymbol;
				} else {
					wildExist = true;
				}
			
				wonIndices.Add (index);
				wonSymbols.Add (nextSymbol);

				if (nextType != ESymbolTypeDolphinAndPearlsDeluxe.ST_WILD)
					isExistTypeSymbol = true;

				// Collects leading wilds while both the previous and the current symbol are wild.
				// For W W A A B, wonIndices holds 0..3 and the wild run holds 0 and 1.
				if (curType == ESymbolTypeDolphinAndPearlsDeluxe.ST_WILD && 
                    nextType == ESymbolTypeDolphinAndPearlsDeluxe.ST_WILD && !isJustStartWild) {
					wonIndicesWild.Add (index);
					wonSymbolsWild.Add (nextSymbol);
				}

				tempType = nextType;
				curType = nextType;
			}

			// Keeps the wild run only if each entry equals its position counted from the start
			// end; otherwise it is emptied.
			for (int q = 0; q < wonIndicesWild.Count; q++) {
				if (wonIndicesWild [q] != (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? q : startIndex - q)) {
					wonIndicesWild.Clear ();
					wonSymbolsWild.Clear ();
				}
			}

			int wonCount = wonIndices.Count;
			int minSize = curSymbol.GetMinSize ();
			int wildCount = wonIndicesWild.Count;
			int reelSize = GetReelsCount ();

			if (wildCount != 0) {
				reelSize = wonSymbolsWild [0].GetMinSize ();
			}

			// Without wilds, reelSize is the reel count and wildCount 0 is below it, so only
			// wonCount < minSize matters. A symbol needing 3 with a run of 2 pays nothing.
			if (wonCount < minSize && wildCount < reelSize)
				continue;

			// Doubles when a wild stood in for a real symbol; an all-wild run pays x1.
			long NormalSymbolMultiplier = wildExist ? 2 : 1;
			if (!isExistTypeSymbol)
				NormalSymbolMultiplier = 1;

			// Example: cost 20 for 3, bet 2, one wild, base game: 20 * 2 * 2 * 1 = 80.
			long winAmount = (long)curSymbol.GetCost (wonCount) * GetBet () * NormalSymbolMultiplier * multiplier;
			long wildWinAmount = 0;

			if (wildCount != 0) {
				wildWinAmount = (long)wonSymbolsWild [0].GetCost (wildCount) * GetBet () * multiplier;
			}

			//Чья больше равная?
			if (winAmount >= wildWinAmount) {
				float showTime = WonEffectTime;
				EWonType wonType = EWonType.WT_BASE;
				AudioClip clip = IconsWonScatter;
				// Clips come from the won lists by symbol type index, with the scatter clips as
				// fallback.
				if (type >= 0 ) {
					clip = IconsWonShort [(int)type];
				}

				if (wonCount > ShortWonEffectIconCount && wonCount < ExtraWonEffectIconCount) {
				// middle won
					showTime = WonEffectTime;
					wonType = EWonType.WT_BASE;
					if (type >= 0 ) {
						clip = IconsWonMiddle [(int)type];
					} else {
						clip = IconsWonScatter;
					}
				} else if (wonCount >= ExtraWonEffectIconCount) {
				// long won
					showTime = ExtraWonEffectTime;
					wonType = EWonType.WT_EXTRA;
					if (type >= 0 ) {
						clip = IconsWonLong [(int)type];
					} else {
						clip = IconsWonScatterLong;
					}
				}

				// Greys the whole grid only before the first won line is added.
				SetGreyscaleIconMode ();
				foreach (CSymbolDolphinAndPearlsDeluxe cur in wonSymbols) {					
					cur.ShowWonEffect (wonType);
				}

				m_WonLines.Add (new CWonLineDolphinAndPearlsDeluxe (winAmount, m_PayLines [lineIndex], wonIndices, wonSymbols, showTime, wonType, m_Audio, clip));
				m_WinSum += winAmount;
			} else {
				SetGreyscaleIconMode ();
				// Wild-run wins use entry 11 of each clip list, chosen by the same count
				// thresholds.
				AudioClip clip = IconsWonShort [11];
				if (wildCount > ShortWonEffectIconCount && wildCount < ExtraWonEffectIconCount) {
					clip = IconsWonMiddle [11];
				} else if (wildCount >= ExtraWonEffectIconCount) {
					clip = IconsWonLong [11];
				}

				foreach (CSymbolDolphinAndPearlsDeluxe cur in wonSymbolsWild)
					cur.ShowWonEffect (EWonType.WT_BASE);

				m_WonLines.Add (new CWonLineDolphinAndPearlsDeluxe (wildWinAmount, m_PayLines [lineIndex], wonIndicesWild, wonSymbolsWild, WonEffectTime, EWonType.WT_BASE, m_Audio, clip));
				m_WinSum += wildWinAmount;
			}
		}

		// For Scatter Line
		List<Vector2> scatterCells = new List<Vector2> ();
		List<CSymbolDolphinAndPearlsDeluxe> scatterSymbols = new List<CSymbolDolphinAndPearlsDeluxe> ();
		List<int> scatterIndices = new List<int> ();
		int scatterCount = 0;
		for (int x = 0; x < CSlotMachineBase.ReelsCount; x++) {
			for (int y = 0; y < CSlotMachineBase.SymbolsCount; y++) {
				CSymbolDolphinAndPearlsDeluxe symbol = m_Symbols [x, y];
				if (symbol.GetSymbolType () == ESymbolTypeDolphinAndPearlsDeluxe.ST_SCATTER) {
					scatterCells.Add (new Vector2 (x, y));
					scatterSymbols.Add (symbol);
					scatterIndices.Add (scatterCount++);
				}
			}
		}

		if (scatterSymbols.Count > 0 && 
	        scatterSymbols [0].GetMinSize () <= scatterCount) {
			SetGreyscaleIconMode ();
			CPayLine scatterLine = CreateScatterLine (scatterCells);
			long winAmount = (long)scatterSymbols [0].GetCost (scatterCount) * GetBet () * m_ActivePayLinesCount * multiplier;
			AudioClip clip = scatterCount >= 3 ? IconsWonScatterLong : IconsWonScatter;

			// Three or more scatters make a WT_SCATTER line, which HideWonEffect later turns into
			// free spins. Take and Risk stay locked until it has been shown.
			if (scatterCount >= 3) {
				m_WonLines.Add (new CWonLineDolphinAndPearlsDeluxe (winAmount, scatterLine, scatterIndices, scatterSymbols, 
				                                                ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, clip));
				//Необходимо, чтобы игрок дождался появления строки выигрыша и только после этого имел возможность нажать кнопки
				TakeButton.interactable = false;
				RiskButton.interactable = false;
			} else {
				m_WonLines.Add (new CWonLineDolphinAndPearlsDeluxe (winAmount, scatterLine, scatterIndices, scatterSymbols, 
				                                                ScatterEffectTime, EWonType.WT_BASE, m_Audio, clip));
				foreach (CSymbolDolphinAndPearlsDeluxe cur in scatterSymbols) {					
					cur.ShowWonEffect (EWonType.WT_BASE);
				}
			}

			m_WinSum += winAmount;
		}

		WinText.text = UserManager.Instance.FormatCredits (m_WinSum);
		SetTournamentsWin (m_WinSum);
		SavePlayerStates ();

		// CheckCredits may lower the stake or refill credits before the next step.
		if (!m_IsTournamentActive && !CheckCredits ())
			return;

		if (m_IsBonusGameActive)
			m_BonusGame.SetWinText (m_WinSum);

		// A spin with no win in a tournament that cannot continue ends in game over here.
		if (m_WonLines.Count == 0 && !CheckTournamentsGame ())
			return;

		if (!m_IsAutoSpin) {
			SpinButton.interactable = true;
			AutoButton.gameObject.SetActive (false);
		}

		if (m_WonLines.Count > 0) {
			if (!m_IsAutoSpin) {
				TakeButton.gameObject.SetActive (true);
				RiskButton.gameObject.SetActive (true);
			}
			m_IsWonEffectShowFirstTime = true;
			ShowAllWonEffects ();
		} else if (m_IsBonusGameActive) {
			float seconds = CheckBonusGameIcon ();
			StartCoroutine (DelayAction (seconds, () => {
				OnBonusEffectFinished ();
			}));
		} else if (m_IsAutoSpin) {
			TakeWin ();
			StartCoroutine (DelayAction (AutoSpinTimeout, () => {
				StartSpin ();
			}));
		}
	}

	/// <summary>
	/// Runs only in grayscale mode and only while no won line is listed, so the grid is greyed once
	/// per check.
	/// </summary>
	private void SetGreyscaleIconMode() {
		if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
			return;
		
		foreach (CSymbolDolphinAndPearlsDeluxe symbol in m_Symbols) {
			if (symbol != null)
				symbol.SetGrayScaleMode ();
		}
	} 

	/// <summary>
	/// Restarts the rotation at the first line and pauses the bonus music while wins show; Update
	/// then times each line.
	/// </summary>
	private void ShowAllWonEffects ()
	{
		m_IsWonEffectEnabled = true;
		m_WonEffectTime = 0;
		m_WonLinesIndex = 0;

		if (m_IsBonusGameActive)
			m_BonusBackAudio.Pause ();
		
		ShowWonEffect ();
	}

	/// <summary>
	/// Stops the sound and resets every line's outlines and labels, every landed symbol's colour
	/// and effect, and every listed won line.
	/// </summary>
	private void HideAllWonEffects ()
	{
		if (m_Audio.isPlaying)
			m_Audio.Stop ();

		foreach (CPayLine line in m_PayLines) {
			line.HideOutLines ();
			line.SetLabelBaseColor ();
		}
		foreach (CSymbolDolphinAndPearlsDeluxe symbol in m_Symbols) {
			if (symbol != null) {
				symbol.SetBaseColor ();
				symbol.HideWonEffect ();
			}
		}
		if (m_WonLines != null) {
			foreach (CWonLineDolphinAndPearlsDeluxe line in m_WonLines) {
				line.HideWonEffect (false);
			}
		}
	}

	/// <summary>
	/// Darkens the board, then shows the current line. Its timeout is the line's own time on the
	/// first pass and WonEffectShowSecondTime later. A scatter line first clears the per-symbol
	/// effects.
	/// </summary>
	private void ShowWonEffect ()
	{
		SetDarkColor ();
		CWonLineDolphinAndPearlsDeluxe line = m_WonLines [m_WonLinesIndex];
		m_EffectTimeout = m_IsWonEffectShowFirstTime ? line.GetShowTime () : WonEffectShowSecondTime;

		if (line.IsScatter ()) {
			foreach (CSymbolDolphinAndPearlsDeluxe symbol in m_Symbols) {
				symbol.HideWonEffect ();
			}
		}
	
		line.ShowWonEffect (m_IsWonEffectShowFirstTime);
	}

	/// <summary>
	/// Hides the current line and shows the next. After the last line: a scatter line leads to free
	/// spins; during a bonus, the bonus continues; in auto mode, the win is taken and a spin
	/// follows; otherwise the list replays. CheckPayLines appends the scatter line last, so only
	/// the final entry is checked.
	/// </summary>
	private void HideWonEffect ()
	{
		m_WonEffectTime = 0;
		bool wasScatter = m_WonLines [m_WonLinesIndex].IsScatter ();

		m_WonLines [m_WonLinesIndex].HideWonEffect (false);
		m_WonLinesIndex++;
		if (m_WonLinesIndex < m_WonLines.Count) {
			ShowWonEffect ();
		} else {
			m_IsWonEffectEnabled = false;
			
			bool showWaitAnimation = m_IsWonEffectShowFirstTime;
			m_IsWonEffectShowFirstTime = false;
			m_WonLinesIndex = 0;
			foreach (CPayLine line in m_PayLines) {
				line.HideOutLines ();
				line.SetLabelBaseColor ();
			}
			if (m_IsBonusGameActive)
				m_BonusBackAudio.Play ();

			if (wasScatter) {
				SetDarkColor ();				

				if (!m_IsBonusGameActive) {
					// A fresh trigger sets 10 spins; a retrigger with 3 left gives 13.
					m_BonusSpinCount = BonusSpinCount;
				} else {
					m_BonusSpinCount += BonusSpinCount;
				}

				m_BonusGame.ShowPanel (m_IsBonusGameActive, false);
				if (m_IsTournamentActive && !m_IsBonusGameActive)
					m_TournamentGame.SetUIVisible (false, true);
				
				m_IsBonusGameActive = true;
				SavePlayerStates ();
			} else if (m_IsBonusGameActive) {
				float seconds = CheckBonusGameIcon ();
				StartCoroutine (DelayAction (seconds, () => {
					OnBonusEffectFinished ();
				}));
			} else if (m_IsAutoSpin) {
				TakeWin ();
				// TakeWin can end auto mode through the tournament game-over path, so the flag is
				// checked again.
				if (!m_IsAutoSpin)
					return;
				StartCoroutine (DelayAction (AutoSpinTimeout, () => {
					StartSpin ();
				}));
			} else {
				ShowAllWonEffects ();
				if (showWaitAnimation)
					PlayWaitingTakeWon ();
			}
		}
	}

	private void SetDarkColor()
	{
		if (m_CheatEffectType == EEffectType.ET_Grayscale) {
			foreach (CSymbolDolphinAndPearlsDeluxe symbol in m_Symbols) {
				symbol.SetDarkColor ();
				}
		}
		foreach (CPayLine line in m_PayLines) {
			line.SetLabelDarkColor ();
		}
	}

	/// <summary>
	/// Shows the panel in finished mode, clears the spins and offers Take/Risk; the panel later
	/// calls OnHidedBonusPanel.
	/// </summary>
	private void FinishBonusGame ()
	{
		m_BonusGame.ShowPanel (m_IsBonusGameActive, true);
		m_BonusSpinCount = 0;
		TakeButton.gameObject.SetActive (true);
		RiskButton.gameObject.SetActive (true);
		AutoButton.gameObject.SetActive (false);
		StopAutoButton.gameObject.SetActive (false);
	}

	/// <summary>
	/// Runs the callback after the delay. WaitForSeconds follows Time.timeScale.
	/// </summary>
	private IEnumerator DelayAction (float _DeltaTime, Action _Callback)
	{
		yield return new WaitForSeconds (_DeltaTime);
		_Callback ();
	}

	/// <summary>
	/// Saves the state and returns the delay to wait before the next bonus step, which is 0.
	/// </summary>
	private float CheckBonusGameIcon()
	{
		SavePlayerStates ();
		return 0.0f;
	}

	/// <summary>
	/// Finishes the bonus after its last spin, otherwise starts the next one.
	/// </summary>
	private void OnBonusEffectFinished()
	{
		if (m_BonusSpinCount <= 0) {
			FinishBonusGame ();
		} else {
			StartSpin ();
		}
	}

	/// <summary>
	/// Enables Take and Risk and restarts the blink loop. The old loop's pending repeat is stopped
	/// so only one chain runs.
	/// </summary>
	private void PlayWaitingTakeWon() {
		TakeButton.interactable = true;
		RiskButton.interactable = true;
		m_IsWaitingEnabled = true;
		if (m_WaitingCoroutine != null) StopCoroutine (m_WaitingCoroutine);
		PlayWaitingEffect ();
	}

	/// <summary>
	/// Schedules four sprite swaps over PlayWaitingEffectTime, at 0, 0.5, 1.0 and 1.5 s. Even steps
	/// highlight Take and odd steps Risk. It then reschedules itself until m_IsWaitingEnabled is
	/// cleared.
	/// </summary>
	private void PlayWaitingEffect()
	{
		if (!m_IsWaitingEnabled)
			return;
		
		float time = 0.0f;
		int count = 4;
		for (int i = 0; i < count; ++i) {
			time = PlayWaitingEffectTime / count * i;
			bool IsTakeEnabled = (i % 2 == 0);
			StartCoroutine (DelayAction (time, () => {
				SetTakeRiskButtonSprite (IsTakeEnabled, !IsTakeEnabled);
			}));
		}
		m_Audio.PlayOneShot (WaitingTakeWon);
		m_WaitingCoroutine = StartCoroutine (DelayAction (PlayWaitingEffectTime, () => {
			PlayWaitingEffect ();
		}));
	}

	/// <summary>
	/// Sprites are reset before the flag is cleared, because SetTakeRiskButtonSprite ignores calls
	/// once it is false; swaps still pending then do nothing.
	/// </summary>
	private void StopWaitingEfect()
	{
		SetTakeRiskButtonSprite (true, true);
		m_IsWaitingEnabled = false;
	}

	private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
	{
		if (!m_IsWaitingEnabled)
			return;

		TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
		RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
	}

	/// <summary>
	/// Outside tournaments, the bonus flags go to ObscuredPrefs and lines, bet, win and credits to
	/// UserManager. In a tournament, only the win and the bonus state go to the tournament game.
	/// </summary>
	public override void SavePlayerStates ()
	{
		if (!m_IsTournamentActive) {
			ObscuredPrefs.SetBool ("IsBonusGameActive", m_IsBonusGameActive);
			ObscuredPrefs.SetInt ("BonusIconType", m_BonusIconType);
			ObscuredPrefs.SetInt ("BonusSpinCount", m_BonusSpinCount);
			ObscuredPrefs.Save ();
			
			UserManager.Instance.SetLinesCount (m_ActivePayLinesCount);
			UserManager.Instance.SetBetIndex (m_BetLineIndex);
			UserManager.Instance.SetWinSum (m_WinSum);
			UserManager.Instance.SaveUserStates (m_Credits);
		} else {
			m_TournamentGame.SavePlayerStates (m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
		}
	}
	
	/// <summary>
	/// The "IsTournamentActive" flag selects the source. Lines always start at
	/// UserManager.Instance.MaxLines. A tournament uses default credits and index 0, since GetBet
	/// returns m_TournamentBet there, and restores its own progress.
	/// </summary>
	private void LoadPlayerStates ()
	{
		m_IsTournamentActive = ObscuredPrefs.GetBool ("IsTournamentActive");
		if (!m_IsTournamentActive) {
			m_Credits = ObscuredPrefs.HasKey ("Credits") ? ObscuredPrefs.GetLong ("Credits") : DefaultCredits;
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = ObscuredPrefs.HasKey ("BetIndex") ? ObscuredPrefs.GetInt ("BetIndex") : DefaultBetIndex;
			m_WinSum = ObscuredPrefs.HasKey ("WinSum") ? ObscuredPrefs.GetInt ("WinSum") : 0;
			m_IsBonusGameActive = ObscuredPrefs.HasKey ("IsBonusGameActive") ? ObscuredPrefs.GetBool ("IsBonusGameActive") : false;
			m_BonusIconType = ObscuredPrefs.HasKey ("BonusIconType") ? ObscuredPrefs.GetInt ("BonusIconType") : -1;
			m_BonusSpinCount = ObscuredPrefs.HasKey ("BonusSpinCount") ? ObscuredPrefs.GetInt ("BonusSpinCount") : 0;
		} else {
			CCurrentTournamentData data = UserManager.Instance.GetCurrentTournament ();
			m_Credits = DefaultCredits;
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = 0;
			m_TournamentBet = data.m_Bet;
			m_WinSum = data.m_WinSum;
			m_IsBonusGameActive = data.m_IsBonusGameActive;
			m_BonusIconType = data.m_BonusIconType;
			m_BonusSpinCount = data.m_BonusSpinCount;
			m_TournamentGame.LoadPlayerStates (data.m_ID, data.m_Score, data.m_SpinCount, data.m_TimeLeft);
		}
	}

	/// <summary>
	/// Shows a video ad once, only after a finished bonus, on Take or on closing the risk panel.
	/// </summary>
	private void TryShowVideoAds ()
	{
		if (!m_WasBonusGamePlaing)
			return;
		m_WasBonusGamePlaing = false;

		if (m_AdsSystem != null)
			m_AdsSystem.ShowVideo ();
	}

	/// <summary>
	/// An accepted click uses up the cooldown, so the next click within ButtonDisabledTime is
	/// refused.
	/// </summary>
	private bool IsButtonClickEnabled ()
	{
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
			return false;

		m_ButtonDisabledTimeout = 0;
		return true;
	}

	private void SetTournamentsWin (long _Win)
	{
		if (!m_IsTournamentActive)
			return;

		m_TournamentGame.SetWin (_Win);
	}

	private void AddTournamentsScore (long _Score)
	{
		if (!m_IsTournamentActive)
			return;

		m_TournamentGame.AddScore (_Score);
	}

	/// <summary>
	/// Ends the tournament when it cannot continue; during a bonus this is put off. Returns false
	/// only when the game is over.
	/// </summary>
	private bool CheckTournamentsGame ()
	{
		if (m_IsTournamentActive && !m_IsBonusGameActive && !m_TournamentGame.CanContinueGame ()) {
			m_IsAutoSpin = false;
			GameOver ();
			return false;
		}

		return true;
	}

	/// <summary>
	/// The time-up is ignored while won lines remain listed, symbols are moving or a bonus runs;
	/// otherwise the end check runs.
	/// </summary>
	public override void OnTournamentTimeFinushed ()
	{
		if (m_WonLinesIndex < m_WonLines.Count || m_SpinedSymbolsCount > 0 || m_IsBonusGameActive)
			return;

		CheckTournamentsGame ();
	}
}
