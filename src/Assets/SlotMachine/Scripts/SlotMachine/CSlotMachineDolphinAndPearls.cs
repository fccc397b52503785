/// <summary>
/// Основной класс игрового процесса.
/// </summary>
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Unity adds an AudioSource to the object if it lacks one; Start reads that component into
/// m_Audio, which plays reel, win, risk and waiting sounds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineDolphinAndPearls : CSlotMachineBase
{
	/// <summary>
	/// Width and height of one reel cell in world units; CoordToPos multiplies grid coordinates by
	/// it, and the label offset methods divide its height by LabelOnSymbol.
	/// </summary>
	static public Vector2 CellSize = new Vector2(1.38f, 1.29f);
	/// <summary>
	/// Number of label steps per cell height; with a height of 1.29 and 5 steps, each label offset
	/// step is 0.258 units.
	/// </summary>
	static public int LabelOnSymbol = 5;

	public ECheckPayLinesType CheckType;
	public long DefaultCredits = 1000;
	public float SpinSpeed = 0.5f;
	public float SpinTime = 2.0f;
	public float ScatterSpinSpeed = 0.7f;
	public float ScatterSpinTime = 1.5f;
	public int DefaultBetIndex = 0;
	/// <summary>
	/// Start overwrites RandMin, RandMax and ChanceGetScatterInBonusGame with values from
	/// UserManager, so these inspector values only matter until then. Random.Range with ints
	/// excludes the maximum, so the defaults give spin offsets from -5 to 4.
	/// </summary>
	public int RandMin = -5;
	public int RandMax = 5;
	/// <summary>
	/// Percent chance per reel that a bonus spin keeps its random offset unchanged; StartSpin rolls
	/// 0..99, and any roll at or above this value makes the reel pick an offset without a scatter.
	/// With 2, that happens on 98 of 100 rolls.
	/// </summary>
	public int ChanceGetScatterInBonusGame = 2;
	public float ReelDelayTime = 0.4f;
	public float ShowStopSpinButtonTimeOut = 1.6f;
	public int BonusSpinCount = 10;
	public float BonusSetingIconTimeout = 0.25f;
	public float BonusPlayEffectTimeout = 0.3f;
	public float AutoSpinTimeout = 0.5f;
	public float ExitTimeout = 1.0f;
	/// <summary>
	/// InitReels reads the first ReelsCount entries of both arrays, so each array needs at least
	/// that many reels.
	/// </summary>
	public CReelDolphinAndPearls[] BaseReel;
	public CReelDolphinAndPearls[] BonusReel;
	public CPayLine PayLineBase;
	public CPayLineConfig PayLinesConfig;
	public CMenuInfo m_MenuInfo;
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
	public int[] BetLineConfig;
	public CBonusGameDolphinAndPearls m_BonusGame;
	public CRiskGameDolphinAndPearls m_RiskGame;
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
	public CAdsSystem m_AdsSystem;
	public GameObject DebugPanel;
	/// <summary>
	/// Points at either m_Reels_Base or m_Reels_Bonus; SetCurrentReel switches it, and spinning,
	/// stopping and the scatter extension all go through it.
	/// </summary>
	private CReelDolphinAndPearls[] m_Reels;
	private CReelDolphinAndPearls[] m_Reels_Base;
	private CReelDolphinAndPearls[] m_Reels_Bonus;
	private CPayLine[] m_PayLines;
	/// <summary>
	/// Visible grid indexed [reel, row]; entries stay null until OnSymbolFinished records the
	/// symbol that settled there, which is why the effect loops check for null.
	/// </summary>
	private CSymbolDolphinAndPearls[,] m_Symbols;
	/// <summary>
	/// Countdown of symbols still moving: StartSpin sums what each reel's StartSpin returns,
	/// OnSymbolStopped decrements it, and reaching zero triggers payline evaluation.
	/// UpdateBetLineControls also treats a positive value as "spin in progress".
	/// </summary>
	private int m_SpinedSymbolsCount;
	/// <summary>
	/// Per-reel count of visible rows already settled in this spin; a reel is complete when its
	/// count equals SymbolsCount.
	/// </summary>
	private int[] m_SpinedReels;
	/// <summary>
	/// On the first pass through the won lines each line is shown for its own show time; later
	/// passes use WonEffectShowSecondTime.
	/// </summary>
	private bool m_IsWonEffectShowFirstTime = true;
	/// <summary>
	/// Per-row counters consumed by GetLeftLabelPositionYOffset; each call advances the counter so
	/// successive labels on the same row get different offsets.
	/// </summary>
	private int[] m_LeftLabelPositionYOffsets;
	private int[] m_RightLabelPositionYOffsets;
	private List<CWonLineDolphinAndPearls> m_WonLines;
	private int m_WonLinesIndex;
	private bool m_IsWonEffectEnabled;
	/// <summary>
	/// Seconds since the last accepted click; IsButtonClickEnabled rejects clicks until it reaches
	/// ButtonDisabledTime and then resets it to zero.
	/// </summary>
	private float m_ButtonDisabledTimeout;
	float ButtonDisabledTime = 0.3f;
	/// <summary>
	/// Time the current won line has been shown; Update calls HideWonEffect once it passes
	/// m_EffectTimeout.
	/// </summary>
	private float m_WonEffectTime;
	float WonEffectShowSecondTime = 1.0f;
	float WonEffectTime = 2.0f;
	float ExtraWonEffectTime = 4.0f;
	float ScatterEffectTime = 6.0f;
	float PlayWaitingEffectTime = 2.0f;
	private float m_EffectTimeout;
	private bool m_CanShowStopSpinButton;
	private float m_ShowStopSpinButtonTime;
	private bool m_IsAutoSpin;
	private bool m_WasBonusGamePlaing;
	ObscuredLong m_Credits = 0;
	ObscuredInt m_BetLineIndex = 0;
	ObscuredInt m_ActivePayLinesCount = 0;
	ObscuredLong  m_WinSum = 0;
	ObscuredBool m_IsBonusGameActive = false;
	/// <summary>
	/// -1 is the value LoadPlayerStates also uses when no bonus icon type is saved.
	/// </summary>
	ObscuredInt m_BonusIconType = -1;
	ObscuredInt m_BonusSpinCount = 0;
	private bool m_IsRiskGameActive = false;
	/// <summary>
	/// Scatter symbols settled so far in the current spin, counted per symbol, not per reel.
	/// </summary>
	private int m_ScatterCount = 0;
	/// <summary>
	/// Allows the one-time slow-down of the remaining reels after two scatters; cleared once that
	/// extension starts or when the player stops the spin.
	/// </summary>
	private bool m_CanContinueSpin;
	/// <summary>
	/// While true, the Take and Risk buttons blink and the waiting sound repeats;
	/// m_WaitingCoroutine holds the pending repeat so it can be cancelled.
	/// </summary>
	private bool m_IsWaitingEnabled;
	private Coroutine m_WaitingCoroutine;
	/// <summary>
	/// Won lines longer than 2 and shorter than 5 symbols use the middle win clips; lines of 5 or
	/// more use the long clips and the extra show time.
	/// </summary>
	private int ShortWonEffectIconCount = 2;
	private int ExtraWonEffectIconCount = 5;
	private AudioSource m_Audio;
	private AudioSource m_BonusBackAudio;
	/// <summary>
	/// Selects how non-winning symbols are dimmed: in greyscale mode SetGreyscaleIconMode greys the
	/// grid, and only in darkening mode does SetDarkColor darken the symbols.
	/// </summary>
	EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;
	[HideInInspector]public AudioSource m_ButtonsAudio;
	public ObscuredBool m_IsTournamentActive = false;
	public CTournamentGame m_TournamentGame;
	/// <summary>
	/// In tournament mode GetBetByIndex returns this fixed bet whatever the index; LoadPlayerStates
	/// sets it from the tournament data.
	/// </summary>
	private int m_TournamentBet = 10;
	#region UnityMonoBehaviour
	//------------------------------------------------------------------------
	void Start()
	{
		if (m_AdsSystem != null)
			m_AdsSystem.ShowBanners();

		// Keeps the screen from dimming during play.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		QualitySettings.vSyncCount = 0;
		// A low frame rate with vsync off is used while loading; Init finishes by turning vsync on
		// and asking for 40 frames per second.
		Application.targetFrameRate = 10;
		// GameObject.Find looks the cameras up by name, so renaming any of these four objects
		// makes GetComponent run on null and throw.
		GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;
		m_Audio = (AudioSource)GetComponent("AudioSource");
		m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
		m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();
		// Spin randomness and bonus scatter chance come from UserManager, so they are shared
		// settings rather than per-scene inspector values.
		RandMin = UserManager.Instance.SlotSpinRandMin;
		RandMax = UserManager.Instance.SlotSpinRandMax;
		ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;
		// The crypto key has to be set before LoadPlayerStates reads ObscuredPrefs, otherwise
		// stored values would be read with a different key.
		ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
		// Loading must come before Init, because Init decides whether to resume a bonus game and
		// which reel set to show from the loaded flags.
		LoadPlayerStates();
		Init();
	}

	//------------------------------------------------------------------------
	void Init()
	{
		// Paylines are created first because SetBaseGameControlsVisible and UpdateBetLineControls
		// below iterate m_PayLines; InitReels already selects the reel set from the loaded bonus
		// flag.
		InitPayLines();
		InitReels();
		InitSymbols();
		m_BonusGame.Init(this);
		m_RiskGame.Init(this);
		m_TournamentGame.Init(this);
		m_MenuInfo.Init(this);
		SetBaseGameControlsVisible(!m_IsTournamentActive);
		// Resumes a saved bonus game: with spins left it reloads the bonus panel and spins at once
		// (StartSpin takes one of the remaining spins); with none left the flag is cleared and the
		// base reels are shown again.
		if (m_IsBonusGameActive)
		{
			if (m_BonusSpinCount > 0)
			{
				m_BonusGame.LoadGame();
				StartSpin();
			}
			else
			{
				m_IsBonusGameActive = false;
				SetCurrentReel(false);
			}
		}

		if (m_IsTournamentActive)
			m_TournamentGame.StartGame();

		// A win left uncollected outside a bonus is credited on load; for example saved credits
		// 800 and win 200 become 1000 credits and win 0.
		if (!m_IsBonusGameActive && m_WinSum > 0)
		{
			m_Credits += m_WinSum;
			AddTournamentsScore(m_WinSum);
			m_WinSum = 0;
		}

		WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
		CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
		BetText.text = UserManager.Instance.FormatBet(GetBet() * m_ActivePayLinesCount);
		BetLineText.text = UserManager.Instance.FormatBet(GetBet());
		UpdateBetLineControls();
		// Created after the possible StartSpin on the resumed-bonus path; HideAllWonEffects checks
		// m_WonLines for null because of that order.
		m_WonLines = new List<CWonLineDolphinAndPearls>();
		m_IsAutoSpin = false;
		m_ScatterCount = 0;
		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 40;
	}

	//------------------------------------------------------------------------
	void Update()
	{
		// Advances the click debounce timer until it reaches the threshold.
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
			m_ButtonDisabledTimeout += Time.deltaTime;

		// After a manual spin starts, the Stop button appears only once ShowStopSpinButtonTimeOut
		// seconds have passed, and only once per spin.
		if (m_CanShowStopSpinButton)
		{
			m_ShowStopSpinButtonTime += Time.deltaTime;
			if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
			{
				StopSpinButton.gameObject.SetActive(true);
				m_ShowStopSpinButtonTime = 0;
				m_CanShowStopSpinButton = false;
			}
		}
			
		// Drives the won-line cycle: each line stays up for m_EffectTimeout seconds, then
		// HideWonEffect moves to the next line or ends the pass.
		if (m_IsWonEffectEnabled)
		{
			m_WonEffectTime += Time.deltaTime;
			if (m_WonEffectTime > m_EffectTimeout)
				HideWonEffect();
		}
	}
	#endregion

	#region PublicMethod
	//------------------------------------------------------------------------
	public void StartSpin()
	{
		// Resets per-spin state: scatter count, the scatter extension permit and any won-line
		// display left from the previous result.
		m_ScatterCount = 0;
		m_CanContinueSpin = true;
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		// Bonus spins cost nothing and use up one remaining spin; tournament spins are handled by
		// the tournament game; a base spin deducts bet times active lines, for example 5 per line
		// on 10 lines costs 50 credits.
		if (m_IsBonusGameActive)
		{
			m_BonusSpinCount--;
			m_BonusGame.SetSpinCountText(m_BonusSpinCount);
		}
		else if (m_IsTournamentActive)
		{
			m_TournamentGame.Spin();
		}
		else
		{
			m_Credits -= (GetBet() * m_ActivePayLinesCount);
			CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
			m_WasBonusGamePlaing = false;
		}
		SpinButton.interactable = false;

		// The delayed Stop button and the Auto button are offered only on manual base-game spins.
		if (!m_IsAutoSpin && !m_IsBonusGameActive)
		{
			m_CanShowStopSpinButton = true;
			m_ShowStopSpinButtonTime=0;
			AutoButton.gameObject.SetActive(true);
		}
		
		m_SpinedSymbolsCount = 0;
		int ReelCount = m_Reels.Length;
		for (int i = 0; i < ReelCount; ++i)
		{
			// For right-to-left checking, i = 0 maps to the last reel, so reels start in checking
			// order; with 5 reels the last reel starts at once and reel 0 after 4 × 0.4 = 1.6
			// seconds.
			int reelIndex = (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? i : ReelCount - 1 - i);
			int spinOffset = UnityEngine.Random.Range(RandMin, RandMax);
			// In bonus games the random offset is replaced by one that avoids a scatter unless the
			// 0..99 roll falls below ChanceGetScatterInBonusGame.
			if (m_IsBonusGameActive && (UnityEngine.Random.Range(0,100) >= ChanceGetScatterInBonusGame))
				spinOffset = m_Reels[reelIndex].GetSpinOffsetWithoutScatter(spinOffset);

			// Each reel reports how many symbols it will stop; the sum becomes the countdown that
			// OnSymbolStopped decrements.
			m_SpinedSymbolsCount += m_Reels[reelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, spinOffset);
			m_SpinedReels[i] = 0;
		}
		UpdateBetLineControls();
		// Saved right after the bet is deducted so the lowered credits and bonus spin count
		// persist even if the spin is interrupted.
		SavePlayerStates();
		if (!m_IsBonusGameActive)
			m_Audio.PlayOneShot(ReelSpin);
	}

	//------------------------------------------------------------------------
	public void StopSpin()
	{
		// Clearing m_CanContinueSpin before stopping the reels prevents OnSymbolFinished from
		// starting the scatter extension on reels that are being forced to stop.
		m_Audio.Stop();
		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton = false;
		m_CanContinueSpin = false;
		foreach (CReelDolphinAndPearls reel in m_Reels)
			reel.StopSpin();
	}

	//------------------------------------------------------------------------
	public float GetSpinSpeed()
	{
		return SpinSpeed;
	}

	//------------------------------------------------------------------------
	public Vector2 GetCellSize()
	{
		return CellSize;
	}

	//------------------------------------------------------------------------
	public int GetReelsCount()
	{
		return ReelsCount;
	}

	//------------------------------------------------------------------------
	public long GetWinSum()
	{
		return m_WinSum;
	}

	//------------------------------------------------------------------------
	public int GetBet()
	{
		return GetBetByIndex(m_BetLineIndex);
	}

	//------------------------------------------------------------------------
	public int GetBetByIndex(int BetIndex)
	{
		// Outside tournaments the index reads BetLineConfig directly, so an out-of-range index
		// throws; callers bound the index first.
		if (!m_IsTournamentActive)
			return BetLineConfig[BetIndex];		

		return m_TournamentBet;
	}

	//------------------------------------------------------------------------
	public override bool IsBonusGameActive()
	{
		return m_IsBonusGameActive;
	}

	//------------------------------------------------------------------------
	public void SetBonusIconType(ESymbolTypeDolphinAndPearls _BonusType)
	{
		m_BonusIconType = (int)_BonusType;
	}

	//------------------------------------------------------------------------
	public ESymbolTypeDolphinAndPearls GetBonusIconType()
	{
		// The bonus icon type is stored as an obscured int and converted back to the enum here.
		return (ESymbolTypeDolphinAndPearls)(int)m_BonusIconType;
	}

	//------------------------------------------------------------------------
	public int GetBonusSpinCount()
	{
		return m_BonusSpinCount;
	}
	#endregion

	#region PrivateMethod
	//------------------------------------------------------------------------
	void InitReels()
	{
		m_Reels_Base = new CReelDolphinAndPearls[ReelsCount];
		m_Reels_Bonus = new CReelDolphinAndPearls[ReelsCount];
		m_SpinedReels = new int[ReelsCount];
		
		for (int i = 0; i < ReelsCount; i++)
		{
			CReelDolphinAndPearls reel = BaseReel[i];
			reel.Init(this, i);
			reel.GetComponent<Transform>().SetParent(this.transform);
			// Each reel starts at a random position in [RandMin, RandMax) so the first screen
			// differs between sessions.
			reel.MoveOn(UnityEngine.Random.Range(RandMin,RandMax));
			m_Reels_Base[i] = reel;

		}

		for (int i = 0; i < ReelsCount; i++)
		{
			CReelDolphinAndPearls reel = BonusReel[i];
			reel.Init(this, i);
			reel.GetComponent<Transform>().SetParent(this.transform);
			reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
			m_Reels_Bonus[i] = reel;

		}

		// Shows the bonus reels if the loaded state says a bonus game was in progress, otherwise
		// the base reels.
		SetCurrentReel(m_IsBonusGameActive);
	}

	//------------------------------------------------------------------------
	public void SetCurrentReel(bool IsBonusGameActive)
	{
		// Switching reel sets changes which reels spin and stop, and toggles the visibility of
		// every symbol on both sets.
		if (!IsBonusGameActive)
		{
			Debug.Log("SET BASE REELS");
			m_Reels = m_Reels_Base;
			SetVisibleStatusReel(m_Reels_Base,true);
			SetVisibleStatusReel(m_Reels_Bonus,false);
		}
		else
		{
			Debug.Log("SET BONUS REELS");
			m_Reels = m_Reels_Bonus;
			SetVisibleStatusReel(m_Reels_Base,false);
			SetVisibleStatusReel(m_Reels_Bonus, true);
		}

	}

	//------------------------------------------------------------------------
	void SetVisibleStatusReel(CReelDolphinAndPearls[] ReelList ,bool IsVisible)
	{
		foreach (CReelDolphinAndPearls reel in ReelList)
		{
			foreach (CSymbolDolphinAndPearls symbol in reel.m_Symbols)
			{
				symbol.gameObject.SetActive(IsVisible);
			}

		}


	}
	//------------------------------------------------------------------------
	void InitPayLines()
	{
		// Per-row label offset counters start at zero; they are read and advanced by the label
		// offset methods.
		m_LeftLabelPositionYOffsets = new int[SymbolsCount];
		m_RightLabelPositionYOffsets = new int[SymbolsCount];
		for (int i = 0; i < SymbolsCount; ++i)
		{
			m_LeftLabelPositionYOffsets[i] = 0;
			m_RightLabelPositionYOffsets[i] = 0;
		}

		int PayLinesCount = PayLinesConfig.GetLinesCount();
		m_PayLines = new CPayLine[PayLinesCount];
		for (int i = 0; i < PayLinesCount; ++i)
		{
			// Each payline is a clone of PayLineBase with its color and cells from the config,
			// parented to the machine; the array index is the line number used by CheckPayLines
			// and the line count controls.
			CPayLine payLine = GameObject.Instantiate(PayLineBase);
			Color color = PayLinesConfig.GetLineColor(i);
			Vector2[] cells = PayLinesConfig.GetLineCells(i);
			payLine.Init(this, i, PayLinesCount, color, cells, false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
			payLine.GetComponent<Transform>().SetParent(this.transform);
			m_PayLines[i] = payLine;
		}
	}

	//------------------------------------------------------------------------
	CPayLine CreateScatterLine(List<Vector2> _Cells)
	{
		// Scatter lines are created per win from the actual scatter cells and are not stored in
		// m_PayLines; CheckPayLines destroys such lines at the start of the next evaluation by
		// finding won lines whose payline is not in that array.
		CPayLine payLine = GameObject.Instantiate(PayLineBase);
		payLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
		payLine.GetComponent<Transform>().SetParent(this.transform);

		return payLine;
	}

	//------------------------------------------------------------------------
	void InitSymbols()
	{
		// Only allocates the grid; cells are filled as symbols settle.
		m_Symbols = new CSymbolDolphinAndPearls[ReelsCount, SymbolsCount];
	}

	//------------------------------------------------------------------------
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolDolphinAndPearls _Symbol)
	{
		// Symbols outside the visible rows are ignored.
		if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
			return;

		m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
		++m_SpinedReels[_ReelIndex];
		if (_Symbol.GetSymbolType() == ESymbolTypeDolphinAndPearls.ST_SCATTER)
			++m_ScatterCount;

		// This local count shadows the inherited ReelsCount and uses the active reel set's length.
		int ReelsCount = m_Reels.Length;
		// The scatter sound and extension logic run once per reel, when its last visible row
		// settles.
		if (m_SpinedReels[_ReelIndex] == SymbolsCount)
		{
			bool IsScatter = false;
			for (int i = 0; i < SymbolsCount; ++i)
			{
				if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeDolphinAndPearls.ST_SCATTER)
				{
					IsScatter = true;
					break;
				}
			}
		
			// The scatter sound plays only while three scatters are still reachable: scatters so
			// far plus reels after this one. For example, with 5 reels, reel 2 finishing with a
			// scatter and a count of 1 gives 1 + 5 − 2 − 1 = 3, so Scatters[0] plays.
			bool IsScatterShow = (IsScatter && (m_ScatterCount + ReelsCount - _ReelIndex - 1 >= 3));
			// Scatters is indexed by the current scatter count minus one, so it needs a clip for
			// each scatter count that can occur.
			AudioClip clip = (IsScatterShow ? Scatters[m_ScatterCount - 1] : ReelStop);
			m_Audio.PlayOneShot(clip);

			if (m_CanContinueSpin)
			{
				// Two scatters with reels still to the right extend each later reel by a growing
				// time; if reel 1 completes on 5 reels, reels 2, 3 and 4 get 1.5, 2.25 and 3.0
				// seconds at ScatterSpinSpeed. The bonus spin sound starts after the scatter clip
				// ends.
				if ((m_ScatterCount >= 2) && (_ReelIndex < ReelsCount - 1))
				{
					StartCoroutine(DelayAction(clip.length, () =>
					{
						m_Audio.Stop();
						m_Audio.PlayOneShot(ReelSpinBonus);
					}));

					float deltaTime = ScatterSpinTime;
					for (int i = _ReelIndex; i < ReelsCount - 1; i++)
					{
						m_Reels[i + 1].ContinueSpin(deltaTime, ScatterSpinSpeed);
						deltaTime += ScatterSpinTime / 2;
					}

					// The extension happens at most once per spin.
					m_CanContinueSpin = false;
				}
			}
		}
	}

	//------------------------------------------------------------------------
	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolDolphinAndPearls _Symbol)
	{
		// Results are evaluated only when the last moving symbol stops.
		--m_SpinedSymbolsCount;
		if (m_SpinedSymbolsCount > 0)
			return;

		m_Audio.Stop();
		// Waits for the stop sound to finish before paying out and hiding the Stop button.
		StartCoroutine(DelayAction(ReelStop.length, () =>
			{
				CheckPayLines();
				StopSpinButton.gameObject.SetActive(false);
				m_CanShowStopSpinButton = false;
			}));

	}

	//------------------------------------------------------------------------
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		bool IsBonusGameActive = _IsBonusGameActive;
		// The bonus stays active unless the panel reports it finished; the state is saved before
		// anything else happens.
		m_IsBonusGameActive = !_IsBonusGameFinished;
		SavePlayerStates();

		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		m_IsAutoSpin = false;
		// On finish, the win waits to be taken or risked, the blinking prompt starts, and the flag
		// is set so a video ad may show after the player takes or closes risk. Otherwise the next
		// spin starts, after a zero-second delay while the bonus continues.
		if (_IsBonusGameFinished)
		{
			m_WasBonusGamePlaing = true;
			SetBonusIconType(ESymbolTypeDolphinAndPearls.ST_INVALID);
			PlayWaitingTakeWon();
		}
		else if (IsBonusGameActive)
		{
			float deltaTime = CheckBonusGameIcon();
			StartCoroutine(DelayAction(deltaTime, () =>
			{
				StartSpin();
			}));
		}
		else
		{
			StartSpin();
		}
	}

	//------------------------------------------------------------------------
	public void OnRiskGameCardSelected()
	{
		// Take and Risk stay disabled while a risk card is being resolved.
		TakeButton.interactable = false;
		RiskButton.interactable = false;
	}

	//------------------------------------------------------------------------
	public void OnRiskGameFinished(ERiskResult _Result)
	{
		RiskButton.interactable = true;
		// A loss clears the win and replaces Risk with the close button; a dead heat re-enables
		// Take and keeps the win unchanged; a win doubles it, for example 150 becomes 300.
		if (_Result == ERiskResult.RR_Lost)
		{
			TakeButton.interactable = false;
			RiskButton.gameObject.SetActive(false);
			CloseRiskButton.gameObject.SetActive(true);
			m_WinSum = 0;
			WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
			SetTournamentsWin(m_WinSum);
			SavePlayerStates();
			m_Audio.PlayOneShot(RiskLost);
		}
		else
		{
			TakeButton.interactable = true;
			PlayWaitingTakeWon();
			if (_Result == ERiskResult.RR_DeadHeat)
				return;

			m_WinSum *= 2;
			WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
			SetTournamentsWin(m_WinSum);
			SavePlayerStates();
			m_Audio.PlayOneShot(RiskWon);
		}
	}

	//------------------------------------------------------------------------
	public void OnRiskGameHided()
	{
		// After the risk panel closes, bet and lines are refitted to the credits and the
		// tournament end condition is rechecked.
		CheckCredits();
		CheckTournamentsGame();
	}

	//------------------------------------------------------------------------
	public override void ExitToLobby()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		// The scene change waits ExitTimeout so the close sound can play; banners are shut down
		// before leaving.
		StartCoroutine(DelayAction(ExitTimeout, () =>
		{
			if (m_AdsSystem != null)
				m_AdsSystem.Shutdown();

			SceneManager.LoadScene("Lobby");
		}));
	}

	//------------------------------------------------------------------------
	public override void ExitToFreeCredits()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () =>
		{
			if (m_AdsSystem != null)
				m_AdsSystem.Shutdown();

			// Records this slot scene as the one to return to from the free credits scene.
			UserManager.Instance.SetPreviorsScene("Slot1");
			SceneManager.LoadScene("FreeCredits");
		}));
	}

	//------------------------------------------------------------------------
	public override void ExitToTournaments()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () =>
		{
			if (m_AdsSystem != null)
				m_AdsSystem.Shutdown();

			SceneManager.LoadScene("TournamentsMenu");
		}));
	}

	//------------------------------------------------------------------------
	public void IncActivePayLines()
	{
		// Range checks and the click debounce happen in SetActivePayLinesCount and
		// SetBetLineIndex.
		SetActivePayLinesCount(m_ActivePayLinesCount + 1);
	}

	//------------------------------------------------------------------------
	public void DecActivePayLines()
	{
		SetActivePayLinesCount(m_ActivePayLinesCount - 1);
	}

	//------------------------------------------------------------------------
	public void IncBetLine()
	{
		SetBetLineIndex(m_BetLineIndex + 1);
	}

	//------------------------------------------------------------------------
	public void DecBetLine()
	{
		SetBetLineIndex(m_BetLineIndex - 1);
	}

	//------------------------------------------------------------------------
	public void OnCheatBonusButtonClick()
	{
		// Grants 5 bonus spins directly; the panel is shown with the old flag so it can tell a new
		// bonus from a continued one, and tournament UI is hidden only when a bonus starts fresh.
		m_BonusSpinCount = 5;
		m_BonusGame.ShowPanel(m_IsBonusGameActive);
		if (m_IsTournamentActive && !m_IsBonusGameActive)
			m_TournamentGame.SetUIVisible(false, true);

		m_IsBonusGameActive = true;
	}

	//------------------------------------------------------------------------
	public void OnCheatSwitchEffectButtonClick()
	{
		// Toggles the debug panel.
		DebugPanel.SetActive(!DebugPanel.activeSelf);
	}

	//------------------------------------------------------------------------
	public void OnInfoButtonClick()
	{
		if (!IsButtonClickEnabled())
			return;

		// Won effects are stopped before the info menu opens, and the pay table is refreshed with
		// the current bet and line count.
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		m_MenuInfo.ShowInfoMenu();
		TryUpdateMenuInfo();
		m_ButtonsAudio.PlayOneShot(InfoClose);
	}

	//------------------------------------------------------------------------
	public void OnAutoButtonClick()
	{
		if (!IsButtonClickEnabled())
			return;

		// Auto mode takes effect when the current result is evaluated: CheckPayLines and
		// HideWonEffect see m_IsAutoSpin, take the win and schedule the next spin.
		m_IsAutoSpin = true;
		AutoButton.gameObject.SetActive(false);
		StopAutoButton.gameObject.SetActive(true);
		SpinButton.interactable = false;
		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton = false;

		m_ButtonsAudio.PlayOneShot(AutoStart);
	}

	//------------------------------------------------------------------------
	public void OnStopAutoButtonClick()
	{
		if (!IsButtonClickEnabled())
			return;

		m_IsAutoSpin = false;
		// If a win is being displayed, the auto branch that would have collected it no longer
		// runs, so Take, Risk and Spin are handed back to the player.
		if (m_IsWonEffectEnabled)
		{
			AutoButton.gameObject.SetActive(false);
			TakeButton.gameObject.SetActive(true);
			RiskButton.gameObject.SetActive(true);
			SpinButton.interactable = true;
		}
		else
		{
			AutoButton.gameObject.SetActive(true);
		}
		StopAutoButton.gameObject.SetActive(false);

		m_ButtonsAudio.PlayOneShot(AutoStop);
	}

	//------------------------------------------------------------------------
	public void OnTakeButtonClick()
	{
		if (!IsButtonClickEnabled())
			return;

		// An open risk game is closed first so its panel and button state are reset before the win
		// is collected.
		if(m_IsRiskGameActive)
			OnCloseRiskButtonClick();

		StopWaitingEfect();
		TakeButton.gameObject.SetActive(false);
		RiskButton.gameObject.SetActive(false);
		TakeWin();
		TryShowVideoAds();
	}

	//------------------------------------------------------------------------
	public void OnRiskButtonClick()
	{
		// Risk is entered directly from the win display; the blinking prompt and won effects stop
		// so the risk panel has the screen.
		m_IsRiskGameActive = true;
		StopWaitingEfect();
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		RiskButton.interactable = false;
		m_RiskGame.ShowPanel();
	}

	//------------------------------------------------------------------------
	public void OnCloseRiskButtonClick()
	{
		// Restores Take and Risk to interactable but hidden, ready for the next win.
		m_ButtonsAudio.PlayOneShot(InfoClose);
		m_IsRiskGameActive = false;
		m_RiskGame.HidePanel();
		RiskButton.gameObject.SetActive(false);
		RiskButton.interactable = true;
		CloseRiskButton.gameObject.SetActive(false);
		TakeButton.gameObject.SetActive(false);
		TakeButton.interactable = true;
		TryShowVideoAds();
	}
	#endregion
	#region Private
	//------------------------------------------------------------------------
	void TakeWin()
	{
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		// The win is added before the check; the collect sound, display reset and save run only
		// when there was a positive win and the resulting credits are positive.
		m_Credits += m_WinSum;

		if ((m_WinSum > 0) && (m_Credits > 0))
		{
			m_Audio.PlayOneShot(TakeWon);
			CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
			AddTournamentsScore(m_WinSum);
			m_WinSum = 0;
			WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
			SetTournamentsWin(m_WinSum);
			SavePlayerStates();
		}

		// After collecting, the bet and lines are refitted to the credits and the tournament end
		// is checked.
		CheckCredits();
		CheckTournamentsGame();
	}

	//------------------------------------------------------------------------
	private bool CheckCredits()
	{
		// Tournaments use a fixed bet and skip refitting.
		if (m_IsTournamentActive)
			return true;

		bool isMaxBetFound = false;
		// Pending win counts as available credits here.
		long curCredits = (m_Credits + m_WinSum);
		// Walks down from the current bet index to the highest one affordable with the current
		// line count; if none fits, the index stays unchanged. For example, with 30 credits, bets
		// [1,2,5,10], index 3 and 10 lines, index 1 is chosen (20 ≤ 30).
		for (int i = (int)m_BetLineIndex; i >= 0; --i)
		{
			if ((GetBetByIndex(i) * m_ActivePayLinesCount) <= curCredits)
			{
				m_BetLineIndex = i;
				break;
			}
		}

		// Then lowers the line count to the highest affordable with the chosen bet; finding one
		// means the player can still spin.
		for (int i = m_ActivePayLinesCount; i >= 1; --i)
		{
			if ((GetBet() * i) <= curCredits)
			{
				m_ActivePayLinesCount = i;
				isMaxBetFound = true;
				break;
			}
		}

		UpdateBetLineControls();

		if (!isMaxBetFound)
		{
			// BONUS MONEY
			m_Credits = 1000;
			CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
			if (m_AdsSystem != null)
				m_AdsSystem.ShowVideo();
			
			return CheckCredits();	
		}
		return true;
	}

	//------------------------------------------------------------------------
	public void GameOver()
	{
		// Disables every control so nothing can start another spin, then shows the game over menu,
		// or the tournament over menu with the final score.
		InfoButton.interactable = false;
		AutoButton.gameObject.SetActive(false);
		AutoButton.interactable = false;
		StopAutoButton.gameObject.SetActive(false);
		RiskButton.interactable = false;
		DecBetLineButton.interactable = false;
		IncBetLineButton.interactable = false;
		DecLinesButton.interactable = false;
		IncLinesButton.interactable = false;
		TakeButton.interactable = false;
		SpinButton.interactable = false;
		StopSpinButton.interactable = false;
		m_ButtonsAudio.PlayOneShot(InfoClose);
		if (!m_IsTournamentActive)
			m_MenuInfo.ShowGameOverMenu();
		else
		{
			m_TournamentGame.GameOver();
			m_MenuInfo.ShowTournamentOverMenu(m_TournamentGame.GetScore());
		}
	}

	//------------------------------------------------------------------------
	void SetActivePayLinesCount(int _Count)
	{
		if (!IsButtonClickEnabled())
			return;

		// Line count must stay within 1 and the number of paylines.
		if (_Count < 1 || _Count > m_PayLines.Length)
			return;

		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		// Lines up to the old count are hidden and lines up to the new count shown; ShowLine
		// receives whether the info menu is active.
		for (int i = 0; i < m_ActivePayLinesCount; ++i)
			m_PayLines[i].HideLine();

		m_ActivePayLinesCount = _Count;
		for (int i = 0; i < m_ActivePayLinesCount; ++i)
			m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);

		UpdateBetLineControls();
		TryUpdateMenuInfo();
		m_ButtonsAudio.PlayOneShot(Lines);
		SavePlayerStates();
	}

	//------------------------------------------------------------------------
	void SetBetLineIndex(int _Index)
	{
		if (!IsButtonClickEnabled())
			return;

		// The bet index must stay within BetLineConfig.
		if (_Index < 0 || _Index >= BetLineConfig.Length)
			return;

		m_BetLineIndex = _Index;

		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		UpdateBetLineControls();
		TryUpdateMenuInfo();
		m_ButtonsAudio.PlayOneShot(Bet);
		SavePlayerStates();
	}

	//------------------------------------------------------------------------
	void UpdateBetLineControls()
	{
		BetText.text = UserManager.Instance.FormatBet(GetBet() * m_ActivePayLinesCount);
		LinesText.text = m_ActivePayLinesCount.ToString();
		BetLineText.text = UserManager.Instance.FormatBet(GetBet());

		// A line or bet step up is offered only if the raised total still fits the credits; for
		// example with bet 2, 9 lines and 19 credits, 2 × 10 = 20 exceeds 19, so adding a line is
		// disabled.
		bool lineCond = (m_ActivePayLinesCount < m_PayLines.Length && (GetBet() * (m_ActivePayLinesCount + 1)) <= m_Credits);
		bool betCond = (m_BetLineIndex < BetLineConfig.Length - 1 && ((GetBetByIndex(m_BetLineIndex + 1)) * m_ActivePayLinesCount) <= m_Credits);
		// Bet and line buttons work only when idle: no auto spin, bonus, won display, risk game,
		// moving symbols or uncollected win.
		bool IsActivePayLine = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum==0;

		IncLinesButton.interactable = IsActivePayLine && lineCond;
		IncBetLineButton.interactable = IsActivePayLine && betCond;
		DecLinesButton.interactable = IsActivePayLine && m_ActivePayLinesCount > 1;
		DecBetLineButton.interactable = IsActivePayLine && m_BetLineIndex > 0;

		// Paylines beyond the active count are kept hidden.
		for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
			m_PayLines[i].HideLine();
	}

	//------------------------------------------------------------------------
	void SetBaseGameControlsVisible(bool _IsVisible)
	{
		BaseUIPanelImage.gameObject.SetActive(_IsVisible);
		LinesText.gameObject.SetActive(_IsVisible);
		BetText.gameObject.SetActive(_IsVisible);
		BetLineText.gameObject.SetActive(_IsVisible);
		CreditsText.gameObject.SetActive(_IsVisible);
		WinText.gameObject.SetActive(_IsVisible);
		DecBetLineButton.gameObject.SetActive(_IsVisible);
		IncBetLineButton.gameObject.SetActive(_IsVisible);
		DecLinesButton.gameObject.SetActive(_IsVisible);
		IncLinesButton.gameObject.SetActive(_IsVisible);
		// In tournaments the base panel is hidden and every payline with it.
		if (!_IsVisible)
		{
			for (int i = 0; i < m_PayLines.Length; ++i)
				m_PayLines[i].HideLine();
		}
	}

	//------------------------------------------------------------------------
	void TryUpdateMenuInfo()
	{		
		// The pay table is refreshed only while the info menu is shown.
		if (!m_MenuInfo.isActiveAndEnabled)
			return;

		m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
	}

	//------------------------------------------------------------------------
	public override Vector2 CoordToPos(Vector2 _Coord)
	{
		// Centers the grid on the machine using integer halves; for example with 5 reels and 3
		// rows, cell (0,0) maps to (−2 × 1.38, −1 × 1.29) = (−2.76, −1.29).
		return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
	}

	//------------------------------------------------------------------------
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
		// Successive calls for a row give index 0, 1, 2, 3, 4, mapped to 0, −2, 2, −4, 4 and
		// halved to 0, −1, 1, −2, 2 steps, so labels fan out alternately below and above the row
		// center.
		float step = CellSize.y / LabelOnSymbol;
		int index = m_LeftLabelPositionYOffsets[_SymbolIndex];
		m_LeftLabelPositionYOffsets[_SymbolIndex] = index + 1;

		if ((index % 2) != 0)
			index = -index - 1;

		return (index / 2) * step;
	}

	//------------------------------------------------------------------------
	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		// Same alternating fan-out as the left labels, with its own counters per row.
		float step = CellSize.y / LabelOnSymbol;
		int index = m_RightLabelPositionYOffsets[_SymbolIndex];
		m_RightLabelPositionYOffsets[_SymbolIndex] = index + 1;

		if ((index % 2) != 0)
			index = index * (-1) - 1;

		return (index / 2) * step;
	}

	//------------------------------------------------------------------------
	void CheckPayLines()
	{
		// Bonus spins pay three times the normal amount.
		long bonusCoeff = (IsBonusGameActive() ? 3 : 1);

		m_WonLinesIndex = 0;
		m_IsWonEffectEnabled = false;
		// Scatter lines from the previous result are destroyed; won lines built on regular
		// paylines keep their line objects.
		foreach (var WonLine in m_WonLines)
			if (System.Array.IndexOf(m_PayLines, WonLine.m_PayLine) < 0)
				Destroy(WonLine.m_PayLine.gameObject);
		m_WonLines.Clear();
		for (int i = 0; i < m_ActivePayLinesCount; ++i)
		{
			List<int> spinedReels = new List<int>();
			List<CSymbolDolphinAndPearls> payLineSymbols = new List<CSymbolDolphinAndPearls>();

			List<int> wildSpinedReels = new List<int>();
			List<CSymbolDolphinAndPearls> wildPayLineSymbols = new List<CSymbolDolphinAndPearls>();

			Vector2[] line = PayLinesConfig.GetLineCells(i);

			// The walk starts at the first or last cell of the line depending on the checking
			// direction.
			int startIndex = (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? 0 : line.Length - 1);
			bool IsFindWild = false;
			CSymbolDolphinAndPearls symbol = m_Symbols[(int)line[startIndex].x, (int)line[startIndex].y];
			ESymbolTypeDolphinAndPearls symbolType = symbol.GetSymbolType();
			// A leading wild gives no line type yet; the first non-wild symbol decides what the
			// line pays for.
			ESymbolTypeDolphinAndPearls payLineSymbolType = (symbolType == ESymbolTypeDolphinAndPearls.ST_WILD ? ESymbolTypeDolphinAndPearls.ST_INVALID : symbolType);
			bool NotWildSymbol = false;
			spinedReels.Add(startIndex);
			payLineSymbols.Add(symbol);
			if (symbol.GetSymbolType() != ESymbolTypeDolphinAndPearls.ST_WILD)
			{
				NotWildSymbol = true;
			}

			if (symbolType == ESymbolTypeDolphinAndPearls.ST_WILD)
			{
				wildSpinedReels.Add(startIndex);
				wildPayLineSymbols.Add(symbol);
				IsFindWild = true;
			}

			bool IsWildChainStarted = false;
			for (int j = 1; j < line.Length; ++j)
			{
				int index = (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? j : startIndex - j);
				CSymbolDolphinAndPearls curSymbol = m_Symbols[(int)line[index].x, (int)line[index].y];
				ESymbolTypeDolphinAndPearls curSymbolType = curSymbol.GetSymbolType();

				// A scatter anywhere in the run ends it, since scatters pay separately below.
				if (curSymbolType == ESymbolTypeDolphinAndPearls.ST_SCATTER || payLineSymbolType == ESymbolTypeDolphinAndPearls.ST_SCATTER)
					break;

					// The run also ends at the first non-wild symbol that differs from the
					// established type.
					if (payLineSymbolType != ESymbolTypeDolphinAndPearls.ST_INVALID && payLineSymbolType != curSymbolType && curSymbolType != ESymbolTypeDolphinAndPearls.ST_WILD)
						break;

				// The last non-wild symbol in the run becomes the paying symbol, whose minimum
				// length and cost are used below; if the run holds only wilds it stays the first
				// symbol.
				if (curSymbolType != ESymbolTypeDolphinAndPearls.ST_WILD)
				{
					payLineSymbolType = curSymbolType;
					symbol = curSymbol;
				}
				else
					IsFindWild = true;

				spinedReels.Add(index);
				payLineSymbols.Add(curSymbol);
				if (curSymbolType != ESymbolTypeDolphinAndPearls.ST_WILD)
				{
					NotWildSymbol = true;
				}

				// Обработка цепочек WILD
				if (symbolType == ESymbolTypeDolphinAndPearls.ST_WILD && curSymbolType == ESymbolTypeDolphinAndPearls.ST_WILD && IsWildChainStarted == false)
				{
					wildSpinedReels.Add(index);
					wildPayLineSymbols.Add(curSymbol);
				}

				symbolType = curSymbolType;
			}

			// The pure-wild run only counts if its positions are consecutive from the start cell;
			// for example A W W on a left-to-right line records wild position 2 without 0, so the
			// wild run is discarded.
			for (int j = 0; j < wildSpinedReels.Count; ++j)
			{
				if (wildSpinedReels[j] != (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? j : startIndex - j))
				{
					wildSpinedReels.Clear();
					wildPayLineSymbols.Clear();
				}
			}

			int pLineCount = spinedReels.Count;
			int pLineMin = symbol.GetMinSize();

			int pWildCount = wildSpinedReels.Count;
			// With no wild run its minimum is the reel count, so only the mixed run can qualify.
			int pWildLineMin = GetReelsCount();
			if (pWildCount != 0)
				pWildLineMin = wildPayLineSymbols[0].GetMinSize();

			// The line is skipped unless the mixed run or the wild run reaches its symbol's
			// minimum length.
			if (pLineCount < pLineMin && pWildCount < pWildLineMin)
				continue;

			// Wilds double the mixed run's payout only when it also holds a non-wild symbol; an
			// all-wild run pays at 1×.
			long wildCoeff = (IsFindWild ? 2 : 1);
			if (!NotWildSymbol)
				wildCoeff = 1;
			// Example: a cost of 20 for 4 symbols at bet 2 with a wild helping in base play gives
			// 20 × 2 × 2 × 1 = 80.
			long payLineCost = (long)symbol.GetCost(pLineCount) * GetBet() * wildCoeff * bonusCoeff;
			
			long wildPayLineCost = 0;
			if (pWildCount != 0)
				wildPayLineCost = (long)wildPayLineSymbols[0].GetCost(pWildCount) * GetBet() * bonusCoeff;
			
			// Whichever of the mixed run or the pure-wild run pays more is awarded; a tie goes to
			// the mixed run.
			if (payLineCost >= wildPayLineCost)
			{
				float showTime = WonEffectTime;
				EWonType wonType = EWonType.WT_BASE;
				AudioClip clip = IconsWonScatter;
				// Clip lists are indexed by symbol type; types with a negative value fall back to
				// the scatter clips.
				if ((int)payLineSymbolType >= 0)
					clip = IconsWonShort[(int)payLineSymbolType];

				if (pLineCount > ShortWonEffectIconCount && pLineCount < ExtraWonEffectIconCount)
				{
					showTime = WonEffectTime;
					wonType = EWonType.WT_BASE;
					if ((int)payLineSymbolType >= 0)
						clip = IconsWonMiddle[(int)payLineSymbolType];
					else
						clip = IconsWonScatter;
				}
				else if (pLineCount >= ExtraWonEffectIconCount)
				{
					showTime = ExtraWonEffectTime;
					wonType = EWonType.WT_EXTRA;	
					if ((int)payLineSymbolType >= 0)
						clip = IconsWonLong[(int)payLineSymbolType];
					else
						clip = IconsWonScatterLong;
				}

				// Greys the whole grid only before the first won line is added, so each result is
				// greyed once and the winners are then highlighted over it.
				SetGreyscaleIconMode();
				foreach (CSymbolDolphinAndPearls wonSymbol in payLineSymbols)
					wonSymbol.ShowWonEffect(wonType);

				m_WonLines.Add(new CWonLineDolphinAndPearls(payLineCost, m_PayLines[i], spinedReels, payLineSymbols, showTime, wonType, m_Audio, clip));
				m_WinSum += payLineCost;
			}
			else
			{
				SetGreyscaleIconMode();
				// Pure-wild wins use entry 11 of each clip list and the base effect length.
				AudioClip clip = IconsWonShort[11];
				if (pWildCount > ShortWonEffectIconCount && pWildCount < ExtraWonEffectIconCount)
				{
					clip = IconsWonMiddle[11];
				}
				else if (pWildCount >= ExtraWonEffectIconCount)
				{
					clip = IconsWonLong[11];
				}

				foreach (CSymbolDolphinAndPearls wildSymbol in wildPayLineSymbols)
					wildSymbol.ShowWonEffect(EWonType.WT_BASE);

				m_WonLines.Add(new CWonLineDolphinAndPearls(wildPayLineCost, m_PayLines[i], wildSpinedReels, wildPayLineSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, clip));
				m_WinSum += wildPayLineCost;
			}
		}

		List<Vector2> cells = new List<Vector2>();
		List<int> spinedReelsSCatter = new List<int>();
		List<CSymbolDolphinAndPearls> payLineSymbolsScatter = new List<CSymbolDolphinAndPearls>();
		int scatterReelCount = 0;
		// Scatters pay from anywhere on the grid; the count is of scatter symbols, and each gets a
		// running index in place of a reel index.
		for (int i = 0; i < ReelsCount; ++i)
		{
			for (int j = 0; j < SymbolsCount; ++j)
			{
				CSymbolDolphinAndPearls symbol = m_Symbols[i, j];
				if (symbol.GetSymbolType() == ESymbolTypeDolphinAndPearls.ST_SCATTER)
				{
					cells.Add(new Vector2(i, j));
					payLineSymbolsScatter.Add(symbol);
					spinedReelsSCatter.Add(scatterReelCount++);
				}	
			}
		}

		if (payLineSymbolsScatter.Count > 0 && payLineSymbolsScatter[0].GetMinSize() <= scatterReelCount)
		{
			SetGreyscaleIconMode();
			CPayLine scatterLine = CreateScatterLine(cells);
			
			// Scatter wins are multiplied by the active line count as well as the bet; for example
			// a cost of 5 at bet 2 on 10 lines gives 100.
			long scatterPayLineCost = (long)payLineSymbolsScatter[0].GetCost(scatterReelCount) * GetBet() * m_ActivePayLinesCount * bonusCoeff;
			AudioClip clip = scatterReelCount >= 3 ? IconsWonScatterLong : IconsWonScatter;
			// Three or more scatters are marked as a scatter win, which opens the bonus game after
			// the display pass, so Take and Risk are disabled meanwhile.
			if (scatterReelCount >= 3)
			{
				m_WonLines.Add(new CWonLineDolphinAndPearls(scatterPayLineCost, scatterLine, spinedReelsSCatter, payLineSymbolsScatter, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio ,clip));
				TakeButton.interactable = false;
				RiskButton.interactable = false;
			}
			else
			{

				m_WonLines.Add(new CWonLineDolphinAndPearls(scatterPayLineCost, scatterLine, spinedReelsSCatter, payLineSymbolsScatter, ScatterEffectTime, EWonType.WT_BASE, m_Audio, clip));
				foreach (CSymbolDolphinAndPearls wildSymbol in payLineSymbolsScatter)
					wildSymbol.ShowWonEffect(EWonType.WT_BASE);

			}
			
			m_WinSum += scatterPayLineCost;
		}

		WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
		SetTournamentsWin(m_WinSum);
		SavePlayerStates();
		// In base play the bet and lines are refitted to the credits including the new win.
		if (!m_IsTournamentActive && !CheckCredits())
			return;

		if(m_IsBonusGameActive)
			m_BonusGame.SetWinText(m_WinSum);

		// A losing spin in a tournament that cannot continue ends here through game over.
		if (m_WonLines.Count == 0 && !CheckTournamentsGame())
			return;

		if (!m_IsAutoSpin)
		{
			SpinButton.interactable = true;
			AutoButton.gameObject.SetActive(false);
		}

		// With wins, a manual player gets Take and Risk, and the display cycle starts from the
		// first line.
		if (m_WonLines.Count > 0)
		{
			if (!m_IsAutoSpin)
			{
				TakeButton.gameObject.SetActive(true);
				RiskButton.gameObject.SetActive(true);
			}
			m_IsWonEffectShowFirstTime = true;
			ShowAllWonEffects();
		}
		else
		{
			// Without wins a bonus game moves on to its next spin or its finish, and auto mode
			// collects the zero win and spins again after AutoSpinTimeout.
			if (m_IsBonusGameActive)
			{
				float deltaTime = CheckBonusGameIcon();
				StartCoroutine(DelayAction(deltaTime,() =>
				{
					OnBonusEffectFinished();
				}));
			}
			else if (m_IsAutoSpin)
			{
				TakeWin();
				StartCoroutine(DelayAction(AutoSpinTimeout, () =>
				{
					StartSpin();
				}));
			}
		}
	}

	//------------------------------------------------------------------------
	void SetGreyscaleIconMode()
	{
		// Acts only in greyscale mode and only while no won line has been recorded for this
		// result.
		if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
			return;

		foreach (CSymbolDolphinAndPearls symbol in m_Symbols)
			if (symbol != null)
				symbol.SetGrayScaleMode();
	}

	//------------------------------------------------------------------------
	void ShowAllWonEffects()
	{
		m_IsWonEffectEnabled = true; 
		m_WonEffectTime = 0;
		m_WonLinesIndex = 0;

		// Bonus background music is paused while wins are shown and resumed when a pass ends.
		if (m_IsBonusGameActive)
			m_BonusBackAudio.Pause();
		
		ShowWonEffect();
	}

	//------------------------------------------------------------------------
	void HideAllWonEffects()
	{
		// Clears every win highlight: sound, payline outlines and label colors, symbol colors and
		// effects, and each won line's effect.
		if (m_Audio.isPlaying)
			m_Audio.Stop();

		foreach (CPayLine payLine in m_PayLines)
		{
			payLine.HideOutLines();
			payLine.SetLabelBaseColor();
		}
		foreach (CSymbolDolphinAndPearls symbol in m_Symbols)
			if (symbol != null)
			{
				symbol.SetBaseColor();
				symbol.HideWonEffect();
			}

		if (m_WonLines != null)
			foreach (CWonLineDolphinAndPearls wonLine in m_WonLines)
				wonLine.HideWonEffect(false);
	}

	//------------------------------------------------------------------------
	void ShowWonEffect()
	{
		SetDarkColor();

		CWonLineDolphinAndPearls wonLine = m_WonLines[m_WonLinesIndex];
		// The first pass uses each line's own time, for example 6 seconds for a scatter line,
		// while repeat passes use 1 second per line.
		m_EffectTimeout = (m_IsWonEffectShowFirstTime ? wonLine.GetShowTime() : WonEffectShowSecondTime);
		
		// A scatter win clears symbol effects from the grid before highlighting the scatters.
		if (wonLine.IsScatter())
		{
			foreach (CSymbolDolphinAndPearls symbol in m_Symbols)
				symbol.HideWonEffect();
		}
		wonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
	}

	//------------------------------------------------------------------------
	void HideWonEffect()
	{
		m_WonEffectTime = 0;
		// The scatter flag is read before the index advances; since the scatter line is added
		// last, it refers to the scatter win when the pass ends.
		bool IsScater = m_WonLines[m_WonLinesIndex].IsScatter();
		m_WonLines[m_WonLinesIndex].HideWonEffect(false);
		++m_WonLinesIndex;
		if (m_WonLinesIndex < m_WonLines.Count)
		{
			ShowWonEffect();
		}
		else
		{
			m_IsWonEffectEnabled = false;
			bool IsFirstTime = m_IsWonEffectShowFirstTime;
			m_IsWonEffectShowFirstTime = false;
			m_WonLinesIndex = 0;
			foreach (CPayLine payLine in m_PayLines)
			{
				payLine.HideOutLines();
				payLine.SetLabelBaseColor();
			}

			if (m_IsBonusGameActive)
				m_BonusBackAudio.Play();

			// A scatter win starts or extends the bonus: a new bonus gets BonusSpinCount spins, a
			// running one gains that many, for example 3 left becomes 13. The panel sees the old
			// flag before it is set.
			if (IsScater)
			{
				SetDarkColor();

				if (!m_IsBonusGameActive)
				{
					m_BonusSpinCount = BonusSpinCount;
				}
				else
				{
					m_BonusSpinCount +=(int)BonusSpinCount;
				}

				m_BonusGame.ShowPanel(m_IsBonusGameActive);
				if (m_IsTournamentActive && !m_IsBonusGameActive)
					m_TournamentGame.SetUIVisible(false, true);

				m_IsBonusGameActive = true;
				SavePlayerStates();
			}
			else
			{
				// Without a scatter, a bonus moves to its next spin or its finish, and auto mode
				// collects and spins again.
				if (m_IsBonusGameActive)
				{
					float deltaTime = CheckBonusGameIcon();
					StartCoroutine(DelayAction(deltaTime, () =>
					{
						OnBonusEffectFinished();
					}));
				}
				else if (m_IsAutoSpin)
				{
					TakeWin();
					// TakeWin can end a tournament, and GameOver turns auto spin off, so the flag
					// is checked again before scheduling a spin.
					if (!m_IsAutoSpin)
						return;

					StartCoroutine(DelayAction(AutoSpinTimeout, () =>
					{
					StartSpin();
					}));
				}
				else
				{
					// A manual player sees the wins replayed until acting; the blinking Take/Risk
					// prompt starts only after the first pass.
					ShowAllWonEffects();
					if (IsFirstTime)
						PlayWaitingTakeWon();
				}
			}
		}
	}
	
	//------------------------------------------------------------------------
	void SetDarkColor()
	{
		// Symbols are darkened only in darkening mode; payline labels are darkened in either mode.
		if (m_CheatEffectType == EEffectType.ET_Darkening)
		{
			foreach (CSymbolDolphinAndPearls symbol in m_Symbols)
				symbol.SetDarkColor();
		}
		
		foreach (CPayLine payLine in m_PayLines)
			payLine.SetLabelDarkColor();
	}

	//------------------------------------------------------------------------
	void FinishBonusGame()
	{
		// The bonus panel is shown in its finished state and Take and Risk appear so the bonus
		// total can be collected or risked.
		m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
		m_BonusSpinCount = 0;
		TakeButton.gameObject.SetActive(true);
		RiskButton.gameObject.SetActive(true);
		AutoButton.gameObject.SetActive(false);
		StopAutoButton.gameObject.SetActive(false);
	}

	//------------------------------------------------------------------------
	IEnumerator DelayAction(float _DeltaTime, Action _Callback)
	{
		// Waits in scaled game time; as a coroutine on this object it is stopped if the object is
		// disabled or destroyed.
		yield return new WaitForSeconds(_DeltaTime);

		_Callback();
	}

	//------------------------------------------------------------------------
	float CheckBonusGameIcon()
	{
		// Saves state and returns a zero delay, which callers use before the next bonus step.
		SavePlayerStates();
		return 0;
	}

	//------------------------------------------------------------------------
	void OnBonusEffectFinished()
	{
		// With no bonus spins left the bonus ends; otherwise the next free spin starts.
		if (m_BonusSpinCount <= 0)
		{
			FinishBonusGame();
		}
		else
		{
			StartSpin();
		}
	}
	#region WaitingFunction
	//------------------------------------------------------------------------
	void PlayWaitingTakeWon()
	{
		TakeButton.interactable = true;
		RiskButton.interactable = true;

		m_IsWaitingEnabled = true;
		// Any pending repeat of the waiting loop is cancelled before a new loop starts.
		if (m_WaitingCoroutine != null) StopCoroutine(m_WaitingCoroutine);
		PlayWaitingEffect();
	}

	//------------------------------------------------------------------------
	void PlayWaitingEffect()
	{
		if (!m_IsWaitingEnabled)
			return;

		float deltaTime = 0;
		int effectCount = 4;
		// Four sprite swaps at 0, 0.5, 1.0 and 1.5 seconds alternate which button looks enabled,
		// starting with Take; the loop then plays the waiting sound and repeats after 2 seconds
		// while waiting is enabled.
		for (int i = 0; i < effectCount; ++i)
		{
			deltaTime = PlayWaitingEffectTime / effectCount * i;
			bool IsTakeEnabled = ((i % 2) == 0);
			StartCoroutine(DelayAction(deltaTime, () =>
			{
				SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
			}));
		}

		m_Audio.PlayOneShot(WaitingTakeWon);
		m_WaitingCoroutine = StartCoroutine(DelayAction(PlayWaitingEffectTime, () =>
		{
			PlayWaitingEffect();
		}));
	}

	//------------------------------------------------------------------------
	void StopWaitingEfect()
	{
		// Both sprites are restored before the flag is cleared, because SetTakeRiskButtonSprite
		// does nothing once waiting is disabled.
		SetTakeRiskButtonSprite(true, true);
		m_IsWaitingEnabled = false;
	}

	//------------------------------------------------------------------------
	void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
	{
		if (!m_IsWaitingEnabled)
			return;

		TakeButton.image.sprite = (_IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite);
		RiskButton.image.sprite = (_IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite);
	}
	#endregion

	//------------------------------------------------------------------------
	public override void SavePlayerStates()
	{
		// Base play stores bonus state in ObscuredPrefs and credits, lines, bet index and win
		// through UserManager; tournament state goes to the tournament game instead.
		if (!m_IsTournamentActive)
		{
			ObscuredPrefs.SetBool("IsBonusGameActive", m_IsBonusGameActive);
			ObscuredPrefs.SetInt("BonusIconType", m_BonusIconType);
			ObscuredPrefs.SetInt("BonusSpinCount", m_BonusSpinCount);

			ObscuredPrefs.Save();
			UserManager.Instance.SetLinesCount(m_ActivePayLinesCount);
			UserManager.Instance.SetBetIndex(m_BetLineIndex);
			UserManager.Instance.SetWinSum(m_WinSum);
			UserManager.Instance.SaveUserStates(m_Credits);
		}
		else
			m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
	}

	//------------------------------------------------------------------------
	void LoadPlayerStates()
	{
		m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

		if (!m_IsTournamentActive)
		{
			// Each value falls back to its default when its key is missing; the line count is set
			// to UserManager's maximum rather than loaded.
			m_Credits = (ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetLong("Credits") : DefaultCredits);
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = (ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex);
			m_WinSum = (ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0);
			m_IsBonusGameActive = (ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false);
			m_BonusIconType = (ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1);
			m_BonusSpinCount = (ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0);
		}
		else
		{
			// Tournaments start from default credits at index 0 with the tournament's own bet, and
			// restore win and bonus state from the current tournament data.
			CCurrentTournamentData TournamentData = UserManager.Instance.GetCurrentTournament();
			m_Credits = DefaultCredits;
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = 0;
			m_TournamentBet = TournamentData.m_Bet;
			m_WinSum = TournamentData.m_WinSum;
			m_IsBonusGameActive = TournamentData.m_IsBonusGameActive;
			m_BonusIconType = TournamentData.m_BonusIconType;
			m_BonusSpinCount = TournamentData.m_BonusSpinCount;
			m_TournamentGame.LoadPlayerStates(TournamentData.m_ID, TournamentData.m_Score, TournamentData.m_SpinCount, TournamentData.m_TimeLeft);
		}
	}

	//------------------------------------------------------------------------
	void TryShowVideoAds()
	{
		// A video ad is shown at most once per finished bonus game; the flag is set when the bonus
		// finishes and cleared here or by the next base spin.
		if (!m_WasBonusGamePlaing)
			return;

		m_WasBonusGamePlaing = false;
		if (m_AdsSystem != null)
			m_AdsSystem.ShowVideo();
	}

	//------------------------------------------------------------------------
	bool IsButtonClickEnabled()
	{
		// Two clicks 0.1 seconds apart: the second is rejected because the timer was reset by the
		// first and has not reached 0.3.
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
			return false;

		m_ButtonDisabledTimeout = 0;
		return true;
	}
	#region Tournements
	//------------------------------------------------------------------------
	private void SetTournamentsWin(long _Win)
	{
		if (!m_IsTournamentActive)
			return;

		m_TournamentGame.SetWin(_Win);
	}

	//------------------------------------------------------------------------
	private void AddTournamentsScore(long _Score)
	{
		if (!m_IsTournamentActive)
			return;

		m_TournamentGame.AddScore(_Score);
	}

	//------------------------------------------------------------------------
	private bool CheckTournamentsGame()
	{
		// A tournament ends only outside a bonus game and when the tournament game reports it
		// cannot continue; auto spin is turned off and false is returned so callers stop.
		if (m_IsTournamentActive && !m_IsBonusGameActive && !m_TournamentGame.CanContinueGame())
		{
			m_IsAutoSpin = false;
			GameOver();
			return false;
		}
		return true;
	}

	//------------------------------------------------------------------------
	override public void OnTournamentTimeFinushed()
	{
		// The time-out is ignored while won lines are listed, symbols are still moving, or a bonus
		// is running; in those cases the end is detected later when TakeWin, CheckPayLines or the
		// risk panel call CheckTournamentsGame.
		if (m_WonLinesIndex < m_WonLines.Count || m_SpinedSymbolsCount > 0 || m_IsBonusGameActive)
			return;
		CheckTournamentsGame();
	}
	#endregion
	#endregion
}
