/*
 * Runs one slot-machine scene: it restores saved or tournament state, spins the reels, collects
 * the symbols each reel reports when it lands, scores the active pay lines and any scatters into a
 * win sum, and then cycles win animations until the player takes the win, doubles it in the risk
 * game, or starts free bonus spins. Control runs Start, LoadPlayerStates, Init, then StartSpin;
 * the reels call back into OnSymbolFinished and OnSymbolStopped, the last stop triggers
 * CheckPayLines, and Update times each win effect through HideWonEffect. The symbol grid, win sum,
 * credits and bonus counters are shared by all of these. SavePlayerStates writes them to prefs or
 * to the tournament object, depending on the tournament flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Start fetches this AudioSource with GetComponent and uses it for every reel, win and risk sound,
/// so the component must be present.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineFlamingFruit : CSlotMachineBase
{
    /// <summary>
    /// Used by CoordToPos to space the grid and by the label offset getters, which split the cell
    /// height into label slots.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.29f);
    /// <summary>
    /// Number of label slots per cell height: with the default 1.29 height each slot is 1.29 / 5 =
    /// 0.258 units.
    /// </summary>
    public static int LabelOnSymbol = 5;

    public long DefaultCredits = 1000;
    /// <summary>
    /// Sets both which reel gets the first start delay in StartSpin and which end of each pay line
    /// CheckPayLines reads from.
    /// </summary>
    public ECheckPayLinesType CheckType = ECheckPayLinesType.CPLT_FromLeftToRight;
    public float SpinSpeed = 0.5f;
    public float SpinTime = 2.0f;
    public int DefaultBetIndex = 0;
    public CReelFlamingFruit[] BaseReel = null;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;
    /// <summary>
    /// Win-effect thresholds used in CheckPayLines: a run of 3 or fewer icons uses the short clip,
    /// exactly 4 uses the middle clip, and 5 or more uses the long clip with the extra effect time.
    /// </summary>
    private int ShortWonEffectIconCount = 3;
    private int ExtraWonEffectIconCount = 5;
    public CPayLine PayLineBase = null;
    public CPayLineConfig PayLinesConfig;
    public CMenuInfo m_MenuInfo = null;
    public Image BaseUIPanelImage;
    public TextMeshProUGUI LinesText = null;
    public TextMeshProUGUI CreditsText = null;
    public TextMeshProUGUI BetText = null;
    public TextMeshProUGUI BetLineText = null;
    public TextMeshProUGUI WinText = null;
    public Button InfoButton = null;
    public Button AutoButton = null;
    public Button StopAutoButton = null;
    public Button RiskButton = null;
    public Button CloseRiskButton = null;
    public Button DecBetLineButton = null;
    public Button IncBetLineButton = null;
    public Button DecLinesButton = null;
    public Button IncLinesButton = null;
    public Button TakeButton = null;
    public Button SpinButton = null;
    public Button StopSpinButton = null;
    public Sprite TakeButtonEnabledSprite = null;
    public Sprite TakeButtonDisabledSprite = null;
    public Sprite RiskButtonEnabledSprite = null;
    public Sprite RiskButtonDisabledSprite = null;
    /// <summary>
    /// Start replaces both bounds with values from UserManager. They go to UnityEngine.Random.Range
    /// with ints, whose upper bound is exclusive, so the defaults give offsets from -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax =  5;
    public int[] BetLineConfig;
    /// <summary>
    /// Percentage used during bonus spins: a roll of Random.Range(0, 100) below this value keeps
    /// the reel's normal offset, and any other roll asks the reel for an offset without a scatter.
    /// With 2, only rolls 0 and 1 keep the normal offset.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    public float ReelDelayTime = 0.4f;
    public float ShowStopSpinButtonTimeOut = 1.6f;
    public CBonusGameFlamingFruit m_BonusGame = null;
    public CRiskGameFlamingFruit m_RiskGame = null;
    public AudioClip ReelSpin = null;
    public AudioClip ReelSpinBonus = null;
    public AudioClip ReelStop = null;
    public AudioClip AutoStart = null;
    public AudioClip AutoStop = null;
    public AudioClip BackClose = null;
    public AudioClip Bet = null;
    public AudioClip InfoClose = null;
    public AudioClip InfoNext = null;
    public AudioClip Lines = null;
    public AudioClip TakeWon = null;
    public GameObject ButtonsAudio;
    /// <summary>
    /// Indexed by the running scatter count minus one when a reel holding a scatter stops, so it
    /// needs at least as many clips as scatters that can land.
    /// </summary>
    public List<AudioClip> Scatters;
    /// <summary>
    /// These three lists are indexed by the symbol type cast to int, and index 11 is used for
    /// wild-only wins, so each list must cover every type that can win.
    /// </summary>
    public List<AudioClip> IconsWonShort;
    public List<AudioClip> IconsWonMiddle;
    public List<AudioClip> IconsWonLong;
    public AudioClip IconsWonScatter = null;
    public AudioClip IconsWonScatterLong = null;
    public AudioClip RiskWon = null;
    public AudioClip RiskLost = null;
    public AudioClip WaitingTakeWon = null;
    /// <summary>
    /// Free spins granted per bonus trigger. They are added to the remaining count when the trigger
    /// happens during a bonus game.
    /// </summary>
    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;
    public GameObject BonusBackgroundGroup;
    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1.0f;
    public CAdsSystem m_AdsSystem = null;
    public bool IsScatterSupported = false;
    private float ButtonDisabledTime = 0.3f;
    private float WonEffectShowSecondTime = 1.0f;
    private float WonEffectTime = 2.0f;
    private float ExtraWonEffectTime = 4.0f;
    private float ScatterEffectTime = 6.0f;
    /// <summary>
    /// During the first pass through the won lines each line uses its own show time. Later passes
    /// use WonEffectShowSecondTime for every line.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;
    public GameObject DebugPanel;

    /// <summary>
    /// Credits, bet index, line count, win sum and bonus state are held in obscured types, which
    /// keep their values encoded in memory.
    /// </summary>
    private ObscuredLong m_Credits = 0;
    private CReelFlamingFruit[] m_Reels = null;
    private CPayLine[] m_PayLines = null;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    private ObscuredLong m_WinSum = 0;
    /// <summary>
    /// Visible grid indexed [reel, row], filled by OnSymbolFinished and read by CheckPayLines and
    /// the colour helpers. Cells stay null until a reel first reports them, which is why several
    /// loops skip nulls.
    /// </summary>
    private CSymbolFlamingFruit[,] m_Symbols;
    /// <summary>
    /// Sum of the counts returned by each reel's StartSpin. OnSymbolStopped decrements it, and
    /// reaching zero means every reel has landed. UpdateBetLineControls and
    /// OnTournamentTimeFinushed treat a value above zero as a spin in progress.
    /// </summary>
    private int m_SpinedSymbolsCount = 0;
    /// <summary>
    /// Per-reel count of visible symbols reported this spin. When a reel's count reaches
    /// SymbolsCount its column is complete and the scatter checks run.
    /// </summary>
    private int[] m_SpinedReels = null;
    /// <summary>
    /// Per-row counters that the label offset getters advance each time they are called, so labels
    /// sharing a row get different heights.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets = null;
    private int[] m_RightLabelPositionYOffsets = null;
    private List<CWonLineFlamingFruit> m_WonLines = null;
    private int m_WonLinesIndex = 0;
    private bool m_IsWonEffectEnabled = false;
    /// <summary>
    /// Time since the last accepted button click. Update raises it and IsButtonClickEnabled resets
    /// it, which debounces clicks.
    /// </summary>
    private float m_ButtonDisabledTimeout = 0.0f;
    private float m_WonEffectTime = 0.0f;
    private float m_EffectTimeout = 0.0f;
    private bool m_CanShowStopSpinButton = false;
    private float m_ShowStopSpinButtonTime = 0.0f;
	private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// -1 means that no bonus icon has been chosen. It is also the value loaded when no saved key
    /// exists.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;
    private bool m_IsAutoSpin = false;
    private bool m_WasBonusGamePlaing = false;
	private bool m_IsRiskGameActive = false;
    private int m_ScatterCount = 0;
    /// <summary>
    /// Permits the scatter spin extension at most once per spin. StartSpin sets it, and both
    /// StopSpin and the extension itself clear it.
    /// </summary>
    private bool m_CanContinueSpin = false;
    private AudioSource m_Audio = null;
    private AudioSource m_BonusBackAudio = null;
    private float PlayWaitingEffectTime = 2.0f;
    private bool m_IsWaitingEnabled = false;
    /// <summary>
    /// Handle of the coroutine that reschedules the waiting effect, kept so that PlayWaitingTakeWon
    /// can stop the old chain before it starts a new one.
    /// </summary>
    private Coroutine m_WaitingCoroutine;
    [HideInInspector]
    public AudioSource m_ButtonsAudio = null;
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;
    
    #region Tournaments----------------------------------
    public CTournamentGame m_TournamentGame = null;
    public ObscuredBool m_IsTournamentActive = false; 
    /// <summary>
    /// Fixed per-line bet that replaces BetLineConfig whenever a tournament is active. It is loaded
    /// from the current tournament data.
    /// </summary>
    private int m_TournamentBet = 10;
    #endregion
    #region Monobehaviour--------------------------------
    private void Start()
    {
        if(m_AdsSystem != null)
            m_AdsSystem.ShowBanners();

        // Frame rate is held at 10 without vSync during setup. Init raises it to 40 with vSync
        // once the scene is ready.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // Each camera is looked up by its exact object name, so a renamed or missing camera leaves
        // Find returning null and the call throws.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // These server-side values replace the inspector defaults, so changing the fields in the
        // inspector has no effect on play.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key must be set before LoadPlayerStates reads any ObscuredPrefs value.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        // State must be loaded before Init, because Init reads the restored bonus, tournament, win
        // and bet values.
        LoadPlayerStates();

        Init();
    }

    private void Init()
    {
        // Pay lines and reels must exist before the sub-games and menus are initialised and before
        // the control updates, which loop over m_PayLines.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);

        m_TournamentGame.Init(this);

        m_MenuInfo.Init(this);

        // Tournament play hides the base bet, line and credit controls, along with every pay line.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        if(m_IsBonusGameActive)
        {
            // A saved bonus game resumes only if spins are left. StartSpin then uses up one of
            // them. A bonus saved with zero spins is simply cleared.
            if((int)m_BonusSpinCount > 0) //if has been close then resume
            {
                m_BonusGame.LoadGame();
                StartSpin();
            }
            else
                m_IsBonusGameActive = false;
        }

        if(m_IsTournamentActive)
        {
            m_TournamentGame.StartGame();
        }

        // A win left unclaimed from the previous session is credited now, unless a bonus game has
        // resumed. For example, saved credits of 500 with a win of 40 open at 540 credits and a
        // win of 0.
        if(!m_IsBonusGameActive && m_WinSum > 0)
        {
            m_Credits += m_WinSum;
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
        }

        WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
        CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
        // The total bet is the per-line bet times the active lines, for example 5 × 10 = 50.
        BetText.text = UserManager.Instance.FormatBet(GetBet() * m_ActivePayLinesCount);
        BetLineText.text = UserManager.Instance.FormatBet(GetBet());
        UpdateBetLineControls();

        // HideAllWonEffects checks this list for null because StartSpin can run earlier in Init,
        // when a bonus resumes, before the list is created.
        m_WonLines = new List<CWonLineFlamingFruit>();

        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    private void Update()
    {
        // The counter stops growing once it reaches the debounce time, so it cannot grow without
        // limit between clicks.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
            m_ButtonDisabledTimeout += Time.deltaTime;

        // On manual spins the stop button appears only after ShowStopSpinButtonTimeOut seconds,
        // which is 1.6 by default, and it is shown once per spin.
        if (m_CanShowStopSpinButton)
        {
            m_ShowStopSpinButtonTime += Time.deltaTime;
            if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
            {
                StopSpinButton.gameObject.SetActive(true);
                m_ShowStopSpinButtonTime = 0.0f;
                m_CanShowStopSpinButton = false;
            }

        }

        if(m_IsWonEffectEnabled == false)
            return;

        // When the current won line has been shown for longer than its timeout, HideWonEffect
        // moves on to the next line or ends the cycle.
        m_WonEffectTime += Time.deltaTime;
        if (m_WonEffectTime > m_EffectTimeout)
        {
            HideWonEffect();
        }
    }
    #endregion
    #region Public functions-----------------------------
    public void StartSpin()
    {
        // Both the scatter count and the extension permit are reset for each spin, because
        // OnSymbolFinished builds them up as reels land.
        m_ScatterCount = 0;
        m_CanContinueSpin = true;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // Bonus spins cost nothing and only use up a free spin. Tournament spins are handled by
        // the tournament object. Only a normal spin deducts bet × lines from credits, for example
        // 50 for a bet of 5 on 10 lines.
        if (m_IsBonusGameActive)
        {
            m_BonusSpinCount--;
            m_BonusGame.SetSpinCountText((int)m_BonusSpinCount);
        }
	    else if(m_IsTournamentActive)
	    {
            m_TournamentGame.Spin();
	    }
	    else
	    {
            m_Credits -= GetBet() * m_ActivePayLinesCount;
            CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
            m_WasBonusGamePlaing = false;
	    }
		
        SpinButton.interactable = false;
        // Only manual base-game spins offer the auto button and arm the delayed stop button.
        if (m_IsAutoSpin == false && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0.0f;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        int reelsCount = m_Reels.Length;
        for (int i = 0; i < reelsCount; ++i)
        {
            // In right-to-left mode the reels are visited in reverse, while the delay still grows
            // with i, so the reel that is read first gets the shortest delay. With the defaults
            // the delays are 0, 0.4, 0.8 and so on.
            int index = (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight) ? i : reelsCount - 1 - i;
            int offset = UnityEngine.Random.Range(RandMin, RandMax);
            // During a bonus, a roll at or above the scatter chance swaps the random offset for
            // one the reel computes without a scatter.
            if (m_IsBonusGameActive && UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
                offset = m_Reels[index].GetSpinOffsetWithoutScatter(offset);

            // Each reel returns how many symbol stops it will report. That total is what
            // OnSymbolStopped counts down to detect the end of the spin.
            m_SpinedSymbolsCount += m_Reels[index].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, offset);

            // The loop covers every index, so all per-reel counters are cleared whichever
            // direction is used.
            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();
        // Saving here persists the credit deduction and the reduced bonus count before the outcome
        // is known.
        SavePlayerStates();

        if(m_IsBonusGameActive == false)
            m_Audio.PlayOneShot(ReelSpin);
    }

    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;

        // Clearing the permit stops OnSymbolFinished from extending the remaining reels after the
        // player has asked to stop.
        m_CanContinueSpin = false;
        foreach (CReelFlamingFruit reel in m_Reels)
            reel.StopSpin();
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
        return ReelsCount;
    }

    public long GetWinSum()
    {
        return m_WinSum;
    }

    public int GetBet()
    {
        return GetBetByIndex(m_BetLineIndex);
    }

    public int GetBetByIndex(int BetIndex)
    {
        // In a tournament the index is ignored and every call returns the fixed tournament bet.
        return m_IsTournamentActive ? m_TournamentBet : BetLineConfig[BetIndex];
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    public void SetBonusIconType(ESymbolTypeFlamingFruit _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeFlamingFruit GetBonusIconType()
    {
        return (ESymbolTypeFlamingFruit)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }
    #endregion
    #region Private functions----------------------------
    private void InitReels()
    {
        m_Reels = new CReelFlamingFruit[ReelsCount];
        m_SpinedReels = new int[ReelsCount];
        for (int i = 0; i < ReelsCount; ++i)
        {
            CReelFlamingFruit reel = BaseReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(transform);
            // Each reel starts from a random offset, so the opening screen differs between
            // sessions.
            reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
            m_Reels[i] = reel;
        }
    }

    private void InitPayLines()
    {
        // Label offset counters start at zero for every row. They are used up as pay lines place
        // their labels.
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];
        for (int i = 0; i < SymbolsCount; ++i)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int lineCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[lineCount];
        for (int i = 0; i < lineCount; ++i)
        {
            // Each configured line gets its own instance from the template. Only the first
            // m_ActivePayLinesCount of them take part in scoring.
            CPayLine payLine = Instantiate(PayLineBase);
            payLine.Init(this, i, lineCount,
                         PayLinesConfig.GetLineColor(i),
                         PayLinesConfig.GetLineCells(i),
                         false,
                         PayLinesConfig.LeftLabelX,
                         PayLinesConfig.RighLabelX,
                         true, true);
            payLine.GetComponent<Transform>().SetParent(transform);
            m_PayLines[i] = payLine;
        }
    }

    /// <summary>
    /// Builds a temporary line through the scatter cells. CheckPayLines destroys it on the next
    /// evaluation because it is not in m_PayLines.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine payLine = Instantiate(PayLineBase);
        payLine.Init(this, 0, 0,
                     PayLinesConfig.GetScatterColor(),
                     _Cells.ToArray(),
                     true,
                     PayLinesConfig.LeftLabelX,
                     PayLinesConfig.RighLabelX,
                     true, true);
        payLine.GetComponent<Transform>().SetParent(transform);
        return payLine;
    }

    private void InitSymbols()
    {
        m_Symbols = new CSymbolFlamingFruit[ReelsCount, SymbolsCount];
    }

    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolFlamingFruit _Symbol)
    {
        // Reported symbols outside the visible rows are ignored and do not count toward the reel
        // being complete.
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
            return;

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;

        m_SpinedReels[_ReelIndex]++;

        if(_Symbol.GetSymbolType() == ESymbolTypeFlamingFruit.ST_SCATTER)
            ++m_ScatterCount;

        int reelCount = m_Reels.Length; 
        // These checks run once per reel, when its last visible symbol has been reported.
        if (m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
            bool hasScatter = false;
            for (int i = 0; i < SymbolsCount; ++i)
            {
                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeFlamingFruit.ST_SCATTER)
                {
                    hasScatter = true;
                    break;
                }
            }

            // The scatter sound plays only if this reel holds a scatter and the scatters so far
            // plus the reels still to stop could reach three. With 5 reels, reel 1 stopping with a
            // count of 1 gives 1 + 5 - 1 - 1 = 4, so Scatters[0] plays.
            bool playScatterSound = hasScatter && (m_ScatterCount + reelCount - _ReelIndex - 1) >= 3;
            AudioClip reelStopClip = playScatterSound == true ? Scatters[m_ScatterCount - 1] : ReelStop;
            m_Audio.PlayOneShot(reelStopClip);

            // Once two scatters are showing and reels remain, each later reel keeps spinning
            // longer, by a further half step per reel: after reel 1 with defaults, reels 2, 3 and
            // 4 get 1.5, 2.25 and 3.0.
            if (m_CanContinueSpin && m_ScatterCount >= 2 && _ReelIndex < reelCount - 1)
            {
                // The bonus spin sound starts only after the stop clip has finished, so the two
                // clips do not overlap.
                StartCoroutine(DelayAction(reelStopClip.length, () =>
                    {
                        m_Audio.Stop();
                        m_Audio.PlayOneShot(ReelSpinBonus);
                    }));
                               
                float spinTime = ScatterSpinTime;
                for (int i = _ReelIndex; i < reelCount - 1; ++i)
                {
                    m_Reels[i + 1].ContinueSpin(spinTime, ScatterSpinSpeed);
                    spinTime += ScatterSpinTime / 2.0f;
                }

                m_CanContinueSpin = false;
            }
        }
    }

    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolFlamingFruit _Symbol)
    {
        // Every reel reports each symbol stop here, and only the final stop, with the counter at
        // zero, goes on.
        m_SpinedSymbolsCount--;
        if (m_SpinedSymbolsCount > 0)
            return;

        m_Audio.Stop();
        // Scoring waits for the length of the stop clip, so win sounds start after the last reel's
        // stop sound.
        StartCoroutine(DelayAction(ReelStop.length, () =>
                { 
                    CheckPayLines();
                    StopSpinButton.gameObject.SetActive(false);
                    m_CanShowStopSpinButton = false;
                }));
    }

	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		var WasBonusGameActive = _IsBonusGameActive;

        // The panel reports whether the bonus has finished. Any other result keeps the bonus
        // running and saves that state at once.
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_IsAutoSpin = false;

        // A finished bonus marks that a video ad may follow and starts the flashing take/risk
        // prompt. Otherwise the next free spin starts.
        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeFlamingFruit.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else
        {
		    if(WasBonusGameActive) // Started from Bonus
            {
                // CheckBonusGameIcon saves the state and returns 0, so the delayed spin runs on
                // the next coroutine step.
                float DeltaTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(DeltaTime, () =>
                    { 
                        StartSpin();
                    }));
            }
		    else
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
        RiskButton.interactable = true;
		// A loss clears the whole win. A dead heat keeps the win unchanged. A win doubles it, for
		// example 40 becomes 80.
		if(_Result == ERiskResult.RR_Lost)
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

            if(_Result == ERiskResult.RR_DeadHeat)
                return;

            m_WinSum *= 2;
            WinText.text = UserManager.Instance.FormatCredits(m_WinSum);

            SetTournamentsWin(m_WinSum);
            SavePlayerStates();

            m_Audio.PlayOneShot(RiskWon);
        }
	}
	public void OnRiskGameHided()
	{
		CheckCredits();
        CheckTournamentsGame();
	}

    #region Exit_Start
	public override void ExitToLobby()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
        // Leaving the scene is delayed by ExitTimeout so the close sound can play. Ads are shut
        // down before the new scene loads.
        StartCoroutine(DelayAction(ExitTimeout, () =>
            {
                if(m_AdsSystem != null)
                    m_AdsSystem.Shutdown();

                SceneManager.LoadScene("Lobby");
            }));
	}
    public override void ExitToFreeCredits()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, () =>
            {
                if(m_AdsSystem != null)
                    m_AdsSystem.Shutdown();

                // Stores this scene's name so the free-credits scene can return to it.
                UserManager.Instance.SetPreviorsScene("Slot1");
                SceneManager.LoadScene("FreeCredits");
            }));
    }
    public override void ExitToTournaments()	
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, () =>
            {
                if(m_AdsSystem != null)
                    m_AdsSystem.Shutdown();

                SceneManager.LoadScene("TournamentsMenu");
            }));
    }
    #endregion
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

    public void OnCheatBonusButtonClick()
    {
        // Works only when scatter bonuses are enabled. It grants one bonus spin and opens the
        // bonus panel with the current bonus state.
        if(IsScatterSupported == false)
            return;

        m_BonusSpinCount = 1;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

        if(m_IsTournamentActive && !m_IsBonusGameActive)
            m_TournamentGame.SetUIVisible(false, true);
        
        m_IsBonusGameActive = true;
    }

    public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    public void OnInfoButtonClick()
	{
		if(IsButtonClickEnabled() == false)
            return;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_MenuInfo.ShowInfoMenu();
        TryUpdateMenuInfo();
        m_ButtonsAudio.PlayOneShot(InfoClose);
    }

    public void OnAutoButtonClick()
    {
        if (IsButtonClickEnabled() == false)
            return;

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
        if (IsButtonClickEnabled() == false)
            return;

        m_IsAutoSpin = false;
        // If win effects are still cycling, the manual take, risk and spin controls come back in
        // place of the auto button.
        if (m_IsWonEffectEnabled)
        {
            AutoButton.gameObject.SetActive(false);
            TakeButton.gameObject.SetActive(true);
            RiskButton.gameObject.SetActive(true);
            SpinButton.interactable = true;
        }
        else
            AutoButton.gameObject.SetActive(true);

        StopAutoButton.gameObject.SetActive(false);
        m_ButtonsAudio.PlayOneShot(AutoStop);
    }

    public void OnTakeButtonClick()
    {
        if (IsButtonClickEnabled() == false)
            return;

		// An open risk game is closed first, so the take action always credits the current win
		// sum.
		if(m_IsRiskGameActive)
			OnCloseRiskButtonClick();

		StopWaitingEfect();
        TakeButton.gameObject.SetActive(false);
        RiskButton.gameObject.SetActive(false);
        TakeWin();

        TryShowVideoAds();
    }

    public void OnRiskButtonClick()
    {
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
        // The win is added to credits in every case. The display update, tournament score and save
        // happen only when the win was positive.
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

        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// Lowers the bet index, then the line count, until the total bet fits the credits plus the
    /// unclaimed win. For example, with 30 credits, bets of 1, 2 and 5 at index 2 and 10 lines, 50
    /// does not fit, so index 1 is chosen (20 fits) and 10 lines stay.
    /// </summary>
    private bool CheckCredits()
    {
        // Tournaments use a fixed bet and never adjust or refill credits.
        if(m_IsTournamentActive)
            return true;

        bool hasLinesBetAvaiable = false;
        long credits = m_Credits + m_WinSum;
        for (int i = m_BetLineIndex; i >= 0; --i)
        {
            if (GetBetByIndex(i) * m_ActivePayLinesCount <= credits)
            {
                m_BetLineIndex = i;
                break;
            }
        }

        for (int i = m_ActivePayLinesCount; i >= 1; --i)
        {
            if (GetBet() * i <= credits)
            {
                m_ActivePayLinesCount = i;
                hasLinesBetAvaiable = true;
                break;
            }
        }

        UpdateBetLineControls();

        // If not even one line at the chosen bet fits, credits are reset to 1000 and the check
        // runs again with that balance.
        if (hasLinesBetAvaiable == false)
        {
            m_Credits = 1000;
            CreditsText.text = m_Credits.ToString();
            return CheckCredits();
        }
        return true;
    }

	public void GameOver()
	{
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

        // The base game shows the game-over menu. A tournament is closed first and then shows its
        // final score.
        if(!m_IsTournamentActive)
            m_MenuInfo.ShowGameOverMenu();
        else
        {
            m_TournamentGame.GameOver();
            m_MenuInfo.ShowTournamentOverMenu(m_TournamentGame.GetScore());
        }
	}

    private void SetActivePayLinesCount(int _Count)
    {
        if (IsButtonClickEnabled() == false)
            return;

        // The count must stay between 1 and the number of configured lines. Out-of-range requests
        // change nothing and play no sound.
        if (_Count < 1 || _Count > m_PayLines.Length)
            return;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;

        HideAllWonEffects();
        // The old set of lines is hidden before the new count is applied, so lines dropped by a
        // decrease do not stay visible.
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

    private void SetBetLineIndex(int _Index)
    {
        if (IsButtonClickEnabled() == false)
            return;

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

        // An increase is offered only when the next step is affordable from credits alone. Raising
        // from 9 to 10 lines at bet 5 needs 50 credits.
        bool hasLinesAvaiable = m_ActivePayLinesCount < m_PayLines.Length && (GetBet() * (m_ActivePayLinesCount + 1)) <= m_Credits;
        bool hasLineBetAvaiable = m_BetLineIndex < BetLineConfig.Length - 1 && (GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount) <= m_Credits;
        // Bet and line controls are usable only while nothing is in progress: no auto or bonus
        // play, no win display or risk game, no spinning reels and no unclaimed win.
        bool isControlActive = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

        IncLinesButton.interactable = isControlActive && hasLinesAvaiable;
        IncBetLineButton.interactable = isControlActive && hasLineBetAvaiable;

        DecLinesButton.interactable = isControlActive && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = isControlActive && m_BetLineIndex > 0;

        // Lines beyond the active count are hidden on every update.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
            m_PayLines[i].HideLine();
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
            for (int i = 0; i < m_PayLines.Length; ++i)
                m_PayLines[i].HideLine();
        }
    }

    private void TryUpdateMenuInfo()
    {
        if(m_MenuInfo.isActiveAndEnabled == false)
            return;

        m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
    }

    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        // Centres the grid using integer halves. With 5 reels and 3 rows, cell (0,0) maps to
        // (-2.8, -1.29) and cell (2,1) maps to (0,0).
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        // Successive calls for a row return slot offsets 0, -1, +1, -2, +2 and so on. Odd counters
        // are mapped to -n-1 and then halved with integer division, which gives 0, -0.258, 0.258
        // and so on with the defaults.
        float symbolSize = CellSize.y / LabelOnSymbol;
        int index = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex]++;
        if (index % 2 != 0)
            index = -index - 1;

        return index / 2 * symbolSize;
    }

    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        // Same alternating sequence as the left side, kept with its own counters.
        float symbolSize = CellSize.y / LabelOnSymbol;
        int index = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex]++;
        if (index % 2 != 0)
            index = (index * -1) - 1;

        return index / 2 * symbolSize;
    }

    private void CheckPayLines()
    {
        // Every win found during a bonus game is tripled.
        long BonusMultoplyFactor = IsBonusGameActive() ? 3 : 1;
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        // Lines that are not in m_PayLines are the temporary scatter lines from the previous spin,
        // and they are destroyed here. The shared configured lines are kept.
        foreach (var WonLine in m_WonLines)
            if (System.Array.IndexOf(m_PayLines, WonLine.m_PayLine) < 0)
                Destroy(WonLine.m_PayLine.gameObject);
        m_WonLines.Clear();

        for (int j = 0; j < m_ActivePayLinesCount; ++j)
        {
            List<int> iconsIndex = new List<int>();
            List<CSymbolFlamingFruit> lineSymbol = new List<CSymbolFlamingFruit>();

            List<int> wildIconsIndex = new List<int>();
            List<CSymbolFlamingFruit> wildLineSymbol = new List<CSymbolFlamingFruit>();

            Vector2[] cells = PayLinesConfig.GetLineCells(j);
            // Right-to-left reading starts at the last cell and then visits index - i.
            int index = (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight) ? 0 : cells.Length - 1;
            bool hasWild = false;
            CSymbolFlamingFruit lastSymbol = m_Symbols[(int)cells[index].x, (int)cells[index].y];
            ESymbolTypeFlamingFruit lastSymbolType = lastSymbol.GetSymbolType();
            // A leading wild has no type of its own yet, so the first non-wild symbol that follows
            // sets the type the line must match.
            ESymbolTypeFlamingFruit activeSymbolType = lastSymbolType == ESymbolTypeFlamingFruit.ST_WILD ? ESymbolTypeFlamingFruit.ST_INVALID : lastSymbolType;
            
            iconsIndex.Add(index);
            lineSymbol.Add(lastSymbol);

            if (lastSymbolType == ESymbolTypeFlamingFruit.ST_WILD)
            {
                wildIconsIndex.Add(index);
                wildLineSymbol.Add(lastSymbol);
                hasWild = true;
            }

            bool isWildComnbinationNotStoped = false;
            for (int i = 1; i < cells.Length; ++i)
            {
                int newIndex = (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight) ? i : index - i;
                CSymbolFlamingFruit symbol = m_Symbols[(int)cells[newIndex].x, (int)cells[newIndex].y];
                ESymbolTypeFlamingFruit symbolType = symbol.GetSymbolType();

                // A scatter ends the run, and a line that starts with a scatter never extends
                // beyond its first cell.
                if (symbolType == ESymbolTypeFlamingFruit.ST_SCATTER ||
                    activeSymbolType == ESymbolTypeFlamingFruit.ST_SCATTER)
                    break;

                // The run stops at the first symbol that differs from the active type, unless that
                // symbol is a wild.
                if (activeSymbolType != ESymbolTypeFlamingFruit.ST_INVALID && 
                    activeSymbolType != symbolType && 
                    symbolType != ESymbolTypeFlamingFruit.ST_WILD)
                    break;

                if (symbolType != ESymbolTypeFlamingFruit.ST_WILD)
                {
                    activeSymbolType = symbolType;
                    lastSymbol = symbol;
                }
                else
                    hasWild = true;
                                
                iconsIndex.Add(newIndex);
                lineSymbol.Add(symbol);

                // The wild lists keep only the unbroken leading run of wilds. They survive only if
                // no non-wild symbol joins the run afterwards.
                if (lastSymbolType == ESymbolTypeFlamingFruit.ST_WILD &&
                    symbolType == ESymbolTypeFlamingFruit.ST_WILD &&
                    isWildComnbinationNotStoped == false)
                {
                    wildIconsIndex.Add(newIndex);
                    wildLineSymbol.Add(symbol);
                }
                else
                {
                    wildIconsIndex.Clear();
                    wildLineSymbol.Clear();
                    isWildComnbinationNotStoped = true;
                }

                lastSymbolType = symbolType;
            }



            int iconCount = iconsIndex.Count;
            int symbolMinSize = lastSymbol.GetMinSize();
            int wildIconCount = wildIconsIndex.Count;
            int reelsCount = GetReelsCount();
            // When a wild run exists, its own minimum size replaces the reel count as the
            // threshold for a wild-only win.
            if (wildIconCount > 0)
                reelsCount = wildLineSymbol[0].GetMinSize();
            
            // The line is skipped unless either the full run reaches the minimum size of the
            // paying symbol or the wild run reaches the wild minimum.
            if (iconCount < symbolMinSize && wildIconCount < reelsCount)
                continue;

            // Any wild in the run doubles the line. For example, a table value of 10 at bet 5 with
            // a wild in the base game pays 10 × 5 × 2 × 1 = 100.
            long winMultiplayer = hasWild ? 2 : 1;
            long cost = (long)lastSymbol.GetCost(iconCount) * GetBet() * winMultiplayer * BonusMultoplyFactor;
            long wildCost = 0;
            
            if (wildIconCount > 0)
                wildCost = (long)wildLineSymbol[0].GetCost(wildIconCount) * GetBet() * BonusMultoplyFactor;

            // The higher of the mixed-run pay and the wild-only pay is taken, and a tie goes to
            // the wild-only branch.
            if (cost > wildCost)
            {
                float effectTime = WonEffectTime;
                EWonType wonType = EWonType.WT_BASE;
                // A run made only of wilds is treated as a wild type, so the clip lists are
                // indexed with a valid type.
                if (activeSymbolType == ESymbolTypeFlamingFruit.ST_INVALID) activeSymbolType = ESymbolTypeFlamingFruit.ST_WILD;
                AudioClip audio = IconsWonShort[(int)activeSymbolType];

                if (iconCount > ShortWonEffectIconCount && iconCount < ExtraWonEffectIconCount)
                {
                    effectTime = WonEffectTime;
                    wonType = EWonType.WT_BASE;
                    audio = IconsWonMiddle[(int)activeSymbolType];
                }
                else if (iconCount >= ExtraWonEffectIconCount)
                {
                    effectTime = ExtraWonEffectTime;
                    wonType = EWonType.WT_EXTRA;
                    audio = IconsWonLong[(int)activeSymbolType];
                }

                SetGreyscaleIconMode();

                foreach (CSymbolFlamingFruit symbol in lineSymbol)
                    symbol.ShowWonEffect(wonType);

                m_WonLines.Add(new CWonLineFlamingFruit(cost, m_PayLines[j], iconsIndex, lineSymbol, effectTime, wonType, m_Audio, audio));
                m_WinSum += cost;
            }
            else
            {
                SetGreyscaleIconMode();

                // Wild-only wins use the clips stored at index 11, chosen by the length of the
                // wild run.
                AudioClip audio = IconsWonShort[11];

                if (wildIconCount > ShortWonEffectIconCount && wildIconCount < ExtraWonEffectIconCount)
                    audio = IconsWonMiddle[11];
                else if (wildIconCount >= ExtraWonEffectIconCount)
                    audio = IconsWonLong[11];
                

                foreach (CSymbolFlamingFruit symbol in lineSymbol)
                    symbol.ShowWonEffect(EWonType.WT_BASE);

                m_WonLines.Add(new CWonLineFlamingFruit(wildCost, m_PayLines[j], wildIconsIndex, wildLineSymbol, WonEffectTime, EWonType.WT_BASE, m_Audio, audio));
                m_WinSum += wildCost;
            }
        }

        // Scatters are gathered from the whole grid, regardless of pay lines. The running index
        // doubles as the count of scatters found.
        List<Vector2> scatterPos = new List<Vector2>();
        List<int> scatterIconsIndex = new List<int>();
        List<CSymbolFlamingFruit> scatterSymbols = new List<CSymbolFlamingFruit>();
        int scatterIndex = 0;
        for (int i = 0; i < ReelsCount; ++i)
        {
            for (int j = 0; j < SymbolsCount; ++j)
            {
                CSymbolFlamingFruit symbol = m_Symbols[i, j];
                if (symbol.GetSymbolType() != ESymbolTypeFlamingFruit.ST_SCATTER)
                    continue;

                scatterPos.Add(new Vector2(i, j));
                scatterSymbols.Add(symbol);
                scatterIconsIndex.Add(scatterIndex++);
            }
        }

        if (scatterSymbols.Count > 0 && scatterSymbols[0].GetMinSize() <= scatterIndex)
        {
            SetGreyscaleIconMode();
            CPayLine ScatterLine = CreateScatterLine(scatterPos);
            // Scatters pay on the total bet. For example, a table value of 2 at bet 5 on 10 lines
            // pays 2 × 5 × 10 = 100, and 300 in a bonus.
            long cost = (long)scatterSymbols[0].GetCost(scatterIndex) * GetBet() * m_ActivePayLinesCount * BonusMultoplyFactor;

            // Three or more scatters are recorded as a scatter win. Fewer are recorded as an
            // ordinary win, and their symbols start their effect at once.
            AudioClip Audio = scatterIndex >= 3 ? IconsWonScatterLong : IconsWonScatter;
            if (scatterIndex >= 3)
                m_WonLines.Add(new CWonLineFlamingFruit(cost, ScatterLine, scatterIconsIndex, scatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, Audio));
            else
            {
                m_WonLines.Add(new CWonLineFlamingFruit(cost, ScatterLine, scatterIconsIndex, scatterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, Audio));
                foreach (CSymbolFlamingFruit symbol in scatterSymbols)
                    symbol.ShowWonEffect(EWonType.WT_BASE);
            }

            m_WinSum += cost;
        }

        WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // CheckCredits may lower the bet or lines to fit the new balance before the result is
        // shown.
        if(!m_IsTournamentActive && CheckCredits() == false)
            return;

        if (m_IsBonusGameActive)
            m_BonusGame.SetWinText(m_WinSum);
                 
        // With no win in a tournament that cannot continue, CheckTournamentsGame has already ended
        // the game, so nothing more is enabled.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
        {
            return;
        }
        
        if (m_IsAutoSpin == false)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        if (m_WonLines.Count > 0)
        {
            if (m_IsAutoSpin == false)
            {
                TakeButton.gameObject.SetActive(true);
                RiskButton.gameObject.SetActive(true);
            }

            m_IsWonEffectShowFirstTime = true;
            ShowAllWonEffects();
        }
        else if (m_IsBonusGameActive)
        {
            float DeltaTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(DeltaTime, () =>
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
    private void SetGreyscaleIconMode()
    {
        // Greyscale is applied only for the first win of an evaluation, because every caller runs
        // this before adding to the list.
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
            return;

        foreach (CSymbolFlamingFruit symbol in m_Symbols)
        {
            if (symbol == null)
                continue;

            symbol.SetGrayScaleMode();
        }
    }

    private void ShowAllWonEffects()
    {
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0.0f;
        m_WonLinesIndex = 0;

        // Bonus background music pauses while wins are displayed. HideWonEffect resumes it at the
        // end of the cycle.
        if (m_IsBonusGameActive)
            m_BonusBackAudio.Pause();

        ShowWonEffect();
    }

    private void HideAllWonEffects()
    {
        if(m_Audio.isPlaying)
            m_Audio.Stop();

        foreach(CPayLine line in m_PayLines)
        {
            line.HideOutLines();
            line.SetLabelBaseColor();
        }

        foreach (CSymbolFlamingFruit symbol in m_Symbols)
        {
            if (symbol == null)
                continue;

            symbol.SetBaseColor();
            symbol.HideWonEffect();
        }

        if (m_WonLines != null)
            foreach (CWonLineFlamingFruit line in m_WonLines)
                line.HideWonEffect(false);
    }

    private void ShowWonEffect()
    {
        SetDarkColor();

        CWonLineFlamingFruit currentWonLine = m_WonLines[m_WonLinesIndex];
        // The first pass uses each line's own show time. Repeat passes use the shorter fixed time.
        m_EffectTimeout = m_IsWonEffectShowFirstTime == true ? currentWonLine.GetShowTime() : WonEffectShowSecondTime;

        // A scatter win clears the per-symbol effects left by earlier lines, so only the scatter
        // symbols stand out.
        if (currentWonLine.IsScatter())
        {
            foreach (CSymbolFlamingFruit symbol in m_Symbols)
                symbol.HideWonEffect();
        }

        currentWonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    private void HideWonEffect()
    {
        m_WonEffectTime = 0.0f;
        // Whether to trigger the bonus is taken from the line that has just finished. The scatter
        // line is always added last, so it ends the cycle.
        bool hasBonus = m_WonLines[m_WonLinesIndex].IsScatter() && IsScatterSupported;

        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;

        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
        }
        else
        {
            m_IsWonEffectEnabled = false;
            bool greyscaleToFirst = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;
            
            foreach (CPayLine line in m_PayLines)
            {
                line.HideOutLines();
                line.SetLabelBaseColor();
            }

            if (m_IsBonusGameActive)
                m_BonusBackAudio.Play();

            if(hasBonus)
            {
                SetDarkColor();

                // A new trigger sets the free spins to BonusSpinCount. A retrigger during a bonus
                // adds them to the spins left.
                if (!m_IsBonusGameActive)
                    m_BonusSpinCount = BonusSpinCount;
                else
                    m_BonusSpinCount += BonusSpinCount;

                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

                if(m_IsTournamentActive && !m_IsBonusGameActive)
                    m_TournamentGame.SetUIVisible(false, true);

                m_IsBonusGameActive = true;
                SavePlayerStates();
                return;
            }
            else
            {
                if (m_IsBonusGameActive)
                {
                    float DeltaTime = CheckBonusGameIcon();
                    StartCoroutine(DelayAction(DeltaTime, () =>
                    {
                        OnBonusEffectFinished();
                    }));
                }
                else if (m_IsAutoSpin)
                {
                    TakeWin();
                    // TakeWin can end a tournament, which switches auto play off, and in that case
                    // no further spin is scheduled.
                    if(m_IsAutoSpin == false)
                        return;

                    StartCoroutine(DelayAction(AutoSpinTimeout, () =>
                        {
                            StartSpin();
                        }));
                }
                else
                {
                    // Manual play repeats the win cycle until the player acts. The flashing
                    // take/risk prompt starts after the first full pass.
                    ShowAllWonEffects();
                    if (greyscaleToFirst)
                        PlayWaitingTakeWon();
                }
            }
        }
    }

    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            foreach (CSymbolFlamingFruit symbol in m_Symbols)
                symbol.SetDarkColor();
        }

        foreach (CPayLine line in m_PayLines)
            line.SetLabelDarkColor();
    }

    private void FinishBonusGame()
    {
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);

        m_BonusSpinCount = 0;
        TakeButton.gameObject.SetActive(true);
        RiskButton.gameObject.SetActive(true);
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(false);
    }

    
    /// <summary>
    /// WaitForSeconds uses scaled game time, and the callback runs on a later frame than the call.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback.Invoke();
    }

    private float CheckBonusGameIcon()
    {
        // Saves the state and always returns a zero delay, so callers start their next step on the
        // next coroutine step.
        SavePlayerStates();
        return 0.0f;
    }
    
    private void OnBonusEffectFinished()
    {
        // Once the free spins reach zero, the bonus ends and the take/risk choice is offered.
        // Otherwise the next free spin starts.
        if (m_BonusSpinCount <= 0)
            FinishBonusGame();
        else
            StartSpin();
    }

    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        // The previous reschedule is stopped, so only one repeating chain drives the effect.
        if (m_WaitingCoroutine != null) StopCoroutine(m_WaitingCoroutine);
        PlayWaitingEffect();
    }

    private void PlayWaitingEffect()
    {
        if(m_IsWaitingEnabled == false)
            return;

        float DeltaTime = 0.0f;
        // With PlayWaitingEffectTime 2, the four toggles fire at 0, 0.5, 1.0 and 1.5. Even steps
        // light take and dim risk, and odd steps do the reverse. The whole sequence then repeats
        // every 2 while waiting is enabled.
        for(int i = 0; i < 4; ++i)
        {
            DeltaTime = PlayWaitingEffectTime / 4 * i;
            bool IsTakeEnabled = i % 2 == 0;

            StartCoroutine(DelayAction(DeltaTime, () =>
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
        // The sprites are reset before the flag is cleared, because the sprite setter ignores
        // calls once waiting is off. Toggles that were already scheduled are then ignored.
        SetTakeRiskButtonSprite(true, true);
        m_IsWaitingEnabled = false;
    }

    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if(m_IsWaitingEnabled == false)
            return;

        TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
        RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
    }

    public override void SavePlayerStates()
    {
        // Outside tournaments, bonus state goes to ObscuredPrefs and the rest goes through
        // UserManager. In a tournament, everything is handed to the tournament object instead.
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
            m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, 
                                              (int)m_BonusIconType, m_BonusSpinCount);
        }
    }

    private void LoadPlayerStates()
    {
        // The tournament flag is read first because it decides whether the rest comes from prefs
        // or from the current tournament data.
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if(!m_IsTournamentActive)
        {
            m_Credits = ObscuredPrefs.HasKey("Credits") == true ? ObscuredPrefs.GetLong("Credits") : DefaultCredits;
            // Both branches start with the maximum line count rather than a saved one.
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex") == true ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
            m_WinSum = ObscuredPrefs.HasKey("WinSum") == true ? ObscuredPrefs.GetInt("WinSum") : 0;
           
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") == true ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
            m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType") == true ? ObscuredPrefs.GetInt("BonusIconType") : -1;
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") == true ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
	        CCurrentTournamentData tournament = UserManager.Instance.GetCurrentTournament();

            // Tournament play starts from the default credits and index 0, since its bet comes
            // from m_TournamentBet rather than BetLineConfig.
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = tournament.m_Bet;            
            m_WinSum = tournament.m_WinSum;
            m_IsBonusGameActive = tournament.m_IsBonusGameActive;
            m_BonusIconType = tournament.m_BonusIconType;
            m_BonusSpinCount = tournament.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(tournament.m_ID, tournament.m_Score, tournament.m_SpinCount, tournament.m_TimeLeft);
        }
    }
    
    private void TryShowVideoAds()
    {
        // A video ad is shown at most once after each finished bonus game. The flag is cleared
        // before showing it.
        if(m_WasBonusGamePlaing == false)
            return;

        m_WasBonusGamePlaing = false;
        if(m_AdsSystem != null)
            m_AdsSystem.ShowVideo();
    }

    private bool IsButtonClickEnabled()
    {
        // A click counts only if at least ButtonDisabledTime (0.3 by default) has passed since the
        // last accepted click, and each accepted click starts the wait again.
        if(m_ButtonDisabledTimeout < ButtonDisabledTime)
            return false;

        m_ButtonDisabledTimeout = 0.0f;
        return true;
    }

    private void SetTournamentsWin(long _Win)
    {
        if(!m_IsTournamentActive)
            return;

        m_TournamentGame.SetWin(_Win);
    }

    private void AddTournamentsScore(long _Score)
    {
        if(!m_IsTournamentActive)
            return;

        m_TournamentGame.AddScore(_Score);
    }
    
    private bool CheckTournamentsGame()
    {
        // Play continues outside tournaments, during a bonus game, or while the tournament allows
        // it. Otherwise auto play stops and the game ends.
        if(!m_IsTournamentActive || m_IsBonusGameActive || m_TournamentGame.CanContinueGame())
            return true;

        m_IsAutoSpin = false;
        GameOver();
        return false;
    }

    public override void OnTournamentTimeFinushed()
    {
        // The end of the tournament time is acted on only when no won lines are waiting to be
        // shown, all reels have stopped and no bonus game is active.
        if(m_WonLinesIndex >= m_WonLines.Count &&
            m_SpinedSymbolsCount <= 0 &&
            !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
    #endregion
}
