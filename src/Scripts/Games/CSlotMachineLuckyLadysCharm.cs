/*
 * Runs one slot machine scene: it restores saved or tournament state, builds the pay lines and two
 * reel sets (base and bonus), spins the active set, evaluates wins and then cycles win effects
 * while it gates the Take, Risk, Auto and bet controls. Control moves from StartSpin to the reels,
 * which report back through OnSymbolFinished for each landed symbol and OnSymbolStopped until the
 * pending count reaches zero. CheckPayLines then runs, and Update steps through won lines via
 * HideWonEffect, which grants free spins, chains auto or bonus spins, or waits for Take or Risk.
 * Credits, win sum, bet index, line count and bonus flags are shared state, persisted by
 * SavePlayerStates after most changes. Start must load state before Init, because InitReels picks
 * the visible reel set from the loaded bonus flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Start stores this AudioSource in m_Audio, which plays reel, win, risk and waiting sounds; button
/// clicks use the separate source on ButtonsAudio.
/// </summary>
[RequireComponent (typeof(AudioSource))]
public class CSlotMachineLuckyLadysCharm : CSlotMachineBase
{
	/// <summary>
	/// World-space spacing between symbol cells, used by CoordToPos and by the pay line label
	/// offsets.
	/// </summary>
	static public Vector2 CellSize = new Vector2 (1.4f, 1.28f);
	/// <summary>
	/// Number of label slots per cell height, so each label offset step is 1.28 / 5 = 0.256 units.
	/// </summary>
	static public int LabelOnSymbol = 5;


	public long DefaultCredits = 1000;                  
	public float SpinSpeed = 0.5f;                      
	public float SpinTime = 2.0f;                      
	public float ScatterSpinSpeed = 0.7f;                
	public float ScatterSpinTime = 1.5f;                
	/// <summary>
	/// RandMin and RandMax are replaced in Start by values from UserManager; Random.Range with ints
	/// excludes the upper bound, so -5 and 5 give offsets from -5 to 4.
	/// </summary>
	public int RandMin = -5;                        
	public int RandMax = 5;                        
	/// <summary>
	/// Percentage used during bonus spins: a roll from 0 to 99 at or above this value swaps the
	/// reel offset for one without a scatter, so with 2 only rolls of 0 and 1 keep the raw offset.
	/// </summary>
	public int ChanceGetScatterInBonusGame = 2;		
	
	/// <summary>
	/// Reel start delay step: the i-th reel in start order begins ReelDelayTime * i seconds after
	/// the first.
	/// </summary>
	public float ReelDelayTime = 0.4f;                 
	/// <summary>
	/// Seconds a manual base spin must run, as timed in Update, before the Stop button appears.
	/// </summary>
	public float ShowStopSpinButtonTimeOut = 1.6f;
	/// <summary>
	/// Free spins granted by a scatter win; a retrigger inside the bonus adds this many to the
	/// remaining count.
	/// </summary>
	public int BonusSpinCount = 10;                
	public float BonusSetingIconTimeout = 0.25f;
	public float BonusPlayEffectTimeout = 0.3f;
	public float AutoSpinTimeout = 0.5f;
	public float ExitTimeout = 1.0f;
	
	/// <summary>
	/// Direction used both for the reel start order in StartSpin and for the pay line walk in
	/// CheckPayLines.
	/// </summary>
	public ECheckPayLinesType CheckType = ECheckPayLinesType.CPLT_FromRightToLeft;
	
	public int DefaultBetIndex = 0;                    
	
	/// <summary>
	/// BaseReel and BonusReel must each hold at least ReelsCount reels, because InitReels indexes
	/// them up to that count.
	/// </summary>
	public CReelLuckyLadysCharm[] BaseReel = null;		
	public CReelLuckyLadysCharm[] BonusReel = null;		

	public CPayLine PayLineBase = null;                
	public CPayLineConfig PayLinesConfig = null;
	
	public CMenuInfo m_MenuInfo = null;             
	
	public Image BaseUIPanelImage = null;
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
	/// Per-line bet values indexed by m_BetLineIndex; GetBetByIndex ignores them in tournament
	/// mode.
	/// </summary>
	public int[] BetLineConfig = null;                
	
	public CBonusGameLuckyLadysCharm m_BonusGame = null;                
	public CRiskGameLuckyLadysCharm m_RiskGame = null;                 
	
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

	public GameObject ButtonsAudio = null;
	
	/// <summary>
	/// Scatters is indexed by the scatter count minus one; the IconsWon lists are indexed by symbol
	/// type, so their order must match the symbol type enum.
	/// </summary>
	public List<AudioClip> Scatters;
	public List<AudioClip> IconsWonShort;
	public List<AudioClip> IconsWonMiddle;
	public List<AudioClip> IconsWonLong;
	public AudioClip IconsWonScatter;
	public AudioClip      IconsWonScatterLong;
	public AudioClip RiskWon;
	public AudioClip RiskLost;
	public AudioClip WaitingTakeWon;
	
	public GameObject BonusBackgroundGroup = null;	
	
	/// <summary>
	/// Win effect tiers by symbol count on a line: 2 or fewer is short, 3 to 4 is middle, and 5 or
	/// more is extra, with the longer ExtraWonEffectTime.
	/// </summary>
	int ShortWonEffectIconCount = 2;
	int ExtraWonEffectIconCount = 5;
	/// <summary>
	/// On the first pass each won line is shown for its own show time; on later passes each is
	/// shown for WonEffectShowSecondTime.
	/// </summary>
	bool m_IsWonEffectShowFirstTime = true;
	/// <summary>
	/// Click debounce window, enforced by IsButtonClickEnabled together with
	/// m_ButtonDisabledTimeout.
	/// </summary>
	float ButtonDisabledTime = 0.3f;
	float WonEffectShowSecondTime = 1.0f;
	float WonEffectTime = 2.0f;
	float ExtraWonEffectTime = 4.0f;
	float ScatterEffectTime = 6.0f;
	float PlayWaitingEffectTime = 2.0f;	
	/// <summary>
	/// Obscured types hold the values that decide payouts and credits, and are converted implicitly
	/// on each read and write.
	/// </summary>
	ObscuredLong m_Credits = 0;                    	
	ObscuredInt m_BetLineIndex = 0;				
	ObscuredInt m_ActivePayLinesCount = 0;        	
	ObscuredLong m_WinSum = 0;                    	
	ObscuredBool m_IsBonusGameActive = false;		
	/// <summary>
	/// Stored as an int so it can be persisted; -1 is the default when nothing is saved.
	/// </summary>
	ObscuredInt m_BonusIconType = -1;				
	ObscuredInt m_BonusSpinCount = 0;             	
	AudioSource m_Audio = null;

	
	/// <summary>
	/// Points at either m_Reels_Base or m_Reels_Bonus, and SetCurrentReel switches it.
	/// </summary>
	CReelLuckyLadysCharm[] m_Reels = null;                    
	CReelLuckyLadysCharm[] m_Reels_Base = null;               
	CReelLuckyLadysCharm[] m_Reels_Bonus = null;              
	
	CPayLine[] m_PayLines = null;                  
	
	/// <summary>
	/// Landed visible symbols indexed [reel, row], filled by OnSymbolFinished and read by the pay
	/// line and scatter checks.
	/// </summary>
	CSymbolLuckyLadysCharm[,] m_Symbols = null;            	
	/// <summary>
	/// Sum of the symbol counts returned by each reel's StartSpin; OnSymbolStopped counts it down,
	/// and zero means every reel has stopped.
	/// </summary>
	int m_SpinedSymbolsCount = 0;               
	/// <summary>
	/// Per reel, how many visible symbols have landed this spin; reaching SymbolsCount marks the
	/// reel as finished in OnSymbolFinished.
	/// </summary>
	int[] m_SpinedReels = null;                    
	
	/// <summary>
	/// Per-row counters that hand out successive label slots; they are zeroed only in InitPayLines.
	/// </summary>
	int[] m_LeftLabelPositionYOffsets = null;
	int[] m_RightLabelPositionYOffsets = null;
	
	List<CWonLineLuckyLadysCharm> m_WonLines = null;               
	/// <summary>
	/// Position in m_WonLines of the line whose effect is showing.
	/// </summary>
	int m_WonLinesIndex = 0;                
	bool m_IsWonEffectEnabled = false;            
	/// <summary>
	/// Time since the last accepted click, capped by Update once it reaches ButtonDisabledTime.
	/// </summary>
	float m_ButtonDisabledTimeout = 0.0f;				
	float m_WonEffectTime = 0.0f;                  
	float m_EffectTimeout = 0.0f;                  

	bool m_CanShowStopSpinButton = false;			
	float m_ShowStopSpinButtonTime = 0.0f;			
	
	bool m_IsAutoSpin = false;
	/// <summary>
	/// Set when a bonus game finishes and cleared by a paid spin or by TryShowVideoAds, so at most
	/// one video follows each bonus.
	/// </summary>
	bool m_WasBonusGamePlaing = false;				
	bool m_IsRiskGameActive = false;
	int m_ScatterCount = 0;                        
	/// <summary>
	/// Allows the scatter-triggered reel extension once per spin; StopSpin clears it so a manual
	/// stop is not extended.
	/// </summary>
	bool m_CanContinueSpin = true;					
	
	/// <summary>
	/// Guards the Take/Risk blinking loop; m_WaitingCoroutine holds the pending repeat so a restart
	/// can cancel it.
	/// </summary>
	bool m_IsWaitingEnabled = false;						
	Coroutine m_WaitingCoroutine;
	
	[HideInInspector]
	public AudioSource m_ButtonsAudio = null;
	AudioSource m_BonusBackAudio = null;

	public CAdsSystem m_AdsSystem = null;
	public GameObject DebugPanel = null;
	public CTournamentGame m_TournamentGame = null;
	public ObscuredBool m_IsTournamentActive = false;
	/// <summary>
	/// Per-line bet used in tournament mode; LoadPlayerStates replaces it with the tournament's
	/// bet.
	/// </summary>
	int m_TournamentBet = 10;
	/// <summary>
	/// Chooses how non-winning symbols are dimmed: grayscale when a win is evaluated, or darkening
	/// in SetDarkColor.
	/// </summary>
	EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

	void Start()
	{
		// Frame rate is held at 10 during setup and raised to 40 at the end of Init.
		if (m_AdsSystem != null)
		{
			m_AdsSystem.ShowBanners();
		}

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 10;
		
		// The four cameras are found by object name, so renaming any of them makes this lookup
		// return null and throw.
		GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;
		
		m_Audio = GetComponent<AudioSource>();
		m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
		m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // These values are read before Init because InitReels uses RandMin and RandMax for the
        // initial reel positions.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The crypto key must be set before LoadPlayerStates reads any ObscuredPrefs value.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
		LoadPlayerStates();
		
		Init();
	}
	
	void Init()
	{
		// Pay lines are built first because the bet controls and won-effect code index m_PayLines;
		// the reels are built next, then the symbol grid they report into.
		InitPayLines();
		InitReels();
		InitSymbols();
		
		m_BonusGame.Init(this);
		m_RiskGame.Init(this);

		m_TournamentGame.Init(this);
		m_MenuInfo.Init(this);

		// In tournament mode the bet, line and credit controls are hidden.
		SetBaseGameControlsVisible(!m_IsTournamentActive);
		// Resumes an interrupted bonus: with spins left it reloads the bonus panel and spins at
		// once, which happens before m_WonLines is created below; with no spins left it drops the
		// bonus flag and switches back from the bonus reels InitReels selected.
		if(m_IsBonusGameActive == true)
		{
			if(m_BonusSpinCount > 0)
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
		
		// A saved win outside a bonus is credited on load, so 900 credits with a saved win of 50
		// start at 950.
		if(m_IsBonusGameActive == false && m_WinSum > 0)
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
		
		m_WonLines = new List<CWonLineLuckyLadysCharm>();
		m_IsAutoSpin = false;
		m_ScatterCount = 0;
		
		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 40;
	}
	
	void Update()
	{ 
		// Counts up only until the debounce window is reached, so the value stays bounded while
		// the game sits idle.
		if(m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			m_ButtonDisabledTimeout += Time.deltaTime;
		}

		// Reveals the Stop button once a manual spin has run longer than
		// ShowStopSpinButtonTimeOut.
		if(m_CanShowStopSpinButton == true)
		{
			m_ShowStopSpinButtonTime += Time.deltaTime;
			if(m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
			{
				StopSpinButton.gameObject.SetActive(true);
				m_ShowStopSpinButtonTime = 0.0f;
				m_CanShowStopSpinButton = false;
			}	
		}
		
		if(m_IsWonEffectEnabled == false)
		{
			return;
		}
		
		// Each won line stays visible for m_EffectTimeout seconds, then HideWonEffect moves to the
		// next line or ends the cycle.
		m_WonEffectTime += Time.deltaTime;
		if(m_WonEffectTime > m_EffectTimeout)
		{
			HideWonEffect();
		}
	}
	
	public void StartSpin()
	{   
		// Resets the per-spin scatter count and extension permission, and stops any win effects
		// left from the last spin.
		m_ScatterCount = 0;
		m_CanContinueSpin = true;
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;

		HideAllWonEffects();
		
		// Bonus spins are free and only decrement the counter, tournament spins are charged by the
		// tournament object, and base spins deduct bet times lines, for example 2 * 10 = 20
		// credits.
		if(IsBonusGameActive() == true)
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
		
		// The Stop button timer and the Auto button apply only to manual base-game spins.
		if(m_IsAutoSpin == false && IsBonusGameActive() == false)
		{
			m_CanShowStopSpinButton = true;
			m_ShowStopSpinButtonTime = 0.0f;
			AutoButton.gameObject.SetActive(true);
		}
		
		m_SpinedSymbolsCount = 0;
		for(int i = 0; i < m_Reels.Length; ++i)
		{
			// Right-to-left order makes i = 0 the last reel, so with 5 reels reel 4 starts with no
			// delay and reel 0 starts 1.6 s later, because the delay uses i rather than ReelIndex.
			int ReelIndex = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight? i: m_Reels.Length - 1 - i;

			int OffsetIndex = Random.Range(RandMin, RandMax);
			if(IsBonusGameActive() == true)
			{
				// With a chance of 2, a roll of 2 to 99 replaces the offset with one from
				// GetSpinOffsetWithoutScatter, so scatters land less often during free spins.
				if (Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
					OffsetIndex = m_Reels [ReelIndex].GetSpinOffsetWithoutScatter (OffsetIndex);
			}
			
			// Each reel returns the number of symbols it will report as stopped, and these are
			// summed so OnSymbolStopped knows when the last reel is done.
			m_SpinedSymbolsCount += m_Reels[ReelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, OffsetIndex);
			
			// Every entry gets reset because i covers all reels, even though the reel order
			// differs.
			m_SpinedReels[i] = 0;
		}
		
		UpdateBetLineControls();
		// Saved right after the deduction, so a restart mid-spin does not return the bet.
		SavePlayerStates();
		

		if (!IsBonusGameActive())
			m_Audio.PlayOneShot(ReelSpin);
	}
	
	public void StopSpin()
	{
		// Stops the spin sound and clears m_CanContinueSpin, so OnSymbolFinished cannot start the
		// scatter extension after a manual stop.
		m_Audio.Stop();	
		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton = false;
		m_CanContinueSpin = false;
		for(int i = 0; i < m_Reels.Length; ++i)
		{
			m_Reels[i].StopSpin();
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
	
	public int GetBetByIndex(int BetIndex)
	{
		// In tournaments the bet is fixed, so every index returns m_TournamentBet.
		if(m_IsTournamentActive == false)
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
	
	public void SetBonusIconType(ESymbolTypeLuckyLadysCharm _BonusType)
	{
		m_BonusIconType = (int)_BonusType;
	}
	
	public ESymbolTypeLuckyLadysCharm GetBonusIconType()
	{
		// The obscured int is first converted to a plain int and then cast to the enum.
		return (ESymbolTypeLuckyLadysCharm)(int)m_BonusIconType;
	}
	
	public int GetBonusSpinCount()
	{
		return m_BonusSpinCount;
	}
	
	void InitReels()
	{
		// Both reel sets are created up front, each reel with its own index, reparented under this
		// object and shifted by a random offset so the first screen varies; SetCurrentReel then
		// shows only one set.
		m_Reels_Base = new CReelLuckyLadysCharm[ReelsCount];
		m_Reels_Bonus = new CReelLuckyLadysCharm[ReelsCount];
		
		m_SpinedReels = new int[ReelsCount];
		
		for(int i = 0; i < ReelsCount; ++i)
		{
			CReelLuckyLadysCharm Reel = BaseReel[i];
			
			Reel.Init(this, i);
			Reel.GetComponent<Transform>().SetParent(GetComponent<Transform>());
			Reel.MoveOn(Random.Range(RandMin, RandMax));
			
			m_Reels_Base[i] = Reel;
		}
		
		for(int i = 0; i < ReelsCount; ++i)
		{
			CReelLuckyLadysCharm Reel = BonusReel[i];
			
			Reel.Init(this, i);
			Reel.GetComponent<Transform>().SetParent(GetComponent<Transform>());
			Reel.MoveOn(Random.Range(RandMin, RandMax));
			
			m_Reels_Bonus[i] = Reel;
		}
		
		SetCurrentReel(m_IsBonusGameActive);
	}
	
	/// <summary>
	/// Only the symbol objects are hidden or shown; both sets stay in the scene, and m_Reels
	/// decides which one spins and reports symbols.
	/// </summary>
	public void SetCurrentReel(bool IsBonusGameActive)
	{
		if(IsBonusGameActive == false)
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
	
	void SetVisibleStatusReel(CReelLuckyLadysCharm[] ReelList, bool IsVisible)
	{
		foreach(var Reel in ReelList)
		{
			foreach(var Symbol in Reel.m_Symbols)
			{
				Symbol.gameObject.SetActive(IsVisible);
			}
		}
	}
	
	void InitPayLines()
	{
		// The label slot counters start at zero, one per row.
		m_LeftLabelPositionYOffsets = new int[SymbolsCount];
		m_RightLabelPositionYOffsets = new int[SymbolsCount];
		
		for(int i = 0; i < SymbolsCount; ++i)
		{
			m_LeftLabelPositionYOffsets[i] = 0;
			m_RightLabelPositionYOffsets[i] = 0;
		}
		
		int PayLineCount = PayLinesConfig.GetLinesCount();
		m_PayLines = new CPayLine[PayLineCount];
		
		// m_PayLines[i] is built from config line i, and CheckPayLines relies on this when it
		// reads PayLinesConfig.GetLineCells(i) for the same line.
		for(int i = 0; i < PayLineCount; ++i)
		{
			CPayLine PayLine = (CPayLine)Instantiate(PayLineBase);
			
			PayLine.Init (this, i, PayLineCount, PayLinesConfig.GetLineColor (i),PayLinesConfig.GetLineCells (i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX , true, true);

			PayLine.GetComponent<Transform> ().SetParent (GetComponent<Transform>());
			
			m_PayLines[i] = PayLine;
		}
	}
	
	/// <summary>
	/// Builds an extra pay line through the scatter cells; CheckPayLines destroys it at the next
	/// evaluation because it is not in m_PayLines.
	/// </summary>
	CPayLine CreateScatterLine(List<Vector2> _Cells)
	{
		CPayLine PayLine = (CPayLine)GameObject.Instantiate(PayLineBase);
		PayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true,PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
		PayLine.GetComponent<Transform>().SetParent(GetComponent<Transform>());
		
		return PayLine;
	}
	
	void InitSymbols()
	{ 
		m_Symbols = new CSymbolLuckyLadysCharm[ReelsCount, SymbolsCount];
	}
	
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolLuckyLadysCharm _Symbol)
	{
		// Reels also report symbols outside the visible rows, and those are ignored here.
		if(_SymbolIndex >= SymbolsCount || _SymbolIndex < 0)
		{
			return;
		}
		
		m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
		m_SpinedReels[_ReelIndex]++;
		
		if(_Symbol.GetSymbolType() == ESymbolTypeLuckyLadysCharm.ST_SCATTER)
		{
			m_ScatterCount++;
		}
		
		int ReelCount = m_Reels.Length;
		
		// Runs once per reel, when its last visible symbol lands.
		if(m_SpinedReels[_ReelIndex] == SymbolsCount)
		{
			bool IsScatter = false;
			for(int i = 0; i < SymbolsCount; ++i)
			{
				if(m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeLuckyLadysCharm.ST_SCATTER)
				{
					IsScatter = true;
					break;
				}
			}
			
			// A scatter sound plays only while three scatters are still reachable, for example
			// with 5 reels, reel index 1 done and 1 scatter so far: 1 + (5 - 1 - 1) = 4 >= 3,
			// giving Scatters[0].
			bool IsGoodScatter = IsScatter == true && (m_ScatterCount + (ReelCount - _ReelIndex - 1) >= 3);//(is scatter) && ((scatter on reel count) + (remaining reels) = 3)
			var clip = IsGoodScatter? Scatters[m_ScatterCount - 1]: ReelStop;
			
			m_Audio.PlayOneShot (clip);
			
			// With two or more scatters and reels still to land, each later reel keeps spinning,
			// with delays of 1.5, 2.25, 3.0 s for ScatterSpinTime 1.5; the bonus spin sound starts
			// when the scatter clip ends. This happens only once per spin.
			if(m_CanContinueSpin == true && m_ScatterCount >= 2 && _ReelIndex < ReelCount - 1)
			{
				StartCoroutine(DelayAction(clip.length, () => 
					{ 
						m_Audio.Stop ();
						m_Audio.PlayOneShot(ReelSpinBonus);
					})
				);
				float DelayTime = ScatterSpinTime;
				for(int i = _ReelIndex; i < ReelCount - 1; ++i)
				{
					m_Reels[i + 1].ContinueSpin(DelayTime, ScatterSpinSpeed);
					DelayTime += ScatterSpinTime / 2.0f;
				}
				m_CanContinueSpin = false;
			}
		}
	}
	
	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolLuckyLadysCharm _Symbol)
	{
		// Counts down across all reels; only the call that brings the count to zero continues.
		m_SpinedSymbolsCount--;
		
		if(m_SpinedSymbolsCount > 0)
		{
			return;
		}

		m_Audio.Stop();
		// Evaluation waits for the stop sound's length, so the sound finishes before the win
		// sounds start.
		StartCoroutine(DelayAction(ReelStop.length, () => 
			{
				CheckPayLines ();
				StopSpinButton.gameObject.SetActive (false);
				m_CanShowStopSpinButton = false;
			})
		);
	}
	
	/// <summary>
	/// Called when the bonus panel closes. A finished bonus leaves the win waiting for Take or
	/// Risk; a retrigger inside the bonus spins after CheckBonusGameIcon's delay; a first entry
	/// spins at once. Auto spin is cancelled in all three cases.
	/// </summary>
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		bool IsLastBonusGameActive = _IsBonusGameActive;
		m_IsBonusGameActive = !_IsBonusGameFinished;
		SavePlayerStates();
		
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		
		m_IsAutoSpin = false;
		
		if(_IsBonusGameFinished == true)
		{
			m_WasBonusGamePlaing = true;
			SetBonusIconType(ESymbolTypeLuckyLadysCharm.ST_INVALID);
			PlayWaitingTakeWon();
		}
		else if(IsLastBonusGameActive == true)
		{
			float Delay = CheckBonusGameIcon();
			StartCoroutine(DelayAction(Delay, () => { StartSpin(); }));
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
		RiskButton.interactable = true;
		
		// A loss zeroes the win and leaves only the close button; a win doubles it, for example 40
		// to 80; a dead heat keeps the amount but re-enables Take and restarts the blinking.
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
			
			return;
		}
		else
		{
			TakeButton.interactable = true;
			PlayWaitingTakeWon();
		}
		
		if(_Result == ERiskResult.RR_DeadHeat)
		{
			return;
		}
		
		m_WinSum *= 2;
		WinText.text = UserManager.Instance.FormatCredits (m_WinSum);
		SetTournamentsWin(m_WinSum);
		SavePlayerStates();
		m_Audio.PlayOneShot(RiskWon);
	}
	
	/// <summary>
	/// Once the risk panel is hidden, the bet may need lowering or the tournament may have ended.
	/// </summary>
	public void OnRiskGameHided()
	{
		CheckCredits();
		CheckTournamentsGame();
	}
	
	/// <summary>
	/// The exit waits ExitTimeout so the close sound can play, and ads are shut down before the
	/// scene changes.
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
			})
		);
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
				
				// Records this scene's name with UserManager before leaving.
				UserManager.Instance.SetPreviorsScene("Slot1");
				SceneManager.LoadScene("FreeCredits");
			})
		);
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
			})
		);
	}
	
	/// <summary>
	/// These go through the setters, which apply the debounce and the range checks.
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
	/// Grants 5 bonus spins and opens the panel; the current flag is passed before it is set true,
	/// so the panel can tell a first entry from a retrigger.
	/// </summary>
	public void OnCheatBonusButtonClick()
	{
		m_BonusSpinCount = 5;
		m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
		if (m_IsTournamentActive && m_IsBonusGameActive == false)
		{
			m_TournamentGame.SetUIVisible(false, true);
		}
		
		m_IsBonusGameActive = true;
	}
	
	public void OnCheatSwitchEffectButtonClick()
	{
		DebugPanel.SetActive(!DebugPanel.activeSelf);
	}
	
	public void OnInfoButtonClick()
	{
		if(IsButtonClickEnabled() == false)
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
	/// Does not start a spin by itself; the flag makes the end of the current spin or effect cycle
	/// take the win and chain the next spin.
	/// </summary>
	public void OnAutoButtonClick()
	{
		if(IsButtonClickEnabled() == false)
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
		if(IsButtonClickEnabled() == false)
		{
			return;
		}

		m_IsAutoSpin = false;
		
		// If a win is still displayed, stopping auto brings back Take and Risk so the player can
		// act on it.
		if(m_IsWonEffectEnabled == true)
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
		if(IsButtonClickEnabled() == false)
		{
			return;
		}
		
		// Take also closes an open risk game, then credits whatever win remains.
		if(m_IsRiskGameActive == true)
		{
			OnCloseRiskButtonClick();
		}
		
		StopWaitingEfect();
		TakeButton.gameObject.SetActive(false);
		RiskButton.gameObject.SetActive(false);
		
		TakeWin();

		TryShowVideoAds();
	}
	
	public void OnRiskButtonClick()
	{
		// Not debounced; it stops the blinking and effects before showing the risk panel.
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
		
		// Hides Take without crediting anything; when called from OnTakeButtonClick, TakeWin runs
		// right after.
		TakeButton.gameObject.SetActive(false);
		TakeButton.interactable = true;
		
		TryShowVideoAds();
	}
	
	void TakeWin()
	{
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		
		// Crediting, the sound and saving run only when there is a win and the new balance is
		// positive; CheckCredits then adjusts the bet to the new balance.
		m_Credits += m_WinSum;
		if(m_WinSum > 0 && m_Credits > 0)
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
	/// Lowers the bet index to the highest affordable one at or below the current index, then
	/// lowers the line count, counting any pending win. For example, bets [1,2,5] at index 2 with
	/// 10 lines and 30 credits: 50 &gt; 30, 20 &lt;= 30, so index 1 and 10 lines. If even one line
	/// is unaffordable, credits are reset to 1000, a video is offered and the check runs again.
	/// </summary>
	bool CheckCredits()
	{
		if(m_IsTournamentActive == true)
		{
			return true;
		}
		
		bool IsCreditsEnought = false;
		
		long SummCredits = m_Credits + m_WinSum;
		for(int i = m_BetLineIndex; i >= 0; i--)
		{
			if(GetBetByIndex(i) * m_ActivePayLinesCount <= SummCredits)
			{
				m_BetLineIndex = i;
				break;
			}
		}
		
		for(int i = m_ActivePayLinesCount; i >= 1; i--)
		{
			if(GetBet() * i <= SummCredits)
			{
				m_ActivePayLinesCount = i;
				IsCreditsEnought = true;
				break;
			}
		}
		
		UpdateBetLineControls();
		if(IsCreditsEnought == false)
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
	/// Locks every control, then shows the game-over menu, or the tournament-over menu with the
	/// final score.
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
		
		if (m_IsTournamentActive == false)
		{
			m_MenuInfo.ShowGameOverMenu();
		}
		else
		{
			m_TournamentGame.GameOver();
			m_MenuInfo.ShowTournamentOverMenu(m_TournamentGame.GetScore());
		}
	}
	
	void SetActivePayLinesCount(int _Count)
	{
		if(IsButtonClickEnabled() == false)
		{
			return;
		}
		
		// Accepts from 1 up to the number of pay lines; the old lines are hidden before the new
		// count is shown.
		if(_Count < 1 || _Count > m_PayLines.Length)
		{
			return;
		}
		
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
	
		for(int i = 0; i < m_ActivePayLinesCount; ++i)
		{
			m_PayLines[i].HideLine();
		}
		
		m_ActivePayLinesCount = _Count;
		
		for(int i = 0; i < m_ActivePayLinesCount; ++i)
		{
			m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
		}
		
		UpdateBetLineControls();
		TryUpdateMenuInfo();
		
		m_ButtonsAudio.PlayOneShot(Lines);
		SavePlayerStates();
	}
	
	void SetBetLineIndex(int _Index)
	{
		if(IsButtonClickEnabled() == false)
		{
			return;
		}
		
		// Out-of-range indexes are ignored, so the caller needs no bounds check of its own.
		if(_Index < 0 || _Index >= BetLineConfig.Length)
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
	
	void UpdateBetLineControls()
	{
		BetText.text = UserManager.Instance.FormatBet(GetBet() * m_ActivePayLinesCount);
		LinesText.text = m_ActivePayLinesCount.ToString();
		BetLineText.text = UserManager.Instance.FormatBet(GetBet());
		
		// Increasing is allowed only if the new total bet fits the current credits, for example 2
		// * (10 + 1) = 22 needs 22 credits; any button is enabled only when nothing is spinning,
		// showing or pending.
		bool CanIncreaseActiveLines = m_ActivePayLinesCount < m_PayLines.Length && !((GetBet () * (m_ActivePayLinesCount + 1)) > m_Credits);
		bool CanIncreaseBetLine = m_BetLineIndex < BetLineConfig.Length - 1 && !(GetBetByIndex (m_BetLineIndex + 1) * m_ActivePayLinesCount > m_Credits);
		bool IsAllReady = m_IsAutoSpin == false && m_IsBonusGameActive == false && m_IsWonEffectEnabled == false && m_IsRiskGameActive == false && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;
		IncLinesButton.interactable = IsAllReady && CanIncreaseActiveLines;
		IncBetLineButton.interactable = IsAllReady && CanIncreaseBetLine;
		DecLinesButton.interactable = IsAllReady && m_ActivePayLinesCount > 1;
		DecBetLineButton.interactable = IsAllReady && m_BetLineIndex > 0;
		
		// Lines beyond the active count are hidden every time the controls refresh.
		for(int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
		{
			m_PayLines[i].HideLine();
		}
	}
	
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
		
		if(_IsVisible == false)
		{
			for(int i = 0; i < m_PayLines.Length; ++i)
			{
				m_PayLines[i].HideLine();
			}
		}
	}
	
	void TryUpdateMenuInfo()
	{
		if(m_MenuInfo.isActiveAndEnabled == false)
		{
			return;
		}
		
		m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
	}
	
	/// <summary>
	/// Centres the grid using integer halves; with 5 reels and 3 rows, cell (2,1) maps to the
	/// origin and (0,0) to (-2.8, -1.28).
	/// </summary>
	public override Vector2 CoordToPos(Vector2 _Coord)
	{
		return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
	}
	
	/// <summary>
	/// Each call for a row takes the next slot, alternating around the centre: counters 0,1,2,3,4
	/// give 0, -1, 1, -2, 2 steps of 0.256. The division by 2 is integer division and happens
	/// before the multiplication.
	/// </summary>
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
		float Offset = CellSize.y / LabelOnSymbol;
		int indexOffset = m_LeftLabelPositionYOffsets[_SymbolIndex];
		m_LeftLabelPositionYOffsets[_SymbolIndex]++;
		
		if(indexOffset % 2 != 0)
		{
			indexOffset = -indexOffset - 1;
		}
		
		return indexOffset / 2 * Offset;
	}
	
	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		float Offset = CellSize.y / LabelOnSymbol;
		int indexOffset = m_RightLabelPositionYOffsets[_SymbolIndex];
		m_RightLabelPositionYOffsets[_SymbolIndex]++;
		
		if(indexOffset % 2 != 0)
		{
			indexOffset = indexOffset * -1 - 1;
		}
		
		return indexOffset / 2 * Offset;
	}
	
	void CheckPayLines()
	{
		// Bonus spins pay triple on both line and scatter wins.
		long BonusGameCoeff = IsBonusGameActive() == true? 3: 1;
		
		m_WonLinesIndex = 0;
		m_IsWonEffectEnabled = false;
		// Destroys the scatter lines made by the last evaluation, while the shared pay lines are
		// kept.
		foreach (var WonLine in m_WonLines)
			if (System.Array.IndexOf(m_PayLines, WonLine.m_PayLine) < 0)
				Destroy(WonLine.m_PayLine.gameObject);
		m_WonLines.Clear();
		
		// For each active line, the symbols are walked in check order from the first cell; wilds
		// substitute for the first non-wild type, and a scatter or a different type ends the run.
		// A leading run of wilds is also tracked separately so it can pay as its own win.
		for(int PayLineIndex = 0; PayLineIndex < m_ActivePayLinesCount; ++PayLineIndex)
		{
			List<int> WonIndexesList = new List<int>();
			List<CSymbolLuckyLadysCharm> WonSymbolsList = new List<CSymbolLuckyLadysCharm>();
			List<int> WonWildIndexesList = new List<int>();
			List<CSymbolLuckyLadysCharm> WonWildSymbolsList = new List<CSymbolLuckyLadysCharm>();
			
			Vector2[] ReelConfig = PayLinesConfig.GetLineCells(PayLineIndex);
			
			int BaseReelIndex = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight? 0: ReelConfig.Length - 1;
			bool IsWild = false;
			CSymbolLuckyLadysCharm BaseSymbol = m_Symbols[(int)ReelConfig[BaseReelIndex].x, (int)ReelConfig[BaseReelIndex].y];
			ESymbolTypeLuckyLadysCharm SelectType = BaseSymbol.GetSymbolType();
			// Stays invalid while only wilds have been seen, and becomes the first non-wild type
			// found.
			ESymbolTypeLuckyLadysCharm TrySelectType = SelectType != ESymbolTypeLuckyLadysCharm.ST_WILD? SelectType: ESymbolTypeLuckyLadysCharm.ST_INVALID;
			bool IsNotWildCheck = false;
			
			WonIndexesList.Add(BaseReelIndex);
			WonSymbolsList.Add(BaseSymbol);
			if(BaseSymbol.GetSymbolType() != ESymbolTypeLuckyLadysCharm.ST_WILD)
			{
				IsNotWildCheck = true;
			}
			
			if (SelectType == ESymbolTypeLuckyLadysCharm.ST_WILD)
			{
				WonWildIndexesList.Add(BaseReelIndex);
				WonWildSymbolsList.Add(BaseSymbol);
				IsWild = true;
			}
			
			bool IsWildReturned = false;
			ESymbolTypeLuckyLadysCharm PrevType = ESymbolTypeLuckyLadysCharm.ST_WILD;
			
			for(int ReelIndex = 1; ReelIndex < ReelConfig.Length; ReelIndex++)
			{
				int NextReelIndex = CheckType == ECheckPayLinesType.CPLT_FromLeftToRight? ReelIndex: BaseReelIndex - ReelIndex;
				CSymbolLuckyLadysCharm Symbol = m_Symbols[(int)ReelConfig[NextReelIndex].x, (int)ReelConfig[NextReelIndex].y];
				
				// A scatter anywhere on the run, including in the first cell, ends the line walk,
				// because scatters pay only in the grid-wide pass below.
				if(Symbol.GetSymbolType() == ESymbolTypeLuckyLadysCharm.ST_SCATTER || TrySelectType == ESymbolTypeLuckyLadysCharm.ST_SCATTER)
				{
					break;
				}
				if(TrySelectType != ESymbolTypeLuckyLadysCharm.ST_INVALID && TrySelectType != Symbol.GetSymbolType() && (Symbol.GetSymbolType() != ESymbolTypeLuckyLadysCharm.ST_WILD))
				{
					break;
				}
				
				// BaseSymbol ends as the last non-wild symbol of the run (all of one type), or as
				// the first symbol when the run is all wilds.
				if(Symbol.GetSymbolType() != ESymbolTypeLuckyLadysCharm.ST_WILD)
				{
					TrySelectType = Symbol.GetSymbolType();
					BaseSymbol = Symbol;
				}
				else
				{
					IsWild = true;
				}
				
				WonIndexesList.Add(NextReelIndex);
				WonSymbolsList.Add(Symbol);
				
				if(Symbol.GetSymbolType() != ESymbolTypeLuckyLadysCharm.ST_WILD)
				{
					IsNotWildCheck = true;
				}
				
				// SelectType holds the previous symbol's type here, so a wild is added only when
				// it follows a wild.
				if (SelectType == ESymbolTypeLuckyLadysCharm.ST_WILD && Symbol.GetSymbolType() == ESymbolTypeLuckyLadysCharm.ST_WILD && IsWildReturned == false)
				{
					WonWildIndexesList.Add(NextReelIndex);
					WonWildSymbolsList.Add(Symbol);
				}
				
				PrevType = Symbol.GetSymbolType();
				SelectType = Symbol.GetSymbolType();
			}

			// The wild run counts only if its indexes are exactly the first positions in check
			// order; for example W, A, W, W collects [0, 3], and 3 is not 1, so the wild win is
			// dropped.
			for(int WildReelIndex = 0; WildReelIndex < WonWildIndexesList.Count; ++WildReelIndex)
			{
				if(WonWildIndexesList[WildReelIndex] == (CheckType == ECheckPayLinesType.CPLT_FromLeftToRight? WildReelIndex: BaseReelIndex - WildReelIndex))
				{
					continue;
				}
				
				WonWildIndexesList.Clear();
				WonWildSymbolsList.Clear();
			}
			
			// With no wild run, the wild minimum is ReelsCount, so only the base run can qualify.
			int BaseWonOnLineSymbolCount = WonIndexesList.Count;
			int BaseMinSymbolCount = BaseSymbol.GetMinSize();
			
			int WildWonOnLineSymbolCount = WonWildIndexesList.Count;
			int WildMinSymbolCount = GetReelsCount();
			if(WildWonOnLineSymbolCount != 0)
			{
				WildMinSymbolCount = WonWildSymbolsList[0].GetMinSize();
			}
			
			if(BaseWonOnLineSymbolCount < BaseMinSymbolCount && WildWonOnLineSymbolCount < WildMinSymbolCount)
			{
				continue;
			}
			
			// Wild substitution doubles a mixed run, but an all-wild run is paid at single rate:
			// if GetCost gives 10 at bet 2, one wild gives 10*2*2 = 40, or 120 in a bonus.
			long CostCoeff = IsWild == true? 2: 1;
			if(IsNotWildCheck == false)
			{
				CostCoeff = 1;
			}
			long BaseCost = ((long)BaseSymbol.GetCost(BaseWonOnLineSymbolCount) * GetBet() * CostCoeff) * BonusGameCoeff;
			
			long WildCost = 0;
			if(WildWonOnLineSymbolCount != 0)
			{
				WildCost = (long)WonWildSymbolsList[0].GetCost(WildWonOnLineSymbolCount) * GetBet() * BonusGameCoeff;
			}
			
			// The higher of the two payouts is taken, and ties go to the base run.
			if(BaseCost >= WildCost)
			{
				float EffectTime = WonEffectTime;
				EWonType WonType = EWonType.WT_BASE;
				AudioClip WonClip = IconsWonScatter;
				// When TrySelectType is not negative it indexes the per-type clip lists; otherwise
				// the scatter clips are used.
				if(TrySelectType >= 0)
				{
					WonClip = IconsWonShort[(int)TrySelectType];
				}
				
				
				if(BaseWonOnLineSymbolCount > ShortWonEffectIconCount && BaseWonOnLineSymbolCount < ExtraWonEffectIconCount)
				{
					EffectTime = WonEffectTime;
					WonType = EWonType.WT_BASE;
					
					if(TrySelectType >= 0)
					{
						WonClip = IconsWonMiddle[(int)TrySelectType];
					}
					else
					{
						WonClip = IconsWonScatter;
					}
				}
				else if(BaseWonOnLineSymbolCount >= ExtraWonEffectIconCount)
				{
					EffectTime = ExtraWonEffectTime;
					WonType = EWonType.WT_EXTRA;
					
					if(TrySelectType >= 0)
					{
						WonClip = IconsWonLong[(int)TrySelectType];
					}
					else
					{
						WonClip = IconsWonScatterLong;
					}
				}
				
				// Applies grayscale only before the first won line is recorded, so the whole grid
				// is dimmed once per evaluation.
				SetGreyscaleIconMode();
				foreach(var item in WonSymbolsList)
				{
					item.ShowWonEffect(WonType);
				}
				
				m_WonLines.Add(new CWonLineLuckyLadysCharm(BaseCost, m_PayLines[PayLineIndex], WonIndexesList, WonSymbolsList, EffectTime, WonType, m_Audio, WonClip));
				m_WinSum += BaseCost;
			}
			else
			{
				SetGreyscaleIconMode();
				AudioClip WonClip = IconsWonShort[(int)ESymbolTypeLuckyLadysCharm.ST_WILD];
				if(WildWonOnLineSymbolCount > ShortWonEffectIconCount && WildWonOnLineSymbolCount < ExtraWonEffectIconCount)
				{
					WonClip = IconsWonMiddle[(int)ESymbolTypeLuckyLadysCharm.ST_WILD];
				}
				else if(WildWonOnLineSymbolCount >= ExtraWonEffectIconCount)
				{
					WonClip = IconsWonLong[(int)ESymbolTypeLuckyLadysCharm.ST_WILD];
				}
				
				foreach(var item in WonWildSymbolsList)
				{
					item.ShowWonEffect(EWonType.WT_BASE);
				}

				m_WonLines.Add(new CWonLineLuckyLadysCharm(WildCost, m_PayLines[PayLineIndex], WonWildIndexesList, WonWildSymbolsList, WonEffectTime, EWonType.WT_BASE, m_Audio, WonClip));
				m_WinSum += WildCost;
			}
		}
		
		// Scatters pay anywhere on the grid; ScatterReelIndexes is simply 0..n-1 in reel-then-row
		// order.
		List<Vector2> ScatterCoords = new List<Vector2>();
		List<int> ScatterReelIndexes = new List<int>();
		List<CSymbolLuckyLadysCharm> ScatterSymbols = new List<CSymbolLuckyLadysCharm>();
		
		int ScatterIndex = 0;
		for(int ReelIndex = 0; ReelIndex < ReelsCount; ++ReelIndex)
		{
			for(int SymbolIndex = 0; SymbolIndex < SymbolsCount; ++SymbolIndex)
			{
				CSymbolLuckyLadysCharm Symbol = m_Symbols[ReelIndex, SymbolIndex];
				if(Symbol.GetSymbolType() != ESymbolTypeLuckyLadysCharm.ST_SCATTER)
				{
					continue;
				}
				
				ScatterCoords.Add(new Vector2(ReelIndex, SymbolIndex));
				ScatterSymbols.Add(Symbol);
				ScatterReelIndexes.Add(ScatterIndex++);
			}
		}
		
		if(ScatterSymbols.Count > 0 && ScatterSymbols[0].GetMinSize() <= ScatterIndex)
		{
			SetGreyscaleIconMode();
			CPayLine PayLine = CreateScatterLine(ScatterCoords);
			
			// Scatter wins multiply by the total bet, not the per-line bet: if GetCost gives 5 for
			// 3 scatters at bet 2 with 10 lines, that is 100, or 300 in a bonus.
			long Cost = ((long)ScatterSymbols[0].GetCost(ScatterIndex) * GetBet() * m_ActivePayLinesCount) * BonusGameCoeff;
			AudioClip WonClip = ScatterIndex >= 3 ? IconsWonScatterLong : IconsWonScatter;
			
			// Three or more scatters make a scatter line, which is added last, so HideWonEffect
			// sees it at the end of the cycle and grants free spins; Take and Risk stay locked
			// until then.
			if(ScatterIndex >= 3)
			{
				m_WonLines.Add(new CWonLineLuckyLadysCharm(Cost, PayLine, ScatterReelIndexes, ScatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, WonClip));
				TakeButton.interactable = false; 	
				RiskButton.interactable = false;
			}
			else
			{
				m_WonLines.Add(new CWonLineLuckyLadysCharm(Cost, PayLine, ScatterReelIndexes, ScatterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, WonClip));
				foreach(var item in ScatterSymbols)
				{
					item.ShowWonEffect(EWonType.WT_BASE);
				}
			}
			
			m_WinSum += Cost;
		}
		
		WinText.text = UserManager.Instance.FormatCredits (m_WinSum);
		SetTournamentsWin(m_WinSum);
		SavePlayerStates();
		
		// CheckCredits may lower the bet or lines before the controls are re-enabled.
		if(m_IsTournamentActive == false && CheckCredits() == false)
		{
			return;
		}
		
		if(IsBonusGameActive() == true)
		{
			m_BonusGame.SetWinText(m_WinSum);
		}
		
		// A spin with no wins ends a tournament here when it cannot continue.
		if(m_WonLines.Count == 0 && CheckTournamentsGame() == false)
		{
			return;
		}

		if(m_IsAutoSpin == false)
		{
			SpinButton.interactable = true;
			AutoButton.gameObject.SetActive(false);
		}
		
		if(m_WonLines.Count > 0)
		{
			if(m_IsAutoSpin == false)
			{
				TakeButton.gameObject.SetActive(true);
				RiskButton.gameObject.SetActive(true);
			}

			m_IsWonEffectShowFirstTime = true;
			ShowAllWonEffects();
		}
		else
		{
			// With nothing won, a bonus game moves to its next spin or finishes, auto mode credits
			// nothing and spins again after AutoSpinTimeout, and a manual game simply waits for
			// the Spin button.
			if(IsBonusGameActive() == true)
			{
				float Delay = CheckBonusGameIcon();
				StartCoroutine(DelayAction(Delay, () => 
					{ OnBonusEffectFinished(); })
				);
			}
			else if(m_IsAutoSpin == true)
			{
				TakeWin();
				StartCoroutine(DelayAction(AutoSpinTimeout, () => 
					{ StartSpin(); })
				);
			}
		}
	}

	void SetGreyscaleIconMode()
	{
		// Only in grayscale mode, and only while no won line exists yet this evaluation.
		if(m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
		{
			return;
		}

		foreach(var item in m_Symbols)
		{
			if(item != null)
			{
				item.SetGrayScaleMode();
			}
		}
	}

	void ShowAllWonEffects()
	{
		m_IsWonEffectEnabled = true;
		m_WonEffectTime = 0.0f;
		m_WonLinesIndex = 0;
		
		// Bonus background music pauses while wins are shown, and HideWonEffect resumes it.
		if(IsBonusGameActive() == true)
		{
			m_BonusBackAudio.Pause();
		}
		
		ShowWonEffect();
	}
	
	void HideAllWonEffects()
	{
		if(m_Audio.isPlaying)
		{
			m_Audio.Stop();
		}
		foreach(var item in m_PayLines)
		{
			item.HideOutLines();
			item.SetLabelBaseColor();
		}
		
		foreach(var item in m_Symbols)
		{
			if(item != null)
			{
				item.SetBaseColor();
				item.HideWonEffect();
			}
		}
		
		// The null check matters because Init can resume a bonus spin before m_WonLines is
		// created.
		if(m_WonLines != null)
		{
			for(int i = 0; i < m_WonLines.Count; ++i)
			{
				m_WonLines[i].HideWonEffect(false);
			}
		}
	}
	
	void ShowWonEffect()
	{
		SetDarkColor();
		CWonLineLuckyLadysCharm WonLine = m_WonLines[m_WonLinesIndex];
		
		// The first pass uses each line's own show time; repeat passes use the shorter fixed time.
		m_EffectTimeout = m_IsWonEffectShowFirstTime == true? WonLine.GetShowTime(): WonEffectShowSecondTime;
		
		if(WonLine.IsScatter() == true)
		{
			// A scatter line first clears every symbol effect, so only the scatters are
			// highlighted.
			foreach(var item in m_Symbols)
			{
				item.HideWonEffect();
			}
		}
		
		WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
	}
	
	void HideWonEffect()
	{
		m_WonEffectTime = 0.0f;
		bool IsScatter = m_WonLines[m_WonLinesIndex].IsScatter();
		m_WonLines[m_WonLinesIndex].HideWonEffect(false);
		
		// Moves to the next won line; the rest of this method runs once the whole list has been
		// shown.
		m_WonLinesIndex++;
		if(m_WonLinesIndex < m_WonLines.Count)
		{
			ShowWonEffect();
			return;
		}
		
		m_IsWonEffectEnabled = false;
		bool IsWonEffectShowFirstTime = m_IsWonEffectShowFirstTime;
		m_IsWonEffectShowFirstTime = false;
		m_WonLinesIndex = 0;
		
		foreach(var item in m_PayLines)
		{
			item.HideOutLines();
			item.SetLabelBaseColor();
		}
		
		if(IsBonusGameActive() == true)
		{
			m_BonusBackAudio.Play();
		}
		
		// A scatter line at the end grants free spins: 10 when entering the bonus, or 3 + 10 = 13
		// on a retrigger. The panel gets the old flag before it is set.
		if(IsScatter == true)
		{
			SetDarkColor();
			if(m_IsBonusGameActive == false)
			{
				m_BonusSpinCount = BonusSpinCount;
			}
			else
			{
				m_BonusSpinCount += BonusSpinCount;
			}

			m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
			if (m_IsTournamentActive && m_IsBonusGameActive == false)
			{
				m_TournamentGame.SetUIVisible(false, true);
			}
			
			m_IsBonusGameActive = true;
			SavePlayerStates();
		}
		else if(IsBonusGameActive() == true)
		{
			float Delay = CheckBonusGameIcon();
			StartCoroutine(DelayAction(Delay, () => 
				{ OnBonusEffectFinished(); })
			);
		}
		else if(m_IsAutoSpin == true)
		{
			TakeWin();
			// TakeWin can end a tournament, and CheckTournamentsGame then clears auto mode, so the
			// flag is checked again before chaining a spin.
			if(m_IsAutoSpin == false)
			{
				return;
			}
			
			StartCoroutine(DelayAction(AutoSpinTimeout, () => 
				{ StartSpin(); }
			));
		}
		else
		{
			// In manual play the effects loop at the shorter time, and the Take/Risk blinking
			// starts only after the first full pass.
			ShowAllWonEffects();
			if(IsWonEffectShowFirstTime == true)
			{
				PlayWaitingTakeWon();
			}
		}
	}
	
	void SetDarkColor()
	{
		// Symbols are darkened only in darkening mode; pay line labels are always darkened.
		if(m_CheatEffectType == EEffectType.ET_Darkening)
		{
			foreach(var item in m_Symbols)
			{
				item.SetDarkColor();
			}
		}
		
		foreach(var item in m_PayLines)
		{
			item.SetLabelDarkColor();
		}
	}
	
	void FinishBonusGame()
	{
		// The panel is shown with the finished flag, and the counter is cleared so a restart does
		// not resume the bonus.
		m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
		m_BonusSpinCount = 0;
		
		TakeButton.gameObject.SetActive(true);
		RiskButton.gameObject.SetActive(true);
		AutoButton.gameObject.SetActive(false);
		StopAutoButton.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Runs the callback after the delay regardless of state changes in between; only the waiting
	/// loop keeps its coroutine handle.
	/// </summary>
	IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
	{
		yield return new WaitForSeconds(_DeltaTime);
		_Callback();
	}
	
	/// <summary>
	/// Saves state and returns no delay, so the bonus continuation runs on the next frame.
	/// </summary>
	float CheckBonusGameIcon()
	{
		SavePlayerStates();
		return 0.0f;
	}
	
	void OnBonusEffectFinished()
	{
		if(m_BonusSpinCount <= 0)
		{
			FinishBonusGame();
		}
		else
		{
			StartSpin();
		}
	}
	
	void PlayWaitingTakeWon()
	{
		TakeButton.interactable = true;
		RiskButton.interactable = true;
		m_IsWaitingEnabled = true;
		// Stopping the pending repeat first keeps two blinking loops from running at once.
		if (m_WaitingCoroutine != null) StopCoroutine(m_WaitingCoroutine);
		PlayWaitingEffect();
	}
	
	void PlayWaitingEffect()
	{
		if(m_IsWaitingEnabled == false)
		{
			return;
		}
		// Four parts over 2 s give steps at 0, 0.5, 1.0 and 1.5 s, alternating Take highlighted
		// (even steps) and Risk highlighted (odd steps), then the loop reschedules itself until
		// m_IsWaitingEnabled is cleared.
		float Delay = 0.0f;
		int PartCount = 4; 
		for(int i = 0; i < PartCount; i++)
		{
			Delay = (PlayWaitingEffectTime / PartCount) * i;
			bool IsTakeEnabled = (i % 2) == 0;
			StartCoroutine(DelayAction(Delay, () => 
				{ SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled); })
			);
		}
		
		m_Audio.PlayOneShot(WaitingTakeWon);
		m_WaitingCoroutine = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => 
			{ PlayWaitingEffect(); })
		);
	}
	
	void StopWaitingEfect()
	{
		// Both sprites must be restored before the flag is cleared, because
		// SetTakeRiskButtonSprite does nothing once it is false.
		SetTakeRiskButtonSprite(true, true);
		m_IsWaitingEnabled = false;
	}
	
	void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
	{
		// Steps already scheduled by PlayWaitingEffect still fire after a stop, and this guard
		// makes them do nothing.
		if(m_IsWaitingEnabled == false)
		{
			return;
		}
		
		TakeButton.image.sprite = (_IsTakeEnabled == true ? TakeButtonEnabledSprite : TakeButtonDisabledSprite);
		RiskButton.image.sprite = (_IsRiskEnabled == true ? RiskButtonEnabledSprite : RiskButtonDisabledSprite);
	}
	
	public override void SavePlayerStates()
	{
		// Outside tournaments, bonus state goes to ObscuredPrefs and the rest to UserManager; in
		// tournaments everything goes to the tournament object, so the two modes never overwrite
		// each other.
		if(m_IsTournamentActive == false)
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
	
	void LoadPlayerStates()
	{
		// The tournament flag is read first because it decides where all other values come from.
		m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
		
		if(m_IsTournamentActive == false)
		{
			m_Credits = ObscuredPrefs.HasKey("Credits")? ObscuredPrefs.GetLong("Credits"): DefaultCredits;
			// The line count always starts at MaxLines, while the bet index, win and bonus state
			// come from saved keys or defaults.
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex")? ObscuredPrefs.GetInt("BetIndex"): DefaultBetIndex;
			m_WinSum = ObscuredPrefs.HasKey("WinSum")? ObscuredPrefs.GetInt("WinSum"): 0;
			m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive")? ObscuredPrefs.GetBool("IsBonusGameActive"): false;
			m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType")? ObscuredPrefs.GetInt("BonusIconType"): -1;
			m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount")? ObscuredPrefs.GetInt("BonusSpinCount"): 0;
		}
		else
		{
			CCurrentTournamentData TournamentData = UserManager.Instance.GetCurrentTournament();
			
			// Tournaments start from DefaultCredits and index 0 with the tournament's own bet.
			m_Credits = DefaultCredits;
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = 0;
			m_TournamentBet = TournamentData.m_Bet;
			m_WinSum = TournamentData.m_WinSum;
			m_IsBonusGameActive = TournamentData.m_IsBonusGameActive;
			m_BonusIconType = TournamentData.m_BonusIconType;
			m_BonusSpinCount = TournamentData.m_BonusSpinCount;
			
			m_TournamentGame.LoadPlayerStates(TournamentData.m_ID, TournamentData.m_Score, TournamentData.m_SpinCount, TournamentData.m_TimeLeft);
		}
	}
	
	void TryShowVideoAds()
	{
		// Offers at most one video after each finished bonus, when the win is taken or the risk
		// game is closed.
		if(m_WasBonusGamePlaing == false)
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
	/// Returns false inside the debounce window; an accepted click resets the timer, so the next
	/// click must wait a full ButtonDisabledTime.
	/// </summary>
	bool IsButtonClickEnabled()
	{
		if(m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			return false;
		}
		
		m_ButtonDisabledTimeout = 0.0f;
		return true;
	}
	
	void SetTournamentsWin(long _Win)
	{
		// These helpers do nothing outside tournaments, so callers need no mode check.
		if(m_IsTournamentActive == false)
		{
			return;
		}
		
		m_TournamentGame.SetWin(_Win);
	}
	
	void AddTournamentsScore(long _Score)
	{
		if(m_IsTournamentActive == false)
		{
			return;
		}
		
		m_TournamentGame.AddScore(_Score);
	}
	
	bool CheckTournamentsGame()
	{
		// A tournament never ends in the middle of a bonus game; a false return tells
		// CheckPayLines to stop.
		if(m_IsTournamentActive == true && m_IsBonusGameActive == false && m_TournamentGame.CanContinueGame() == false)
		{
			m_IsAutoSpin = false;
			GameOver();
			return false;
		}
		
		return true;
	}
	
	public override void OnTournamentTimeFinushed()
	{
		// The end is deferred while reels spin, a bonus runs, or any won lines remain, because
		// m_WonLinesIndex returns to 0 after each cycle and m_WonLines is cleared only by
		// CheckPayLines.
		if(m_WonLinesIndex < m_WonLines.Count || m_SpinedSymbolsCount > 0 || m_IsBonusGameActive == true)
		{
			return;
		}
		
		CheckTournamentsGame();
	}
}
