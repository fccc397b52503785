/*
 * Runs one slot machine scene. It loads saved or tournament state, builds the pay lines and two
 * reel sets (base and bonus), and spins the active set. It collects the stopped symbols into a
 * reel-by-row grid through reel callbacks, then scores every active line plus scatters anywhere on
 * the grid. Won lines are replayed one at a time from Update until the player takes the win or
 * doubles it in the risk game; three or more scatters open free bonus spins at triple pay. Nearly
 * every change to credits, bet, lines, win or bonus counters is persisted at once through
 * SavePlayerStates, so a closed app resumes where it stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// m_Audio is read from this object in Start, so the attribute makes sure that component exists.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineWildAfrica : CSlotMachineBase
{
// Assets properties ///////////////////////////////////////////////////////
    public static Vector2 CellSize = new Vector2(1.4f, 1.29f);
    /// <summary>
    /// Divisor for label stacking: 1.29 / 5 gives a step of 0.258 units between labels on the same
    /// row.
    /// </summary>
    public static int LabelOnSymbol = 5;
    /// <summary>
    /// Sets both the order in which reels start spinning and the side from which pay lines are
    /// read.
    /// </summary>
    public ECheckPayLinesType CheckType;
    public long DefaultCredits = 1000;
    public int DefaultBetIndex = 0;
    public float SpinSpeed = 0.5f;
    public float SpinTime = 2.0f;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;
    /// <summary>
    /// RandMin and RandMax are replaced in Start by the values from UserManager; the integer
    /// Random.Range excludes the upper bound, so the defaults give offsets from -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// Percentage chance that a bonus spin keeps scatters on a reel; on a roll of this value or
    /// more, StartSpin asks the reel for an offset without a scatter.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    public float ReelDelayTime = 0.4f;
    /// <summary>
    /// Seconds a manual spin runs before the stop button is shown, counted in Update.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;
    /// <summary>
    /// Free spins granted when scatters trigger the bonus; a retrigger during the bonus adds this
    /// many to the spins left.
    /// </summary>
    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;
    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1.0f;
// Objects fields //////////////////////////////////////////////////////////
    public CReelWildAfrica[] BaseReel;
    public CReelWildAfrica[] BonusReel;
    public CPayLine PayLineBase;
    public CPayLineConfig PayLinesConfig;
// UI fields ///////////////////////////////////////////////////////////////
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
// Settings fields /////////////////////////////////////////////////////////
    public int[] BetLineConfig;
    public CBonusGameWildAfrica m_BonusGame;
    public CRiskGameWildAfrica m_RiskGame;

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
    public List<AudioClip> Scatters = new List<AudioClip>();
    /// <summary>
    /// The three IconsWon lists are indexed by the line's symbol type, and entry 11 is used for
    /// wild-only wins, so each needs at least twelve clips.
    /// </summary>
    public List<AudioClip> IconsWonShort = new List<AudioClip>();
    public List<AudioClip> IconsWonMiddle = new List<AudioClip>();
    public List<AudioClip> IconsWonLong = new List<AudioClip>();
    public AudioClip IconsWonScatter;
    public AudioClip IconsWonScatterLong;
    public AudioClip RiskWon;
    public AudioClip RiskLost;
    public AudioClip WaitingTakeWon;

    public GameObject BonusBackgroundGroup;
    public CAdsSystem m_AdsSystem;
    public GameObject DebugPanel;
// Runtime fields //////////////////////////////////////////////////////////
   public CTournamentGame m_TournamentGame;
    //- 
    const int ShortWonEffectIconCount = 2;
    const int ExtraWonEffectIconCount = 5;
    const float ButtonDisabledTime = 0.3f;
    const float WonEffectShowSecondTime = 1f;
    const float WonEffectTime = 2f;
    const float ExtraWonEffectTime = 4f;
    const float ScatterEffectTime = 6f;
    /// <summary>
    /// On the first pass through the won lines each line shows for its own time; later passes use
    /// WonEffectShowSecondTime.
    /// </summary>
    bool m_IsWonEffectShowFirstTime = true;
    //- 
    ObscuredLong m_Credits = 0;
    ObscuredInt m_BetLineIndex = 0;
    ObscuredInt m_ActivePayLinesCount = 0;
    ObscuredLong m_WinSum = 0;
    ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Stored as int so it can be persisted; GetBonusIconType casts it back to the enum.
    /// </summary>
    ObscuredInt m_BonusIconType = -1;
    ObscuredInt m_BonusSpinCount = 0;
    /// <summary>
    /// m_Reels points at either m_Reels_Base or m_Reels_Bonus, as chosen by SetCurrentReel.
    /// </summary>
    CReelWildAfrica[] m_Reels;
    CReelWildAfrica[] m_Reels_Base;
    CReelWildAfrica[] m_Reels_Bonus;
    CPayLine[] m_PayLines;
    /// <summary>
    /// Visible symbols by [reel, row], filled by OnSymbolFinished during a spin and read by
    /// CheckPayLines and the effect helpers.
    /// </summary>
    CSymbolWildAfrica[,] m_Symbols;
    /// <summary>
    /// Sum of the symbol counts returned by each reel's StartSpin; OnSymbolStopped counts it down,
    /// and zero means every reel has stopped.
    /// </summary>
    int m_SpinedSymbolsCount;
    /// <summary>
    /// Finished-symbol count per reel in the current spin; a reel is complete when its count
    /// reaches SymbolsCount.
    /// </summary>
    int[] m_SpinedReels;
    /// <summary>
    /// Per-row counters for how many labels have been placed, so later labels on the same row are
    /// pushed further up or down.
    /// </summary>
    int[] m_LeftLabelPositionYOffsets;
    int[] m_RightLabelPositionYOffsets;
    List<CWonLineWildAfrica> m_WonLines;
    int m_WonLinesIndex;
    bool m_IsWonEffectEnabled;
    /// <summary>
    /// Grows in Update up to ButtonDisabledTime and is reset by IsButtonClickEnabled, spacing out
    /// button clicks.
    /// </summary>
    float m_ButtonDisabledTimeout;
    float m_WonEffectTime;
    /// <summary>
    /// Display time of the current won line; Update moves on to the next line when m_WonEffectTime
    /// passes it.
    /// </summary>
    float m_EffectTimeout;
    //- 
    bool m_CanShowStopSpinButton;
    float m_ShowStopSpinButtonTime;
    bool m_IsAutoSpin;
    bool m_WasBonusGamePlaing;
    bool m_IsRiskGameActive;
    int m_ScatterCount;
    /// <summary>
    /// Lets the scatter spin extension in OnSymbolFinished happen only once per spin.
    /// </summary>
    bool m_CanContinueSpin;
    bool m_IsWaitingEnabled;
    /// <summary>
    /// The self-rescheduling coroutine of PlayWaitingEffect, kept so a new waiting loop can stop
    /// the old one.
    /// </summary>
    Coroutine m_WaitingCoroutine;
    float PlayWaitingEffectTime = 2f;
    AudioSource m_Audio;
    AudioSource m_BonusBackAudio;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;
    //- 
    EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;
    public ObscuredBool m_IsTournamentActive = false;
    /// <summary>
    /// Per-line bet used in tournaments in place of BetLineConfig; LoadPlayerStates replaces it
    /// with the tournament's bet.
    /// </summary>
    int m_TournamentBet = 10;

/// <summary>
/// Setup runs at 10 frames per second without vsync; Init raises it to 40 with vsync once it is
/// done.
/// </summary>
private void Start() 
    {
        if (m_AdsSystem != null)
        {
            // Banners are requested before the rest of setup, and only when an ads system is
            // assigned.
            m_AdsSystem.ShowBanners();
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;
        // Each camera is looked up by object name, so the scene must contain objects with these
        // exact names.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;
        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Spin randomness comes from UserManager and replaces the inspector values before any reel
        // is placed.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key is set before LoadPlayerStates so the saved values are read with the same key
        // they were written with.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        // State must be loaded before Init, which reads the bonus, tournament and win fields to
        // decide how the scene resumes.
        LoadPlayerStates();
        Init();
    }

private void Init() 
    {
        // Pay lines come first because SetBaseGameControlsVisible and UpdateBetLineControls go
        // through m_PayLines.
        InitPayLines();
        InitReels();
        InitSymbols();
        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);
        SetBaseGameControlsVisible(!m_IsTournamentActive);


        //-  После входа d игру проверка, была ли закрыта бонусная игра
        if (m_IsBonusGameActive)
        {
            // A saved bonus with spins left is resumed at once; this StartSpin runs before
            // m_WonLines is created below, which is why HideAllWonEffects checks it for null.
            if (m_BonusSpinCount > 0)
            {
                m_BonusGame.LoadGame();
                StartSpin();

            }
            else
            {
                // A bonus saved with no spins left is dropped and the base reels are shown.
                m_IsBonusGameActive = false;
                SetCurrentReel(false);
            }
        }

        if (m_IsTournamentActive)
        {
            m_TournamentGame.StartGame();
        }

        //-  после входа d игру проверка, остались ли сохранённые выигрыши после закрытия/сворачивания
        if (!m_IsBonusGameActive && 0 < m_WinSum)
        {
            // A win that was never taken or lost is credited on the next launch, except during a
            // bonus, where it stays as the bonus total.
            m_Credits += m_WinSum;
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
        }

        WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
        CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
        BetText.text = UserManager.Instance.FormatBet(GetBet() * m_ActivePayLinesCount);
        BetLineText.text = UserManager.Instance.FormatBet(GetBet());
        UpdateBetLineControls();

        // The list exists before any spin result can arrive, since results come only through later
        // reel callbacks.
        m_WonLines = new List<CWonLineWildAfrica>();

        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    /// <summary>
    /// Drives three timers: the click debounce, the delayed stop-spin button, and the cycling of
    /// won-line effects.
    /// </summary>
    private void Update()
    {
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

        if (!m_IsWonEffectEnabled)
        {
            return;
        }

        m_WonEffectTime += Time.deltaTime;

        // When the current line has shown long enough, HideWonEffect moves to the next line or
        // ends the cycle.
        if (m_WonEffectTime > m_EffectTimeout)
        {
            HideWonEffect();
        }
    }

/// <summary>
/// Pays for the spin, then starts every reel with a staggered delay. The reels report back through
/// OnSymbolFinished and OnSymbolStopped.
/// </summary>
public void StartSpin()
    {
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // A bonus spin uses up a free spin, a tournament spin is counted by the tournament, and a
        // normal spin takes bet times lines from credits, for example 5 × 20 = 100.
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

        SpinButton.interactable = false;

        // The stop and auto buttons are offered only on manual spins outside the bonus.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;

        for (int i = 0, Count = m_Reels.Length; i < Count; i++)
        {
            // i is the launch order; for right-to-left checking the last reel starts first, so
            // reels start from the side where lines are read.
            int ReelIndex = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? i : (Count - 1 - i);
            int SpinOffset = Random.Range(RandMin, RandMax);

            // In the bonus, a roll of ChanceGetScatterInBonusGame or more (out of 100) asks the
            // reel for an offset that lands no scatter.
            if (m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
            {
                SpinOffset = m_Reels[ReelIndex].GetSpinOffsetWithoutScatter(SpinOffset);
            }

            // Delays grow with launch order, for example 0, 0.4, 0.8, 1.2 and 1.6 seconds for five
            // reels.
            m_SpinedSymbolsCount += m_Reels[ReelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, SpinOffset);
            m_SpinedReels[i] = 0;
        }
        UpdateBetLineControls();

        // Saving right after the bet is taken keeps a restart from giving the stake back.
        SavePlayerStates();

        if (!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Stops every reel early and cancels any pending scatter extension for this spin.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;

        foreach (CReelWildAfrica Reel in m_Reels)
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
    /// In a tournament the bet is fixed at m_TournamentBet and the index is ignored.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if (!m_IsTournamentActive)
        {
            return BetLineConfig[BetIndex];
        }

        return m_TournamentBet;
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    public void SetBonusIconType(ESymbolTypeWildAfrica _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeWildAfrica GetBonusIconType()
    {
        return (ESymbolTypeWildAfrica)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    /// <summary>
    /// Both reel sets get the same indices 0 to ReelsCount - 1 and start at a random position, and
    /// each is parented to this object.
    /// </summary>
    private void InitReels()
    {
        m_Reels_Base = new CReelWildAfrica[ReelsCount];
        m_Reels_Bonus = new CReelWildAfrica[ReelsCount];
        m_SpinedReels = new int[ReelsCount];

        for (int i = 0; i < ReelsCount; i++)
        {
            CReelWildAfrica Reel = BaseReel[i];
            Reel.Init(this, i);
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Base[i] = Reel;
        }

        for (int i = 0; i < ReelsCount; i++)
        {
            CReelWildAfrica Reel = BonusReel[i];
            Reel.Init(this, i);
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Bonus[i] = Reel;
        }

        // Only one set is shown; the other set's symbols are deactivated.
        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Switches which reel set StartSpin, StopSpin and OnSymbolFinished act on, and shows only that
    /// set's symbols.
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

    private void SetVisibleStatusReel(CReelWildAfrica[] ReelList, bool IsVisible)
    {
        foreach (CReelWildAfrica Reel in ReelList)
        {
            foreach (CSymbolWildAfrica Symbol in Reel.m_Symbols)
            {
                Symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    /// <summary>
    /// Resets the label stacking counters and creates one pay line object per configured line, each
    /// parented to this object.
    /// </summary>
    private void InitPayLines()
    {
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];

        for (int i = 0; i < SymbolsCount; i++)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int LinesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[LinesCount];

        for (int i = 0; i < LinesCount; i++)
        {
            CPayLine PayLine = Instantiate<CPayLine>(PayLineBase);
            PayLine.Init(this, i, LinesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            PayLine.GetComponent<Transform>().SetParent(transform);
            m_PayLines[i] = PayLine;
        }
    }

    /// <summary>
    /// Builds a one-off line through the scatter positions; CheckPayLines destroys it on the next
    /// evaluation because it is not in m_PayLines.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine PayLine = Instantiate<CPayLine>(PayLineBase);
        PayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        PayLine.GetComponent<Transform>().SetParent(transform);
        return PayLine;
    }

    private void InitSymbols()
    {
        m_Symbols = new CSymbolWildAfrica[ReelsCount, SymbolsCount];
    }

/// <summary>
/// Called by a reel for each symbol that lands. Rows outside 0 to SymbolsCount - 1 are ignored, so
/// only visible cells fill the grid and count toward a reel's completion.
/// </summary>
public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolWildAfrica _Symbol)
    {
        if (!(_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount))
        {
            m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
            m_SpinedReels[_ReelIndex]++;

            if (_Symbol.GetSymbolType() == ESymbolTypeWildAfrica.ST_SCATTER)
            {
                m_ScatterCount++;
            }

            var ReelCount = m_Reels.Length;

            // Runs once per reel, when its last visible row has landed.
            if (m_SpinedReels[_ReelIndex] == SymbolsCount)
            {
                var IsContainScatter = false;

                for (int i = 0; i < SymbolsCount; i++)
                {
                    if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeWildAfrica.ST_SCATTER)
                    {
                        IsContainScatter = true;
                        break;
                    }
                }

                // Uses the scatter sound only if this reel holds a scatter and the reels still to
                // stop could bring the total to 3; for example, 1 scatter with reel 1 of 5 done
                // gives 1 + 3 = 4, so Scatters[0] plays.
                var IsBonusGame = IsContainScatter && !((m_ScatterCount + ReelCount - _ReelIndex - 1) < 3);
                var Audio = IsBonusGame ? Scatters[m_ScatterCount - 1] : ReelStop;

                m_Audio.PlayOneShot(Audio);

                // Once two scatters are down, every reel after this one gets a longer, faster spin
                // to build suspense; the spin sound switches after the current clip ends.
                if (m_CanContinueSpin && (2 <= m_ScatterCount) && (_ReelIndex < ReelCount - 1))
                {
                        StartCoroutine(DelayAction(Audio.length, 
                            () =>
                            {
                                m_Audio.Stop();
                                m_Audio.PlayOneShot(ReelSpinBonus);
                            }
                        ));

                    var SpinTime = ScatterSpinTime;

                    for (int ReelIndex = _ReelIndex; ReelIndex < ReelCount - 1; ReelIndex++)
                    {
                        // Each later reel spins half a ScatterSpinTime longer than the one before,
                        // for example 1.5, 2.25 and 3.0 seconds.
                        m_Reels[ReelIndex + 1].ContinueSpin(SpinTime, ScatterSpinSpeed);
                        SpinTime += ScatterSpinTime / 2f;
                    }

                    m_CanContinueSpin = false;
                }
            }
        }
    }

/// <summary>
/// Each stopped symbol lowers the count; the last one triggers scoring after the reel stop clip has
/// had time to play.
/// </summary>
public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolWildAfrica _Symbol)
    {
        m_SpinedSymbolsCount--;

        if (m_SpinedSymbolsCount > 0)
        {
            return;
        }
        m_Audio.Stop();
        StartCoroutine(DelayAction(ReelStop.length, 
            () => 
            {
                CheckPayLines();
                StopSpinButton.gameObject.SetActive(false);
                m_CanShowStopSpinButton = false;
            }
        ));
    }

    /// <summary>
    /// Called when the bonus panel closes. The bonus flag follows the finished state and is saved
    /// before branching.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        var IsBonusGameActive = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;

        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_IsAutoSpin = false;

        // When the bonus ends, a video ad is allowed on the next take or close, the bonus icon is
        // cleared, and the take/risk prompt starts.
        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeWildAfrica.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (IsBonusGameActive)
        {
            float DeltaTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(DeltaTime, () => {
            StartSpin();
            }));
        }
        else
        {
            StartSpin();
        }
    }

/// <summary>
/// Blocks take and risk while a risk card is being resolved.
/// </summary>
public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    public void OnRiskGameFinished(ERiskResult _Result)
    {
        RiskButton.interactable = true;

        // A lost risk wipes the win and leaves only the close button.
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

            // A dead heat keeps the win unchanged but re-enables take and risk.
            if (_Result == ERiskResult.RR_DeadHeat)
            {
                return;
            }

            // A won risk doubles the pending win, for example 150 becomes 300.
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

/// <summary>
/// The exit methods wait ExitTimeout so the close sound can play, shut down ads if present, and
/// then load the target scene.
/// </summary>
public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, 
            () =>
            {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }
            SceneManager.LoadScene("Lobby");
            }
        ));
    }

    public override void ExitToFreeCredits()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, 
            () =>
            {
            if (m_AdsSystem != null)
                {
                    m_AdsSystem.Shutdown();
                }
            // Records this scene's name so the free credits scene can return here.
            UserManager.Instance.SetPreviorsScene("Slot1");
            SceneManager.LoadScene("FreeCredits");
            }
        ));
    }

    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, 
            () =>
            {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }
            SceneManager.LoadScene("TournamentsMenu");
            }
        ));
    }

    /// <summary>
    /// The increment and decrement methods rely on the setters for range checks, so a step past
    /// either end does nothing.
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
/// Grants 3 bonus spins and opens the bonus panel. As in HideWonEffect, the panel gets the flag
/// value from before the bonus starts, and the flag is set afterwards.
/// </summary>
public void OnCheatBonusButtonClick()
    {
        m_BonusSpinCount = 3;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

        if (m_IsTournamentActive && !m_IsBonusGameActive)
        {
            m_TournamentGame.SetUIVisible(false, true);
        }

        m_IsBonusGameActive = true;
    }

    /// <summary>
    /// Toggles the debug panel's visibility.
    /// </summary>
    public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);

    }

    /// <summary>
    /// Won effects are stopped before the pay table opens so the two do not overlap.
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
    /// StartSpin shows the auto button only during a manual spin, and CheckPayLines hides it once
    /// results arrive, so auto mode is switched on mid-spin and the next spin is chained from that
    /// spin's result.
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

    public void OnStopAutoButtonClick()
    {
        if (!IsButtonClickEnabled())
        {
            return;
        }

        m_IsAutoSpin = false;

        // Auto mode skipped the take, risk and spin buttons while effects played, so stopping it
        // during effects brings them back.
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
    /// An open risk game is closed first, then the waiting animation stops and the pending win is
    /// moved into credits.
    /// </summary>
    public void OnTakeButtonClick()
    {
        if (!IsButtonClickEnabled())
        {
            return;
        }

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
    /// Enters the risk game, stopping the waiting animation and the won effects; unlike most
    /// buttons, it is not debounced.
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

    public void OnCloseRiskButtonClick()
    {
        m_ButtonsAudio.PlayOneShot(InfoClose);
        m_IsRiskGameActive = false;
        m_RiskGame.HidePanel();

        // Both buttons are hidden but made interactable again, ready for the next win.
        RiskButton.gameObject.SetActive(false);
        RiskButton.interactable = true;
        CloseRiskButton.gameObject.SetActive(false);

        TakeButton.gameObject.SetActive(false);
        TakeButton.interactable = true;

        TryShowVideoAds();
    }

    /// <summary>
    /// Adds the pending win to credits. Sound, display, tournament score and save happen only when
    /// there was a win, and credits and tournament state are checked afterwards either way.
    /// </summary>
    private void TakeWin()
    {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_Credits += m_WinSum;

        if (0 < m_WinSum && 0 < m_Credits)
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
/// Lowers the bet and then the line count until bet times lines fits credits plus the pending win.
/// For example, with 40 available, bets [1, 2, 5], index 2 and 20 lines, 100 fails and 40 fits, so
/// the index drops to 1 and 20 lines stay.
/// </summary>
private bool CheckCredits()
    {
        if (m_IsTournamentActive)
        {
            return true;
        }

        bool HasCredits = false;
        var MaxCredits = m_Credits + m_WinSum;

        // If no bet index fits, the index is left as it was and the line loop below tries fewer
        // lines.
        for (int BetLineIndex = m_BetLineIndex; BetLineIndex >= 0; BetLineIndex--)
        {
            if (GetBetByIndex(BetLineIndex) * m_ActivePayLinesCount <= MaxCredits)
            {
                m_BetLineIndex = BetLineIndex;
                break;
            }
        }

        for (int LinesCount = m_ActivePayLinesCount; LinesCount >= 1; LinesCount--)
        {
            if (GetBet() * LinesCount <= MaxCredits)
            {
                m_ActivePayLinesCount = LinesCount;
                HasCredits = true;
                break;
            }
        }

        UpdateBetLineControls();

        // When not even one line fits, credits are refilled to 1000 and a video ad is shown, and
        // the check runs again with the new balance.
        if (!HasCredits)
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
/// Disables every control and shows either the normal game over menu or the tournament result with
/// its score.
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
/// Debounced and limited to 1 through the number of pay lines; the old lines are hidden before the
/// new count is shown, and the lines are drawn differently while the info menu is open.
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
/// Accepts only indices inside BetLineConfig; the change updates the labels, the pay table and the
/// saved state.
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
    /// Refreshes the bet labels and enables the bet and line buttons only when the machine is idle
    /// and the larger stake fits current credits. For example, with 100 credits, a bet of 5 and 19
    /// lines, 5 × 20 = 100 fits, so lines can go up.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = UserManager.Instance.FormatBet(GetBet()*m_ActivePayLinesCount);
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = UserManager.Instance.FormatBet(GetBet());

        bool CanIncLines = m_ActivePayLinesCount < m_PayLines.Length && !(GetBet() * (m_ActivePayLinesCount + 1) > m_Credits);
        bool CanIncBet = m_BetLineIndex < BetLineConfig.Length - 1 && !(GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount > m_Credits);
        bool IsMenuButtonActive = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;
        IncLinesButton.interactable = IsMenuButtonActive && CanIncLines;
        IncBetLineButton.interactable = IsMenuButtonActive && CanIncBet;
        DecLinesButton.interactable = IsMenuButtonActive && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = IsMenuButtonActive && m_BetLineIndex > 0;

        // Lines past the active count are hidden.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
        {
            m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// Tournaments hide the base bet, line and credit controls and every pay line.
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
    /// The pay table is refreshed only while the info menu is active.
    /// </summary>
    private void TryUpdateMenuInfo()
    {
        if (!m_MenuInfo.isActiveAndEnabled)
        {
            return;
        }

        m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
    }

/// <summary>
/// Centres the grid on this object using integer halves; with 5 reels and 3 rows, coordinate (0,0)
/// maps to ((0 - 2) × 1.4, (0 - 1) × 1.29) = (-2.8, -1.29).
/// </summary>
public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

/// <summary>
/// Each call for a row takes the next slot, alternating below and above the row: calls 0 to 4 give
/// 0, -1, +1, -2, +2 steps of CellSize.y / 5. The counters are zeroed only in InitPayLines.
/// </summary>
public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float YOffset = CellSize.y / LabelOnSymbol;
        int LabelOffsetCount = m_LeftLabelPositionYOffsets[_SymbolIndex]++;

        if (LabelOffsetCount % 2 != 0)
        {
            LabelOffsetCount = -LabelOffsetCount - 1;
        }

        // LabelOffsetCount / 2 is integer division, done before scaling, which is what turns -2
        // into -1 and 1 into 0.
        return LabelOffsetCount / 2 * YOffset;
    }

public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float YOffset = CellSize.y / LabelOnSymbol;
        int LabelOffsetCount = m_RightLabelPositionYOffsets[_SymbolIndex]++;

        if (LabelOffsetCount % 2 != 0)
        {
            LabelOffsetCount = LabelOffsetCount * -1 - 1;
        }

        return LabelOffsetCount / 2 * YOffset;
    }

/// <summary>
/// Scores the grid: each active line is read as a run from its start side, and then scatters
/// anywhere on the grid are scored. Wins are added to m_WinSum, and the method then decides between
/// showing effects, the next bonus spin and the next auto spin.
/// </summary>
private void CheckPayLines()
    {
        // Every line and scatter win is tripled during the bonus.
        long BonusGameMulti = IsBonusGameActive() ? 3 : 1;
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        // Lines created by CreateScatterLine in the last evaluation are destroyed; shared pay
        // lines are kept.
        foreach (var WonLine in m_WonLines)
            if (System.Array.IndexOf(m_PayLines, WonLine.m_PayLine) < 0)
                Destroy(WonLine.m_PayLine.gameObject);
        m_WonLines.Clear();

        for (int PlineIndex = 0; PlineIndex < m_ActivePayLinesCount; PlineIndex++)
        {
            //- variables reset per pline
            List<int> IconsLeftIndex = new List<int>();
            List<CSymbolWildAfrica> IconsLeft = new List<CSymbolWildAfrica>();
            List<int> IconsLeftWildsIndex = new List<int>();
            List<CSymbolWildAfrica> IconsLeftWilds = new List<CSymbolWildAfrica>();
            Vector2[] LineCells = PayLinesConfig.GetLineCells(PlineIndex);

            int Start = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? 0 : LineCells.Length - 1;
            bool HasWildSymbols = false;
            CSymbolWildAfrica FirstSymbol = m_Symbols[(int)LineCells[Start].x, (int)LineCells[Start].y];
            ESymbolTypeWildAfrica PrevType = FirstSymbol.GetSymbolType();
            //- 
            ESymbolTypeWildAfrica LineType = PrevType == ESymbolTypeWildAfrica.ST_WILD ? ESymbolTypeWildAfrica.ST_INVALID : PrevType;
            bool ContainsNotWild = false;
            IconsLeftIndex.Add(Start);
            IconsLeft.Add(FirstSymbol);

            if (FirstSymbol.GetSymbolType() != ESymbolTypeWildAfrica.ST_WILD)
            {
                ContainsNotWild = true;
            }

            if (PrevType == ESymbolTypeWildAfrica.ST_WILD)
            {
                IconsLeftWildsIndex.Add(Start);
                IconsLeftWilds.Add(FirstSymbol);
                HasWildSymbols = true;
            }

            bool CheckRightWildFlow = false;
            ESymbolTypeWildAfrica LastType = ESymbolTypeWildAfrica.ST_WILD;

            // The run stops at a scatter, at a symbol that differs from the line type and is not
            // wild, or at once if the first symbol was a scatter.
            for (int i = 1; i < LineCells.Length; i++)
            {
                int Index = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? i : (Start - i);
                var Symbol = m_Symbols[(int)LineCells[Index].x, (int)LineCells[Index].y];
                ESymbolTypeWildAfrica CurrentType = Symbol.GetSymbolType();

                if (CurrentType == ESymbolTypeWildAfrica.ST_SCATTER || LineType == ESymbolTypeWildAfrica.ST_SCATTER)
                {
                    break;
                }

                if (LineType != ESymbolTypeWildAfrica.ST_INVALID && LineType != CurrentType && CurrentType != ESymbolTypeWildAfrica.ST_WILD)
                {
                    break;
                }

                if (CurrentType != ESymbolTypeWildAfrica.ST_WILD)
                {
                    LineType = CurrentType;
                    // FirstSymbol ends up as the last non-wild symbol in the run, and its cost
                    // table and minimum size are used for scoring.
                    FirstSymbol = Symbol;
                }
                else
                {
                    HasWildSymbols = true;
                }

                IconsLeftIndex.Add(Index);
                IconsLeft.Add(Symbol);

                if (CurrentType != ESymbolTypeWildAfrica.ST_WILD)
                {
                    ContainsNotWild = true;
                }

                // Collects wilds that follow another wild; the check below keeps them only if they
                // form a run from the line's first cell.
                if ((PrevType == ESymbolTypeWildAfrica.ST_WILD) && (CurrentType == ESymbolTypeWildAfrica.ST_WILD) && !CheckRightWildFlow)
                {
                    IconsLeftWildsIndex.Add(Index);
                    IconsLeftWilds.Add(Symbol);
                }
                LastType = CurrentType;
                PrevType = CurrentType;
            }

            // Any index out of place clears the wild run; for W, A, W, W the indices are [0, 3], 3
            // is not 1, so no wild-only win is considered.
            for (int i = 0; i < IconsLeftWildsIndex.Count; i++)
            {
                if (IconsLeftWildsIndex[i] != (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? i : (Start - i)))
                {
                    IconsLeftWildsIndex.Clear();
                    IconsLeftWilds.Clear();
                }
            }

            int IconsCount = IconsLeftIndex.Count;
            int MinSize = FirstSymbol.GetMinSize();
            int WildsCount = IconsLeftWildsIndex.Count;
            int WildMinSize = GetReelsCount();

            if (WildsCount != 0)
            {
                WildMinSize = IconsLeftWilds[0].GetMinSize();
            }

            // A line pays if either the whole run reaches FirstSymbol's minimum size or the
            // leading wilds reach the wild minimum; without wilds that minimum is the reel count,
            // which a count of zero never reaches.
            if (IconsCount < MinSize && WildsCount < WildMinSize)
            {
                continue;
            }

            // Wilds that stand in for other symbols double the pay, but a run made only of wilds
            // pays single.
            long Multi = HasWildSymbols ? 2 : 1;

            if (!ContainsNotWild)
            {
                Multi = 1;
            }
                
            // For example, a 3-icon run paying 20, a bet of 2 and one wild in the base game gives
            // 20 × 2 × 2 × 1 = 80.
            long Cost = (long)FirstSymbol.GetCost(IconsCount) * GetBet() * Multi * BonusGameMulti;
            long CostWilds = 0;

            if (WildsCount != 0)
            {
                CostWilds = (long)IconsLeftWilds[0].GetCost(WildsCount) * GetBet() * BonusGameMulti;
            }

            // The higher of the mixed-run pay and the leading-wild pay is awarded, and a tie goes
            // to the mixed run.
            if (Cost >= CostWilds)
            {
                float ShowTime = WonEffectTime;
                EWonType WonType = EWonType.WT_BASE;
                AudioClip WonSound = IconsWonScatter;

                // A line type with a negative value, such as an all-wild run, keeps the scatter
                // clips.
                if (LineType >= 0)
                {
                    WonSound = IconsWonShort[(int)LineType];
                }

                if (IconsCount > ShortWonEffectIconCount && IconsCount < ExtraWonEffectIconCount)
                {
                    ShowTime = WonEffectTime;
                    WonType = EWonType.WT_BASE;

                    if (LineType >= 0)
                    {
                        WonSound = IconsWonMiddle[(int)LineType];
                    }
                    else
                    {
                        WonSound = IconsWonScatter;
                    }
                }
                else if (IconsCount >= ExtraWonEffectIconCount)
                {
                    ShowTime = ExtraWonEffectTime;
                    WonType = EWonType.WT_EXTRA;

                    if (LineType >= 0)
                    {
                        WonSound = IconsWonLong[(int)LineType];
                    }
                    else
                    {
                        WonSound = IconsWonScatterLong;
                    }
                }

                // Greys the whole grid only before the first win is recorded, so later wins keep
                // that state.
                SetGreyscaleIconMode();
                foreach (var Icon in IconsLeft)
                {
                    Icon.ShowWonEffect(WonType);
                }

                m_WonLines.Add(new CWonLineWildAfrica(Cost, m_PayLines[PlineIndex], IconsLeftIndex, IconsLeft, ShowTime, WonType
                        , m_Audio, WonSound
                    ));
                m_WinSum += Cost;
            }
            else
            {
                SetGreyscaleIconMode();

                // Wild-only wins use entry 11 of the clip lists, chosen by the same 3 and 5 icon
                // thresholds.
                AudioClip WonSound = IconsWonShort[11];
                if (WildsCount > ShortWonEffectIconCount && WildsCount < ExtraWonEffectIconCount)
                {
                    WonSound = IconsWonMiddle[11];
                }
                else if (WildsCount >= ExtraWonEffectIconCount)
                {
                    WonSound = IconsWonLong[11];
                }

                foreach (CSymbolWildAfrica Icon in IconsLeftWilds)
                {
                    Icon.ShowWonEffect(EWonType.WT_BASE);
                }

                m_WonLines.Add(new CWonLineWildAfrica(CostWilds, m_PayLines[PlineIndex], IconsLeftWildsIndex
                    , IconsLeftWilds, WonEffectTime, EWonType.WT_BASE, m_Audio, WonSound
                    ));
                m_WinSum += CostWilds;
            }
        }

        List<Vector2> ScatterLinesCoords = new List<Vector2>();
        List<int> ScatterLinesIndex = new List<int>();
        List<CSymbolWildAfrica> ScatterLinesSymbols = new List<CSymbolWildAfrica>();
        int ScatterSizeCount = 0;

        // Scatters pay anywhere on the grid, in reel then row order, whether or not they lie on a
        // line.
        for (int ReelIndex = 0; ReelIndex < ReelsCount; ReelIndex++)
        {
            for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; SymbolIndex++)
            {
                var Symbol = m_Symbols[ReelIndex, SymbolIndex];

                if (Symbol.GetSymbolType() != ESymbolTypeWildAfrica.ST_SCATTER)
                {
                    continue;
                }

                ScatterLinesCoords.Add(new Vector2(ReelIndex, SymbolIndex));
                ScatterLinesSymbols.Add(Symbol);
                ScatterLinesIndex.Add(ScatterSizeCount++);
            }
        }

        if (ScatterLinesSymbols.Count > 0 && ScatterLinesSymbols[0].GetMinSize() <= ScatterSizeCount)
        {
            SetGreyscaleIconMode();

            CPayLine ScatterPayLine = CreateScatterLine(ScatterLinesCoords);
            // Scatter pay scales with the whole stake: cost 5, bet 2 and 20 lines give 5 × 2 × 20
            // = 200.
            long Cost = (long)ScatterLinesSymbols[0].GetCost(ScatterSizeCount) * GetBet() * m_ActivePayLinesCount *BonusGameMulti;
            AudioClip WonSound = ScatterSizeCount >= 3 ? IconsWonScatterLong : IconsWonScatter;

            // Three or more scatters make a scatter-type win that opens the bonus when its effect
            // ends, so take and risk stay locked.
            if (ScatterSizeCount >= 3)
            {
                m_WonLines.Add(new CWonLineWildAfrica(Cost, ScatterPayLine, ScatterLinesIndex, ScatterLinesSymbols
                    , ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, WonSound
                    ));
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(new CWonLineWildAfrica(Cost, ScatterPayLine, ScatterLinesIndex, ScatterLinesSymbols
                    , ScatterEffectTime, EWonType.WT_BASE, m_Audio, WonSound
                    ));

                foreach (CSymbolWildAfrica ScatterLinesSymbol in ScatterLinesSymbols)
                {   
                    ScatterLinesSymbol.ShowWonEffect(EWonType.WT_BASE);
                }
            }

            m_WinSum += Cost;
        }

        WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // In normal play the bet is lowered if the balance has dropped too low before the next
        // spin.
        if (!m_IsTournamentActive && !CheckCredits())
        {
            return;
        }
        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }
        // The tournament end check runs only when nothing was won, so a win is shown before any
        // game over.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
        {
            return;
        }
        if (!m_IsAutoSpin)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }
        // Manual wins get take and risk buttons; auto spins skip them and let HideWonEffect take
        // the win.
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
            float DeltaTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(DeltaTime, 
                () =>
                {
                    OnBonusEffectFinished();
                }
            ));
        }
        else if (m_IsAutoSpin)
        {
            // In auto mode with no win, any pending sum is taken and the next spin starts after
            // AutoSpinTimeout.
            TakeWin();
            StartCoroutine(DelayAction(AutoSpinTimeout, 
                () => {
                StartSpin();
                }
            ));
        }
    }

/// <summary>
/// Greys every landed symbol once per evaluation, and only in grayscale mode.
/// </summary>
private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
        {
            return;
        }

        CSymbolWildAfrica Symbol;

        int ReelInd;
        int ReelCount = m_Symbols.GetLength(0);
        int SymbolInd;
        int SymbInCount = m_Symbols.GetLength(1);

        for (ReelInd = 0; ReelInd < ReelCount; ReelInd++)
        {
            for (SymbolInd = 0; SymbolInd < SymbInCount; SymbolInd++)
            {
                Symbol = m_Symbols[ReelInd, SymbolInd];

                if (Symbol != null)
                {
                    Symbol.SetGrayScaleMode();
                }
            }
        }
    }

/// <summary>
/// Restarts the cycle from the first won line and pauses the bonus music while the wins play.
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
/// Stops sound and resets every pay line, symbol and won line to its normal look; empty grid cells
/// are skipped because the grid is empty until the first spin lands.
/// </summary>
private void HideAllWonEffects()
    {
        if (m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }

        foreach (CPayLine PayLine in m_PayLines)
        {
            PayLine.HideOutLines();
            PayLine.SetLabelBaseColor();
        }
        CSymbolWildAfrica Symbol;
        int ReelInd;
        int ReelCount = m_Symbols.GetLength(0);
        int SymbolInd;
        int SymbInCount = m_Symbols.GetLength(1);

        for (ReelInd = 0; ReelInd < ReelCount; ReelInd++)
        {
            for (SymbolInd = 0; SymbolInd < SymbInCount; SymbolInd++)
            {
                Symbol = m_Symbols[ReelInd, SymbolInd];

                if (Symbol != null)
                {
                    Symbol.SetBaseColor();
                    Symbol.HideWonEffect();
                }
            }
        }

        if (m_WonLines != null)
        {
            foreach (var WonLine in m_WonLines)
            {
                WonLine.HideWonEffect(false);
            }
        }
    }

/// <summary>
/// Darkens everything, then highlights the current won line, using its own show time on the first
/// pass and one second on later passes.
/// </summary>
private void ShowWonEffect()
    {
        SetDarkColor();
        CWonLineWildAfrica WonLine = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? WonLine.GetShowTime() : WonEffectShowSecondTime;

        // A scatter win clears the effects on individual symbols first, so only the scatter
        // highlight shows.
        if (WonLine.IsScatter())
        {
            foreach (CSymbolWildAfrica Symbol in m_Symbols)
            {
                Symbol.HideWonEffect();
            }
        }

        WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

/// <summary>
/// Ends the current line's effect and moves to the next; after the last line it decides what comes
/// next.
/// </summary>
private void HideWonEffect()
    {
        m_WonEffectTime = 0;
        // The scatter line is appended after all pay lines, so when the cycle ends this flag comes
        // from the last win in the list.
        bool IsScatter = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;

        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
        }
        else
        {
            m_IsWonEffectEnabled = false;
            var IsShowAllEffects = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;

            foreach (CPayLine Pline in m_PayLines)
            {
                Pline.HideOutLines();
                Pline.SetLabelBaseColor();
            }

            if (m_IsBonusGameActive)
            {
                m_BonusBackAudio.Play();
            }

            // Starts the bonus with BonusSpinCount spins, or adds that many when already in the
            // bonus; the tournament UI is hidden only on first entry.
            if (IsScatter)
            {
                SetDarkColor();
                if (!m_IsBonusGameActive)
                {
                    m_BonusSpinCount = BonusSpinCount;
                }
                else
                {
                    m_BonusSpinCount += BonusSpinCount;
                }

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
                float DeltaTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(DeltaTime, 
                    () => {
                    OnBonusEffectFinished();
                    }
                ));
            }
            else if (m_IsAutoSpin)
            {
                // TakeWin can end auto mode through a tournament game over, so the flag is checked
                // again before the next spin is scheduled.
                TakeWin();

                if (!m_IsAutoSpin)
                {
                    return;
                }

                StartCoroutine(DelayAction(AutoSpinTimeout, 
                    () =>
                    {
                    StartSpin();
                    }
                ));
            }
            else
            {
                // Manual play loops the effects at the shorter time, and the take/risk prompt
                // starts only after the first full pass.
                ShowAllWonEffects();
                if (IsShowAllEffects)
                {
                    PlayWaitingTakeWon();
                }
            }
        }
    }

    /// <summary>
    /// Darkens symbols only in grayscale mode, but darkens the labels of every pay line in every
    /// mode.
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            CSymbolWildAfrica Symbol;
            int ReelInd;
            int ReelCount = m_Symbols.GetLength(0);
            int SymbolInd;
            int SymbInCount = m_Symbols.GetLength(1);

            for (ReelInd = 0; ReelInd < ReelCount; ReelInd++)
            {
                for (SymbolInd = 0; SymbolInd < SymbInCount; SymbolInd++)
                {
                    Symbol = m_Symbols[ReelInd, SymbolInd];
                    Symbol.SetDarkColor();
                }
            }
        }

        foreach (CPayLine Pline in m_PayLines)
        {
            Pline.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Opens the bonus panel in its finished state and offers take and risk for the bonus total,
    /// with auto mode off.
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

/// <summary>
/// Runs the callback after the delay as a coroutine on this object, so it does not run if the
/// object is destroyed first.
/// </summary>
private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Saves state and returns a zero delay, so callers continue on the next frame.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        SavePlayerStates();
        return 0;
    }

    /// <summary>
    /// Ends the bonus when no free spins remain, and otherwise starts the next one.
    /// </summary>
    private void OnBonusEffectFinished()
    {
        if (m_BonusSpinCount <= 0)
        {
            FinishBonusGame();
            return;
        }

        StartSpin();
    }

    /// <summary>
    /// Enables take and risk and stops any earlier waiting loop, so only one loop alternates the
    /// sprites.
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        if (m_WaitingCoroutine != null) StopCoroutine(m_WaitingCoroutine);
        PlayWaitingEffect();
    }

    /// <summary>
    /// Alternates the take and risk sprites in 4 steps over 2 seconds, at 0, 0.5, 1.0 and 1.5 s,
    /// with take lit on even steps, and repeats until m_IsWaitingEnabled is cleared.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if (!m_IsWaitingEnabled)
        {
            return;
        }
        //-
        float DeltaTime = 0;
        int WaitingCount = 4;
        for (int i = 0; i < WaitingCount; i++)
        {
            DeltaTime = PlayWaitingEffectTime / WaitingCount * i;
            bool IsTakeEnabled = i % 2 == 0;
            StartCoroutine(DelayAction(DeltaTime, 
                () => {
                SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
                }
            ));
        }

        m_Audio.PlayOneShot(WaitingTakeWon);
        m_WaitingCoroutine = StartCoroutine(DelayAction(PlayWaitingEffectTime, 
            () => {
            PlayWaitingEffect();
            }
        ));
    }

    private void StopWaitingEfect()
    {
        // The sprites are reset before the flag is cleared, because SetTakeRiskButtonSprite does
        // nothing once waiting is off.
        SetTakeRiskButtonSprite(true, true);
        m_IsWaitingEnabled = false;
    }

    /// <summary>
    /// Does nothing when waiting is off, so leftover step coroutines cannot change the sprites
    /// after the prompt ends.
    /// </summary>
    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if (!m_IsWaitingEnabled)
        {
            return;
        }

        TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
        RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
    }

/// <summary>
/// Normal play stores bonus state through ObscuredPrefs and the stake, win and credits through
/// UserManager; in tournaments everything goes to the tournament game.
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
    /// The saved tournament flag decides whether normal keys or the current tournament supply the
    /// state. In both modes the line count starts at MaxLines, and missing keys fall back to the
    /// defaults.
    /// </summary>
    private void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if (!m_IsTournamentActive)
        {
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
            var Tournament = UserManager.Instance.GetCurrentTournament();
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = Tournament.m_Bet;
            m_WinSum = Tournament.m_WinSum;
            m_IsBonusGameActive = Tournament.m_IsBonusGameActive;
            m_BonusIconType = Tournament.m_BonusIconType;
            m_BonusSpinCount = Tournament.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(Tournament.m_ID, Tournament.m_Score, Tournament.m_SpinCount, Tournament.m_TimeLeft);
        }
    }

    /// <summary>
    /// Shows at most one video after a finished bonus, since the flag is cleared before the ad
    /// call.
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
    /// Lets at most one click through every ButtonDisabledTime seconds; a click that passes resets
    /// the timer.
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
    /// Both tournament helpers do nothing outside a tournament.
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
    /// Ends a tournament that cannot continue, but never during its bonus; auto mode is cleared
    /// first so no further spin is scheduled.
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
    /// When time runs out while wins are showing, reels are spinning or the bonus is running, the
    /// check is left to the later CheckPayLines, TakeWin or OnRiskGameHided calls.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if ((m_WonLinesIndex < m_WonLines.Count) || m_SpinedSymbolsCount > 0 || m_IsBonusGameActive) return;
        CheckTournamentsGame();
    }

}
