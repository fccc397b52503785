/*
 * Runs one slot machine scene. StartSpin charges the bet, or counts down a bonus or tournament
 * spin, and then spins the active reel set. The reels report each landed symbol back through
 * OnSymbolFinished and OnSymbolStopped, and once the last symbol stops, CheckPayLines scores the
 * grid into a list of won lines. Update then steps through those lines' effects on timers, and the
 * end of a pass leads to free bonus spins, the bonus icon expansion, the next auto spin, or
 * waiting for Take or Risk. Credits, bet, line count, pending win and bonus progress are shared
 * fields that each step saves through SavePlayerStates.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Start reads this required AudioSource into m_Audio, and reel, win, risk and waiting sounds all
/// play through it.
/// </summary>
[RequireComponent(typeof(AudioSource))]

public class CSlotMachinePoseidonsTreasures : CSlotMachineBase
{
    /// <summary>
    /// Chooses the scan direction twice: the order reels start in StartSpin and the direction each
    /// pay line is walked in CheckPayLines. CPLT_FromLeftToRight starts at cell 0; any other value
    /// starts at the last cell.
    /// </summary>
    public ECheckPayLinesType CheckType;

    /// <summary>
    /// Used when ObscuredPrefs has no "Credits" key, and always in tournament mode, where
    /// LoadPlayerStates ignores saved credits.
    /// </summary>
    public long DefaultCredits = 1000;
    /// <summary>
    /// Fallback bet index when no "BetIndex" key is saved; it indexes BetLineConfig, so it must be
    /// below that array's length.
    /// </summary>
    public int DefaultBetIndex = 0;

    /// <summary>
    /// InitReels reads indices 0 to CSlotMachineBase.ReelsCount - 1 from both arrays, so each must
    /// hold at least that many reels.
    /// </summary>
    public CReelPoseidonsTreasures[] BaseReel;
    public CReelPoseidonsTreasures[] BonusReel;

    /// <summary>
    /// Points at either m_Reels_Base or m_Reels_Bonus, as chosen by SetCurrentReel; StartSpin,
    /// StopSpin and reel continuation all go through it.
    /// </summary>
    private CReelPoseidonsTreasures[] m_Reels;
    private CReelPoseidonsTreasures[] m_Reels_Base;
    private CReelPoseidonsTreasures[] m_Reels_Bonus;

    public CPayLine PayLineBase;
    public CPayLineConfig PayLinesConfig;
    private CPayLine[] m_PayLines;

    /// <summary>
    /// Grid indexed [reel, row] of the symbols that landed last. OnSymbolFinished fills it as reels
    /// settle, and entries stay null until the first spin ends, so the effect helpers skip nulls.
    /// </summary>
    private CSymbolPoseidonsTreasures[,] m_Symbols;
    /// <summary>
    /// Symbol stops still outstanding. StartSpin sums what each reel's StartSpin returns and
    /// OnSymbolStopped counts it down; zero or less means no reel is moving, which
    /// UpdateBetLineControls and OnTournamentTimeFinushed test.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Per-reel count of visible rows landed this spin; when an entry reaches SymbolsCount,
    /// OnSymbolFinished treats that reel as stopped.
    /// </summary>
    private int[] m_SpinedReels;

    /// <summary>
    /// Per-row counters of labels already placed on each side; they drive the alternating offsets
    /// returned by the label position methods.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;

    /// <summary>
    /// Won lines from the latest CheckPayLines in display order; the scatter entry, when present,
    /// is always appended last.
    /// </summary>
    private List<CWonLinePoseidonsTreasures> m_WonLines;
    /// <summary>
    /// Index of the won line now shown; HideWonEffect advances it when Update's timer runs out.
    /// </summary>
    private Int32 m_WonLinesIndex;
    private Boolean m_IsWonEffectEnabled;

    /// <summary>
    /// Seconds since the last accepted click. Update grows it only up to ButtonDisabledTime, and
    /// IsButtonClickEnabled resets it to zero.
    /// </summary>
    private float m_ButtonDisabledTimeout = 0f;

    /// <summary>
    /// True during the first pass over the won lines. It selects each line's own show time and
    /// makes the end of that pass start the Take/Risk waiting effect.
    /// </summary>
    private Boolean m_IsWonEffectShowFirstTime = true;

    private float m_WonEffectTime = 0f;
    private float m_EffectTimeout;

    /// <summary>
    /// Armed by a manual base spin; Update shows StopSpinButton once ShowStopSpinButtonTime exceeds
    /// ShowStopSpinButtonTimeOut.
    /// </summary>
    private Boolean m_CanShowStopSpinButton = false;
    private float m_ShowStopSpinButtonTime;

    /// <summary>
    /// The Obscured types come from the anti-cheat library, which keeps values in memory in
    /// encrypted form; here they are read and written like plain numbers.
    /// </summary>
    private ObscuredLong m_Credits = 0;

    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;

    /// <summary>
    /// Pending win not yet added to credits. Take adds it, a lost risk round zeroes it, a won round
    /// doubles it, and any nonzero value locks the bet and line buttons.
    /// </summary>
    private ObscuredLong m_WinSum= 0;

    private Boolean m_IsAutoSpin = false;

    private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Set when a bonus game finishes and cleared by TryShowVideoAds, so one video ad is requested
    /// on the next Take or risk close.
    /// </summary>
    private Boolean m_WasBonusGamePlaing = false;

    private Boolean m_IsRiskGameActive = false;

    /// <summary>
    /// Wild symbols landed so far in the current spin, counted by OnSymbolFinished to pick scatter
    /// sounds and decide whether to extend the remaining reels.
    /// </summary>
    private Int32 m_ScatterCount = 0;
    /// <summary>
    /// Allows the reel extension to happen at most once per spin: StartSpin sets it, and StopSpin
    /// or the first extension clears it.
    /// </summary>
    private Boolean m_CanContinueSpin = false;

    /// <summary>
    /// Gates the blinking Take/Risk sprites; m_WaitingCoroutine holds only the repeating cycle, and
    /// SetTakeRiskButtonSprite checks this flag before each step.
    /// </summary>
    private Boolean m_IsWaitingEnabled = false;
    private Coroutine m_WaitingCoroutine;

    /// <summary>
    /// World-space width and height of one grid cell, used by CoordToPos and the label offset
    /// methods.
    /// </summary>
    static public Vector2 CellSize = new Vector2(1.42f, 1.28f);
    /// <summary>
    /// Number of vertical label slots in one cell; with CellSize.y 1.28, one slot is 1.28 / 5 =
    /// 0.256.
    /// </summary>
    static public Int32 LabelOnSymbol = 5;

    //  UI

    public Int32[] BetLineConfig;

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

    public CBonusGamePoseidonsTreasures m_BonusGame;
    public CRiskGamePoseidonsTreasures m_RiskGame;

    /// <summary>
    /// Stored as an int, with -1 meaning no bonus icon chosen; FinishBonusGame's caller resets it
    /// to ST_INVALID through SetBonusIconType.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    /// <summary>
    /// Free spins left. A scatter win sets it to BonusSpinCount in the base game or adds
    /// BonusSpinCount during a bonus, and StartSpin decrements it before each bonus spin.
    /// </summary>
    private ObscuredInt m_BonusSpinCount = 0;

    //  Audio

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
    public List<AudioClip> IconsWonLong;

    public AudioClip IconsWonScatter;
    public AudioClip IconsWonBonus;
    public AudioClip IconsSetBonus;

    public AudioClip RiskWon;
    public AudioClip RiskLost;
    public AudioClip WaitingTakeWon;

    public GameObject BonusBackgroundGroup;

    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;

    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    public Sprite TakeButtonEnabledSprite;
    public Sprite TakeButtonDisabledSprite;
    public Sprite RiskButtonEnabledSprite;
    public Sprite RiskButtonDisabledSprite;

    /// <summary>
    /// Length of one blink cycle of the Take/Risk buttons, split into four equal sprite steps by
    /// PlayWaitingEffect.
    /// </summary>
    private float PlayWaitingEffectTime = 2f;

    public Single SpinSpeed = 0.5f;
    public Single SpinTime = 2f;

    public Single ScatterSpinSpeed = 0.7f;
    public Single ScatterSpinTime = 1.5f;

    /// <summary>
    /// Bounds of the random spin offset. Start replaces both with UserManager values, and the
    /// integer Random.Range excludes the maximum, so -5 and 5 give offsets from -5 to 4.
    /// </summary>
    public Int32 RandMin = -5;
    public Int32 RandMax = 5;
    /// <summary>
    /// Out of 100 rolls per reel in a bonus spin, rolls below this keep the raw offset; with 2,
    /// only rolls 0 and 1 skip the scatter-free adjustment.
    /// </summary>
    public Int32 ChanceGetScatterInBonusGame = 2;

    /// <summary>
    /// Gap between reel starts: the reel started n-th waits n × 0.4 seconds, counted in start order
    /// rather than by reel index.
    /// </summary>
    public Single ReelDelayTime = 0.4f;
    public Single ShowStopSpinButtonTimeOut = 1.6f;

    private Single ButtonDisabledTime = 0.3f;
    private Single WonEffectShowSecondTime = 1f;

    /// <summary>
    /// Free spins granted by each scatter win, whether it starts a bonus game or retriggers one.
    /// </summary>
    public Int32 BonusSpinCount = 10;
    public Single BonusSetingIconTimeout = 0.25f;

    /// <summary>
    /// A line matching this many symbols or more is shown as WT_EXTRA, with the long sound and
    /// ExtraWonEffectTime.
    /// </summary>
    private Int32 ExtraWonEffectIconCount = 5;

    public Single BonusPlayEffectTimeout = 0.3f;

    public Single AutoSpinTimeout = 0.5f;

    /// <summary>
    /// First-pass show times per won line: 2 s for base lines, 4 s for extra lines and 6 s for
    /// scatter; later passes use WonEffectShowSecondTime for every line.
    /// </summary>
    private Single WonEffectTime = 2f;
    private Single ExtraWonEffectTime = 4f;
    private Single ScatterEffectTime = 6f;

    public Single ExitTimeout = 1f;
    /// <summary>
    /// Selects how non-winning icons are dimmed: ET_Grayscale enables SetGreyscaleIconMode, and
    /// ET_Darkening enables the per-icon branch of SetDarkColor.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    //  Tournament

    public ObscuredBool m_IsTournamentActive = false;
    public CTournamentGame m_TournamentGame;

    /// <summary>
    /// Bet used for every index in tournament mode, loaded from the current tournament data by
    /// LoadPlayerStates.
    /// </summary>
    private Int32 m_TournamentBet = 10;

    public GameObject DebugPanel;

    public CAdsSystem m_AdsSystem;

    void Start()
    {
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }

        // Keeps the screen from dimming while the scene runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // During setup vsync is off and the frame rate is capped at 10; Init raises it to vsync 1
        // and 40 frames as its last step.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // The four cameras are found by name and all forced to the base class DisplayAspect, so a
        // renamed camera makes Find return null here.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;

        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();

        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // The inspector values of RandMin, RandMax and ChanceGetScatterInBonusGame are overwritten
        // by the UserManager settings before any reel is spun.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;

        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;
        
        // The crypto key has to be set before LoadPlayerStates reads any ObscuredPrefs key, and
        // Init relies on the loaded bonus, win and tournament fields.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
        LoadPlayerStates();

        Init();
    }

    void Init()
    {
        // Pay lines come first because UpdateBetLineControls and SetBaseGameControlsVisible index
        // m_PayLines, and InitReels picks the reel set from the already loaded bonus flag.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);

        m_MenuInfo.Init(this);

        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // Resumes a saved bonus game: with spins left it reloads the bonus panel and starts the
        // next free spin at once; with none it drops the flag and switches to the base reels.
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
        {
            m_TournamentGame.StartGame();
        }

        // A win left pending from an earlier session is credited at startup, except during a
        // running bonus, whose win keeps accumulating until the bonus ends.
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

        m_WonLines = new List<CWonLinePoseidonsTreasures>();

        m_IsAutoSpin = false;

        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    void Update()
    {
        // Debounce timer for IsButtonClickEnabled; it stops growing once it reaches
        // ButtonDisabledTime, 0.3 s.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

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

        // While won effects are on, each line stays shown for m_EffectTimeout seconds, after which
        // HideWonEffect moves to the next line or ends the pass.
        if (!m_IsWonEffectEnabled)
            return;

        m_WonEffectTime += Time.deltaTime;

        if (m_WonEffectTime > m_EffectTimeout)
            HideWonEffect();
    }

    public void StartSpin()
    {
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // Only the base game charges credits. For example, bet 2 on 10 lines deducts 20; bonus
        // spins count down m_BonusSpinCount instead, and tournament spins are handled by the
        // tournament game.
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

        // The delayed stop button and the Auto button are offered only for manual base spins.
        if (m_IsAutoSpin == false && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;

        Int32 ReelCount = m_Reels.Length;

        for (Int32 i = 0; i < ReelCount; i++)
        {
            // With the reverse check type, the last reel starts first and receives the smallest
            // delay.
            Int32 ReelIndex = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? i : ReelCount - 1 - i;

            Int32 SpinOffset = UnityEngine.Random.Range(RandMin, RandMax);

            if (m_IsBonusGameActive)
            {
                if (UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
                {
                    // In a bonus spin, rolls at or above ChanceGetScatterInBonusGame replace the
                    // offset with the reel's scatter-free variant.
                    SpinOffset = m_Reels[ReelIndex].GetSpinOffsetWithoutScatter(SpinOffset);
                }
            }

            // Each reel reports how many symbol stops it will produce; their sum is what
            // OnSymbolStopped counts down to zero.
            m_SpinedSymbolsCount += m_Reels[ReelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, SpinOffset);
            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();

        // Saving here persists the deducted credits and the decremented bonus spin count before
        // the result is known.
        SavePlayerStates();

        if (!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    public void StopSpin()
    {
        // Stopping the audio cuts the spin sound, and clearing m_CanContinueSpin blocks any later
        // reel extension for this spin.
        m_Audio.Stop();

        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;

        m_CanContinueSpin = false;

        foreach (CReelPoseidonsTreasures Reel in m_Reels)
        {
            Reel.StopSpin();
        }
    }

    public Single GetSpinSpeed()
    {
        return SpinSpeed;
    }

    public Vector2 GetCellSize()
    {
        return CellSize;
    }

    public Int32 GetReelsCount()
    {
        return CSlotMachineBase.ReelsCount;
    }

    public Int64 GetWinSum()
    {
        return m_WinSum;
    }
    
    public Int32 GetBet()
    {
        return GetBetByIndex(m_BetLineIndex);
    }

    /// <summary>
    /// In tournament mode the index is ignored, so CheckCredits and UpdateBetLineControls see the
    /// same fixed tournament bet at every index.
    /// </summary>
    public Int32 GetBetByIndex(Int32 BetIndex)
    {
        if (!m_IsTournamentActive)
        {
            return BetLineConfig[BetIndex];
        }
        else
        {
            return m_TournamentBet;
        }
    }

    public override Boolean IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    public void SetBonusIconType(ESymbolTypePoseidonsTreasures _BonusType)
    {
        m_BonusIconType = (Int32)_BonusType;
    }

    public ESymbolTypePoseidonsTreasures GetBonusIconType()
    {
        // The enum comes back by casting the stored int, so -1 or ST_INVALID both mean that no
        // bonus icon is set.
        return (ESymbolTypePoseidonsTreasures)(Int32)m_BonusIconType;
    }

    public Int32 GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    private void InitReels()
    {
        m_Reels_Base = new CReelPoseidonsTreasures[CSlotMachineBase.ReelsCount];
        m_Reels_Bonus = new CReelPoseidonsTreasures[CSlotMachineBase.ReelsCount];
        // m_SpinedReels is indexed by the reel index each reel gets from Init(this, i), matching
        // the first index of m_Symbols.
        m_SpinedReels = new Int32[CSlotMachineBase.ReelsCount];



        // Base Reels
        for (Int32 i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
            CReelPoseidonsTreasures Reel = BaseReel[i];
            Reel.Init(this, i);

            Reel.GetComponent<Transform>().SetParent(transform);

            // Each reel is first moved a random RandMin to RandMax - 1 steps, so the idle grid
            // differs between sessions.
            Int32 TempSpinCount = UnityEngine.Random.Range(RandMin, RandMax);
            Reel.MoveOn(TempSpinCount);

            m_Reels_Base[i] = Reel;
        }



        // Bonus Reels
        for (Int32 i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
            CReelPoseidonsTreasures Reel = BonusReel[i];
            Reel.Init(this, i);

            Reel.GetComponent<Transform>().SetParent(transform);            

            Int32 TempSpinCount = UnityEngine.Random.Range(RandMin, RandMax);
            Reel.MoveOn(TempSpinCount);

            m_Reels_Bonus[i] = Reel;
        }



        // Both reel sets exist at all times; only the one matching the loaded bonus flag is made
        // active and visible.
        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Swaps which reel set m_Reels refers to and toggles symbol visibility, so later spins, stops
    /// and continuations act on the chosen set.
    /// </summary>
    public void SetCurrentReel(Boolean IsBonusGameActive)
    {        
        if (IsBonusGameActive == false)
        {
            Debug.Log("SET BASE REELS");
            m_Reels = m_Reels_Base;
            SetVisibleStatusReel(m_Reels_Base, true);
            SetVisibleStatusReel(m_Reels_Bonus, false);            
        }
        else
        {
            Debug.Log("SET BONUS REELS");
            m_Reels = m_Reels_Bonus;
            SetVisibleStatusReel(m_Reels_Base, false);
            SetVisibleStatusReel(m_Reels_Bonus, true);

            
        }
    }



    /// <summary>
    /// Hiding a reel set means deactivating every symbol GameObject of each of its reels; the reel
    /// objects themselves stay active.
    /// </summary>
    private void SetVisibleStatusReel(CReelPoseidonsTreasures[] ReelList, Boolean IsVisible)
    {
        foreach (CReelPoseidonsTreasures Reel in ReelList)
        {            
            foreach (CSymbolPoseidonsTreasures Icon in Reel.m_Symbols)
            {
                Icon.gameObject.SetActive(IsVisible);
            }
        }
    }

    private void InitPayLines()
    {
        m_LeftLabelPositionYOffsets = new Int32[CSlotMachineBase.SymbolsCount];
        m_RightLabelPositionYOffsets = new Int32[CSlotMachineBase.SymbolsCount];

        // These per-row label counters start at zero here, so labels placed after this begin again
        // at the centre slot.
        for (Int32 i = 0; i < CSlotMachineBase.SymbolsCount; i++)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        Int32 PayLinesCount = PayLinesConfig.GetLinesCount();

        m_PayLines = new CPayLine[PayLinesCount];

        for (Int32 i = 0; i < PayLinesCount; i++)
        {
            // One instance per configured line, stored at its config index; the first
            // m_ActivePayLinesCount entries are the active lines that CheckPayLines scores.
            CPayLine PayLine = Instantiate(PayLineBase);
            PayLine.Init(this, i, PayLinesCount, PayLinesConfig.GetLineColor(i), 
                PayLinesConfig.GetLineCells(i), false, 
                PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX,
                true, true);

            PayLine.GetComponent<Transform>().SetParent(transform);

            m_PayLines[i] = PayLine;
        }
    }

    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        // A new instance is made for each scatter win. It is not stored in m_PayLines, which is
        // how CheckPayLines later recognises and destroys it.
        CPayLine ScaterLine = Instantiate(PayLineBase);
        ScaterLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        ScaterLine.GetComponent<Transform>().SetParent(transform);

        return ScaterLine;
    }

    private void InitSymbols()
    {
        // The grid is only allocated here; OnSymbolFinished fills it as reels land.
        m_Symbols = new CSymbolPoseidonsTreasures[CSlotMachineBase.ReelsCount, CSlotMachineBase.SymbolsCount];
    }

    public void OnSymbolFinished(Int32 _ReelIndex, Int32 _SymbolIndex, CSymbolPoseidonsTreasures _Symbol)
    {
        // Symbol indices outside the visible rows are ignored, so only visible cells reach the
        // grid and the per-reel landed count.
        if (_SymbolIndex < 0 || _SymbolIndex >= CSlotMachineBase.SymbolsCount)
            return;

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        m_SpinedReels[_ReelIndex]++;

        if (_Symbol.GetSymbolType() == ESymbolTypePoseidonsTreasures.ST_WILD)
            m_ScatterCount++;

        Int32 ReelCount = m_Reels.Length;

        // The reel has landed all its visible rows; from here on this reel's stop sound and any
        // continuation of later reels are decided.
        if (m_SpinedReels[_ReelIndex] == CSlotMachineBase.SymbolsCount)
        {
            Boolean ExitFlag = false;

            // Check Scatter
            for(Int32 i = 0; i < CSlotMachineBase.SymbolsCount; i++)
            {
                if(m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypePoseidonsTreasures.ST_WILD)
                {
                    ExitFlag = true;
                    break;
                }
            }

            // A scatter stop sound plays only if this reel shows a wild and three wilds can still
            // be reached. With 5 reels, reel 2 and one wild: 1 + 5 - 2 - 1 = 3, so it plays; at
            // reel 3 with one wild: 1 + 5 - 3 - 1 = 2, so ReelStop plays.
            Boolean IsFinishScatter = ExitFlag && !(m_ScatterCount + ReelCount - _ReelIndex - 1 < 3);

            // Scatters is indexed by wilds seen so far minus one, so it needs an entry for every
            // count up to the total number of visible cells that can show a wild.
            AudioClip Clip = IsFinishScatter ? Scatters[m_ScatterCount - 1] : ReelStop;
            m_Audio.PlayOneShot(Clip);

            // Two or more wilds before the last reel extend every later reel once. With
            // ScatterSpinTime 1.5, the following reels get 1.5, 2.25, 3.0 seconds and so on, and
            // the bonus spin sound starts after the stop clip ends.
            if (m_CanContinueSpin && m_ScatterCount >= 2 && _ReelIndex < ReelCount - 1)
            {
                StartCoroutine(DelayAction(Clip.length, () =>
                {
                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));

                Single AdditionalTime = ScatterSpinTime;
                for (Int32 j = _ReelIndex; j < ReelCount - 1; j++)
                {

                    // m_Reels[j + 1] is the next reel by array index, so the extension follows
                    // left-to-right reel order.
                    m_Reels[j + 1].ContinueSpin(AdditionalTime, ScatterSpinSpeed);
                    AdditionalTime += ScatterSpinTime / 2;
                }

                m_CanContinueSpin = false;
            }
        }
    }

    public void OnSymbolStopped(Int32 _ReelIndex, Int32 _SymbolIndex, CSymbolPoseidonsTreasures _Symbol)
    {
        // Each call retires one stop announced by StartSpin; only the call that brings the count
        // to zero goes on to score.
        m_SpinedSymbolsCount--;

        if (m_SpinedSymbolsCount > 0)
            return;

        m_Audio.Stop();

        // Scoring waits for the length of the stop clip, so the last stop sound finishes before
        // win effects and sounds begin.
        StartCoroutine(DelayAction(ReelStop.length, () => 
        {
            CheckPayLines();
            StopSpinButton.gameObject.SetActive(false);
            m_CanShowStopSpinButton = false;            
        }));
    }

    public void OnHidedBonusPanel(Boolean _IsBonusGameActive, Boolean _IsBonusGameFinished)
    {
        // The first flag reports whether a bonus was already running when the panel opened, and
        // the second whether the panel closed at the end of the bonus.
        Boolean WasBonusGameActive = _IsBonusGameActive;

        // Saved right away, so a restart during the delay below resumes in the correct mode.
        m_IsBonusGameActive = !_IsBonusGameFinished;

        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_IsAutoSpin = false;

        // When the bonus ends, this marks that a video ad is due, clears the bonus icon, and
        // starts blinking Take/Risk, so the collected bonus win waits for the player.
        if (_IsBonusGameFinished)
        {            
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypePoseidonsTreasures.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (WasBonusGameActive)
        {
            // A retrigger inside a bonus first replays the bonus icon expansion on the current
            // grid, then spins after the returned time, which is 0 when too few bonus icons are
            // visible.
            Single WaitTime = CheckBonusGameIcon();

            StartCoroutine(DelayAction(WaitTime, () =>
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
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    public void OnRiskGameFinished(ERiskResult _Result)
    {
        // Risk is re-enabled for every result; OnRiskGameCardSelected disabled both buttons while
        // a card was being picked.
        RiskButton.interactable = true;

        // A loss zeroes the pending win and replaces Risk with the close button; Take stays
        // disabled, so the round can only be closed.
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

            // A won round doubles the pending win, for example 150 becomes 300; a dead heat keeps
            // the win unchanged but still re-enables Take and restarts the waiting effect.
            m_WinSum *= 2;
            WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
            SetTournamentsWin(m_WinSum);
            SavePlayerStates();

            m_Audio.PlayOneShot(RiskWon);
        }
    }

    public void OnRiskGameHided()
    {
        // After the risk panel closes, the bet and lines are fitted to the remaining credits, and
        // the tournament may end the game.
        CheckCredits();
        CheckTournamentsGame();
    }

    // Menu Buttons Methods

    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);

        // The back sound plays first, and the scene change waits ExitTimeout seconds. Ads are shut
        // down just before loading, and the same pattern is used by the other two exit methods.
        StartCoroutine(DelayAction(ExitTimeout, () =>
        {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }

            SceneManager.LoadScene("Lobby");
        }));
    }

    public override void ExitToFreeCredits()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout, () =>
        {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }

            // Stores "Slot1" as the previous scene before switching, so the free credits scene has
            // a place to return to.
            UserManager.Instance.SetPreviorsScene("Slot1");

            SceneManager.LoadScene("FreeCredits");
        }));
    }

    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout, () =>
        {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }

            SceneManager.LoadScene("TournamentsMenu");
        }));
    }

    public void IncActivePayLines()
    {
        // These four methods only compute the next value; the setters they call do the debounce
        // and range checks, so an out-of-range step is ignored.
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

    public void OnCheatBonusButtonClick()
    {        
        // Forces a one-spin bonus. ShowPanel receives the flag as it was before it is set true, as
        // in the scatter path of HideWonEffect.
        m_BonusSpinCount = 1;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

        if (m_IsTournamentActive && !m_IsBonusGameActive)
            m_TournamentGame.SetUIVisible(false, true);

        m_IsBonusGameActive = true;
    }

    public void OnCheatSwitchEffectButtonClick()
    {
        // Only toggles the debug panel's visibility.
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    public void OnInfoButtonClick()
    {
        if (!IsButtonClickEnabled())
            return;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // Any running won-line cycle is cancelled before the info menu opens, and the pay table is
        // refreshed with the current bet and lines.
        m_MenuInfo.ShowInfoMenu();
        TryUpdateMenuInfo();
        m_ButtonsAudio.PlayOneShot(InfoClose);
    }

    public void OnAutoButtonClick()
    {
        if (!IsButtonClickEnabled())
            return;

        // The Auto button appears during a manual spin; with the flag set, the end of that round
        // takes the win and schedules the next spin after AutoSpinTimeout.
        m_IsAutoSpin = true;
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(true);

        SpinButton.interactable = false;

        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;

        m_ButtonsAudio.PlayOneShot(AutoStart);
    }

    public void OnStopAutoButtonClick()
    {
        if (!IsButtonClickEnabled())
            return;

        m_IsAutoSpin = false;

        // If won effects are still cycling, the player gets Take, Risk and Spin back at once;
        // otherwise only Auto is shown again.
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

    public void OnTakeButtonClick()
    {
        if (!IsButtonClickEnabled())
            return;

        // An open risk panel is closed first, so its state resets before the pending win is added
        // to credits.
        if (m_IsRiskGameActive)
            OnCloseRiskButtonClick();

        StopWaitingEfect();
        TakeButton.gameObject.SetActive(false);
        RiskButton.gameObject.SetActive(false);

        TakeWin();

        TryShowVideoAds();
    }

    public void OnRiskButtonClick()
    {
        // No debounce check is made here. The won-line cycle and the blinking stop before the risk
        // panel opens, and Risk stays disabled until OnRiskGameFinished.
        m_IsRiskGameActive = true;

        StopWaitingEfect();
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        RiskButton.interactable = false;

        m_RiskGame.ShowPanel();
    }

    public void OnCloseRiskButtonClick()
    {
        m_ButtonsAudio.PlayOneShot(InfoClose);

        // Closing the panel does not add the win to credits; it resets Take and Risk to their
        // hidden, interactable state.
        m_IsRiskGameActive = false;

        m_RiskGame.HidePanel();

        RiskButton.gameObject.SetActive(false);
        RiskButton.interactable = true;

        CloseRiskButton.gameObject.SetActive(false);

        TakeButton.gameObject.SetActive(false);
        TakeButton.interactable = true;

        TryShowVideoAds();
    }

    private void TakeWin()
    {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // The win is added to credits unconditionally, but the sound, the text update, the zeroing
        // and the save happen only when both the win and the credits end up above zero.
        m_Credits += m_WinSum;

        if (m_WinSum > 0 && m_Credits > 0)
        {
            m_Audio.PlayOneShot(TakeWon);
            CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
            AddTournamentsScore(m_WinSum);

            m_WinSum = 0;
            WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
            SetTournamentsWin(m_WinSum);

            SavePlayerStates();
        }

        // After the credits change, bet and lines are fitted to them and the tournament may end.
        CheckCredits();
        CheckTournamentsGame();
    }

    private Boolean CheckCredits()
    {
        // Tournament play has no credit check, so the method returns at once without changing bet
        // or lines.
        if (m_IsTournamentActive)
            return true;

        Boolean ExitFlag = false;

        // Affordability counts the pending win too. For example, with 45 available, bets {1, 2, 5}
        // at index 2 and 10 lines: 5 × 10 = 50 is too much, index 1 gives 2 × 10 = 20, and 10
        // lines stay.
        Int64 CreditToSpin = m_Credits + m_WinSum;

        for(Int32 i = m_BetLineIndex; i >= 0; i--)
        {
            if(GetBetByIndex(i) * m_ActivePayLinesCount <= CreditToSpin)
            {
                m_BetLineIndex = i;
                break;
            }
        }

        // Then lines shrink to the largest count the chosen bet can pay for; at least one line
        // must fit, or ExitFlag stays false.
        for(Int32 i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if(GetBet() * i <= CreditToSpin)
            {
                m_ActivePayLinesCount = i;
                ExitFlag = true;
                break;
            }
        }

        UpdateBetLineControls();     

        // When not even one line is affordable, credits are set to 1000, a video ad is requested
        // if an ads system is assigned, and the check runs again with the new balance.
        if (!ExitFlag)
        {
            m_Credits = 1000;
            CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);

            if (m_AdsSystem != null)
            {
                m_AdsSystem.ShowVideo();
            }

            return CheckCredits();
        }

        return true;
    }

    public void GameOver()
    {
        // Every control is disabled; outside a tournament the game over menu follows, while a
        // tournament also ends its game and shows the final score.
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
        {
            m_MenuInfo.ShowGameOverMenu();
        }
        else
        {
            m_TournamentGame.GameOver();
            m_MenuInfo.ShowTournamentOverMenu(m_TournamentGame.GetScore());
        }
    }

    private void SetActivePayLinesCount(Int32 _Count)
    {
        if (!IsButtonClickEnabled())
            return;

        // Valid counts run from 1 to the number of configured lines; anything else is ignored
        // without sound or save.
        if (_Count < 1 || _Count > m_PayLines.Length)
            return;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // The old active lines are hidden before the count changes, so lines that drop out of the
        // active range are not left drawn.
        for (Int32 i = 0; i < m_ActivePayLinesCount; i++)
            m_PayLines[i].HideLine();

        m_ActivePayLinesCount = _Count;

        for (Int32 i = 0; i < m_ActivePayLinesCount; i++)
            m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);

        UpdateBetLineControls();

        TryUpdateMenuInfo();

        m_ButtonsAudio.PlayOneShot(Lines);
        SavePlayerStates();
    }

    private void SetBetLineIndex(Int32 _Index)
    {
        if (!IsButtonClickEnabled())
            return;

        // Indexes outside BetLineConfig are ignored; affordability is enforced only through the
        // enabled state of the buttons.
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

    private void UpdateBetLineControls()
    {
        BetText.text = UserManager.Instance.FormatBet(GetBet() * m_ActivePayLinesCount);
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = UserManager.Instance.FormatBet(GetBet());

        // Increase buttons are enabled only when the next step fits in m_Credits alone. For
        // example, with bet 5, 10 lines and 52 credits, 5 × 11 = 55 disables Inc Lines.
        Boolean IsIncLinesButtonInteractable = m_ActivePayLinesCount < m_PayLines.Length && !(GetBet() * (m_ActivePayLinesCount + 1) > m_Credits);
        Boolean IsIncBetLineButtonInteractable = m_BetLineIndex < BetLineConfig.Length - 1 && !(GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount > m_Credits);

        // All four buttons are locked while auto spin, a bonus, won effects or the risk game is
        // active, while symbols are still landing, or while a win is pending.
        Boolean EnableControl = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0
            && m_WinSum == 0;

        IncLinesButton.interactable = EnableControl && IsIncLinesButtonInteractable;
        IncBetLineButton.interactable = EnableControl && IsIncBetLineButtonInteractable;
        DecLinesButton.interactable = EnableControl && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = EnableControl && m_BetLineIndex > 0;

        // Lines beyond the active count are hidden on every refresh.
        for (Int32 i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
            m_PayLines[i].HideLine();
    }

    private void SetBaseGameControlsVisible(Boolean _IsVisible)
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

        // Hiding the base controls also hides every pay line; nothing here shows them again when
        // the flag is true.
        if (!_IsVisible)
        {
            for (Int32 i = 0; i < m_PayLines.Length; i++)
            {
                m_PayLines[i].HideLine();
            }
        }
    }

    private void TryUpdateMenuInfo()
    {
        // The pay table is updated only while the info menu is active and enabled, so changes made
        // while it is closed are not pushed to it.
        if (!m_MenuInfo.isActiveAndEnabled)
            return;

        m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
    }

    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        // The grid is centred with integer division. With an odd reel count such as 5, reel 2 sits
        // at x 0 and reel 0 at -2 × 1.42 = -2.84; with an even count, the centre falls between
        // cells.
        return new Vector2((_Coord.x - CSlotMachineBase.ReelsCount / 2) * CellSize.x, (_Coord.y - CSlotMachineBase.SymbolsCount / 2) * CellSize.y);
    }

    public override Single GetLeftLabelPositionYOffset(Int32 _SymbolIndex)
    {
        // Each call for a row takes the next slot in the sequence 0, -1, +1, -2, +2 slots. For
        // example, the second call has Offset 1, which is odd, becomes -2, and gives -2 / 2 ×
        // 0.256 = -0.256.
        Single SectionSize = CellSize.y / LabelOnSymbol; 
        Int32 Offset = m_LeftLabelPositionYOffsets[_SymbolIndex];

        m_LeftLabelPositionYOffsets[_SymbolIndex] = Offset + 1;

        if(Offset % 2 != 0)
            Offset = Offset * -1 - 1;

        return (Offset / 2) * SectionSize;
    }

    public override Single GetRightLabelPositionYOffset(Int32 _SymbolIndex)
    {
        // Same alternating slot sequence as the left side, with its own per-row counter.
        Single SectionSize = CellSize.y / LabelOnSymbol;
        Int32 Offset = m_RightLabelPositionYOffsets[_SymbolIndex];

        m_RightLabelPositionYOffsets[_SymbolIndex] = Offset + 1;

        if (Offset % 2 != 0)
            Offset = Offset * -1 - 1;

        return (Offset / 2) * SectionSize;
    }



    private void CheckPayLines()
    {
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;

        // Entries whose pay line is not one of m_PayLines are scatter lines made by
        // CreateScatterLine, so they are destroyed before the list is cleared.
        foreach (var WonLine in m_WonLines)
            if (System.Array.IndexOf(m_PayLines, WonLine.m_PayLine) < 0)
                Destroy(WonLine.m_PayLine.gameObject);
        m_WonLines.Clear();

        for (Int32 i = 0; i < m_ActivePayLinesCount; i++) // проходимся по всем активным линиям
        {
            List<Int32> Indices = new List<Int32>();
            List<CSymbolPoseidonsTreasures> Symbols = new List<CSymbolPoseidonsTreasures>();

            List<Int32> IndicesScatters = new List<Int32>();
            List<CSymbolPoseidonsTreasures> ScatterSymbols = new List<CSymbolPoseidonsTreasures>();

            Vector2[] LineCells = PayLinesConfig.GetLineCells(i);

            // The walk starts at the first cell in scan direction, which is the last cell for the
            // reverse check type.
            Int32 FirstIndex = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? 0 : LineCells.Length - 1;

            CSymbolPoseidonsTreasures Symbol = m_Symbols[(Int32)(LineCells[FirstIndex].x), (Int32)(LineCells[FirstIndex].y)];
            ESymbolTypePoseidonsTreasures SymbolType = Symbol.GetSymbolType();

            // A leading wild leaves the line type open (ST_INVALID), and the first non-wild symbol
            // met later fixes it, so wilds stand in for any symbol.
            ESymbolTypePoseidonsTreasures FirstSymbolType = SymbolType == ESymbolTypePoseidonsTreasures.ST_WILD ? ESymbolTypePoseidonsTreasures.ST_INVALID : SymbolType;

            Indices.Add(FirstIndex);
            Symbols.Add(Symbol);

            if (SymbolType == ESymbolTypePoseidonsTreasures.ST_WILD)
            {
                IndicesScatters.Add(FirstIndex);
                ScatterSymbols.Add(Symbol);
            }

            for (Int32 j = 1; j < LineCells.Length; j++)
            {
                Int32 Index = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? j : FirstIndex - j;

                CSymbolPoseidonsTreasures TempSymbol = m_Symbols[(Int32)(LineCells[Index].x), (Int32)(LineCells[Index].y)];
                ESymbolTypePoseidonsTreasures TempSymbolType = TempSymbol.GetSymbolType();

                // The walk stops at the first non-wild that differs from the fixed type. For
                // example, W W B C gives Indices for 3 cells with Symbol B, because C breaks the
                // run.
                if (FirstSymbolType != ESymbolTypePoseidonsTreasures.ST_INVALID && FirstSymbolType != TempSymbolType && TempSymbolType != ESymbolTypePoseidonsTreasures.ST_WILD)
                    break;
                else if(TempSymbolType != ESymbolTypePoseidonsTreasures.ST_WILD)
                {
                    FirstSymbolType = TempSymbolType;
                    Symbol = TempSymbol;
                }

                Indices.Add(Index);
                Symbols.Add(TempSymbol);

                // The wild list grows only while the previous and current cells are both wild; any
                // other cell empties it. So W W W keeps three entries, while W W B keeps none.
                if (SymbolType == ESymbolTypePoseidonsTreasures.ST_WILD && TempSymbolType == ESymbolTypePoseidonsTreasures.ST_WILD)
                {
                    IndicesScatters.Add(Index);
                    ScatterSymbols.Add(TempSymbol);
                }
                else
                {
                    IndicesScatters.Clear();
                    ScatterSymbols.Clear();
                }

                SymbolType = TempSymbolType;
            }

            Int32 SymbolsCount = Indices.Count;
            Int32 MinSize = Symbol.GetMinSize();

            Int32 NecessarySymbolsCount = IndicesScatters.Count;
            Int32 NecessaryMinSize = GetReelsCount();

            if(NecessarySymbolsCount != 0)
                NecessaryMinSize = ScatterSymbols[0].GetMinSize();

            // A line is skipped only when the matched run is shorter than its symbol's minimum
            // size and the wild run is shorter than the wild minimum, or shorter than ReelsCount
            // when no wilds were collected.
            if (SymbolsCount < MinSize && NecessarySymbolsCount < NecessaryMinSize)
                continue;

            // Payout is the symbol's cost for the run length times the bet per line; for example,
            // a cost of 20 with bet 2 pays 40. It is widened to Int64 before multiplying.
            Int64 WinSum = ((Int64)Symbol.GetCost(SymbolsCount) * GetBet());
            Int64 ScatterSum = 0;

            if(NecessarySymbolsCount != 0)
                ScatterSum = ((Int64)ScatterSymbols[0].GetCost(NecessarySymbolsCount) * GetBet());

            // The line pays either its symbol run or its wild run, whichever is larger; a tie goes
            // to the wild run.
            if (WinSum > ScatterSum)
            {
                Single ShowEffectTime = WonEffectTime;

                EWonType WonType = EWonType.WT_BASE;
                AudioClip Clip = IconsWonShort[(Int32)FirstSymbolType];

                if (SymbolsCount >= ExtraWonEffectIconCount)
                {
                    ShowEffectTime = ExtraWonEffectTime;
                    WonType = EWonType.WT_EXTRA;
                    Clip = IconsWonLong[(Int32)FirstSymbolType];
                }

                // The first win of the check switches the whole board to grayscale, and later
                // calls return early because m_WonLines is no longer empty.
                SetGreyscaleIconMode();

                foreach (CSymbolPoseidonsTreasures Icon in Symbols)
                    Icon.ShowWonEffect(WonType);

                m_WonLines.Add(new CWonLinePoseidonsTreasures(WinSum, m_PayLines[i], Indices, Symbols, ShowEffectTime, WonType, m_Audio, Clip));

                m_WinSum += WinSum;
            }
            else
            {
                SetGreyscaleIconMode();

                foreach (CSymbolPoseidonsTreasures Icon in Symbols)
                    Icon.ShowWonEffect(EWonType.WT_BASE);

                // The wild run is recorded with its own indices and symbols and uses the base
                // timing and the first short win clip.
                m_WonLines.Add(new CWonLinePoseidonsTreasures(ScatterSum, m_PayLines[i], IndicesScatters, ScatterSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, IconsWonShort[0]));

                m_WinSum += ScatterSum;
            }
        }

        // Scatter
        List<Vector2> Cells = new List<Vector2>();
        List<Int32> ScatterIndices = new List<Int32>();
        List<CSymbolPoseidonsTreasures> ScatterIcons = new List<CSymbolPoseidonsTreasures>();

        Int32 ScatterCount = 0;

        // Wilds are then counted over the whole visible grid, regardless of the lines. Their
        // indices are simply 0 to n-1 in the order found, reel by reel and row by row.
        for (Int32 i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
            for (Int32 j = 0; j < CSlotMachineBase.SymbolsCount; j++)
            {
                CSymbolPoseidonsTreasures Symbol = m_Symbols[i, j];

                if (Symbol.GetSymbolType() != ESymbolTypePoseidonsTreasures.ST_WILD)
                    continue;

                Cells.Add(new Vector2(i, j));

                ScatterIcons.Add(Symbol);
                ScatterIndices.Add(ScatterCount++);
            }
        }

        if (ScatterIcons.Count > 0 && ScatterIcons[0].GetMinSize() <= ScatterCount) // для обычных иконок они устанавливают вручную, а вот выигращные скатерры - нет. 
        {
            SetGreyscaleIconMode();

            CPayLine ScatterLine = CreateScatterLine(Cells);

            // The scatter pays across all active lines. For example, a cost of 5, bet 2 and 10
            // lines gives 5 × 2 × 10 = 100.
            Int64 ScatterSum = ((Int64)ScatterIcons[0].GetCost(ScatterCount) * GetBet() * m_ActivePayLinesCount);

            m_WonLines.Add(new CWonLinePoseidonsTreasures(ScatterSum, ScatterLine, ScatterIndices, ScatterIcons, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, IconsWonScatter));

            m_WinSum += ScatterSum;

            // With a scatter win, Take and Risk are disabled, because the end of the effect pass
            // moves into the bonus game.
            TakeButton.interactable = false;
            RiskButton.interactable = false;
        }

        WinText.text = UserManager.Instance.FormatCredits(m_WinSum);

        SetTournamentsWin(m_WinSum);

        SavePlayerStates();

        // CheckCredits runs here with the new pending win included, so the bet and lines may
        // shrink before the next spin.
        if (!m_IsTournamentActive && !CheckCredits())
            return;

        if (m_IsBonusGameActive)
            m_BonusGame.SetWinText(m_WinSum);

        // With nothing won, a tournament that cannot continue ends here through GameOver, and no
        // further step runs.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
            return;

        if (!m_IsAutoSpin)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        if (m_WonLines.Count > 0)
        {
            if (!m_IsAutoSpin)
            {
                TakeButton.gameObject.SetActive(true);
                RiskButton.gameObject.SetActive(true);
            }

            // A new win always restarts with the first pass, which uses each line's own show time.
            m_IsWonEffectShowFirstTime = true;

            ShowAllWonEffects();
        }
        else if (m_IsBonusGameActive)
        {
            // A losing bonus spin still runs the bonus icon expansion, then continues or finishes
            // the bonus after the returned time.
            Single BonusGameStartTimeout = CheckBonusGameIcon();

            StartCoroutine(DelayAction(BonusGameStartTimeout, () => { OnBonusEffectFinished(); }));
        }
        else if (m_IsAutoSpin)
        {
            // A losing auto spin settles credits, then starts the next spin after AutoSpinTimeout.
            TakeWin();

            StartCoroutine(DelayAction(AutoSpinTimeout, () =>
            {
                StartSpin();
            }));
        }
    }

    private void SetGreyscaleIconMode()
    {
        // The grayscale switch applies only in ET_Grayscale mode and only before the first won
        // line of the current check is added.
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
            return;

        for (Int32 i = 0; i < m_Symbols.GetLength(0); i++)
            for (Int32 j = 0; j < m_Symbols.GetLength(1); j++)
            {
                CSymbolPoseidonsTreasures Symbol = m_Symbols[i, j];
                if (Symbol != null)
                    Symbol.SetGrayScaleMode();
            }
    }

    private void ShowAllWonEffects()
    {
        // Resets the timer and index so Update shows the first line for its full time; in a bonus,
        // the background music is paused until HideWonEffect resumes it.
        m_IsWonEffectEnabled = true;

        m_WonEffectTime = 0f;
        m_WonLinesIndex = 0;

        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Pause();
        }
        
        ShowWonEffect();
    }

    private void HideAllWonEffects()
    {
        if (m_Audio.isPlaying)
            m_Audio.Stop();

        // Every line outline and every placed symbol's color and effect are reset; empty grid
        // cells from before the first spin are skipped.
        foreach (CPayLine PayLine in m_PayLines)
        {
            PayLine.HideOutLines();
            PayLine.SetLabelBaseColor();
        }

        foreach (CSymbolPoseidonsTreasures Symbol in m_Symbols)
        {
            if (Symbol == null)
                continue;

            Symbol.SetBaseColor();
            Symbol.HideWonEffect();
        }
    }

    private void ShowWonEffect()
    {

        SetDarkColor();

        CWonLinePoseidonsTreasures WonLine = m_WonLines[m_WonLinesIndex];

        // The first pass uses the line's own time (2, 4 or 6 s); every later pass uses 1 s per
        // line.
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? WonLine.GetShowTime() : WonEffectShowSecondTime;

        // For a scatter line, all symbol effects are cleared first, so only the scatter line's own
        // effect is visible.
        if (WonLine.IsScatter())
        {
            foreach (CSymbolPoseidonsTreasures Icon in m_Symbols)
            {
                Icon.HideWonEffect();
            }
        }

        WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    private void HideWonEffect()
    {
        m_WonEffectTime = 0f;

        // The type of the line just shown is kept. Because the scatter entry is appended last, at
        // the end of a pass this tells whether the round had a scatter win.
        Boolean IsScatter = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);

        m_WonLinesIndex++;

        // More lines remain, so the next one is shown and the pass continues.
        if (m_WonLinesIndex < m_WonLines.Count) // решили, что надо показывать все вигранные линии
        {
            ShowWonEffect();
            return;
        }

        m_IsWonEffectEnabled = false;

        Boolean IsWonEffectShowFirstTime = m_IsWonEffectShowFirstTime;
        m_IsWonEffectShowFirstTime = false;

        m_WonLinesIndex = 0;

        foreach (CPayLine PayLine in m_PayLines)
        {
            PayLine.HideOutLines();
            PayLine.SetLabelBaseColor();
        }

        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Play();
        }

        if (IsScatter)
        {
            SetDarkColor();
            
            // Entering a bonus sets the free spins to BonusSpinCount, and a scatter during a bonus
            // adds to them; for example, 3 left plus 10 gives 13.
            if (!m_IsBonusGameActive)
            {
                m_BonusSpinCount = BonusSpinCount;
            }
            else
            {
                m_BonusSpinCount += BonusSpinCount;
            }

            // The panel receives the flag before it is set true, which tells it whether this is a
            // first entry or a retrigger; the tournament UI is hidden only on first entry.
            m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

            if (m_IsTournamentActive && !m_IsBonusGameActive)
                m_TournamentGame.SetUIVisible(false, true);

            m_IsBonusGameActive = true;

            SavePlayerStates();
        }
        else if (m_IsBonusGameActive)
        {
            Single BonusGameStartTimeout = CheckBonusGameIcon();

            StartCoroutine(DelayAction(BonusGameStartTimeout, () => { OnBonusEffectFinished(); }));
        }
        else if (m_IsAutoSpin)
        {
            TakeWin();

            // TakeWin may end a tournament, which clears the auto flag, so the flag is checked
            // again before the next spin is scheduled.
            if (m_IsAutoSpin)
            {
                StartCoroutine(DelayAction(AutoSpinTimeout, () =>
                {
                    StartSpin();
                }));
            }
        }
        else
        {
            // With no bonus and no auto spin, the lines cycle again with the short time, and the
            // first time through the Take/Risk blinking also starts.
            ShowAllWonEffects();

            if(IsWonEffectShowFirstTime)
                PlayWaitingTakeWon();
        }
    }

    private void SetDarkColor()
    {
        // Icons are darkened only in ET_Darkening mode, while pay line labels are always darkened.
        if (m_CheatEffectType == EEffectType.ET_Darkening)
            foreach (CSymbolPoseidonsTreasures Icon in m_Symbols)
                Icon.SetDarkColor();

        foreach (CPayLine PayLine in m_PayLines)
            PayLine.SetLabelDarkColor();
    }

    private void FinishBonusGame()
    {
        // The panel is shown in finished mode, and Take and Risk appear so the player can settle
        // the bonus win.
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);

        m_BonusSpinCount = 0;

        TakeButton.gameObject.SetActive(true);
        RiskButton.gameObject.SetActive(true);
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(false);
    }

    private IEnumerator DelayAction(Single _DeltaTime, Action _Callback)
    {
        // A one-shot timer on this component; since the coroutines run on it, they stop if this
        // GameObject is deactivated or destroyed, including on a scene change.
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    private Single CheckBonusGameIcon()
    {
        // Plays the expansion of the chosen bonus symbol and returns how long it takes, so callers
        // can delay the next spin or the end of the bonus by that time.
        HideAllWonEffects();

        List<Vector2> Positions = new List<Vector2>();
        List<Int32> Indices = new List<Int32>();
        List<CSymbolPoseidonsTreasures> Symbols = new List<CSymbolPoseidonsTreasures>();

        for (Int32 i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
            for (Int32 j = 0; j < CSlotMachineBase.SymbolsCount; j++)
            {
                CSymbolPoseidonsTreasures Symbol = m_Symbols[i, j];

                // Each reel contributes at most one position: the first matching row from the top,
                // found before the break.
                if (Symbol.GetSymbolType() != GetBonusIconType())
                    continue;

                Positions.Add(new Vector2(i, j));

                Symbols.Add(Symbol);
                Indices.Add(i);
                break;
            }
        }

        Int32 IconsCount = Symbols.Count;

        // Fewer reels with the bonus icon than its minimum size means no expansion, and 0 is
        // returned so callers continue at once.
        if (IconsCount == 0 || IconsCount < Symbols[0].GetMinSize())
            return 0f;

        foreach (CSymbolPoseidonsTreasures Icon in m_Symbols)
        {
            Icon.HideWonEffect();
        }

        if(m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            foreach (CSymbolPoseidonsTreasures Symbol in Symbols)
                Symbol.SetDefaultMode();
        }

        RuntimeAnimatorController BonusAnimatorController = Symbols[0].GetAnimatorController();

        Single WaitTime = 0f;

        for (Int32 i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
            for (Int32 j = 0; j < CSlotMachineBase.SymbolsCount; j++)
            {
                CSymbolPoseidonsTreasures Icon = m_Symbols[i, j];

                if (Icon.GetSymbolType() == GetBonusIconType())
                    continue;

                // All icons that are not the bonus symbol turn gray at once: WaitTime is still 0
                // when these timers are created.
                StartCoroutine(DelayAction(WaitTime, () =>
                {
                    Icon.SetGrayScaleMode();
                }));
            }
        }

        // In each reel holding the bonus icon, the other cells are converted from the bottom row
        // up, one every 0.25 s. For example, 3 reels with 2 cells each to convert take 6 steps,
        // ending at 1.5 s.
        foreach (Vector2 index in Positions)
        {
            for (Int32 j = CSlotMachineBase.SymbolsCount - 1; j >= 0; j--)
            {
                CSymbolPoseidonsTreasures Icon = m_Symbols[(Int32)index.x, j];

                if (Icon.GetSymbolType() != GetBonusIconType())
                {
                    WaitTime += BonusSetingIconTimeout;

                    StartCoroutine(DelayAction(WaitTime, () =>
                    {
                        Icon.SetDefaultMode();
                    }));

                    StartCoroutine(DelayAction(WaitTime, () =>
                    {
                        Icon.SetBonusAnimatorController(BonusAnimatorController);
                    }));

                    StartCoroutine(DelayAction(WaitTime, () =>
                    {
                        m_Audio.PlayOneShot(IconsSetBonus);
                    }));
                }
            }
        }

        List<CWonLinePoseidonsTreasures> Lines = new List<CWonLinePoseidonsTreasures>();

        // Every active line is worth the bonus icon's cost for the number of matching reels times
        // the bet, independent of which cells the line crosses.
        Int64 BonusIconSum = ((Int64)Symbols[0].GetCost(IconsCount) * GetBet());

        List<CSymbolPoseidonsTreasures> SpecialIconArray = new List<CSymbolPoseidonsTreasures>();

        for(Int32 i = 0; i < m_ActivePayLinesCount; i++)
        {
            Vector2[] LineCells = PayLinesConfig.GetLineCells(i);
            List<CSymbolPoseidonsTreasures> TempSymbols = new List<CSymbolPoseidonsTreasures>();

            // For each line, the cells in the reels with the bonus icon are collected for that
            // line's effect, and all of them are also gathered to light together after the
            // conversions.
            for(Int32 j = 0; j < Positions.Count; j++)
            {
                for(Int32 k = 0; k < LineCells.Length; k++)
                {
                    Vector2 BonusPos = Positions[j];

                    if(BonusPos.x == LineCells[k].x)
                    {
                        CSymbolPoseidonsTreasures SpecialIcon = m_Symbols[(Int32)LineCells[k].x, (Int32)LineCells[k].y];
                        TempSymbols.Add(SpecialIcon);

                        SpecialIconArray.Add(SpecialIcon);
                    }
                }
            }

            Lines.Add(new CWonLinePoseidonsTreasures(BonusIconSum, m_PayLines[i], Indices, TempSymbols, 0f, EWonType.WT_BONUS, m_Audio, IconsWonBonus));
        }

        for(Int32 i = 0; i < SpecialIconArray.Count; i++)
        {
            CSymbolPoseidonsTreasures SpecialIcon = SpecialIconArray[i];

            StartCoroutine(DelayAction(WaitTime + BonusPlayEffectTimeout, () =>
            {
                SpecialIcon.ShowWonEffect(EWonType.WT_BONUS);
            }));
        }

        for (Int32 i = 0; i < Lines.Count; i++)
        {
            CWonLinePoseidonsTreasures Line = Lines[i];

            // Lines are then revealed one by one, 0.3 s apart, each adding BonusIconSum to the
            // win. For example, 10 lines after 1.5 s of conversions end at 4.5 s, plus a final 0.3
            // s, returning 4.8.
            WaitTime += BonusPlayEffectTimeout;

            StartCoroutine(DelayAction(WaitTime, () =>
            {
                SetDarkColor();
            }));

            StartCoroutine(DelayAction(WaitTime, () =>
            {
                Line.ShowWonEffect(false);
                m_WinSum += BonusIconSum;
                WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
                SetTournamentsWin(m_WinSum);

                m_BonusGame.SetWinText(m_WinSum);
            }));

            StartCoroutine(DelayAction(WaitTime + BonusPlayEffectTimeout, () =>
            {
                Line.HideWonEffect(false);
            }));
        }

        WaitTime += BonusPlayEffectTimeout;

        StartCoroutine(DelayAction(WaitTime, () =>
        {
            HideAllWonEffects();
        }));

        SavePlayerStates();
        return WaitTime;
    }

    private void OnBonusEffectFinished()
    {
        // No free spins left ends the bonus; otherwise the next free spin starts.
        if(m_BonusSpinCount <= 0)
        {
            FinishBonusGame();
            return;
        }

        StartSpin();
    }

    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;

        m_IsWaitingEnabled = true;
        // Only the repeating cycle is stopped here; the four sprite-step timers already scheduled
        // are not cancelled and rely on the flag check in SetTakeRiskButtonSprite.
        if (m_WaitingCoroutine != null) StopCoroutine(m_WaitingCoroutine);
        PlayWaitingEffect();
    }

    private void PlayWaitingEffect()
    {
        if (!m_IsWaitingEnabled)
            return;

        const Int32 TimesToPlay = 4;
        Single DelayTime = 0f;

        for (Int32 i = 0; i < TimesToPlay; i++)
        {
            // With the 2 s cycle, the steps fall at 0, 0.5, 1.0 and 1.5 s, alternately
            // highlighting Take and Risk, and the next cycle is scheduled at 2 s.
            DelayTime = (PlayWaitingEffectTime / TimesToPlay) * i;

            Boolean IsTakeEnabled = (i % 2 == 0);

            StartCoroutine(DelayAction(DelayTime, () => 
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

    private void StopWaitingEfect()
    {
        // The sprites are reset while the flag is still true, because SetTakeRiskButtonSprite does
        // nothing once it is false; this reset also leaves pending sprite steps with no effect.
        SetTakeRiskButtonSprite(true, true);

        m_IsWaitingEnabled = false;
    }

    private void SetTakeRiskButtonSprite(Boolean _IsTakeEnabled, Boolean _IsRiskEnabled)
    {
        if (!m_IsWaitingEnabled)
            return;

        TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
        RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
    }

    // PlayerPrefs
    public override void SavePlayerStates()
    {
        // Outside a tournament, bonus state goes to ObscuredPrefs and lines, bet index, win and
        // credits go through UserManager; in a tournament, only the win and the bonus state are
        // passed to the tournament game.
        if(!m_IsTournamentActive)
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
        {
            m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
        }
    }

    private void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if (!m_IsTournamentActive)
        {
            // Each saved value falls back to a default when its key is missing, and the line count
            // always starts at UserManager.MaxLines whatever was saved.
            m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetLong("Credits") : DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;

            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
            m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1;
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            // In a tournament, credits start at DefaultCredits and the bet index at 0, because
            // GetBetByIndex returns m_TournamentBet; the win, the bonus state, score, spin count
            // and time left come from the current tournament data.
            CCurrentTournamentData TournamentData = UserManager.Instance.GetCurrentTournament();

            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;

            m_TournamentBet = TournamentData.m_Bet;
            m_WinSum = TournamentData.m_WinSum;
            m_IsBonusGameActive = TournamentData.m_IsBonusGameActive;

            m_BonusIconType = TournamentData.m_BonusIconType;
            m_BonusSpinCount = TournamentData.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(TournamentData.m_ID,
                TournamentData.m_Score,
                TournamentData.m_SpinCount,
                TournamentData.m_TimeLeft);
        }
    }

    //Ads

    private void TryShowVideoAds()
    {
        // Runs only once per finished bonus game; the flag is cleared before the ad is requested.
        if (!m_WasBonusGamePlaing)
            return;

        m_WasBonusGamePlaing = false;

        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowVideo();
        }
    }

    private Boolean IsButtonClickEnabled()
    {
        // A click is accepted only after 0.3 s since the last accepted one; a click 0.1 s after
        // another is dropped, and an accepted click restarts the timer.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
            return false;

        m_ButtonDisabledTimeout = 0f;

        return true;
    }

    //  Tournament

    private void SetTournamentsWin(Int64 _Win)
    {
        // Win and score updates reach the tournament game only in tournament mode.
        if (!m_IsTournamentActive)
            return;

        m_TournamentGame.SetWin(_Win);
    }

    private void AddTournamentsScore(Int64 _Score)
    {
        if (!m_IsTournamentActive)
            return;

        m_TournamentGame.AddScore(_Score);
    }

    private Boolean CheckTournamentsGame()
    {
        // The tournament's end is checked only outside a bonus game, so free spins run to
        // completion first.
        if (m_IsTournamentActive && !m_IsBonusGameActive)
        {
            if (!m_TournamentGame.CanContinueGame())
            {
                m_IsAutoSpin = false;
                GameOver();

                return false;
            }
        }

        return true;
    }

    public override void OnTournamentTimeFinushed()
    {
        // The time-up check runs only when the game is idle: the won-line pass has ended, no
        // symbols are landing and no bonus game is active; otherwise a later CheckTournamentsGame
        // call handles it.
        if (!(m_WonLinesIndex >= m_WonLines.Count) || m_SpinedSymbolsCount > 0 || m_IsBonusGameActive)
            return;
        
        CheckTournamentsGame();
    }

    // Bonus Reels

    public void RestoreSymbolInBonusReel()
    {
        // Walks the current grid and gives each symbol back its base animator controller, which
        // undoes the controller swaps made by CheckBonusGameIcon.
        for (int i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
            for (int j = 0; j < CSlotMachineBase.SymbolsCount; j++)
            {
                CSymbolPoseidonsTreasures Icon = m_Symbols[i, j];
                Icon.SetBaseAnimatorController();
            }
        }
    }

    public void LoadSymbolInBonusReel()
    {
        // Calls SetSymbolInIcon on every symbol of every bonus reel, including symbols outside the
        // visible rows.
        foreach (CReelPoseidonsTreasures Reel in m_Reels_Bonus)
        {
            foreach (CSymbolPoseidonsTreasures Icon in Reel.m_Symbols)
            {
                Icon.SetSymbolInIcon();
            }
        }
    }

}
