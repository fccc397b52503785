using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The AudioSource on this object is cached as m_Audio in Start.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachinePharaohsGold2 : CSlotMachineBase
{
    public static Vector2 CellSize = new Vector2(1.4f, 1.28f); // Размер ячейки на игровом поле
    public static int LabelOnSymbol = 5; // Количество текстов на одну ячейку

    public ECheckPayLinesType CheckType; // Тип проверки линий (слева на право или наоборот)
    public long DefaultCredits = 1000; // Дефолтный кредит игрока (при запуске игры если не найден сейв)
    public int DefaultBetIndex; // Дефолтная ставка игрока (при запуске игры если не найден сейв)

    public float SpinSpeed = 0.5f; // Скорость прокрутки барабанов при вращении слота
    public float SpinTime = 2f; // Время вращения барабанов
    public float ScatterSpinSpeed = 0.7f; // Скорость прокрутки барабанов при Scatter анимации
    public float ScatterSpinTime = 1.5f; // Время Scatter анимации
    public int RandMin = -5, RandMax = 5; // Рандомное смещение барабанов после остоновки
    public int ChanceGetScatterInBonusGame = 2; // Шанс выпадения Scatter иконки в бонусной игре
    public float ReelDelayTime = 0.4f; // Смещение времени остановки барабанов
    public float ShowStopSpinButtonTimeOut = 1.6f; // Время через которое покажется кнопка принудительной остановки вращения барабанов
    public int BonusSpinCount = 10; // Количество бонусных спинов за Scatter выигрыш
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;
    public float AutoSpinTimeout = 0.5f; // Задержка перед следующим авто спином
    public float ExitTimeout = 1f; // Задержка перед выходом из слота

    public CReelPharaohsGold2[] BaseReel; // Масив префабов барабанов для базовой игры
    public CReelPharaohsGold2[] BonusReel; // Масив префабов барабанов для бонусной игры

    public CPayLine PayLineBase; // Базовый префаб Pay Line
    public CPayLineConfig PayLinesConfig; // Конфиг Pay Lines
    public CMenuInfo m_MenuInfo; // Окно справочника 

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

    public int[] BetLineConfig; // Конфиг ставок

    public CBonusGamePharaohsGold2 m_BonusGame; // Скрипт отвечающий за бонусную игру
    public CRiskGamePharaohsGold2 m_RiskGame; // Скрипт отвечающий за риск игру
    public CTournamentGame m_TournamentGame; // Скрипт отвечающий за турнирную игру

    public AudioClip ReelSpin; // Аудио клип проигрываемый при вращении барабанов
    public AudioClip ReelSpinBonus;
    public AudioClip ReelStop; // Аудио клип проигрываемый при остановке барабанов
    public AudioClip AutoStart; // Аудио клип проигрываемый при нажатии на кнопку Start Auto Spins
    public AudioClip AutoStop; // Аудио клип проигрываемый при нажатии на кнопку Stop Auto Spins
    public AudioClip BackClose; // Аудио клип проигрываемый при нажатии на кнопку возврата назад
    public AudioClip Bet; // Аудио клип проигрываемый при увеличении или уменьшении ставки
    public AudioClip InfoClose; // Аудио клип проигрываемый при нажатии на кнопки открытия и закрытия справочника, риск игры
    public AudioClip InfoNext; // Аудио клип проигрываемый при нажатии на кнопку переключения страници в справочнике
    public AudioClip Lines; // Аудио клип проигрываемый при увеличении или уменьшении количества линий ставок
    public AudioClip TakeWon; // Аудио клип проигрываемый при получении выйгрыша
    public GameObject ButtonsAudio; // Главный объект отвечающий за звуки кнопок    
    public List<AudioClip> Scatters; // Масив аудио клипов проигрываемый при получении Scatter иконок
    public List<AudioClip> IconsWonShort; // Масив аудио клипов проигрываемый при короткой выигрышной комбинации
    public List<AudioClip> IconsWonMiddle; // Масив аудио клипов проигрываемый при средней выигрышной комбинации
    public List<AudioClip> IconsWonLong; // Масив аудио клипов проигрываемый при длинной выигрышной комбинации
    public AudioClip IconsWonScatter; // Аудио клип проигрываемый при получении короткой Scatter комбинации
    public AudioClip IconsWonScatterLong; // Аудио клип проигрываемый при получении длинной Scatter комбинации
    public AudioClip RiskWon; // Аудио клип проигрываемый при победе в риск игре
    public AudioClip RiskLost; // Аудио клип проигрываемый при проигрыше в риск игре
    public AudioClip WaitingTakeWon; // Аудио клип проигрываемый при ожидании нажатия на кнопку Take

    public GameObject BonusBackgroundGroup; // Контейнер фоновых групп объектов для бонусной игры
    public CAdsSystem m_AdsSystem; // Скрипт отвечающий за управления рекламой
    public GameObject DebugPanel; // Панель для активации / деактивации эффекта попадания об нее курсором или пальцем (Для тестирования)

    // Игровое
    private CReelPharaohsGold2[] m_Reels; // Ссылка на текущий масив игровых барабанов
    private CReelPharaohsGold2[] m_Reels_Base; // Масив игровых барабанов для обычной игры
    private CReelPharaohsGold2[] m_Reels_Bonus; // Масив игровых барабанов для бонусной игры
    private CPayLine[] m_PayLines; // Масив боевых Pay Lines
    private CSymbolPharaohsGold2[,] m_Symbols; // Масив игровых иконок
    private int m_SpinedSymbolsCount; // Количество иконок для остановки
    private int[] m_SpinedReels; // Счетчик при остановке иконок
    private int[] m_LeftLabelPositionYOffsets; // Масив для левого текста (Смещения)
    private int[] m_RightLabelPositionYOffsets; // Масив для правого текста (Смещения)
    private List<CWonLinePharaohsGold2> m_WonLines; // Масив выигрышных линий
    private int m_WonLinesIndex; // Номер выигрышной линии
    private bool m_IsWonEffectEnabled; // Эффект выйгрыша включен (true) или выключен (false)
    private float m_ButtonDisabledTimeout; // Время отключения кнопок для избежания нажатия на кнопки в течении неувместного времени
    private float ButtonDisabledTime = 0.3f;
    private float m_WonEffectTime; // Время эффекта выйгрыша
    private float m_EffectTimeout; // Время показы эффекта
    private int ShortWonEffectIconCount = 2; // Количество иконок для короткой выигрышной комбинации
    private int ExtraWonEffectIconCount = 5; // Количество иконок для длинной выигрышной комбинации
    private float WonEffectShowSecondTime = 1f; // Время показы эффекта при повторье
    private float WonEffectTime = 2f;
    private float ExtraWonEffectTime = 4f;
    private float ScatterEffectTime = 6f;
    private bool m_CanShowStopSpinButton; // Можно ли показать кнопку остановки вращения барабанов
    private float m_ShowStopSpinButtonTime; // Время для показа кнопки остановки
    private bool m_IsAutoSpin; // Включен авто спин (true) или выключен (false)
    private bool m_WasBonusGamePlaing; // Была ли игра в бонусе в момент когда сработала кнопка Take Win или в авто спине были получены бонусные спины
    private bool m_IsRiskGameActive; // Включена ня риск игра (true) или выключена (false)
    private int m_ScatterCount; // Колличество Scatter выйгрышей
    private bool m_CanContinueSpin; // Можно ли продолжить вращение барабанов
    private bool m_IsWaitingEnabled; // Включен эффект ожидания о нажатии кнопки Take Win (true) или выключен (false)
    private Coroutine m_WaitingCoroutine;

    // Кеширование
    private AudioSource m_Audio; // Компонент отвечающий за звуки игрового слота
    private AudioSource m_BonusBackAudio;  // Компонент отвечающий за фоновый звук бонусной игры
    [HideInInspector] public AudioSource m_ButtonsAudio; // Компонент отвечающий за звуки кнопок

    private bool m_IsWonEffectShowFirstTime = true; // Показывается выйгрышный эффект первый раз (true) или нет (false)

    // Сохраняемые данные
    private ObscuredLong m_Credits = 0; // Кредит игрока в слоте
    private ObscuredInt m_BetLineIndex = 0; // Индекс активной ставки игрока в слоте
    private ObscuredInt m_ActivePayLinesCount = 0; // Количество активных Pay Lines игрока в слоте
    private ObscuredLong m_WinSum = 0; // Колличество выигрыша
    private ObscuredBool m_IsBonusGameActive = false; // Активена ли бонусная игра (true) или нет (false)
    private ObscuredInt m_BonusIconType = -1; // Тип Icon выпавшего при входе в бонусную игру
    private ObscuredInt m_BonusSpinCount = 0; // Количество спинов в бонусной игры
    public ObscuredBool m_IsTournamentActive = false; // Активные ли турниры
    private int m_TournamentBet = 10; // Ставка для турнира
    private float PlayWaitingEffectTime = 2f; // Время эфекта ожидания о нажатии кнопки Take Win

    // Эфекты из настроек
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale; // Текущий тип эфекта (С черным белим цветом иконок или без)

    void Start()
    {
        if (m_AdsSystem != null)
        {
            // Отображение и скачивание рекламы
            m_AdsSystem.ShowBanners();
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep; // Запрещаем телефону переходить в спящий режим
        // A low frame rate during loading. Init raises it to 40 with vsync once setup is done.
        QualitySettings.vSyncCount = 0; // Задаем параметры FPS
        Application.targetFrameRate = 10;
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        m_Audio = GetComponent<AudioSource>(); // Кэшируем компоненты которые будут использоватся в будущем
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();
        // Inspector values for offsets and scatter chance are replaced by the values held in
        // UserManager.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;
        // The key must be set before LoadPlayerStates reads any ObscuredPrefs value.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey; // Устанавливаем ключь к которому будут привязанны все сохраняемые данные
        LoadPlayerStates(); // Загрузжаем сохраняемые данные
        Init();
    }

    private void Init()
    {
        // Инициализируем  Pay Lines, барабаны, иконки, бонусную игру, риск игру, турнирную игру, справочник
        InitPayLines();
        InitReels();
        InitSymbols();
        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        // Устанавливаем параметр видимости для турнира или игры
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        if (m_IsBonusGameActive)
        {
            // Если активна бонусная игра
            if (m_BonusSpinCount > 0)
            {
                // Если колличество спинов бонусной игры больше нуля
                m_BonusGame.LoadGame(); // Загружаем бонусную игру
                // A saved bonus with spins left resumes by spinning at once. With zero spins left
                // it is dropped and base reels are shown.
                StartSpin(); // Запускаем вращения барабанов
            }
            else
            {
                // Если колличество спинов бонусной игры 0 или меньше - деактивируем бонусную игру
                m_IsBonusGameActive = false; 
                SetCurrentReel(false);
            }
        }

        // Если активти турниры
        if (m_IsTournamentActive)
        {
            m_TournamentGame.StartGame(); // Запускаем турнирную игру
        }

        // A win left uncollected in an earlier session is credited on load, unless a bonus is
        // still running and will keep adding to it.
        if (!m_IsBonusGameActive && m_WinSum > 0)
        {
            // Если кредит увеличился, то начисляем его на счет игрока  и обнуляем значения выигрышной суммы в слоте
            m_Credits += m_WinSum;
            AddTournamentsScore(m_WinSum); // Добавляем выигрышную сумма в текущий турнир
            m_WinSum = 0; 
        }

        WinText.text = UserManager.Instance.FormatCredits(m_WinSum); // Выводим текст выигрышной суммы
        CreditsText.text = UserManager.Instance.FormatCredits(m_Credits); // Выводим текст кредита игрока
        BetText.text = UserManager.Instance.FormatBet(GetBet() * m_ActivePayLinesCount); // Выводим текст общей ставки игрока
        BetLineText.text = UserManager.Instance.FormatBet(GetBet()); // Выводим текст ставки игрока
        UpdateBetLineControls(); // Обновляем состояния кнопок увеличения и уменьшения линий и ставок
        m_WonLines = new List<CWonLinePharaohsGold2>(); // Создаем новый массив выигрышных линий
        m_IsAutoSpin = false; // Авто спин выключен
        m_ScatterCount = 0; // Колличество Scatter выйгрышей в нуле
        QualitySettings.vSyncCount = 1; // Задаем параметры FPS
        Application.targetFrameRate = 40;
    }

    // Обновление всей игровой логики слота :
    void Update()
    {
        // The timer stops growing once it passes the debounce time, so it cannot overflow while
        // idle.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            // Обновление времени деактивации кнопок (Необходимо для деактивации кнопок при анимации)
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        if (m_CanShowStopSpinButton)
        {
            // Обновление времени для принудительной остановки вращения барабанов (при этом активируется кнопка и показывается)
            m_ShowStopSpinButtonTime += Time.deltaTime;
            if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
            {
                StopSpinButton.gameObject.SetActive(true);
                m_ShowStopSpinButtonTime = 0f;
                m_CanShowStopSpinButton = false;
            }
        }

        if (!m_IsWonEffectEnabled)
            // Если не активен выйгрышный эффект
            return;

        // Обновление времени эффектов выйгрыша
        m_WonEffectTime += Time.deltaTime;
        // Each won line stays lit for m_EffectTimeout seconds before HideWonEffect moves to the
        // next one.
        if (m_WonEffectTime > m_EffectTimeout)
        {
            // Если время эффекта истекло - Выключаем выйгрышный эффект
            HideWonEffect();
        }
    }

    // Запуск и остановка барабанов
    #region 

    /// <summary>
    /// Запуск барабана
    /// </summary>
    public void StartSpin()
    {
        m_ScatterCount = 0; // Колличество Scatter выйгрышей в нуле
        m_CanContinueSpin = true; // Можно ли прокрутить барабаны при Scatter анимации
        m_IsWonEffectEnabled = false; // Выключен выйгрышный эффект
        m_WonLinesIndex = 0; // Индекс выигрышных линий в нуле
        HideAllWonEffects(); // Выключение всех выйгрышных эффектов
        if (m_IsBonusGameActive)
        {
            // Если бонусная игра активна
            m_BonusSpinCount--; // Уменьшаем колличество бонусных спинов и выводим результат
            m_BonusGame.SetSpinCountText(m_BonusSpinCount);
        }
        else if (m_IsTournamentActive)
        {
            // Если активна турнирная игра то выводим результат
            m_TournamentGame.Spin();
        }
        else
        {
            // Only base game spins cost credit. Bonus spins use up the spin count, and tournament
            // spins are counted by the tournament game.
            m_Credits -=  GetBet() * m_ActivePayLinesCount; // Уменьшаем кредит игрока в зависимости от ставки и количество линий и выводим результат
            CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
            m_WasBonusGamePlaing = false; // Выходим из бонусного режима
        }
        SpinButton.interactable = false; // Выключаем кнопку Spin
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            // Если автоспин выключен и бонусная игра не активена - показываем кнопку принудительной остановки вращения барабанов 
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0f;
            AutoButton.gameObject.SetActive(true); // Показываем кнопку Auto
        }

        m_SpinedSymbolsCount = 0; // Устанавливаем 0 для обновления количества остановившихся иконок
        int reelsCount = m_Reels.Length;
        for (int i = 0; i < reelsCount; i++)
        {
            // Reels are started in checking direction, so the first reel to be checked stops
            // first. Delays go 0, 0.4, 0.8… s with ReelDelayTime 0.4.
            int index = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? i : reelsCount - 1 - i; // Индекс барабана в зависимости от направления проверки линий
            // The integer overload of Random.Range excludes the upper bound, so RandMin -5 and
            // RandMax 5 give offsets -5..4.
            int startSpinOffset = UnityEngine.Random.Range(RandMin, RandMax); // Рандомное смещение при остановке барабанов
            // Range(0,100) gives 0..99. When the roll is at or above ChanceGetScatterInBonusGame,
            // the reel is shifted to avoid a scatter. With a value of 2, a reel may show a scatter
            // on about 2 of 100 bonus starts.
            if (m_IsBonusGameActive && UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
            {
                 // Если бонусная игра активна и выпавший шанс - получения Scatter иконки в бонусной игре находится в процентном колличестве
                startSpinOffset =  m_Reels[index].GetSpinOffsetWithoutScatter(startSpinOffset); // Получаем смещение спина без Scatter иконки
            }
            // Each reel returns how many symbols will report a stop. The sum is counted down in
            // OnSymbolStopped.
            m_SpinedSymbolsCount += m_Reels[index].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, startSpinOffset); // Запуск барабанов
            m_SpinedReels[i] = 0;
        }
        UpdateBetLineControls(); // Обновляем состояния кнопок увеличения и уменьшения линий и ставок
        // Saved right after the bet is deducted, so a restart during the spin does not refund it.
        SavePlayerStates(); // Сохраняем состояния всех параметров игрока
        if (!m_IsBonusGameActive)
            m_Audio.PlayOneShot(ReelSpin); // Проигрываем аудио клип для барабанов (Если бонусная игра не активена)
    }

    /// <summary>
    /// Прерывает вращения барабанов
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop(); // Выключение всех звуков
        StopSpinButton.gameObject.SetActive(false); // Выключение кнопки
        m_CanShowStopSpinButton = false; // Выключение флага для показа кнопки
        // A forced stop also prevents the scatter spin extension for the rest of this spin.
        m_CanContinueSpin = false; // Нельзя продолжить вращения барабана
        int reelsCount = m_Reels.Length;
        for (int i = 0; i < reelsCount; i++)
        {
            m_Reels[i].StopSpin(); // Остановка барабанов
        }
    }
    #endregion

    // Геттеры :

    /// <summary>
    /// Получает Скорость прокарутки барабанов
    /// </summary>
    /// <returns></returns>
    public float GetSpinSpeed()
    {
        return SpinSpeed;
    }

    /// <summary>
    /// Получает размер ячейки
    /// </summary>
    /// <returns></returns>
    public Vector2 GetCellSize()
    {
        return CellSize;
    }

    /// <summary>
    /// Получает колличество барабанов
    /// </summary>
    /// <returns></returns>
    public int GetReelsCount()
    {
        return ReelsCount;
    }

    /// <summary>
    /// Получает выигрышную сумму
    /// </summary>
    /// <returns></returns>
    public long GetWinSum()
    {
        return m_WinSum;
    }

    /// <summary>
    /// Получает текущую ставку
    /// </summary>
    /// <returns></returns>
    public int GetBet()
    {
        return GetBetByIndex(m_BetLineIndex);
    }

    /// <summary>
    /// Получает стоимость по соответствующему индексу ставки
    /// </summary>
    /// <param name="BetIndex"></param>
    /// <returns></returns>
    public int GetBetByIndex(int BetIndex)
    {
        // In a tournament the bet is fixed and the index is ignored. With a tournament bet of 10,
        // every index gives 10.
        return (!m_IsTournamentActive) ? BetLineConfig[BetIndex] : m_TournamentBet;
    }

    /// <summary>
    /// Получает активию бонусной игры (true) и не активности
    /// </summary>
    /// <returns></returns>
    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    /// <summary>
    /// Устанавливает тип бонусной иконки
    /// </summary>
    /// <param name="_BonusType"></param>
    public void SetBonusIconType(ESymbolTypePharaohsGold2 _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    /// <summary>
    /// Получает тип бонусной иконки
    /// </summary>
    /// <returns></returns>
    public ESymbolTypePharaohsGold2 GetBonusIconType()
    {
        return (ESymbolTypePharaohsGold2)(int)m_BonusIconType;
    }

    /// <summary>
    /// Получает колличество бонусных спинов
    /// </summary>
    /// <returns></returns>
    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }
    /// <summary>
    /// Инициализация барабанов :
    /// </summary>
    private void InitReels()
    {
        // Инициализация базовых барабанов

        // Масив барабанов
        // Масив смещений выйгрышных иконок
        // Берем базовые барабаны в количестве равное ReelsCount, смещаем и инициализируем их
        m_Reels_Base = new CReelPharaohsGold2[ReelsCount];
        m_Reels_Bonus = new CReelPharaohsGold2[ReelsCount];
        m_SpinedReels = new int[ReelsCount];
            
        for (int i = 0; i < ReelsCount; i++)
        {
            // Reel objects from BaseReel are used directly, not instantiated, so the array needs
            // at least ReelsCount entries. Each one starts at a random offset.
            CReelPharaohsGold2 newReel = BaseReel[i];
            newReel.Init(this, i);

            newReel.GetComponent<Transform>().SetParent(transform);
            newReel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));

            m_Reels_Base[i] = newReel;
        }

        // Инициализация бонусных барабанов

        // Берем бонусные барабаны в количестве равное ReelsCount, смещаем и инициализируем их
        for (int i = 0; i < ReelsCount; i++)
        {
            CReelPharaohsGold2 newReel = BonusReel[i];
            newReel.Init(this, i);

            newReel.GetComponent<Transform>().SetParent(transform);
            newReel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));

            m_Reels_Bonus[i] = newReel;
        }

        // Shows the reel set that matches the loaded bonus state.
        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Отключает иконки базовой игры и активирует их для бонусной и наоборот в зависимости от параметра
    /// </summary>
    /// <param name="IsBonusGameActive"></param>
    public void SetCurrentReel(bool IsBonusGameActive)
    {
        if (!IsBonusGameActive)
        {
            // Если бонусная игра не активна - Выставляем барабаны основной игры и включаем их, а барабаны бонусной игры отключаем
            Debug.Log("SET BASE REELS");
            // m_Reels is the set used for spinning and evaluation. The other set has its symbols
            // deactivated.
            m_Reels = m_Reels_Base;
            SetVisibleStatusReel(m_Reels_Base, true);
            SetVisibleStatusReel(m_Reels_Bonus, false);

        }
        else
        {
            // Если бонусная игра активна - Выставляем барабаны бонусной игры и включаем их, а барабаны основной игры отключаем
            Debug.Log("SET BONUS REELS");
            m_Reels = m_Reels_Bonus; 
            SetVisibleStatusReel(m_Reels_Base, false);
            SetVisibleStatusReel(m_Reels_Bonus, true);
        }
    }

    /// <summary>
    /// Отключает или включает иконки в масиве в зависимости от параметра
    /// </summary>
    /// <param name="ReelList"></param>
    /// <param name="IsVisible"></param>
    private void SetVisibleStatusReel(CReelPharaohsGold2[] ReelList, bool IsVisible)
    {
        // Пробегает по масиву барабанов и включает или выключает их иконки в зависимости от значения
        foreach (CReelPharaohsGold2 reel in ReelList)
        {
            foreach (CSymbolPharaohsGold2 symbol in reel.m_Symbols)
            {
                symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    /// <summary>
    /// Инициализация Pay Lines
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

        int linesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[linesCount];
        for (int i = 0; i < linesCount; i++)
        {
            // Создаем копим базового Pay Line в количестве равное LinesCount
            CPayLine newLine = Instantiate(PayLineBase);
            newLine.Init(this, i, linesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false,
                PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            newLine.GetComponent<Transform>().SetParent(transform);
            m_PayLines[i] = newLine;
        }
    }

    /// <summary>
    /// Создает Scatter линию
    /// </summary>
    /// <param name="_Cells"></param>
    /// <returns></returns>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        // A new instance is created per evaluation and destroyed at the next CheckPayLines.
        CPayLine newLine = Instantiate(PayLineBase);
        newLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true,
            PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        newLine.GetComponent<Transform>().SetParent(transform);
        return newLine;
    }

    /// <summary>
    /// Инициализация иконок
    /// </summary>
    private void InitSymbols()
    {
        m_Symbols = new CSymbolPharaohsGold2[ReelsCount, SymbolsCount];
    }

    // Callbacks :

    /// <summary>
    /// Сalback вызывающийся при окончании прокрутки иконки
    /// </summary>
    /// <param name="_ReelIndex"></param>
    /// <param name="_SymbolIndex"></param>
    /// <param name="_Symbol"></param>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolPharaohsGold2 _Symbol)
    {
        // Only rows inside the visible field are recorded. Symbols reported with other indices are
        // ignored here.
        if (_SymbolIndex >= 0 && _SymbolIndex < SymbolsCount)
        {
            m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol; // Запоминаем иконку на игровом поле
            m_SpinedReels[_ReelIndex]++; // Увеличиваем на единицу колличество остановившихся иконок барабана
            if (_Symbol.GetSymbolType() == ESymbolTypePharaohsGold2.ST_SCATTER)
            {
                m_ScatterCount++; // Увеличиваем Scatter количество иконок на единицу если найдена Scatter иконка
            }

            int reelsCount = m_Reels.Length; // Получаем количество барабанов

            // Runs once per reel, when its last visible symbol has settled.
            if (m_SpinedReels[_ReelIndex] == SymbolsCount)
            {
                // Если текущий выставленный индекс прокрутки иконки соответствует колличеству иконок в столбце то запускаем Scatter анимацию если найден Scatter
                bool isScatterReel = false;
                for (int i = 0; i < SymbolsCount; i++)
                {
                    if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypePharaohsGold2.ST_SCATTER)
                    {
                        isScatterReel = true;
                        break;
                    }
                }

                // A scatter sound plays only while three scatters can still be reached. The test
                // adds the scatters seen so far to the reels still to stop. With 5 reels, if reel
                // 1 stops holding the first scatter, 1 + 5 - 1 - 1 = 4 >= 3, so Scatters[0] plays.
                // If the last reel (index 4) stops with 2 scatters in total, 2 + 0 = 2 < 3, so the
                // plain ReelStop clip plays. Scatters must hold an entry for every scatter count
                // that can occur, because it is indexed by m_ScatterCount - 1.
                bool isScatterContinue = isScatterReel && (m_ScatterCount + reelsCount - _ReelIndex - 1) >= 3;
                AudioClip stopClip = isScatterContinue ? Scatters[m_ScatterCount - 1] : ReelStop; // Текущий скаттер звук
                m_Audio.PlayOneShot(stopClip); // Получаем и присваиваем аудио клип для проигрывания

                // Extends the spin of the remaining reels at most once per spin, since
                // m_CanContinueSpin is cleared here and by StopSpin. It needs at least two
                // scatters already on the field and at least one reel still to stop.
                if (m_CanContinueSpin && m_ScatterCount >= 2 && _ReelIndex < reelsCount - 1)
                {
                    // Waits for the stop or scatter clip to finish before switching to the bonus
                    // spin loop, so the clip is not cut off.
                    StartCoroutine(DelayAction(stopClip.length, () => 
                    {
                        m_Audio.Stop();
                        m_Audio.PlayOneShot(ReelSpinBonus); // Непрерывно проигрываем аудио клип вращения барабанов
                    }));
                    float spinTime = ScatterSpinTime;
                    // Each later reel spins half a ScatterSpinTime longer than the one before.
                    // With 1.5 s, 5 reels and trigger reel 1, reels 2, 3 and 4 get 1.5, 2.25 and
                    // 3.0 s.
                    for (int i = _ReelIndex; i < reelsCount - 1; i++)
                    {
                        m_Reels[i + 1].ContinueSpin(spinTime, ScatterSpinSpeed); // Продолжаем вращение следующих барабанов
                        spinTime += ScatterSpinTime / 2;
                    }
                    m_CanContinueSpin = false;
                }
            }
        }
    }

    /// <summary>
    /// Сalback вызывающийся при остановке иконки
    /// </summary>
    /// <param name="_ReelIndex"></param>
    /// <param name="_SymbolIndex"></param>
    /// <param name="_Symbol"></param>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolPharaohsGold2 _Symbol)
    {
        // Evaluation waits until every symbol started in StartSpin has reported a stop.
        m_SpinedSymbolsCount--; // Уменьшаем на единицу колличество иконок для остановшения
        if (m_SpinedSymbolsCount > 0)
            return;

        m_Audio.Stop(); // Отключаем аудио клипы (Вращения барабанов)

        // После остановшения всех иконок - проверяем Pay Lines
        StartCoroutine(DelayAction(ReelStop.length, () =>
        {
            CheckPayLines();
            StopSpinButton.gameObject.SetActive(false);
            m_CanShowStopSpinButton = false;
        }));
    }

    // Риск игра :

    /// <summary>
    /// После закрытия панели бонусной игры
    /// </summary>
    /// <param name="_IsBonusGameActive"></param>
    /// <param name="_IsBonusGameFinished"></param>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        // The argument is the bonus flag as passed to ShowPanel before the scatter win set it.
        // True means a retrigger inside a running bonus, false means the first entry.
        var prevIsBonusGameActive = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_IsAutoSpin = false;
        // A finished bonus leaves the win pending until Take or Risk. m_WasBonusGamePlaing lets
        // the video ad run once after Take.
        if (_IsBonusGameFinished)
        {
            // Если Бонусная игра окончена - Выключаем бонусный режим, выставляем тип иконки на INVALID и включаем эффект ожидания нажатия кнопки Take Win
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypePharaohsGold2.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (prevIsBonusGameActive)
        {
            // Иначе - Если Бонусная игра не окончена - Сохраняем состояние и начинаем вращения барабанов после задержки
            float delayTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(delayTime, () => {
                StartSpin();
            }));
        }
        else
        {
            StartSpin(); // Иначе - Начинаем вращения барабанов
        }
    }

    /// <summary>
    /// Выбрана одна из карточек в рискгейм игре (Устанавливаем состояния кнопок как недоступные)
    /// </summary>
    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// После окончания рискгейм игры
    /// </summary>
    /// <param name="_Result"></param>
    public void OnRiskGameFinished(ERiskResult _Result)
    {
        RiskButton.interactable = true; // Включаем кнопку Риск
        // A loss zeroes the win and swaps Risk for the close button. A draw keeps the win
        // unchanged, and a win doubles it (100 becomes 200).
        if (_Result == ERiskResult.RR_Lost)
        {
            // Если проигрыш - Отключаем кнопку Риск, заменяем ее на Ок, обнуляем выйгрышную сумму подсчитывая и проигрываем звук проигрыша
            TakeButton.interactable = false; // Выключаем кнопку Take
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
            TakeButton.interactable = true; // Включаем кнопку Take
            PlayWaitingTakeWon(); // Играем эфект ожидания нажатия кнопки Take Win
            if (_Result == ERiskResult.RR_DeadHeat)
            {
                // Если ничья - То ничего не происходит
                return;
            }
            // Иначе - Если победа - Удмножаем выйгрышную стоимость и подсчитывая и проигрываем звук победы
            m_WinSum *= 2;
            WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
            SetTournamentsWin(m_WinSum);
            SavePlayerStates();
            m_Audio.PlayOneShot(RiskWon);
        }
    }

    /// <summary>
    /// После закрытия окна риск игры
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits(); // Проверяем кредит игрока и устанавливаем текста
        CheckTournamentsGame(); // Проверяем выйграна ли решающая сумма в текущем турнире
    }

    // Вспомогательные
    #region 

    /// <summary>
    /// Выход в лобби
    /// </summary>
    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose); // Играем аудио клип для кнопки выход
        StartCoroutine(DelayAction(ExitTimeout, () =>
        {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown(); // Отключаем рекламу
            }
            SceneManager.LoadScene("Lobby"); // Загружаем сцену
        }));
    }

    /// <summary>
    /// Выход на сцену бесплатных кредитов
    /// </summary>
    public override void ExitToFreeCredits()
    {
        m_ButtonsAudio.PlayOneShot(BackClose); // Играем аудио клип для кнопки выход
        StartCoroutine(DelayAction(ExitTimeout, () =>
        {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown(); // Отключаем рекламу
            }
            // The previous scene is stored so the free credits screen can return here.
            UserManager.Instance.SetPreviorsScene("Slot1"); // Сохраняем предыдущую сцену
            SceneManager.LoadScene("FreeCredits"); // Загружаем сцену бесплатных кредитов
        }));
    }

    /// <summary>
    /// Выход на сцену турниров
    /// </summary>
    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose); // Играем аудио клип для кнопки выход
        StartCoroutine(DelayAction(ExitTimeout, () =>
        {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown(); // Отключаем рекламу
            }
            SceneManager.LoadScene("TournamentsMenu"); // Запускаем сцену турниров
        }));
    }

    /// <summary>
    /// Увеличить активирующиеся линии
    /// </summary>
    public void IncActivePayLines()
    {
        SetActivePayLinesCount(m_ActivePayLinesCount + 1);
    }

    /// <summary>
    /// Уменьшить активирующиеся линии
    /// </summary>
    public void DecActivePayLines()
    {
        SetActivePayLinesCount(m_ActivePayLinesCount - 1);
    }

    /// <summary>
    /// Увеличить ставку линии
    /// </summary>
    public void IncBetLine()
    {
        SetBetLineIndex(m_BetLineIndex + 1);
    }

    /// <summary>
    /// Уменьшить ставку линии
    /// </summary>
    public void DecBetLine()
    {
        SetBetLineIndex(m_BetLineIndex - 1);
    }

    /// <summary>
    /// Для программистов, тестирования - Активировать бонусную игру
    /// </summary>
    public void OnCheatBonusButtonClick()
    {
        // Enters the bonus with 5 spins the same way a scatter win does, passing the flag from
        // before the change.
        m_BonusSpinCount = 5;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
        if (m_IsTournamentActive && !m_IsBonusGameActive)
        {
            m_TournamentGame.SetUIVisible(false, true);
        }
        m_IsBonusGameActive = true;
    }

    /// <summary>
    /// Для программистов, тестирования - Включить или выключить отладочную панель
    /// </summary>
    public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    /// <summary>
    /// Открытие справочника
    /// </summary>
    public void OnInfoButtonClick()
    {
        if (!IsButtonClickEnabled()) {
            return;
        }
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_MenuInfo.ShowInfoMenu(); // Показываем окно справочника
        TryUpdateMenuInfo();
        m_ButtonsAudio.PlayOneShot(InfoClose); // Проигрываем звук открытия и закрытия меню
    }

    /// <summary>
    /// Включить автоспин
    /// </summary>
    public void OnAutoButtonClick()
    {
        if (!IsButtonClickEnabled()) {
            return;
        }
        m_IsAutoSpin = true;
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(true);
        SpinButton.interactable = false;
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_ButtonsAudio.PlayOneShot(AutoStart); // Проигрываем аудио клип
    }

    /// <summary>
    /// Выключить автоспин
    /// </summary>
    public void OnStopAutoButtonClick()
    {
        if (!IsButtonClickEnabled()) {
            return;
        }
        m_IsAutoSpin = false;
        if (m_IsWonEffectEnabled)
        {
            // Если включен выигрышный эффект - Переключаем в нужный нам положения кнопки
            AutoButton.gameObject.SetActive(false);
            TakeButton.gameObject.SetActive(true);
            RiskButton.gameObject.SetActive(true);
            SpinButton.interactable = true;
        }
        else
        {
            AutoButton.gameObject.SetActive(true); // Переключаем в нужный нам положения кнопкм
        }
        StopAutoButton.gameObject.SetActive(false);
        m_ButtonsAudio.PlayOneShot(AutoStop); // Проигрываем аудио клип
    }

    /// <summary>
    /// Инициализация процесса Take выйгрыша
    /// </summary>
    public void OnTakeButtonClick()
    {
        if (!IsButtonClickEnabled()) {
            return;
        }
        // The risk panel is closed first so its buttons are reset before the win is credited.
        if (m_IsRiskGameActive)
        {
            // Если Риск игра активна - Заканчиваем ее
            OnCloseRiskButtonClick();
        }
        StopWaitingEfect(); // Останавливаем что происходит в ожидании 
        TakeButton.gameObject.SetActive(false); // Закрываем кнопку Take Win и Риск
        RiskButton.gameObject.SetActive(false);
        TakeWin(); // Берем выйгрыш
        TryShowVideoAds();
    }

    /// <summary>
    /// Инициализация Риск игры
    /// </summary>
    public void OnRiskButtonClick()
    {
        m_IsRiskGameActive = true; // Активируем риск игру
        StopWaitingEfect(); // Останавливаем что происходит в ожидании
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects(); // Скрываем все выигрышные эффекты
        RiskButton.interactable = false; // Отключаем возможность нажатия
        m_RiskGame.ShowPanel(); // Показываем окно риск игры
    }

    /// <summary>
    /// Закрытие Риск игры
    /// </summary>
    public void OnCloseRiskButtonClick()
    {
        m_ButtonsAudio.PlayOneShot(InfoClose); // Играем звук закрытия меню
        m_IsRiskGameActive = false; // Деактивируем Риск игру
        m_RiskGame.HidePanel(); // Закрываем окно риск игры
        RiskButton.gameObject.SetActive(false);
        RiskButton.interactable = true;
        CloseRiskButton.gameObject.SetActive(false);
        TakeButton.gameObject.SetActive(false);
        TakeButton.interactable = true;
        TryShowVideoAds();
    }

    /// <summary>
    /// Подсчитывание выйгрыша и добавления его в общий счет
    /// </summary>
    private void TakeWin()
    {
        m_IsWonEffectEnabled = false; // Выключаем выигрышный эффект 
        m_WonLinesIndex = 0; // Сбрасываем индекс выйгрышный линий
        HideAllWonEffects(); // Скрываем все выигрышные эффекты
        m_Credits += m_WinSum; // Добавляем выигрышную суммы в кредит игрока
        // Credit already includes the win here. Take feedback, tournament score and reset run only
        // for a positive win.
        if (m_WinSum > 0 && m_Credits > 0)
        {
            // Если выигрышная сумма и кредит игрока больше нуля - Проигрываем аудио клип, обнуляем выигрышную сумму и выводим значения
            m_Audio.PlayOneShot(TakeWon);
            CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
            WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
            SetTournamentsWin(m_WinSum);
            SavePlayerStates(); //Сохраняем состояние всех игровых параметров
        }
        CheckCredits(); // Проверяем кредит игрока
        CheckTournamentsGame(); // Проверяем выйграна ли решающая сумма в текущем турнире
    }

    /// <summary>
    /// Проверка кредит игрока
    /// </summary>
    /// <returns></returns>
    private bool CheckCredits()
    {
        // Пропускаем проверку если турнир
        if (m_IsTournamentActive)
            return true;

        bool isCanActivateOnePayLine = false;

        // The pending win counts as credit when checking whether the current bet is affordable.
        long totalCredits = m_Credits + m_WinSum;

        // Если кредит игрока равен нулю - Сначало проверяет можно ли уменьшить ставку для возможного кредитования игрока 

        // Уменьшает значения ставок до тех пор пока игрок опять не сможет сделать ставку
        for (int i = m_BetLineIndex; i >= 0; i--)
        {
            if (GetBetByIndex(i) * m_ActivePayLinesCount <= totalCredits)
            {
                m_BetLineIndex = i;
                break;
            }
        }

        // Уменьшает значения линий до тех пор пока игрок опять не сможет сделать ставку по всем линиям
        for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if (GetBet() * i <= totalCredits)
            {
                m_ActivePayLinesCount = i;
                isCanActivateOnePayLine = true;
                break;
            }
        }

        UpdateBetLineControls(); // Обновляем значения кнопок отвечающих за ставки и количество выводимых линий

        // Если у пользователя нет кредита - восстанавливаем кредит и проигрываем рекламный ролик
        if (!isCanActivateOnePayLine)
        {
            m_Credits = 1000; // Устанавливаем кредит игрока на нужное нам значения
            CreditsText.text = UserManager.Instance.FormatCredits(m_Credits); // Выводим текст
            if (m_AdsSystem != null)
            {
                // Проигрываем рекламу только если реклама доступна
                m_AdsSystem.ShowVideo();
            }
            return CheckCredits();
        }

        return true;
    }

    /// <summary>
    /// Окончание игры
    /// </summary>
    public void GameOver()
    {
        // При окончание игры отключаются все кпопки, проигрывается звук закрытия меню и открывается окно окончания игры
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
    #endregion
    /// <summary>
    /// Устанавливает количество активирующихся линий
    /// </summary>
    /// <param name="_Count"></param>
    private void SetActivePayLinesCount(int _Count)
    {
        if (!IsButtonClickEnabled()) {
            return;
        }
        // The line count is kept within 1 and the number of configured pay lines.
        if (_Count < 1 || _Count > m_PayLines.Length)
            return;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        // Old lines are hidden before the new count is shown, so lowering the count leaves no
        // stale lines.
        for (int i = 0; i < m_ActivePayLinesCount; i++)
        {
            m_PayLines[i].HideLine();
        }
        m_ActivePayLinesCount = _Count;
        for (int i = 0; i < m_ActivePayLinesCount; i++)
        {
            m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
        }
        UpdateBetLineControls(); // Обновляет видимость и состояния кнопок увеличения и уменьшения линии и ставки
        TryUpdateMenuInfo();
        m_ButtonsAudio.PlayOneShot(Lines);
        SavePlayerStates(); // Сохраняет состояния всех игровых параметров
    }

    /// <summary>
    /// Устанавливает индекс ставки
    /// </summary>
    /// <param name="_Index"></param>
    private void SetBetLineIndex(int _Index)
    {

        if (!IsButtonClickEnabled()) {
            return;
        }
        // The index must stay inside BetLineConfig.
        if (_Index < 0 || _Index >= BetLineConfig.Length)
            return;

        m_BetLineIndex = _Index;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        UpdateBetLineControls(); // Обновляет видимость и состояния кнопок увеличения и уменьшения линии и ставки
        TryUpdateMenuInfo();
        m_ButtonsAudio.PlayOneShot(Bet);
        SavePlayerStates(); // Сохраняет состояния всех игровых параметров
    }

    /// <summary>
    /// Обновляет контролеры ставок и линий
    /// </summary>
    private void UpdateBetLineControls()
    {
        // Выводим текст
        BetText.text = UserManager.Instance.FormatBet(GetBet() * m_ActivePayLinesCount); // Общая ставка: ставка * количество линий
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = UserManager.Instance.FormatBet(GetBet());

        // Проверяет можно ли увеличить количество линий
        bool canIncLines = m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits; 
        // Можно ли увеличить ставку
        bool canIncBets = m_BetLineIndex < BetLineConfig.Length - 1 && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;  
        // Можно ли нажимать на кнопки
        bool canButtonUse = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

        // Обновляем все параметры кнопок в соответсвии с проверками
        IncLinesButton.interactable = canButtonUse && canIncLines;
        IncBetLineButton.interactable = canButtonUse && canIncBets;
        DecLinesButton.interactable = canButtonUse && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = canButtonUse && m_BetLineIndex > 0;
        // Lines above the active count are always hidden. This also clears lines left visible
        // after the count was lowered.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
        {
            m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// Устанавливает видимость игровых паремтров
    /// </summary>
    /// <param name="_IsVisible"></param>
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

        // Деактивируются все Pay Lines
        if (!_IsVisible)
        {
            int count = m_PayLines.Length;
            for (int i = 0; i < count; i++)
            {
                m_PayLines[i].HideLine();
            }
        }
    }

    /// <summary>
    /// Устанавливает текстовые значения для Pay Lines меню
    /// </summary>
    private void TryUpdateMenuInfo()
    {
        // Установка значение только если он активен 
        if (!m_MenuInfo.isActiveAndEnabled)
            return;

        m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
    }

    /// <summary>
    /// Перемещение позиции иконки
    /// </summary>
    /// <param name="_Coord"></param>
    /// <returns></returns>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        // Centres the field on the middle reel and row using integer division. With 5 reels, x = 0
        // maps to (0 - 2) * 1.4 = -2.8.
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Получает левую позицию текста
    /// </summary>
    /// <param name="_SymbolIndex"></param>
    /// <returns></returns>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        // Labels of one row fan out around the row centre. The per-row counter 0,1,2,3,4 maps to
        // 0,-2,2,-4,4 and then, by integer division, to slots 0,-1,1,-2,2. With a cell height of
        // 1.28 and 5 labels, a slot is 0.256, so the offsets are 0, -0.256, 0.256, -0.512 and
        // 0.512. The counter only grows and is zeroed only in InitPayLines.
        float symbolH = (CellSize.y / LabelOnSymbol);
        int positionIndex = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex]++;

        if (positionIndex % 2 != 0)
        {
            positionIndex = -positionIndex - 1;
        }
        return (positionIndex / 2) * symbolH;
    }

    /// <summary>
    /// Получает правую позицию текста
    /// </summary>
    /// <param name="_SymbolIndex"></param>
    /// <returns></returns>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        // Same alternating slot scheme as the left labels, using its own counter. Example: the
        // fourth call for a row returns -2 * 0.256 = -0.512.
        float symbolH = (CellSize.y / LabelOnSymbol);
        int positionIndex = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex]++;

        if (positionIndex % 2 != 0)
        {
            positionIndex = (positionIndex * -1) - 1;
        }
        return (positionIndex / 2) * symbolH;
    }

    /// <summary>
    /// Проверка Pay Lines
    /// </summary>
    private void CheckPayLines()
    {
        // Every line and scatter win in a bonus spin is multiplied by 3, and by 1 otherwise.
        long win = IsBonusGameActive() ? 3 : 1;
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        // Scatter lines are new instances created by CreateScatterLine for each evaluation, so
        // they are destroyed here. Configured pay lines from m_PayLines are kept and reused.
        foreach (var WonLine in m_WonLines)
            if (System.Array.IndexOf(m_PayLines, WonLine.m_PayLine) < 0)
                Destroy(WonLine.m_PayLine.gameObject);
        m_WonLines.Clear();

        // Пробегает по всем активированным линиям
        for (int lineIndex = 0; lineIndex < m_ActivePayLinesCount; lineIndex++)
        {
            // Параметры для полной линии
            List<int> symbolIDs = new List<int>();
            List<CSymbolPharaohsGold2> symbols = new List<CSymbolPharaohsGold2>();

            // Параметры для Wild иконок
            List<int> wildSymbolIDs = new List<int>();
            List<CSymbolPharaohsGold2> wildSymbols = new List<CSymbolPharaohsGold2>();

            Vector2[] lineCells = PayLinesConfig.GetLineCells(lineIndex); // Получаем все ячейки для линии
            int iFirst = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? 0 : (lineCells.Length - 1);

            bool symbolIsWild = false; // Выключен флаг преобразования иконки в тип Wild
            CSymbolPharaohsGold2 firstSymbol = m_Symbols[(int)lineCells[iFirst].x, (int)lineCells[iFirst].y]; // Получаем первый символ в линии и получаем его тип
            ESymbolTypePharaohsGold2 firstSymbolType = firstSymbol.GetSymbolType();
            // A leading wild leaves the line type unknown (ST_INVALID), so the first non-wild
            // symbol found later decides what the line pays for.
            ESymbolTypePharaohsGold2 symbolType = (firstSymbolType == ESymbolTypePharaohsGold2.ST_WILD) ? ESymbolTypePharaohsGold2.ST_INVALID : firstSymbolType;
            bool symbolIsNoWild = false;

            symbolIDs.Add(iFirst); // Добавляем первый индекс в линию (получаем порядок индекса очков в зависимости от его позиции на данный момент)
            symbols.Add(firstSymbol);
            if (firstSymbol.GetSymbolType() != ESymbolTypePharaohsGold2.ST_WILD)
            {
                symbolIsNoWild = true;
            }

            if(firstSymbolType == ESymbolTypePharaohsGold2.ST_WILD)
            {                
                wildSymbolIDs.Add(iFirst);
                wildSymbols.Add(firstSymbol);
                symbolIsWild = true;
            }

            bool wildFound = false;
            ESymbolTypePharaohsGold2 beforeSymbolType = ESymbolTypePharaohsGold2.ST_WILD;
            for (int i = 1; i < lineCells.Length; i++)
            {
                int iCurrent = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? i : (iFirst - i);
                CSymbolPharaohsGold2 currentSymbol = m_Symbols[(int)lineCells[iCurrent].x, (int)lineCells[iCurrent].y];
                ESymbolTypePharaohsGold2 currentID = currentSymbol.GetSymbolType();
                // The run ends at any scatter, or at a non-wild symbol that differs from the type
                // already fixed. Wilds continue any run.
                if ((currentID == ESymbolTypePharaohsGold2.ST_SCATTER || symbolType == ESymbolTypePharaohsGold2.ST_SCATTER) ||
                   (symbolType != ESymbolTypePharaohsGold2.ST_INVALID &&
                    symbolType != currentID &&
                    currentID != ESymbolTypePharaohsGold2.ST_WILD))
                {
                    // ID - Не одинаковые и один из не Wild - Заканчиваем проверку
                    break;
                }

                // The latest non-wild symbol replaces firstSymbol, so cost and minimum size come
                // from the matched symbol and not from a leading wild.
                if (currentID != ESymbolTypePharaohsGold2.ST_WILD)
                {
                    // Если текущий тип не равен Wild - Запоминаем тип и иконку для подсчета очков
                    symbolType = currentID;
                    firstSymbol = currentSymbol;
                }
                else
                {
                    symbolIsWild = true;
                }

                symbolIDs.Add(iCurrent);
                symbols.Add(currentSymbol);
                if (currentID != ESymbolTypePharaohsGold2.ST_WILD)
                {
                    symbolIsNoWild = true;
                }

                // firstSymbolType is overwritten with the previous type on each step, so this
                // collects only the unbroken run of wilds from the start of the line.
                if (firstSymbolType == ESymbolTypePharaohsGold2.ST_WILD && currentID == ESymbolTypePharaohsGold2.ST_WILD && !wildFound)
                {
                    wildSymbolIDs.Add(iCurrent);
                    wildSymbols.Add(currentSymbol);
                }
                beforeSymbolType = currentID;
                // From here on, firstSymbolType means "type of the previous cell" for the wild-run
                // test above.
                firstSymbolType = currentID;
            }

            // Очищает WildSymbols если они не идут подряд от начала к концу (для хоть какого то очка) иначе очки будут от каждой WildSymbols
            for (int i = 0; i < wildSymbolIDs.Count; i++)
            {
                if (wildSymbolIDs[i] != (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? i : (iFirst - i)))
                {
                    wildSymbolIDs.Clear();
                    wildSymbols.Clear();
                }
            }

            int symbolCount = symbolIDs.Count;
            int symbolMinSize = firstSymbol.GetMinSize();
            int wildCount = wildSymbolIDs.Count;
            // With no wilds, the wild minimum defaults to the reel count. With 5 reels, wildCount
            // 0 < 5 always holds, so only the symbol run decides below.
            int wildMinSize = GetReelsCount();
            if (wildCount != 0)
            {
                wildMinSize = wildSymbols[0].GetMinSize();
            }

            // Если количество типов иконок значение не находится в масиве выплат - Проверяем следующую Pay Line
            if ((symbolCount < symbolMinSize)&&(wildCount < wildMinSize))
            {
                continue;
            }

            // Wilds double a mixed run. A run of wilds only (symbolIsNoWild false) is paid at the
            // wild's own cost without doubling.
            long wildMultiplier = symbolIsWild ? 2 : 1;
            if (!symbolIsNoWild)
            {
                wildMultiplier = 1;
            }
            // Cost is cast to long so the product is computed in long. Example: cost 50, bet 10,
            // wild doubling 2, bonus multiplier 3 gives 50 * 10 * 2 * 3 = 3000.
            long winSum = (long)firstSymbol.GetCost(symbolCount) * GetBet() * wildMultiplier * win;

            long wildWinSum = 0;
            if (wildCount != 0)
            {
                wildWinSum = (long)wildSymbols[0].GetCost(wildCount) * GetBet() * win;
            }

            // Если выйгрышная сумма Pay Line иконки не меньше Wild иконки - Подсчитываем кредит игрока и показываем эффект
            if (winSum >= wildWinSum)
            {
                float showTime = WonEffectTime;
                EWonType wonType = EWonType.WT_BASE;

                AudioClip clip = IconsWonScatter;
                // Per-symbol clip lists are indexed by symbol type. A negative type has no entry,
                // so scatter clips are used instead.
                if (((int)symbolType) >= 0) clip = IconsWonShort[(int)symbolType]; // Short

                // With the thresholds 2 and 5, a run of up to 2 symbols uses the short clip, 3–4
                // the middle clip, and 5 or more the long clip and the WT_EXTRA effect.
                if (symbolCount > ShortWonEffectIconCount && symbolCount < ExtraWonEffectIconCount)
                {
                    showTime = WonEffectTime;
                    wonType = EWonType.WT_BASE;
                    if (((int)symbolType) >= 0) clip = IconsWonMiddle[(int)symbolType]; //Middle
                    else clip = IconsWonScatter;

                }
                else if (symbolCount >= ExtraWonEffectIconCount)
                {
                    showTime = ExtraWonEffectTime;
                    wonType = EWonType.WT_EXTRA;
                    if (((int)symbolType) >= 0) clip = IconsWonLong[(int)symbolType]; // Long
                    else clip = IconsWonScatterLong;
                }

                SetGreyscaleIconMode(); // Окрашивает иконки в черно-белый цвет
                foreach (var symbol in symbols)
                {
                    symbol.ShowWonEffect(wonType); // Проигрываем анимации
                }
                m_WonLines.Add(new CWonLinePharaohsGold2(winSum, m_PayLines[lineIndex], symbolIDs, symbols,
                    showTime, wonType, m_Audio, clip)); // Добавление выйгрышной линии
                m_WinSum += winSum; // Добавляем кредит в выйгрышную сумму
            }
            else
            {
                // Иначе - Если выйгрышная сумма Wild иконки выше - Подсчитываем кредит и показываем эффект
                SetGreyscaleIconMode(); // Окрашивает иконки в черно-белый цвет
                AudioClip clip = IconsWonShort[(int)ESymbolTypePharaohsGold2.ST_WILD];
	            // Same short, middle and long thresholds as the full line, applied to the
	            // wild-only run.
	            if (wildSymbolIDs.Count > ShortWonEffectIconCount && wildSymbolIDs.Count < ExtraWonEffectIconCount)  
	            {
	                clip = IconsWonMiddle[(int)ESymbolTypePharaohsGold2.ST_WILD];
	            }
	            else if (wildSymbolIDs.Count >= ExtraWonEffectIconCount)
	            {
	                clip = IconsWonLong[(int)ESymbolTypePharaohsGold2.ST_WILD];
	            }
                foreach (var symbol in wildSymbols)
                {
                    symbol.ShowWonEffect(EWonType.WT_BASE); // Проигрываем анимации
                }

                m_WonLines.Add(new CWonLinePharaohsGold2(wildWinSum, m_PayLines[lineIndex], wildSymbolIDs, wildSymbols,
                    WonEffectTime, EWonType.WT_BASE, m_Audio, clip)); // Добавление выйгрышной линии
                m_WinSum += wildWinSum; // Добавляем кредит в выйгрышную сумму
            }
        }

        // Активируем скаттер выйгрыш
        List<Vector2> scatterCells = new List<Vector2>();
        List<int> scatterSymbolIDs = new List<int>();
        List<CSymbolPharaohsGold2> scatterSymbols = new List<CSymbolPharaohsGold2>();
        int scatterCount = 0;
        for (int x = 0; x < ReelsCount; x++)
        {
            for (int y = 0; y < SymbolsCount; y++)
            {
                CSymbolPharaohsGold2 symbol = m_Symbols[x, y];
                if (symbol.GetSymbolType() != ESymbolTypePharaohsGold2.ST_SCATTER)
                    continue;

                scatterCells.Add(new Vector2(x, y));
                scatterSymbols.Add(symbol);
                scatterSymbolIDs.Add(scatterCount++);
            }
        }

        // Если найдены Скаттеры и их количество выше чем нужно для их получения
        if (scatterSymbols.Count > 0 && scatterSymbols[0].GetMinSize() <= scatterCount)
        {
            SetGreyscaleIconMode(); // Окрашивает иконки в черно-белый цвет
            CPayLine scatterLine = CreateScatterLine(scatterCells);
            // Scatters pay on the total bet, not on one line. Example: cost 5, bet 10, 20 lines,
            // base game gives 5 * 10 * 20 * 1 = 1000.
            long winSum = (long)scatterSymbols[0].GetCost(scatterCount) * GetBet() * m_ActivePayLinesCount * win;
            AudioClip clip = scatterCount >= 3 ? IconsWonScatterLong : IconsWonScatter;
            // Three or more scatters make a WT_SCATTER line. When its effect ends, HideWonEffect
            // enters the bonus game, so Take and Risk are locked meanwhile.
            if (scatterCount >= 3)
            {
                m_WonLines.Add(new CWonLinePharaohsGold2(winSum, scatterLine, scatterSymbolIDs, scatterSymbols,
                    ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, clip)); // Добавление выйгрышной линии
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(new CWonLinePharaohsGold2(winSum, scatterLine, scatterSymbolIDs, scatterSymbols,
                    ScatterEffectTime, EWonType.WT_BASE, m_Audio, clip)); // Добавление выйгрышной линии
                foreach (var symbol in scatterSymbols)
                {
                    symbol.ShowWonEffect(EWonType.WT_BASE); // Проигрываем анимации
                }
            }
            m_WinSum += winSum;
        }

        WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // Если нету кредита - Уменьшаем ставку игрока
        if (!m_IsTournamentActive)
        {
            if (!CheckCredits())
            {
                return;
            }
        }

        // Выводим значения выйгрыша в бонусную игру
        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // Проверяем можно ли продолжить игру после окончания игры
        if (m_WonLines.Count == 0)
        {
            // With no win, this is where a finished tournament ends the game. A false result means
            // GameOver has already run.
            if (!CheckTournamentsGame())
            {
                return;
            }
        }

        // Активируем, выключаем нужные кнопки для состояния Take BUtton
        if (!m_IsAutoSpin)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        // Если выйгрыш был - Выводим выйгрышный эффект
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
            //Если не было выйгрыша при бонусной игре то после задержки продолжаем бонусную игру
            float delayTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(delayTime, () =>
            {
                OnBonusEffectFinished();
            }));
        }
        else if (m_IsAutoSpin)
        {
            // Иначе - Если Автоспин активен - Берем выйгрыш и начинаем новое вращения барабанов
            TakeWin();
            // An auto spin with no win still goes through TakeWin, which rechecks credit and the
            // tournament before the next spin.
            StartCoroutine(DelayAction(AutoSpinTimeout, () =>
            {
                StartSpin();
            }));
        }
    }

    /// <summary>
    /// Окраска иконок для первый выйардышной линии в черно-белый цвет
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        // Greyscale is applied only for the first won line of an evaluation, while m_WonLines is
        // still empty, and only in grayscale effect mode.
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count > 0)
            return;

        foreach (CSymbolPharaohsGold2 symbol in m_Symbols)
        {
            if (symbol != null)
            {
                symbol.SetGrayScaleMode();
            }
        }
    }

    /// <summary>
    /// Отображение выйгрышных эффектов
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
    /// Скрытие всех выигрышных эффектов
    /// </summary>
    private void HideAllWonEffects()
    {
        // Выключение всех аудио клипов
        if (m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }

        // Завершение всех выигрышных линий
        foreach (CPayLine line in m_PayLines)
        {
            line.HideOutLines();
            line.SetLabelBaseColor();
        }

        // Скрывает все эффекты выигрыша
        foreach (CSymbolPharaohsGold2 symbol in m_Symbols)
        {
            if (symbol != null)
            {
                symbol.SetBaseColor();
                symbol.HideWonEffect();
            }
        }

        // Скрывает все выигрышные линии
        if (m_WonLines != null)
        {
            foreach (CWonLinePharaohsGold2 line in m_WonLines)
            {
                line.HideWonEffect(false);
            }
        }
    }

    /// <summary>
    /// Отображение выйгрышных эффектов
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor(); // Затемняем иконки и тексты линий
        CWonLinePharaohsGold2 wonLine = m_WonLines[m_WonLinesIndex];

        // Получаем время выйгрышного эффекта, первый раз или нет
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? wonLine.GetShowTime() : WonEffectShowSecondTime;

        // Если линия это Скетерная линия - Выключаем каждую иконку
        if (wonLine.IsScatter())
        {
            // Убираем видимость выигрыша
            foreach (CSymbolPharaohsGold2 symbol in m_Symbols)
            {
                symbol.HideWonEffect();
            }
        }

        wonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Скрытие выйгрышных эффектов
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0f;
        bool isScatter = m_WonLines[m_WonLinesIndex].IsScatter(); // Проверяем является ли текущая линия скаттерной
        m_WonLines[m_WonLinesIndex].HideWonEffect(false); // Закрываем получения выйгрышной линии
        m_WonLinesIndex++; // Увеличиваем счетчик выйгрышных линий

        // Пока не пройдет все выигрышные линии до конца - Проигрываем их
        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
            return;
        }

        m_IsWonEffectEnabled = false; // Закрываем выигрышный эффект
        bool isFirstEffect = m_IsWonEffectShowFirstTime;
        // Only the first pass over the won lines uses each line's own show time. Later passes use
        // WonEffectShowSecondTime, and the loop repeats through ShowAllWonEffects until a button
        // interrupts it.
        m_IsWonEffectShowFirstTime = false;

        // Обнуляем выигрышные линии и их зацикленности
        m_WonLinesIndex = 0;
        foreach (CPayLine line in m_PayLines)
        {
            line.HideOutLines();
            line.SetLabelBaseColor();
        }

        // Если бонусная игра активна - Снова возвращаем фоновый список аудио клипов
        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Play();
        }

        // Если проигрывается Scatter выйгрыш
        if (isScatter)
        {
            // Затемняем иконки на барабанах
            SetDarkColor();

            // A fresh bonus sets the spin count, while scatters won during a bonus add to the
            // spins left. With BonusSpinCount 10 and 3 spins left, the count becomes 13.
            if (!m_IsBonusGameActive)
            {
                // Если бонусная игра  не активна - Присваиваем колличество спинов в бонусной игре
                m_BonusSpinCount = BonusSpinCount; 
            }
            else
            {
                // Иначе - Добавляем колличество спинов в бонусной игре
                m_BonusSpinCount += BonusSpinCount;
            }

            // Показываем панель бонусной игры
            m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
            if (m_IsTournamentActive && !m_IsBonusGameActive) {
                m_TournamentGame.SetUIVisible(false, true);
            }

            // Активируем бонусную игру
            m_IsBonusGameActive = true;
            // Saved before returning so that a restart resumes the bonus with the new spin count.
            SavePlayerStates(); // Сохраняем состояния игровых параметров
            return;
        }

        if (m_IsBonusGameActive)
        {
            // Если бонусная игра активна - То после задержки продолжаем бонусную игру
            float delayTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(delayTime, () =>
            {
                OnBonusEffectFinished();
            }));
        }
        else if (m_IsAutoSpin)
        {
            // Если бонусная игра не активна и автоспин активен - То берем выигрыш и начинаем  новые прокрутки барабанов делая задержку
            TakeWin();
            // TakeWin can end the tournament, and CheckTournamentsGame then clears m_IsAutoSpin,
            // so the flag is tested again before scheduling a spin.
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
            // Иначе если бонусная игра и атоспин не активен - Выводим выигрышный эффект и если это был первый выйгрышный эффект - То проигрываем звук и эффект Take Win кнопки приветствующие игрока
            ShowAllWonEffects();
            // The waiting effect on Take starts only after the first full pass, not on every
            // repeat.
            if (isFirstEffect)
            {
                PlayWaitingTakeWon();
            }
        }
    }

    /// <summary>
    /// Устанавливает затемнение на иконках барабана и выигрышных линий
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            foreach (CSymbolPharaohsGold2 symbol in m_Symbols)
            {
                symbol.SetDarkColor();
            }
        }

        foreach (CPayLine line in m_PayLines)
        {
            line.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Завершение бонусной игры
    /// </summary>
    private void FinishBonusGame()
    {
        // Закангчиваем бонусную игру и обновляем все параметры кнопок
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
        // The bonus spin count is cleared, and Take and Risk are shown for the win collected
        // during the bonus.
        m_BonusSpinCount = 0;
        TakeButton.gameObject.SetActive(true);
        RiskButton.gameObject.SetActive(true);
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Задержка
    /// </summary>
    /// <param name="_DeltaTime"></param>
    /// <param name="_Callback"></param>
    /// <returns></returns>
    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        // The callback is skipped if the coroutine stops first, for example when this object is
        // destroyed by a scene load.
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Сохраняет игровые параметры и возвращает задержку перед продолжением бонусной игры
    /// </summary>
    /// <returns></returns>
    private float CheckBonusGameIcon()
    {
        // A delay of zero still defers the continuation by at least one frame through
        // WaitForSeconds.
        SavePlayerStates(); // Сохранение игровых параметров
        return 0.0f;
    }

    /// <summary>
    /// Продолжение или завершение бонусной игры
    /// </summary>
    private void OnBonusEffectFinished()
    {
        // Если количество бонусных спинов меньше или равно - Заканчиваем бонусную игру иначе Начиаем вращения барабанов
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
    /// Включаем эфект ожидания о нажатии кнопки Take Win
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true; // Активация кнопки
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true; // Включаем эффект ожидания 
        // Stops the previous repeat chain so two waiting loops never run at once.
        if (m_WaitingCoroutine != null) StopCoroutine(m_WaitingCoroutine);
        PlayWaitingEffect();
    }

    /// <summary>
    /// Производим анимацию об нажатии кнопки Take Win
    /// </summary>
    private void PlayWaitingEffect()
    {
        if (!m_IsWaitingEnabled)
        {
            return;
        }

        // Four sprite steps per cycle. With PlayWaitingEffectTime 2 s they fire at 0, 0.5, 1.0 and
        // 1.5 s, alternating lit Take and lit Risk. The cycle then restarts after 2 s.
        float timeout = 0.0f;
        int max = 4;
        for (int i = 0; i < max; i++)
        {
            timeout = PlayWaitingEffectTime / (max) * i;
            bool IsTakeEnabled = ((i % 2) == 0) ? true : false;
            StartCoroutine(DelayAction(timeout, () =>
            {
                SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
            }));
        }

        m_Audio.PlayOneShot(WaitingTakeWon); // Проигрывание аудио клипа - Ожидания о нажатии кнопки Take Win
        m_WaitingCoroutine = StartCoroutine(DelayAction(PlayWaitingEffectTime, () =>
        {
            PlayWaitingEffect();
        }));
    }

    /// <summary>
    /// Отключаем эфект ожидания о нажатии кнопки Take Win
    /// </summary>
    private void StopWaitingEfect()
    {
        // Sprites are reset before the flag is cleared, because SetTakeRiskButtonSprite does
        // nothing once waiting is off. The same guard turns toggles still scheduled from the last
        // cycle into no-ops.
        SetTakeRiskButtonSprite(true, true);
        m_IsWaitingEnabled = false;
    }

    /// <summary>
    /// Установка спрайтов для кнопок Take Win и Риск
    /// </summary>
    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if (!m_IsWaitingEnabled)
        {
            return;
        }

        // Присваиваем спрайты в зависимости от значения
        TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
        RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
    }

    /// <summary>
    /// Сохранение игровых параметров
    /// </summary>
    public override void SavePlayerStates()
    {
        // Tournament progress is saved through the tournament game only, so the base game save is
        // left untouched.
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
    /// Загрузка игровых параметров
    /// </summary>
    private void LoadPlayerStates()
    {
        // Загружаем данные только если активен турнир или только основная игра
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
        if (!m_IsTournamentActive)
        {
            // Если игра активна : Загружаем все игровые параметры если они компоновались или устанавливаем значения принуждительно
            m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetLong("Credits") : DefaultCredits;
            // The line count is always reset to the maximum on load rather than restored.
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
            m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1;
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            // Если турнир активен : Загружаем только неободимые параметры для игры в турнире
            CCurrentTournamentData data = UserManager.Instance.GetCurrentTournament();
            // A tournament starts from default credit and bet index 0. Its bet comes from the
            // tournament data.
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = data.m_Bet;
            m_WinSum = data.m_WinSum;
            m_IsBonusGameActive = data.m_IsBonusGameActive;
            m_BonusIconType = data.m_BonusIconType;
            m_BonusSpinCount = data.m_BonusSpinCount;
            m_TournamentGame.LoadPlayerStates(data.m_ID, data.m_Score, data.m_SpinCount, data.m_TimeLeft);
        }
    }

    /// <summary>
    /// Пытаемся посмотреть рекламу (Только после бонусной игры если были получены бонус спины)
    /// </summary>
    private void TryShowVideoAds()
    {
        // The ad runs at most once per finished bonus, since the flag is cleared before showing
        // it.
        if (!m_WasBonusGamePlaing)
            return;

        m_WasBonusGamePlaing = false;

        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowVideo(); // Показываем видео рекламу (Только при доступности рекламы)
        }
    }

    /// <summary>
    /// Можно ли нажимать на кнопки
    /// </summary>
    /// <returns></returns>
    private bool IsButtonClickEnabled()
    {
        // Debounce: a click is accepted only 0.3 s after the last accepted one, and accepting it
        // restarts the 0.3 s.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
            return false;

        m_ButtonDisabledTimeout = 0.0f;
        return true;
    }

    /// <summary>
    /// Устанавливает выйгрыш турнира
    /// </summary>
    /// <param name="_Win"></param>
    private void SetTournamentsWin(long _Win)
    {
        if (!m_IsTournamentActive)
            return;

        m_TournamentGame.SetWin(_Win);
    }

    /// <summary>
    /// Добавляет очки турнира
    /// </summary>
    /// <param name="_Score"></param>
    private void AddTournamentsScore(long _Score)
    {
        if (!m_IsTournamentActive)
            return;

        m_TournamentGame.AddScore(_Score);
    }

    /// <summary>
    /// Проверяет возможно ли продожить турнир
    /// </summary>
    /// <returns></returns>
    private bool CheckTournamentsGame()
    {
        // A running bonus defers the end of a tournament until the bonus is over.
        if (m_IsTournamentActive && !m_IsBonusGameActive && !m_TournamentGame.CanContinueGame())
        {
            m_IsAutoSpin = false; // Выключаем авто спин
            GameOver();
            return false; // Окончание турнира
        }
        return true; // Турнир продолжается
    }

    /// <summary>
    /// Функция срабатывает после окончания текущего турнира в случаи Auto spin момента ожидания после выйгрыша
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        // The end of a tournament is deferred while won lines are kept, reels are spinning or a
        // bonus is active.
        if (m_WonLinesIndex < m_WonLines.Count || m_SpinedSymbolsCount > 0 || m_IsBonusGameActive) // Если показываются выигрышные линии, вращаются барабаны или активна бонусная игра
            return;

        CheckTournamentsGame(); // Проверка турнира на то окончен он или нет
    }
}
