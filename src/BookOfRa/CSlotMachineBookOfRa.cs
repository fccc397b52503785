/*
 * Runs one slot-machine scene: it spins the reels, collects each symbol as it lands, scores the
 * active pay lines and any ST_WILD symbols anywhere on the grid, then plays win animations while
 * the player decides to take or risk the win. Control runs from StartSpin to the reels, which call
 * back OnSymbolFinished and OnSymbolStopped, then to CheckPayLines after the stop sound, then to
 * ShowAllWonEffects; Update times each effect, and HideWonEffect moves to the next line or starts
 * a bonus round, an auto spin or the waiting effect. Credits, bet index, line count, win sum and
 * bonus state are shared fields, saved through SavePlayerStates after most changes. Start must run
 * LoadPlayerStates before Init, because Init builds the reels and the UI from the loaded state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineBookOfRa : CSlotMachineBase
{
	/// <summary>
	/// Sets the reading direction: it decides both the order in which reels start spinning and the
	/// end of each pay line where a match run begins.
	/// </summary>
	public ECheckPayLinesType						CheckType;
    public int										DefaultBetIndex = 0;

	public CReelBookOfRa[]							BaseReel;
	public CReelBookOfRa[]							BonusReel;

	public CPayLine									PayLineBase;
	public CPayLineConfig							PayLinesConfig;
	/// <summary>
	/// Used by CoordToPos and by the label offset methods, so changing it moves symbols and pay
	/// line labels together.
	/// </summary>
	public static Vector2							CellSize			= new Vector2(1.42f, 1.28f);
	/// <summary>
	/// Divides a cell's height into label slots; with the default height 1.28 each slot is 1.28 / 5
	/// = 0.256 units.
	/// </summary>
	public static int								LabelOnSymbol		= 5;

	public CMenuInfo								m_MenuInfo;

	public Image									BaseUIPanelImage;
	public TextMeshProUGUI							LinesText;
	public TextMeshProUGUI							CreditsText;
	public TextMeshProUGUI							BetText;
	public TextMeshProUGUI							BetLineText;
	public TextMeshProUGUI							WinText;

	public Button									InfoButton;
	public Button									AutoButton;
	public Button									StopAutoButton;
	public Button									RiskButton;
	public Button									CloseRiskButton;
	public Button									DecBetLineButton;
	public Button									IncBetLineButton;
	public Button									DecLinesButton;
	public Button									IncLinesButton;
	public Button									TakeButton;
	public Button									SpinButton;
	public Button									StopSpinButton;

	public Sprite									TakeButtonEnabledSprite;
	public Sprite									TakeButtonDisabledSprite;
	public Sprite									RiskButtonEnabledSprite;
	public Sprite									RiskButtonDisabledSprite;

	/// <summary>
	/// Per-line bet values indexed by m_BetLineIndex; GetBetByIndex ignores them while a tournament
	/// is active.
	/// </summary>
	public int[]									BetLineConfig;

	public CBonusGameBookOfRa						m_BonusGame;
	public CRiskGameBookOfRa						m_RiskGame;

	public AudioClip								ReelSpin;
	public AudioClip								ReelSpinBonus;
	public AudioClip								ReelStop;
	public AudioClip								AutoStart;
	public AudioClip								AutoStop;
	public AudioClip								BackClose;
	public AudioClip								Bet;
	public AudioClip								InfoClose;
	public AudioClip								InfoNext;
	public AudioClip								Lines;
	public AudioClip								TakeWon;
	public GameObject								ButtonsAudio;
	public List<AudioClip>							Scatters;
	public List<AudioClip>							IconsWonShort;
	public List<AudioClip>							IconsWonLong;
	public AudioClip								IconsWonScatter;
	public AudioClip								IconsWonBonus;
	public AudioClip								IconsSetBonus;
	public AudioClip								RiskWon;
	public AudioClip								RiskLost;
	public AudioClip								WaitingTakeWon;

	public GameObject								BonusBackgroundGroup;

	public CAdsSystem								m_AdsSystem;

	public GameObject								DebugPanel;

	public long										DefaultCredits		= 1000;
	public float									SpinSpeed			= 0.5f;
	public float									SpinTime			= 2.0f;
	public float									ScatterSpinSpeed	= 0.7f;
	public float									ScatterSpinTime		= 1.5f;
	/// <summary>
	/// Start overwrites RandMin and RandMax from UserManager; the int Random.Range excludes its
	/// upper bound, so the defaults give offsets -5 to 4.
	/// </summary>
	public int										RandMin				= -5;
	public int										RandMax				= 5;
	/// <summary>
	/// A percentage: in the bonus game a roll of Random.Range(0, 100) at or above this value makes
	/// the reel avoid ST_WILD, so with 2 that happens on 98 of 100 rolls.
	/// </summary>
	public int										ChanceGetScatterInBonusGame	= 2;
	public float									ReelDelayTime		= 0.4f;
	/// <summary>
	/// Seconds after a manual spin starts before Update shows the stop button.
	/// </summary>
	public float									ShowStopSpinButtonTimeOut	= 1.6f;
	public int										BonusSpinCount		= 10;
	/// <summary>
	/// Debounce window; IsButtonClickEnabled refuses clicks until Update has grown
	/// m_ButtonDisabledTimeout to this value.
	/// </summary>
	private float									ButtonDisabledTime	= 0.3f;
	/// <summary>
	/// Display time for each won line after the first pass through all won lines.
	/// </summary>
	private float									WonEffectShowSecondTime	= 1.0f;
	public float									BonusSetingIconTimeout	= 0.25f;
	public float									BonusPlayEffectTimeout	= 0.3f;
	private float									WonEffectTime		= 2.0f;
	private float									ExtraWonEffectTime	= 4.0f;
	private float									ScatterEffectTime	= 6.0f;
	public float									AutoSpinTimeout		= 0.5f;
	public float									ExitTimeout			= 1.0f;
	/// <summary>
	/// Pay lines whose run has at least this many symbols use the longer effect time, WT_EXTRA and
	/// the long sound.
	/// </summary>
	private int										ExtraWonEffectIconCount	= 5;

	/// <summary>
	/// True during the first pass through the won lines; ShowWonEffect uses each line's own time
	/// then, and WonEffectShowSecondTime afterwards.
	/// </summary>
	private bool									m_IsWonEffectShowFirstTime	= true;

	/// <summary>
	/// m_Reels points at either m_Reels_Base or m_Reels_Bonus, and SetCurrentReel switches it; spin
	/// and scoring code only use m_Reels.
	/// </summary>
	private CReelBookOfRa[]							m_Reels;
	private CReelBookOfRa[]							m_Reels_Base;
	private CReelBookOfRa[]							m_Reels_Bonus;

	private CPayLine[]								m_PayLines;
	/// <summary>
	/// Grid indexed [reel, row], filled by OnSymbolFinished; its cells stay null until a spin has
	/// landed on them, which is why several loops check for null.
	/// </summary>
	private CSymbolBookOfRa[,]						m_Symbols;
	/// <summary>
	/// Number of symbol stop events still pending: StartSpin sums what each reel's StartSpin
	/// returns and OnSymbolStopped counts down to zero.
	/// </summary>
	private int										m_SpinedSymbolsCount;
	/// <summary>
	/// Per-reel count of landed visible symbols in the current spin; a reel is complete when its
	/// count reaches SymbolsCount.
	/// </summary>
	private int[]									m_SpinedReels;
	/// <summary>
	/// Per-row call counters that spread pay line labels vertically; they are zeroed in
	/// InitPayLines and only grow afterwards.
	/// </summary>
	private int[]									m_LeftLabelPositionYOffsets;
	private int[]									m_RightLabelPositionYOffsets;

	/// <summary>
	/// Lines won in the last scoring, played one after another; m_WonLinesIndex is the one
	/// currently animated.
	/// </summary>
	private List<CWonLineBookOfRa>					m_WonLines;
	private int										m_WonLinesIndex;
	private bool									m_IsWonEffectEnabled;
	/// <summary>
	/// Seconds since the last accepted button click, capped near ButtonDisabledTime by Update.
	/// </summary>
	private float									m_ButtonDisabledTimeout;
	private float									m_WonEffectTime;
	private float									m_EffectTimeout;

	private bool									m_CanShowStopSpinButton;
	private float									m_ShowStopSpinButtonTime;
	private bool									m_IsAutoSpin;
	private bool									m_WasBonusGamePlaing;
	private bool									m_IsRiskGameActive;

	/// <summary>
	/// Counts ST_WILD symbols landed in the current spin; m_CanContinueSpin allows the scatter spin
	/// extension only once per spin.
	/// </summary>
	private int										m_ScatterCount;
	private bool									m_CanContinueSpin;

	private bool									m_IsWaitingEnabled;
	/// <summary>
	/// Handle of the pending repeat of PlayWaitingEffect, so a restart can cancel it before
	/// scheduling a new one.
	/// </summary>
	private Coroutine								m_WaitingCoroutine;
	private float									PlayWaitingEffectTime = 2.0f;

	/// <summary>
	/// Fixed to ET_Grayscale here; it selects the grayscale and dark-color branches of the icon
	/// effects.
	/// </summary>
	private EEffectType								m_CheatEffectType	= EEffectType.ET_Grayscale;

	private AudioSource								m_Audio;
	private AudioSource								m_BonusBackAudio;
	[HideInInspector]
	public AudioSource								m_ButtonsAudio;

	/// <summary>
	/// Game state kept in Obscured types and persisted by SavePlayerStates.
	/// </summary>
	private ObscuredLong							m_Credits			= new ObscuredLong(0);
	private ObscuredInt								m_BetLineIndex		= new ObscuredInt(0);
	private ObscuredInt								m_ActivePayLinesCount	= new ObscuredInt(0);
	private ObscuredLong							m_WinSum			= new ObscuredLong(0);
	private ObscuredBool							m_IsBonusGameActive	= new ObscuredBool(false);
	private ObscuredInt								m_BonusIconType		= new ObscuredInt((int)ESymbolTypeBookOfRa.ST_INVALID);
	private ObscuredInt								m_BonusSpinCount	= new ObscuredInt(0);

	public CTournamentGame							m_TournamentGame;
	public ObscuredBool								m_IsTournamentActive	= new ObscuredBool(false);
	/// <summary>
	/// Bet used for every line while a tournament is active, loaded from the current tournament
	/// data.
	/// </summary>
	private int										m_TournamentBet		= 10;

	void Start()
	{
		if(m_AdsSystem != null)
		{
			m_AdsSystem.ShowBanners();
		}
		// Keeps a low frame rate with VSync off while the scene loads; Init sets VSync back on and
		// raises the rate to 40 at its end.
		Screen.sleepTimeout						= SleepTimeout.NeverSleep;
		QualitySettings.vSyncCount				= 0; // VSync must be disabled 
		Application.targetFrameRate				= 10;

		// Each named camera must exist, because GameObject.Find returns null for a missing object
		// and GetComponent on it would throw.
		GameObject.Find("MainCamera").GetComponent<Camera>().aspect	= DisplayAspect;
		GameObject.Find("IconsCamera").GetComponent<Camera>().aspect	= DisplayAspect;
		GameObject.Find("LinesCamera").GetComponent<Camera>().aspect	= DisplayAspect;
		GameObject.Find("UICamera").GetComponent<Camera>().aspect	= DisplayAspect;

		m_Audio									= GetComponent<AudioSource>();
		m_BonusBackAudio						= BonusBackgroundGroup.GetComponent<AudioSource>();
		m_ButtonsAudio							= ButtonsAudio.GetComponent<AudioSource>();

		RandMin									= UserManager.Instance.SlotSpinRandMin;
		RandMax									= UserManager.Instance.SlotSpinRandMax;
		ChanceGetScatterInBonusGame				= UserManager.Instance.SlotChanceGetScatterInBonusGame;

		// The key must be set before LoadPlayerStates reads ObscuredPrefs, or the stored values
		// cannot be read back.
		ObscuredPrefs.CryptoKey					= CSlotMachineBase.AntiCheatCryptoKey;
		LoadPlayerStates();

		Init();
	}

	private void Init()
	{
		// Pay lines are built first because SetBaseGameControlsVisible and UpdateBetLineControls
		// below index m_PayLines.
		InitPayLines();
		InitReels();
		InitSymbols();

		m_BonusGame.Init(this);
		m_RiskGame.Init(this);
		m_TournamentGame.Init(this);
		m_MenuInfo.Init(this);

		// In a tournament the base bet, line and credit controls are hidden and any pay lines are
		// hidden with them.
		SetBaseGameControlsVisible(!m_IsTournamentActive);

		// A restored bonus round resumes with an immediate spin if free spins remain; otherwise
		// the flag is cleared and the base reels replace the bonus reels that InitReels chose.
		if(m_IsBonusGameActive)
		{
            if(m_BonusSpinCount > 0)
            {
                m_BonusGame.LoadGame();
                StartSpin();
            }
            else
            {
                m_IsBonusGameActive						= false;
                SetCurrentReel(false);
            }
		}
		if(m_IsTournamentActive)
		{
			m_TournamentGame.StartGame();
		}

        // A win left untaken in an earlier session is credited now, outside a bonus round, so the
        // game starts with a zero win.
        if(!m_IsBonusGameActive && m_WinSum > 0)
        {
			m_Credits					+= m_WinSum;
			AddTournamentsScore(m_WinSum);
			m_WinSum						= 0;
        }

		WinText.text									= UserManager.Instance.FormatCredits(m_WinSum);
		CreditsText.text								= UserManager.Instance.FormatCredits(m_Credits);
		BetText.text									= UserManager.Instance.FormatBet(GetBet() * m_ActivePayLinesCount);
		BetLineText.text								= UserManager.Instance.FormatBet(GetBet());
		UpdateBetLineControls();

		m_WonLines										= new List<CWonLineBookOfRa>();
		m_IsAutoSpin									= false;
		m_ScatterCount									= 0;

		QualitySettings.vSyncCount					= 1;
		Application.targetFrameRate					= 40;
	}
    
	// Update is called once per frame
	void Update()
	{
		// Stops counting once the window is reached; IsButtonClickEnabled resets it to zero on
		// each accepted click.
		if(m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
			m_ButtonDisabledTimeout						+= Time.deltaTime;
        }
		// Shows the stop button once, ShowStopSpinButtonTimeOut seconds after a manual spin
		// started.
		if(m_CanShowStopSpinButton)
        {
			m_ShowStopSpinButtonTime						+= Time.deltaTime;
			if(m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
            {
				StopSpinButton.gameObject.SetActive(true);
				m_ShowStopSpinButtonTime						= 0.0f;
				m_CanShowStopSpinButton							= false;
            }
        }
		// When the current won line has been shown longer than m_EffectTimeout, HideWonEffect
		// hides it and moves on to the next one.
		if(m_IsWonEffectEnabled)
        {
			m_WonEffectTime									+= Time.deltaTime;
			if(m_WonEffectTime > m_EffectTimeout)
            {
				HideWonEffect();
            }
        }
	}

	// Button Handlers
	//
	public void StartSpin()
	{
		m_ScatterCount									= 0;
		m_CanContinueSpin								= true;
		// выключаем ид анимации, если они были включены
		m_IsWonEffectEnabled							= false;
		m_WonLinesIndex									= 0;
		HideAllWonEffects();

		// A bonus spin costs a free spin, a tournament spin is delegated to the tournament game,
		// and a normal spin takes bet times lines from credits, for example 5 × 10 lines = 50.
		if(m_IsBonusGameActive)
		{
			m_BonusSpinCount--;
			m_BonusGame.SetSpinCountText(m_BonusSpinCount);
		}
		else if(m_IsTournamentActive)
		{
			m_TournamentGame.Spin();
		}
		else
        {
			m_Credits										-= GetBet() * m_ActivePayLinesCount;
			CreditsText.text									= UserManager.Instance.FormatCredits(m_Credits);
			m_WasBonusGamePlaing							= false;
        }

		SpinButton.interactable							= false;

		// Only manual spins outside the bonus game get the delayed stop button.
		if(!m_IsAutoSpin && !m_IsBonusGameActive)
		{
			m_CanShowStopSpinButton							= true;
			m_ShowStopSpinButtonTime						= 0.0f;
			AutoButton.gameObject.SetActive(true);
		}

		m_SpinedSymbolsCount							= 0;
		int ReelCount			= m_Reels.Length;
		for(int i = 0; i < ReelCount; i++)
		{
			// Reading right to left reverses the order, so the first reel in reading order always
			// starts first; with ReelDelayTime 0.4 the third reel in that order starts after 0.8
			// seconds.
			int Index					= (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight) ? i : ReelCount - 1 - i;
			int SpinOffset				= Random.Range(RandMin, RandMax);
			// In the bonus game most spins replace the offset with one that lands no ST_WILD,
			// which keeps retriggers rare.
			if(m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
			{
				SpinOffset					= m_Reels[Index].GetSpinOffsetWithoutScatter(SpinOffset);
			}
			m_SpinedSymbolsCount			+= m_Reels[Index].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, SpinOffset);
			m_SpinedReels[i]				= 0;
		}

		UpdateBetLineControls();
		// Saved after the credits are deducted, so a restart mid-spin does not return the stake.
		SavePlayerStates();
		if(!m_IsBonusGameActive)
		{
			m_Audio.PlayOneShot(ReelSpin);
		}
	}
	/// <summary>
	/// Cancels the spin extension as well as the reels, so a forced stop does not trigger the
	/// scatter continuation in OnSymbolFinished.
	/// </summary>
	public void StopSpin()
	{
		m_Audio.Stop();
		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton							= false;
		m_CanContinueSpin								= false;
		foreach(CReelBookOfRa Reel in m_Reels)
		{
			Reel.StopSpin();
		}
	}
	public float GetSpinSpeed()
	{
		return SpinSpeed;
	}
	public Vector2 GetCellSize()
	{
		return CellSize;
	}
	public int GetReelsCount()
	{
		return CSlotMachineBase.ReelsCount;
	}
	public long GetWinSum()
	{
		return m_WinSum;
	}
	public int GetBet()
	{
		return GetBetByIndex(m_BetLineIndex);
	}
	/// <summary>
	/// In a tournament every bet index gives the same tournament bet, so the bet and line
	/// adjustments in CheckCredits change nothing there.
	/// </summary>
	public int GetBetByIndex(int BetIndex)
	{
		return (!m_IsTournamentActive) ? BetLineConfig[BetIndex] : m_TournamentBet;
	}

	// Grow Logick
	public override bool IsBonusGameActive()
	{
		return m_IsBonusGameActive;
	}

	public void SetBonusIconType(ESymbolTypeBookOfRa _BonusType)
	{
		m_BonusIconType									= (int)_BonusType;
	}
	public ESymbolTypeBookOfRa GetBonusIconType()
	{
		return (ESymbolTypeBookOfRa)(int)m_BonusIconType;
	}
	public int GetBonusSpinCount()
	{
		return m_BonusSpinCount;
	}

	// Init Methods
	private void InitReels()
	{
		m_Reels_Base									= new CReelBookOfRa[CSlotMachineBase.ReelsCount];
		m_Reels_Bonus									= new CReelBookOfRa[CSlotMachineBase.ReelsCount];

		m_SpinedReels									= new int[CSlotMachineBase.ReelsCount];

		for(int i = 0; i < CSlotMachineBase.ReelsCount; i++)
		{
			CReelBookOfRa Reel							= BaseReel[i];
			Reel.Init(this, i);
			Reel.GetComponent<Transform>().SetParent(this.transform);
			Reel.MoveOn(Random.Range(RandMin, RandMax));

			m_Reels_Base[i]								= Reel;
		}

		for(int i = 0; i < CSlotMachineBase.ReelsCount; i++)
		{
			CReelBookOfRa Reel							= BonusReel[i];
			Reel.Init(this, i);
			Reel.GetComponent<Transform>().SetParent(this.transform);
			Reel.MoveOn(Random.Range(RandMin, RandMax));

			m_Reels_Bonus[i]								= Reel;
		}

		SetCurrentReel(m_IsBonusGameActive);
	}

	/// <summary>
	/// Only the symbols of the chosen set stay active, so the base and bonus reels never show at
	/// the same time.
	/// </summary>
	public void SetCurrentReel(bool IsBonusGameActive)
	{
		if(!IsBonusGameActive)
		{
			Debug.Log("SET BASE REELS");
			m_Reels											= m_Reels_Base;
			SetVisibleStatusReel(m_Reels_Base, true);
			SetVisibleStatusReel(m_Reels_Bonus, false);
		}
		else
		{
			Debug.Log("SET BONUS REELS");
			m_Reels											= m_Reels_Bonus;
			SetVisibleStatusReel(m_Reels_Base, false);
			SetVisibleStatusReel(m_Reels_Bonus, true);
		}
	}


	private void SetVisibleStatusReel(CReelBookOfRa[] ReelList, bool IsVisible)
	{
		foreach(CReelBookOfRa Reel in ReelList)
		{
			foreach(CSymbolBookOfRa Symbol in Reel.m_Symbols)
			{
				Symbol.gameObject.SetActive(IsVisible);
			}
		}
	}

	/// <summary>
	/// Creates one CPayLine instance per configured line; the line count here is the upper limit
	/// for SetActivePayLinesCount.
	/// </summary>
	private void InitPayLines()
	{
		m_LeftLabelPositionYOffsets						= new int[CSlotMachineBase.SymbolsCount];
		m_RightLabelPositionYOffsets					= new int[CSlotMachineBase.SymbolsCount];
		for(int i = 0; i < CSlotMachineBase.SymbolsCount; i++)
		{
			m_LeftLabelPositionYOffsets[i]					= 0;
			m_RightLabelPositionYOffsets[i]					= 0;
		}

		int LineCount								= PayLinesConfig.GetLinesCount();
		m_PayLines									= new CPayLine[LineCount];
		for(int i = 0; i < LineCount; i++)
		{
			CPayLine PayLine						= Instantiate(PayLineBase);
			PayLine.Init(this, i, LineCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
			PayLine.GetComponent<Transform>().SetParent(this.transform);

			m_PayLines[i]							= PayLine;
		}
	}

	/// <summary>
	/// A new instance is made for each scatter win; CheckPayLines destroys won-line lines that are
	/// not in m_PayLines at the start of the next scoring.
	/// </summary>
	private CPayLine CreateScatterLine(List<Vector2> _Cells)
	{
		CPayLine ScatterLine						= Instantiate(PayLineBase);
		ScatterLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
		ScatterLine.GetComponent<Transform>().SetParent(this.transform);

		return ScatterLine;
	}

	private void InitSymbols()
	{
		m_Symbols									= new CSymbolBookOfRa[CSlotMachineBase.ReelsCount, CSlotMachineBase.SymbolsCount];
	}

	// Event Handlers
	//
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolBookOfRa _Symbol)
	{
		if(_SymbolIndex < 0 || _SymbolIndex >= CSlotMachineBase.SymbolsCount)
		{
			return;
		}

		m_Symbols[_ReelIndex, _SymbolIndex]				= _Symbol;
		m_SpinedReels[_ReelIndex]						+= 1;
		// ST_WILD is counted here as a scatter symbol for the stop sound and the spin extension.
		if(_Symbol.GetSymbolType() == ESymbolTypeBookOfRa.ST_WILD)
		{
			m_ScatterCount								+= 1;
		}

		int ReelCount			= m_Reels.Length;
		// Runs once per reel, when its last visible row has landed.
		if(m_SpinedReels[_ReelIndex] == CSlotMachineBase.SymbolsCount)
		{
			bool HasScatter			= false;
			for(int i = 0; i < CSlotMachineBase.SymbolsCount; i++)
			{
				if(m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeBookOfRa.ST_WILD)
				{
					HasScatter								= true;
					break;
				}
			}
			
			// A scatter sound plays only if this reel holds an ST_WILD and the scatter count plus
			// the reels still to stop could reach 3: with 5 reels, reel 1 and one scatter gives 1
			// + 5 − 1 − 1 = 4, but the last reel with one scatter gives 1.
			bool IsScatterSound	= HasScatter && !(m_ScatterCount + ReelCount - _ReelIndex - 1 < 3);
			// The scatter clip is picked by the running scatter count, so Scatters needs an entry
			// for each count that can reach this line.
			AudioClip StopSound				= (IsScatterSound) ? Scatters[m_ScatterCount - 1] : ReelStop;
			m_Audio.PlayOneShot(StopSound);

			// спин продолжения бонуса
			if(m_CanContinueSpin && m_ScatterCount >= 2 && _ReelIndex < ReelCount - 1)
			{
				StartCoroutine(DelayAction(StopSound.length, () => {
					m_Audio.Stop();
					m_Audio.PlayOneShot(ReelSpinBonus);
				}));
				float OffsetTime		= ScatterSpinTime;
				for(int i = _ReelIndex; i < ReelCount - 1; i++)
				{
					m_Reels[i + 1].ContinueSpin(OffsetTime, ScatterSpinSpeed);
					OffsetTime								+= ScatterSpinTime / 2;
				}
				m_CanContinueSpin						= false;
			}
		}
	}

	/// <summary>
	/// Counts down the pending stops; only the last one waits for the stop sound to end and then
	/// scores the grid.
	/// </summary>
	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolBookOfRa _Symbol)
	{
		m_SpinedSymbolsCount							-= 1;
		if(m_SpinedSymbolsCount > 0)
		{
			return;
		}

		// play reel stop effect
		m_Audio.Stop();
		StartCoroutine(DelayAction(ReelStop.length, () => {
			CheckPayLines();
			StopSpinButton.gameObject.SetActive(false);
			m_CanShowStopSpinButton									= false;
		}));
	}

	/// <summary>
	/// Called when the bonus panel closes: a finished bonus ends the round and starts the
	/// take-or-risk wait, a running bonus first expands its bonus icon and spins after that
	/// animation, and entering the bonus spins at once.
	/// </summary>
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		bool WasBonusGameActive = _IsBonusGameActive;
		m_IsBonusGameActive							= !_IsBonusGameFinished;
		SavePlayerStates();

		// выключаем ид анимации, если они были включены
		m_IsWonEffectEnabled						= false;
		m_WonLinesIndex								= 0;
		HideAllWonEffects();

		m_IsAutoSpin								= false;
		if(_IsBonusGameFinished) //end of bonus
		{
			m_WasBonusGamePlaing						= true;
			SetBonusIconType(ESymbolTypeBookOfRa.ST_INVALID);
			PlayWaitingTakeWon();
		}
		else if(WasBonusGameActive)
		{
			float FinishTime							= CheckBonusGameIcon();
			StartCoroutine(DelayAction(FinishTime, () =>
            {
				StartSpin();
            }));
		}
		else
		{
			StartSpin();
		}
	}

	public void OnRiskGameCardSelected()
	{
		TakeButton.interactable						= false;
		RiskButton.interactable						= false;
	}
	/// <summary>
	/// A loss clears the win and swaps Risk for Close, a dead heat keeps the win unchanged, and a
	/// win doubles it, for example 40 to 80.
	/// </summary>
	public void OnRiskGameFinished(ERiskResult _Result)
	{
		RiskButton.interactable						= true;
		if(_Result == ERiskResult.RR_Lost)
		{
			TakeButton.interactable						= false;
			RiskButton.gameObject.SetActive(false);
			CloseRiskButton.gameObject.SetActive(true);
			m_WinSum									= 0;
			WinText.text								= UserManager.Instance.FormatCredits(m_WinSum);
			SetTournamentsWin(m_WinSum);
			SavePlayerStates();
			m_Audio.PlayOneShot(RiskLost);
		}
		else
		{
			TakeButton.interactable						= true;

			PlayWaitingTakeWon();

			if(_Result == ERiskResult.RR_DeadHeat)
			{
				return;
			}
			m_WinSum									= m_WinSum * 2;
			WinText.text								= UserManager.Instance.FormatCredits(m_WinSum);
			SetTournamentsWin(m_WinSum);
			SavePlayerStates();

			m_Audio.PlayOneShot(RiskWon);
		}
	}
	/// <summary>
	/// Runs the credit check and the tournament check that TakeWin would have run, since the risk
	/// game can end with the win at zero.
	/// </summary>
	public void OnRiskGameHided()
	{
		CheckCredits();
		CheckTournamentsGame();
	}

	public override void ExitToLobby()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);

		Application.Quit();
	}
	/// <summary>
	/// The delay lets the close sound play before the scene changes.
	/// </summary>
	public override void ExitToFreeCredits()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () => {
			if(m_AdsSystem != null)
			{
				m_AdsSystem.Shutdown();
			}
			UserManager.Instance.SetPreviorsScene("Slot1");
			SceneManager.LoadScene("FreeCredits");
		}));
	}
	public override void ExitToTournaments()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () => {
			if(m_AdsSystem != null)
			{
				m_AdsSystem.Shutdown();
			}
			SceneManager.LoadScene("TournamentsMenu");
		}));
	}
	public void IncActivePayLines()
	{
		SetActivePayLinesCount(m_ActivePayLinesCount + 1);
	}
	public void DecActivePayLines()
	{
		SetActivePayLinesCount(m_ActivePayLinesCount - 1);
	}
	public void IncBetLine()
	{
		SetBetLineIndex(m_BetLineIndex + 1);
	}
	public void DecBetLine()
	{
		SetBetLineIndex(m_BetLineIndex - 1);
	}

	/// <summary>
	/// Debug path that opens the bonus panel with ten spins, the same steps HideWonEffect takes for
	/// a scatter win.
	/// </summary>
	public void OnCheatBonusButtonClick()
	{
		m_BonusSpinCount								= 10;
		m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
		if(m_IsTournamentActive && !m_IsBonusGameActive)
        {
			m_TournamentGame.SetUIVisible(false, true);
        }
		m_IsBonusGameActive								= true;
	}
	public void OnCheatSwitchEffectButtonClick()
	{
		DebugPanel.SetActive(!DebugPanel.activeSelf);
	}
	public void OnInfoButtonClick()
	{
		if(!IsButtonClickEnabled())
		{
			return;
		}

		// выключаем ид анимации, если они были включены
		m_IsWonEffectEnabled					= false;
		m_WonLinesIndex							= 0;
		HideAllWonEffects();

		m_MenuInfo.ShowInfoMenu();
		TryUpdateMenuInfo();
		m_ButtonsAudio.PlayOneShot(InfoClose);
	}
	public void OnAutoButtonClick()
	{
		if(!IsButtonClickEnabled())
		{
			return;
		}

		m_IsAutoSpin								= true;
		AutoButton.gameObject.SetActive(false);
		StopAutoButton.gameObject.SetActive(true);
		SpinButton.interactable						= false;
		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton						= false;
		m_ButtonsAudio.PlayOneShot(AutoStart);
	}
	/// <summary>
	/// If win effects are still cycling, the take, risk and spin controls that auto mode kept
	/// hidden are restored; otherwise only the auto button comes back.
	/// </summary>
	public void OnStopAutoButtonClick()
	{
		if(!IsButtonClickEnabled())
		{
			return;
		}

		m_IsAutoSpin								= false;
		if(m_IsWonEffectEnabled)
		{
			AutoButton.gameObject.SetActive(false);
			TakeButton.gameObject.SetActive(true);
			RiskButton.gameObject.SetActive(true);
			SpinButton.interactable						= true;
		}
		else
		{
			AutoButton.gameObject.SetActive(true);
		}
		StopAutoButton.gameObject.SetActive(false);
		m_ButtonsAudio.PlayOneShot(AutoStop);
	}

	/// <summary>
	/// Closes an open risk game first, so the doubled or kept win is what TakeWin credits.
	/// </summary>
	public void OnTakeButtonClick()
	{
		if(!IsButtonClickEnabled())
		{
			return;
		}
		//
		if(m_IsRiskGameActive)
		{
			OnCloseRiskButtonClick();
		}
		StopWaitingEfect();
		TakeButton.gameObject.SetActive(false);
		RiskButton.gameObject.SetActive(false);
		TakeWin();
		TryShowVideoAds();
	}
	/// <summary>
	/// Not debounced; it hides the win effects and stops the blinking so the risk panel takes over.
	/// </summary>
	public void OnRiskButtonClick()
	{
		m_IsRiskGameActive							= true;
		StopWaitingEfect();
		// выключаем ид анимации, если они были включены
		m_IsWonEffectEnabled						= false;
		m_WonLinesIndex								= 0;
		HideAllWonEffects();

		RiskButton.interactable						= false;
		m_RiskGame.ShowPanel();
	}

	public void OnCloseRiskButtonClick()
	{
		m_ButtonsAudio.PlayOneShot(InfoClose);
		m_IsRiskGameActive							= false;
		m_RiskGame.HidePanel();
		RiskButton.gameObject.SetActive(false);
		RiskButton.interactable						= true;

		CloseRiskButton.gameObject.SetActive(false);
		TakeButton.gameObject.SetActive(false);
		TakeButton.interactable						= true;
		TryShowVideoAds();
	}

	/// <summary>
	/// Moves the win into credits; the sound, text, score and save run only for a positive win.
	/// </summary>
	private void TakeWin()
	{
		m_IsWonEffectEnabled						= false;
		m_WonLinesIndex								= 0;
		HideAllWonEffects();

		m_Credits									+= m_WinSum;
		if(m_WinSum > 0 && m_Credits > 0)
		{
			m_Audio.PlayOneShot(TakeWon);
			CreditsText.text							= UserManager.Instance.FormatCredits(m_Credits);
			AddTournamentsScore(m_WinSum);
			m_WinSum									= 0;
			WinText.text								= UserManager.Instance.FormatCredits(m_WinSum);
			SetTournamentsWin(m_WinSum);
			SavePlayerStates();
		}

		// Runs even with no win, so the bet is refitted to the credits before the next spin.
		CheckCredits();
		CheckTournamentsGame();
	}
	/// <summary>
	/// Fits the bet to credits plus win: first the highest bet index from the current one down that
	/// fits the current line count, then the most lines from the current count down that fit that
	/// bet. With credits 30, bets {1, 2, 5}, index 2 and 10 lines, 5 × 10 = 50 does not fit, 2 × 10
	/// = 20 does, so index 1 with 10 lines. If even one line does not fit, credits are set to 1000,
	/// a video ad is shown and the check runs again.
	/// </summary>
	private bool CheckCredits()
	{
		if(m_IsTournamentActive)
		{
			return true;
		}

		bool IsCreditEnough							= false;
		// текущий баланс игрока
		long TotalCredits					= m_Credits + m_WinSum;
		// вычисляем доступное количество линий
		for(int i = m_BetLineIndex; i >= 0; i--)
		{
			// стоимость ставки от i-линии
			if(GetBetByIndex(i) * m_ActivePayLinesCount <= TotalCredits)
			{
				m_BetLineIndex							= i;
				break;
			}
		}
		for(int i = m_ActivePayLinesCount; i >= 1; i--)
		{
			if(GetBet() * i <= TotalCredits)
			{
				m_ActivePayLinesCount					= i;
				IsCreditEnough							= true;
				break;
			}
		}

		UpdateBetLineControls();

		if(!IsCreditEnough)
		{
			m_Credits									= 1000;
			CreditsText.text							= UserManager.Instance.FormatCredits(m_Credits);
			if(m_AdsSystem != null)
			{
				m_AdsSystem.ShowVideo();
			}
			return CheckCredits();
		}
		return true;
	}

	/// <summary>
	/// Disables every control and shows the game-over menu, or the tournament-over menu with the
	/// final score.
	/// </summary>
	public void GameOver()
	{
		InfoButton.interactable						= false;
		AutoButton.gameObject.SetActive(false);
		AutoButton.interactable						= false;
		StopAutoButton.gameObject.SetActive(false);
		RiskButton.interactable						= false;
		DecBetLineButton.interactable				= false;
		IncBetLineButton.interactable				= false;
		DecLinesButton.interactable					= false;
		IncLinesButton.interactable					= false;
		TakeButton.interactable						= false;
		SpinButton.interactable						= false;
		StopSpinButton.interactable					= false;
		m_ButtonsAudio.PlayOneShot(InfoClose);

		if(!m_IsTournamentActive)
		{
			m_MenuInfo.ShowGameOverMenu();
		}
		else
        {
			m_TournamentGame.GameOver();
			m_MenuInfo.ShowTournamentOverMenu(m_TournamentGame.GetScore());
        }
	}

	// Grow Logic
	//
	private void SetActivePayLinesCount(int _Count)
	{
		if(!IsButtonClickEnabled())
		{
			return;
		}

		if(_Count < 1 || _Count > m_PayLines.Length)
		{
			return;
		}
		// выключаем ид анимации, если они были включены
		m_IsWonEffectEnabled					= false;
		m_WonLinesIndex							= 0;
		HideAllWonEffects();

		for(int i = 0; i < m_ActivePayLinesCount; i++)
		{
			m_PayLines[i].HideLine();
		}

		m_ActivePayLinesCount						= _Count;
		for(int i = 0; i < m_ActivePayLinesCount; i++)
		{
			m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
		}
		UpdateBetLineControls();
		TryUpdateMenuInfo();
		m_ButtonsAudio.PlayOneShot(Lines);
		SavePlayerStates();
	}

	/// <summary>
	/// Accepts only indices inside BetLineConfig; out-of-range requests are dropped without sound
	/// or save.
	/// </summary>
	private void SetBetLineIndex(int _Index)
	{
		if(!IsButtonClickEnabled())
		{
			return;
		}

		if(_Index < 0 || _Index >= BetLineConfig.Length)
		{
			return;
		}
		m_BetLineIndex								= _Index;
		// выключаем ид анимации, если они были включены
		m_IsWonEffectEnabled					= false;
		m_WonLinesIndex							= 0;
		HideAllWonEffects();

		UpdateBetLineControls();
		TryUpdateMenuInfo();
		m_ButtonsAudio.PlayOneShot(Bet);
		SavePlayerStates();
	}

	/// <summary>
	/// Refreshes the bet texts and enables bet and line changes only when the machine is idle: no
	/// auto spin, bonus, win effect, risk game, pending reel stops or untaken win.
	/// </summary>
	private void UpdateBetLineControls()
	{
		BetText.text							= UserManager.Instance.FormatBet(GetBet() * m_ActivePayLinesCount);
		LinesText.text							= m_ActivePayLinesCount.ToString();
		BetLineText.text						= UserManager.Instance.FormatBet(GetBet());

		// Increases are offered only if the resulting total bet still fits the credits; decreases
		// only need a value above the minimum.
		bool CanIncLines					= (m_ActivePayLinesCount < m_PayLines.Length) && (GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits);
		bool CanIncBetLine				= (m_BetLineIndex < BetLineConfig.Length - 1) && (GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits);

		bool IsButtonsBetLinesEnabled						= !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

		IncLinesButton.interactable				= IsButtonsBetLinesEnabled && CanIncLines;
		IncBetLineButton.interactable			= IsButtonsBetLinesEnabled && CanIncBetLine;
		DecLinesButton.interactable				= IsButtonsBetLinesEnabled && (m_ActivePayLinesCount > 1);
		DecBetLineButton.interactable			= IsButtonsBetLinesEnabled && (m_BetLineIndex > 0);

		// Hides lines above the active count, which matters after CheckCredits lowers the line
		// count.
		for(int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
		{
			m_PayLines[i].HideLine();
		}
	}

	private void SetBaseGameControlsVisible(bool _IsVisible)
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

		if(!_IsVisible)
        {
			for(int i = 0; i < m_PayLines.Length; i++)
            {
				m_PayLines[i].HideLine();
			}
        }
	}

	private void TryUpdateMenuInfo()
	{
		if(!m_MenuInfo.isActiveAndEnabled)
		{
			return;
		}

		m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
	}

	// Symbols Logick

	public override Vector2 CoordToPos(Vector2 _Coord)
	{
		return new Vector2(
			(_Coord.x - CSlotMachineBase.ReelsCount / 2) * CellSize.x,
			(_Coord.y - CSlotMachineBase.SymbolsCount / 2) * CellSize.y
		);
	}
	/// <summary>
	/// Each call for the same row hands out the next label slot, alternating around the center:
	/// counters 0, 1, 2, 3, 4 give 0, −1, 1, −2, 2 slots, times 0.256 with the default cell.
	/// </summary>
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
		float SymbolLabelOffset						= CellSize.y / LabelOnSymbol;
		int VerticalOffset						= m_LeftLabelPositionYOffsets[_SymbolIndex];
		m_LeftLabelPositionYOffsets[_SymbolIndex]	+= 1;
		// Если число не делится нацело, то инвертируем последовательность: -1, 0, 1, -2, 2, -3, 3, ...
		if(VerticalOffset % 2 != 0)
		{
			VerticalOffset							= (-VerticalOffset - 1);
		}
		return (VerticalOffset / 2) * SymbolLabelOffset;
	}
	/// <summary>
	/// Uses its own counters, so left and right labels on the same row are spread independently.
	/// </summary>
	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		float SymbolLabelOffset						= CellSize.y / LabelOnSymbol;
		int VerticalOffset						= m_RightLabelPositionYOffsets[_SymbolIndex];
		m_RightLabelPositionYOffsets[_SymbolIndex]	+= 1;
		// Если число не делится нацело, то инвертируем последовательность: -1, 0, 1, -2, 2, -3, 3, ...
		if(VerticalOffset % 2 != 0)
		{
			VerticalOffset							= (VerticalOffset * -1 - 1);
		}
		return (VerticalOffset / 2) * SymbolLabelOffset;
	}

	/// <summary>
	/// Scores the landed grid: for each active pay line it finds the match run from the reading
	/// start with ST_WILD substituting, and a pure ST_WILD run; then it scores ST_WILD anywhere on
	/// the grid; then it updates the win and decides the next step.
	/// </summary>
	private void CheckPayLines()
	{
		m_WonLinesIndex										= 0;
		m_IsWonEffectEnabled								= false;
		// Scatter lines made by CreateScatterLine are destroyed here; the shared pay line
		// instances are only dropped from the list.
		foreach (var WonLine in m_WonLines)
			if (System.Array.IndexOf(m_PayLines, WonLine.m_PayLine) < 0)
				Destroy(WonLine.m_PayLine.gameObject);
		m_WonLines.Clear();

		for(int i = 0; i < m_ActivePayLinesCount; i++)
		{
			List<int> CommonSymbolsFromStart				= new List<int>();
			List<CSymbolBookOfRa> CommonIconsFromStart		= new List<CSymbolBookOfRa>();
			List<int> ScatrerSymbolsFromStart				= new List<int>();
			List<CSymbolBookOfRa> ScatterIconsFromStart		= new List<CSymbolBookOfRa>();

			Vector2[] Cells								= PayLinesConfig.GetLineCells(i);
			int FirstIndex								= (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight) ? 0 : Cells.Length - 1;
			CSymbolBookOfRa PrevSymbol					= m_Symbols[(int)Cells[FirstIndex].x, (int)Cells[FirstIndex].y];
			ESymbolTypeBookOfRa PrevSymbolType			= PrevSymbol.GetSymbolType();
			// A leading ST_WILD leaves the line type unset, so the first non-wild symbol later on
			// fixes it.
			ESymbolTypeBookOfRa CurrSymbolType			= (PrevSymbolType == ESymbolTypeBookOfRa.ST_WILD) ? ESymbolTypeBookOfRa.ST_INVALID : PrevSymbolType;

			// Добавляем первый символ
			CommonSymbolsFromStart.Add(FirstIndex);
			CommonIconsFromStart.Add(PrevSymbol);

			if(PrevSymbolType == ESymbolTypeBookOfRa.ST_WILD)
			{
				ScatrerSymbolsFromStart.Add(FirstIndex);
				ScatterIconsFromStart.Add(PrevSymbol);
			}

			for(int j = 1; j < Cells.Length; j++)
			{
				int CurrIndex							= (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight) ? j : FirstIndex - j;
				CSymbolBookOfRa CurrSymbol				= m_Symbols[(int)Cells[CurrIndex].x, (int)Cells[CurrIndex].y];
				ESymbolTypeBookOfRa SymbolType			= CurrSymbol.GetSymbolType();

				// The run ends at the first symbol that differs from the fixed type and is not
				// ST_WILD.
				if(CurrSymbolType != ESymbolTypeBookOfRa.ST_INVALID && CurrSymbolType != SymbolType && SymbolType != ESymbolTypeBookOfRa.ST_WILD)
				{
					break;
				}

				// PrevSymbol follows the last non-wild symbol in the run, so its minimum size and
				// cost price the whole run.
				if(SymbolType != ESymbolTypeBookOfRa.ST_WILD)
				{
					CurrSymbolType							= SymbolType;
					PrevSymbol								= CurrSymbol;
				}
				CommonSymbolsFromStart.Add(CurrIndex);
				CommonIconsFromStart.Add(CurrSymbol);

				// The ST_WILD run grows only while the previous and current symbols are both
				// ST_WILD; any other pair empties it, so W W A leaves it empty.
				if(PrevSymbolType == ESymbolTypeBookOfRa.ST_WILD && SymbolType == ESymbolTypeBookOfRa.ST_WILD)
				{
					ScatrerSymbolsFromStart.Add(CurrIndex);
					ScatterIconsFromStart.Add(CurrSymbol);
				}
				else
				{
					ScatrerSymbolsFromStart.Clear();
					ScatterIconsFromStart.Clear();
				}
				PrevSymbolType							= SymbolType;
			}
			int IntSymbolsFromStartCount			= CommonSymbolsFromStart.Count;
			int IntSymbolsMinCount					= PrevSymbol.GetMinSize();

			int ScatterSymbolsFromStart				= ScatrerSymbolsFromStart.Count;
			// With no ST_WILD run the minimum stays at the reel count, which an empty run never
			// reaches, so only the symbol run can qualify.
			int ScatterSymbolsMinCount				= GetReelsCount();
			if(ScatterSymbolsFromStart != 0)
			{
				ScatterSymbolsMinCount					= ScatterIconsFromStart[0].GetMinSize();
			}

			if(IntSymbolsFromStartCount < IntSymbolsMinCount && ScatterSymbolsFromStart < ScatterSymbolsMinCount )
			{
				continue;
			}

			// Cost comes from the run length, for example cost 10 for 3 symbols at bet 2 gives 20.
			long LineWon							= (long)PrevSymbol.GetCost(IntSymbolsFromStartCount) * GetBet();
			long ScatterWon							= 0;
			if(ScatterSymbolsFromStart != 0)
			{
				ScatterWon								= (long)ScatterIconsFromStart[0].GetCost(ScatterSymbolsFromStart) * GetBet();
			}

			// Only the higher of the symbol run win and the ST_WILD run win is paid for a line.
			if(LineWon > ScatterWon)
			{
				float EffectTime						= WonEffectTime;
				EWonType WonType						= EWonType.WT_BASE;
				AudioClip WonSound						= IconsWonShort[(int)CurrSymbolType];
				if(IntSymbolsFromStartCount >= ExtraWonEffectIconCount)
				{
					EffectTime								= ExtraWonEffectTime;
					WonType									= EWonType.WT_EXTRA;
					WonSound								= IconsWonLong[(int)CurrSymbolType];
				}

				// The first won line greys the whole grid; later calls return early because
				// m_WonLines is no longer empty, and the won icons are then marked on top.
				SetGreyscaleIconMode();
				foreach(CSymbolBookOfRa Icon in CommonIconsFromStart)
				{
					Icon.ShowWonEffect(WonType);
				}
				m_WonLines.Add(new CWonLineBookOfRa(LineWon, m_PayLines[i], CommonSymbolsFromStart, CommonIconsFromStart, EffectTime, WonType, m_Audio, WonSound));

				m_WinSum								+= LineWon;
			}
			else
			{
				SetGreyscaleIconMode();
				foreach(CSymbolBookOfRa Icon in CommonIconsFromStart)
				{
					Icon.ShowWonEffect(EWonType.WT_BASE);
				}
				m_WonLines.Add(new CWonLineBookOfRa(ScatterWon, m_PayLines[i], ScatrerSymbolsFromStart, ScatterIconsFromStart, WonEffectTime, EWonType.WT_BASE, m_Audio, IconsWonShort[0]));

				m_WinSum								+= ScatterWon;
			}

		} // for(int i = 0; i < m_ActivePayLinesCount; i++)

		// Обработка символов бонусной игры
		List<Vector2> ScatterCells					= new List<Vector2>();
		List<int> BonusSymbolsIndex					= new List<int>();
		List<CSymbolBookOfRa> BonusIcons			= new List<CSymbolBookOfRa>();
		int BonusCount						= 0;
		for(int x = 0; x < CSlotMachineBase.ReelsCount; x++)
        {
			for(int y = 0; y < CSlotMachineBase.SymbolsCount; y++)
			{
				CSymbolBookOfRa Icon						= m_Symbols[x, y];
				if(Icon.GetSymbolType() != ESymbolTypeBookOfRa.ST_WILD)
				{
					continue;
				}
				ScatterCells.Add(new Vector2(x, y));
				BonusIcons.Add(Icon);
				BonusSymbolsIndex.Add(BonusCount++);
			}
        }

		if(BonusIcons.Count > 0 && BonusIcons[0].GetMinSize() <= BonusCount)
		{
			SetGreyscaleIconMode();
			CPayLine ScatterLine						= CreateScatterLine(ScatterCells);
			// The scatter pays on total stake: cost 2 at bet 1 with 10 lines gives 2 × 1 × 10 =
			// 20.
			long ScatterSumWin							= (long)BonusIcons[0].GetCost(BonusCount) * GetBet() * m_ActivePayLinesCount;
			m_WonLines.Add(new CWonLineBookOfRa(ScatterSumWin, ScatterLine, BonusSymbolsIndex, BonusIcons, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, IconsWonScatter));

			m_WinSum									+= ScatterSumWin;
			// Take and Risk stay off because finishing this scatter line opens the bonus panel in
			// HideWonEffect.
			TakeButton.interactable						= false;
			RiskButton.interactable						= false;
		}

		WinText.text				= UserManager.Instance.FormatCredits(m_WinSum);
		SetTournamentsWin(m_WinSum);
		SavePlayerStates();

		// Outside tournaments the credit check may lower the bet and line count before the next
		// spin.
		if((!m_IsTournamentActive) && !CheckCredits()) //игра закончена
		{
			return;
		}

		if(m_IsBonusGameActive)
		{
			m_BonusGame.SetWinText(m_WinSum);
		}

		// No win and a finished tournament ends here, since CheckTournamentsGame has already shown
		// the game-over screen.
		if(m_WonLines.Count <= 0 && !CheckTournamentsGame())
        {
			return;
        }

		if(!m_IsAutoSpin)
		{
			SpinButton.interactable						= true;
			AutoButton.gameObject.SetActive(false);
		}

		//really won
		if(m_WonLines.Count > 0)
		{
			if(!m_IsAutoSpin)
			{
				TakeButton.gameObject.SetActive(true);
				RiskButton.gameObject.SetActive(true);
			}
			m_IsWonEffectShowFirstTime				= true;
			ShowAllWonEffects();
		}
		else if(m_IsBonusGameActive)
		{
			float Timeout							= CheckBonusGameIcon();
			StartCoroutine(DelayAction(Timeout, () => {
				OnBonusEffectFinished();
			}));
		}
		else if(m_IsAutoSpin)
		{
			TakeWin();
			StartCoroutine(DelayAction(AutoSpinTimeout, () =>
			{
				StartSpin();
			}));
		}
	}

	/// <summary>
	/// Greys every landed symbol, but only in grayscale mode and only before the first won line is
	/// recorded.
	/// </summary>
	private void SetGreyscaleIconMode()
	{
		if(m_CheatEffectType != EEffectType.ET_Grayscale)
		{
			return;
		}

		// если какие-либо комбинации найдены, т.е. есть линии, то отображаем иконки в обычном варианте
		// иначе оставляем в режиме черно-белых иконок
		if(m_WonLines.Count > 0)
		{
			return;
		}
		foreach(CSymbolBookOfRa Symbol in m_Symbols)
		{
			if(Symbol != null)
			{
				Symbol.SetGrayScaleMode();
			}
		}
	}
	/// <summary>
	/// Starts the cycle from the first won line; bonus background music pauses while the win
	/// effects play.
	/// </summary>
	private void ShowAllWonEffects()
	{
		m_IsWonEffectEnabled					= true;
		m_WonEffectTime							= 0.0f;
		m_WonLinesIndex							= 0;

		if(m_IsBonusGameActive)
		{
			m_BonusBackAudio.Pause();
		}

		ShowWonEffect();
	}

	/// <summary>
	/// Stops the current sound and returns every pay line and landed symbol to its base look.
	/// </summary>
	private void HideAllWonEffects()
	{
		if(m_Audio.isPlaying)
		{
			m_Audio.Stop();
		}
		foreach(CPayLine _PayLine in m_PayLines)
		{
			_PayLine.HideOutLines();
			_PayLine.SetLabelBaseColor();
		}
		foreach(CSymbolBookOfRa _Symbol in m_Symbols)
		{
			if(_Symbol != null)
			{
				_Symbol.SetBaseColor();
				_Symbol.HideWonEffect();
			}
		}
	}


	/// <summary>
	/// Shows one won line; on the first pass it stays for the line's own time, later for
	/// WonEffectShowSecondTime.
	/// </summary>
	private void ShowWonEffect()
	{
		SetDarkColor();
		CWonLineBookOfRa Line					= m_WonLines[m_WonLinesIndex];
		m_EffectTimeout							= m_IsWonEffectShowFirstTime ? Line.GetShowTime() : WonEffectShowSecondTime;

		if(Line.IsScatter())
		{
			foreach(CSymbolBookOfRa _Symbol in m_Symbols)
			{
				_Symbol.HideWonEffect();
			}
		}
		Line.ShowWonEffect(m_IsWonEffectShowFirstTime);
	}

	/// <summary>
	/// Ends the current won line and shows the next; after the last one a scatter win opens the
	/// bonus round, a bonus spin expands its bonus icon, auto mode takes the win and spins again,
	/// and otherwise the cycle repeats with the first repeat also starting the take-or-risk wait.
	/// </summary>
	private void HideWonEffect()
	{
		m_WonEffectTime							= 0.0f;
		bool IsScatter							= m_WonLines[m_WonLinesIndex].IsScatter();
		m_WonLines[m_WonLinesIndex].HideWonEffect(false);

		m_WonLinesIndex							+= 1;
		if(m_WonLinesIndex < m_WonLines.Count)
		{
			ShowWonEffect();
			return;
		}
		m_IsWonEffectEnabled					= false;
		bool NewShowFirst						= m_IsWonEffectShowFirstTime;
		m_IsWonEffectShowFirstTime				= false;
		m_WonLinesIndex							= 0;
		foreach(CPayLine _PayLine in m_PayLines)
		{
			_PayLine.HideOutLines();
			_PayLine.SetLabelBaseColor();
		}

		if(m_IsBonusGameActive)
		{
			m_BonusBackAudio.Play();
		}

		// A scatter win sets BonusSpinCount free spins, or adds them during a bonus, so a
		// retrigger with 3 spins left and 10 per trigger gives 13.
		if(IsScatter)
		{
			SetDarkColor();
			if(!m_IsBonusGameActive)
			{
				m_BonusSpinCount						= BonusSpinCount;
			}
			else
			{
				m_BonusSpinCount						+= BonusSpinCount;
			}
			m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
			if(m_IsTournamentActive && !m_IsBonusGameActive)
			{
				m_TournamentGame.SetUIVisible(false, true);
			}
			m_IsBonusGameActive						= true;
			SavePlayerStates();
		}
		else if(m_IsBonusGameActive)
		{
			float Timeout							= CheckBonusGameIcon();
			StartCoroutine(DelayAction(Timeout, () => {
				OnBonusEffectFinished();
			}));
		}
		else if(m_IsAutoSpin)
		{
			TakeWin();
			// если время закончилось, прерываем игру
			if(!m_IsAutoSpin)
			{
				return;
			}
			StartCoroutine(DelayAction(AutoSpinTimeout, () => {
				StartSpin();
			}));
		}
		else
		{
			ShowAllWonEffects();
			if(NewShowFirst)
			{
				PlayWaitingTakeWon();
			}
		}
	}

	/// <summary>
	/// Darkens the landed symbols only in grayscale mode; pay line labels are darkened in every
	/// mode.
	/// </summary>
	private void SetDarkColor()
	{
		if(m_CheatEffectType == EEffectType.ET_Grayscale)
		{
			foreach(CSymbolBookOfRa _Symbol in m_Symbols)
			{
				_Symbol.SetDarkColor();
			}
		}
		foreach(CPayLine _PayLine in m_PayLines)
		{
			_PayLine.SetLabelDarkColor();
		}
	}

	/// <summary>
	/// The remaining spins are zeroed, and Take and Risk are shown without auto controls, so the
	/// bonus win must be taken or risked by hand.
	/// </summary>
	private void FinishBonusGame()
	{
		m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
		m_BonusSpinCount							= 0;
		TakeButton.gameObject.SetActive(true);
		RiskButton.gameObject.SetActive(true);
		AutoButton.gameObject.SetActive(false);
		StopAutoButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Coroutine helper behind all timed steps; Unity stops these coroutines when this object is
	/// disabled or destroyed, so the callbacks never run then.
	/// </summary>
	private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
	{
		yield return new WaitForSeconds(_DeltaTime);
		_Callback();
	}

	/// <summary>
	/// Expands the chosen bonus symbol: it finds at most one cell per reel holding it, turns the
	/// other cells of those reels into the bonus symbol one by one, pays every active line in turn,
	/// and returns the seconds the whole sequence takes.
	/// </summary>
	private float CheckBonusGameIcon()
	{
		// выключаем ид анимации, если они были включены
		HideAllWonEffects();

		List<Vector2> ScatterCells					= new List<Vector2>();
		List<int> BonusSymbolsIndex					= new List<int>();
		List<CSymbolBookOfRa> BonusIcons			= new List<CSymbolBookOfRa>();
		for(int x = 0; x < CSlotMachineBase.ReelsCount; x++)
        {
			for(int y = 0; y < CSlotMachineBase.SymbolsCount; y++)
			{
				CSymbolBookOfRa Icon						= m_Symbols[x, y];
				if(Icon.GetSymbolType() != GetBonusIconType())
				{
					continue;
				}
				ScatterCells.Add(new Vector2(x, y));
				BonusIcons.Add(Icon);
				// The break keeps one bonus cell per reel, so BonusCount is the number of reels
				// showing the symbol, not the number of symbols.
				BonusSymbolsIndex.Add(x);
				break;
			}
        }
		int BonusCount					= BonusIcons.Count;
		// Too few reels with the bonus symbol pay nothing, and the returned zero lets the caller
		// continue at once.
		if(BonusCount == 0 || BonusCount < BonusIcons[0].GetMinSize())
		{
			return 0.0f;
		}

		// hide all others icons
		foreach(CSymbolBookOfRa _Symbol in m_Symbols)
		{
			_Symbol.HideWonEffect();
		}
		if(m_CheatEffectType == EEffectType.ET_Grayscale)
		{
			foreach(CSymbolBookOfRa Icon in BonusIcons)
			{
				Icon.SetDefaultMode();
			}
		}

		// change ScatterWild icons to place BonusIcons
		RuntimeAnimatorController BonusAnimatorController				= BonusIcons[0].GetAnimatorController();
		float Offset						= 0.0f;
		for(int x = 0; x < CSlotMachineBase.ReelsCount; x++)
        {
			for(int y = 0; y < CSlotMachineBase.SymbolsCount; y++)
            {
				CSymbolBookOfRa Icon						= m_Symbols[x, y];
				if(Icon.GetSymbolType() == GetBonusIconType())
				{
					continue;
				}
				// Offset is still zero here, so every non-bonus symbol greys on the next frame.
				StartCoroutine(DelayAction(Offset, () => {
					Icon.SetGrayScaleMode();
				}));
			}
        }

		// Each cell of a bonus reel is converted in turn, one BonusSetingIconTimeout apart: with
		// 0.25, six conversions finish at 1.5 seconds.
		foreach(Vector2 Pos in ScatterCells)
        {
			for(int y = CSlotMachineBase.SymbolsCount - 1; y >= 0; y--)
            {
				CSymbolBookOfRa Icon						= m_Symbols[(int)Pos.x, y];
				if(Icon.GetSymbolType() != GetBonusIconType())
				{
					Offset										+= BonusSetingIconTimeout;
					StartCoroutine(DelayAction(Offset, () => {
						Icon.SetDefaultMode();
					}));
					StartCoroutine(DelayAction(Offset, () => {
						Icon.SetBonusAnimatorController(BonusAnimatorController);
					}));
					StartCoroutine(DelayAction(Offset, () => {
						m_Audio.PlayOneShot(IconsSetBonus);
					}));
				}
            }
        }

		// создаем условные цепочки для выигрышных линий
		List<CWonLineBookOfRa> WonLines				= new List<CWonLineBookOfRa>();
		// Every active line pays the same sum, cost for the reel count times bet: cost 5 at bet 2
		// adds 10 per line, 100 over 10 lines.
		long BonusIconSum				= (long)BonusIcons[0].GetCost(BonusCount) * GetBet();
		List<CSymbolBookOfRa> SpecialIcons			= new List<CSymbolBookOfRa>();
		for(int i = 0; i < m_ActivePayLinesCount; i++)
		{
			Vector2[] Cells												= PayLinesConfig.GetLineCells(i);
			List<CSymbolBookOfRa> LineIcons								= new List<CSymbolBookOfRa>();
			// A line's icons are its cells on reels that hold the bonus symbol.
			for(int j = 0; j < ScatterCells.Count; j++)
			{
				for(int k = 0; k < Cells.Length; k++)
				{
					Vector2 BonusIcon											= ScatterCells[j];
					if(BonusIcon.x == Cells[k].x)
					{
						CSymbolBookOfRa _SpecialIcon									= m_Symbols[(int)Cells[k].x, (int)Cells[k].y];
						LineIcons.Add(_SpecialIcon);
						SpecialIcons.Add(_SpecialIcon);
					}
				}
			}
			WonLines.Add(new CWonLineBookOfRa(BonusIconSum, m_PayLines[i], BonusSymbolsIndex, LineIcons, 0.0f, EWonType.WT_BONUS, m_Audio, IconsWonBonus));
		}

		// в конце цепочки отображем эффект(анимацию)
		foreach(CSymbolBookOfRa _SpecialIcon in SpecialIcons)
        {
			StartCoroutine(DelayAction(Offset + BonusPlayEffectTimeout, () => {
				_SpecialIcon.ShowWonEffect(EWonType.WT_BONUS);
			}));
        }

		// Lines are shown one after another, each for BonusPlayEffectTimeout, and the win grows
		// when each line appears rather than all at once.
		for(int i = 0; i < WonLines.Count; i++)
		{
			CWonLineBookOfRa Line						= WonLines[i];
			Offset											+= BonusPlayEffectTimeout;
			StartCoroutine(DelayAction(Offset, () => {
				SetDarkColor();
			}));
			StartCoroutine(DelayAction(Offset, () => {
				Line.ShowWonEffect(false);
				m_WinSum										+= BonusIconSum;
				WinText.text							= UserManager.Instance.FormatCredits(m_WinSum);
				SetTournamentsWin(m_WinSum);
				m_BonusGame.SetWinText(m_WinSum);
			}));
			StartCoroutine(DelayAction(Offset + BonusPlayEffectTimeout, () => {
				Line.HideWonEffect(false);
			}));
		}

		Offset										+= BonusPlayEffectTimeout;
		StartCoroutine(DelayAction(Offset, () => {
			HideAllWonEffects();
		}));

		SavePlayerStates();

		// Callers wait this long before spinning again or finishing the bonus, so the animation
		// always completes first.
		return Offset;
	}

	/// <summary>
	/// Ends the bonus round when no free spins are left; otherwise starts the next free spin.
	/// </summary>
	private void OnBonusEffectFinished()
	{
		if(m_BonusSpinCount <= 0)
		{
			FinishBonusGame();
			return;
		}
		StartSpin();
	}

	/// <summary>
	/// Enables Take and Risk and restarts the blinking loop, cancelling a repeat still scheduled
	/// from an earlier start.
	/// </summary>
	private void PlayWaitingTakeWon()
	{
		TakeButton.interactable						= true;
		RiskButton.interactable						= true;

		m_IsWaitingEnabled							= true;
		if (m_WaitingCoroutine != null) StopCoroutine(m_WaitingCoroutine);
		PlayWaitingEffect();
		
	}
	/// <summary>
	/// One cycle swaps the lit button four times, at 0, 0.5, 1.0 and 1.5 seconds with the default 2
	/// seconds, then schedules itself again while waiting is enabled.
	/// </summary>
	private void PlayWaitingEffect()
	{
		if(!m_IsWaitingEnabled)
		{
			return;
		}

		float TimeOut				= 0.0f;
		int Count					= 4;
		for(int i = 0; i < Count; i++)
		{
			TimeOut						= PlayWaitingEffectTime / Count * i;
			bool IsTakeEnabled			= ((i % 2) == 0);
			StartCoroutine(DelayAction(TimeOut, () =>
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
	/// <summary>
	/// Both sprites are set lit before the flag is cleared, because SetTakeRiskButtonSprite ignores
	/// every call once waiting is off, which also silences steps still pending.
	/// </summary>
	private void StopWaitingEfect()
	{
		SetTakeRiskButtonSprite(true, true);
		m_IsWaitingEnabled							= false;
	}
	void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
	{
		if(!m_IsWaitingEnabled)
		{
			return;
		}
		TakeButton.image.sprite						= _IsTakeEnabled	? TakeButtonEnabledSprite	: TakeButtonDisabledSprite;
		RiskButton.image.sprite						= _IsRiskEnabled	? RiskButtonEnabledSprite	: RiskButtonDisabledSprite;
	}

	/// <summary>
	/// Outside a tournament the state goes to ObscuredPrefs and UserManager; in a tournament it
	/// goes only to the tournament game, so base credits are untouched.
	/// </summary>
	public override void SavePlayerStates()
	{
		if(!m_IsTournamentActive)
		{
			ObscuredPrefs.SetBool("IsBonusGameActive", m_IsBonusGameActive);
			ObscuredPrefs.SetInt("BonusIconType",  (int)m_BonusIconType);
			ObscuredPrefs.SetInt("BonusSpinCount", (int)m_BonusSpinCount);
			ObscuredPrefs.Save();

			UserManager.Instance.SetLinesCount(m_ActivePayLinesCount);
			UserManager.Instance.SetBetIndex(m_BetLineIndex);
			UserManager.Instance.SetWinSum(m_WinSum);
			UserManager.Instance.SaveUserStates(m_Credits);
		}
		else
		{
			m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
		}
	}

	/// <summary>
	/// The tournament flag is read first because it decides which source every other value comes
	/// from.
	/// </summary>
	private void LoadPlayerStates()
	{
		m_IsTournamentActive							= ObscuredPrefs.GetBool("IsTournamentActive");
		if(!m_IsTournamentActive)
		{
			m_Credits										= (ObscuredPrefs.HasKey("Credits")) ? ObscuredPrefs.GetLong("Credits") : DefaultCredits;
			m_ActivePayLinesCount							= UserManager.Instance.MaxLines;
			m_BetLineIndex									= (ObscuredPrefs.HasKey("BetIndex")) ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
			m_WinSum										= (ObscuredPrefs.HasKey("WinSum")) ? ObscuredPrefs.GetInt("WinSum") : 0;
			m_IsBonusGameActive								= (ObscuredPrefs.HasKey("IsBonusGameActive")) ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
			m_BonusIconType									= (ObscuredPrefs.HasKey("BonusIconType")) ? ObscuredPrefs.GetInt("BonusIconType") : (int)ESymbolTypeBookOfRa.ST_INVALID;
			m_BonusSpinCount								= (ObscuredPrefs.HasKey("BonusSpinCount")) ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
		}
		else
		{
			CCurrentTournamentData CurrData					= UserManager.Instance.GetCurrentTournament();

			m_Credits										= DefaultCredits;
			m_ActivePayLinesCount							= UserManager.Instance.MaxLines;
			m_BetLineIndex									= 0;
			m_TournamentBet									= CurrData.m_Bet;
			m_WinSum										= CurrData.m_WinSum;
			m_IsBonusGameActive								= CurrData.m_IsBonusGameActive;
			m_BonusIconType									= CurrData.m_BonusIconType;
			m_BonusSpinCount								= CurrData.m_BonusSpinCount;

			m_TournamentGame.LoadPlayerStates(CurrData.m_ID, CurrData.m_Score, CurrData.m_SpinCount, CurrData.m_TimeLeft); //меняет m_WinSum и m_BetLineIndex
        }
	}

	/// <summary>
	/// Shows at most one video ad after a finished bonus round, since the flag is cleared on the
	/// first call.
	/// </summary>
	private void TryShowVideoAds()
	{
		if(!m_WasBonusGamePlaing)
		{
			return;
		}
		m_WasBonusGamePlaing						= false;
		if(m_AdsSystem != null)
		{
			m_AdsSystem.ShowVideo();
		}
	}

	/// <summary>
	/// Returns true at most once per ButtonDisabledTime and restarts that window, so calling it
	/// consumes the click.
	/// </summary>
	private bool IsButtonClickEnabled()
	{
		if(m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			return false;
		}
		m_ButtonDisabledTimeout						= 0.0f;
		return true;
	}

	private void SetTournamentsWin(long _Win)
	{
		if(!m_IsTournamentActive)
        {
			return;
        }
		m_TournamentGame.SetWin(_Win);

	}
	private void AddTournamentsScore(long _Score)
	{
		if(!m_IsTournamentActive)
		{
			return;
		}
		m_TournamentGame.AddScore(_Score);

	}
	/// <summary>
	/// Ends a tournament only outside bonus rounds and when the tournament game refuses to
	/// continue; auto spin is stopped first.
	/// </summary>
	private bool CheckTournamentsGame()
	{
		if(m_IsTournamentActive && !m_IsBonusGameActive && !m_TournamentGame.CanContinueGame())
        {
			m_IsAutoSpin							= false;
			GameOver();
			return false;
        }
		return true;
	}
	/// <summary>
	/// Defers the check while win effects, reel stops or a bonus round are running; TakeWin and
	/// CheckPayLines run the check later.
	/// </summary>
	public override void OnTournamentTimeFinushed()
	{
		if(m_WonLinesIndex < m_WonLines.Count || m_SpinedSymbolsCount > 0 || m_IsBonusGameActive)
		{
			return;
		}
		CheckTournamentsGame();
	}

	// --------------------------
	// Сервисные функции

	public void RestoreSymbolInBonusReel()
	{
		for(int x = 0; x < CSlotMachineBase.ReelsCount; x++)
        {
			for(int y = 0; y < CSlotMachineBase.SymbolsCount; y++)
			{
				CSymbolBookOfRa Symbol						= m_Symbols[x, y];
				Symbol.SetBaseAnimatorController();
			}
		}
	}

	/// <summary>
	/// Refreshes each symbol of the bonus reel set, including symbols outside the visible rows.
	/// </summary>
	public void LoadSymbolInBonusReel()
	{
		foreach(CReelBookOfRa Reel in m_Reels_Bonus)
		{
			foreach(CSymbolBookOfRa Symbol in Reel.m_Symbols)
			{
				Symbol.SetSymbolInIcon();
			}
		}
	}
}
