/*
 * Runs one slot-machine scene as a Unity component: it builds 243 pay lines from every combination
 * of three rows across five reels, spins either the base or the bonus reel set, and evaluates wins
 * once every symbol has stopped. Reels report back through OnSymbolFinished and OnSymbolStopped;
 * the last stop schedules CheckPayLines, which fills m_WonLines and m_WinSum, and Update then
 * cycles each win's effect until HideWonEffect picks a bonus trigger, the next bonus spin, an
 * auto-spin or waiting for Take or Risk. Credits, bet index, lines level and bonus progress are
 * shared fields, mostly in anti-cheat obscured types, written out by SavePlayerStates after most
 * changes, either to ObscuredPrefs and UserManager or, in a tournament, to the tournament object.
 * Start must set the prefs crypto key before loading state and load state before Init, and Init
 * must build pay lines before anything reads m_PayLines.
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
/// Start fetches this AudioSource into m_Audio, which plays the reel, win, risk and waiting sounds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineSimba : CSlotMachineBase
{
    /// <summary>
    /// Starting credits when no "Credits" key is saved, and the credits used for every tournament
    /// session.
    /// </summary>
    public long DefaultCredits = 1000;
    /// <summary>
    /// Picks the direction of evaluation: left-to-right starts each line at its first cell,
    /// otherwise at its last; it also reverses the order in which reels start spinning.
    /// </summary>
    public ECheckPayLinesType CheckType;
    public int DefaultBetIndex;
    /// <summary>
    /// Ranges 1 to 5 and drives two things: the active ways count, 3 to the power of the level, and
    /// the stake multiplier from GetLinesLevelCoefValueByIndex. The default 5 gives 243 ways and a
    /// multiplier of 25.
    /// </summary>
    public int LinesLevel = 5;

    /// <summary>
    /// InitReels takes the first ReelsCount entries of each array; SetCurrentReel then points
    /// m_Reels at one set and hides the other set's symbols.
    /// </summary>
    public CReelSimba[] BaseReel;
    public CReelSimba[] BonusReel;

    public CPayLine PayLineBase;
    public GameObject PayLinesConfigGameObject;
    public CPayLineConfig PayLinesConfig;

    public CLineColorsSimba LineColorsSimba;
    public CMenuInfo m_MenuInfo;

    public Image BaseUIPanelImage;
    public TextMeshProUGUI LinesText;
    public TextMeshProUGUI LinesLevelText;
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
    public Button DecLinesLevelButton;
    public Button IncLinesLevelButton;
    public Button TakeButton;
    public Button SpinButton;
    public Button StopSpinButton;

    public Sprite TakeButtonEnabledSprite;
    public Sprite TakeButtonDisabledSprite;
    public Sprite RiskButtonEnabledSprite;
    public Sprite RiskButtonDisabledSprite;

    /// <summary>
    /// Per-line bets indexed by m_BetLineIndex. The stake of a paid spin is the entry times the
    /// lines-level multiplier, so an entry of 2 at level 3 costs 2 * 7 = 14 credits.
    /// </summary>
    public int[] BetLineConfig;

    public CBonusGameSimba m_BonusGame;
    public CRiskGameSimba m_RiskGame;

    /// <summary>
    /// Parent and prefab for the overlays that ShowDisableCells places over rows a lower lines
    /// level does not use; DisableCellList holds them so the next call can destroy them.
    /// </summary>
    public Transform RootDisableCells;
    public GameObject DisableCellPrefab;
    private List<GameObject> DisableCellList;


    /// <summary>
    /// One sprite per ways count is shown by ShowDisableCells for the current level; both roots are
    /// hidden during a tournament.
    /// </summary>
    public GameObject WinWaysRoot;
    public GameObject WinWaysSprite;
    public GameObject WinWaysSpriteMax;
    public GameObject WinWays3Sprite;
    public GameObject WinWays9Sprite;
    public GameObject WinWays27Sprite;
    public GameObject WinWays81Sprite;
    public GameObject WinWays243Sprite;

    public GameObject WinWaysRoot_2;
    public GameObject WinWaysSprite_2;
    public GameObject WinWaysSpriteMax_2;
    public GameObject WinWays3Sprite_2;
    public GameObject WinWays9Sprite_2;
    public GameObject WinWays27Sprite_2;
    public GameObject WinWays81Sprite_2;
    public GameObject WinWays243Sprite_2;




    // music and sounds parameters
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

    /// <summary>
    /// Indexed by m_ScatterCount - 1 when a reel holding a scatter stops, so the list needs an
    /// entry for every scatter count that can occur.
    /// </summary>
    public List<AudioClip> Scatters;
    /// <summary>
    /// These three lists are indexed by the integer value of the winning symbol type, wild
    /// included, so each needs an entry for every type value that can win.
    /// </summary>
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
    /// World size of one reel cell, used by CoordToPos, the label offsets and the disable-cell
    /// positions.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.28f);
    /// <summary>
    /// Number of label slots per cell height; each label step is CellSize.y / 5 = 0.256 units.
    /// </summary>
    public static int LabelOnSymbol = 5;

    public float SpinSpeed = 0.5f;
    public float SpinTime = 2f;

    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;

    /// <summary>
    /// Start replaces both bounds with values from UserManager. They feed the integer Random.Range,
    /// whose upper bound is exclusive, so -5 and 5 give offsets -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;

    /// <summary>
    /// Percentage chance that a bonus-game reel keeps its plain random offset; a value of 2 means
    /// only rolls 0 and 1 of 0..99 skip the scatter-free offset.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;

    /// <summary>
    /// Reel number i in start order waits ReelDelayTime * i seconds, giving starts at 0, 0.4, 0.8
    /// and so on.
    /// </summary>
    public float ReelDelayTime = 0.4f;
    public float ShowStopSpinButtonTimeOut = 1.6f;

    /// <summary>
    /// Free spins granted per scatter trigger; a trigger inside a running bonus adds this amount to
    /// the spins left.
    /// </summary>
    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;

    /// <summary>
    /// Win runs of up to 2 symbols use the short clip, 3 or 4 the middle clip, and 5 or more the
    /// long clip with ExtraWonEffectTime.
    /// </summary>
    private int ShortWonEffectIconCount = 2;
    private int ExtraWonEffectIconCount = 5;

    /// <summary>
    /// Minimum gap between accepted button clicks, enforced by IsButtonClickEnabled.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;
    public float BonusPlayEffectTimeout = 0.3f;
    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1f;

    /// <summary>
    /// On the first pass each win shows for its own time (2 s base, 4 s extra, 6 s scatter); later
    /// passes show each win for 1 s.
    /// </summary>
    private float WonEffectShowSecondTime = 1f;
    private float WonEffectTime = 2f;
    private float ExtraWonEffectTime = 4f;
    private float ScatterEffectTime = 6f;

    /// <summary>
    /// Subtracted from the ReelStop clip length to shorten the wait between the last stop and
    /// CheckPayLines.
    /// </summary>
    public float MinusDelayAfterSpin;

    /// <summary>
    /// True while the win cycle is on its first pass; HideWonEffect uses it to start the Take/Risk
    /// waiting effect once, after that pass.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;

    /// <summary>
    /// Always aliases either m_Reels_Base or m_Reels_Bonus, as chosen by SetCurrentReel.
    /// </summary>
    private CReelSimba[] m_Reels;
    private CReelSimba[] m_Reels_Base;
    private CReelSimba[] m_Reels_Bonus;

    /// <summary>
    /// Entry i is pay line i from InitPayLines; only the first m_ActivePayLinesCount entries are
    /// shown and evaluated.
    /// </summary>
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Landed symbols by [reel, row]; a cell stays null until a symbol lands there, which is why
    /// several loops test for null.
    /// </summary>
    private CSymbolSimba[,] m_Symbols;

    /// <summary>
    /// The obscured types keep these values encrypted in memory while converting implicitly to and
    /// from plain numbers.
    /// </summary>
    private ObscuredLong m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    private ObscuredLong m_WinSum = 0;
    /// <summary>
    /// Symbols still in motion: the sum of what each reel's StartSpin returned, counted down by
    /// OnSymbolStopped. Zero or less also counts as idle in UpdateBetLineControls and
    /// OnTournamentTimeFinushed.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Per-reel count of symbols reported by OnSymbolFinished during the current spin; a reel is
    /// complete when its count reaches SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels;
    /// <summary>
    /// Per-row counters for stacking line labels, advanced by each
    /// GetLeft/RightLabelPositionYOffset call.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;
    private List<CWonLineSimba> m_WonLines;
    /// <summary>
    /// Index into m_WonLines of the win whose effect is showing.
    /// </summary>
    private int m_WonLinesIndex;
    private bool m_IsWonEffectEnabled;
    /// <summary>
    /// Seconds since the last accepted click; Update stops growing it once it reaches
    /// ButtonDisabledTime.
    /// </summary>
    private float m_ButtonDisabledTimeout;
    private float m_WonEffectTime;
    /// <summary>
    /// How long the current win stays shown before Update calls HideWonEffect.
    /// </summary>
    private float m_EffectTimeout;
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;
    private bool m_IsAutoSpin;
    /// <summary>
    /// Set when a bonus game finishes; a paid spin clears it, and TryShowVideoAds clears it after
    /// showing one video.
    /// </summary>
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;

    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    /// <summary>
    /// Scatters landed during the current spin.
    /// </summary>
    private int m_ScatterCount;
    /// <summary>
    /// Lets the scatter extension of the remaining reels happen at most once per spin; StopSpin
    /// also clears it.
    /// </summary>
    private bool m_CanContinueSpin;
    private bool m_IsWaitingEnabled;
    private Coroutine m_WaitingCoroutine;

    /// <summary>
    /// Bonus state saved by SavePlayerStates so an unfinished bonus game resumes in Init.
    /// </summary>
    private ObscuredBool m_IsBonusGameActive = false;
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;

    private float PlayWaitingEffectTime = 2f;

    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    /// <summary>
    /// Only when this equals ET_Grayscale do SetDarkColor and SetGreyscaleIconMode recolour the
    /// symbols.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    public CTournamentGame m_TournamentGame;
    public ObscuredBool m_IsTournamentActive = false;
    /// <summary>
    /// Bet used for every spin while a tournament runs; LoadPlayerStates replaces it with the
    /// tournament's bet.
    /// </summary>
    private int m_TournamentBet = 10;


    void Start()
    {
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }

        // Keeps the screen awake and runs at a low target frame rate while the scene loads; Init
        // switches to vsync and 40 fps at its end.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;
        // Each of these cameras must exist under this exact name, since GameObject.Find returns
        // null otherwise.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;
        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();
        // These override the inspector values, so the random offsets and scatter chance come from
        // UserManager.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key must be in place before LoadPlayerStates reads ObscuredPrefs, or the stored
        // values cannot be read back under this key.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        LoadPlayerStates();
        Init();
    }

    /// <summary>
    /// Builds pay lines, reels and the symbol grid, hands this object to the sub-games, then
    /// restores any saved bonus or pending win and refreshes the labels.
    /// </summary>
    void Init()
    {
        // Pay lines come first because SetCurrentReel, UpdateBetLineControls and
        // SetBaseGameControlsVisible all read m_PayLines.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        SetBaseGameControlsVisible(!m_IsTournamentActive);
        WinWaysRoot.SetActive(!m_IsTournamentActive);
        WinWaysRoot_2.SetActive(!m_IsTournamentActive);

        // A saved bonus game resumes only with spins left and starts its next spin at once; with
        // zero spins left the flag is dropped and the base reels are shown.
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

        // A win saved but not taken is credited at load, so saved credits of 500 and a win of 120
        // start the scene with 620.
        if (!m_IsBonusGameActive && m_WinSum > 0)
        {
            m_Credits += m_WinSum;
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
        }

        WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
        CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
        BetText.text = UserManager.Instance.FormatBet(GetBet() * GetLinesLevelCoefValue());
        BetLineText.text = UserManager.Instance.FormatBet(GetBet());

        UpdateBetLineControls();

        // Created only here, after a resumed bonus spin has already started above;
        // HideAllWonEffects tolerates it still being null.
        m_WonLines = new List<CWonLineSimba>();

        DisableCellList = new List<GameObject>();

        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    void Update()
    {
        // Advances the click debounce until it reaches ButtonDisabledTime.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        // The stop-spin button appears only after the spin has run ShowStopSpinButtonTimeOut
        // seconds, and only for manual spins that set this flag.
        if (m_CanShowStopSpinButton)
        {
            m_ShowStopSpinButtonTime += Time.deltaTime;
            if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
            {
                StopSpinButton.gameObject.SetActive(true);
                m_ShowStopSpinButtonTime = 0f;
                m_CanShowStopSpinButton = false;
            }
        }

        // The rest cycles win effects: once the current win has shown for m_EffectTimeout seconds,
        // HideWonEffect moves to the next.
        if (!m_IsWonEffectEnabled)
            return;

        m_WonEffectTime += Time.deltaTime;
        if (m_WonEffectTime > m_EffectTimeout)
        {
            HideWonEffect();
        }
    }

    /// <summary>
    /// Charges or counts the spin, then starts every reel with a staggered delay and a random
    /// offset; results return through OnSymbolFinished and OnSymbolStopped.
    /// </summary>
    public void StartSpin()
    {
        m_ScatterCount = 0;

        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // Bonus spins are free and use up one spin, tournament spins are handled by the tournament
        // object, and only base spins take credits.
        if (m_IsBonusGameActive)
        {
            m_BonusSpinCount -= 1;
            m_BonusGame.SetSpinCountText(m_BonusSpinCount);
        }
        else if (m_IsTournamentActive)
        {
            m_TournamentGame.Spin();
        }
        else
        {
            // The stake is bet times the lines-level multiplier, for example 2 * 25 = 50 credits
            // at level 5.
            m_Credits -= GetBet() * GetLinesLevelCoefValue();
            CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
            m_WasBonusGamePlaing = false;
        }

        SpinButton.interactable = false;
        // Auto and bonus spins get neither the delayed stop-spin button nor the auto button.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0f;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        int reelsCount = m_Reels.Length;

        int reelIndex;
        for (int i = 0; i < reelsCount; ++i)
        {
            // For right-to-left evaluation reels start from the last one, so the first evaluated
            // reel always stops first.
            reelIndex = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? i : reelsCount - 1 - i;
            int spinOffset = UnityEngine.Random.Range(RandMin, RandMax);

            // In the bonus game most rolls swap the offset for one the reel says lands no scatter,
            // which keeps the chance of retriggering low.
            if (m_IsBonusGameActive && UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
            {
                spinOffset = m_Reels[reelIndex].GetSpinOffsetWithoutScatter(spinOffset);
            }

            // Each reel returns how many of its symbols are moving, and the sum is what
            // OnSymbolStopped counts down to zero.
            m_SpinedSymbolsCount += m_Reels[reelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, spinOffset);
            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();
        // State is saved after the stake is taken and the bonus count lowered, so a restart during
        // the spin does not refund it.
        SavePlayerStates();

        if (!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Stops the spin sound and every reel; clearing m_CanContinueSpin also prevents the scatter
    /// extension for the rest of this spin.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;
        foreach (CReelSimba reel in m_Reels)
        {
            reel.StopSpin();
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

    /// <summary>
    /// Outside a tournament the index selects from BetLineConfig and must lie within it; in a
    /// tournament every index yields m_TournamentBet.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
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

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    public void SetBonusIconType(ESymbolTypeSimba _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    /// <summary>
    /// The bonus type is kept as an obscured int, so it is read back as int before casting to the
    /// enum.
    /// </summary>
    public ESymbolTypeSimba GetBonusIconType()
    {
        return (ESymbolTypeSimba)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    /// <summary>
    /// Wraps the inspector reels, parents them to this object and moves each by a random offset so
    /// the first screen is not the same every time.
    /// </summary>
    void InitReels()
    {
        m_Reels_Base = new CReelSimba[ReelsCount];
        m_Reels_Bonus = new CReelSimba[ReelsCount];
        m_SpinedReels = new int[ReelsCount];

        for (int i = 0; i < ReelsCount; ++i)
        {
            CReelSimba reel = BaseReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(this.transform);
            reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));

            m_Reels_Base[i] = reel;
        }

        for (int i = 0; i < ReelsCount; ++i)
        {
            CReelSimba reel = BonusReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(this.transform);
            reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));

            m_Reels_Bonus[i] = reel;
        }

        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Switches which reel set is evaluated and shown; visibility is toggled on each reel's
    /// symbols, not on the reel objects.
    /// </summary>
    public void SetCurrentReel(bool IsBonusGameActive)
    {
        if (!IsBonusGameActive)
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

    void SetVisibleStatusReel(CReelSimba[] ReelList, bool IsVisible)
    {
        foreach (CReelSimba reel in ReelList)
        {
            foreach (CSymbolSimba s in reel.m_Symbols)
            {
                s.gameObject.SetActive(IsVisible);
            }
        }
    }

    int GetCorrectY(int OriginY)
    {
        if (OriginY == 1)
        {
            return 0;
        }

        if (OriginY == 0)
        {
            return 1;
        }

        return 2;
    }

    /// <summary>
    /// Builds the 243 ways as every combination of one row per reel, writing them into a flat cell
    /// table in the config, then instantiates one CPayLine per way.
    /// </summary>
    void InitPayLines()
    {
        PayLinesConfig = PayLinesConfigGameObject.AddComponent<CPayLineConfig>();
        PayLinesConfig.LeftLabelX = -3.7f;
        PayLinesConfig.RighLabelX = +3.7f;
        PayLinesConfig.LinesCount = 243;
        PayLinesConfig.CurrentMaxLinesCount = 243;
        PayLinesConfig.m_ScatterColor = LineColorsSimba.ScatterColor;

        // LineIndex equals index0*81 + index1*27 + index2*9 + index3*3 + index4, and index4 sets
        // the cell on reel 0. So the first 3 lines differ only in reel 0, the first 9 only in
        // reels 0 and 1, and so on, with later reels on row 1; activating 3^level lines therefore
        // varies exactly the first level reels.
        int LineIndex = 0;
        int ColorIndex = 0;
        for (int index0 = 0; index0 <= 2; index0++)
        {
            for (int index1 = 0; index1 <= 2; index1++)
            {
                for (int index2 = 0; index2 <= 2; index2++)
                {
                    for (int index3 = 0; index3 <= 2; index3++)
                    {
                        for (int index4 = 0; index4 <= 2; index4++)
                        {
                            //1
                            int Row = 4;
                            int PosY = GetCorrectY(index0);
                            int CellIndex = LineIndex * ReelsCount * SymbolsCount + (Row + PosY * ReelsCount);
                            PayLinesConfig.m_Cells[CellIndex] = true;

                            //2
                            Row = 3;
                            PosY = GetCorrectY(index1);
                            CellIndex = LineIndex * ReelsCount * SymbolsCount + (Row + PosY * ReelsCount);
                            PayLinesConfig.m_Cells[CellIndex] = true;

                            //3
                            Row = 2;
                            PosY = GetCorrectY(index2);
                            CellIndex = LineIndex * ReelsCount * SymbolsCount + (Row + PosY * ReelsCount);
                            PayLinesConfig.m_Cells[CellIndex] = true;

                            //4
                            Row = 1;
                            PosY = GetCorrectY(index3);
                            CellIndex = LineIndex * ReelsCount * SymbolsCount + (Row + PosY * ReelsCount);
                            PayLinesConfig.m_Cells[CellIndex] = true;

                            //5
                            Row = 0;
                            PosY = GetCorrectY(index4);
                            CellIndex = LineIndex * ReelsCount * SymbolsCount + (Row + PosY * ReelsCount);
                            PayLinesConfig.m_Cells[CellIndex] = true;

                            // Colours repeat in order: once LineIndex passes the end of
                            // LineColors, ColorIndex wraps to 0.
                            PayLinesConfig.m_Colors[LineIndex] = LineColorsSimba.LineColors[ColorIndex];

                            LineIndex++;
                            ColorIndex++;

                            if (ColorIndex >= LineColorsSimba.LineColors.Length)
                            {
                                ColorIndex = 0;
                            }
                        }
                    }
                }
            }
        }

        Debug.Log("_LineIndex=" + LineIndex);

        // One label counter per row, all starting at zero.
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];
        for (int i = 0; i < SymbolsCount; ++i)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        // All 243 lines exist at once; which ones are visible and evaluated depends only on
        // m_ActivePayLinesCount.
        int linesCount = 243;
        m_PayLines = new CPayLine[linesCount];
        for (int i = 0; i < linesCount; ++i)
        {
            CPayLine payLine = (CPayLine)Instantiate(PayLineBase);

            payLine.Init(this, i, linesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, false, false);

            payLine.GetComponent<Transform>().SetParent(this.transform);
            m_PayLines[i] = payLine;
        }
    }

    /// <summary>
    /// Takes a one-based line number, so 1 returns the cells of m_PayLines[0].
    /// </summary>
    public Vector2[] GetLineCells(int _LineIndex)
    {
        CPayLine payLine = m_PayLines[_LineIndex - 1];
        return payLine.Cells;
    }

    /// <summary>
    /// Builds a temporary line through every scatter cell in the scatter colour; CheckPayLines
    /// destroys it on the next evaluation because it is not in m_PayLines.
    /// </summary>
    CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine payLine = (CPayLine)Instantiate(PayLineBase);
        payLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        payLine.GetComponent<Transform>().SetParent(this.transform);
        return payLine;
    }

    void InitSymbols()
    {
        m_Symbols = new CSymbolSimba[ReelsCount, SymbolsCount];
    }

    /// <summary>
    /// Records a landed symbol in the grid and, once a reel has all its symbols, plays its stop or
    /// scatter sound and may stretch the remaining reels when scatters build up.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolSimba _Symbol)
    {
        // Symbols reported outside the visible rows are ignored and do not count toward the reel's
        // completion.
        if ((_SymbolIndex < 0) || (_SymbolIndex >= SymbolsCount))
            return;

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        m_SpinedReels[_ReelIndex]++;

        if (_Symbol.GetSymbolType() == ESymbolTypeSimba.ST_SCATTER)
        {
            ++m_ScatterCount;
        }

        int reelsCount = m_Reels.Length;
        if (m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
            bool hasScatter = false;
            for (int i = 0; i < SymbolsCount; ++i)
            {
                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeSimba.ST_SCATTER)
                {
                    hasScatter = true;
                    break;
                }
            }

            // The scatter sound plays only when this reel shows a scatter and three scatters are
            // still reachable: after reel 1 of 5 stops with one scatter so far, 1 + 5 - 1 - 1 = 4,
            // so Scatters[0] plays.
            bool requestTriggerScatterSound = hasScatter && !((m_ScatterCount + reelsCount - _ReelIndex - 1) < 3);
            AudioClip clip = requestTriggerScatterSound ? Scatters[m_ScatterCount - 1] : ReelStop;
            m_Audio.PlayOneShot(clip);
            // With two or more scatters landed before the last reel, each later reel keeps
            // spinning longer, and the bonus spin sound starts once the stop clip ends.
            if (m_CanContinueSpin && (m_ScatterCount >= 2) && (_ReelIndex < (reelsCount - 1)))
            {
                StartCoroutine(DelayAction(clip.length, () =>
                {
                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));

                // Extra spin times grow by half of ScatterSpinTime per reel: 1.5, 2.25, 3.0
                // seconds with the default.
                float spinTime = ScatterSpinTime;
                for (int i = _ReelIndex; i < (reelsCount - 1); ++i)
                {
                    m_Reels[i + 1].ContinueSpin(spinTime, ScatterSpinSpeed);
                    spinTime += ScatterSpinTime / 2.0f;
                }
                m_CanContinueSpin = false;
            }
        }
    }

    /// <summary>
    /// Counts down moving symbols; only the very last stop of the spin gets past the early return.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolSimba _Symbol)
    {
        m_SpinedSymbolsCount--;
        if (m_SpinedSymbolsCount > 0)
            return;

        m_Audio.Stop();
        // Evaluation waits for the stop clip, shortened by MinusDelayAfterSpin, before
        // CheckPayLines runs and the stop-spin button is hidden.
        StartCoroutine(DelayAction(ReelStop.length - MinusDelayAfterSpin, () =>
        {
            CheckPayLines();

            StopSpinButton.gameObject.SetActive(false);
            m_CanShowStopSpinButton = false;
        }));
    }

    /// <summary>
    /// Called when the bonus panel closes: a finished bonus leaves the win waiting for Take or
    /// Risk, while a starting or continuing bonus spins straight away.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool startBonusGame = _IsBonusGameActive;

        // The bonus flag follows the finished argument alone and is saved before anything else
        // changes.
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_IsAutoSpin = false;

        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;

            SetBonusIconType(ESymbolTypeSimba.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (startBonusGame)
        {
            // CheckBonusGameIcon saves state and returns the delay before the next spin.
            float delay = CheckBonusGameIcon();
            StartCoroutine(DelayAction(delay, () =>
            {
                StartSpin();
            }));
        }
        else
        {
            StartSpin();
        }
    }

    /// <summary>
    /// Take and Risk stay locked while a risk card resolves; OnRiskGameFinished unlocks them as the
    /// result allows.
    /// </summary>
    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// A loss zeroes the win and leaves only the close button; a dead heat keeps the win; a win
    /// doubles it, so 40 becomes 80.
    /// </summary>
    public void OnRiskGameFinished(ERiskResult _Result)
    {
        RiskButton.interactable = true;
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

            if (_Result != ERiskResult.RR_DeadHeat)
            {
                m_WinSum *= 2;
                WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
                SetTournamentsWin(m_WinSum);
                SavePlayerStates();
                m_Audio.PlayOneShot(RiskWon);
            }
        }
    }

    /// <summary>
    /// After the risk panel hides, the bet and lines are refitted to the credits and the tournament
    /// is checked for its end.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// The scene load runs ExitTimeout seconds after the close sound starts, with ad shutdown just
    /// before it.
    /// </summary>
    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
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

            // Records this slot's scene name so the free-credits scene knows where it came from.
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

    /// <summary>
    /// These six handlers only request a change; the Set methods check the debounce and the range
    /// and ignore anything out of bounds.
    /// </summary>
    public void IncActivePayLines()
    {
        SetActivePayLinesCount(m_ActivePayLinesCount + 1);
    }

    public void DecActivePayLines()
    {
        SetActivePayLinesCount(m_ActivePayLinesCount - 1);
    }

    public void IncActiveLinesLevel()
    {
        SetActiveLinesLevel(LinesLevel + 1);
    }

    public void DecActiveLinesLevel()
    {
        SetActiveLinesLevel(LinesLevel - 1);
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
    /// Grants 5 bonus spins and opens the bonus panel as if scatters had triggered it; ShowPanel
    /// still receives the flag from before the bonus becomes active.
    /// </summary>
    public void OnCheatBonusButtonClick()
    {
        m_BonusSpinCount = 5;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

        if (m_IsTournamentActive && !m_IsBonusGameActive)
        {
            m_TournamentGame.SetUIVisible(false, true);
        }

        m_IsBonusGameActive = true;
    }

    public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    /// <summary>
    /// Stops any win cycle before the pay-table menu opens, then refreshes it with the current bet
    /// and multiplier.
    /// </summary>
    public void OnInfoButtonClick()
    {
        if (!IsButtonClickEnabled())
            return;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_MenuInfo.ShowInfoMenu();
        TryUpdateMenuInfo();
        m_ButtonsAudio.PlayOneShot(InfoClose);
    }

    /// <summary>
    /// Auto mode only takes effect from the next evaluation: CheckPayLines and HideWonEffect start
    /// the following spin while m_IsAutoSpin is set.
    /// </summary>
    public void OnAutoButtonClick()
    {
        if (!IsButtonClickEnabled())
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
        if (!IsButtonClickEnabled())
            return;

        m_IsAutoSpin = false;

        // When a win cycle is running, stopping auto mode brings up Take and Risk so the pending
        // win can be collected manually.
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

    /// <summary>
    /// Closes an open risk game first, stops the button blinking, then credits the win and may show
    /// a video after a bonus game.
    /// </summary>
    public void OnTakeButtonClick()
    {
        if (!IsButtonClickEnabled())
            return;

        if (m_IsRiskGameActive)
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
    /// Opening the risk game stops the blinking and win effects; Risk stays locked until the card
    /// result returns through OnRiskGameFinished.
    /// </summary>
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

    /// <summary>
    /// Closing the risk panel also hides Take and Risk and resets their interactable state for the
    /// next win.
    /// </summary>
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

    /// <summary>
    /// Moves the pending win into credits, then lets CheckCredits refit the stake and the
    /// tournament check end the game if it can no longer continue.
    /// </summary>
    private void TakeWin()
    {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // The win is added even when zero; the sound, label update and save happen only for a
        // positive win with positive credits.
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

        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// Lowers the bet index and then the lines level until one spin is affordable from credits plus
    /// pending win; if nothing fits, credits reset to 1000, a video may be shown and the check runs
    /// again.
    /// </summary>
    private bool CheckCredits()
    {
        if (m_IsTournamentActive)
        {
            return true;
        }

        // check bet line index
        bool CanContinue = false;
        long Credits = m_Credits + m_WinSum;
        // Walks down from the current index and stops at the first affordable bet. With bets {1,
        // 2, 5}, level 5 and 60 available, index 2 costs 125 and index 1 costs 50, so index 1 is
        // kept; if none fits, the index stays as it was.
        for (int i = m_BetLineIndex; i >= 0; --i)
        {
            if (GetBetByIndex(i) * GetLinesLevelCoefValue() <= Credits)
            {
                m_BetLineIndex = i;
                break;
            }
        }

        int CurrentLinesLevel = LinesLevel;
        // Then walks the level down with the chosen bet; reaching an affordable level is the only
        // thing that lets play continue.
        for (int i = LinesLevel; i >= 1; --i)
        {
            if (GetBet() * GetLinesLevelCoefValueByIndex(i) <= Credits)
            {
                LinesLevel = i;
                CanContinue = true;
                break;
            }
        }


        // A changed level resets the active ways to 3^level, for example 27 at level 3, and
        // redraws the disabled-cell overlays.
        if (CurrentLinesLevel != LinesLevel)
        {
            m_ActivePayLinesCount = (int)Math.Pow(3, LinesLevel);
            ShowDisableCells();
        }

        UpdateBetLineControls();

        if (!CanContinue)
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

    /// <summary>
    /// Locks every control and shows the game-over menu, or in a tournament ends it and shows its
    /// score.
    /// </summary>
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
        DecLinesLevelButton.interactable = false;
        IncLinesLevelButton.interactable = false;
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

    /// <summary>
    /// Sets the active line count directly, from 1 up to the number of pay lines, hiding the
    /// previous lines before showing the new range.
    /// </summary>
    void SetActivePayLinesCount(int _Count)
    {
        if (!IsButtonClickEnabled())
            return;

        if (_Count < 1)
        {
            return;
        }

        if (_Count > m_PayLines.Length)
        {
            return;
        }

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        for (int i = 0; i < m_ActivePayLinesCount; ++i)
        {
            m_PayLines[i].HideLine();
        }
        m_ActivePayLinesCount = _Count;

        for (int i = 0; i < m_ActivePayLinesCount; ++i)
        {
            // The argument is whether the info menu is currently active.
            m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
        }

        UpdateBetLineControls();
        TryUpdateMenuInfo();
        m_ButtonsAudio.PlayOneShot(Lines);
        SavePlayerStates();
    }

    /// <summary>
    /// Accepts levels 1 to 5 only, and each level maps to 3^level ways: 3, 9, 27, 81 or 243.
    /// </summary>
    void SetActiveLinesLevel(int _Count)
    {
        if (!IsButtonClickEnabled())
            return;

        if (_Count < 1)
        {
            return;
        }

        if (_Count > 5)
        {
            return;
        }

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        LinesLevel = _Count;

        if (LinesLevel == 1)
        {
            m_ActivePayLinesCount = 3;
        }
        else if (LinesLevel == 2)
        {
            m_ActivePayLinesCount = 9;
        }
        else if (LinesLevel == 3)
        {
            m_ActivePayLinesCount = 27;
        }
        else if (LinesLevel == 4)
        {
            m_ActivePayLinesCount = 81;
        }
        else
        {
            m_ActivePayLinesCount = 243;
        }

        UpdateBetLineControls();
        ShowDisableCells();

        TryUpdateMenuInfo();
        m_ButtonsAudio.PlayOneShot(Lines);
    }

    /// <summary>
    /// Accepts only indexes inside BetLineConfig; the change clears win effects and is saved.
    /// </summary>
    void SetBetLineIndex(int _Index)
    {
        if (!IsButtonClickEnabled())
            return;

        if (_Index < 0)
        {
            return;
        }

        if (_Index >= BetLineConfig.Length)
        {
            return;
        }

        m_BetLineIndex = _Index;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        UpdateBetLineControls();
        TryUpdateMenuInfo();
        m_ButtonsAudio.PlayOneShot(Bet);
        SavePlayerStates();
    }

    /// <summary>
    /// Refreshes the stake labels and enables the bet and level buttons only when the machine is
    /// idle and the next step up is affordable.
    /// </summary>
    void UpdateBetLineControls()
    {
        BetText.text = UserManager.Instance.FormatBet(GetBet() * GetLinesLevelCoefValue());
        LinesText.text = m_ActivePayLinesCount.ToString();
        LinesLevelText.text = GetLinesLevelCoefValue().ToString();
        BetLineText.text = UserManager.Instance.FormatBet(GetBet());

        // The increase buttons look one step ahead: at level 3 with bet 2, going up needs 2 * 15 =
        // 30 credits.
        bool CanIncLinesLevel = LinesLevel < 5 && (GetBet() * GetLinesLevelCoefValueByIndex(LinesLevel + 1)) <= m_Credits;
        bool CanIncBetIndex = m_BetLineIndex < (BetLineConfig.Length - 1) && (GetBetByIndex(m_BetLineIndex + 1)) * GetLinesLevelCoefValue() <= m_Credits;
        // Changes are blocked during auto mode, a bonus, a win cycle, a risk game, a spin still in
        // motion, or while a win waits to be taken.
        bool CanModify = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

        IncBetLineButton.interactable = CanModify && CanIncBetIndex;
        DecBetLineButton.interactable = CanModify && m_BetLineIndex > 0;

        DecLinesLevelButton.interactable = CanModify && LinesLevel > 1;
        IncLinesLevelButton.interactable = CanModify && CanIncLinesLevel;

        // Lines beyond the active count are always hidden, keeping the display in step with the
        // ways count.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
        {
            m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// Shows or hides the base-game panel, labels and bet controls, and hides all pay lines when
    /// hiding.
    /// </summary>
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
        DecLinesLevelButton.gameObject.SetActive(_IsVisible);
        IncLinesLevelButton.gameObject.SetActive(_IsVisible);

        if (!_IsVisible)
        {
            for (int i = 0; i < m_PayLines.Length; ++i)
            {
                m_PayLines[i].HideLine();
            }
        }
    }

    /// <summary>
    /// The pay table is updated only while its menu is active and enabled.
    /// </summary>
    void TryUpdateMenuInfo()
    {
        if (!m_MenuInfo.isActiveAndEnabled)
            return;

        m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), GetLinesLevelCoefValue());
    }

    /// <summary>
    /// Centres the grid on the origin using integer division: if ReelsCount is 5 and SymbolsCount
    /// 3, reel 0 row 0 maps to (-2 * 1.4, -1 * 1.28) = (-2.8, -1.28).
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2(
            (_Coord.x - ReelsCount / 2) * CellSize.x,
            (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Each call for a row takes the next slot, and slots alternate around the centre: counters 0,
    /// 1, 2, 3, 4 give offsets 0, -1, +1, -2, +2 label steps of CellSize.y / LabelOnSymbol.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float delta = CellSize.y / LabelOnSymbol;

        int incrI = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex] = incrI + 1;
        if ((incrI % 2) != 0)
        {
            incrI = -incrI - 1;
        }
        return (incrI / 2.0f) * delta;
    }

    /// <summary>
    /// Same alternating slot scheme as the left side, with its own counter per row.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float delta = CellSize.y / LabelOnSymbol;

        int incrI = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex] = incrI + 1;
        if ((incrI % 2) != 0)
        {
            incrI = (incrI * (-1)) - 1;
        }


        return (incrI / 2.0f) * delta;
    }

    /// <summary>
    /// Evaluates every active way from the landed grid, merges overlapping results, adds any
    /// scatter win, then routes to the win cycle, the next bonus spin or the next auto-spin.
    /// </summary>
    void CheckPayLines()
    {
        int reelsCount = GetReelsCount();
        // Bonus-game wins are tripled; base and tournament wins use a factor of 1.
        long TotalBet = (IsBonusGameActive() ? 3 : 1);

        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        // Only scatter lines from the previous evaluation are destroyed here; pooled pay lines are
        // reused.
        foreach (var WonLine in m_WonLines)
            if (System.Array.IndexOf(m_PayLines, WonLine.m_PayLine) < 0)
                Destroy(WonLine.m_PayLine.gameObject);
        m_WonLines.Clear();

        for (int lineIndex = 0; lineIndex < m_ActivePayLinesCount; ++lineIndex)
        {
            List<int> reelIndexList = new List<int>();
            List<CSymbolSimba> symbolsList = new List<CSymbolSimba>();

            List<int> reelIndexListNotIncludeWild = new List<int>();
            List<CSymbolSimba> symbolsListNotIncludeWild = new List<CSymbolSimba>();

            Vector2[] lineCells = PayLinesConfig.GetLineCells(lineIndex);
            // The run starts at the line's first cell, or its last one for right-to-left checking.
            int startIndex = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? 0 : lineCells.Length - 1;

            bool checkForWild = false;
            CSymbolSimba firstReelSymbol = m_Symbols[(int)lineCells[startIndex].x, (int)lineCells[startIndex].y];
            ESymbolTypeSimba firstReelSymbolType = firstReelSymbol.GetSymbolType();
            // A leading wild leaves the target type as ST_INVALID, so the first non-wild symbol
            // later in the line decides what the run pays for.
            ESymbolTypeSimba symbolType = (firstReelSymbolType == ESymbolTypeSimba.ST_WILD) ? ESymbolTypeSimba.ST_INVALID : firstReelSymbolType;

            reelIndexList.Add(startIndex);
            symbolsList.Add(firstReelSymbol);

            if (firstReelSymbolType == ESymbolTypeSimba.ST_WILD)
            {
                reelIndexListNotIncludeWild.Add(startIndex);
                symbolsListNotIncludeWild.Add(firstReelSymbol);
                checkForWild = true;
            }

            for (int i = 1; i < lineCells.Length; ++i)
            {
                // For right-to-left the walk moves backwards from the last cell.
                int reelIndex = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? i : (startIndex - i);
                CSymbolSimba reelSymbol = m_Symbols[(int)lineCells[reelIndex].x, (int)lineCells[reelIndex].y];
                ESymbolTypeSimba reelSymbolType = reelSymbol.GetSymbolType();

                // A scatter ends the run at once, because scatters pay only through the grid-wide
                // count below.
                if ((reelSymbolType == ESymbolTypeSimba.ST_SCATTER) || (symbolType == ESymbolTypeSimba.ST_SCATTER))
                {
                    break;
                }

                // Once a target type is known, any symbol that is neither that type nor wild ends
                // the run.
                if ((symbolType != ESymbolTypeSimba.ST_INVALID) && (symbolType != reelSymbolType) && (reelSymbolType != ESymbolTypeSimba.ST_WILD))
                {
                    break;
                }

                // The paying symbol becomes the last non-wild in the run, so its cost table prices
                // the whole run.
                if (reelSymbolType != ESymbolTypeSimba.ST_WILD)
                {
                    symbolType = reelSymbolType;
                    firstReelSymbol = reelSymbol;
                }
                else
                {
                    checkForWild = true;
                }

                reelIndexList.Add(reelIndex);
                symbolsList.Add(reelSymbol);

                // The second list tracks a run made only of wilds from the start, and a non-wild
                // cell clears it.
                if ((firstReelSymbolType == ESymbolTypeSimba.ST_WILD) && (reelSymbolType == ESymbolTypeSimba.ST_WILD))
                {
                    reelIndexListNotIncludeWild.Add(reelIndex);
                    symbolsListNotIncludeWild.Add(reelSymbol);
                }
                else
                {
                    reelIndexListNotIncludeWild.Clear();
                    symbolsListNotIncludeWild.Clear();
                }
            }

            int sameSymbolsCount = reelIndexList.Count;
            // A run below the paying symbol's minimum length is skipped, unless the pure-wild run
            // alone reaches its own minimum.
            int sameSymbolsMinCount = firstReelSymbol.GetMinSize();

            int sameSymbolsNotIncludeWildCount = reelIndexListNotIncludeWild.Count;
            int sameSymbolsNotIncludeWildMinCount = reelsCount;
            if (sameSymbolsNotIncludeWildCount != 0)
            {
                sameSymbolsNotIncludeWildMinCount = symbolsListNotIncludeWild[0].GetMinSize();
            }

            if ((sameSymbolsCount < sameSymbolsMinCount) && (sameSymbolsNotIncludeWildCount < sameSymbolsNotIncludeWildMinCount))
            {
                continue;
            }

            long TotalWildBet = checkForWild ? 1 : 1;
            // Value is cost for the run length times bet times the bonus factor: a cost of 10 with
            // bet 2 in the bonus game gives 10 * 2 * 3 = 60.
            long scoreValue = (long)firstReelSymbol.GetCost(sameSymbolsCount) * GetBet() * TotalWildBet * TotalBet;

            long scoreValueNotIncludeWild = 0;
            if (sameSymbolsNotIncludeWildCount != 0)
            {
                scoreValueNotIncludeWild = (long)symbolsListNotIncludeWild[0].GetCost(sameSymbolsNotIncludeWildCount) * GetBet() * TotalBet;
            }

            // show "won" animation
            float showTime = WonEffectTime;
            EWonType wonType = EWonType.WT_BASE;
            // An all-wild run has no target type, so it is treated as wild when choosing its
            // sound.
            if (symbolType == ESymbolTypeSimba.ST_INVALID) symbolType = ESymbolTypeSimba.ST_WILD;
            AudioClip wonClip = IconsWonShort[(int)symbolType];
            // Run length chooses the effect: 3 or 4 symbols give the middle clip, 5 or more the
            // long clip, the extra effect type and ExtraWonEffectTime.
            if (sameSymbolsCount > ShortWonEffectIconCount && sameSymbolsCount < ExtraWonEffectIconCount)
            {
                showTime = WonEffectTime;
                wonType = EWonType.WT_BASE;
                wonClip = IconsWonMiddle[(int)symbolType];
            }
            else if (sameSymbolsCount >= ExtraWonEffectIconCount)
            {
                showTime = ExtraWonEffectTime;
                wonType = EWonType.WT_EXTRA;
                wonClip = IconsWonLong[(int)symbolType];
            }

            // Many of the 243 ways share the same winning cells, so each result passes through the
            // merge instead of being added directly.
            AddToWonLinesWithCheckDublicate(scoreValue, m_PayLines[lineIndex], reelIndexList, symbolsList, showTime, wonType, m_Audio, wonClip, firstReelSymbolType);
        }

        // With no line wins, all symbols go grey before the scatter check.
        SetGreyscaleIconMode();

        // Line wins enter m_WinSum only after merging, so each visible win counts once.
        foreach (var wonLine in m_WonLines)
        {
            m_WinSum += wonLine.m_ScoreValue;
            foreach (CSymbolSimba symbol in wonLine.m_Symbols)
            {
                symbol.ShowWonEffect(wonLine.m_WonType);
            }
        }

        // Scatter
        List<Vector2> scatterWonLineCells = new List<Vector2>();
        List<int> scatterWonLineReelIndex = new List<int>();
        List<CSymbolSimba> scatterWonLineSymbols = new List<CSymbolSimba>();
        int scatterSymbolCount = 0;
        // Scatters pay anywhere on the grid; every landed scatter is collected in reel then row
        // order.
        for (int i = 0; i < ReelsCount; ++i)
        {
            for (int j = 0; j < SymbolsCount; ++j)
            {
                CSymbolSimba symbol = m_Symbols[i, j];
                if (symbol.GetSymbolType() != ESymbolTypeSimba.ST_SCATTER)
                {
                    continue;
                }

                scatterWonLineCells.Add(new Vector2(i, j));
                scatterWonLineSymbols.Add(symbol);
                scatterWonLineReelIndex.Add(scatterSymbolCount);
                ++scatterSymbolCount;
            }
        }

        if (scatterWonLineSymbols.Count > 0)
        {
            // A scatter win needs at least the scatter's minimum count, and it is appended after
            // all line wins, so it is always the last win shown.
            if (scatterWonLineSymbols[0].GetMinSize() <= scatterSymbolCount)
            {
                SetGreyscaleIconMode();

                CPayLine ScatterLine = CreateScatterLine(scatterWonLineCells);
                // Scatter wins also use the lines-level multiplier: a cost of 5 with bet 2 at
                // level 5 gives 5 * 2 * 25 = 250.
                long scoreValue = (long)scatterWonLineSymbols[0].GetCost(scatterSymbolCount) * GetBet() * GetLinesLevelCoefValue() * TotalBet;
                AudioClip wonClip = ((scatterSymbolCount >= 3) ? IconsWonScatterLong : IconsWonScatter);
                // Three or more scatters mark the win as WT_SCATTER, which starts the bonus once
                // its effect ends, and Take and Risk stay locked meanwhile.
                if (scatterSymbolCount >= 3)
                {
                    m_WonLines.Add(new CWonLineSimba(scoreValue, ScatterLine, scatterWonLineReelIndex, scatterWonLineSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, wonClip, ESymbolTypeSimba.ST_SCATTER));
                    TakeButton.interactable = false;
                    RiskButton.interactable = false;
                }
                else
                {
                    m_WonLines.Add(new CWonLineSimba(scoreValue, ScatterLine, scatterWonLineReelIndex, scatterWonLineSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, wonClip, ESymbolTypeSimba.ST_SCATTER));
                    foreach (CSymbolSimba symbol in scatterWonLineSymbols)
                    {
                        symbol.ShowWonEffect(EWonType.WT_BASE);
                    }
                }

                m_WinSum += scoreValue;
            }
        }

        WinText.text = UserManager.Instance.FormatCredits(m_WinSum);

        SetTournamentsWin(m_WinSum);

        SavePlayerStates();

        // Outside tournaments evaluation stops here when CheckCredits returns false.
        if (!m_IsTournamentActive && !CheckCredits())
        {
            return;
        }

        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // With no wins, a tournament that cannot go on ends here through GameOver.
        if ((m_WonLines.Count == 0) && (!CheckTournamentsGame()))
        {
            return;
        }

        if (!m_IsAutoSpin)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        // Any win starts the effect cycle; otherwise a bonus game moves to its next spin, and auto
        // mode credits the zero win and spins again after AutoSpinTimeout.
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
        else if (m_IsBonusGameActive)
        {
            float delay = CheckBonusGameIcon();
            StartCoroutine(DelayAction(delay, () =>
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

    /// <summary>
    /// Merges a new run with an existing win of the same starting symbol type when their rows agree
    /// over the shorter length: a longer or equal new run re-initialises the existing entry, a
    /// shorter one is dropped, and an unmatched run is appended.
    /// </summary>
    private void AddToWonLinesWithCheckDublicate(long _ScoreValue, CPayLine _PayLine, List<int> _OutLineCells, List<CSymbolSimba> _Symbols, float _ShowTime, EWonType _WonType, AudioSource _Audio, AudioClip _WonClip, ESymbolTypeSimba CheckingSymbolType)
    {
        CWonLineSimba CorrectLine = null;
        bool IsCreateNew = false;

        foreach (CWonLineSimba wonLine in m_WonLines)
        {
            if (wonLine.m_CheckingSymbolType == CheckingSymbolType)
            {
                //уже есть такая выйгрышная линия в m_WonLines
                if (_OutLineCells.Count >= wonLine.m_OutLineCells.Count)
                {
                    bool IsDifferent = false;
                    for (int i = 0; i < wonLine.m_OutLineCells.Count; i++)
                    {
                        if ((int)_PayLine.Cells[_OutLineCells[i]].y != (int)wonLine.m_PayLine.Cells[wonLine.m_OutLineCells[i]].y)
                        {
                            IsDifferent = true;
                        }
                    }

                    if (!IsDifferent)
                    {
                        CorrectLine = wonLine;
                        IsCreateNew = true;
                        break;
                    }
                }

                // A shorter new run whose rows match the start of a stored run leaves CorrectLine
                // set without re-initialising, so nothing is added.
                if (_OutLineCells.Count < wonLine.m_OutLineCells.Count)
                {
                    bool IsDifferent = false;
                    for (int i = 0; i < _OutLineCells.Count; i++)
                    {
                        if ((int)_PayLine.Cells[_OutLineCells[i]].y != (int)wonLine.m_PayLine.Cells[wonLine.m_OutLineCells[i]].y)
                        {
                            IsDifferent = true;
                        }
                    }

                    if (!IsDifferent)
                    {
                        CorrectLine = wonLine;
                        IsCreateNew = false;
                    }
                }
            }
        }

        if (CorrectLine == null)
        {
            m_WonLines.Add(new CWonLineSimba(_ScoreValue, _PayLine, _OutLineCells, _Symbols, _ShowTime, _WonType, _Audio, _WonClip, CheckingSymbolType));
        }
        else
        {
            if (IsCreateNew)
            {
                CorrectLine.InitWonLineSimba(_ScoreValue, _PayLine, _OutLineCells, _Symbols, _ShowTime, _WonType, _Audio, _WonClip, CheckingSymbolType);
            }
        }
    }

    /// <summary>
    /// Greys every landed symbol, but only in grayscale mode and only while no win has been
    /// recorded.
    /// </summary>
    void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale)
            return;

        if (m_WonLines.Count != 0)
            return;

        foreach (CSymbolSimba symbol in m_Symbols)
        {
            if (symbol != null)
            {
                symbol.SetGrayScaleMode();
            }
        }
    }

    /// <summary>
    /// Restarts the cycle at the first win, pausing the bonus background music while wins show.
    /// </summary>
    private void ShowAllWonEffects()
    {
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0f;

        m_WonLinesIndex = 0;

        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Pause();
        }
        ShowWonEffect();
    }

    /// <summary>
    /// Resets every line, symbol and win back to its normal look; m_WonLines may still be null when
    /// Init starts a resumed bonus spin.
    /// </summary>
    private void HideAllWonEffects()
    {
        if (m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }
        foreach (CPayLine line in m_PayLines)
        {
            line.HideOutLines();
            line.SetLabelBaseColor();
        }
        foreach (CSymbolSimba symbol in m_Symbols)
        {
            if (symbol != null)
            {
                symbol.SetBaseColor();
                symbol.HideWonEffect();
            }
        }
        if (m_WonLines != null)
        {
            foreach (CWonLineSimba wonLine in m_WonLines)
            {
                wonLine.HideWonEffect(false);
            }
        }
    }

    /// <summary>
    /// Darkens the grid, then shows the current win for its own time on the first pass and
    /// WonEffectShowSecondTime afterwards.
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor();
        CWonLineSimba wonLine = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? wonLine.GetShowTime() : WonEffectShowSecondTime;
        // A scatter win first clears the effects the line wins left on symbols.
        if (wonLine.IsScatter())
        {
            foreach (var symbol in m_Symbols)
            {
                symbol.HideWonEffect();
            }
        }

        wonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Advances to the next win; after the last one it decides what follows the cycle.
    /// </summary>
    void HideWonEffect()
    {
        m_WonEffectTime = 0f;
        bool isScatterWonLine = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);

        ++m_WonLinesIndex;
        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
        }
        else
        {
            m_IsWonEffectEnabled = false;
            // The waiting effect on Take and Risk starts only after the first full pass.
            bool waitForTakeWon = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;
            foreach (CPayLine line in m_PayLines)
            {
                line.HideOutLines();
                line.SetLabelBaseColor();
            }

            if (m_IsBonusGameActive)
            {
                m_BonusBackAudio.Play();
            }

            // Since the scatter win is always last, checking the current one catches any scatter
            // trigger. A fresh trigger sets the spins to BonusSpinCount; inside a bonus they are
            // added, so 3 left becomes 13.
            if (isScatterWonLine)
            {
                SetDarkColor();

                if (!m_IsBonusGameActive)
                {
                    m_BonusSpinCount = BonusSpinCount;
                }
                else
                {
                    m_BonusSpinCount = m_BonusSpinCount + BonusSpinCount;
                }

                // ShowPanel receives the bonus flag from before the trigger, telling it whether
                // this is a start or a retrigger.
                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
                if (m_IsTournamentActive && !m_IsBonusGameActive)
                {
                    m_TournamentGame.SetUIVisible(false, true);
                }

                m_IsBonusGameActive = true;

                SavePlayerStates();
            }
            else if (m_IsBonusGameActive)
            {
                float delay = CheckBonusGameIcon();
                StartCoroutine(DelayAction(delay, () =>
                {
                    OnBonusEffectFinished();
                }));
            }
            else if (m_IsAutoSpin)
            {
                // TakeWin can end auto mode through the tournament game-over check, in which case
                // no further spin is scheduled.
                TakeWin();
                if (!m_IsAutoSpin)
                {
                    return;
                }
                StartCoroutine(DelayAction(AutoSpinTimeout, () =>
                {
                    StartSpin();
                }));
            }
            else
            {
                // With no other action pending, the wins keep cycling until the player takes or
                // risks.
                ShowAllWonEffects();
                if (waitForTakeWon)
                {
                    PlayWaitingTakeWon();
                }
            }
        }
    }

    /// <summary>
    /// Darkens every symbol in grayscale mode and always darkens pay-line labels; every grid cell
    /// must be filled, which holds once a spin has finished.
    /// </summary>
    void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            foreach (CSymbolSimba symbol in m_Symbols)
            {
                symbol.SetDarkColor();
            }
        }

        foreach (var payLine in m_PayLines)
        {
            payLine.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Ends the bonus game by showing the panel in finished mode and zeroing the spins; Take and
    /// Risk come back for the bonus total.
    /// </summary>
    void FinishBonusGame()
    {
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
        m_BonusSpinCount = 0;

        TakeButton.gameObject.SetActive(true);
        RiskButton.gameObject.SetActive(true);
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits the given scaled time before invoking the callback; like every coroutine here it stops
    /// if this object is disabled or destroyed.
    /// </summary>
    IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Saves state and returns zero, so its callers proceed without an extra wait.
    /// </summary>
    float CheckBonusGameIcon()
    {
        SavePlayerStates();

        return 0;
    }

    /// <summary>
    /// Runs after a bonus spin's results: either the next free spin or the end of the bonus game.
    /// </summary>
    void OnBonusEffectFinished()
    {
        if (m_BonusSpinCount <= 0)
        {
            FinishBonusGame();
        }
        else
        {
            StartSpin();
        }
    }

    /// <summary>
    /// Unlocks Take and Risk and restarts the blinking loop, stopping any previous loop coroutine
    /// first so only one repeats.
    /// </summary>
    void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;

        m_IsWaitingEnabled = true;
        if (m_WaitingCoroutine != null) StopCoroutine(m_WaitingCoroutine);
        PlayWaitingEffect();
    }

    /// <summary>
    /// Schedules four sprite swaps across PlayWaitingEffectTime, at 0, 0.5, 1.0 and 1.5 seconds,
    /// then calls itself again after the full period while waiting is enabled.
    /// </summary>
    void PlayWaitingEffect()
    {
        if (!m_IsWaitingEnabled)
            return;

        float deltaTime = 0f;
        int frames = 4;
        for (int i = 0; i < frames; ++i)
        {
            deltaTime = (PlayWaitingEffectTime / frames) * i;
            // Even frames light Take and dim Risk, odd frames the reverse, so the two buttons
            // alternate.
            bool IsTakeEnabled = i % 2 == 0;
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

    /// <summary>
    /// Both sprites are reset while the flag is still true, because SetTakeRiskButtonSprite ignores
    /// calls once waiting is off; pending swap coroutines then do nothing.
    /// </summary>
    void StopWaitingEfect()
    {
        SetTakeRiskButtonSprite(true, true);
        m_IsWaitingEnabled = false;
    }

    void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if (!m_IsWaitingEnabled)
            return;

        TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
        RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
    }

    /// <summary>
    /// Outside tournaments bonus state goes to ObscuredPrefs and the rest through UserManager;
    /// during a tournament everything goes to the tournament object.
    /// </summary>
    public override void SavePlayerStates()
    {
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
        {
            m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
        }
    }

    /// <summary>
    /// Chooses between normal saved state and the current tournament's state by the
    /// IsTournamentActive key.
    /// </summary>
    void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
        if (!m_IsTournamentActive)
        {
            m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetLong("Credits") : DefaultCredits;
            // The lines count and bet index are not restored: each load starts at 243 ways and the
            // first bet.
            m_ActivePayLinesCount = 243;
            m_BetLineIndex = 0;
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
            m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1;
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            CCurrentTournamentData CurrentTournament = UserManager.Instance.GetCurrentTournament();

            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = 243;
            m_BetLineIndex = 0;
            m_TournamentBet = CurrentTournament.m_Bet;
            m_WinSum = CurrentTournament.m_WinSum;
            m_IsBonusGameActive = CurrentTournament.m_IsBonusGameActive;
            m_BonusIconType = CurrentTournament.m_BonusIconType;
            m_BonusSpinCount = CurrentTournament.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(CurrentTournament.m_ID, CurrentTournament.m_Score, CurrentTournament.m_SpinCount, CurrentTournament.m_TimeLeft);
        }
    }

    /// <summary>
    /// Shows at most one video per finished bonus game, on the first Take or risk close afterwards.
    /// </summary>
    private void TryShowVideoAds()
    {
        if (!m_WasBonusGamePlaing)
        {
            return;
        }

        m_WasBonusGamePlaing = false;

        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowVideo();
        }
    }


    /// <summary>
    /// Accepts a click only when ButtonDisabledTime has passed since the last accepted one, and
    /// restarts that window on acceptance.
    /// </summary>
    bool IsButtonClickEnabled()
    {
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            return false;
        }

        m_ButtonDisabledTimeout = 0f;
        return true;
    }

    /// <summary>
    /// Both tournament helpers do nothing outside a tournament.
    /// </summary>
    void SetTournamentsWin(long _Win)
    {
        if (!m_IsTournamentActive)
        {
            return;
        }

        m_TournamentGame.SetWin(_Win);
    }

    void AddTournamentsScore(long _Score)
    {
        if (!m_IsTournamentActive)
        {
            return;
        }

        m_TournamentGame.AddScore(_Score);
    }

    /// <summary>
    /// Ends the game only in a tournament, outside a bonus game, when the tournament cannot
    /// continue; false tells callers to stop their flow.
    /// </summary>
    bool CheckTournamentsGame()
    {
        if (m_IsTournamentActive && !m_IsBonusGameActive && !m_TournamentGame.CanContinueGame())
        {
            m_IsAutoSpin = false;
            GameOver();
            return false;
        }

        return true;
    }

    /// <summary>
    /// If time runs out during a spin, a win cycle or a bonus, the check waits for a later call.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if ((m_WonLinesIndex < m_WonLines.Count) || (m_SpinedSymbolsCount > 0) || m_IsBonusGameActive)
        {
            return;
        }

        CheckTournamentsGame();
    }

    /// <summary>
    /// Rebuilds the overlays from scratch: level L covers rows 0 and 2 of reels L through 4, so
    /// level 1 covers eight cells and level 5 none. Then shows the ways sprites for the level.
    /// </summary>
    private void ShowDisableCells()
    {
        foreach (var item in DisableCellList)
        {
            GameObject.DestroyObject(item);
        }

        DisableCellList.Clear();

        if (LinesLevel <= 1)
        {
            CreateDisableCell(1, 0);
            CreateDisableCell(1, 2);
        }

        if (LinesLevel <= 2)
        {
            CreateDisableCell(2, 0);
            CreateDisableCell(2, 2);
        }

        if (LinesLevel <= 3)
        {
            CreateDisableCell(3, 0);
            CreateDisableCell(3, 2);
        }

        if (LinesLevel <= 4)
        {
            CreateDisableCell(4, 0);
            CreateDisableCell(4, 2);
        }


        // Both sprite sets track the level the same way: the max sprite at level 5, the generic
        // one otherwise, plus the sprite for the current ways count.
        WinWaysSprite.SetActive(LinesLevel != 5);
        WinWaysSpriteMax.SetActive(LinesLevel == 5);

        WinWays3Sprite.SetActive(LinesLevel == 1);
        WinWays9Sprite.SetActive(LinesLevel == 2);
        WinWays27Sprite.SetActive(LinesLevel == 3);
        WinWays81Sprite.SetActive(LinesLevel == 4);
        WinWays243Sprite.SetActive(LinesLevel == 5);


        WinWaysSprite_2.SetActive(LinesLevel != 5);
        WinWaysSpriteMax_2.SetActive(LinesLevel == 5);

        WinWays3Sprite_2.SetActive(LinesLevel == 1);
        WinWays9Sprite_2.SetActive(LinesLevel == 2);
        WinWays27Sprite_2.SetActive(LinesLevel == 3);
        WinWays81Sprite_2.SetActive(LinesLevel == 4);
        WinWays243Sprite_2.SetActive(LinesLevel == 5);
    }

    /// <summary>
    /// Holds the newly created overlay only during CreateDisableCell.
    /// </summary>
    GameObject Instance;

    /// <summary>
    /// Places an overlay on one cell: X is (reel - 2) * CellSize.x for reels 1 to 4, and rows 0 and
    /// 2 sit one cell below and above centre.
    /// </summary>
    private void CreateDisableCell(int ReelIndex, int SymbolIndex)
    {
        float X = 0.0f;
        float Y = 0.0f;

        if (SymbolIndex == 0)
        {
            Y = CellSize.y * (-1.0f);
        }

        if (SymbolIndex == 2)
        {
            Y = CellSize.y;
        }


        if (ReelIndex == 1)
        {
            X = CellSize.x * (-1.0f);
        }

        if (ReelIndex == 2)
        {
            X = 0.0f;
        }

        if (ReelIndex == 3)
        {
            X = CellSize.x * 1.0f;
        }

        if (ReelIndex == 4)
        {
            X = CellSize.x * 2.0f;
        }

        Instance = Instantiate(DisableCellPrefab);
        Instance.transform.SetParent(RootDisableCells);
        Instance.transform.localPosition = new Vector3(X, Y, 1.0f);
        Instance.transform.localScale = new Vector3(1.05f, 1.0f, 1.0f);

        DisableCellList.Add(Instance);

        Instance = null;
    }

    private int GetLinesLevelCoefValue()
    {
        return GetLinesLevelCoefValueByIndex(LinesLevel);
    }
    /// <summary>
    /// Stake multiplier per lines level: 5 gives 25, 4 gives 15, 3 gives 7, 2 gives 3, and any
    /// other value 1.
    /// </summary>
    private int GetLinesLevelCoefValueByIndex(int Index)
    {
        if (Index == 5)
        {
            return 25;
        }

        if (Index == 4)
        {
            return 15;
        }

        if (Index == 3)
        {
            return 7;
        }

        if (Index == 2)
        {
            return 3;
        }

        return 1;
    }
}
