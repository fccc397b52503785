/*
 * Runs one slot machine scene. Each spin charges a bet, spins either the base or the bonus set of
 * reels, scores the stopped grid against the active pay lines and the scatters, and then cycles
 * the win animations until the player takes the win or risks it in a doubling game. StartSpin
 * starts every reel, and each reel reports back through OnSymbolFinished and OnSymbolStopped. When
 * the count of moving symbols reaches zero, CheckPayLines scores the grid, and Update steps
 * HideWonEffect through the won lines on a timer. In the bonus game each spin is free, scatters
 * add spins, and landed wilds are cloned so they stay in place until they take part in a win.
 * Credits, bet, lines, the pending win and bonus progress are saved through ObscuredPrefs and the
 * user manager, or through the tournament game in tournament mode, and are reloaded in Start
 * before Init builds the reels and lines.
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
/// Guarantees the AudioSource that Start stores in m_Audio, which plays the reel, win, waiting and
/// risk sounds.
/// </summary>
[UnityEngine.RequireComponent(typeof(UnityEngine.AudioSource))]
public class CSlotMachineSlot13 : CSlotMachineBase
{
    // properties
    public static Vector2    CellSize = new Vector2(1.4f, 1.28f);

    /// <summary>
    /// Number of label slots one cell height is divided into. With a height of 1.28, each label
    /// step is 1.28 / 5 = 0.256.
    /// </summary>
    public static int        LabelOnSymbol = 5;

    // public - editors

    public ECheckPayLinesType CheckType;

    /// <summary>
    /// Index into BetLineConfig used when no saved bet index exists.
    /// </summary>
    public int                DefaultBetIndex;

    /// <summary>
    /// Both reel sets are built in InitReels, and each must hold at least ReelsCount entries.
    /// SetCurrentReel decides which set m_Reels points at and which set's symbols are visible.
    /// </summary>
    public CReelSlot13[]      BaseReel;
    public CReelSlot13[]      BonusReel;
    public CPayLine           PayLineBase;
    /// <summary>
    /// Supplies the line count, cell paths, colours and label positions. CheckPayLines reads the
    /// cells of line i from here but pays the win on m_PayLines[i], so both must describe the same
    /// line.
    /// </summary>
    public CPayLineConfig     PayLinesConfig;
    public CMenuInfo          m_MenuInfo;

    public Image              BaseUIPanelImage;
    public TextMeshProUGUI    LinesText;
    public TextMeshProUGUI    CreditsText;
    public TextMeshProUGUI    BetText;
    public TextMeshProUGUI    BetLineText;
    public TextMeshProUGUI    WinText;

    public Button             InfoButton;    
    public Button             AutoButton;
    public Button             StopAutoButton;
    public Button             RiskButton;
    public Button             CloseRiskButton;
    public Button             DecBetLineButton;
    public Button             IncBetLineButton;
    public Button             DecLinesButton;
    public Button             IncLinesButton;
    public Button             TakeButton;
    public Button             SpinButton;
    public Button             StopSpinButton;
    
    public Sprite             TakeButtonEnabledSprite;
    public Sprite             TakeButtonDisabledSprite;
    public Sprite             RiskButtonEnabledSprite;
    public Sprite             RiskButtonDisabledSprite;

    /// <summary>
    /// Starting balance when no credits are saved. It is also the balance every tournament starts
    /// with.
    /// </summary>
    public long               DefaultCredits = 1000;

    /// <summary>
    /// Per-line bet values selected by m_BetLineIndex. CheckCredits walks the index downward until
    /// the balance covers bet times lines.
    /// </summary>
    public int[]              BetLineConfig;
    
    public CBonusGameSlot13   m_BonusGame;
    public CRiskGameSlot13    m_RiskGame;

    /// <summary>
    /// Passed unchanged to every reel's StartSpin call.
    /// </summary>
    public float              SpinSpeed = 0.5f;
    public float              SpinTime = 2f;

    /// <summary>
    /// Speed and base extra time for reels that are prolonged after two scatters have landed. Each
    /// further reel gets half of the base time more than the one before it.
    /// </summary>
    public float              ScatterSpinSpeed = 0.7f;
    public float              ScatterSpinTime = 1.5f;

    /// <summary>
    /// Bounds for the random reel offset. The integer Random.Range excludes the upper bound, so -5
    /// and 5 yield offsets from -5 to 4. Start overwrites both values from UserManager.
    /// </summary>
    public int                RandMin = -5;
    public int                RandMax =  5;

    /// <summary>
    /// Percent chance, per reel on a bonus spin, that the raw random offset is kept. Otherwise the
    /// reel adjusts the offset through GetSpinOffsetWithoutScatter. Start overwrites it.
    /// </summary>
    public int                ChanceGetScatterInBonusGame = 2;

    /// <summary>
    /// Start delay between reels in the order StartSpin calls them. With 0.4, the fifth reel called
    /// starts 1.6 seconds after the first.
    /// </summary>
    public float              ReelDelayTime = 0.4f;
    /// <summary>
    /// Seconds after a manual base-game spin starts before Update shows the stop button.
    /// </summary>
    public float              ShowStopSpinButtonTimeOut = 1.6f;
    
    /// <summary>
    /// Free spins granted when a scatter win opens the bonus game in HideWonEffect.
    /// </summary>
    public int                BonusSpinCount = 10;

    public float              BonusSetingIconTimeout = 0.25f;
    public float              BonusPlayEffectTimeout = 0.3f;

    /// <summary>
    /// Pause between taking a win and starting the next automatic spin.
    /// </summary>
    public float              AutoSpinTimeout = 0.5f;

    /// <summary>
    /// Delay before the scene change, so the close sound can play.
    /// </summary>
    public float              ExitTimeout = 1f;

    /// <summary>
    /// Chain-length thresholds for effects and clips: up to 2 symbols use the short clip, 3 to 4
    /// the middle clip, and 5 or more the long clip with the extra effect.
    /// </summary>
    private int               ShortWonEffectIconCount = 2;
    private int               ExtraWonEffectIconCount = 5;

    /// <summary>
    /// Minimum gap in seconds between two accepted clicks, enforced by IsButtonClickEnabled.
    /// </summary>
    private float             ButtonDisabledTime = 0.3f;
    /// <summary>
    /// On the first pass, each won line shows for its own show time. From the second pass on, every
    /// line shows for this shorter time.
    /// </summary>
    private float             WonEffectShowSecondTime = 1f;
    private float             WonEffectTime = 2f;
    private float             ExtraWonEffectTime = 4f;
    /// <summary>
    /// Show time given to the scatter won line.
    /// </summary>
    private float             ScatterEffectTime = 6f;

    /// <summary>
    /// True during the first pass through the won lines. HideWonEffect clears it at the end of that
    /// pass and uses its old value to start the Take/Risk flashing only once.
    /// </summary>
    private bool              m_IsWonEffectShowFirstTime = true;

    /// <summary>
    /// m_WinSum stays apart from m_Credits until TakeWin adds it. This lets the risk game double it
    /// or zero it first.
    /// </summary>
    private ObscuredLong      m_Credits = 0;
    private ObscuredInt       m_BetLineIndex = 0;
    private ObscuredInt       m_ActivePayLinesCount = 0;
    private ObscuredLong      m_WinSum = 0;

    /// <summary>
    /// Saved on every SavePlayerStates call, so an interrupted bonus game resumes in Init with its
    /// remaining spins.
    /// </summary>
    private ObscuredBool      m_IsBonusGameActive = false;
    private ObscuredInt       m_BonusIconType = -1;
    private ObscuredInt       m_BonusSpinCount = 0;

    /// <summary>
    /// For each cell, the clone of a wild that landed during the bonus game, or null. A non-null
    /// entry makes SetWildTypeInSymbols treat that cell as wild on later bonus spins.
    /// </summary>
    private CSymbolSlot13[,]        WildCopyList;
    /// <summary>
    /// Clones that were part of a win on the current spin. The next StartSpin destroys them and
    /// clears their cells, so a held wild lasts until it pays.
    /// </summary>
    private List<CSymbolSlot13WithPos>  WildSymbolsRunAnim;

    /// <summary>
    /// Scratch reference used only while CreateWildCopy clones a symbol, and reset to null right
    /// after.
    /// </summary>
    private GameObject        ObjInstance;

    public  AudioClip         ReelSpin;
    public  AudioClip         ReelSpinBonus;
    public  AudioClip         ReelStop;
    public  AudioClip         AutoStart;
    public  AudioClip         AutoStop;
    public  AudioClip         BackClose;
    public  AudioClip         Bet;
    public  AudioClip         InfoClose;
    public  AudioClip         InfoNext;
    public  AudioClip         Lines;
    public  AudioClip         TakeWon;
    public  GameObject        ButtonsAudio;
    /// <summary>
    /// Played when a reel holding a scatter stops. It is indexed by the scatter count minus one, so
    /// it needs an entry for each count that can reach it.
    /// </summary>
    public List<AudioClip>    Scatters;
    /// <summary>
    /// Win clips indexed by the enum value of a symbol type. Every type that can end a chain needs
    /// an entry, and the wild entry is used for wild-only wins.
    /// </summary>
    public List<AudioClip>    IconsWonShort;
    public List<AudioClip>    IconsWonMiddle;
    public List<AudioClip>    IconsWonLong;
    public AudioClip          IconsWonScatter;
    public AudioClip          IconsWonScatterLong;

    public  AudioClip         RiskWon;
    public  AudioClip         RiskLost;
    public  AudioClip         WaitingTakeWon;

    public  GameObject        BonusBackgroundGroup;

    /// <summary>
    /// Length of one Take/Risk flashing cycle. PlayWaitingEffect spreads four sprite swaps evenly
    /// over it.
    /// </summary>
    private float             PlayWaitingEffectTime = 2f;

    // privates

    private CReelSlot13[]  m_Reels;
    /// <summary>
    /// m_Reels aliases one of these two arrays. Every spin, stop and scatter extension goes through
    /// m_Reels.
    /// </summary>
    private CReelSlot13[]  m_Reels_Base;
    private CReelSlot13[]  m_Reels_Bonus;
    /// <summary>
    /// One line object per configured line. The first m_ActivePayLinesCount entries are the active
    /// ones.
    /// </summary>
    private CPayLine[]     m_PayLines;

    /// <summary>
    /// Stopped grid indexed [reel, row], filled by OnSymbolFinished as reels settle and read by
    /// CheckPayLines. Entries are null until the first spin finishes, which is why the colour loops
    /// null-check them.
    /// </summary>
    private CSymbolSlot13[,] m_Symbols;

    /// <summary>
    /// Number of symbols still moving. StartSpin adds each reel's count, and OnSymbolStopped
    /// subtracts one per stop. A positive value disables the bet controls and defers tournament
    /// time-outs.
    /// </summary>
    private int            m_SpinedSymbolsCount;
    /// <summary>
    /// Per reel, how many visible symbols have settled this spin. When a reel's count reaches
    /// SymbolsCount, that reel has finished.
    /// </summary>
    private int[]          m_SpinedReels;

    /// <summary>
    /// Per-row counters of labels already placed on each side. Each offset request advances the
    /// counter, so labels on the same row spread out instead of overlapping.
    /// </summary>
    private int[]          m_LeftLabelPositionYOffsets;
    private int[]          m_RightLabelPositionYOffsets;

    /// <summary>
    /// Wins of the last spin in display order, line wins first and then the scatter.
    /// m_WonLinesIndex points at the one being shown.
    /// </summary>
    private List<CWonLineSlot13> m_WonLines;
    private int                m_WonLinesIndex;
    private bool               m_IsWonEffectEnabled;
    /// <summary>
    /// Time since the last accepted click, counted up in Update and capped near ButtonDisabledTime.
    /// </summary>
    private float              m_ButtonDisabledTimeout;
    /// <summary>
    /// Elapsed time of the won line now shown, and the limit after which Update moves to the next
    /// line.
    /// </summary>
    private float              m_WonEffectTime;
    private float              m_EffectTimeout;

    private bool               m_CanShowStopSpinButton;
    private float              m_ShowStopSpinButtonTime;

    private bool               m_IsAutoSpin;

    /// <summary>
    /// Set when a bonus game finishes and cleared by a paid base spin. TryShowVideoAds shows one
    /// video while it is set.
    /// </summary>
    private bool               m_WasBonusGamePlaing;
    private bool               m_IsRiskGameActive;

    /// <summary>
    /// Scatters landed so far on this spin, counted as each symbol finishes.
    /// </summary>
    private int                m_ScatterCount;

    /// <summary>
    /// Allows the scatter spin extension once per spin. StopSpin clears it so the extension can't
    /// override a stop press.
    /// </summary>
    private bool               m_CanContinueSpin;

    /// <summary>
    /// Gates the Take/Risk flashing loop and its sprite swaps. m_WaitingCoroutine is the pending
    /// repeat of that loop.
    /// </summary>
    private bool               m_IsWaitingEnabled;
    private Coroutine          m_WaitingCoroutine;

    private AudioSource        m_Audio;
    /// <summary>
    /// Bonus music: paused while wins are shown and resumed after a full pass.
    /// </summary>
    private AudioSource        m_BonusBackAudio;

    [HideInInspector]
    public  AudioSource        m_ButtonsAudio;

    public ObscuredBool        m_IsTournamentActive = false;
    /// <summary>
    /// Fixed per-line bet in tournament mode, loaded from the current tournament. It replaces
    /// BetLineConfig there.
    /// </summary>
    private int                m_TournamentBet = 10;
    public  CAdsSystem         m_AdsSystem = null;
    public  CTournamentGame    m_TournamentGame;

    public GameObject          DebugPanel;

    /// <summary>
    /// Selects how losing symbols are shown: greyscale through SetGreyscaleIconMode, or darkening
    /// through SetDarkColor.
    /// </summary>
    private EEffectType        m_CheatEffectType = EEffectType.ET_Grayscale;
    

    // methods

    #region Unity events
    void Start()
    {
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }

        // Keeps the screen awake and runs setup at a low frame rate. Init ends by turning vSync on
        // and raising the target to 40.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // Each camera is found by name. If one is missing, Find returns null and the GetComponent
        // call throws.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Remote values replace the inspector values before InitReels uses RandMin and RandMax.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key must be set before LoadPlayerStates reads ObscuredPrefs, so saved values are
        // read with the same key they were written with.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        // Loading comes first because InitReels picks the reel set from m_IsBonusGameActive, and
        // Init resumes the bonus game and displays the saved balance.
        LoadPlayerStates();

        Init();
    }
    
    private void Init()
    {
        // m_PayLines must exist before SetBaseGameControlsVisible and UpdateBetLineControls index
        // into it.
        InitPayLines();
        InitReels();

        // m_Symbols and WildCopyList must exist before StartSpin below touches them.
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // A saved bonus game with spins left resumes at once. One without spins drops back to the
        // base reels.
        if (m_IsBonusGameActive)
        {
            if (m_BonusSpinCount > 0)
            {
                m_BonusGame.LoadGame();

                // This StartSpin runs before m_WonLines and WildSymbolsRunAnim are created below,
                // which is why HideAllWonEffects and DeleteRunningWildAnimSymbol check them for
                // null. Like any bonus spin, it costs one bonus spin.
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

        // A win left untaken when the scene closed is paid on restart. For example, a saved win of
        // 50 with 900 credits gives 950 and a win display of 0.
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

        // Both lists are created here, after the possible resume spin. Nothing is added to them
        // until that spin is scored.
        m_WonLines = new List<CWonLineSlot13>();
        WildSymbolsRunAnim = new List<CSymbolSlot13WithPos>();

        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    private void Update()
    {
        // Counts toward ButtonDisabledTime. IsButtonClickEnabled resets the counter to zero on
        // each accepted click.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        // After a manual spin has run for ShowStopSpinButtonTimeOut seconds, the stop button
        // appears once.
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

        // While wins are cycling, the current line is hidden once its timeout passes.
        // HideWonEffect then shows the next line or ends the pass.
        if (!m_IsWonEffectEnabled)
        {
            return;
        }

        m_WonEffectTime += Time.deltaTime;
        if (m_WonEffectTime <= m_EffectTimeout)
        {
            return;
        }

        HideWonEffect();
    }
        #endregion

    #region Control events
    public void StartSpin()
    {
        // Restoring must run before the deletion. RestoreWildTypeInSymbols finds cells through
        // WildCopyList entries, which DeleteRunningWildAnimSymbol sets to null.
        RestoreWildTypeInSymbols();
        DeleteRunningWildAnimSymbol();

        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // Bonus spins are free and use up one spin. Tournament spins are handled by the tournament
        // game. Base spins deduct bet times lines, for example 5 x 20 = 100, and clear
        // m_WasBonusGamePlaing.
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
            m_Credits -= GetBet() * m_ActivePayLinesCount;
            CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);

            m_WasBonusGamePlaing = false;
        }

        // Re-enabled by CheckPayLines once the result is known.
        SpinButton.interactable = false;

        // Manual base spins start the stop-button timer and show the Auto button, so auto play can
        // be switched on while this spin runs.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        var reelCount = m_Reels.Length;

        for (var j = 0; j < reelCount; j++)
        {
            // Checking from right to left calls the reels in reverse. With 5 reels, j = 0 maps to
            // reel 4 and j = 4 to reel 0, so the delay below grows away from the side where
            // checking starts.
            int i = (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight) ? j : reelCount - 1 - j;    //call reels in revers order

            int isOffset = UnityEngine.Random.Range(RandMin, RandMax);

            // On a bonus spin, a roll of 0 to 99 at or above the chance value replaces the offset.
            // With a chance of 2, about 98 of 100 reels take the scatter-free offset.
            if (m_IsBonusGameActive && UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
            {
                isOffset = m_Reels[i].GetSpinOffsetWithoutScatter(isOffset);
            }

            // The delay uses j, not i, so reels start in calling order. The returned count is the
            // number of stop callbacks that reel will send, and all of them must arrive before
            // scoring.
            int offsetCount = m_Reels[i].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * j, isOffset);

            m_SpinedSymbolsCount += offsetCount;

            // Indexed by j. Since j covers every reel, every counter is reset.
            m_SpinedReels[j] = 0;
        }

        // Runs after m_SpinedSymbolsCount has become positive, so the bet and line buttons are
        // disabled for the spin.
        UpdateBetLineControls();

        // Saves the deducted balance before the outcome is known.
        SavePlayerStates();

        if (!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Stops every reel early and cancels any pending scatter extension. Scoring still arrives
    /// through OnSymbolStopped as the symbols come to rest.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();

        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;

        m_CanContinueSpin = false;

        foreach (var reel in m_Reels)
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
        return CSlotMachineBase.ReelsCount;
    }

    public Int64 GetWinSum()
    {
        return m_WinSum;
    }

    public int GetBet()
    {

        return GetBetByIndex(m_BetLineIndex);
    }

    /// <summary>
    /// In tournament mode the index is ignored and every index gives the tournament bet.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if (!m_IsTournamentActive)
            return BetLineConfig[BetIndex];
        else
            return m_TournamentBet;
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    public void SetBonusIconType(ESymbolTypeSlot13 _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeSlot13 GetBonusIconType()
    {
        return (ESymbolTypeSlot13)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }
    #endregion

    #region Reels
    /// <summary>
    /// Both reel sets are created, indexed, parented to this machine and moved to a random start
    /// position. Only the set matching the loaded bonus flag is then made current and visible.
    /// </summary>
    private void InitReels()
    {
        m_Reels_Base = new CReelSlot13[CSlotMachineBase.ReelsCount];
        m_Reels_Bonus = new CReelSlot13[CSlotMachineBase.ReelsCount];
        m_SpinedReels = new int[CSlotMachineBase.ReelsCount];

        for (int i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
            var reel = BaseReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(this.transform);
            reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));

            m_Reels_Base[i] = reel;
        }

        for (int i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
            var reel = BonusReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(this.transform);
            reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));

            m_Reels_Bonus[i] = reel;
        }

        SetCurrentReel(m_IsBonusGameActive);
    }

    public void SetCurrentReel(bool IsBonusGameActive)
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
    /// Only the symbol objects are toggled. The reel objects themselves stay active.
    /// </summary>
    private void SetVisibleStatusReel(CReelSlot13[] ReelList, bool IsVisible)
    {
        foreach (CReelSlot13 CurrReel in ReelList)
        {
            foreach (CSymbolSlot13 Sym in CurrReel.m_Symbols)
            {
                Sym.gameObject.SetActive(IsVisible);
            }
        }

    }
    #endregion

    #region PayLines
    /// <summary>
    /// Resets the per-row label counters, then creates one pay line per configured line. Each line
    /// receives its index and the total count.
    /// </summary>
    private void InitPayLines()
    {
        m_LeftLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
        m_RightLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];

        for (int i = 0; i < CSlotMachineBase.SymbolsCount; i++)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int LinesCount = PayLinesConfig.GetLinesCount();

        m_PayLines = new CPayLine[LinesCount];
        for (int i = 0; i < LinesCount; i++)
        {
            CPayLine Line = Instantiate<CPayLine>(PayLineBase);
            Line.Init(this, i, LinesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            Line.GetComponent<Transform>().SetParent(this.transform);
            m_PayLines[i] = Line;
        }
    }

    /// <summary>
    /// Builds a temporary line through the scatter cells. Since it is not in m_PayLines, the next
    /// CheckPayLines destroys it when it clears m_WonLines.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine ScatterLine = Instantiate<CPayLine>(PayLineBase);
        ScatterLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        ScatterLine.GetComponent<Transform>().SetParent(this.transform);

        return ScatterLine;
    }
    #endregion

    #region Symbols
    private void InitSymbols()
    {
        m_Symbols = new CSymbolSlot13[CSlotMachineBase.ReelsCount, CSlotMachineBase.SymbolsCount];
        
        WildCopyList = new CSymbolSlot13[CSlotMachineBase.ReelsCount, CSlotMachineBase.SymbolsCount];

        ClearWildCopyList(false);
    }
    #endregion

    #region Symbols events
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolSlot13 _Symbol)
    {
        // Symbols outside the visible rows also report in but are ignored, so only SymbolsCount
        // symbols per reel are counted.
        if (_SymbolIndex < 0 || _SymbolIndex >= CSlotMachineBase.SymbolsCount)
        {
            return;
        }

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        m_SpinedReels[_ReelIndex]++;

        if (_Symbol.GetSymbolType() == ESymbolTypeSlot13.ST_SCATTER)
        {
            m_ScatterCount++;
        }

        int ReelCount = m_Reels.Length;

        // The reel's last visible symbol has settled, so its stop sound is chosen here, and any
        // scatter extension is decided here.
        if (m_SpinedReels[_ReelIndex] == CSlotMachineBase.SymbolsCount) //last symbol finished
        {
            bool IsScatterOnReel = false;
            for (int i = 0; i < CSlotMachineBase.SymbolsCount; i++)
            {
                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeSlot13.ST_SCATTER)
                {
                    IsScatterOnReel = true;
                    break;
                }
            }

            // Plays the scatter sound only if this reel shows a scatter and three are still
            // reachable: scatters so far plus reels with a higher index. With 5 reels, reel index
            // 1 finishing at count 1 gives 1 + 3 = 4, so Scatters[0] plays.
            bool IsScatterSound = IsScatterOnReel && (m_ScatterCount + (ReelCount - (_ReelIndex + 1))) >= 3;
            AudioClip Clip = IsScatterSound ? Scatters[m_ScatterCount - 1] : ReelStop;
            m_Audio.PlayOneShot(Clip);

            // Outside the bonus game, two landed scatters with reels still spinning prolong those
            // reels, once per spin. For example, reel 1 finishing with 2 of 5 reels gives reels 2,
            // 3 and 4 extra times of 1.5, 2.25 and 3.0 seconds.
            if (IsBonusGameActive() == false && m_CanContinueSpin && m_ScatterCount >= 2 && _ReelIndex < ReelCount - 1)
            {

                // The bonus spin sound waits until the scatter or stop clip has finished.
                StartCoroutine(DelayAction(Clip.length, () =>
                {
                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));

                float temp_ScatterSpinTime = ScatterSpinTime;
                for (int ReelIndex = _ReelIndex; ReelIndex < ReelCount - 1; ReelIndex++)
                {
                    m_Reels[ReelIndex + 1].ContinueSpin(temp_ScatterSpinTime, ScatterSpinSpeed);
                    temp_ScatterSpinTime += (ScatterSpinTime / 2);
                }
                                  
                m_CanContinueSpin = false;
            }

        }   
    }

    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolSlot13 _Symbol)
    {
        // Scoring waits until every symbol counted by StartSpin has stopped.
        m_SpinedSymbolsCount--;

        if (m_SpinedSymbolsCount > 0)
        {
            return;
        }

        m_Audio.Stop();

        // Waits for the stop clip before scoring, so the win sounds don't cut it off.
        StartCoroutine(DelayAction(ReelStop.length, () =>
        {
            CheckPayLines();

            StopSpinButton.gameObject.SetActive(false);
            m_CanShowStopSpinButton = false;
        }));      
    }
    #endregion

    #region Bonus Game events
    /// <summary>
    /// Called when the bonus panel closes. A finished bonus returns to the base game with the
    /// pending win waiting to be taken. Otherwise the next bonus spin starts, after the delay
    /// CheckBonusGameIcon returns when the panel was shown during an active bonus.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool wasActive = _IsBonusGameActive;

        m_IsBonusGameActive = !_IsBonusGameFinished;

        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_IsAutoSpin = false;

        if (_IsBonusGameFinished)
        {
            // Makes the next Take or risk close show one video through TryShowVideoAds.
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeSlot13.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else
        {          
            if (wasActive)
            {
                float time = CheckBonusGameIcon();

                StartCoroutine(DelayAction(time, () =>
                {
                    StartSpin();

                }));
            }
            else
            {
                StartSpin();
            }
        }
    }
    #endregion

    #region Risk Game events
    /// <summary>
    /// Take and Risk stay disabled while a card is being revealed, until OnRiskGameFinished
    /// re-enables them.
    /// </summary>
    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// A loss zeroes the win and leaves only the close button. A win doubles it, for example 40
    /// becomes 80. A dead heat keeps the win unchanged without saving.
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

            if (_Result == ERiskResult.RR_DeadHeat)
            {
                return;
            }

            m_WinSum *= 2;
            WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
            SetTournamentsWin(m_WinSum);
            SavePlayerStates();

            m_Audio.PlayOneShot(RiskWon);
        }
    }

    /// <summary>
    /// After the risk panel closes, bet and lines may need lowering to fit the balance, and a
    /// tournament may be over.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }
    #endregion

    #region Top UI events
    /// <summary>
    /// The scene loads after ExitTimeout, so the close sound can play. Ads are shut down first when
    /// present.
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
    /// The increase and decrease handlers pass the new value through the setters, which debounce
    /// the click and reject values out of range.
    /// </summary>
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
    /// Enters the bonus game with 13 spins in the same way a scatter win does in HideWonEffect.
    /// ShowPanel receives the flag's value from before it is set.
    /// </summary>
    public void OnCheatBonusButtonClick()
    {
        m_BonusSpinCount = 13;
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
    /// Win effects are cleared first so the info menu opens over an idle board. The pay table is
    /// then refreshed for the current bet and lines.
    /// </summary>
    public void OnInfoButtonClick()
    {
        if (!IsButtonClickEnabled())
        {
            return;
        }

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_MenuInfo.ShowInfoMenu();
        TryUpdateMenuInfo();

        m_ButtonsAudio.PlayOneShot(InfoClose);
    }

    /// <summary>
    /// StartSpin shows the Auto button during a spin, so setting the flag is enough: when the spin
    /// resolves, CheckPayLines or HideWonEffect takes the win and starts the next spin.
    /// </summary>
    public void OnAutoButtonClick()
    {
        if (!IsButtonClickEnabled())
        {
            return;
        }

        m_IsAutoSpin = true;

        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(true);
        SpinButton.interactable = false;
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;

        m_ButtonsAudio.PlayOneShot(AutoStart);
    }

    /// <summary>
    /// If wins are still cycling, the controls that auto play skipped are shown: Take, Risk and
    /// Spin. Otherwise only the Auto button returns.
    /// </summary>
    public void OnStopAutoButtonClick()
    {
        if (!IsButtonClickEnabled())
        {
            return;
        }

        m_IsAutoSpin = false;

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
        {
            return;
        }

        // Taking while the risk panel is open closes it first, so its state is reset before the
        // win is paid.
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
    /// Stops the Take/Risk flashing and the win animation, then hands over to the risk panel. Risk
    /// is locked until the round ends.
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
    /// Resets Take, Risk and Close to their idle state and hides them. A video may follow if a
    /// bonus game just ended.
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
    #endregion

    #region UI events
    /// <summary>
    /// Adds the pending win to the balance. Only a positive win plays the sound, feeds the
    /// tournament score, zeroes the win display and saves. Afterwards the bet is refitted and the
    /// tournament end is checked.
    /// </summary>
    private void TakeWin()
    {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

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
    /// Tournament mode skips the check. Otherwise the bet index is lowered first and then the line
    /// count, until bet times lines fits credits plus pending win. Example: 30 credits, 20 lines,
    /// bets 1, 2 and 5 at index 2: 100 and 40 don't fit, 20 does, so the index becomes 0 and the
    /// lines stay at 20.
    /// </summary>
    private bool CheckCredits()
    {
        if (m_IsTournamentActive)
        {
            return true;
        }

        bool IsEnoughCredits = false;
        long Cred = m_Credits + m_WinSum;

        for (int j = m_BetLineIndex; j >= 0; j--)
        {
            if (GetBetByIndex(j) * m_ActivePayLinesCount <= Cred)
            {
                m_BetLineIndex = j;
                break;
            }
        }

        for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if (GetBet() * i <= Cred)
            {
                m_ActivePayLinesCount = i;
                IsEnoughCredits = true;

                break;
            }
        }

        UpdateBetLineControls();

        // If not even one line fits, the balance is reset to 1000, a video ad is shown when
        // available, and the check runs again with the new balance.
        if (!IsEnoughCredits)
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
    /// Locks every control, then shows the game-over menu, or the tournament result with its score.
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
    /// Rejects counts outside 1 to the number of lines. Lines shown under the old count are hidden
    /// before the new range is shown, so shrinking the count leaves no stray lines.
    /// </summary>
    private void SetActivePayLinesCount(int _Count)
    {
        if (!IsButtonClickEnabled())
        {
            return;
        }

        if (_Count < 1 || _Count > m_PayLines.Length)
        {
            return;
        }

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        for (int i = 0; i < m_ActivePayLinesCount; i++)
        {
            m_PayLines[i].HideLine();
        }

        m_ActivePayLinesCount = _Count;

        for (int i = 0; i < m_ActivePayLinesCount; i++)
        {
            m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
        }

        UpdateBetLineControls();
        TryUpdateMenuInfo();

        m_ButtonsAudio.PlayOneShot(Lines);

        SavePlayerStates();
    }

    /// <summary>
    /// Rejects indices outside BetLineConfig, applies the index, clears win effects, refreshes the
    /// labels and pay table, and saves.
    /// </summary>
    private void SetBetLineIndex(int _Index)
    {
        if (!IsButtonClickEnabled())
        {
            return;
        }

        if (_Index < 0 || _Index >= BetLineConfig.Length)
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
    /// Refreshes the bet labels, then decides which bet and line buttons are usable.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = UserManager.Instance.FormatBet(GetBet() * m_ActivePayLinesCount);
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = UserManager.Instance.FormatBet(GetBet());

        bool IsIncLineValid = m_ActivePayLinesCount < m_PayLines.Length && (GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits);
        bool IsIncBetValid = (m_BetLineIndex < BetLineConfig.Length - 1) && (GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits);
        // Controls unlock only when the machine is idle: no auto play, bonus, win cycle, risk
        // game, moving symbols or untaken win.
        bool IsControlsEnabled = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

        IncLinesButton.interactable = IsControlsEnabled && IsIncLineValid;
        IncBetLineButton.interactable = IsControlsEnabled && IsIncBetValid;
        DecLinesButton.interactable = IsControlsEnabled && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = IsControlsEnabled && m_BetLineIndex > 0;

        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
        {
            m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// Tournament mode hides the bet panel and every pay line, since the bet is fixed there.
    /// </summary>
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

        if (!_IsVisible)
        {
            for (int i = 0; i < m_PayLines.Length; i++)
            {
                m_PayLines[i].HideLine();
            }
        }
    }

    /// <summary>
    /// The pay table is refreshed only while the info menu is open.
    /// </summary>
    private void TryUpdateMenuInfo()
    {
        if(m_MenuInfo.isActiveAndEnabled == false)
        {
            return;
        }

        m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
    }
    #endregion

    #region Math
    /// <summary>
    /// Places the grid centre at the origin, using integer division for the middle index. With 5
    /// reels and 3 rows, cell (0, 0) lands at (-2 x 1.4, -1 x 1.28) = (-2.8, -1.28).
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2((_Coord.x - CSlotMachineBase.ReelsCount / 2) * CellSize.x, (_Coord.y - CSlotMachineBase.SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Each call for a row advances that row's counter and alternates below and above the centre.
    /// Integer halving gives the sequence 0, -1, +1, -2, +2 steps of 0.256, that is 0, -0.256,
    /// 0.256, -0.512, 0.512.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float Divider = CellSize.y / LabelOnSymbol;

        int Symbol = m_LeftLabelPositionYOffsets[_SymbolIndex];
        
        m_LeftLabelPositionYOffsets[_SymbolIndex] = Symbol + 1;

        if (Symbol % 2 != 0)
        {
            Symbol = -Symbol - 1;
        }
     
        return (Symbol / 2 * Divider);
    }

    /// <summary>
    /// Same alternating sequence as the left side, kept in its own per-row counter.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float Divider = CellSize.y / LabelOnSymbol;

        int Symbol = m_RightLabelPositionYOffsets[_SymbolIndex];
        
        m_RightLabelPositionYOffsets[_SymbolIndex] = Symbol + 1;

        if (Symbol % 2 != 0)
        {
            Symbol = Symbol * -1 - 1;
        }

        return (Symbol / 2 * Divider);
    }
    #endregion

    #region Play result
    /// <summary>
    /// Scores a stopped spin. Held wilds are applied first, then bonus scatters, then each active
    /// line, then the scatter win. Finally the result is saved and the machine moves on to win
    /// display, the next bonus spin, or the next automatic spin.
    /// </summary>
    private void CheckPayLines()
    {
        // In the bonus game, newly landed wilds are cloned, and every cell holding a clone is set
        // to wild before the lines are read.
        CreateWildCopy();
        SetWildTypeInSymbols();

        // Runs before the lines are scored, so spins added by scatters are already counted when
        // the bonus continues below.
        bool IsAnyScatter = CheckScatterSymbol();

        long BetScale = 1;

        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        // Scatter lines from the previous spin are not in m_PayLines, so they are destroyed here.
        // Regular lines are reused.
        foreach (var WonLine in m_WonLines)
            if (System.Array.IndexOf(m_PayLines, WonLine.m_PayLine) < 0)
                Destroy(WonLine.m_PayLine.gameObject);
        m_WonLines.Clear();

        // Each active line is walked from the cell where checking starts, collecting the chain of
        // matching symbols and, separately, the leading run of wilds.
        for (int i = 0; i < m_ActivePayLinesCount; i++)
        {
            List<int> SymbolPos = new List<int>();
            List<CSymbolSlot13> Symbols = new List<CSymbolSlot13>();
            List<CSymbolSlot13WithPos> SymbolsAndPos = new List<CSymbolSlot13WithPos>();
            List<CSymbolSlot13WithPos> SymbolsAndPosWild = new List<CSymbolSlot13WithPos>();

            List<int> WildSymbolPos = new List<int>();
            List<CSymbolSlot13> WildSymbols = new List<CSymbolSlot13>();

            Vector2[] Cells = PayLinesConfig.GetLineCells(i);
            int FirstIndex = (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight) ? 0 : Cells.Length - 1;

            bool isFirstWild = false;

            CSymbolSlot13 FirstSymbol = m_Symbols[(int)Cells[FirstIndex].x, (int)Cells[FirstIndex].y];
            ESymbolTypeSlot13 FirstType = FirstSymbol.GetSymbolType();
            // A leading wild leaves the paying type open, as ST_INVALID, until the first non-wild
            // symbol fixes it.
            ESymbolTypeSlot13 CurrentType = (FirstType != ESymbolTypeSlot13.ST_WILD) ? FirstType : ESymbolTypeSlot13.ST_INVALID;

            bool IsOtherSymbol = false;

            SymbolPos.Add(FirstIndex);
            Symbols.Add(FirstSymbol);
            SymbolsAndPos.Add(new CSymbolSlot13WithPos(FirstSymbol, (int)Cells[FirstIndex].x, (int)Cells[FirstIndex].y));
            

            if (FirstSymbol.GetSymbolType() != ESymbolTypeSlot13.ST_WILD)
            {
                IsOtherSymbol = true;
            }

            if (FirstType == ESymbolTypeSlot13.ST_WILD)
            {
                WildSymbolPos.Add(FirstIndex);
                WildSymbols.Add(FirstSymbol);


                SymbolsAndPosWild.Add(new CSymbolSlot13WithPos(FirstSymbol, (int)Cells[FirstIndex].x, (int)Cells[FirstIndex].y));

                isFirstWild = true;
            }


            bool IsWildSequenceBroken = false;
            ESymbolTypeSlot13 PreviorsType = ESymbolTypeSlot13.ST_WILD;
            for (int j = 1; j < Cells.Length; j++)
            {
                int Index = (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight) ? j : FirstIndex - j;
                CSymbolSlot13 CurrentSymbol = m_Symbols[(int)Cells[Index].x, (int)Cells[Index].y];
                ESymbolTypeSlot13 NextType = CurrentSymbol.GetSymbolType();
                
                // A scatter ends a line chain, since scatters are paid only by the grid-wide count
                // below.
                if (NextType == ESymbolTypeSlot13.ST_SCATTER || CurrentType == ESymbolTypeSlot13.ST_SCATTER)
                {
                    break;
                }

                // A non-wild symbol of another type ends the chain. Wilds always extend it.
                if (CurrentType != ESymbolTypeSlot13.ST_INVALID && CurrentType != NextType && NextType != ESymbolTypeSlot13.ST_WILD)
                {
                    break;
                }

                // FirstSymbol tracks the last non-wild symbol in the chain. Its minimum size and
                // cost price the line.
                if (NextType != ESymbolTypeSlot13.ST_WILD)
                {
                    CurrentType = NextType;
                    FirstSymbol = CurrentSymbol;
                }
                else
                {
                    isFirstWild = true;
                }

                SymbolPos.Add(Index);
                Symbols.Add(CurrentSymbol);

                SymbolsAndPos.Add(new CSymbolSlot13WithPos(CurrentSymbol, (int)Cells[Index].x, (int)Cells[Index].y));

                if (NextType != ESymbolTypeSlot13.ST_WILD)
                {
                    IsOtherSymbol = true;
                }

                // FirstType holds the previous cell's type, so a wild is added to the wild run
                // only while every cell before it was wild too.
                if (FirstType == ESymbolTypeSlot13.ST_WILD && NextType == ESymbolTypeSlot13.ST_WILD && IsWildSequenceBroken == false)
                {
                    WildSymbolPos.Add(Index);
                    WildSymbols.Add(CurrentSymbol);

                    SymbolsAndPosWild.Add(new CSymbolSlot13WithPos(CurrentSymbol, (int)Cells[Index].x, (int)Cells[Index].y));
                }

                PreviorsType = NextType;
                // From here on, FirstType is the type of the last cell added. The clip lookup
                // below uses that value.
                FirstType = NextType;
            }


            for (int index = 0; index < WildSymbolPos.Count; index++)
            {
                if (WildSymbolPos[index] != ((CheckType == ECheckPayLinesType.CPLT_FromLeftToRight) ? index : FirstIndex - index))
                {
                    WildSymbolPos.Clear();
                    WildSymbols.Clear();
                }
            }


            int PayLineSymbolsCount = SymbolPos.Count;
            int MinSymbolOnPayLine = FirstSymbol.GetMinSize();

            int WildPayLinesCount = WildSymbolPos.Count;

            int ReelCount = GetReelsCount();

            if (WildPayLinesCount != 0)
            {
                ReelCount = WildSymbols[0].GetMinSize();
            }


            // The line pays if the chain reaches the paying symbol's minimum size or the wild run
            // reaches the wild's minimum size. Without a wild run, ReelCount stays at the reel
            // count, which an empty run can't reach.
            if (PayLineSymbolsCount < MinSymbolOnPayLine && WildPayLinesCount < ReelCount)
            {
                continue;
            }

            

            long ScatterScale = 1;
            if (IsOtherSymbol == false)
            {
                ScatterScale = 1;

            }


            // Chain cost times per-line bet. For example, a cost of 10 for 4 symbols at bet 5
            // gives 50.
            long WonSum = (long)FirstSymbol.GetCost(PayLineSymbolsCount) * GetBet() * ScatterScale * BetScale;
            long WonWildSum = 0;

            if (WildPayLinesCount != 0)
            {
                WonWildSum = (long)WildSymbols[0].GetCost(WildPayLinesCount) * GetBet() * BetScale;
            }


            // The better of the mixed chain and the pure wild run is paid, and a tie pays the
            // mixed chain. For W W A A B, the chain pays A for 4 symbols and the wild run pays
            // wild for 2.
            if (WonSum >= WonWildSum)
            {
                float efectStep = WonEffectTime;  //1
                EWonType EfectType = EWonType.WT_BASE;

                AudioClip Clip = IconsWonScatter;
                // A negative type value falls back to the scatter clips. Otherwise the clip lists
                // are indexed by the type's value.
                if((int)FirstType >= 0)
                {
                    Clip = IconsWonShort[(int)FirstType];
                }

                if (PayLineSymbolsCount > ShortWonEffectIconCount && PayLineSymbolsCount < ExtraWonEffectIconCount)
                {
                    efectStep = WonEffectTime;  //1
                    EfectType = EWonType.WT_BASE;

                    if ((int)FirstType >= 0)
                    {
                        Clip = IconsWonMiddle[(int)FirstType];
                    }
                    else
                    {
                        Clip = IconsWonScatter;
                    }
                }
                else if (PayLineSymbolsCount >= ExtraWonEffectIconCount)
                {
                    efectStep = ExtraWonEffectTime;  //3
                    EfectType = EWonType.WT_EXTRA;

                    if ((int)FirstType >= 0)
                    {
                        Clip = IconsWonLong[(int)FirstType];
                    }
                    else
                    {
                        Clip = IconsWonScatterLong;
                    }
                }

                // Applies greyscale only before the first won line of this spin is added.
                SetGreyscaleIconMode();

                foreach (var element in SymbolsAndPos)
                {
                    // A held wild clone covers the reel symbol, so the effect plays on the clone.
                    // The clone is listed for destruction at the next spin.
                    CSymbolSlot13 Symb = GetExistWildSymbol(element.ReelIndex, element.SymbolIndex);
                    
                    if (Symb != null)
                    {
                        Symb.ShowWonEffect(EfectType);
                        AddToWildCopyList(Symb, element.ReelIndex, element.SymbolIndex);
                    }
                    else
                    {
                        element.Symbol.ShowWonEffect(EfectType);
                    }
                }
                
                m_WonLines.Add(new CWonLineSlot13(WonSum, m_PayLines[i], SymbolPos, Symbols, efectStep, EfectType, m_Audio, Clip));
                
                m_WinSum += WonSum;
            }
            else
            {
                SetGreyscaleIconMode();

                AudioClip Clip = IconsWonShort[(int)ESymbolTypeSlot13.ST_WILD];

                if (WildPayLinesCount > ShortWonEffectIconCount && WildPayLinesCount < ExtraWonEffectIconCount)
                {
                    Clip = IconsWonMiddle[(int)ESymbolTypeSlot13.ST_WILD];
                }
                else if (WildPayLinesCount >= ExtraWonEffectIconCount)
                {
                    Clip = IconsWonLong[(int)ESymbolTypeSlot13.ST_WILD];
                }
                   
                foreach (var element in SymbolsAndPosWild)
                {
                    CSymbolSlot13 Symb = GetExistWildSymbol(element.ReelIndex, element.SymbolIndex);

                    if (Symb != null)
                    {
                        Symb.ShowWonEffect(EWonType.WT_BASE);
                        AddToWildCopyList(Symb, element.ReelIndex, element.SymbolIndex);
                    }
                    else
                    {
                        element.Symbol.ShowWonEffect(EWonType.WT_BASE);
                    }                       
                }
                              
                m_WonLines.Add(new CWonLineSlot13(WonWildSum, m_PayLines[i], WildSymbolPos, WildSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, Clip));

                m_WinSum += WonWildSum;
            }
        }

        // Scatters are counted across the whole grid, not along lines, and numbered in the order
        // they are found.
        List<Vector2> ScaterIndex = new List<Vector2>();
        List<int> ScaterSymbolPos = new List<int>();
        List<CSymbolSlot13> ScaterSymbols = new List<CSymbolSlot13>();

        int Counter = 0;

        for (int x = 0; x < CSlotMachineBase.ReelsCount; x++)
        {
            for (int y = 0; y < CSlotMachineBase.SymbolsCount; y++)
            {
                CSymbolSlot13 Symbol = m_Symbols[x, y];

                if (Symbol.GetSymbolType() == ESymbolTypeSlot13.ST_SCATTER)
                {
                    ScaterIndex.Add(new Vector2(x, y));
                    ScaterSymbols.Add(Symbol);

                    ScaterSymbolPos.Add(Counter);
                    Counter++;
                }
            }
        }


        // The scatter pays when the count reaches the scatter's minimum size. It is priced on the
        // total bet: cost times bet times active lines, for example 5 x 2 x 20 = 200.
        if (ScaterSymbols.Count > 0 && ScaterSymbols[0].GetMinSize() <= Counter)
        {
            SetGreyscaleIconMode();

            CPayLine ScatterLine = CreateScatterLine(ScaterIndex);
            long ScatterWonSum = (long)ScaterSymbols[0].GetCost(Counter) * GetBet() * m_ActivePayLinesCount * BetScale;



            AudioClip Clip = Counter >= 3 ? IconsWonScatterLong : IconsWonScatter;

            // Three or more scatters become a WT_SCATTER won line, and Take and Risk stay locked.
            // Fewer scatters animate as an ordinary win.
            if (Counter >= 3)
            {
                m_WonLines.Add(new CWonLineSlot13(ScatterWonSum, ScatterLine, ScaterSymbolPos, ScaterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, Clip));

                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(new CWonLineSlot13(ScatterWonSum, ScatterLine, ScaterSymbolPos, ScaterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, Clip));

                foreach (CSymbolSlot13 Symb in ScaterSymbols)
                {
                    Symb.ShowWonEffect(EWonType.WT_BASE);
                }
            }

            m_WinSum += ScatterWonSum;
        }

        WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
        SetTournamentsWin(m_WinSum);

        SavePlayerStates();

        if (!m_IsTournamentActive && (CheckCredits() == false))
        {
            return;
        }

        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // With no wins, CheckTournamentsGame runs here and may end a finished tournament. With
        // wins, the check is left to TakeWin.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
        {
            return;           
        }

        // Manual play gets the Spin button back, and the Auto button hides until the next spin.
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

            m_IsWonEffectShowFirstTime = true;
            ShowAllWonEffects();
        }
        else if (m_IsBonusGameActive)
        {
            float time = CheckBonusGameIcon();

            // The extra half second lets the +1 scatter animations play before the next bonus
            // spin.
            if (IsAnyScatter)
            {
                time += 0.5f;
            }

            StartCoroutine(DelayAction(time, () =>
            {
                OnBonusEffectFinished();

            }));
        }
        else if (m_IsAutoSpin)
        {
            // Auto play with no win collects the zero win, so credits are refitted, and then spins
            // again after AutoSpinTimeout.
            TakeWin();

            StartCoroutine(DelayAction(AutoSpinTimeout, () =>
            {
                StartSpin();
            }));
        }
    }

    /// <summary>
    /// Greys the whole grid only in greyscale mode, only in the bonus game, and only before any won
    /// line is added for this spin.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale)
        {
            return;
        }

        if (m_WonLines.Count != 0)
        {
            return;
        }

        if (IsBonusGameActive())
        {
            foreach (CSymbolSlot13 Symb in m_Symbols)
            {
                if (Symb != null)
                {
                    Symb.SetGrayScaleMode();
                }
            }
        }
    }

    /// <summary>
    /// Restarts the cycle at the first won line with a fresh timer. Bonus music is paused so the
    /// win sounds play alone.
    /// </summary>
    private void ShowAllWonEffects()
    {       
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0;
        m_WonLinesIndex = 0;

        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Pause();
        }

        ShowWonEffect();
    }

    /// <summary>
    /// Stops sounds and resets every line, symbol and won line to its normal look. Callers also
    /// clear m_IsWonEffectEnabled so Update stops cycling.
    /// </summary>
    private void HideAllWonEffects()
    {
        if (m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }

        foreach (CPayLine Line in m_PayLines)
        {
            Line.HideOutLines();
            Line.SetLabelBaseColor();
        }

        foreach (CSymbolSlot13 Symb in m_Symbols)
        {
            if (Symb != null)
            {
                Symb.SetBaseColor();
                Symb.HideWonEffect();
            }
        }

        if (m_WonLines != null)
        {
            foreach (CWonLineSlot13 Line in m_WonLines)
            {
                Line.HideWonEffect(false);
            }
        }
    }

    private void ShowWonEffect()
    {
        SetDarkColor();

        CWonLineSlot13 Line = m_WonLines[m_WonLinesIndex];
        // The first pass uses the line's own show time. Later passes use WonEffectShowSecondTime.
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? Line.GetShowTime() : WonEffectShowSecondTime;

        // For a scatter win, the effects of the reel symbols are hidden first, so only the scatter
        // line's own effect remains.
        if (Line.IsScatter())
        {
            foreach (var Symbol in m_Symbols)
            {
                Symbol.HideWonEffect();
            }
        }

        Line.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Hides the current won line and shows the next one. After the last line it ends the pass and
    /// decides what follows.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0;

        bool IsScatter = m_WonLines[m_WonLinesIndex].IsScatter();

        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;

        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
            return;
        }

        m_IsWonEffectEnabled = false;

        // Remembers whether this was the first pass, so the Take/Risk flashing starts only after
        // that pass.
        bool IsReady = m_IsWonEffectShowFirstTime;

        m_IsWonEffectShowFirstTime = false;
        m_WonLinesIndex = 0;

        foreach (CPayLine Line in m_PayLines)
        {
            Line.HideOutLines();
            Line.SetLabelBaseColor();
        }

        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Play();
        }

        // A scatter win, always listed last, opens the bonus game when it ends outside the bonus
        // game. The spins are granted and state is saved, and the panel's closing continues play
        // through OnHidedBonusPanel.
        if (IsScatter)
        {
            SetDarkColor();

            if (!m_IsBonusGameActive)
            {
                m_BonusSpinCount = BonusSpinCount;
                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

                if (m_IsTournamentActive && !m_IsBonusGameActive)
                {
                    m_TournamentGame.SetUIVisible(false, true);
                }

                m_IsBonusGameActive = true;

                SavePlayerStates();

                return;
            }
        }
        
        // In the bonus game, play continues to the next spin or to the end of the bonus once the
        // icon delay passes.
        if (m_IsBonusGameActive)
        {
            float time = CheckBonusGameIcon();

            StartCoroutine(DelayAction(time, () =>
            {
                OnBonusEffectFinished();
            }));

            return;
        }
        

        if (m_IsAutoSpin)
        {
            TakeWin();

            // TakeWin may end a tournament, and CheckTournamentsGame then clears auto play, so no
            // further spin is scheduled.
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
            // Manual play repeats the cycle until Take or Risk is pressed.
            ShowAllWonEffects();

            if (IsReady)
            {
                PlayWaitingTakeWon();
            }
        }
    }

    /// <summary>
    /// Symbols darken only in darkening mode. Line labels always darken.
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_Darkening)
        {
            foreach (var Symbol in m_Symbols)
            {
                Symbol.SetDarkColor();
            }
        }

        foreach (var Line in m_PayLines)
        {
            Line.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Shows the closing bonus panel and leaves the pending win waiting for Take or Risk, with auto
    /// play controls hidden.
    /// </summary>
    private void FinishBonusGame()
    {
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);

        m_BonusSpinCount = 0;

        TakeButton.gameObject.SetActive(true);
        RiskButton.gameObject.SetActive(true);
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(false);
    }
    #endregion

    #region Bonus Game
    /// <summary>
    /// Runs the callback after the delay. It is a Unity coroutine on this behaviour, so it does not
    /// run if the behaviour is disabled or destroyed first.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Saves state and returns the wait before the next bonus step. It returns 0, so callers
    /// continue on the next frame.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        SavePlayerStates();

        return 0f;
    }

    /// <summary>
    /// Ends the bonus game when no spins remain, otherwise starts the next free spin.
    /// </summary>
    private void OnBonusEffectFinished()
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
    #endregion

    #region Waiting
    /// <summary>
    /// Enables Take and Risk and restarts the flashing loop. Any pending repeat is stopped first,
    /// so two loops never run at once.
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        if (m_WaitingCoroutine != null) StopCoroutine(m_WaitingCoroutine);
        PlayWaitingEffect();
    }

    private void PlayWaitingEffect()
    {
        if (!m_IsWaitingEnabled)
        {
            return;
        }

        float time = 0;
        const int SpriteFlashMaxCount = 4;
        // Schedules four swaps at 0, 0.5, 1.0 and 1.5 seconds of a 2-second cycle. Even steps
        // highlight Take and odd steps highlight Risk.
        for (int i = 0; i < SpriteFlashMaxCount; ++i)
        {
            time = (PlayWaitingEffectTime / SpriteFlashMaxCount) * i;

            bool IsTakeEnabled = i % 2 == 0;

            StartCoroutine(DelayAction(time, () =>
            {
                SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
            }));
        }

        m_Audio.PlayOneShot(WaitingTakeWon);

        // Only the repeat is stored. Swaps already scheduled still fire, but
        // SetTakeRiskButtonSprite ignores them once waiting is disabled.
        m_WaitingCoroutine = StartCoroutine(DelayAction(PlayWaitingEffectTime, () =>
        {
            PlayWaitingEffect();
        }));
    }

    /// <summary>
    /// The sprites are reset before the flag is cleared, because SetTakeRiskButtonSprite does
    /// nothing while the flag is false.
    /// </summary>
    private void StopWaitingEfect()
    {
        SetTakeRiskButtonSprite(true, true);
        m_IsWaitingEnabled = false;
    }

    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if (!m_IsWaitingEnabled)
        {
            return;
        }

        TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
        RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
    }
    #endregion

    /// <summary>
    /// Base play writes the bonus state to ObscuredPrefs and the balance, lines, bet and win
    /// through UserManager. Tournament play hands the win and bonus state to the tournament game
    /// instead.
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
    /// The tournament flag is read first, because it decides where every other value comes from.
    /// </summary>
    private void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if (!m_IsTournamentActive)
        {
            m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetLong("Credits") : DefaultCredits;

            // The line count always starts at the maximum, unlike the bet index, which is
            // restored.
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;

            m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
            m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : (int)ESymbolTypeSlot13.ST_INVALID;
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            // A tournament starts from DefaultCredits with the tournament's fixed bet, and
            // restores its win, bonus progress, score, spins and remaining time.
            CCurrentTournamentData CurrTour = UserManager.Instance.GetCurrentTournament();

            m_Credits = DefaultCredits;

            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = CurrTour.m_Bet;

            m_WinSum = CurrTour.m_WinSum;
            m_IsBonusGameActive = CurrTour.m_IsBonusGameActive;
            m_BonusIconType = CurrTour.m_BonusIconType;
            m_BonusSpinCount = CurrTour.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(CurrTour.m_ID, CurrTour.m_Score, CurrTour.m_SpinCount, CurrTour.m_TimeLeft);
        }
    }

    /// <summary>
    /// Shows at most one video after each finished bonus game, then clears the flag.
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
    /// Accepts a click only if ButtonDisabledTime has passed since the last accepted one, then
    /// restarts that interval.
    /// </summary>
    private bool IsButtonClickEnabled()
    {
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            return false;
        }

        m_ButtonDisabledTimeout = 0;
        return true;
    }

    /// <summary>
    /// Win and score updates are forwarded only in tournament mode.
    /// </summary>
    private void SetTournamentsWin(long _Win)
    {
        if (!m_IsTournamentActive)
        {
            return;
        }

        m_TournamentGame.SetWin(_Win);
    }

    private void AddTournamentsScore(long _Score)
    {
        if (!m_IsTournamentActive)
        {
            return;
        }

        m_TournamentGame.AddScore(_Score);
    }

    /// <summary>
    /// Ends the game when the tournament can't continue, but never during a bonus game. Auto play
    /// is stopped first, and false tells callers to stop.
    /// </summary>
    private bool CheckTournamentsGame()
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
    /// Time-outs arriving while wins exist, reels move or the bonus game runs are ignored. The next
    /// TakeWin or scoring pass checks again.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex < m_WonLines.Count || m_SpinedSymbolsCount > 0 || m_IsBonusGameActive)
        {
            return;
        }

        CheckTournamentsGame();
    }

    //
    // WILD PROTECTION
    //
    public void ClearWildCopyList(bool DeleteObject)
    {
        // With DeleteObject false, only the references are cleared, as at start-up when there are
        // no clones yet.
        for (int x = 0; x < CSlotMachineBase.ReelsCount; x++)
        {
            for (int y = 0; y < CSlotMachineBase.SymbolsCount; y++)
            {
                if (DeleteObject && WildCopyList[x,y] != null)
                {
                    DestroyObject(WildCopyList[x,y].gameObject);
                }

                WildCopyList[x, y] = null;
            }
        }
    }

    /// <summary>
    /// Returns the held wild clone for a cell, or null.
    /// </summary>
    private CSymbolSlot13 GetExistWildSymbol(int ReelIndex, int SymbolIndex)
    {
        return WildCopyList[ReelIndex, SymbolIndex];
    }

    private bool IsExistWildSymbol(int ReelIndex, int SymbolIndex)
    {
        return WildCopyList[ReelIndex, SymbolIndex] != null;
    }

    /// <summary>
    /// Runs only in the bonus game. Each wild on a cell without a clone is cloned at the same
    /// position and drawn above the reels, so it stays visible as the reel spins under it.
    /// </summary>
    private void CreateWildCopy()
    {
        if (!m_IsBonusGameActive)
        {
            return;
        }

        for (int x = 0; x < CSlotMachineBase.ReelsCount; x++)
        {
            for (int y = 0; y < CSlotMachineBase.SymbolsCount; y++)
            {
                if (m_Symbols[x, y] != null)
                {
                    if (WildCopyList[x, y] == null)
                    {
                        CSymbolSlot13 Symb = m_Symbols[x, y].GetComponent<CSymbolSlot13>();

                        if (Symb.Type == ESymbolTypeSlot13.ST_WILD)
                        {
                            
                            ObjInstance = Instantiate(m_Symbols[x, y].gameObject);
                            ObjInstance.transform.SetParent(base.gameObject.transform);
                            ObjInstance.transform.position = m_Symbols[x, y].gameObject.transform.position;
                            ObjInstance.GetComponent<SpriteRenderer>().sortingOrder = 1;

                            WildCopyList[x, y] = ObjInstance.GetComponent<CSymbolSlot13>();
                            ObjInstance = null;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys the clones that paid on the last spin and frees their cells. Clones that did not
    /// pay keep holding their cells.
    /// </summary>
    public void DeleteRunningWildAnimSymbol()
    {
        if (WildSymbolsRunAnim != null)
        {
            foreach (CSymbolSlot13WithPos WildObj in WildSymbolsRunAnim)
            {
                if (WildObj != null)
                {
                    if (WildCopyList[WildObj.ReelIndex, WildObj.SymbolIndex] != null)
                    {
                        DestroyObject(WildCopyList[WildObj.ReelIndex, WildObj.SymbolIndex].gameObject);
                    }

                    WildCopyList[WildObj.ReelIndex, WildObj.SymbolIndex] = null;
                }
            }

            WildSymbolsRunAnim.Clear();
        }
    }

    /// <summary>
    /// Makes each reel symbol under a held clone count as wild for scoring.
    /// RestoreWildTypeInSymbols undoes this before the next spin.
    /// </summary>
    private void SetWildTypeInSymbols()
    {

        for (int x = 0; x < CSlotMachineBase.ReelsCount; x++)
        {
            for (int y = 0; y < CSlotMachineBase.SymbolsCount; y++)
            {
                if (WildCopyList[x,y] != null)
                {
                    m_Symbols[x, y].SetTypeWild();
                }
            }
        }       
    }

    /// <summary>
    /// Must run while WildCopyList still marks the cells, before DeleteRunningWildAnimSymbol clears
    /// them.
    /// </summary>
    public void RestoreWildTypeInSymbols()
    {        
        for (int x = 0; x < CSlotMachineBase.ReelsCount; x++)
        {
            for (int y = 0; y < CSlotMachineBase.SymbolsCount; y++)
            {
                if (WildCopyList[x, y] != null)
                {
                    m_Symbols[x, y].RestoreFromTypeWild();
                }
            }
        }
    }

    /// <summary>
    /// Records a paying clone once, compared by reference, so it is destroyed once at the next
    /// spin. Outside the bonus game no clones exist and nothing is recorded.
    /// </summary>
    private void AddToWildCopyList(CSymbolSlot13 WildSymbol, int ReelIndex, int SymbolIndex)
    {

        if (!m_IsBonusGameActive)
            return;

        bool Flag = false;

        foreach (CSymbolSlot13WithPos Element in WildSymbolsRunAnim)
        {
            if (Element.Symbol == WildSymbol)
            {
                Flag = true;
            }
        }

        if (Flag == false)
        {
            WildSymbolsRunAnim.Add(new CSymbolSlot13WithPos(WildSymbol, ReelIndex, SymbolIndex));
        }
    }

    /// <summary>
    /// In the bonus game, each landed scatter adds one free spin and plays its +1 animation. For
    /// example, 2 scatters with 4 spins left give 6.
    /// </summary>
    private bool CheckScatterSymbol()
    {
        if (!m_IsBonusGameActive)
        {
            return false;
        }

        bool Flag = false;
        for (int x = 0; x < CSlotMachineBase.ReelsCount; x++)
        {
            for (int y = 0; y < CSlotMachineBase.SymbolsCount; y++)
            {
                if (m_Symbols[x, y].Type == ESymbolTypeSlot13.ST_SCATTER)
                {
                    m_BonusSpinCount++;
                    m_BonusGame.SetSpinCountText(m_BonusSpinCount);
                    m_Symbols[x, y].RunAnimScatterPlusOne();
                    Flag = true;
                }
            }
        }

        return Flag;
    }
}
