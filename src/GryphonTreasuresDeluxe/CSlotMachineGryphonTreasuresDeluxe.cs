/*
 * Runs one slot machine scene. It restores saved or tournament state, spins one of two reel sets
 * (base or bonus) and evaluates pay lines and scatters once every symbol has stopped. It then
 * cycles the win animations and offers Take or a double-or-nothing risk round. Control passes
 * through reel callbacks: OnSymbolFinished records each landed symbol in a shared grid and may
 * extend the remaining reels when scatters appear, and OnSymbolStopped counts down the moving
 * symbols and then triggers CheckPayLines. Update times the win-line cycle, and the end of that
 * cycle leads to bonus spins, an auto respin or waiting for the player. Credits, bet, lines,
 * pending win and bonus progress are saved after most changes, either locally or to the active
 * tournament.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Start fetches the AudioSource on this object and uses it as the main channel for reel and win
/// sounds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineGryphonTreasuresDeluxe : CSlotMachineBase
{
	//editor Settings
	public ECheckPayLinesType CheckType = ECheckPayLinesType.CPLT_FromLeftToRight;
	/// <summary>
	/// Bet index used when no saved BetIndex exists.
	/// </summary>
	public int DefaultBetIndex = 0;
	public CReelGryphonTreasuresDeluxe[] BaseReel;
	public CReelGryphonTreasuresDeluxe[] BonusReel;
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

	/// <summary>
	/// Per-line bet values indexed by m_BetLineIndex outside tournaments. The total bet is the
	/// entry times m_ActivePayLinesCount, so an entry of 5 on 20 lines costs 100.
	/// </summary>
	public int[] BetLineConfig;
	public CBonusGameGryphonTreasuresDeluxe m_BonusGame;
	public CRiskGameGryphonTreasuresDeluxe m_RiskGame;
	//game constaint
	public long DefaultCredits = 1000;
	public float SpinSpeed = 0.5f;
	public float SpinTime = 2.0f;
	public float ScatterSpinSpeed = 0.7f;
	public float ScatterSpinTime = 1.5f;
	/// <summary>
	/// Spacing between cell centres, used by CoordToPos and by the label offsets. It is static, so
	/// every instance shares it.
	/// </summary>
	public static Vector2 CellSize = new Vector2 (1.4f, 1.29f);
	/// <summary>
	/// Number of label slots that one cell height is split into. With the 1.29 height, each slot is
	/// 0.258 units.
	/// </summary>
	public static int LabelOnSymbol = 5;
	/// <summary>
	/// Range for random reel offsets. Start replaces these values with UserManager settings.
	/// Random.Range with ints excludes the upper bound, so the defaults give offsets from -5 to 4.
	/// </summary>
	public int RandMin = -5;
	public int RandMax = 5;
	//reel spin delay config
	public int ChanceGetScatterInBonusGame = 2;
	/// <summary>
	/// Start delay between consecutive reels. Reel number i in check order waits i times this
	/// value, so the fourth reel waits 1.2 s.
	/// </summary>
	public float ReelDelayTime = 0.4f;
	public float ShowStopSpinButtonTimeOut = 1.6f;
	//bonus game cfg
	public int BonusSpinCount = 10;
	public float BonusSetingIconTimeout = 0.25f;
	public float BonusPlayEffectTimeout = 0.3f;
	//auto spin game cfg
	public float AutoSpinTimeout = 0.5f;
	public float ExitTimeout = 1.0f;
	//Musics and audio cfg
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
	//Won symm config
	private int ShortWonEffectIconCount = 2;
	private int ExtraWonEffectIconCount = 5;
	/// <summary>
	/// Minimum gap between accepted button clicks, enforced by IsButtonClickEnabled.
	/// </summary>
	private float ButtonDisabledTime = 0.3f;
	/// <summary>
	/// Display time per win line after the first full cycle. The first cycle uses each line's own
	/// time.
	/// </summary>
	private float WonEffectShowSecondTime = 1.0f;
	private float WonEffectTime = 2.0f;
	private float ExtraWonEffectTime = 4.0f;
	private float ScatterEffectTime = 6.0f;
	/// <summary>
	/// True during the first pass through a spin's won lines and cleared when that pass ends.
	/// </summary>
	private bool m_IsWonEffectShowFirstTime = true;
	//other setings
	public CAdsSystem m_AdsSystem;
	public GameObject DebugPanel;
	//variables 
	private ObscuredLong m_Credits = 0;
	private ObscuredInt m_BetLineIndex = 0;
	private ObscuredInt m_ActivePayLinesCount = 0;
	private ObscuredLong m_WinSum = 0;
	private ObscuredBool m_IsBonusGameActive = false;
	/// <summary>
	/// Holds the bonus icon enum value as an int. -1 is the default when nothing is saved.
	/// </summary>
	private ObscuredInt m_BonusIconType = -1;
	private ObscuredInt m_BonusSpinCount = 0;
	/// <summary>
	/// Points at either m_Reels_Base or m_Reels_Bonus, as chosen by SetCurrentReel.
	/// </summary>
	private CReelGryphonTreasuresDeluxe[] m_Reels;
	private CReelGryphonTreasuresDeluxe[] m_Reels_Base;
	private CReelGryphonTreasuresDeluxe[] m_Reels_Bonus;
	private CPayLine[] m_PayLines;
	/// <summary>
	/// Landed symbols indexed [reel, row] and filled by OnSymbolFinished. An entry is null until a
	/// symbol first lands in that cell.
	/// </summary>
	private CSymbolGryphonTreasuresDeluxe[,] m_Symbols;
	/// <summary>
	/// Number of symbols still moving in the current spin. StartSpin sets it to the sum of what
	/// each reel reports, OnSymbolStopped counts it down, and zero marks the spin as over.
	/// </summary>
	private int m_SpinedSymbolsCount = 0;
	/// <summary>
	/// Per-reel count of symbols that have landed this spin. A reel is complete when its count
	/// reaches SymbolsCount.
	/// </summary>
	private int[] m_SpinedReels;
	/// <summary>
	/// Per-row counters that hand out successive label slots. See GetLeftLabelPositionYOffset.
	/// </summary>
	private int[] m_LeftLabelPositionYOffsets;
	private int[] m_RightLabelPositionYOffsets;
	private List<CWonLineGryphonTreasuresDeluxe> m_WonLines;
	private int m_WonLinesIndex = 0;
	private bool m_IsWonEffectEnabled = false;
	/// <summary>
	/// Time since the last accepted click. Update increases it until it reaches ButtonDisabledTime.
	/// </summary>
	private float m_ButtonDisabledTimeout = 0.0f;
	private float m_WonEffectTime = 0.0f;
	/// <summary>
	/// How long the current won line stays on screen. ShowWonEffect sets it.
	/// </summary>
	private float m_EffectTimeout = 0.0f;
	private bool m_CanShowStopSpinButton = false;
	private float m_ShowStopSpinButtonTime = 0.0f;
	private bool m_IsAutoSpin = false;
	private bool m_WasBonusGamePlaing = false;
	private bool m_IsRiskGameActive = false;
	/// <summary>
	/// Number of scatter symbols landed so far this spin. It counts symbols, not reels.
	/// </summary>
	private int m_ScatterCount = 0;
	/// <summary>
	/// Allows one scatter-triggered extension of the remaining reels per spin. StopSpin clears it.
	/// </summary>
	private bool m_CanContinueSpin = false;
	/// <summary>
	/// Gates the Take/Risk blinking. Each queued blink step checks this flag before changing
	/// sprites.
	/// </summary>
	private bool m_IsWaitingEnabled = false;
	private Coroutine m_WaitingCoroutine;
	private float PlayWaitingEffectTime = 2.0f;
	private AudioSource m_Audio;
	private AudioSource m_BonusBackAudio;
	[HideInInspector]public AudioSource m_ButtonsAudio;
	/// <summary>
	/// Chooses how non-winning symbols are dimmed while wins are shown. No shown code changes it
	/// from grayscale.
	/// </summary>
	private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;
	//Tournamens work
	public ObscuredBool m_IsTournamentActive = false;
	public CTournamentGame m_TournamentGame;
	/// <summary>
	/// Fixed per-line bet in tournaments, loaded from the current tournament data.
	/// </summary>
	private int m_TournamentBet = 10;

	/// <summary>
	/// Setup runs at 10 fps without vsync. Init restores vsync and 40 fps at its end.
	/// </summary>
	void Start ()
    {
		if (m_AdsSystem != null)
            m_AdsSystem.ShowBanners();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 10;
		// All four cameras use the base class aspect so that reels, icons, lines and UI stay
		// aligned.
		GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
		GameObject.Find ("IconsCamera").GetComponent<Camera> ().aspect = CSlotMachineBase.DisplayAspect;
		GameObject.Find ("LinesCamera").GetComponent<Camera> ().aspect = CSlotMachineBase.DisplayAspect;
		GameObject.Find("UICamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;

		m_Audio = GetComponent<AudioSource> ();
		m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource> ();
		m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

		RandMin = UserManager.Instance.SlotSpinRandMin;
		RandMax = UserManager.Instance.SlotSpinRandMax;
		ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

		// Must be set before LoadPlayerStates, which reads ObscuredPrefs with this key.
		ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;
		LoadPlayerStates();
		Init ();
	}

	/// <summary>
	/// Pay lines are created first because UpdateBetLineControls iterates m_PayLines. The reel set
	/// is chosen from the restored bonus flag.
	/// </summary>
	private void Init()
	{
		InitPayLines();
		InitReels ();
		InitSymbols ();

		m_BonusGame.Init (this);
		m_RiskGame.Init(this);
		m_TournamentGame.Init(this);

		m_MenuInfo.Init (this);

		SetBaseGameControlsVisible(!m_IsTournamentActive);

		// A saved bonus round with spins left resumes at once with a spin. One with no spins left
		// is dropped and the base reels are restored.
		if (m_IsBonusGameActive)  {
			if (m_BonusSpinCount > 0) {
				m_BonusGame.LoadGame ();
				StartSpin ();
			} else {
				m_IsBonusGameActive = false;
				SetCurrentReel (false);
			}
		}
		if (m_IsTournamentActive)
			m_TournamentGame.StartGame();

		// A pending win saved outside bonus play goes straight into credits on load, so a restart
		// acts like Take.
		if (!m_IsBonusGameActive && m_WinSum > 0) {
			m_Credits += m_WinSum;
			AddTournamentsScore(m_WinSum);
			m_WinSum = 0;
		}
		WinText.text = UserManager.Instance.FormatCredits(m_WinSum);
		CreditsText.text = UserManager.Instance.FormatCredits(m_Credits);
		BetText.text = UserManager.Instance.FormatBet (GetBet() * m_ActivePayLinesCount);
		BetLineText.text = UserManager.Instance.FormatBet (GetBet());
		UpdateBetLineControls ();
		// The list is created here, after StartSpin may already have run for a resumed bonus.
		// HideAllWonEffects null-checks it.
		m_WonLines = new List<CWonLineGryphonTreasuresDeluxe> ();
		m_IsAutoSpin = false;
		m_ScatterCount = 0;

		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 40;
	}

	/// <summary>
	/// Three timers advance here: the click debounce, the delayed stop-spin button, and the current
	/// won line's display time. When that display time runs out, control passes to HideWonEffect.
	/// </summary>
	void Update()
	{
		if (m_ButtonDisabledTimeout < ButtonDisabledTime) {
			m_ButtonDisabledTimeout += Time.deltaTime;
		}

		if (m_CanShowStopSpinButton) {
			m_ShowStopSpinButtonTime += Time.deltaTime;
			if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut) {
				StopSpinButton.gameObject.SetActive (true);
				m_ShowStopSpinButtonTime = 0.0f;
				m_CanShowStopSpinButton = false;
			}
		}

		if (m_IsWonEffectEnabled == false)
			return;

		m_WonEffectTime += Time.deltaTime;

		if (m_WonEffectTime > m_EffectTimeout) {
			HideWonEffect ();
		}
	}

	//Controls
	public void StartSpin()
    {
		// Resets the per-spin scatter state and allows one reel extension before any reel starts.
		m_ScatterCount = 0;
		m_CanContinueSpin = true;
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects ();

		// Bonus spins cost nothing and use up the counter, and tournament spins go to the
		// tournament game. Only base spins deduct bet times lines, so a bet of 5 on 20 lines takes
		// 100.
		if (m_IsBonusGameActive) {
			m_BonusSpinCount --;
			m_BonusGame.SetSpinCountText(m_BonusSpinCount);
		}
		else if (m_IsTournamentActive) {
			m_TournamentGame.Spin();
		}
		else {
			m_Credits -= GetBet () * m_ActivePayLinesCount;
			CreditsText.text = UserManager.Instance.FormatCredits (m_Credits);
			m_WasBonusGamePlaing = false;
		}

		SpinButton.interactable = false;

		// The stop button is offered only for manual base spins, after the timer in Update
		// expires.
		if (!m_IsAutoSpin && !m_IsBonusGameActive) {
			m_CanShowStopSpinButton = true;
			m_ShowStopSpinButtonTime = 0.0f;
			AutoButton.gameObject.SetActive(true);
		}

		m_SpinedSymbolsCount = 0;
        for (int i = 0, cnt = m_Reels.Length; i < cnt; i++) {
			// Reels start in check order, so with right-to-left checking the last reel starts
			// first. The start delay grows with i, not with k.
			int k = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? i : cnt - 1 - i;
			var offset = UnityEngine.Random.Range (RandMin, RandMax);
			// In bonus spins, a roll of 0..99 at or above the chance value sends the offset
			// through GetSpinOffsetWithoutScatter. With a value of 2, that happens on 98 rolls out
			// of 100.
			if (m_IsBonusGameActive && UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
				offset = m_Reels[k].GetSpinOffsetWithoutScatter(offset);
			// Each reel reports how many symbols it will move. Their sum is the count that
			// OnSymbolStopped waits on.
			m_SpinedSymbolsCount += m_Reels[k].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, offset);
			m_SpinedReels[i] = 0;
		}

		UpdateBetLineControls ();
		// Saved after the bet is taken, so a restart does not refund it.
		SavePlayerStates();
		if (!m_IsBonusGameActive)
		    m_Audio.PlayOneShot(ReelSpin);
	}

	public void StopSpin()
    {
		// Clearing m_CanContinueSpin stops OnSymbolFinished from extending reels after a manual
		// stop.
		m_Audio.Stop();
		StopSpinButton.gameObject.SetActive (false);
		m_CanShowStopSpinButton = false;
		m_CanContinueSpin = false;
		foreach (CReelGryphonTreasuresDeluxe reel in m_Reels)
			reel.StopSpin ();
    }

	public float GetSpinSpeed ()
    {
		return SpinSpeed;
	}

	public Vector2 GetCellSize ()
    {
		return CellSize;
	}

	public int GetReelsCount ()
    {
		return CSlotMachineBase.ReelsCount;
	}

	public long GetWinSum ()
    {
		return m_WinSum;
	}

	public int GetBet ()
    {
        return GetBetByIndex(m_BetLineIndex);
    }

    /// <summary>
    /// In tournaments the index is ignored and the fixed tournament bet is returned. Otherwise the
    /// index must be inside BetLineConfig.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if (m_IsTournamentActive)
            return m_TournamentBet;
        else
            return BetLineConfig[BetIndex];
    }

    public override bool IsBonusGameActive ()
    {
		return m_IsBonusGameActive;
	}

	public void SetBonusIconType (ESymbolTypeGryphonTreasuresDeluxe _BonusType)
    {
		m_BonusIconType = (int)_BonusType;
	}

	public ESymbolTypeGryphonTreasuresDeluxe GetBonusIconType ()
    {
		return (ESymbolTypeGryphonTreasuresDeluxe)(int)m_BonusIconType;
	}

	public int GetBonusSpinCount ()
    {
		return m_BonusSpinCount;
	}

	//initial
	private void InitReels()
    {
		// Both reel sets are set up and each is moved to a random start. Only the set chosen by
		// SetCurrentReel is shown.
		m_Reels_Base = new CReelGryphonTreasuresDeluxe[CSlotMachineBase.ReelsCount];
		m_Reels_Bonus = new CReelGryphonTreasuresDeluxe[CSlotMachineBase.ReelsCount];

		m_SpinedReels = new int[CSlotMachineBase.ReelsCount];
        for (int i = 0; i < CSlotMachineBase.ReelsCount; i++) {
			CReelGryphonTreasuresDeluxe reel = BaseReel [i];
			reel.Init (this, i);
			reel.GetComponent<Transform> ().SetParent (transform);
            reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
            m_Reels_Base[i] = reel;
		}

		for (int i = 0; i < CSlotMachineBase.ReelsCount; i++) {
			CReelGryphonTreasuresDeluxe reel = BonusReel[i];
			reel.Init (this, i);
			reel.GetComponent<Transform> ().SetParent (transform);
			reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
			m_Reels_Bonus[i] = reel;
		}

		SetCurrentReel (m_IsBonusGameActive);
	}

	public void SetCurrentReel(bool IsBonusGameActive)
	{
		if (IsBonusGameActive == false) {
			Debug.Log ("SET BASE REELS");
			m_Reels = m_Reels_Base;
			SetVisibleStatusReel (m_Reels_Base, true);
			SetVisibleStatusReel (m_Reels_Bonus, false);
		} else {
			Debug.Log ("SET BONUS REELS");
			m_Reels = m_Reels_Bonus;
			SetVisibleStatusReel (m_Reels_Base, false);
			SetVisibleStatusReel (m_Reels_Bonus, true);
		}
	}

	/// <summary>
	/// Shows or hides a reel set by toggling each of its symbol objects, not the reel objects.
	/// </summary>
	private void SetVisibleStatusReel(CReelGryphonTreasuresDeluxe[] ReelList, bool IsVisible)
	{
		foreach (CReelGryphonTreasuresDeluxe Reel in ReelList) {
			foreach (CSymbolGryphonTreasuresDeluxe Symbol in Reel.m_Symbols) {
				Symbol.gameObject.SetActive (IsVisible);
			}
		}
	}

    private void InitPayLines()
    {
        // The label slot counters start at zero for every row. Nothing shown resets them later, so
        // each label request moves further from the row centre.
        m_LeftLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
        m_RightLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
        for (int i = 0; i < CSlotMachineBase.SymbolsCount; i++)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int linesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[linesCount];
        for (int i = 0; i < linesCount; i++)
        {
            // One line object per configured line. Its index matches the config index used in
            // CheckPayLines, so the first m_ActivePayLinesCount entries are the active lines.
            CPayLine line = Instantiate(PayLineBase);
            line.Init(this, i, linesCount, PayLinesConfig.GetLineColor(i),
                PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX,
                true, true);
            line.GetComponent<Transform>().SetParent(transform);
            m_PayLines[i] = line;
        }
    }

	/// <summary>
	/// Builds an extra line through the scatter cells. CheckPayLines destroys it at the next
	/// evaluation because it is not in m_PayLines.
	/// </summary>
	private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
		CPayLine line = Instantiate (PayLineBase);
		line.Init (this, 0, 0, PayLinesConfig.GetScatterColor (), 
			_Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
		line.GetComponent<Transform> ().SetParent (transform);
		return line;
	}

	private void InitSymbols()
    {
		m_Symbols = new CSymbolGryphonTreasuresDeluxe[CSlotMachineBase.ReelsCount, CSlotMachineBase.SymbolsCount];
	}

	/// <summary>
	/// Called for each landed symbol. Row indexes outside 0..SymbolsCount-1 are ignored.
	/// </summary>
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolGryphonTreasuresDeluxe _Symbol)
    {
		
		if (_SymbolIndex >= 0 && _SymbolIndex < CSlotMachineBase.SymbolsCount) {
			m_Symbols [_ReelIndex, _SymbolIndex] = _Symbol;
			++m_SpinedReels [_ReelIndex];
			if (_Symbol.GetSymbolType () == ESymbolTypeGryphonTreasuresDeluxe.ST_SCATTER) {
				++m_ScatterCount;
			}
			int reelsCnt = m_Reels.Length;
			// Runs once per reel, when its last counted symbol has landed.
			if (m_SpinedReels [_ReelIndex] == CSlotMachineBase.SymbolsCount) {
				bool hasScatter = false;
				for (int i = 0; i < CSlotMachineBase.SymbolsCount; i++) {
					if (m_Symbols [_ReelIndex, i].GetSymbolType () == ESymbolTypeGryphonTreasuresDeluxe.ST_SCATTER) {
						hasScatter = true;
						break;
					}
				}
				// The scatter sound plays only if this reel shows a scatter and three scatters are
				// still reachable, counting one per remaining reel. With five reels, landing reel
				// index 1 with one scatter gives 1 + 5 - 1 - 1 = 4, so Scatters[0] plays.
				bool isScatterSoundPlay = hasScatter && (m_ScatterCount + reelsCnt - _ReelIndex - 1 >= 3);
				// Scatters is indexed by the scatter count minus one.
				var playedClip = isScatterSoundPlay ? Scatters[m_ScatterCount - 1] : ReelStop; 
				m_Audio.PlayOneShot(playedClip);

				// Two or more scatters before the last reel extend every later reel, once per
				// spin. With ScatterSpinTime 1.5, the following reels get 1.5, 2.25 and 3.0. The
				// anticipation sound starts after the stop clip ends.
				if (m_CanContinueSpin && m_ScatterCount >= 2 && _ReelIndex < reelsCnt - 1) {
					StartCoroutine(DelayAction(playedClip.length, () => { 
						m_Audio.Stop();
						m_Audio.PlayOneShot(ReelSpinBonus);;
					}));
					float timeOffset = ScatterSpinTime;
					for (int i = _ReelIndex; i < reelsCnt - 1; i++)
					{
						m_Reels [i + 1].ContinueSpin (timeOffset, ScatterSpinSpeed);
						timeOffset += ScatterSpinTime / 2.0f;
					}

					m_CanContinueSpin = false;
				}
			}
		}
	}

	/// <summary>
	/// When the last moving symbol stops, evaluation is delayed by the length of the stop clip.
	/// </summary>
	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolGryphonTreasuresDeluxe _Symbol)
    {
		m_SpinedSymbolsCount--;
		if (m_SpinedSymbolsCount > 0)
			return;
		m_Audio.Stop ();
		StartCoroutine (DelayAction (ReelStop.length, () => {
			CheckPayLines ();
			StopSpinButton.gameObject.SetActive (false);
			m_CanShowStopSpinButton = false;
		})) ;
	}

	/// <summary>
	/// Called when the bonus panel closes. If _IsBonusGameFinished is set, bonus play ends and
	/// Take/Risk is offered for the bonus total. Otherwise the next bonus spin starts.
	/// </summary>
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
		bool wasBonusGamePlaing = _IsBonusGameActive;
		m_IsBonusGameActive = !_IsBonusGameFinished;
		SavePlayerStates();
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		m_IsAutoSpin = false;

		if (_IsBonusGameFinished) {
			// Marks that a bonus round just ended, so TryShowVideoAds plays a video once the win
			// is taken or the risk panel closes.
			m_WasBonusGamePlaing = true;
			SetBonusIconType (ESymbolTypeGryphonTreasuresDeluxe.ST_INVALID);
			PlayWaitingTakeWon();
		}
		else {
			if (wasBonusGamePlaing) {
				// CheckBonusGameIcon saves state and returns zero, so the spin starts on the next
				// frame.
				float delay = CheckBonusGameIcon();
				StartCoroutine(DelayAction(delay, () => { 
					StartSpin();
				}));
			}
			else {
				StartSpin();
			}
	    }
	}

	public void OnRiskGameCardSelected()
    {
		TakeButton.interactable = false;
		RiskButton.interactable = false;
	}

	/// <summary>
	/// A loss clears the whole win, disables Take and leaves only the close button. A dead heat
	/// keeps the win unchanged. A win doubles it, so 150 becomes 300. Both non-losing results
	/// re-enable Take and restart the blinking.
	/// </summary>
	public void OnRiskGameFinished(ERiskResult _Result)
    {
		RiskButton.interactable = true;
		if (_Result == ERiskResult.RR_Lost) {
			TakeButton.interactable = false;
			RiskButton.gameObject.SetActive (false);
			CloseRiskButton.gameObject.SetActive (true);
			m_WinSum = 0;
			WinText.text = UserManager.Instance.FormatCredits (m_WinSum);
			SetTournamentsWin(m_WinSum);
			SavePlayerStates();
			m_Audio.PlayOneShot (RiskLost);
		} else {
			TakeButton.interactable = true;
			PlayWaitingTakeWon ();
			if (_Result == ERiskResult.RR_DeadHeat)
				return;
			m_WinSum *= 2;
			WinText.text = UserManager.Instance.FormatCredits (m_WinSum);
            SetTournamentsWin(m_WinSum);
            SavePlayerStates();
            m_Audio.PlayOneShot (RiskWon);
		}
	}

	/// <summary>
	/// After the risk panel closes, bet and lines are refitted to the credits, and a finished
	/// tournament ends the game.
	/// </summary>
	public void OnRiskGameHided()
    {
		CheckCredits();
		CheckTournamentsGame();
	}

	/// <summary>
	/// Each exit plays the close sound, waits ExitTimeout, shuts down ads and then loads its target
	/// scene.
	/// </summary>
	public override void ExitToLobby ()
    {
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine (DelayAction(ExitTimeout, () => {
            if (m_AdsSystem != null)
                m_AdsSystem.Shutdown();
            SceneManager.LoadScene ("Lobby");
		}));
	}

	public override void ExitToFreeCredits ()
    {
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () => {
            if (m_AdsSystem != null)
                m_AdsSystem.Shutdown();
            UserManager.Instance.SetPreviorsScene ("Slot1");
            SceneManager.LoadScene ("FreeCredits");
		}));
	}

	public override void ExitToTournaments ()
    {
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () => {
            if (m_AdsSystem != null)
                m_AdsSystem.Shutdown();
            SceneManager.LoadScene("TournamentsMenu");
		}));
	}

	public void IncActivePayLines ()
    {
		SetActivePayLinesCount (m_ActivePayLinesCount + 1);
	}

	public void DecActivePayLines ()
    {
		SetActivePayLinesCount (m_ActivePayLinesCount - 1);
	}

	public void IncBetLine ()
    {
		SetBetLineIndex (m_BetLineIndex + 1);
	}

	public void DecBetLine ()
    {
		SetBetLineIndex (m_BetLineIndex - 1);
	}

	/// <summary>
	/// Debug path that opens the bonus panel with 3 spins as if scatters had triggered it. It hides
	/// the tournament UI when bonus play is entered from a tournament.
	/// </summary>
	public void OnCheatBonusButtonClick()
    {
		m_BonusSpinCount = 3;
		m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
		if (m_IsTournamentActive && !m_IsBonusGameActive)
            m_TournamentGame.SetUIVisible(false, true);
        m_IsBonusGameActive = true;
	}

	public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);
	}

	/// <summary>
	/// Stops the win display before showing the pay table, then fills the table for the current bet
	/// and lines.
	/// </summary>
	public void OnInfoButtonClick()
    {
		if (!IsButtonClickEnabled())
			return;
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		m_MenuInfo.ShowInfoMenu ();
		TryUpdateMenuInfo ();
		m_ButtonsAudio.PlayOneShot(InfoClose);
	}

	/// <summary>
	/// Auto mode is acted on when the current spin or win cycle ends, in CheckPayLines or
	/// HideWonEffect. It does not start a spin itself.
	/// </summary>
	public void OnAutoButtonClick()
    {
		if (!IsButtonClickEnabled())
			return;
		m_IsAutoSpin = true;
		AutoButton.gameObject.SetActive (false);
		StopAutoButton.gameObject.SetActive (true);
		SpinButton.interactable = false;
		StopSpinButton.gameObject.SetActive (false);
		m_CanShowStopSpinButton = false;
		m_ButtonsAudio.PlayOneShot(AutoStart);
	}

	/// <summary>
	/// If a win is still being shown, the player gets Take, Risk and Spin back instead of the auto
	/// button.
	/// </summary>
	public void OnStopAutoButtonClick()
    {
		if (!IsButtonClickEnabled())
			return;
		m_IsAutoSpin = false;
		if (m_IsWonEffectEnabled) {
			AutoButton.gameObject.SetActive (false);
			TakeButton.gameObject.SetActive (true);
			RiskButton.gameObject.SetActive (true);
			SpinButton.interactable = true;
		} else {
			AutoButton.gameObject.SetActive (true);
		}
		StopAutoButton.gameObject.SetActive (false);
		m_ButtonsAudio.PlayOneShot(AutoStop);
	}

	/// <summary>
	/// Closes an open risk round first, then pays the pending win and, after a bonus round, plays a
	/// video ad.
	/// </summary>
	public void OnTakeButtonClick()
    {
		if (!IsButtonClickEnabled())
			return;
		if (m_IsRiskGameActive)
			OnCloseRiskButtonClick();
		StopWaitingEfect();
		TakeButton.gameObject.SetActive (false);
		RiskButton.gameObject.SetActive (false);
		TakeWin();
		TryShowVideoAds();
	}

	/// <summary>
	/// Enters the risk round after stopping the blinking and the win display. Take is left as it
	/// was until a card is chosen.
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
		m_RiskGame.HidePanel ();
		RiskButton.gameObject.SetActive (false);
		RiskButton.interactable = true;
		CloseRiskButton.gameObject.SetActive (false);
		TakeButton.gameObject.SetActive (false);
		TakeButton.interactable = true;
		TryShowVideoAds ();
	}

	/// <summary>
	/// The win is added to credits first. The sound, display update, tournament score, reset to
	/// zero and save happen only for a positive win that leaves credits positive. Bet and lines are
	/// then refitted, and a tournament may end.
	/// </summary>
	private void TakeWin()
    {
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		m_Credits += m_WinSum;
		if (m_WinSum > 0 && m_Credits > 0) {
			m_Audio.PlayOneShot(TakeWon);
			CreditsText.text = UserManager.Instance.FormatCredits (m_Credits);
			AddTournamentsScore(m_WinSum);
			m_WinSum = 0;
			WinText.text = UserManager.Instance.FormatCredits (m_WinSum);
			SetTournamentsWin(m_WinSum);
			SavePlayerStates ();
		}
		CheckCredits ();
		CheckTournamentsGame();
	}

	private bool CheckCredits()
    {
		if (m_IsTournamentActive)
			return true;

		bool canSpin = false;
		// The pending win counts toward what can be afforded.
		long totalCredits = (m_Credits + m_WinSum);

		// Lowers the bet index to the highest one at or below the current index whose total fits.
		// For example, credits of 50 on 10 lines with bets {1, 5, 10} at index 2 drops to index 1,
		// since 5 × 10 = 50. If no index fits, the index stays.
		for (int i = m_BetLineIndex; i >= 0; i--) 
        {
            if (GetBetByIndex(i) * m_ActivePayLinesCount <= totalCredits) 
            {
                m_BetLineIndex = i;
				break;
			}
		}

		// Then lowers the line count to the highest count that fits at that bet. At least one line
		// must fit for a spin to be possible.
		for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
			if (GetBet() * i <= totalCredits) 
            {
				m_ActivePayLinesCount = i;
				canSpin = true;
				break;
			}
		}
		UpdateBetLineControls ();

		// If nothing is affordable, credits are reset to 1000, a video ad is shown when ads exist,
		// and the check runs again with the new balance.
		if (canSpin == false)
        {
            m_Credits = 1000;
            CreditsText.text = UserManager.Instance.FormatCredits (m_Credits);

            if (m_AdsSystem != null)
                m_AdsSystem.ShowVideo();

            return CheckCredits ();
		}
		return true;
	}

	/// <summary>
	/// Disables every control, then shows either the game-over menu or the tournament result with
	/// its score.
	/// </summary>
	public void GameOver()
    {
		InfoButton.interactable = false;
		AutoButton.gameObject.SetActive (false);
		AutoButton.interactable = false;
		StopAutoButton.gameObject.SetActive (false);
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

	/// <summary>
	/// Debounced like a button, and counts outside 1..number of lines are ignored. The old active
	/// lines are hidden before the first _Count lines are shown.
	/// </summary>
	private void SetActivePayLinesCount (int _Count)
    {
		if (!IsButtonClickEnabled())
			return;
		if (_Count < 1 || _Count > m_PayLines.Length)
			return;
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		for (int i = 0; i < m_ActivePayLinesCount; i++)
			m_PayLines [i].HideLine ();
		m_ActivePayLinesCount = _Count;
		for (int i = 0; i < m_ActivePayLinesCount; i++)
			m_PayLines [i].ShowLine (m_MenuInfo.isActiveAndEnabled);
		
		UpdateBetLineControls ();
		TryUpdateMenuInfo ();
		m_ButtonsAudio.PlayOneShot(Lines);
		SavePlayerStates();
	}

	/// <summary>
	/// Debounced, and indexes outside BetLineConfig are ignored. It does not check whether the new
	/// bet is affordable; the increase button does that.
	/// </summary>
	private void SetBetLineIndex (int _Index)
    {
		if (!IsButtonClickEnabled())
			return;
		if (_Index < 0 || _Index >= BetLineConfig.Length)
			return;
		m_BetLineIndex = _Index;
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		UpdateBetLineControls ();
		TryUpdateMenuInfo ();
		m_ButtonsAudio.PlayOneShot(Bet);
		SavePlayerStates();
	}

	/// <summary>
	/// Increase buttons check affordability against credits only, without the pending win. Every
	/// adjust button is disabled during auto play, bonus play, win display, the risk round, a spin
	/// or while a win is pending.
	/// </summary>
	private void UpdateBetLineControls ()
    {
		BetText.text = UserManager.Instance.FormatBet (GetBet() * m_ActivePayLinesCount);
		LinesText.text = m_ActivePayLinesCount.ToString();
		BetLineText.text = UserManager.Instance.FormatBet (GetBet());
		bool isActivePayLinesCountIncreaseValid = m_ActivePayLinesCount < m_PayLines.Length &&
			GetBet () * (m_ActivePayLinesCount + 1) <= m_Credits;
		bool isBetLineIncreaseValid = m_BetLineIndex < BetLineConfig.Length - 1 &&
			GetBetByIndex (m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;

		bool isControlActive = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

		IncLinesButton.interactable = isControlActive && isActivePayLinesCountIncreaseValid;
		IncBetLineButton.interactable = isControlActive && isBetLineIncreaseValid;
		DecLinesButton.interactable = isControlActive && m_ActivePayLinesCount > 1;
		DecBetLineButton.interactable = isControlActive && m_BetLineIndex > 0;

		// Hides the lines beyond the active count.
		for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
			m_PayLines [i].HideLine ();
	}

	/// <summary>
	/// Tournament mode hides the base bet UI and every pay line.
	/// </summary>
	private void SetBaseGameControlsVisible(bool _IsVisible)
    {
		BaseUIPanelImage.gameObject.SetActive (_IsVisible);
		LinesText.gameObject.SetActive(_IsVisible);
		BetText.gameObject.SetActive(_IsVisible);
		BetLineText.gameObject.SetActive(_IsVisible);
		CreditsText.gameObject.SetActive(_IsVisible);
		WinText.gameObject.SetActive(_IsVisible);
		DecBetLineButton.gameObject.SetActive(_IsVisible);
		IncBetLineButton.gameObject.SetActive(_IsVisible);
		DecLinesButton.gameObject.SetActive(_IsVisible);
		IncLinesButton.gameObject.SetActive(_IsVisible);
		if (_IsVisible == false) {
			for (int i = 0; i < m_PayLines.Length; i++)
				m_PayLines [i].HideLine ();
		}
	}

	private void TryUpdateMenuInfo()
    {
		if (m_MenuInfo.isActiveAndEnabled == false)
			return;
		m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet (), m_ActivePayLinesCount);
	}

	/// <summary>
	/// Centres the grid on the origin using integer halving. With five reels, column 0 sits at (0 -
	/// 2) × 1.4 = -2.8.
	/// </summary>
	public override Vector2 CoordToPos(Vector2 _Coord)
    {
		return new Vector2 ((_Coord.x - CSlotMachineBase.ReelsCount / 2) * CellSize.x,
			(_Coord.y - CSlotMachineBase.SymbolsCount / 2) * CellSize.y);
	}

	/// <summary>
	/// Successive calls for one row return 0, -1, +1, -2, +2 … slots. For example, the second call
	/// has pos 1, which becomes -2 and then -1 × 0.258. pos / 2 is integer division.
	/// </summary>
	public override float GetLeftLabelPositionYOffset (int _SymbolIndex)
    {
		float labelOffset = CellSize.y / LabelOnSymbol;
		var pos = m_LeftLabelPositionYOffsets [_SymbolIndex];
		m_LeftLabelPositionYOffsets [_SymbolIndex] = pos + 1;
		if (pos % 2 != 0)
			pos = -pos - 1;
		return (pos / 2) * labelOffset;
	}

	public override float GetRightLabelPositionYOffset (int _SymbolIndex)
    {
		float labelOffset = CellSize.y / LabelOnSymbol;
		var pos = m_RightLabelPositionYOffsets [_SymbolIndex];
		m_RightLabelPositionYOffsets [_SymbolIndex] = pos + 1;
		if (pos % 2 != 0)
			pos = pos * (-1) - 1;
		return (pos / 2) * labelOffset;
	}

	private void CheckPayLines ()
	{
        // Wins in bonus rounds are tripled.
        long bonusMultiplier = (IsBonusGameActive () ? 3 : 1);

		m_WonLinesIndex = 0;
		m_IsWonEffectEnabled = false;
		// Only scatter lines from CreateScatterLine are outside m_PayLines. Those are destroyed
		// before the list is cleared.
		foreach (var WonLine in m_WonLines)
			if (System.Array.IndexOf (m_PayLines, WonLine.m_PayLine) < 0)
				Destroy (WonLine.m_PayLine.gameObject);
		m_WonLines.Clear ();
		for (int i = 0; i < m_ActivePayLinesCount; i++) {
            List<int> indices = new List<int> ();
			List<CSymbolGryphonTreasuresDeluxe> symbols = new List<CSymbolGryphonTreasuresDeluxe> ();
			List<int> wildIndices = new List<int> ();
			List<CSymbolGryphonTreasuresDeluxe> wildSymbols = new List<CSymbolGryphonTreasuresDeluxe> ();

			Vector2[] payLine = PayLinesConfig.GetLineCells (i);
			// trueIndex is the first cell in check order: 0 for left to right, or the last cell
			// for right to left.
			int trueIndex = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? 0 : payLine.Length - 1;
			bool wildFlag = false;
			CSymbolGryphonTreasuresDeluxe symbol = m_Symbols [(int)payLine [trueIndex].x, (int)payLine [trueIndex].y];
			ESymbolTypeGryphonTreasuresDeluxe firstType = symbol.GetSymbolType();
			// lastType tracks the line's paying type. A leading wild leaves it ST_INVALID until
			// the first non-wild symbol appears.
			ESymbolTypeGryphonTreasuresDeluxe lastType = firstType == ESymbolTypeGryphonTreasuresDeluxe.ST_WILD ?
				ESymbolTypeGryphonTreasuresDeluxe.ST_INVALID : firstType;
			bool nonWildSymbol = false;
			indices.Add (trueIndex);
			symbols.Add (symbol);
			if (symbol.GetSymbolType () != ESymbolTypeGryphonTreasuresDeluxe.ST_WILD) {
				nonWildSymbol = true;
			}
			if (firstType == ESymbolTypeGryphonTreasuresDeluxe.ST_WILD) {
				wildIndices.Add (trueIndex);
				wildSymbols.Add (symbol);
				wildFlag = true;
			}

			bool hasWildSequence = false;
			ESymbolTypeGryphonTreasuresDeluxe lastIterationType = ESymbolTypeGryphonTreasuresDeluxe.ST_WILD;
			// Walks on while cells match lastType or are wild. A scatter ends the line, and so
			// does any non-wild type that differs from the first non-wild type. symbol ends as the
			// last non-wild symbol, which selects the pay table used below.
			for (int j = 1; j < payLine.Length; j++) {
				int k = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? j : trueIndex - j;
				CSymbolGryphonTreasuresDeluxe newSymbol = m_Symbols [(int)payLine [k].x, (int)payLine [k].y];
				ESymbolTypeGryphonTreasuresDeluxe newType = newSymbol.GetSymbolType ();
				if (newType == ESymbolTypeGryphonTreasuresDeluxe.ST_SCATTER ||
					lastType == ESymbolTypeGryphonTreasuresDeluxe.ST_SCATTER) 
                        break;
				if (lastType != ESymbolTypeGryphonTreasuresDeluxe.ST_INVALID &&
					lastType != newType && newType != ESymbolTypeGryphonTreasuresDeluxe.ST_WILD)
					break; 
				if (newType != ESymbolTypeGryphonTreasuresDeluxe.ST_WILD) {
					lastType = newType;
					symbol = newSymbol;
				} else {
					wildFlag = true;
				}
				indices.Add (k);
				symbols.Add (newSymbol);
				if (newType != ESymbolTypeGryphonTreasuresDeluxe.ST_WILD) {
					nonWildSymbol = true;
				}
                // firstType is overwritten at each step to hold the previous cell's type, so a
                // wild joins wildIndices only when it follows another wild.
                if (firstType == ESymbolTypeGryphonTreasuresDeluxe.ST_WILD &&
					newType == ESymbolTypeGryphonTreasuresDeluxe.ST_WILD &&
					hasWildSequence == false) {
					wildIndices.Add (k);
					wildSymbols.Add (newSymbol);
				}
				lastIterationType = newType;
				firstType = newType;
			}

            // Keeps the wild run only if it is unbroken from the first checked cell. W W A keeps
            // positions 0 and 1, while A W W and W A W W clear the run.
            for (int j = 0; j < wildIndices.Count; j++)
            {
                if (wildIndices [j] != (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight ? j : trueIndex - j))
                {
                    wildIndices.Clear ();
					wildSymbols.Clear ();
				}
			}

            int lineCount = indices.Count;
			int lineMinSize = symbol.GetMinSize ();
			int wildCount = wildIndices.Count;
			int reelsCount = GetReelsCount ();

			// When there is a wild run, its own minimum size replaces the reel count in the skip
			// test.
			if (wildCount != 0)
				reelsCount = wildSymbols [0].GetMinSize ();

			// A line is skipped only when neither the symbol run nor the wild run reaches its
			// minimum length. Without wilds, a wildCount of 0 is below the reel count.
			if (lineCount < lineMinSize && wildCount < reelsCount)
				continue;
			// Any wild in a mixed line doubles the pay, but an all-wild line is not doubled. For
			// example, a cost of 20 for three symbols, a bet of 10, one wild and a bonus round
			// give 20 × 10 × 2 × 3 = 1200.
			long multiplier = wildFlag ? 2 : 1;
			if (!nonWildSymbol)
				multiplier = 1;
			long cost = (long)symbol.GetCost (lineCount) * GetBet () * multiplier * bonusMultiplier;
			long wildCost = 0;
			if (wildCount != 0)
				wildCost = (long)wildSymbols [0].GetCost (wildCount) * GetBet () * bonusMultiplier;
			// The line pays either the mixed run or the pure wild run, whichever is worth more. A
			// tie goes to the mixed run.
			if (cost >= wildCost) {
				float delay = WonEffectTime;
				EWonType won = EWonType.WT_BASE;
				AudioClip clip = IconsWonScatter;
				// The clip lists are indexed by the paying type. A negative type value falls back
				// to the scatter clips.
				if ((int)lastType >= 0)
					clip = IconsWonShort [(int)lastType];
				// With the defaults, 3 or 4 symbols use the middle clip, and 5 or more use the
				// long clip with the longer display time.
				if (lineCount > ShortWonEffectIconCount && lineCount < ExtraWonEffectIconCount) {
					delay = WonEffectTime;
					won = EWonType.WT_BASE;
					if ((int)lastType >= 0)
						clip = IconsWonMiddle [(int)lastType];
					else
						clip = IconsWonScatter;
				} else if (lineCount >= ExtraWonEffectIconCount) {
					delay = ExtraWonEffectTime;
					won = EWonType.WT_EXTRA;
					if ((int)lastType >= 0)
						clip = IconsWonLong [(int)lastType];
					else
						clip = IconsWonScatterLong;
				}
				SetGreyscaleIconMode ();
				foreach (CSymbolGryphonTreasuresDeluxe won_symbol in symbols)
					won_symbol.ShowWonEffect (won);
				m_WonLines.Add (new CWonLineGryphonTreasuresDeluxe (cost, m_PayLines [i],
					indices, symbols, delay, won, m_Audio, clip));
				m_WinSum += cost;
			} 
            else 
            {
                SetGreyscaleIconMode ();
				// The wild run's clip comes from a fixed index in each list and is chosen by run
				// length with the same thresholds as above.
				AudioClip clip = IconsWonShort [11];
				if (wildCount > ShortWonEffectIconCount && wildCount < ExtraWonEffectIconCount)
					clip = IconsWonMiddle [11];
				else if (wildCount >= ExtraWonEffectIconCount)
					clip = IconsWonLong [11];
				foreach (CSymbolGryphonTreasuresDeluxe won_symbol in wildSymbols)
					won_symbol.ShowWonEffect (EWonType.WT_BASE);
				m_WonLines.Add (new CWonLineGryphonTreasuresDeluxe (wildCost, m_PayLines [i],
					wildIndices, wildSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, clip));
				m_WinSum += wildCost;
            }
        }

		// Scatters pay anywhere on the grid and are collected reel by reel, row by row.
		List<Vector2> scatterCells = new List<Vector2> ();
		List<int> scatterIndices = new List<int> ();
		List<CSymbolGryphonTreasuresDeluxe> scatterSymbols = new List<CSymbolGryphonTreasuresDeluxe> ();
		int scatterCount = 0;
        for (int i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
			for (int j = 0; j < CSlotMachineBase.SymbolsCount; j++)
            {
				CSymbolGryphonTreasuresDeluxe symbol = m_Symbols [i, j];
				if (symbol.GetSymbolType () != ESymbolTypeGryphonTreasuresDeluxe.ST_SCATTER)
                    continue;
				scatterCells.Add (new Vector2 (i, j));
				scatterSymbols.Add (symbol);
				scatterIndices.Add (scatterCount++);
			}
		}
		// Scatters pay once their count reaches the scatter symbol's minimum size. The cost is
		// also multiplied by the lines played, so it scales with the total bet.
		if (scatterSymbols.Count > 0 && scatterSymbols[0].GetMinSize () <= scatterCount) 
        {
			SetGreyscaleIconMode ();
			CPayLine line = CreateScatterLine (scatterCells);
			long cost = (long)scatterSymbols[0].GetCost(scatterCount) * GetBet()
				* m_ActivePayLinesCount * bonusMultiplier;
			AudioClip clip = scatterCount >= 3 ? IconsWonScatterLong : IconsWonScatter;
			// Three or more scatters make a WT_SCATTER line, which triggers bonus spins when its
			// display ends, and Take and Risk are disabled until then. Because this line is added
			// last, it is always last in the cycle.
			if (scatterCount >= 3) {
				m_WonLines.Add (new CWonLineGryphonTreasuresDeluxe (
					cost, line, scatterIndices, scatterSymbols, 
					ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, clip));
				TakeButton.interactable = false;
				RiskButton.interactable = false;
			} else {
				m_WonLines.Add (new CWonLineGryphonTreasuresDeluxe (
					cost, line, scatterIndices, scatterSymbols, 
					ScatterEffectTime, EWonType.WT_BASE, m_Audio, clip));
				foreach (CSymbolGryphonTreasuresDeluxe won_symbol in scatterSymbols)
					won_symbol.ShowWonEffect (EWonType.WT_BASE);
			}
			m_WinSum += cost;
		}

		WinText.text = UserManager.Instance.FormatCredits (m_WinSum);
		SetTournamentsWin(m_WinSum);
		SavePlayerStates();

		// CheckCredits refits bet and lines to the credits plus the new win before anything else
		// is offered.
		if (!m_IsTournamentActive && !CheckCredits())
			return;

		if (m_IsBonusGameActive)
			m_BonusGame.SetWinText (m_WinSum);

		// A losing tournament spin that uses up the tournament ends here through GameOver.
		if (m_WonLines.Count == 0 && !CheckTournamentsGame())
			return;

    // Manual play gets Spin back and loses the auto button, which StartSpin shows again.
    if (!m_IsAutoSpin) {
			SpinButton.interactable = true;
			AutoButton.gameObject.SetActive(false);
		}
		if (m_WonLines.Count > 0){
			if (!m_IsAutoSpin) {
				TakeButton.gameObject.SetActive(true);
				RiskButton.gameObject.SetActive(true);
			}
			m_IsWonEffectShowFirstTime = true;
			ShowAllWonEffects();
		}
		else if (m_IsBonusGameActive) {
			// A losing bonus spin moves straight on to the next spin or, when none are left, to
			// the bonus finish panel.
			var delay = CheckBonusGameIcon();
			StartCoroutine(DelayAction(delay, () => { 
				OnBonusEffectFinished();
			}));
		}
		else if (m_IsAutoSpin) {
			// A losing auto spin still runs TakeWin for the credit and tournament checks, then
			// respins after AutoSpinTimeout.
			TakeWin();
			StartCoroutine(DelayAction(AutoSpinTimeout, () => { 
				StartSpin();
			}));
		}
	}

	/// <summary>
	/// Greys all landed symbols before the first won line is added, and only in grayscale mode. The
	/// winning symbols then get their own effect.
	/// </summary>
	private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
            return;

        foreach (CSymbolGryphonTreasuresDeluxe symb in m_Symbols)
        {
            if (symb != null)
                symb.SetGrayScaleMode();
        }
    }

    private void ShowAllWonEffects()
    {
		m_IsWonEffectEnabled = true;
		m_WonEffectTime = 0.0f;
		m_WonLinesIndex = 0;
		if (m_IsBonusGameActive)
			m_BonusBackAudio.Pause ();
		ShowWonEffect ();
	}

	/// <summary>
	/// Returns every line, symbol and won line to its idle look and stops the effect audio.
	/// </summary>
	private void HideAllWonEffects()
    {
		if (m_Audio.isPlaying)
			m_Audio.Stop ();
		foreach (CPayLine line in m_PayLines) {
			line.HideOutLines ();
			line.SetLabelBaseColor ();
		}
		foreach (CSymbolGryphonTreasuresDeluxe symbol in m_Symbols)
        {
			if (symbol != null) {
				symbol.SetBaseColor ();
				symbol.HideWonEffect ();
			}
		}

		if (m_WonLines != null)
        {
			foreach (CWonLineGryphonTreasuresDeluxe wonLine in m_WonLines)
				wonLine.HideWonEffect (false);
		}
	}

	/// <summary>
	/// The first pass uses the line's own display time, and later passes use
	/// WonEffectShowSecondTime. A scatter line first clears the per-symbol effects left by earlier
	/// lines.
	/// </summary>
	private void ShowWonEffect()
    {
		SetDarkColor ();
		CWonLineGryphonTreasuresDeluxe wonLine = m_WonLines [m_WonLinesIndex];
		m_EffectTimeout = m_IsWonEffectShowFirstTime ? wonLine.GetShowTime () : WonEffectShowSecondTime;
		if (wonLine.IsScatter ()) {
			foreach (CSymbolGryphonTreasuresDeluxe symbol in m_Symbols)
				symbol.HideWonEffect ();
		}
		wonLine.ShowWonEffect (m_IsWonEffectShowFirstTime);
	}

	/// <summary>
	/// Called from Update when the current line's time runs out. It advances to the next line or,
	/// after the last one, decides what happens next.
	/// </summary>
	private void HideWonEffect()
    {
		m_WonEffectTime = 0.0f;
		bool wasScatter = m_WonLines [m_WonLinesIndex].IsScatter ();
		m_WonLines [m_WonLinesIndex].HideWonEffect (false);
		m_WonLinesIndex++;
		if (m_WonLinesIndex < m_WonLines.Count)
        {
			ShowWonEffect ();
			return;
		}
		m_IsWonEffectEnabled = false;
		bool FirstShow = m_IsWonEffectShowFirstTime;
		m_IsWonEffectShowFirstTime = false;
		m_WonLinesIndex = 0;
		foreach (CPayLine line in m_PayLines)
        {
			line.HideOutLines ();
			line.SetLabelBaseColor ();
		}
		if (m_IsBonusGameActive)
			m_BonusBackAudio.Play ();
		// Because the scatter line is last, wasScatter means this cycle included a bonus trigger.
		// The free spins are set, or added during bonus play so that 4 remaining becomes 14, then
		// the bonus panel opens and the round is saved as active.
		if (wasScatter)
        {
			SetDarkColor ();
			if (!m_IsBonusGameActive)
				m_BonusSpinCount = BonusSpinCount;
			else
				m_BonusSpinCount = m_BonusSpinCount + BonusSpinCount;
			
			m_BonusGame.ShowPanel (m_IsBonusGameActive, false);
			if (m_IsTournamentActive && !m_IsBonusGameActive)
                m_TournamentGame.SetUIVisible(false, true);

            m_IsBonusGameActive = true;
			SavePlayerStates();
			return;
		} else if (m_IsBonusGameActive) {
			float delay = CheckBonusGameIcon();
			StartCoroutine(DelayAction(delay, () => { 
				OnBonusEffectFinished();
			}));
		} else if (m_IsAutoSpin) {
			TakeWin ();
			if (!m_IsAutoSpin)
				return;
			StartCoroutine(DelayAction(AutoSpinTimeout, () => { 
				StartSpin();
			}));
		} else {
			// Without auto or bonus play, the wins loop again at the shorter time. The Take/Risk
			// blinking starts only after the first pass.
			ShowAllWonEffects();
			if (FirstShow)
				PlayWaitingTakeWon ();
		}
	}

	/// <summary>
	/// Pay line labels are always dimmed, while symbols are darkened only in darkening mode.
	/// </summary>
	private void SetDarkColor ()
    {
		if (m_CheatEffectType == EEffectType.ET_Darkening) {
			foreach (CSymbolGryphonTreasuresDeluxe symb in m_Symbols)
				symb.SetDarkColor();
		}
		
		foreach (CPayLine line in m_PayLines)
        {
			line.SetLabelDarkColor ();
		}
	}

	/// <summary>
	/// Shows the bonus results panel and offers Take/Risk for the accumulated win. The bonus flag
	/// stays set until OnHidedBonusPanel reports the finish.
	/// </summary>
	private void FinishBonusGame ()
    {
		m_BonusGame.ShowPanel (m_IsBonusGameActive, true);
		m_BonusSpinCount = 0;
		TakeButton.gameObject.SetActive (true);
		RiskButton.gameObject.SetActive (true);
		AutoButton.gameObject.SetActive (false);
		StopAutoButton.gameObject.SetActive (false);
	}

	/// <summary>
	/// Runs the callback after a delay in scaled time. Being a coroutine on this object, it stops
	/// if the object is disabled or destroyed first.
	/// </summary>
	private IEnumerator DelayAction (float _DeltaTime, Action _Callback)
    {
		yield return new WaitForSeconds(_DeltaTime);
		_Callback();
	}

	/// <summary>
	/// Saves state and returns a zero delay for the callers' DelayAction.
	/// </summary>
	private float CheckBonusGameIcon ()
    {
		SavePlayerStates();
		return 0;
	}

	private void OnBonusEffectFinished()
    {
		if (m_BonusSpinCount <= 0)
			FinishBonusGame ();
		else
			StartSpin();
	}

	/// <summary>
	/// Enables Take and Risk and restarts the blinking loop. Stopping the previous loop coroutine
	/// keeps two loops from running, though sprite steps already queued still fire.
	/// </summary>
	private void PlayWaitingTakeWon ()
    {
		TakeButton.interactable = true;
		RiskButton.interactable = true;
		m_IsWaitingEnabled = true;
		if (m_WaitingCoroutine != null) StopCoroutine (m_WaitingCoroutine);
		PlayWaitingEffect ();
	}

	/// <summary>
	/// One blink cycle has four sprite steps at 0, 0.5, 1.0 and 1.5 s of the 2 s period. Even steps
	/// light Take and odd steps light Risk, then the cycle queues itself again.
	/// </summary>
	private void PlayWaitingEffect ()
    {
		if (!m_IsWaitingEnabled)
			return;
		float ShowTime = 0.0f;
		for (int i = 0, cnt = 4; i < cnt; i++) {
			ShowTime = PlayWaitingEffectTime / cnt * i;
			bool IsTakeEnabled = i % 2 == 0;
			StartCoroutine(DelayAction(ShowTime, () => { 
				SetTakeRiskButtonSprite (IsTakeEnabled, !IsTakeEnabled);
			}));
		}
		m_Audio.PlayOneShot (WaitingTakeWon);
		m_WaitingCoroutine = StartCoroutine(DelayAction (PlayWaitingEffectTime, () => { 
			PlayWaitingEffect ();
		}));
	}

	/// <summary>
	/// The sprites are reset to enabled before the flag is cleared, because SetTakeRiskButtonSprite
	/// ignores calls once the flag is false. Any queued steps then do nothing.
	/// </summary>
	private void StopWaitingEfect ()
    {
		SetTakeRiskButtonSprite (true, true);
		m_IsWaitingEnabled = false;
	}

	private void SetTakeRiskButtonSprite (bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
		if (!m_IsWaitingEnabled)
            return;
		TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
		RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
	}
	//SavePlayerStates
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
		} else {
			m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
		}
	}

	/// <summary>
	/// The tournament flag decides the source. Tournament play starts from DefaultCredits with a
	/// fixed bet and restores its own score, spin count and time.
	/// </summary>
	private void LoadPlayerStates()
	{
		m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
		if (!m_IsTournamentActive) {
			// Missing keys fall back to defaults, so a first run starts with DefaultCredits and no
			// bonus.
			m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetLong("Credits") : DefaultCredits;
			// The line count is set to MaxLines here rather than loaded.
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
			m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
			m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
			m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1;
			m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
		}
		else {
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

	/// <summary>
	/// Plays a video ad at most once per finished bonus round.
	/// </summary>
	private void TryShowVideoAds()
    {
		if (!m_WasBonusGamePlaing)
			return;

		m_WasBonusGamePlaing = false;
        if (m_AdsSystem != null)
            m_AdsSystem.ShowVideo();
    }

	/// <summary>
	/// Accepts a click only when ButtonDisabledTime has passed since the last accepted one, and
	/// restarts the timer when it does.
	/// </summary>
	private bool IsButtonClickEnabled()
    {
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
			return false;
		m_ButtonDisabledTimeout = 0.0f;
		return true;
	}

	private void SetTournamentsWin (long _Win)
    {
		if (!m_IsTournamentActive)
			return;
		m_TournamentGame.SetWin(_Win);
	}

	private void AddTournamentsScore(long _Score)
    {
		if (!m_IsTournamentActive)
			return;
		m_TournamentGame.AddScore(_Score);
	}

	/// <summary>
	/// Returns false and ends the game only in a tournament, outside bonus play, once the
	/// tournament game reports it cannot continue.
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
	/// Called when tournament time runs out. It is deferred during a spin, during bonus play, or
	/// while the last spin's won lines exist, since m_WonLinesIndex returns to 0 after each cycle.
	/// </summary>
	public override void OnTournamentTimeFinushed()
    {
		if (m_WonLinesIndex < m_WonLines.Count || m_SpinedSymbolsCount > 0 || m_IsBonusGameActive)
			return;
        CheckTournamentsGame();
	}
}
