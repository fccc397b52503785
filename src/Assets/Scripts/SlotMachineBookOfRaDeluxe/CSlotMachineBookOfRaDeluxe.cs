using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineBookOfRaDeluxe : CSlotMachineBase {

	public ECheckPayLinesType CheckType;

	public int DefaultBetIndex = 0;								//Стандартный индекс ставки.

	public long DefaultCredits = 1000L;							//Стандартное количество кредитов.

	public static Vector2 CellSize = new Vector2(1.42f, 1.28f);	//Размеры ячейки для иконки.
	public static int LabelOnSymbol = 5;						//Количество надписей, умещающихся на одном символе.

	public int RandMin = -5;									//Минимальный "дополнительный" сдвиг ленты при остановке.
	public int RandMax = 5;										//Максимальный "дополнительный" сдвиг ленты при остановке.

	public int ChanceGetScatterInBonusGame = 2;					//Шанс выпадения скаттера в бонусной игре, в %.

	public float SpinSpeed = 0.5f;								//Скорость прокрутки ленты.
	public float SpinTime = 2.0f;								//Минимальное время прокрутки ленты (в сек.).
	public float ReelDelayTime = 0.4f;							//Время задержки между остановками разных лент.
	public float ShowStopSpinButtonTimeOut = 1.6f;				//Время перед показом кнопки "СТОП" (чтобы успела отрисоваться кнопка AUTO).

	public float ScatterSpinSpeed = 0.7f;						//Скорость прокрутки ленты, при выпадении скаттера.
	public float ScatterSpinTime = 1.5f;						//Минимальное время прокрутки ленты (в сек.), при выпадении скаттера.

	public int BonusSpinCount = 10;                             //Количество раскруток за каждый бонус.
	public float BonusSetingIconTimeout = 0.25f;                //Время задержки отображения анимации появления символов бонусной игры.
	public float BonusPlayEffectTimeout = 0.3f;                 //Время задержки проигрывания эффекта показа бонусных символов (каждый следующий, будет проигран позже на указанное время).

	public float AutoSpinTimeout = 0.5f;						//Время задержки между автоматическими раскрутками.

	public float ExitTimeout = 1.0f;                            //Вермя задержки перед переходом в другую сцену.

	private int ExtraWonEffectIconCount = 5;					//Количество иконок, для проигрывания Extra эффекта.
	private float ButtonDisabledTime = 0.3f;                    //Время, на которое отключается нажатие на кнопки.
	private float WonEffectShowSecondTime = 1.0f;				//Время показа выигранной линии для случаев, когда на эту линию уже был, или еще будет, показан длинный эффект.
	private float WonEffectTime = 2.0f;							//Время показа длинного эффекта (если на линии всего 3-4 иконки).
	private float ExtraWonEffectTime = 4.0f;					//Время показа EXTRA эффекта (если на линии выиграли 5 иконок).
	private float ScatterEffectTime = 6.0f;						//Время проигрывания эффекта выигрыша скаттера.


	public CReelBookOfRaDeluxe[]	BaseReel;					//Ленты базовой игры.
	public CReelBookOfRaDeluxe[]	BonusReel;					//Ленты бонусной игры.

	public CPayLine 		PayLineBase;						//Данные о выплатных линиях.
	public CPayLineConfig	PayLinesConfig;						//Данные о выплатных линиях.

	public CMenuInfo m_MenuInfo;	                            //Меню с информацией о игре.

	public Image BaseUIPanelImage;								//UI в баззовой игре.
	public TextMeshProUGUI		LinesText;						//Текст, отображающий количество активных выплатных линий.
	public TextMeshProUGUI		CreditsText;					//Текст, отображающий количество кредитов у игрока.
	public TextMeshProUGUI		BetText;						//Текст, отображающий текущую ставку с учетом активных выплатных линий.
	public TextMeshProUGUI		BetLineText;					//Текст, отображающий ставку на линию.
	public TextMeshProUGUI		WinText;						//Текст, отображающий сумму выигрыша за итерацию (накопленный для некоторых срипторов).

	public Button				InfoButton;					//Кнопка для вывода информационного экрана.
	public Button				AutoButton;					//Кнопка для запуска автоматической прокрутки.
	public Button				StopAutoButton;				//Кнопка для остановки автоматической прокрутки.
	public Button				RiskButton;					//Кнопка для SPECIAL игры.
	public Button				CloseRiskButton;			//Кнопка для закрытия SPECIAL игры.

	public Button				DecBetLineButton;			//Кнопка для уменьшения текущей ставка.
	public Button				IncBetLineButton;			//Кнопка для увеличения текущей ставка.

	public Button				DecLinesButton;				//Кнопка для уменьшения количества активных выплатных линий.
	public Button				IncLinesButton;				//Кнопка для увеличения количества активных выплатных линий.

	public Button				TakeButton;					//Кнопка получения выигрыша.
	public Button				SpinButton;					//Кнопка запуска прокрутки.
	public Button				StopSpinButton;				//Кнопка остановки прокрутки.
	public Sprite				TakeButtonEnabledSprite;	//Изображение кнопки TAKE во включенном состоянии.
	public Sprite				TakeButtonDisabledSprite;	//Изображение кнопки TAKE в отключенном состоянии.
	public Sprite				RiskButtonEnabledSprite;	//Изображение кнопки RISK во включенном состоянии.
	public Sprite				RiskButtonDisabledSprite;	//Изображение кнопки RISK в отключенном состоянии.

	public int[]				BetLineConfig;				//Конфиг списка возможных ставок на линию.

	public CBonusGameBookOfRaDeluxe m_BonusGame;                      //Управление бонусной игрой.
    public CRiskGameBookOfRaDeluxe m_RiskGame;                        //Управление SPECIAL игрой.


    public AudioClip        ReelSpin;						//Звук вращения ленты.
	public AudioClip        ReelSpinBonus;					//Звук вращения ленты, при выпадении скаттера.
	public AudioClip        ReelStop;						//Звук остановки ленты.

	public AudioClip        AutoStart;						//Звук запуска автоматической прокрутки.
	public AudioClip        AutoStop;						//Звук остановки автоматической прокрутки.
	public AudioClip		BackClose;						//Звук нажатия кнопки "BACK".
	public AudioClip		Bet;							//Звук нажатия кнопки "BET".
	public AudioClip		InfoClose;						//Звук нажатия кнопки "INFO".
	public AudioClip		InfoNext;						//Звук нажатия кнопки "PREV"/"NEXT".
	public AudioClip		Lines;							//Звук нажатия кнопки "LINES".
	public AudioClip		TakeWon;						//Звук нажатия кнопки "TAKE".

	public GameObject ButtonsAudio;                         //Звуковой источник, для звуков до и во время бонусной игры (и во время WAITING).

	public List<AudioClip> Scatters;						//Список звуков скаттеров для ленты №n (звуки разные, но длиннее 1 секунды).
	public List<AudioClip> IconsWonShort;					//Список звуков выигрыша для выигранной иконки с анимацией только изменения цвета (одна секунда).
	public List<AudioClip> IconsWonLong;					//Список звуков выигрыша для выигранной иконки с анимацией только изменения цвета (длиннее одной секунды, для используется для выигрыша на EXTRA линии).
    public AudioClip IconsWonScatter;                       //Звук при выигрыше по скаттеру.
    public AudioClip IconsWonBonus;                         //Звук при выигрыше по бонусному символу.
    public AudioClip IconsSetBonus;							//Звук появления бонусного символа.

	public AudioClip		RiskWon;						//Звук нажатия кнопки "RISK" во время WAITING.
	public AudioClip		RiskLost;						//Звук проигрыша во время RISK игры.
	public AudioClip		WaitingTakeWon;					//Звук нажатия кнопки "TAKE"/"RISK" во время WAITING.

	public GameObject BonusBackgroundGroup;				    //Аудио группа с фоновым звуком для бонусной игры.

	ObscuredLong m_Credits = 0;						//Количество доступных кредитов.
	ObscuredInt m_BetLineIndex = 0;					//Индекс текущей ставки на линию.
	ObscuredInt m_ActivePayLinesCount = 0;			    //Количество активных выплатных линий.
	ObscuredLong m_WinSum = 0;						//Накопленная сумма выигрыша.

    public CAdsSystem m_AdsSystem;          //Система показа рекламных роликов.

    private CReelBookOfRaDeluxe[]		m_Reels;						            // список лент.
	private CReelBookOfRaDeluxe[]		m_Reels_Base;					            // список лент для базового игрового режима.
	private CReelBookOfRaDeluxe[]       m_Reels_Bonus;                              // список лент для бонусного игрового режима.

    private CPayLine[]				m_PayLines;								                    // список выплатных линий.
	private CSymbolBookOfRaDeluxe[,] m_Symbols;								                    // список символов на лентах.

	/// <summary>
	/// Counts down in OnSymbolStopped. A value above 0 means the reels are still moving.
	/// </summary>
	private int						m_SpinedSymbolsCount;					                    // количество прокручиваемых на текущий момент символов.
	private int[]					m_SpinedReels;							                    // количество прокрученных на текущий момент символов на каждой ленте.

	private int[]					m_LeftLabelPositionYOffsets;		                        // количество показанных надписей для отдельного символа с левой стороны экрана (используем при поиске выплатных линий справа налево).
	private int[]					m_RightLabelPositionYOffsets;		                        // количество показанных надписей для отдельного символа с правой стороны экрана (используем при поиске выплатных линий слева направо).

	private List<CWonLineBookOfRaDeluxe> m_WonLines;							                // список выигравших линий.
	private int							 m_WonLinesIndex;					                    // индекс текущей выигравшей линии (для анимации перехода от одной к другой).
	private bool						 m_IsWonEffectEnabled;				                    // признак проигрывания анимации выигрышных линий.
	private bool						 m_IsWonEffectShowFirstTime = true;	                    // признак первого показа анимации выигрышных линий.

	private float						m_ButtonDisabledTimeout;			                        // время, после которого можно снова кликнуть на кнопки.
	private float						m_WonEffectTime;					                        // длительность проигрывания анимации выигрышных линий.
	private float						m_EffectTimeout;					                        // время, после которых меняем выигрышные линии местами.

	private bool						m_CanShowStopSpinButton;			                        // разрешение на показ кнопки "STOP".
	private float						m_ShowStopSpinButtonTime;			                        // время начала прокрутки.

	private bool						m_IsAutoSpin;						                        // признак проигрывания анимации автоматической прокрутки.

	/// <summary>
	/// Set when a bonus finishes. It allows one video ad on the next TAKE or RISK close, then it is
	/// cleared.
	/// </summary>
	private bool                        m_WasBonusGamePlaing;                                       // признак того, что до этого была запущена бонусная игра (для появления видеорекламы после завершения бонусного набора).

	private ObscuredBool				m_IsBonusGameActive = false;	                // признак активности бонусной игры (free spins).
	private ObscuredInt					m_BonusIconType = -1;		                // тип иконки, активирующей бонусную игру (для случаев, когда скаттер активирует бонус).

	private ObscuredInt					m_BonusSpinCount = 0;		                    // количество бесплатных раскруток, для бонусной игры.

	private bool						m_IsRiskGameActive;					                        // признак активности SPECIAL игры.

	private int							m_ScatterCount;						                        // количество скаттеров на текущее вращение.

	private bool						m_CanContinueSpin;					                        // признак того, что можно продолжить вращение при выпадении скаттеров.

	private bool						m_IsWaitingEnabled;					                        // признак того, что играет мигание кнопок "TAKE" и "RISK".
	private Coroutine					m_WaitingCoroutine;
	private float						PlayWaitingEffectTime = 2.0f;		                        // время мигания кнопок "TAKE" и "RISK".

	private AudioSource					m_Audio;							                        // аудио источник, для воспроизведения стандартных аудио эффектов.
	private AudioSource					m_BonusBackAudio;					                        // аудио источник, для воспроизведения фонового звука во время бонусной игры.
	[HideInInspector]
	public AudioSource					m_ButtonsAudio;						                        // аудио источник, для воспроизведения звука нажатий на кнопки в начале и после закрытия бонусного окна.

	private EEffectType                 m_CheatEffectType = EEffectType.ET_Grayscale;               // тип проигрывания эффектов на выигравших иконках.

    public CTournamentGame              m_TournamentGame;                                           // управление турнирной игрой.

    public ObscuredBool					m_IsTournamentActive = false;		            // признак активности турнирной игры.
	private int							m_TournamentBet = 10;				                        // ставка для турнирной игры.

    public GameObject DebugPanel;

    private void Start() {
        if (m_AdsSystem != null) {
            m_AdsSystem.ShowBanners();
        }
        //Отключаем автоматическое выключение дисплея.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Unity applies targetFrameRate only while vSyncCount is 0. Init sets vSync back to 1 and
        // the frame rate to 40 when it finishes.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

		m_Audio = GetComponent<AudioSource>();
		m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
		m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        //Получаем данные о рандоме.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

		// The key is set before LoadPlayerStates, so the stored values are read with it.
		ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;

        LoadPlayerStates();

        Init();
    }

    private void Init() {
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);

        m_TournamentGame.Init(this);

        m_MenuInfo.Init(this);

        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // A saved bonus resumes only if it still has free spins. Otherwise the flag is cleared and
        // the base reels are shown.
        if (m_IsBonusGameActive) {
            if (m_BonusSpinCount > 0) {
                m_BonusGame.LoadGame();
                StartSpin();
            } else {
                m_IsBonusGameActive = false;
                SetCurrentReel(false);
            }
        }

        if (m_IsTournamentActive) {
            m_TournamentGame.StartGame();
        }

        // A win left untaken in the last session is credited on load. During a bonus it stays in
        // m_WinSum.
        if (!m_IsBonusGameActive && m_WinSum > 0) {
            m_Credits += m_WinSum;
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
        }

        WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
        CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
        BetText.text = UserManager.Instance.FormatBet(GetBet() * m_ActivePayLinesCount);
        BetLineText.text = UserManager.Instance.FormatBet(GetBet());
        UpdateBetLineControls();
        m_WonLines = new List<CWonLineBookOfRaDeluxe>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    private void Update() {
        //Увеличиваем время блокировки нажатий на кнопки.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
            m_ButtonDisabledTimeout += Time.deltaTime;

        //Таймер задержки появления кнопки "STOP".
        if (m_CanShowStopSpinButton) {
            m_ShowStopSpinButtonTime += Time.deltaTime;
            // The STOP button appears only after ShowStopSpinButtonTimeOut of spinning. StopSpin
            // and the pay check cancel it.
            if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut) {
                StopSpinButton.gameObject.SetActive(true);
                m_ShowStopSpinButtonTime = 0.0f;
                m_CanShowStopSpinButton = false;
            }
        }

        if (!m_IsWonEffectEnabled)
            return;

        //Анимируем выигранные линии.
        m_WonEffectTime += Time.deltaTime;
        if (m_WonEffectTime > m_EffectTimeout) {
            HideWonEffect();
        }
    }

    #region Стандартные методы для класса "CSlotMachineBase"

    //Запускаем новую прокрутку.
    public void StartSpin() {
		
		m_ScatterCount = 0;
		m_CanContinueSpin = true;

		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;

		HideAllWonEffects();

        // Free spins cost nothing, tournament spins go through the tournament, and only base spins
        // take bet times lines from the credits. Example: bet 5 on 10 lines costs 50.
        if (m_IsBonusGameActive) {
            m_BonusSpinCount -= 1;
            m_BonusGame.SetSpinCountText(m_BonusSpinCount);
        } else if (m_IsTournamentActive) {
            m_TournamentGame.Spin();
        } else {
            m_Credits -= GetBet() * m_ActivePayLinesCount;
            CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
            m_WasBonusGamePlaing = false;
        }

		SpinButton.interactable = false;
		if (!m_IsAutoSpin && !m_IsBonusGameActive) {
			m_CanShowStopSpinButton = true;
			m_ShowStopSpinButtonTime = 0.0f;
			AutoButton.gameObject.SetActive(true);
		}

		m_SpinedSymbolsCount = 0;

        for (int i = 0, reelsCount = m_Reels.Length; i < reelsCount; i++) {
            // In right-to-left mode the reels are started in reverse order. The reel checked first
            // stops first, because the delay grows by ReelDelayTime per step.
            int reelIndex = (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight) ? i : (reelsCount - 1) - i;
            // Unity's integer Random.Range excludes the maximum, so the extra shift is RandMin to
            // RandMax - 1, for example -5 to 4.
            int sort = UnityEngine.Random.Range(RandMin, RandMax);

            // Random.Range(0, 100) returns 0 to 99. With ChanceGetScatterInBonusGame = 2, scatters
            // are stripped from the reel 98 times in 100 during free spins.
            if (m_IsBonusGameActive && UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame) {
                sort = m_Reels[reelIndex].GetSpinOffsetWithoutScatter(sort);
            }

            // The reels report how many symbols they will move. The total is counted down in
            // OnSymbolStopped.
            m_SpinedSymbolsCount += m_Reels[reelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, sort);
            m_SpinedReels[i] = 0;
        }

		UpdateBetLineControls();

        // Saved right after the deduction, so the persisted balance already excludes the running
        // spin.
        SavePlayerStates();

        if (!m_IsBonusGameActive) {
			m_Audio.PlayOneShot(ReelSpin);
		}
    }

	//Принудительно останавливаем все ленты.
	public void StopSpin() {
		// Clearing m_CanContinueSpin stops an already-started scatter slowdown from being added
		// after a forced stop.
		m_Audio.Stop();
		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton = false;
		m_CanContinueSpin = false;
		foreach (var reel in m_Reels)
			reel.StopSpin();
	}

	//Получаем скорость прокрутки ленты.
	public float GetSpinSpeed() {
		return SpinSpeed;
	}

	//Получаем размеры ячейки, для размещения иконки.
	public Vector2 GetCellSize() {
		return CellSize;
	}

	//Получаем количество лент в игре.
	public int GetReelsCount() {
		return ReelsCount;
	}

	//Получаем сумму выигрыша за прокрутку.
	public long GetWinSum() {
		return m_WinSum;
	}

	//Получаем общую ставку со всех активных выплатных линий.
	public int GetBet() {
        return GetBetByIndex(m_BetLineIndex);
    }

    //Получаем ставку по индексу.
    public int GetBetByIndex(int BetIndex) {
		// In a tournament the bet is fixed by the tournament data, whatever index is passed.
		if (m_IsTournamentActive)
			return m_TournamentBet;
		return BetLineConfig[BetIndex];
    }

	//Получаем признак того, что запущена бонусная игра.
	public override bool IsBonusGameActive() {
		return m_IsBonusGameActive;
	}

	//Задаем иконку, при выпадении которой запускается бонусная игра.
	public void SetBonusIconType(ESymbolTypeBookOfRaDeluxe _BonusType) {
		m_BonusIconType = (int)_BonusType;
	}

	//Задаем иконку, при выпадении которой запускается бонусная игра.
	public ESymbolTypeBookOfRaDeluxe GetBonusIconType( ) {
		return (ESymbolTypeBookOfRaDeluxe)(int)m_BonusIconType;
	}

	//Получаем количество бонусных вращений.
	public int GetBonusSpinCount() {
		return m_BonusSpinCount;
	}

	#endregion 


	#region Работа с лентами

	//Производим первоначальные настройки лент.
	private void InitReels() {

        m_Reels_Base = new CReelBookOfRaDeluxe[ReelsCount];
        m_Reels_Bonus = new CReelBookOfRaDeluxe[ReelsCount];

        m_SpinedReels = new int[ReelsCount];

		for (int i = 0; i < ReelsCount; ++i) {
			CReelBookOfRaDeluxe reel = BaseReel[i];
			reel.Init(this, i);
			reel.GetComponent<Transform>().SetParent(transform);
			// Both reel sets start at a random offset, so the first screen differs from one launch
			// to the next.
			reel.MoveOn( UnityEngine.Random.Range(RandMin, RandMax) );
            m_Reels_Base[i] = reel;
        }

        for (int i = 0; i < ReelsCount; ++i) {
            CReelBookOfRaDeluxe reel = BonusReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(transform);
            reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
            m_Reels_Bonus[i] = reel;
        }

        SetCurrentReel(m_IsBonusGameActive);

    }

    /// <summary>
    /// Only one reel set is visible at a time. m_Reels points at the set that StartSpin and the
    /// stop callbacks use.
    /// </summary>
    public void SetCurrentReel(bool IsBonusGameActive) {
        if (!IsBonusGameActive) {
            Debug.Log("SET BASE REELS");
            m_Reels = m_Reels_Base;
            SetVisibleStatusReel(m_Reels_Base, true);
            SetVisibleStatusReel(m_Reels_Bonus, false);
        } else {
            Debug.Log("SET BONUS REELS");
            m_Reels = m_Reels_Bonus;
            SetVisibleStatusReel(m_Reels_Base, false);
            SetVisibleStatusReel(m_Reels_Bonus, true);
        }
    }

    private void SetVisibleStatusReel(CReelBookOfRaDeluxe[] ReelList, bool IsVisible) {
        foreach (CReelBookOfRaDeluxe reel in ReelList) {
            foreach (CSymbolBookOfRaDeluxe symbol in reel.m_Symbols) {
                symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

	#endregion 


	#region Работа с выплатными линиями

	private void InitPayLines()
	{
		// Per-row label counters used by the label offset methods. They start at 0.
		m_LeftLabelPositionYOffsets = new int[SymbolsCount];
		m_RightLabelPositionYOffsets = new int[SymbolsCount];
		for (int i = 0; i < SymbolsCount; ++i) {
			m_LeftLabelPositionYOffsets[i] = 0;
			m_RightLabelPositionYOffsets[i] = 0;
		}

		int linesCount = PayLinesConfig.GetLinesCount();

		m_PayLines = new CPayLine[linesCount];
		for (int i = 0; i < linesCount; ++i) {
			CPayLine line = Instantiate(PayLineBase);
			line.Init(this, i, linesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
			line.GetComponent<Transform>().SetParent(transform);
			m_PayLines[i] = line;
		}
	}

	//Создаем отдельную линию выигрыша для скаттеров.
	private CPayLine CreateScatterLine(List<Vector2> _Cells) {
		CPayLine line = Instantiate(PayLineBase);
		line.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
		line.GetComponent<Transform>().SetParent(transform);
		return line;
	}

	#endregion


	#region Работа с символами

	//Производим первоначальную настройку списка символов.
	private void InitSymbols() {
		m_Symbols = new CSymbolBookOfRaDeluxe[ReelsCount, SymbolsCount];
	}

	//Сохраняем символ, после завершения его движения.
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolBookOfRaDeluxe _Symbol) {
		// Symbols outside the visible rows are ignored. m_Symbols holds only the stopped grid,
		// indexed [reel, row].
		if (_SymbolIndex >= 0 && _SymbolIndex < SymbolsCount) {
			m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
			++m_SpinedReels[_ReelIndex];
			// m_ScatterCount counts WILD symbols one by one, not reels. StartSpin resets it.
			if (_Symbol.GetSymbolType() == ESymbolTypeBookOfRaDeluxe.ST_WILD)
				++m_ScatterCount;

            int reelsCount = m_Reels.Length;

            // Everything below runs once per reel, when the last of its SymbolsCount visible
            // symbols has landed.
            if (m_SpinedReels[_ReelIndex] == SymbolsCount) {
				bool containsWild = false;
				for (int i = 0; i < SymbolsCount; ++i) {
					if( m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeBookOfRaDeluxe.ST_WILD) {
						containsWild = true;
						break;
					}
				}

				// Plays the scatter stop sound only when this reel shows a WILD and enough reels
				// remain for the count to still reach 3. Example with 5 reels: reel 2 stops with 1
				// WILD counted, 1 + (5 - 2 - 1) = 3, so Scatters[0] plays. The index is
				// m_ScatterCount - 1, so Scatters needs one clip for each possible WILD count.
				bool isNeedScatterSound = containsWild && ((m_ScatterCount + (reelsCount - _ReelIndex - 1)) >= 3);
				AudioClip reelStopSound = isNeedScatterSound ? Scatters[m_ScatterCount - 1] : ReelStop;

				m_Audio.PlayOneShot(reelStopSound);
				// Once 2 or more WILDs have landed before the last reel, the reels still spinning
				// are slowed and stretched out. Each later reel spins half a ScatterSpinTime
				// longer than the one before it: with 1.5 s that is 1.5, 2.25 and 3.0 s.
				// m_CanContinueSpin is cleared so this happens at most once per spin, and StopSpin
				// clears it as well.
				if (m_CanContinueSpin && m_ScatterCount >= 2 && _ReelIndex < reelsCount - 1) {
					// The bonus spin loop waits until the stop sound has finished, so the two
					// clips do not overlap.
					StartCoroutine(DelayAction(reelStopSound.length, () => {
						m_Audio.Stop();
						m_Audio.PlayOneShot(ReelSpinBonus);
					}));

					float spinTime = ScatterSpinTime;
					for (int i = _ReelIndex; i < reelsCount - 1; ++i) {
						m_Reels[i + 1].ContinueSpin(spinTime, ScatterSpinSpeed);
						spinTime += ScatterSpinTime / 2;
					}
					m_CanContinueSpin = false;
				}
            }
        }
    }

    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolBookOfRaDeluxe _Symbol) {
        --m_SpinedSymbolsCount;
	    // Only the last symbol to stop runs the pay check. The check waits for the reel stop clip
	    // to finish.
	    if (m_SpinedSymbolsCount > 0)
	        return;
	    m_Audio.Stop();

        // CheckPayLines runs after a coroutine delay, so it never runs in the same frame as the
        // last symbol stop.
        StartCoroutine(DelayAction(ReelStop.length, () => {
            CheckPayLines();
            StopSpinButton.gameObject.SetActive(false);
            m_CanShowStopSpinButton = false;
        }));
	}

	//Выполняем обработку после закрытия бонусного окна.
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished) {
		bool isBonusGameActive = _IsBonusGameActive;
		// The panel reports whether the bonus finished. The bonus stays active for any other
		// outcome.
		m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();
        m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		m_IsAutoSpin = false;
        // A finished bonus switches back to base mode and starts the TAKE/RISK blink. The flag set
        // here lets TAKE or closing RISK show one video ad.
        if (_IsBonusGameFinished) {
			m_WasBonusGamePlaing = true;
			SetBonusIconType(ESymbolTypeBookOfRaDeluxe.ST_INVALID);
			PlayWaitingTakeWon();
		} else if (isBonusGameActive) {
            // A still-active bonus first plays the bonus icon expansion, then spins again after
            // the time it returns.
            float timeOut = CheckBonusGameIcon();
            StartCoroutine(DelayAction(timeOut, () => {
                StartSpin();
            }));
        } else {
			StartSpin();
		}
	}

	//Запускаем SPECIAL игру.
	public void OnRiskGameCardSelected() {
		TakeButton.interactable = false;
		RiskButton.interactable = false;
	}

	//Обрабатываем результат SPECIAL игры.
	public void OnRiskGameFinished(ERiskResult _Result) {
		RiskButton.interactable = true;
		// A loss clears the pending win. A dead heat keeps it as it is. A win doubles it, for
		// example 40 becomes 80.
		if (_Result == ERiskResult.RR_Lost) {
			TakeButton.interactable = false;
			RiskButton.gameObject.SetActive(false);
			CloseRiskButton.gameObject.SetActive(true);
			m_WinSum = 0;
			WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
			SetTournamentsWin(m_WinSum);
			SavePlayerStates();
            m_Audio.PlayOneShot(RiskLost);
		} else {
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

    public void OnRiskGameHided() {
        CheckCredits();
		CheckTournamentsGame();
    }

	#endregion


	#region Методы для кнопок управления

	public override void ExitToLobby() {
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () => {
            if (m_AdsSystem != null) {
                m_AdsSystem.Shutdown();
            }
            //Переходим в лобби.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Lobby");
		}));
	}

	public override void ExitToFreeCredits() {
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, ()=>{
            if (m_AdsSystem != null) {
                m_AdsSystem.Shutdown();
            }
            UserManager.Instance.SetPreviorsScene("Slot1");
            UnityEngine.SceneManagement.SceneManager.LoadScene("FreeCredits");
        }));
	}

	public override void ExitToTournaments() {
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () =>{
            if (m_AdsSystem != null) {
                m_AdsSystem.Shutdown();
            }
            UnityEngine.SceneManagement.SceneManager.LoadScene("TournamentsMenu");
        }));
	}

	//Обработка кнопки "Plus" для индекса выплатных линий.
	public void IncActivePayLines() {
		SetActivePayLinesCount(m_ActivePayLinesCount + 1);
	}

	//Обработка кнопки "Minus" для индекса выплатных линий.
	public void DecActivePayLines() {
		SetActivePayLinesCount(m_ActivePayLinesCount - 1);
	}

	//Обработка кнопки "Plus" для типов индекса ставки на линию.
	public void IncBetLine() {
		SetBetLineIndex(m_BetLineIndex + 1);
	}

	//Обработка кнопки "Minus" для типов индекса ставки на линию.
	public void DecBetLine() {
		SetBetLineIndex(m_BetLineIndex - 1);
	}

	//Обработка кнопки "BON" для входа в бонусную игру.
	public void OnCheatBonusButtonClick() {
		m_BonusSpinCount = 1;
        m_BonusGame.ShowPanel(m_IsBonusGameActive);
		// The bonus flag is read here and for ShowPanel before it is set to true, so the
		// tournament UI is hidden only on entry.
		if (m_IsTournamentActive && !m_IsBonusGameActive)
			m_TournamentGame.SetUIVisible(false, true);
        m_IsBonusGameActive = true;
    }

	//Обработка кнопки показа/скрытия отладочной панели.
	public void OnCheatSwitchEffectButtonClick() {
		DebugPanel.SetActive(!DebugPanel.activeSelf);
	}


    //Обработка кнопки "INFO.
	public void OnInfoButtonClick() {
        if (!IsButtonClickEnabled()) {
            return;
        }

        m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		m_MenuInfo.ShowInfoMenu();
		TryUpdateMenuInfo();
		m_ButtonsAudio.PlayOneShot(InfoClose);
    }

    //Обработка кнопки "AUTO".
	public void OnAutoButtonClick() {
        if (!IsButtonClickEnabled()) {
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

    //Обработка кнопки "STOP AUTO".
	public void OnStopAutoButtonClick() {
        if (!IsButtonClickEnabled()) {
            return;
        }

        m_IsAutoSpin = false;
		if (m_IsWonEffectEnabled) {
			AutoButton.gameObject.SetActive(false);
			TakeButton.gameObject.SetActive(true);
			RiskButton.gameObject.SetActive(true);
			SpinButton.interactable = true;
        }
        else AutoButton.gameObject.SetActive(true);
		StopAutoButton.gameObject.SetActive(false);

		m_ButtonsAudio.PlayOneShot(AutoStop);
    }

	//Обработка кнопки "TAKE".
	public void OnTakeButtonClick() {
		if (!IsButtonClickEnabled())
			return;
		if (m_IsRiskGameActive) {
			OnCloseRiskButtonClick();
		}
		StopWaitingEfect();

		TakeButton.gameObject.SetActive(false);
		RiskButton.gameObject.SetActive(false);

		TakeWin();
		TryShowVideoAds();
	}

	//Обработка кнопки "RISK".
	public void OnRiskButtonClick() {
		m_IsRiskGameActive = true;
		StopWaitingEfect();

		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		RiskButton.interactable = false;

		m_RiskGame.ShowPanel();
	}

	//Обработка кнопки "CloseRISK".
	public void OnCloseRiskButtonClick() {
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

	//Принтудительно добавляем выигранную сумму на счет игрока.
	private void TakeWin() {
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		m_Credits += m_WinSum;
		// The sound, score and save run only if there is a win. CheckCredits runs in every case.
		if (m_WinSum > 0 && m_Credits > 0) {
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


	//Проверяем состояние игры, если денег не хватает для текущей ставки, то приводим все в соответствие с доступной суммой.
	private bool CheckCredits() {
		// In a tournament the bet is fixed and credits are not checked.
		if (m_IsTournamentActive)
			return true;

		bool isCreditEnough = false;
		long playerCredits = m_Credits + m_WinSum;
		// First lowers the bet index until the current line count is affordable, then lowers the
		// line count. The win not yet taken counts toward the credits.
		for (int i = m_BetLineIndex; i >=0; --i) {
			if (GetBetByIndex(i) * m_ActivePayLinesCount <= playerCredits) {
				m_BetLineIndex = i;
				break;
			}
		}
		for (int i = m_ActivePayLinesCount; i >= 1; --i) {
			if (GetBet() * i <= playerCredits) {
				m_ActivePayLinesCount = i;
				isCreditEnough = true;
				break;
			}
		}

		UpdateBetLineControls();

		// When even one line at the lowest reached bet is unaffordable, the credits are refilled.
		// The check then runs again with the new balance.
		if (!isCreditEnough) {
			m_Credits = 1000L;
			CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);

            if (m_AdsSystem != null) {
                m_AdsSystem.ShowVideo();
            }
            return CheckCredits();
		}
		return true;
	}


	//Проигрываем анимацию окончания игры.
	public void GameOver() {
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
        else {
			m_TournamentGame.GameOver();
			m_MenuInfo.ShowTournamentOverMenu(m_TournamentGame.GetScore());
		}
    }

	#endregion


	#region Работа с выплатными линиями и мтембом на линию

	//Задаем количество активных выплатных линий.
	private void SetActivePayLinesCount(int _Count) {
        if (!IsButtonClickEnabled()) {
            return;
        }

        // Values outside 1 to the number of pay lines are ignored. This also ends the +/- buttons
        // at both ends.
        if (_Count < 1 || _Count > m_PayLines.Length) {
			return;
		}

		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		// Hides the lines of the old count before showing the new count. A lower count leaves no
		// stray lines.
		for (int i = 0; i < m_ActivePayLinesCount; ++i) {
			m_PayLines[i].HideLine();
		}

		m_ActivePayLinesCount = _Count;
		for (int i = 0; i < m_ActivePayLinesCount; ++i) {
			m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
		}

		UpdateBetLineControls();
		TryUpdateMenuInfo();
		m_ButtonsAudio.PlayOneShot(Lines);
        SavePlayerStates();
    }

	//Задаем индекс ставки на линию.
	private void SetBetLineIndex(int _Index) {
        if (!IsButtonClickEnabled()) {
            return;
        }

        // Indexes outside BetLineConfig are ignored, so the bet never steps past the list.
        if (_Index < 0 || _Index >= BetLineConfig.Length) {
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

	//Обновляем элементы управления.
	private void UpdateBetLineControls() {
		BetText.text = UserManager.Instance.FormatBet(GetBet() * m_ActivePayLinesCount);
		LinesText.text = m_ActivePayLinesCount.ToString();
		BetLineText.text = UserManager.Instance.FormatBet(GetBet());
        // Increase buttons unlock only if the next step is affordable from m_Credits alone. The
        // untaken win is not counted.
        bool enablePlusLines = m_ActivePayLinesCount < m_PayLines.Length && !(GetBet() * (m_ActivePayLinesCount + 1) > m_Credits);
        bool enablePlusBet = m_BetLineIndex < BetLineConfig.Length - 1 && !(GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount > m_Credits);
        // Bet and line controls stay locked during autoplay, bonus, win display, risk play,
        // spinning, and while a win is still untaken.
        bool isControlsEnabled = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;
        IncLinesButton.interactable = isControlsEnabled && enablePlusLines;
        IncBetLineButton.interactable = isControlsEnabled && enablePlusBet;
        DecLinesButton.interactable = isControlsEnabled && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = isControlsEnabled && m_BetLineIndex > 0;

        // Lines beyond the active count are always hidden, which covers a count lowered by
        // CheckCredits.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i) {
            m_PayLines[i].HideLine();
        }
    }

	//Задаем видимость контроллам управления базовой игры.
	private void SetBaseGameControlsVisible(bool _IsVisible) {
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

		if (!_IsVisible) {
			for (int i = 0; i < m_PayLines.Length; ++i) {
				m_PayLines[i].HideLine();
			}
		}
	}

	//Обновляем данные в информационных блоках.
	private void TryUpdateMenuInfo() {
		if (!m_MenuInfo.isActiveAndEnabled)
			return;

		m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
	}

	//Рассчитываем позицию ячейки по координатам стола.
	public override Vector2 CoordToPos(Vector2 _Coord) {
		// ReelsCount / 2 and SymbolsCount / 2 are integer divisions that put the middle cell at
		// the origin. Example with 5 reels: column 0 is at -2 * 1.42 = -2.84.
		return new Vector2(
			(_Coord.x - ReelsCount / 2) * CellSize.x,
			(_Coord.y - SymbolsCount / 2) * CellSize.y
		);
	}

	//Получаем смещение по высоте и выравнивание для левых надписей.
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex) {
		// Labels that share a symbol row are spread out alternately below and above its centre.
		// The counter sequence 0, 1, 2, 3, 4 maps to 0, -1, +1, -2, +2 steps of CellSize.y /
		// LabelOnSymbol (0.256). The counter grows on every call.
		float offset = CellSize.y / CSlotMachineBookOfRaDeluxe.LabelOnSymbol;
		int positionOffset = m_LeftLabelPositionYOffsets[_SymbolIndex];
		m_LeftLabelPositionYOffsets[_SymbolIndex] = positionOffset + 1;

		if (positionOffset % 2 != 0) {
			positionOffset = -positionOffset - 1;
		}

		// positionOffset / 2 is integer division and happens before the float multiply.
		return (positionOffset / 2) * offset;
	}

	//Получаем смещение по высоте и выравнивание для правых надписей.
	public override float GetRightLabelPositionYOffset(int _SymbolIndex) {
		float offset = CellSize.y / CSlotMachineBookOfRaDeluxe.LabelOnSymbol;
		int positionOffset = m_RightLabelPositionYOffsets[_SymbolIndex];
		m_RightLabelPositionYOffsets[_SymbolIndex] = positionOffset + 1;

		if (positionOffset % 2 != 0) {
			positionOffset = (positionOffset * -1) - 1;
		}

		return (positionOffset / 2) * offset;
	}

	#endregion

	#region Работа с символами и выплатными линиями


	//Проверяем выигрыши по выплатными линиям.
	private void CheckPayLines() {
		m_WonLinesIndex = 0;
		m_IsWonEffectEnabled = false;
		// Scatter lines are created per win and are not in m_PayLines. They are destroyed here,
		// while shared pay lines are kept.
		foreach (var WonLine in m_WonLines)
			if (System.Array.IndexOf(m_PayLines, WonLine.m_PayLine) < 0)
				Destroy(WonLine.m_PayLine.gameObject);
		m_WonLines.Clear();

		for (int i = 0; i < m_ActivePayLinesCount; ++i) {
			List<int> lineCells = new List<int>();
			List<CSymbolBookOfRaDeluxe> lineIcons = new List<CSymbolBookOfRaDeluxe>();
			List<int> wildCells = new List<int>();
			List<CSymbolBookOfRaDeluxe> wildIcons = new List<CSymbolBookOfRaDeluxe>();

			Vector2[] cells = PayLinesConfig.GetLineCells(i);
			int firstIndex = (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight) ? 0 : cells.Length - 1;
			CSymbolBookOfRaDeluxe lineIcon = m_Symbols[(int)cells[firstIndex].x, (int)cells[firstIndex].y];
			ESymbolTypeBookOfRaDeluxe prevType = lineIcon.GetSymbolType();
			ESymbolTypeBookOfRaDeluxe lineType = (prevType == ESymbolTypeBookOfRaDeluxe.ST_WILD) ? ESymbolTypeBookOfRaDeluxe.ST_INVALID : prevType;

			lineCells.Add(firstIndex);
			lineIcons.Add(lineIcon);
			if (prevType == ESymbolTypeBookOfRaDeluxe.ST_WILD) {
				wildCells.Add(firstIndex);
				wildIcons.Add(lineIcon);
			}

			//Собираем подряд идущие одинаковые символы (с учетом WILD).
			for (int j = 1; j < cells.Length; ++j) {
				// In right-to-left mode firstIndex is the last cell, so firstIndex - j walks the
				// line backwards.
				int cellIndex = (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight) ? j : firstIndex - j;
				CSymbolBookOfRaDeluxe icon = m_Symbols[(int)cells[cellIndex].x, (int)cells[cellIndex].y];
				ESymbolTypeBookOfRaDeluxe type = icon.GetSymbolType();
				// WILD substitutes for any symbol. lineType stays ST_INVALID while only WILDs have
				// been seen, and the first non-WILD sets it. After that, a different non-WILD
				// symbol ends the run.
				if (lineType != ESymbolTypeBookOfRaDeluxe.ST_INVALID && lineType != type && type != ESymbolTypeBookOfRaDeluxe.ST_WILD)
					break;

				if (type != ESymbolTypeBookOfRaDeluxe.ST_WILD) {
					lineType = type;
					lineIcon = icon;
				}

				lineCells.Add(cellIndex);
				lineIcons.Add(icon);

				// wildCells keeps a run of back-to-back WILDs and starts over at every non-WILD
				// cell. It is scored as a separate win that competes with the symbol line.
				if (prevType == ESymbolTypeBookOfRaDeluxe.ST_WILD && type == ESymbolTypeBookOfRaDeluxe.ST_WILD) {
					wildCells.Add(cellIndex);
					wildIcons.Add(icon);
				} else {
					wildCells.Clear();
					wildIcons.Clear();
				}
				prevType = type;
			}

			int lineCount = lineCells.Count;
			int minLineCount = lineIcon.GetMinSize();
			int wildCount = wildCells.Count;
			// When the line has no WILD run, the WILD threshold is set to the reel count. The skip
			// test below then depends on the symbol run alone.
			int minWildCount = GetReelsCount();
			if (wildCount != 0)
				minWildCount = wildIcons[0].GetMinSize();

			// A line is skipped only if both the symbol run and the WILD run are shorter than
			// their minimum sizes.
			if (lineCount < minLineCount && wildCount < minWildCount)
				continue;

			//Вычисляем стоимость линии.
			long lineCost = (long)lineIcon.GetCost(lineCount) * GetBet();
			long wildCost = 0;
			if (wildCount != 0)
				wildCost = (long)wildIcons[0].GetCost(wildCount) * GetBet();

			// Only the larger of the symbol win and the WILD win is paid on a line. On a tie, the
			// WILD win is paid.
			if (lineCost > wildCost) {
				float winTime = WonEffectTime;
				EWonType wonType = EWonType.WT_BASE;
				AudioClip sound = IconsWonShort[(int)lineType];
				// Runs of ExtraWonEffectIconCount (5) or more symbols get the long EXTRA effect
				// and sound (4 s instead of 2 s).
				if (lineCount >= ExtraWonEffectIconCount) {
					winTime = ExtraWonEffectTime;
					wonType = EWonType.WT_EXTRA;
					sound = IconsWonLong[(int)lineType];
				}

				SetGreyscaleIconMode();
				foreach (CSymbolBookOfRaDeluxe icon in lineIcons) {
					icon.ShowWonEffect(wonType);
				}

				m_WonLines.Add(new CWonLineBookOfRaDeluxe(lineCost, m_PayLines[i], lineCells, lineIcons, winTime, wonType, m_Audio, sound));
				m_WinSum += lineCost;
			} else {
				SetGreyscaleIconMode();
				foreach (CSymbolBookOfRaDeluxe icon in lineIcons) {
					icon.ShowWonEffect(EWonType.WT_BASE);
				}

				m_WonLines.Add(new CWonLineBookOfRaDeluxe(wildCost, m_PayLines[i], wildCells, wildIcons, WonEffectTime, EWonType.WT_BASE, m_Audio, IconsWonShort[0]));
				m_WinSum += wildCost;
			}
		}

		//Проверяем выигрыш по скаттерам.
		List<Vector2> scatterCells = new List<Vector2>();
		List<int> scatterIndexes = new List<int>();
		List<CSymbolBookOfRaDeluxe> scatterIcons = new List<CSymbolBookOfRaDeluxe>();
		int scatterCount = 0;
		// Every ST_WILD on the whole grid counts as a scatter, whether or not it is on a pay line.
		for (int i = 0; i < ReelsCount; ++i) {
			for (int j = 0; j < SymbolsCount; ++j) {
				CSymbolBookOfRaDeluxe icon = m_Symbols[i, j];
				if (icon.GetSymbolType() != ESymbolTypeBookOfRaDeluxe.ST_WILD)
					continue;
				scatterCells.Add(new Vector2(i, j));
				scatterIcons.Add(icon);
				scatterIndexes.Add(scatterCount++);
			}
		}

		if (scatterIcons.Count > 0 && scatterIcons[0].GetMinSize() <= scatterCount) {
			SetGreyscaleIconMode();
			CPayLine scatterLine = CreateScatterLine(scatterCells);
			// The scatter win is multiplied by the number of active lines as well. Example: cost
			// 2, bet 5, 10 lines gives 100.
			long scatterCost = (long)scatterIcons[0].GetCost(scatterCount) * GetBet() * m_ActivePayLinesCount;
			m_WonLines.Add(new CWonLineBookOfRaDeluxe(scatterCost, scatterLine, scatterIndexes, scatterIcons, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, IconsWonScatter));
			m_WinSum += scatterCost;
			// A scatter win leads into the bonus panel, so TAKE and RISK stay locked here.
			TakeButton.interactable = false;
			RiskButton.interactable = false;
		}

        WinText.text = UserManager.Instance.FormatCredits(m_WinSum);

        SetTournamentsWin(m_WinSum);

        SavePlayerStates();

        if (!m_IsTournamentActive && !CheckCredits()) {
            return;
        }

        if (m_IsBonusGameActive)
        m_BonusGame.SetWinText(m_WinSum);

        // With no win and the tournament out of spins, GameOver has already run, so nothing else
        // starts.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
            return;

        if (!m_IsAutoSpin) {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        if (m_WonLines.Count > 0) {
            //Если играем не автоматически, отображаем кнопки TAKE и RISK.
            if (!m_IsAutoSpin) {
                TakeButton.gameObject.SetActive(true);
                RiskButton.gameObject.SetActive(true);
            }

            //Запускаем анимацию выигранных символов.
            m_IsWonEffectShowFirstTime = true;
            ShowAllWonEffects();

            //Если играем в бонусную игру.
        } else if (m_IsBonusGameActive) {
			float timeOut = CheckBonusGameIcon();
			StartCoroutine(DelayAction(timeOut, () => {
				OnBonusEffectFinished();
			}));
        } else if (m_IsAutoSpin) {
            TakeWin();
            StartCoroutine(DelayAction(AutoSpinTimeout, () => {
                StartSpin();
            }));
        }
    }

    //Устанавливаем серый режим для невыигравших иконок.
    private void SetGreyscaleIconMode() {
        //Если режим серых иконок не выбран, то ничего не делаем.
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0) {
            return;
        }

        //Переводим все иконки в серый режим.
        foreach (CSymbolBookOfRaDeluxe icon in m_Symbols) {
            if (icon == null) continue;
            icon.SetGrayScaleMode();
        }
    }

    //Отображаем выигранные линии.
    private void ShowAllWonEffects() {
		m_IsWonEffectEnabled = true;
		m_WonEffectTime = 0.0f;
		m_WonLinesIndex = 0;

        // The bonus background music pauses while wins are shown. HideWonEffect resumes it after
        // the last line.
        if (m_IsBonusGameActive) {
            m_BonusBackAudio.Pause();
        }

        ShowWonEffect();
    }

    //Скрываем все выигранные линии.
    private void HideAllWonEffects() {
		if (m_Audio.isPlaying) {
			m_Audio.Stop();
		}
		foreach (var line in m_PayLines) {
			line.HideOutLines();
			line.SetLabelBaseColor();
		}

		foreach (var icon in m_Symbols) {
			if (icon == null) continue;
			icon.SetBaseColor();
			icon.HideWonEffect();
		}
	}

	//Отображаем выигранную линию.
	private void ShowWonEffect() {
		//Изменяем цвет выигранных и не выигранных линий.
		SetDarkColor();
		CWonLineBookOfRaDeluxe line = m_WonLines[m_WonLinesIndex];
		//Расчитываем время отображения выигранной линии.
		m_EffectTimeout = m_IsWonEffectShowFirstTime ? line.GetShowTime() : WonEffectShowSecondTime;
		//Для линий по скаттеру, скрываем эффекты по всем выигранным символам.
		if (line.IsScatter()) {
			foreach (var icon in m_Symbols) {
				icon.HideWonEffect();
			}
		}
		//Отображаем эффекты выигрыша.
		line.ShowWonEffect(m_IsWonEffectShowFirstTime);
	}

	//Скрываем выигранную линию.
	private void HideWonEffect() {
		//Обновляем таймер проигрывания выигранной линии.
		m_WonEffectTime = 0.0f;
		//Скрываем эффекты текущей выигранной линии.
		bool isScatter = m_WonLines[m_WonLinesIndex].IsScatter();
		m_WonLines[m_WonLinesIndex].HideWonEffect();
		//Переходим к следующей выигранной линии.
		++m_WonLinesIndex;
		//Если текущая выигранная линия - не последняя, то отображаем следующую.
		if (m_WonLinesIndex < m_WonLines.Count) {
			ShowWonEffect();
		} else {
			//Сбрасываем все анимации на выигранных линиях.
			m_IsWonEffectEnabled = false;
			// Remembers whether the first full pass just ended. The waiting blink for TAKE and
			// RISK starts only once, after that first pass.
			bool isWonEffectShowFirstTime = m_IsWonEffectShowFirstTime;
			m_IsWonEffectShowFirstTime = false;
			m_WonLinesIndex = 0;

			//Приводим цвета линий и иконок к дефолтным.
			foreach (var line in m_PayLines) {
				line.HideOutLines();
				line.SetLabelBaseColor();
			}

            if (m_IsBonusGameActive) {
                m_BonusBackAudio.Play();
            }

            //Для линий по скаттеру отображаем бесплатные вращения.
            //Если нам выпал скаттер в бонусной игре, то добавляем бесплатные вращения.
            if (isScatter) {
                SetDarkColor();
                // A scatter during free spins adds BonusSpinCount spins. A scatter in the base
                // game sets the count to BonusSpinCount.
                m_BonusSpinCount = m_IsBonusGameActive ? m_BonusSpinCount += BonusSpinCount : m_BonusSpinCount = BonusSpinCount;
				// ShowPanel receives the flag before it is set to true, so the panel can tell a
				// new bonus from added spins.
				m_BonusGame.ShowPanel(m_IsBonusGameActive);
				if (m_IsTournamentActive && !m_IsBonusGameActive)
					m_TournamentGame.SetUIVisible(false, true);
				m_IsBonusGameActive = true;
				SavePlayerStates();
			} else if (m_IsBonusGameActive) {
				float timeOut = CheckBonusGameIcon();
				StartCoroutine(DelayAction(timeOut, () => {
                    OnBonusEffectFinished();
                }));
            } else if (m_IsAutoSpin) {
                TakeWin();
                // TakeWin can end a tournament through CheckTournamentsGame, which clears
                // m_IsAutoSpin. The flag is checked again so no spin is scheduled after game over.
                if (!m_IsAutoSpin)
                    return;
                StartCoroutine(DelayAction(AutoSpinTimeout, () => {
                    StartSpin();
                }));
            } else {
                //Обнуляем состояние проигрывания эффектов выигранных линий.
                ShowAllWonEffects();
                if (isWonEffectShowFirstTime) {
                    PlayWaitingTakeWon();
                }
            }
        }
    }

    //Устанавливаем изображения вариативных цветов.
    private void SetDarkColor() {
        //Переводим все невыигравшие иконки в серый цвет.
        if (m_CheatEffectType == EEffectType.ET_Grayscale) {
            foreach (var symbol in m_Symbols) {
                symbol.SetDarkColor();
            }
        }

        //Делаем текст выплатных линий темнее.
        foreach (var line in m_PayLines) {
            line.SetLabelDarkColor();
        }
    }

    //Заканчиваем игру, в момент, когда закрылось окно бонусной игры.
    private void FinishBonusGame() {
		m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
		m_BonusSpinCount = 0;
        //Возвращаем кнопки управления игрой в рабочее состояние.
        TakeButton.gameObject.SetActive(true);
		RiskButton.gameObject.SetActive(true);
		AutoButton.gameObject.SetActive(false);
		StopAutoButton.gameObject.SetActive(false);
	}

	//Делаем задержку перед вызовом калбэка.
	private IEnumerator DelayAction(float _DeltaTime, Action _Callback) {
		yield return new WaitForSeconds(_DeltaTime);
		_Callback();
	}


    //Проверяем, на линиях выигрыша бонусную иконку, если она есть, проиграваем анимацию выигрыша.
    private float CheckBonusGameIcon() {
		// Finds the bonus icon chosen for the current free-spin set. For each reel only the first
		// matching row is recorded (note the break), so wildCount counts reels that hold the icon,
		// not icons. wildCells holds reel indices.
		HideAllWonEffects();
        //Находим все символы и координаты иконки бонусной игры.
        List<Vector2> cells = new List<Vector2>();
		List<int> wildCells = new List<int>();
        List<CSymbolBookOfRaDeluxe> wildIcons = new List<CSymbolBookOfRaDeluxe>();
        for (int i = 0; i < ReelsCount; ++i) {
			for (int j = 0; j < SymbolsCount; ++j) {
				CSymbolBookOfRaDeluxe icon = m_Symbols[i, j];
				if (icon.GetSymbolType() != GetBonusIconType()) {
					continue;
				}
				cells.Add(new Vector2(i, j));
                wildIcons.Add(icon);
                wildCells.Add(i);
                break;
            }
		}

        //Если бонусные символы не выигрышные, ничего не делаем.
        int wildCount = wildIcons.Count;
        // The expansion only runs when at least GetMinSize() reels hold the bonus icon. Otherwise
        // it returns 0, so the caller continues with no delay.
        if (wildCount == 0 || wildCount < wildIcons[0].GetMinSize()) {
            return 0;
        }

        //Скрываем эффекты выигрыша на всех иконках.
        foreach (var icon in m_Symbols) {
            icon.HideWonEffect();
        }

		//Если используем серый режим подсветки, меняем изображения иконки.
		if (m_CheatEffectType == EEffectType.ET_Grayscale) {
			foreach (CSymbolBookOfRaDeluxe icon in wildIcons) {
				icon.SetDefaultMode();
			}
		}

		//Находим анимацию выигрышной иконки.
		UnityEngine.RuntimeAnimatorController BonusAnimatorController = wildIcons[0].GetAnimatorController();

		float timeOut = 0.0f;

		//Все остальные иконки переводим в серый режим.
		for (int i = 0; i < ReelsCount; ++i) {
			for (int j = 0; j < SymbolsCount; ++j) {
				CSymbolBookOfRaDeluxe icon = m_Symbols[i, j];
				if (icon.GetSymbolType() == GetBonusIconType()) {
					continue;
				}
				StartCoroutine(DelayAction(timeOut, () => {
					icon.SetGrayScaleMode();
				}));
			}
		}

		//Каждой иконке показываем анимацию бонуса одна за одной.
		foreach (Vector2 cell in cells) {
			// Turns every other cell of those reels into the bonus icon, one cell after another,
			// each BonusSetingIconTimeout later. Example: 2 reels with 2 other cells each are
			// switched at 0.25, 0.5, 0.75 and 1.0 s. `icon` is declared inside the loop, so each
			// closure captures its own symbol.
			for (int j = SymbolsCount - 1; j >= 0; --j) {
				CSymbolBookOfRaDeluxe icon = m_Symbols[(int)cell.x, j];
				if (icon.GetSymbolType() != GetBonusIconType()) {
					timeOut += BonusSetingIconTimeout;
					StartCoroutine(DelayAction(timeOut, () => {
						icon.SetDefaultMode();
					}));
					StartCoroutine(DelayAction(timeOut, () => {
						icon.SetBonusAnimatorController(BonusAnimatorController);
					}));
					StartCoroutine(DelayAction(timeOut, () => {
						m_Audio.PlayOneShot(IconsSetBonus);
					}));
				}
			}
		}

		//Отображаем выигрышные линии.

        List<CWonLineBookOfRaDeluxe> wonLines = new List<CWonLineBookOfRaDeluxe>();
        // Every active pay line gets one bonus win line that pays this fixed amount. The long cast
        // comes before the multiply by the bet.
        long reelBonusIconWinSum = (long)wildIcons[0].GetCost(wildCount) * GetBet();
        List<CSymbolBookOfRaDeluxe> specialSymbols = new List<CSymbolBookOfRaDeluxe>();
        for (int i = 0; i < m_ActivePayLinesCount; ++i) {
            Vector2[] linePoints = PayLinesConfig.GetLineCells(i);
            List<CSymbolBookOfRaDeluxe> spetialIcons = new List<CSymbolBookOfRaDeluxe>();
            for (int j = 0; j < cells.Count; ++j) {
                for (int k = 0; k < linePoints.Length; ++k) {
                    Vector2 cell = cells[j];
                    if (cell.x != linePoints[k].x) {
						continue;
					}
                    CSymbolBookOfRaDeluxe spetialIcon = m_Symbols[(int)linePoints[k].x, (int)linePoints[k].y];
                    spetialIcons.Add(spetialIcon);
                    specialSymbols.Add(spetialIcon);
                }
            }
            //Создаем бонусную линию.
            wonLines.Add(new CWonLineBookOfRaDeluxe(reelBonusIconWinSum, m_PayLines[i], wildCells, spetialIcons, 0.0f, EWonType.WT_BONUS, m_Audio, IconsWonBonus));
        }


		//Каждой иконке показываем анимацию бонуса одна за одной.
		for (int i = 0; i < specialSymbols.Count; ++i) {
			CSymbolBookOfRaDeluxe specialIcon = specialSymbols[i];
			StartCoroutine(DelayAction(timeOut + BonusPlayEffectTimeout, () => {
				specialIcon.ShowWonEffect(EWonType.WT_BONUS);
			}));
		}

		//Отображаем бонусные выигрышные линии.
		for (int i = 0; i < wonLines.Count; ++i) {
			CWonLineBookOfRaDeluxe line = wonLines[i];
			timeOut += BonusPlayEffectTimeout;
			StartCoroutine(DelayAction(timeOut, SetDarkColor));
			StartCoroutine(DelayAction(timeOut, () => {
				line.ShowWonEffect(false);
				m_WinSum += reelBonusIconWinSum;
				WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
				SetTournamentsWin(m_WinSum);
				m_BonusGame.SetWinText(m_WinSum);
			}));
			StartCoroutine(DelayAction(timeOut + BonusPlayEffectTimeout, () => {
				line.HideWonEffect();
			}));
		}
		timeOut += BonusPlayEffectTimeout;
		StartCoroutine(DelayAction(timeOut, () => {
			HideAllWonEffects();
		}));
        SavePlayerStates();
        // The returned time covers every scheduled step. Callers wait this long before spinning
        // again or finishing the bonus.
        return timeOut;
	}

	//Выбираем куда переходить после завершения одного из бонусных наборов.
	private void OnBonusEffectFinished() {
		// Ends the bonus once the free spins are used up. Otherwise it spins again.
		if (m_BonusSpinCount <= 0) {
			FinishBonusGame();
		} else {
			StartSpin();
		}
	}

	//Задаем кнопки TAKE и RISK для мигания.
	private void PlayWaitingTakeWon() {
		TakeButton.interactable = true;
		RiskButton.interactable = true;
		m_IsWaitingEnabled = true;

		// Only the rescheduling coroutine is stored. Stopping it before restarting prevents two
		// blink loops from running at once.
		if (m_WaitingCoroutine != null) StopCoroutine(m_WaitingCoroutine);
		PlayWaitingEffect();
	}

	//Мигаем кнопками TAKE и RISK.
	private void PlayWaitingEffect() {
		if (!m_IsWaitingEnabled)
			return;
		float timeout = 0.0f;
		// One 2 s cycle has 4 steps, at 0, 0.5, 1.0 and 1.5 s. TAKE and RISK light up in turn.
		for (int i = 0, clicks = 4; i < clicks; ++i) {
			timeout = PlayWaitingEffectTime / clicks * i;
			bool isTakeEnabled = i % 2 == 0;
			StartCoroutine(DelayAction(timeout, () => {
				SetTakeRiskButtonSprite(isTakeEnabled, !isTakeEnabled);
			}));
		}
		m_Audio.PlayOneShot(WaitingTakeWon);
		// Reschedules itself every PlayWaitingEffectTime until m_IsWaitingEnabled is cleared.
		m_WaitingCoroutine = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => {
			PlayWaitingEffect();
		}));
	}


	//Останавливаем мигание кнопок TAKE и RISK.
	private void StopWaitingEfect() {
		// The sprites are restored before the flag is cleared, because SetTakeRiskButtonSprite
		// does nothing once the flag is false. Steps already scheduled from the loop hit that same
		// check and do nothing.
		SetTakeRiskButtonSprite(true, true);
		m_IsWaitingEnabled = false;
	}

	//Задаем состояния кнопок TAKE и RISK.
	private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled) {
		if (!m_IsWaitingEnabled)
			return;
		TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
		RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
	}
    #endregion

    #region Сохранение/загрузка состояния игры
    //Сохраняем данные игрока.
    public override void SavePlayerStates() {
        // Tournament state is kept separately, so a tournament never overwrites the normal
        // balance, bet or bonus.
        if (!m_IsTournamentActive) {
            ObscuredPrefs.SetBool("IsBonusGameActive", m_IsBonusGameActive);
            ObscuredPrefs.SetInt("BonusIconType", m_BonusIconType);
            ObscuredPrefs.SetInt("BonusSpinCount", m_BonusSpinCount);
            ObscuredPrefs.Save();
            UserManager.Instance.SetLinesCount(m_ActivePayLinesCount);
            UserManager.Instance.SetBetIndex(m_BetLineIndex);
            UserManager.Instance.SetWinSum(m_WinSum);
            UserManager.Instance.SaveUserStates(m_Credits);
        } else {
            m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
        }
    }

	//Выполняем загрузку данных игрока.
	private void LoadPlayerStates() {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        // A tournament always starts from DefaultCredits and bet index 0. Its real bet comes from
        // the tournament data.
        if (!m_IsTournamentActive) {
            m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetLong("Credits") : DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
            m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1;
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        } else {
            CCurrentTournamentData data = UserManager.Instance.GetCurrentTournament();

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
    #endregion

    //Пробуем показать рекламу.
    private void TryShowVideoAds() {
        // Shows at most one ad per finished bonus, because the flag is cleared before the ad
        // starts.
        if (!m_WasBonusGamePlaing) {
            return;
        }

        m_WasBonusGamePlaing = false;
        if (m_AdsSystem != null) {
            m_AdsSystem.ShowVideo();
        }
    }

    //Проверяем возможно ли отображать результаты нажатия по кнопкам.
    private bool IsButtonClickEnabled() {
        // All buttons share one debounce timer. A click that gets through resets it, so the next
        // click is accepted only after ButtonDisabledTime (0.3 s).
        if (m_ButtonDisabledTimeout < ButtonDisabledTime) {
            return false;
        }

        m_ButtonDisabledTimeout = 0.0f;
        return true;
    }

    //Задаем выигрыш в турнирной игре.
    private void SetTournamentsWin(long _Win) {
        if (!m_IsTournamentActive){
            return;
        }

        m_TournamentGame.SetWin(_Win);
    }

    //Задаем очки в турнирной игре.
    private void AddTournamentsScore(long _Score) {
        if (!m_IsTournamentActive) {
            return;
        }

        m_TournamentGame.AddScore(_Score);
    }

    //Выполняем обработку события, если спины в турнире закончились.
    private bool CheckTournamentsGame() {
        // Free spins still play after the tournament runs out of spins. Game over waits until the
        // bonus ends.
        if (m_IsTournamentActive && !m_IsBonusGameActive && !m_TournamentGame.CanContinueGame()) {
            m_IsAutoSpin = false;
            GameOver();
            return false;
        }
        return true;
    }

    //Проигрываем эффект выигрыша в момент, когда закончилось время турнирной игры.
    public override void OnTournamentTimeFinushed() {
        // Does nothing while win lines remain, reels are moving or a bonus is running. These paths
        // call CheckTournamentsGame themselves when they end.
        if (m_WonLinesIndex < m_WonLines.Count || m_SpinedSymbolsCount > 0 || m_IsBonusGameActive)
			return;
		CheckTournamentsGame();
    }
	
	//Задаем начальный вид иконки.
	public void RestoreSymbolInBonusReel() {
		for( int i = 0; i < ReelsCount; ++i ) {
			for( int j = 0; j < SymbolsCount; ++j ) {
				CSymbolBookOfRaDeluxe symbol = m_Symbols[i, j];
				symbol.SetBaseAnimatorController();
			}
		}
	}

	//Задаем иконку в колеса с бонусного поля.
	public void LoadSymbolInBonusReel() {
		foreach (var reel in m_Reels_Bonus)
			foreach (var symbol in reel.m_Symbols)
				symbol.SetSymbolInIcon();
	}
}
