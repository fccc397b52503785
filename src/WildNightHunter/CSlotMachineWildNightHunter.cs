/*
 * Runs one slot machine scene with a base game, a free-spin bonus game, a double-or-nothing risk
 * game and an optional timed tournament mode. Start loads the saved state, sizes the cameras and
 * builds the pay lines and reels, then restores any unfinished bonus game or unpaid win. A spin
 * charges the bet and starts every reel with a random offset. The reels report back through
 * OnSymbolFinished, which fills the symbol grid and can extend later reels on scatters, and
 * through OnSymbolStopped, which scores the grid in CheckPayLines once the last symbol stops.
 * Update then cycles the won-line effects, and their end leads to the bonus panel, the next auto
 * spin or the blinking Take and Risk buttons. State is saved through ObscuredPrefs and
 * UserManager, or through the tournament object in tournament mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;

/// <summary>
/// Guarantees an AudioSource on this object, so the GetComponent call in Start always finds one for
/// m_Audio.
/// </summary>
[RequireComponent(typeof(AudioSource))]
//Конечный автомат, управляющий каждым игровым слотом
public class CSlotMachineWildNightHunter : CSlotMachineBase
{
    //Тип проверки выигрышных линий
    public ECheckPayLinesType CheckType = ECheckPayLinesType.CPLT_FromLeftToRight;

    //Начальный уровень ставки
    public int DefaultBetIndex = 0;

    //Игровые прокрутки
    public CReelWildNightHunter[] BaseReel;
    /// <summary>
    /// InitReels reads the first ReelsCount entries of BaseReel and of BonusReel, so each array
    /// needs at least that many reels. SetCurrentReel shows only one set at a time.
    /// </summary>
    public CReelWildNightHunter[] BonusReel;

    //Заготовка линий выигрыша
    public CPayLine PayLineBase;

    //Конфигурации линий выигрыша
    public CPayLineConfig PayLinesConfig;

    //Панель с таблицами выигрышей и правил игры
    public CMenuInfo m_MenuInfo;

    /// <summary>
    /// The panel image and the text fields below are hidden by SetBaseGameControlsVisible when a
    /// tournament is active.
    /// </summary>
    public Image BaseUIPanelImage;
    public TextMeshProUGUI LinesText;
    public TextMeshProUGUI CreditsText;
    public TextMeshProUGUI BetText;
    public TextMeshProUGUI BetLineText;
    /// <summary>
    /// Shows m_WinSum, the win not yet taken. It is refreshed after scoring, after a risk round and
    /// after taking the win.
    /// </summary>
    public TextMeshProUGUI WinText;

    //Кнопки панели игрового слота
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
    /// <summary>
    /// Appears only after a manual base-game spin has run for ShowStopSpinButtonTimeOut seconds, as
    /// timed in Update.
    /// </summary>
    public Button StopSpinButton;

    /// <summary>
    /// These sprites and the Risk sprites are swapped by SetTakeRiskButtonSprite while the buttons
    /// blink.
    /// </summary>
    public Sprite TakeButtonEnabledSprite;
    public Sprite TakeButtonDisabledSprite;

    public Sprite RiskButtonEnabledSprite;
    public Sprite RiskButtonDisabledSprite;

    //Значения ставок
    public int[] BetLineConfig;

    //Бонусная игра
    public CBonusGameWildNightHunter m_BonusGame;

    //Игра на риск
    public CRiskGameWildNightHunter m_RiskGame;

    //Звуки слотов
    public AudioClip ReelSpin;
    /// <summary>
    /// Replaces the scatter stop clip once that clip ends, while later reels are given extra spin
    /// time.
    /// </summary>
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
    /// Indexed by m_ScatterCount - 1 in OnSymbolFinished, so entry 0 plays for the first scatter,
    /// entry 1 for the second, and so on.
    /// </summary>
    public List<AudioClip> Scatters;
    /// <summary>
    /// These three lists are indexed by the integer value of a symbol type, including ST_WILD, and
    /// are chosen by run length: short, middle or long.
    /// </summary>
    public List<AudioClip> IconsWonShort;
    public List<AudioClip> IconsWonMiddle;
    public List<AudioClip> IconsWonLong;
    /// <summary>
    /// Used in place of the per-symbol lists when the line's symbol type casts to a negative index.
    /// </summary>
    public AudioClip IconsWonScatter;
    public AudioClip IconsWonScatterLong;
    public AudioClip RiskWon;
    public AudioClip RiskLost;
    /// <summary>
    /// Played once at the start of every blink cycle in PlayWaitingEffect.
    /// </summary>
    public AudioClip WaitingTakeWon;

    //Звук бонусной игры
    public GameObject BonusBackgroundGroup;

    //Реклама
    public CAdsSystem m_AdsSystem;

    //--- Отладка

    //Панель отладки
    public GameObject DebugPanel;

    //Скорость прокрутки (сек)
    public float SpinSpeed = 0.5f;

    //Время прокрутки (сек)
    public float SpinTime = 2f;

    //Скорость прокрутки со скаттерами (сек)
    public float ScatterSpinSpeed = 0.7f;

    //Время прокрутки со скаттерами (сек)
    public float ScatterSpinTime = 1.5f;

    //Минимальное отклонение значения барабана от выигрышного
    public int RandMin = -5;

    //Максимальное отклонение значения барабана от выигрышного
    public int RandMax = 5;

    //Вероятность получения скаттера в бонусной игре
    public int ChanceGetScatterInBonusGame = 2;

    //Задержка второго и третьего барабана (сек)
    public float ReelDelayTime = 0.4f;

    //Время появления кнопки остановки прокрутки
    public float ShowStopSpinButtonTimeOut = 1.6f;

    //Количество прокруток в бонусной игре
    public int BonusSpinCount = 10;

    //Время показа эффекта в бонусной игре (сек)
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;
    /// <summary>
    /// Pause between taking the result and the next automatic spin.
    /// </summary>
    public float AutoSpinTimeout = 0.5f;

    //Время задержки выхода в лобби
    public float ExitTimeout = 1f;

    //Количество иконок для переключения типа эффекта
    private int ShortWonEffectIconCount = 2;
    private int ExtraWonEffectIconCount = 5;

    //Задержки после нажатия кнопок
    private float ButtonDisabledTime = 0.3f;

    //Время показа анимации победы
    private float WonEffectShowSecondTime = 1f;
    private float WonEffectTime = 2f;
    private float ExtraWonEffectTime = 4f;
    private float ScatterEffectTime = 6f;

    //Показываем первый раз эффект или нет
    private bool m_IsWonEffectShowFirstTime = true;

    //Размер ячейки
    public static Vector2 CellSize = new Vector2(1.4f, 1.27f);

    //Кол-во ярлыков на иконке
    public static int LabelOnSymbol = 5;

    //Стартовый размер кредита игрока при запуске программы
    public long DefaultCredits = 1000;

    //Кредиты игрока
    private ObscuredLong m_Credits = 0;

    //Текущий уровень ставки
    private ObscuredInt m_BetLineIndex = 0;

    //Активные линии выигрыша
    private ObscuredInt m_ActivePayLinesCount = 0;

    //Сумма выигрыша
    private ObscuredLong m_WinSum = 0;

    //Активна ли бонусная игра
    private ObscuredBool m_IsBonusGameActive = false;

    //Текущая иконка бонусной игры
    private ObscuredInt m_BonusIconType = -1;

    //Количество прокруток в бонусной игре
    private ObscuredInt m_BonusSpinCount = 0;

    //Игровые прокрутки
    private CReelWildNightHunter[] m_Reels;
    private CReelWildNightHunter[] m_Reels_Base;
    private CReelWildNightHunter[] m_Reels_Bonus;

    //Линии выигрыша
    private CPayLine[] m_PayLines;

    //Иконки слотов
    private CSymbolWildNightHunter[,] m_Symbols;

    //Количество закончивших вращение слотов
    private int m_SpinedSymbolsCount = 0;

    //Количество закончивших вращение слотов (по барабанам)
    private int[] m_SpinedReels;

    //Сдвигает лейбл слота на половину расстояния до границы иконки
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;

    //Список выигрышных линий
    private List<CWonLineWildNightHunter> m_WonLines;

    //Индекс отображаемой выигрышной линии
    private int m_WonLinesIndex;

    //Есть ли выигрышные линии для отображения
    private bool m_IsWonEffectEnabled;

    //Время задержки нажатия кнопок
    private float m_ButtonDisabledTimeout = 0f;

    //Время проигрывания анимации выигрыша
    private float m_WonEffectTime;

    //Время срабатывания эффекта
    private float m_EffectTimeout;

    //Нужно ли показать кнопку отмены вращения слотов
    private bool m_CanShowStopSpinButton;

    //Время показа кнопки отмены вращения слотов
    private float m_ShowStopSpinButtonTime = 0;

    //Включен ли автоматический режим
    private bool m_IsAutoSpin = false;

    //Была ли активна бонусная игра
    private bool m_WasBonusGamePlaing = false;

    //Активна ли игра на риск
    private bool m_IsRiskGameActive = false;

    //Количество выпавших скаттеров
    private int m_ScatterCount = 0;

    //Возможно ли продолжить прокрутку
    private bool m_CanContinueSpin = false;

    //Аудио-файл для текущей игры в слоты
    private AudioSource m_Audio;

    //Аудио-файл для бонусной игры в слоты
    private AudioSource m_BonusBackAudio;

    //Длительность мигания кнопок Take и Risk
    private float PlayWaitingEffectTime = 2f;
    private bool m_IsWaitingEnabled = false;
    /// <summary>
    /// Handle of the recurring cycle coroutine, so PlayWaitingTakeWon can stop it before starting a
    /// new one.
    /// </summary>
    private Coroutine m_WaitingCoroutine;

    //Аудио-файл для кнопок
    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    //Тип эффекта выигрыша (обычный или затемнение)
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    public CTournamentGame m_TournamentGame;

    //Включена ли игра в турнирном режиме
    public ObscuredBool m_IsTournamentActive = false;

    //Ставка, включенная в турнир
    private int m_TournamentBet = 10;

    private void Start()
    {

        // Banners are requested before the heavy setup below.
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }
        // Keeps the screen awake. It also drops to 10 fps without vsync while loading; Init
        // restores vsync and 40 fps at its end.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // All four cameras must exist under these exact names, and each gets the aspect supplied
        // by DisplayAspect.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Spin randomness settings come from UserManager and replace the inspector values before
        // InitReels uses them.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The crypto key must be set before LoadPlayerStates reads any ObscuredPrefs value.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
        LoadPlayerStates();
        Init();
    }

    //Выполняет начальную инициализацию игрового слота
    private void Init()
    {
        // Pay lines and reels are created before the sub-games get this controller. The symbol
        // grid is only allocated here, and reels fill it later.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        // In a tournament the base bet, lines and credit panel are hidden.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // Resumes a saved bonus game. If spins remain, the bonus panel is reloaded and a spin
        // starts at once, which uses up one of them. A saved bonus with zero spins is dropped and
        // the base reels are shown.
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

        // A win saved but never taken is paid out on load when no bonus game is running. For
        // example, credits 900 and a saved win of 50 become 950.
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

        // The list is allocated after the possible resumed spin above. HideAllWonEffects checks
        // m_WonLines for null for that reason.
        m_WonLines = new List<CWonLineWildNightHunter>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    private void Update()
    {
        // Counts up only to the threshold, so the debounce timer never grows without bound.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        // Shows the stop button once the countdown started by StartSpin passes
        // ShowStopSpinButtonTimeOut.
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

        // Everything below advances the won-line cycle and runs only while effects are shown.
        if (!m_IsWonEffectEnabled)
        {
            return;
        }

        // When the current line's show time m_EffectTimeout passes, HideWonEffect moves on to the
        // next line or ends the cycle.
        m_WonEffectTime += Time.deltaTime;

        if (m_WonEffectTime > m_EffectTimeout)
        {
            HideWonEffect();
        }
    }

    //Запускает вращение слотов
    public void StartSpin()
    {
        // Clears the scatter count, re-arms the one-time extension and cancels any win effects
        // left from the last result.
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // Bonus spins are free and use up a spin. Tournament spins are charged by the tournament
        // object. Otherwise credits drop by bet times lines, e.g. 5 × 20 = 100.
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
            // Credits are taken before the reels start and saved by SavePlayerStates below, so a
            // reload after this point keeps the charge.
            m_Credits -= GetBet() * m_ActivePayLinesCount;
            CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
            m_WasBonusGamePlaing = false;
        }

        SpinButton.interactable = false;

        // The delayed stop button is offered only for manual base-game spins.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0f;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;

        // Right-to-left checking starts the reels from the last one, so with 5 reels, reel 4
        // starts at delay 0 and reel 0 starts last.
        for (int ii = 0, reelCount = m_Reels.Length; ii < reelCount; ii++)
        {
            int positionIndex = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? ii : reelCount - 1 - ii;

            // Each reel gets its own random landing offset in [RandMin, RandMax).
            int randValue = UnityEngine.Random.Range(RandMin, RandMax);
            if (m_IsBonusGameActive)
            {
                // In the bonus game a roll of 0..99 at or above the chance swaps the offset for
                // one that avoids scatters on that reel.
                int randScatter = UnityEngine.Random.Range(0, 100); 
                if (randScatter >= ChanceGetScatterInBonusGame)
                {
                    randValue = m_Reels[positionIndex].GetSpinOffsetWithoutScatter(randValue);
                }
            }
            // The reel's StartSpin returns how many symbols it will report, and their total is
            // what OnSymbolStopped counts down.
            m_SpinedSymbolsCount += m_Reels[positionIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * ii, randValue);
            m_SpinedReels[ii] = 0;
        }

        UpdateBetLineControls();
        SavePlayerStates();
        // Bonus spins skip this clip. The bonus game has its own background audio.
        if (!m_IsBonusGameActive) m_Audio.PlayOneShot(ReelSpin);
    }

    //Принудительно останавливает вращение слотов
    public void StopSpin()
    {
        // Results of the stopped reels still arrive through OnSymbolFinished and OnSymbolStopped.
        // Clearing m_CanContinueSpin keeps the forced stop from being extended by scatters.
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;

        foreach(CReelWildNightHunter reel in m_Reels)
        {
            reel.StopSpin();
        }
    }

    //Возвращает базовую скорость вращения
    public float GetSpinSpeed()
    {
        return SpinSpeed;
    }

    //Возвращает размер ячейки
    public Vector2 GetCellSize()
    {
        return CellSize;
    }

    //Возвращает количество барабанов
    public int GetReelsCount()
    {
        return ReelsCount;
    }

    //Возвращает сумму выигрыша
    public long GetWinSum()
    {
        return m_WinSum;
    }

    //Возвращает размер ставки
    public int GetBet()
    {
        return GetBetByIndex(m_BetLineIndex);
    }

    //Силиваем установку ставок в турнирах
    public int GetBetByIndex(int BetIndex)
    {
        // In a tournament every bet index maps to the same fixed bet, so the index-based loops in
        // CheckCredits and UpdateBetLineControls see a constant value.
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

    //Устанавливает тип текущей иконки бонусной игры
    public void SetBonusIconType(ESymbolTypeWildNightHunter _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    //Возвращает тип текущей иконки бонусной игры
    public ESymbolTypeWildNightHunter GetBonusIconType()
    {
        return (ESymbolTypeWildNightHunter)(int)m_BonusIconType;
    }

    //Возвращает количество прокруток в бонусной игре
    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    //---

    //Выполняет инициализацию игровых прокруток
    private void InitReels()
    {

        // Both reel sets are created up front and kept. Switching between base and bonus game only
        // changes visibility and the m_Reels alias.
        m_Reels_Base = new CReelWildNightHunter[ReelsCount];
        m_Reels_Bonus = new CReelWildNightHunter[ReelsCount];
        m_SpinedReels = new int[ReelsCount];

        for (int ii = 0; ii < ReelsCount; ii++)
        {
            CReelWildNightHunter reel = BaseReel[ii];

            reel.Init(this, ii);
            reel.GetComponent<Transform>().SetParent(transform);
            // Gives each reel a random resting position so the first screen is not the same each
            // launch.
            reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
            m_Reels_Base[ii] = reel;
        }

        for (int ii = 0; ii < ReelsCount; ii++)
        {
            CReelWildNightHunter reel = BonusReel[ii];

            reel.Init(this, ii);
            reel.GetComponent<Transform>().SetParent(transform);
            reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
            m_Reels_Bonus[ii] = reel;
        }

        SetCurrentReel(m_IsBonusGameActive);

    }

    //Переключает барабаны между основной и бонусной игрой
    //IsBonusGameActive == true - Бонусная игра, иначе - основная
    public void SetCurrentReel(bool IsBonusGameActive)
    {
        // Callers must switch before spinning, because m_Reels decides which reels StartSpin
        // drives and which ones OnSymbolFinished indexes.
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

    //Устанвливает видимость для барабана с фреймами
    private void SetVisibleStatusReel(CReelWildNightHunter[] ReelList, bool IsVisible)
    {
        // Visibility is toggled per symbol object, not on the reel object itself.
        foreach (CReelWildNightHunter reel in ReelList)
        {
            foreach (CSymbolWildNightHunter sym in reel.m_Symbols)
            {
                sym.gameObject.SetActive(IsVisible);
            }
        }
    }

    //Создает линии выигрына заданной длины
    private void InitPayLines()
    {
        // One counter per row for each label side, reset to zero before any line places its
        // labels.
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];
        for (int ii = 0; ii < SymbolsCount; ii++)
        {
            m_LeftLabelPositionYOffsets[ii] = 0;
            m_RightLabelPositionYOffsets[ii] = 0;
        }

        int linesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[linesCount];

        // Index ii of m_PayLines matches index ii of PayLinesConfig, which CheckPayLines relies on
        // when it reads GetLineCells(ii).
        for (int ii = 0; ii < linesCount; ii++)
        {
            CPayLine payLine = Instantiate<CPayLine>(PayLineBase);
            payLine.Init(
                this, ii, linesCount,
                PayLinesConfig.GetLineColor(ii),
                PayLinesConfig.GetLineCells(ii),
                false,
                PayLinesConfig.LeftLabelX,
                PayLinesConfig.RighLabelX,
                true,
                true
            );

            payLine.GetComponent<Transform>().SetParent(transform);
            m_PayLines[ii] = payLine;
        }
    }

    //Создает линию выигрыша для скаттера
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        // A scatter line is made fresh for each scatter win, with index 0 and the scatter flag
        // set. The next CheckPayLines destroys it because it is not in m_PayLines.
        CPayLine payLine = Instantiate<CPayLine>(PayLineBase);
        payLine.Init(
            this, 0, 0,
            PayLinesConfig.GetScatterColor(),
            _Cells.ToArray(),
            true,
            PayLinesConfig.LeftLabelX,
            PayLinesConfig.RighLabelX,
            true,
            true
        );

        payLine.GetComponent<Transform>().SetParent(transform);
        return payLine;
    }

    //Создает объекты иконок слотов
    private void InitSymbols()
    {
        // Only allocates the grid. Reels fill it as they land.
        m_Symbols = new CSymbolWildNightHunter[ReelsCount, SymbolsCount];
    }

    //---
    
    //Вызывается когда один из символов полностью повернулся
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolWildNightHunter _Symbol)
    {
        // Reels also report symbols outside the visible rows, and those are ignored.
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
        {
            return;
        }

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        m_SpinedReels[_ReelIndex]++;
        if (_Symbol.GetSymbolType() == ESymbolTypeWildNightHunter.ST_SCATTER)
        {
            m_ScatterCount++;
        }

        int reelCount = m_Reels.Length;

        // Runs once per reel, when all of its visible rows have landed.
        if (m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
            bool hasScatter = false;

            for(int ii = 0; ii < SymbolsCount; ii++)
            {
                if (m_Symbols[_ReelIndex, ii].GetSymbolType() == ESymbolTypeWildNightHunter.ST_SCATTER)
                {
                    hasScatter = true;
                    break;
                }
            }

            // Upper bound on scatters still reachable if each remaining reel adds one. With 5
            // reels, two scatters so far and reel 1 just stopped: 2 + 5 - 1 - 1 = 5.
            int scatterInCount = m_ScatterCount + reelCount - _ReelIndex - 1;

            bool canSlowDownSpin = hasScatter && scatterInCount >= 3;
            // The numbered scatter clip plays only when this reel shows a scatter and three
            // scatters are still reachable. Otherwise the plain stop sound plays.
            AudioClip clip = canSlowDownSpin ? Scatters[m_ScatterCount - 1] : ReelStop;

            m_Audio.PlayOneShot(clip);
            // Once two scatters are on screen and later reels remain, every later reel spins
            // longer. Each one gets half of ScatterSpinTime more than the one before, e.g. 1.5,
            // 2.25, 3.0 s.
            if (m_CanContinueSpin && m_ScatterCount >= 2 && _ReelIndex < reelCount - 1)
            {
                // The bonus spin sound starts only after the stop clip just played has finished.
                StartCoroutine(DelayAction(clip.length, delegate
                {
                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));
                float reelSpinTime = ScatterSpinTime;
                for (int ii = _ReelIndex; ii < reelCount - 1; ii++)
                {
                    m_Reels[ii + 1].ContinueSpin(reelSpinTime, ScatterSpinSpeed);
                    reelSpinTime += ScatterSpinTime / 2;
                }

                m_CanContinueSpin = false;
            }
        }
    }

    //Выполняется когда один из барабанов остановил свое вращение
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolWildNightHunter _Symbol)
    {
        // Only the call that brings the counter to zero continues. Earlier calls return.
        m_SpinedSymbolsCount--;
        if (m_SpinedSymbolsCount > 0)
        { 
            return;
        }

        // Scoring waits for the stop clip to finish.
        m_Audio.Stop();
        StartCoroutine(DelayAction(ReelStop.length, delegate
        {
            CheckPayLines();
            StopSpinButton.gameObject.SetActive(false);
            m_CanShowStopSpinButton = false;
        }));
    }

    //Выполняется когда игровая панель закончила скрываться
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        // The bonus panel calls this after hiding. A finished bonus game ends the bonus state and
        // starts blinking Take and Risk. An ongoing one spins again after CheckBonusGameIcon's
        // delay, and any other case spins at once.
        bool wasBonusGameActive = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_IsAutoSpin = false;

        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeWildNightHunter.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (wasBonusGameActive)
        {
            float delay = CheckBonusGameIcon();
            StartCoroutine(DelayAction(delay,delegate {
                StartSpin();
            }));
        }
        else
        {
            StartSpin();
        }
    }

    //Выбрана карта в игре на риск
    public void OnRiskGameCardSelected()
    {
        // Take and Risk stay locked from the card pick until OnRiskGameFinished gives the result.
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    //Игра на риск завершена
    public void OnRiskGameFinished(ERiskResult _Result)
    {
        RiskButton.interactable = true;

        // A loss wipes the pending win and leaves only the close button. A draw keeps the win
        // unchanged. A win doubles it, e.g. 40 becomes 80.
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

    //Игра на риск закрыта
    public void OnRiskGameHided()
    {
        // Re-checks affordability and the tournament limits after the risk panel closes.
        CheckCredits();
        CheckTournamentsGame();
    }

    //Вызывается при закрытии сцены игры
    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        // The scene change waits ExitTimeout so the close sound can play, and ads are shut down
        // first. The scene names must match scenes in the build.
        StartCoroutine(DelayAction(ExitTimeout, delegate {
            if (m_AdsSystem != null) m_AdsSystem.Shutdown();
            SceneManager.LoadScene("Lobby");
        }));
    }
    //Вызывается при выходе на экран получения дополнительных кредитов
    public override void ExitToFreeCredits()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, delegate
        {
            if (m_AdsSystem != null) m_AdsSystem.Shutdown();
            // Records "Slot1" as the previous scene before the free-credits scene loads.
            UserManager.Instance.SetPreviorsScene("Slot1");
            SceneManager.LoadScene("FreeCredits");
        }));
    }

    //Смена экрана на турнирное меню
    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, delegate
        {
            if (m_AdsSystem != null) m_AdsSystem.Shutdown();
            SceneManager.LoadScene("TournamentsMenu");
        }));
    }

    //Увеличивает количество активных линий выигрыша
    public void IncActivePayLines()
    {
        // The range check and debounce happen in SetActivePayLinesCount, so out-of-range steps do
        // nothing.
        SetActivePayLinesCount(m_ActivePayLinesCount + 1);
    }

    //Уменьшает количество активных линий выигрыша
    public void DecActivePayLines()
    {
        SetActivePayLinesCount(m_ActivePayLinesCount - 1);
    }

    //Увеличивает уровень ставки
    public void IncBetLine()
    {
        SetBetLineIndex(m_BetLineIndex + 1);
    }

    //Уменьшает уровень ставки
    public void DecBetLine()
    {
        SetBetLineIndex(m_BetLineIndex - 1);
    }

    //Показывает эффект для проверки анимации бонусной игры
    public void OnCheatBonusButtonClick()
    {
        // Forces a three-spin bonus game without a scatter win. The panel is shown with the old
        // flag before the flag is set, matching the order in HideWonEffect.
        m_BonusSpinCount = 3;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
        if (m_IsTournamentActive && !m_IsBonusGameActive)
        {
            m_TournamentGame.SetUIVisible(false, true);
        }
        m_IsBonusGameActive = true;
    }

    //Показывает или скрывает панель отладки
    public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    //Вызывается при нажатии кнопки меню информации
    public void OnInfoButtonClick()
    {
        // Win effects are cleared before the menu opens, and the pay table is refreshed for the
        // current bet and lines.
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

    //Вызывается при нажатии кнопки включения автома-тического режима
    public void OnAutoButtonClick()
    {
        if (!this.IsButtonClickEnabled())
        {
            return;
        }

        // Sets only the flag. The next spin starts automatically when the current result is
        // settled in CheckPayLines or HideWonEffect.
        m_IsAutoSpin = true;
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(true);

        SpinButton.interactable = false;
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;

        m_ButtonsAudio.PlayOneShot(AutoStart);
    }
    
    //Вызывается при нажатии кнопки отмены автоматического режима
    public void OnStopAutoButtonClick()
    {
        if (!IsButtonClickEnabled())
        {
            return;
        }

        m_IsAutoSpin = false;

        //Если была выигр. комбинация - выводим кнопки получить выигрыш и продолжить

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

    //Вызывается при нажатии кнопки получения выигрыша
    public void OnTakeButtonClick()
    {
        if (!IsButtonClickEnabled())
        {
            return;
        }

        // An open risk game is closed first, which also hides Risk and Take.
        if (m_IsRiskGameActive)
        {
            this.OnCloseRiskButtonClick();            
        }
        StopWaitingEfect();
        TakeButton.gameObject.SetActive(false);
        RiskButton.gameObject.SetActive(false);
        TakeWin();

        // Shows a video only if a bonus game ended since the last one.
        TryShowVideoAds();
    }

    //Вызывается при нажатии кнопки перехода в режим игры на риск
    public void OnRiskButtonClick()
    {
        // This handler does not use the click debounce.
        m_IsRiskGameActive = true;
        StopWaitingEfect();
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        this.HideAllWonEffects();
        RiskButton.interactable = false;
        m_RiskGame.ShowPanel();
    }

    //Вызывается при закрытии игры на риск
    public void OnCloseRiskButtonClick()
    {
        // Restores both buttons to interactable but hides them, ready for the next win.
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

    //Забирает выигрыш себе
    private void TakeWin()
    {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        this.HideAllWonEffects();
        // Credits are increased before the check below. Sound, score, reset and save follow only
        // when a positive win was taken.
        m_Credits += m_WinSum;
        if (m_WinSum > 0 && m_Credits > 0)
        {            
            m_Audio.PlayOneShot(TakeWon);
            CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
            AddTournamentsScore(this.m_WinSum);
            m_WinSum = 0;
            WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
            SetTournamentsWin(m_WinSum);
            SavePlayerStates();
        }

        // After taking, the bet and lines are fitted to the credits and tournament limits are
        // checked.
        CheckCredits();
        CheckTournamentsGame();
    }

    //Проверяет возможность работы слотов после прокрутки
    private bool CheckCredits()
    {
        // Tournament play has no credit limit here.
        if (m_IsTournamentActive)
        {
            return true;
        }
        //Проверка с основным количеством кредитов
        bool canPlay = false;
        // An untaken win counts as funds, e.g. 80 credits plus a 40 win allow a 100 total bet.
        long credit = m_Credits + m_WinSum;

        //Корректировка уровня ставки
        for (int ii = m_BetLineIndex; ii >= 0; ii--)
        {
            if (GetBetByIndex(ii) * m_ActivePayLinesCount <= credit)
            {
                m_BetLineIndex = ii;
                break;
            }
        }

        //Корректировка количество линий
        for (int ii = m_ActivePayLinesCount; ii >= 1; ii--)
        {
            if (GetBet() * ii <= credit)
            {
                m_ActivePayLinesCount = ii;
                canPlay = true;
                break;
            }
        }
        UpdateBetLineControls();

        // When nothing fits, credits are reset to 1000, an optional video is shown, and the check
        // repeats with the new balance.
        if (!canPlay)
        {
            m_Credits = 1000;
            CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);

            if (m_AdsSystem != null) m_AdsSystem.ShowVideo();

            return CheckCredits();
        }
        return true;
    }

    //Игра завершилась
    public void GameOver()
    {
        // Locks every control before showing the game-over menu, or the tournament result with its
        // score.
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

    //Изменяет количество активных линий
    private void SetActivePayLinesCount(int _Count)
    {
        if (!IsButtonClickEnabled())
        {
            return;
        }

        // Accepts 1 to the number of configured lines. Other values are ignored without sound or
        // save.
        if (_Count < 1 || _Count > m_PayLines.Length)
        {
            return;
        }

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // The old active lines are hidden before the new set is shown.
        for (int ii = 0; ii < m_ActivePayLinesCount; ii++)
        {
            m_PayLines[ii].HideLine();
        }

        m_ActivePayLinesCount = _Count;

        for (int ii = 0; ii < m_ActivePayLinesCount; ii++)
        {
            // The argument tells each line whether the info menu is currently active.
            m_PayLines[ii].ShowLine(m_MenuInfo.isActiveAndEnabled);
        }

        UpdateBetLineControls();
        TryUpdateMenuInfo();
        m_ButtonsAudio.PlayOneShot(Lines);
        SavePlayerStates();
    }

    //Устанавливает уровень ставки
    private void SetBetLineIndex(int _Index)
    {
        if (!IsButtonClickEnabled())
        {
            return;
        }

        // Indices outside BetLineConfig are ignored.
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

    //Обновляет состояние панели ставки
    private void UpdateBetLineControls()
    {
        BetText.text = UserManager.Instance.FormatBet(GetBet() * m_ActivePayLinesCount);
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = UserManager.Instance.FormatBet(GetBet());

        //Увеличение линий и ставки доступно только при достаточном количестве денег
        bool IsIncLinesButtonEnabled = m_ActivePayLinesCount < m_PayLines.Length
            && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits;

        bool IsIncBetLindeButtonEnabled = m_BetLineIndex < BetLineConfig.Length - 1
            && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;

        // Bet and line buttons work only when idle: no auto play, bonus game, win effect or risk
        // game, all reels stopped and no win pending.
        bool IsButtonsBetLinesEnabled = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive &&
            m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

        IncLinesButton.interactable = IsButtonsBetLinesEnabled && IsIncLinesButtonEnabled;
        IncBetLineButton.interactable = IsButtonsBetLinesEnabled && IsIncBetLindeButtonEnabled;

        DecLinesButton.interactable = IsButtonsBetLinesEnabled && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = IsButtonsBetLinesEnabled && m_BetLineIndex > 0;

        //Скрываем линии выигрыша			
        for (int ii = m_ActivePayLinesCount; ii < m_PayLines.Length; ii++)
        {
            m_PayLines[ii].HideLine();
        }
    }

    //Работа панели игрового автомата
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

        // In tournaments every pay line is hidden along with the controls.
        if (!_IsVisible)
        {
            for (int ii = 0; ii < m_PayLines.Length; ii++)
            {
                m_PayLines[ii].HideLine();
            }
        }
    }

    //Вызывается при изменении размера ставки
    private void TryUpdateMenuInfo()
    {
        // The pay table is updated only while the info menu is active.
        if (!m_MenuInfo.isActiveAndEnabled)
        {
            return;
        }
        m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
    }

    //---

    //Возвращает позицию иконки слотов (в локальных координатах)
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        // Centres the grid with integer halves. With 5 reels and 3 rows, cell (2,1) maps to (0,0)
        // and cell (0,0) maps to (-2.8, -1.27).
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    //Возвращает смещение по оси Y (относительно центра иконки) для лейбла
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        // Steps of CellSize.y / LabelOnSymbol, 0.254 by default. Successive calls for the same row
        // return 0, -1, +1, -2 and +2 steps, so labels alternate below and above the row centre.
        float step = CellSize.y / LabelOnSymbol;

        int value = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex] = value + 1;

        // Odd counters become negative: 1 becomes -2 and 3 becomes -4. Halving then gives the step
        // count.
        if (value % 2 != 0)
        {
            value = -value - 1;
        }

        return value / 2f * step;
    }

    //Возвращает смещение по оси Y (относительно центра иконки) для лейбла
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        // Same alternating order as the left side, kept with its own counters so the two sides
        // spread independently.
        float step = CellSize.y / LabelOnSymbol;

        int value = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex] = value + 1;

        if (value % 2 != 0)
        {
            value = value * -1 - 1;
        }

        return value / 2f * step;
    }

    //Проверяет выигрышные комбинации на линиях выигрыша (некоторые линии могут быть выключены)
    private void CheckPayLines()
    {
        // Every payout in a bonus game is tripled.
        long multiplier = IsBonusGameActive() ? 3L : 1L;
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        // Only the temporary scatter line objects are destroyed. Configured pay lines are reused.
        foreach (var WonLine in m_WonLines)
            if (System.Array.IndexOf(m_PayLines, WonLine.m_PayLine) < 0)
                Destroy(WonLine.m_PayLine.gameObject);
        m_WonLines.Clear();

        //Линии выигрышей
        for (int ii = 0; ii < m_ActivePayLinesCount; ii++)
        {
            List<int> onLineIndexes = new List<int>();
            List<CSymbolWildNightHunter> onLineSymbols = new List<CSymbolWildNightHunter>();

            List<int> onLineWildIndexes = new List<int>();
            List<CSymbolWildNightHunter> onLineWilds = new List<CSymbolWildNightHunter>();

            // Cells are (reel, row) pairs used directly as m_Symbols indices.
            Vector2[] payLine = PayLinesConfig.GetLineCells(ii);
            
            // The run starts at the first cell, or at the last cell when checking right to left.
            int neededPrevSymbolType = (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight) ? 0: payLine.Length - 1;

            bool hasMoreType = false;
            // prevSymbol ends up as the last non-wild symbol of the run. Its min size and cost
            // decide the regular payout.
            CSymbolWildNightHunter prevSymbol = m_Symbols[(int)payLine[neededPrevSymbolType].x, (int)payLine[neededPrevSymbolType].y];
            
            ESymbolTypeWildNightHunter firstSymbolType = prevSymbol.GetSymbolType();
            // A line starting with a wild has no required type yet, so the next non-wild symbol
            // sets it.
            ESymbolTypeWildNightHunter neededSymbolType = firstSymbolType == ESymbolTypeWildNightHunter.ST_WILD 
                ? ESymbolTypeWildNightHunter.ST_INVALID 
                : firstSymbolType;
            bool hasMoreTypeWild = false;

            onLineIndexes.Add(neededPrevSymbolType);
            onLineSymbols.Add(prevSymbol);
            if (prevSymbol.GetSymbolType() != ESymbolTypeWildNightHunter.ST_WILD) hasMoreType = true;

            // A leading wild also starts a separate wild-only run that can pay from the wild's own
            // table.
            if (firstSymbolType == ESymbolTypeWildNightHunter.ST_WILD)
            {
                onLineWildIndexes.Add(neededPrevSymbolType);
                onLineWilds.Add(prevSymbol);
                hasMoreTypeWild = true;
            }
                       
            bool isOnlyWild = false;

            for (int jj = 1; jj < payLine.Length; jj++)
            {
                // In right-to-left mode the positions are last-1, last-2 and so on.
                int index = (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight) ? jj : neededPrevSymbolType - jj;
                CSymbolWildNightHunter currentSymbol = m_Symbols[(int)payLine[index].x, (int)payLine[index].y];

				ESymbolTypeWildNightHunter currentSymbolType = currentSymbol.GetSymbolType();
                // A scatter ends the run, and a run that starts on a scatter stays at length 1.
                if (currentSymbolType == ESymbolTypeWildNightHunter.ST_SCATTER || neededSymbolType == ESymbolTypeWildNightHunter.ST_SCATTER)
				{
					break;				
				}

                // A different non-wild symbol ends the run. A wild always extends it.
                if (neededSymbolType != ESymbolTypeWildNightHunter.ST_INVALID 
                    && neededSymbolType != currentSymbolType
                    && currentSymbolType != ESymbolTypeWildNightHunter.ST_WILD)
                {
                    break;
                }

                if (currentSymbolType != ESymbolTypeWildNightHunter.ST_WILD)
                {
                    neededSymbolType = currentSymbolType;
                    prevSymbol = currentSymbol;
                }
                else
                {
                    hasMoreTypeWild = true;
                }

                onLineIndexes.Add(index);
                onLineSymbols.Add(currentSymbol);

                if (currentSymbolType != ESymbolTypeWildNightHunter.ST_WILD) 
                {
                    hasMoreType = true;
                }
                
                // firstSymbolType holds the previous symbol's type, so a wild is recorded when the
                // symbol before it was also a wild.
                if (firstSymbolType == ESymbolTypeWildNightHunter.ST_WILD &&
				    currentSymbolType == ESymbolTypeWildNightHunter.ST_WILD &&
				    !isOnlyWild)
				{
					onLineWildIndexes.Add(index);
					onLineWilds.Add(currentSymbol);				
				}
				
				firstSymbolType = currentSymbolType;
            }

            //Компенсация вайлдов:
            for (int jj = 0; jj < onLineWildIndexes.Count; jj++)
            {
                if (onLineWildIndexes[jj] != ((CheckType == ECheckPayLinesType.CPLT_FromLeftToRight) ? jj : neededPrevSymbolType - jj))
                {
                    onLineWildIndexes.Clear();
                    onLineWilds.Clear();
                    break;
                }
            }

            int onLineCount = onLineIndexes.Count;
            // With no wilds the second test always passes, so a run shorter than the symbol's min
            // size is skipped. With wilds the line is skipped only if both runs are too short.
            int neededSymbolMinCount = prevSymbol.GetMinSize();
            int onLineWildCount = onLineWildIndexes.Count;
            int maxReelSize = this.GetReelsCount();

            if (onLineWildCount != 0)
            {
                maxReelSize = onLineWilds[0].GetMinSize();
            }

            if (onLineCount < neededSymbolMinCount && onLineWildCount < maxReelSize)
            {
                continue;
            }

            // A run mixing wilds with a real symbol pays double. A run made only of wilds does
            // not.
            long wildMultiplier = hasMoreTypeWild ? 2L : 1L;
            if (!hasMoreType){
				wildMultiplier	= 1;
			}
           
			// For example, cost 10, bet 5, a wild in the run and a bonus game: 10 × 5 × 2 × 3 =
			// 300.
			long winSum	= (long)prevSymbol.GetCost(onLineCount) * GetBet() * wildMultiplier * multiplier;
			long winSumWild	= 0;			

            if (onLineWildCount != 0)
			{
				winSumWild	= (long)onLineWilds[0].GetCost(onLineWildCount) * GetBet() * multiplier;
			}
			
			
			// The higher of the regular and wild-only payouts is kept, and a tie goes to the
			// regular one.
			if (winSum >= winSumWild)
			{
                float effectTime = WonEffectTime;
                EWonType wonType = EWonType.WT_BASE;
                AudioClip clip = IconsWonScatter;
                if ((int)neededSymbolType >= 0)
                    clip = IconsWonShort[(int)neededSymbolType];
                // Run length picks the tier: 3–4 symbols use the middle clip, and 5 or more use
                // the long clip with the longer display time.
                if (onLineCount > ShortWonEffectIconCount && onLineCount < ExtraWonEffectIconCount)
                {
                    effectTime = WonEffectTime;
                    wonType = EWonType.WT_BASE;
                    if ((int)neededSymbolType >= 0)
                        clip = IconsWonMiddle[(int)neededSymbolType];
                    else
                        clip = IconsWonScatter;
                }
                else if (onLineCount >= ExtraWonEffectIconCount)
                {
                    effectTime = ExtraWonEffectTime;
                    wonType = EWonType.WT_EXTRA;
                    if ((int)neededSymbolType >= 0)
                        clip = IconsWonLong[(int)neededSymbolType];
                    else
                        clip = IconsWonScatterLong;
                }

                // Dims the grid only before the first won line of this result is added.
                this.SetGreyscaleIconMode();
                foreach (CSymbolWildNightHunter icon in onLineSymbols)
                {
                    icon.ShowWonEffect(wonType);
                }
				// The won line keeps pay line ii, the run positions and symbols, its show time and
				// clip.
				m_WonLines.Add(new CWonLineWildNightHunter(winSum, m_PayLines[ii], onLineIndexes, onLineSymbols,
					 effectTime, wonType, m_Audio, clip));
				m_WinSum += winSum;				
			}
			else 
			{
                this.SetGreyscaleIconMode();
                // The wild-only payout uses the wild's clips with the same length tiers.
                AudioClip clip = IconsWonShort[(int)ESymbolTypeWildNightHunter.ST_WILD];
                if (onLineWildCount > ShortWonEffectIconCount && onLineWildCount < ExtraWonEffectIconCount)
                    clip = IconsWonMiddle[(int)ESymbolTypeWildNightHunter.ST_WILD];
                else if (onLineWildCount >= ExtraWonEffectIconCount)
                    clip = IconsWonLong[(int)ESymbolTypeWildNightHunter.ST_WILD];

                foreach (CSymbolWildNightHunter icon in onLineWilds)
                {
                    icon.ShowWonEffect(EWonType.WT_BASE);
                }
				m_WonLines.Add(new CWonLineWildNightHunter(winSumWild, m_PayLines[ii], onLineWildIndexes,
					onLineWilds, WonEffectTime, EWonType.WT_BASE, m_Audio, clip));
				m_WinSum += winSumWild;
			}
        }

        //Линия для скаттера
        List<Vector2> scatterCells = new List<Vector2>();
        List<int> scatterIndexes = new List<int>();
        List<CSymbolWildNightHunter> scatterSymbols = new List<CSymbolWildNightHunter>();
        int scatterCount = 0;
        for (int ii = 0; ii < ReelsCount; ii++)
        {
            for (int jj = 0; jj < SymbolsCount; jj++)
            {
                CSymbolWildNightHunter symbol = m_Symbols[ii, jj];
                if (symbol.GetSymbolType() != ESymbolTypeWildNightHunter.ST_SCATTER)
                {
                    continue;
                }

                scatterCells.Add(new Vector2(ii, jj));
                scatterSymbols.Add(symbol);
                scatterIndexes.Add(scatterCount++);
            }
        }

        // Pays once the count reaches the scatter symbol's min size.
        if (scatterSymbols.Count > 0 && (scatterSymbols[0]).GetMinSize() <= scatterCount)
        {
            this.SetGreyscaleIconMode();
            CPayLine scatterLine = CreateScatterLine(scatterCells);

            // Scatters pay on the total bet, e.g. cost 2, bet 5 and 20 lines give 200, or 600 in a
            // bonus game.
            long winSum = (long)scatterSymbols[0].GetCost(scatterCount) * GetBet() * m_ActivePayLinesCount * multiplier;

            AudioClip clip = scatterCount >= 3 ? IconsWonScatterLong : IconsWonScatter;
            // Three or more scatters add a WT_SCATTER line and lock Take and Risk. Fewer add an
            // ordinary line with its icons highlighted at once.
            if (scatterCount >= 3)
            {
                m_WonLines.Add(new CWonLineWildNightHunter(winSum, scatterLine, scatterIndexes,
                     scatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, clip));
                this.TakeButton.interactable = false;
                this.RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(new CWonLineWildNightHunter(winSum, scatterLine, scatterIndexes,
                     scatterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, clip));
                foreach (CSymbolWildNightHunter icon in scatterSymbols)
                {
                    icon.ShowWonEffect(EWonType.WT_BASE);
                }
            }
            
            
            // The scatter line is appended after all pay lines, so it is the last one shown in the
            // cycle.
            m_WinSum += winSum;
        }

        //Отображаем сумму выигрыша
        WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
        SetTournamentsWin(m_WinSum);

        SavePlayerStates();
        
        // Outside tournaments the bet and lines are fitted to the credits before the next step.
        if (!this.m_IsTournamentActive)
        {
            bool canCheckCredits = CheckCredits();
            if (!canCheckCredits) return;
        }

        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // With nothing won, the tournament limits are checked. CheckTournamentsGame is called only
        // in this case, and a false result has already triggered GameOver.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
        {
            return;
        }

        // Manual play gets Spin back and hides Auto until the next spin shows it.
        if (!m_IsAutoSpin)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        // Wins show Take and Risk in manual play and start the first pass of effects.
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
            StartCoroutine(DelayAction(delay, delegate
            {
                this.OnBonusEffectFinished();
            }));
        }

        else if (m_IsAutoSpin)
        {           
            TakeWin();
            StartCoroutine(DelayAction(AutoSpinTimeout, delegate {
                StartSpin();
            }));
        }
    }

    //Применяет чб режим ко всем иконкам перед показом первой выигрышной линии
    private void SetGreyscaleIconMode()
    {
        // The Count test limits this to once per result, before any won line is added.
        if (m_CheatEffectType == EEffectType.ET_Grayscale && m_WonLines.Count == 0)
        {
            foreach (CSymbolWildNightHunter icon in m_Symbols)
            {
                if (icon != null)
                    icon.SetGrayScaleMode();
            }
        }
    }

    //Запускает показ анимации выигрыша
    private void ShowAllWonEffects()
    {
        // Restarts the cycle at the first won line. Bonus music is paused while effects play.
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0f;
        m_WonLinesIndex = 0;

        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Pause();
        }

        ShowWonEffect();
    }

    //Отменяет показ анимации выигрыша (полностью обнуляется эффект)
    private void HideAllWonEffects()
    {
        // Resets the audio, all lines, all landed icons and every won line, so no effect survives
        // a new spin or menu action.
        if (m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }

        //Линии выигрыша

        foreach (CPayLine line in m_PayLines)
        {
            line.HideOutLines();
            line.SetLabelBaseColor();
        }

        //Активные иконки
        foreach (CSymbolWildNightHunter icon in m_Symbols)
        {
            if (icon != null)
            {
                icon.SetBaseColor();
                icon.HideWonEffect();
            }
        }
        if (m_WonLines != null)
        {
            foreach (CWonLineWildNightHunter line in m_WonLines)
            {
                line.HideWonEffect(false);
            }
        }

    }

    //Показывает очередную выигрышную комбинацию
    private void ShowWonEffect()
    {
        SetDarkColor();
        CWonLineWildNightHunter line = m_WonLines[m_WonLinesIndex];
        // The first pass uses each line's own show time. Later passes use WonEffectShowSecondTime.
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? line.GetShowTime() : WonEffectShowSecondTime;

        // Per-icon highlights are cleared before a scatter line is shown.
        if (line.IsScatter())
        {
            foreach (CSymbolWildNightHunter icon in m_Symbols)
            {
                icon.HideWonEffect();
            }
        }

        line.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    //Скрывает очередную выигрышную комбинацию
    private void HideWonEffect()
    {
        m_WonEffectTime = 0f;
        // Read before the index advances, so at the end of the cycle it refers to the last line,
        // which is where any scatter line sits.
        bool wasScatter = m_WonLines[m_WonLinesIndex].IsScatter();
        
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;

        //Показываем следующий эффект
        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
            return;
        }

        //Завершаем проигрывание эффекта
        m_IsWonEffectEnabled = false;
        // Remembers whether the cycle just ended was the first one, so blinking starts only once.
        bool isWonEffectShowFirstTime = m_IsWonEffectShowFirstTime;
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

        // A scatter trigger starts a bonus game with BonusSpinCount spins, or adds them in one,
        // e.g. 4 left + 10 = 14. The panel is shown before the flag is set.
        if (wasScatter)
        {
            SetDarkColor();
            //Выводим панель бонусной игры   
            if (!m_IsBonusGameActive)
            {
                m_BonusSpinCount = BonusSpinCount;
            }
            else
            {
                m_BonusSpinCount += BonusSpinCount;
            }

            m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
            if (this.m_IsTournamentActive && !this.m_IsBonusGameActive)
            {
                this.m_TournamentGame.SetUIVisible(false, true);
            }

            m_IsBonusGameActive = true;
            SavePlayerStates();
        }
        else if (m_IsBonusGameActive)
        {
            float delay = CheckBonusGameIcon();
            StartCoroutine(DelayAction(delay, delegate
            {
                this.OnBonusEffectFinished();

            }));
        }
        else if (m_IsAutoSpin)
        {
            TakeWin();
            // TakeWin can end auto play through CheckTournamentsGame, and then no further spin is
            // scheduled.
            if (!m_IsAutoSpin) return;
            StartCoroutine(DelayAction(AutoSpinTimeout, delegate {
                StartSpin();
            }));
        }
        else
        {
            ShowAllWonEffects();
            if (isWonEffectShowFirstTime) PlayWaitingTakeWon();            
        }

    }

    //Устанавливает тусклый цвет элементам панели слотов
    private void SetDarkColor()
    {
        // Icons are darkened only in darkening mode. Line labels are always darkened.
        if (m_CheatEffectType == EEffectType.ET_Darkening)
        {
            foreach (CSymbolWildNightHunter icon in m_Symbols)
            {
                icon.SetDarkColor();
            }
        }

        foreach (CPayLine line in m_PayLines)
        {
            line.SetLabelDarkColor();
        }
    }

    //Завершает показ панели бонусной игры
    private void FinishBonusGame()
    {
        // Shows the panel in its finished state. Its later callback leads to OnHidedBonusPanel
        // with the finish flag.
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
        m_BonusSpinCount = 0;
        TakeButton.gameObject.SetActive(true);
        RiskButton.gameObject.SetActive(true);
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(false);
    }

    //Обработчик задержек
    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    //Сохраняет состояния игры и возвращает задержку перед продолжением бонусной игры
    private float CheckBonusGameIcon()
    {
        // Saves the state and returns zero, so the next bonus spin follows at once.
        SavePlayerStates();
        return 0f;
    }

    //Завершает бонусную игру
    private void OnBonusEffectFinished()
    {
        // No spins left ends the bonus game. Otherwise another bonus spin starts.
        if (m_BonusSpinCount <= 0)
        {
            FinishBonusGame();
        }
        else 
        {
            StartSpin();
        }
    }

    //Включает мигание кнопок получения выигрыша и игры на риск
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;

        m_IsWaitingEnabled = true;
        // Stops the pending recurring cycle so two cycles do not run in parallel.
        if (m_WaitingCoroutine != null) StopCoroutine(m_WaitingCoroutine);
        this.PlayWaitingEffect();
    }

    //Запускает анимацию мигания кнопок
    private void PlayWaitingEffect()
    {
        if (!m_IsWaitingEnabled)
        {
            return;
        }
                
        float newTime = 0f;

        // Four flashes spread over the cycle: at 0, 0.5, 1.0 and 1.5 s by default. Even flashes
        // light Take and odd flashes light Risk.
        for (int ii = 0, flashCount = 4; ii < flashCount; ii++)
        {
            newTime = PlayWaitingEffectTime / flashCount * ii;
            // Declared inside the loop, so each delayed callback captures its own value.
            bool IsTakeEnabled = ii % 2 == 0;
            StartCoroutine(DelayAction(newTime, delegate {
                                
                SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
            }));
        }
        
        m_Audio.PlayOneShot(WaitingTakeWon);

        // The cycle repeats itself every PlayWaitingEffectTime seconds until m_IsWaitingEnabled is
        // cleared.
        m_WaitingCoroutine = StartCoroutine(DelayAction(PlayWaitingEffectTime, delegate {
            PlayWaitingEffect();
        }));
    }
    
    private void StopWaitingEfect()
    {
        // Sprites are reset while the flag is still true, because SetTakeRiskButtonSprite ignores
        // calls once it is false. Clearing it then turns pending flashes into no-ops.
        SetTakeRiskButtonSprite(true, true);
        m_IsWaitingEnabled = false;        
    }

    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        // Flashes scheduled earlier do nothing once blinking has stopped.
        if (!m_IsWaitingEnabled)
        {
            return;
        }
        TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
        RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
    }

    //---

    //Сохраняет состояния игры
    public override void SavePlayerStates()
    {
        // Outside tournaments, bonus state goes to ObscuredPrefs and credits, lines, bet and win
        // go through UserManager. In a tournament only the tournament object is updated, and
        // credits are not saved.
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

    //Загружает состояния игры
    private void LoadPlayerStates()
    {
        // Missing keys fall back to defaults. The line count always starts at
        // UserManager.Instance.MaxLines, whatever was saved.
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
            // A tournament starts from DefaultCredits and bet index 0 with the tournament's fixed
            // bet. Win and bonus state are restored from the current tournament record.
            CCurrentTournamentData currentTournament = UserManager.Instance.GetCurrentTournament();
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = currentTournament.m_Bet;
            m_WinSum = currentTournament.m_WinSum;
            m_IsBonusGameActive = currentTournament.m_IsBonusGameActive;
            m_BonusIconType = currentTournament.m_BonusIconType;
            m_BonusSpinCount = currentTournament.m_BonusSpinCount;
            m_TournamentGame.LoadPlayerStates(currentTournament.m_ID, currentTournament.m_Score, currentTournament.m_SpinCount, currentTournament.m_TimeLeft);
        }
    }

    private void TryShowVideoAds()
    {
        // Plays at most one video per finished bonus game, since the flag is cleared before
        // showing it.
        if (!m_WasBonusGamePlaing)
        {
            return;
        }
        m_WasBonusGamePlaing = false;

        if (m_AdsSystem != null) m_AdsSystem.ShowVideo();
    }

    //Нажатие кнопок игрового процесса задерживается
    private bool IsButtonClickEnabled()
    {
        // A rejected click does not reset the timer. An accepted click restarts it, so accepted
        // clicks are at least ButtonDisabledTime apart.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            return false;
        }
        m_ButtonDisabledTimeout = 0f;
        return true;
    }

    //Задать выигрыш в турнирном режиме
    private void SetTournamentsWin(long _Win)
    {
        // These tournament helpers do nothing outside tournament mode.
        if (!m_IsTournamentActive) return;
        m_TournamentGame.SetWin(_Win);
    }

    //Задать счет в турнирном режиме
    private void AddTournamentsScore(long _Score)
    {
        if (!m_IsTournamentActive) return; 
        
        m_TournamentGame.AddScore(_Score);
    }
    //Проверка возможности продолжить игру в турнирном режиме
    private bool CheckTournamentsGame()
    {
        // A running bonus game is never interrupted. Otherwise auto play stops and the game ends
        // once the tournament object refuses to continue.
        if (m_IsTournamentActive && !m_IsBonusGameActive && !m_TournamentGame.CanContinueGame()) 
        {
            m_IsAutoSpin = false;
            GameOver();
            return false;
        }
        return true;
    }
    //Время вышло
    public override void OnTournamentTimeFinushed()
    {
        // The limit is enforced only when idle: the won-line index is at the end of its list, all
        // reels have stopped and no bonus game is running. Otherwise the regular result flow
        // checks it later.
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
}
