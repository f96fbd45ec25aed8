/*
 * Runs one play session as a singleton MonoBehaviour. It seeds and generates the level list, then
 * walks the player through each level's wave rooms and a closing boss room. It counts kills to
 * decide when subwaves spawn and when the next room starts, and it keeps score, combo and
 * achievement reporting. Control runs from StartNextWave either to the overlay, the room tween,
 * RoomMoveComplete and StartWave, or to a delayed LoadBossFight; EnemyGotKilled then leads through
 * HandleNextRoom back to StartNextWave. currentLevelNumber and currentRoomNumber are 1-based
 * indexes into LevelGenerator.Instance.levels and its waves, shared by most steps. Pausing, taunt
 * scenes and the final outro work through Time.timeScale, CurrentGamePhase and named iTween value
 * tweens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using InControl;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Globalization;
using UnityEngine.Audio;


public class GameController : MonoBehaviour, OverlayObserver {

	/// <summary>
	/// Set by the first Awake only; a later instance leaves it unchanged.
	/// </summary>
	public static GameController Instance { get; private set; }
	
	[Header("For Anna & Jonas")]
	public int forceLoadMinionFile = 0;
	/// <summary>
	/// When above 0, StartNextWave starts each room at this subwave instead of 1.
	/// </summary>
	public int forceSubwave = 0;
	public bool spawnEnemies = true;
	/// <summary>
	/// When true, RegenerateLevels keeps the inspector values of currentLevelNumber and
	/// currentRoomNumber instead of resetting both to 1.
	/// </summary>
	public bool overWriteStartLevel = false;
	/// <summary>
	/// Checked once in Start from the hardest flag down; the first true flag sets difficulty and
	/// raises the bullet difficulty.
	/// </summary>
	public bool testLevelEasy = false;
	public bool testLevelMedium = false;
	public bool testLevelHard = false;
	public bool testLevelInsane = false;
    public bool testBoss = false;
	public bool godMode = false;
	/// <summary>
	/// 1-based index into LevelGenerator.Instance.levels; reaching 7, 13 or 18 after a boss raises
	/// difficulty.
	/// </summary>
	public int currentLevelNumber = 1;
	/// <summary>
	/// 1-based index into the current level's waves; one past the wave count means the boss room.
	/// </summary>
	public int currentRoomNumber = 1;
	public int difficulty = 1;
	/// <summary>
	/// When true, RegenerateLevels generates nothing and levelConfig keeps its previous contents.
	/// </summary>
	public bool writeLevelGenToFile = false;
	/// <summary>
	/// Holds the boss, wave, tile and drop configuration of whichever level GenerateLevelConfig
	/// built last.
	/// </summary>
	public LevelConfig levelConfig = new LevelConfig();

    public bool generateStartItems = false;
    public bool generateRandomStartItems = false;

	/// <summary>
	/// Subwave currently on screen; kills of enemies tagged for the following subwave count down
	/// enemiesToKill4NextWave.
	/// </summary>
	private int currentSubwave = 0;
	/// <summary>
	/// Value returned by MinionSpawner.SpawnMinions; reaching 0 triggers the next subwave.
	/// </summary>
	private int enemiesToKill4NextWave = 0;
	/// <summary>
	/// Kills needed to clear the room: the number of enemy configs in the current wave or boss
	/// config, compared against EnemiesKilled.
	/// </summary>
	private int enemiesToKill = 0;
	
	[Header("Backgrounds")]
	public Transform bgContainer;
	public Transform bgContainer1;
	public GameObject staticBackground;
	public Light ambientLight;
	public Camera backgroundCamera;

    public Sprite[] backgrounds;
    public SpriteRenderer backgroundSpriteRenderer;

	private Vector3 cameraStartPosition;
	private Vector2 backgroundMovement;
	private SpriteRenderer rendererBG;
	private SpriteRenderer rendererBG1;

	[Header("Enemy Prefabs")]
	public GameObject[] enemyPrefabs;

	/// <summary>
	/// Top-right world corner of the main camera, taken in Start; the screen checks mirror it, so
	/// they treat the screen as centred on the world origin.
	/// </summary>
	public static Vector2 MaximumScreen;

	[Header("Next Level Overlay")]
	public NextLevelOverlay nextLevelOverlay;

	[Header("Action Texts")]
	public GameObject rampageContainer;
	private Text rampageText;

	[Header("Development UI")]
	public InputField itemIdInput;

	[Header("Loading UI")]
	public GameObject tauntScenePrefab;
	public GameObject firstBossOverlay;

	private Pixelnest.BulletML.BulletManagerScript bulletManagerScript;

	// pause scene
	private GameObject tauntSceneGO;
	private float currentInactiveTime = 0;

	[Header("Pause UI")]
	public float inactiveTime;
	public bool openPause = false;
	public PauseSceneController pauseSceneController;
	public GameObject pauseOverlay;
	public Button pauseBtn;
	public Animator pauseBtnAnim;
	private bool isPausable = false;

    public GameObject lightbeamOverlayPrefab;

    [HeaderAttribute("Audio")]
    public AudioMixerGroup masterMixerGroup;
    public AudioMixerGroup musicMixerGroup;
    public AudioMixerGroup sfxMixerGroup;
    public BGMusicHandler bgMusicHandler;

	[Header("HighScore")]
	public Text highScoreTxt;
	public Text comboTxt;
	public Text comboLabelTxt;

	[Header("Unicorn Speechbubble")]
	public GameObject unicornBubbleContainer;
	public GameObject unicornBubble;
	public Text unicornBubbleTxt;
	public Animator unicornBubbleAnim;

	[Header("Misc")]
	public EventSystem eventSystem;

	public Camera gameCamera;

	/// <summary>
	/// Score weights used by the Get...Score methods; pointsPerMinion also sets the RAMPAGE
	/// interval of 100 total kills.
	/// </summary>
	public const int pointsPerMinion = 100;
	public const int pointsPerBoss = 10000;
	public const int pointsPerPassive = 500;
	public const int pointsPerActive = 1000;
	public const int bonusMultiplier = 50;

	/// <summary>
	/// Width-to-height ratio that the camera viewport rect is computed against in Awake and Update.
	/// </summary>
	public static float masterRatio = 1.7777778f;

	public int enemyShootAudioCounter = 0;
	public float enemyShootAudioCounterTime = 0.0f;

	private int seed;
	private EncryptionUtil encUtil = new EncryptionUtil();

	/// <summary>
	/// Properties.
	/// </summary>
	public GamePhase CurrentGamePhase { get; set; }

	public int EnemiesKilled { get; private set; }
	public int EnemiesSpawned {get; private set; }

	public ScreenShake ScreenShake { get; private set; }

	public int TotalEnemiesKilled { get; set; }

	/// <summary>
	/// True between StartMoveRooms and RoomMoveComplete; pause button clicks are ignored meanwhile.
	/// </summary>
	public bool IsRoomMoving { get; private set; }

	public List<EnemyController> AliveEnemies { get; private set; }

	/// <summary>
	/// Killed enemies kept until ClearDeadEnemies recycles them after the next room move.
	/// </summary>
	public List<EnemyController> DeadEnemies { get; private set; }

	public int CurrentCombo { get; set; }
	
	public int LongestCombo { get; set; }

	public int MinionsKilled { get; set; }

	public int BossesKilled { get; set; }

	public int PassiveCollected { get; set; }

	public int ActiveCollected { get; set; }

	/// <summary>
	/// Drops spawned in the room; ClearItemsFromInActive and ClearItems destroy them and remove
	/// their entries.
	/// </summary>
	public List<GameObject> DroppedItems { get; private set; }

	public List<GameObject> DroppedRefills { get; private set; }

	public List<GameObject> DroppedCards { get; private set; }


	/// <summary>
	/// True while the boss room is active; StartNextWave reads it to advance the level after the
	/// boss.
	/// </summary>
	public bool isBossFight = false;

	/// <summary>
	/// Post boss fight means all enemies of the boss fight are killed.
	/// </summary>
	public bool IsPostBossPhase { get; private set; }

	/// <summary>
	/// Guards QuitNormalRun so the local score is saved at most once.
	/// </summary>
	private bool IsScoreSubmitted { get; set; }

    public Dictionary<string, Sprite> allMinionPngsMap;

	/// <summary>
	/// Awake this instance.
	/// Responsible for setting the object to a singleton.
	/// </summary>
	void Awake () {
        // Registers for OverlayActivated and OverlayDeactivated; OnDestroy removes the
        // registration.
        SteamManager.Instance.AddObserver(this);

        Application.targetFrameRate = 45;

		// Only the first instance claims Instance and creates the enemy lists.
		if (Instance == null) {
			Instance = this;
			AliveEnemies = new List<EnemyController>();
			DeadEnemies = new List<EnemyController>();
		}
		

        
        //if background not fits to the screen, then compute camera rectangle for matching backgr 
        Debug.Log("Screen -> width: " + Screen.width + ", height: " + Screen.height);
        float screenRatio = (float) Screen.width / (float)Screen.height;
        Debug.Log("Screen -> ratio: " + screenRatio);

        //camera HORIZONTAL padding in percent
        float kRectX = masterRatio / screenRatio * 0.38263761336655f;
        //center camera
        float kRectXOffset = (1 - kRectX) / 2f;

        // The viewport width scales with masterRatio over the screen ratio and is centred
        // horizontally. For a screen whose ratio equals masterRatio, kRectX is about 0.383 and the
        // offset about 0.309, and a wider screen narrows the rect in proportion.
        Camera.main.rect = new Rect(kRectXOffset, 0f, kRectX, 1f);

		// The dev switch for more random loot also resets all Game Center achievements.
		if (ApplicationModel.DevInput.GenerateMoreRandomLoot) {
			GameCenterPlatform.ResetAllAchievements(resetResult => {});
		}

		// A dev room number forces that minion file and can override difficulty, random loot and
		// boss testing; Convert.ToInt16 throws on non-numeric text. Start repeats the same
		// parsing.
		if (ApplicationModel.DevInput.Room != null && ApplicationModel.DevInput.Room.Length > 0) {
			forceLoadMinionFile = Convert.ToInt16 (ApplicationModel.DevInput.Room);
			if (ApplicationModel.DevInput.Difficulty != null && ApplicationModel.DevInput.Difficulty.Length > 0) {
				difficulty = Convert.ToInt16 (ApplicationModel.DevInput.Difficulty);
			}
            generateRandomStartItems = ApplicationModel.DevInput.GenerateRandomLoot;
            testBoss = ApplicationModel.DevInput.IsTestBoss;
		}

		// Settings, language, user, drop chances, cards and achievements are initialised here only
		// when the menu scene has not already done so.
		if (!MenuScreenController.isInitialized) {
			ApplicationModel.Settings.Load();
			I18N.Instance.SetLanguage(ApplicationModel.Settings.Language);

			ApplicationModel.UserInfo = LoadUserPrefs();

			ItemDropChanceConfig.Init ();

			if(CardsService.Instance == null)
				CardsService.Init(ApplicationModel.UserInfo, false);
			
			AchievementsService.Init(ApplicationModel.UserInfo);
		}

		ItemFactory.Instance.Reset();
		ScreenShake = new ScreenShake(Camera.main.gameObject.transform.position);

		// GetComponentInChildren skips inactive objects by default, so the container is switched
		// on just long enough to find its Text.
		rampageContainer.SetActive(true);
		rampageText = rampageContainer.GetComponentInChildren<Text>();
		rampageContainer.SetActive(false);

		staticBackground.SetActive(false);

		LongestCombo = 0;

		// Each text element of the taunt XML is translated once and cached in continueTexts as a
		// button caption for later taunt scenes.
		TextAsset asset = Resources.Load("Config/TauntScene/TauntTextContinueMessages") as TextAsset;
		XmlDocument taunt = new XmlDocument();
		taunt.LoadXml(asset.text);
		XmlNodeList texts = taunt.GetElementsByTagName("text");
		continueTexts = new List<string>();
		for(int i = 0; i < texts.Count; i++){
			continueTexts.Add(I18N.Instance.Get(texts[i].InnerText));
		}

		DroppedItems = new List<GameObject>();
		DroppedRefills = new List<GameObject>();
		DroppedCards = new List<GameObject>();

		firstBossOverlay.SetActive(true);

		// Corpse limits start from the static defaults on every scene load.
		MaxCorpses = DEFAULT_MAX_CORPSES;
		CorpseStayRate = DEFAULT_CORPSE_STAY_RATE;

		// Keeps the device display awake during play.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// The combo display stays hidden until the first kill enables it.
		comboTxt.text = "0X";
		comboTxt.enabled = false;
		comboLabelTxt.enabled = false;

        // The int overload of Random.Range excludes its maximum, so any index of backgrounds can
        // be picked; the array must not be empty.
        backgroundSpriteRenderer.sprite = backgrounds[UnityEngine.Random.Range(0, backgrounds.Length)];
	}

	/// <summary>
	/// Rebuilds the user from PlayerPrefs; missing keys come back as 0 or an empty string.
	/// </summary>
	private UserInfo LoadUserPrefs(){
		return new UserInfo (PlayerPrefs.GetInt ("UserID"), PlayerPrefs.GetString ("UserName"), UserInfo.LoginMode.GetByString (PlayerPrefs.GetString ("LoginMode")), PlayerPrefs.GetString("Alias"), false);
	}

    /// <summary>
    /// Indexes every sprite under Resources/Minions/characters by name; Dictionary.Add throws if
    /// two sprites share a name.
    /// </summary>
    private void createPNGMap() {
        var allPNGs = Resources.LoadAll<Sprite>("Minions/characters");
        allMinionPngsMap = new Dictionary<string, Sprite>();
        for (var i = 0; i < allPNGs.Length; i++) {
            allMinionPngsMap.Add(allPNGs[i].name, allPNGs[i]);
        }
    }



    /// <summary>
    /// Turns off UI navigation while the overlay is up and, if the hero is alive mid-game, starts
    /// the same pause ramp as the pause button.
    /// </summary>
    void OverlayObserver.OverlayActivated() {
        Debug.Log("GameController -> OverlayActivated");
        eventSystem.sendNavigationEvents = false;
        if (this.CurrentGamePhase == GamePhase.Playing && !HeroController.Instance.heroHealth.IsDead) {
            this.StartPrePausePhase();
        }
    }

    /// <summary>
    /// Only restores navigation; the game stays paused until the player resumes from the pause
    /// menu.
    /// </summary>
    void OverlayObserver.OverlayDeactivated() {
        Debug.Log("GameController -> OverlayDeactivated");
        eventSystem.sendNavigationEvents = true;
    }

    void Start () {
		// Resets time in case a previous scene left it paused.
		Time.timeScale = 1;

		CurrentGamePhase = GamePhase.TauntScene;

		// Taken once here, so later zoom changes do not update it, unlike the viewport checks.
		MaximumScreen = Camera.main.ViewportToWorldPoint(new Vector3(1, 1));
		
		
		bulletManagerScript = gameObject.GetComponent<Pixelnest.BulletML.BulletManagerScript>();
		
		// Generates the levels and the first level config, which TileGenerator.Init below reads
		// through levelConfig.TileDesign.
		RegenerateLevels();

        createPNGMap();

        AtlasHolder.Instance.loadAllAtlanten();

        // Only the first true test flag applies; each step up adds another 0.15 to the bullet
        // difficulty.
        if (testLevelInsane) {
         	difficulty = 4;
         	Pixelnest.BulletML.BulletManagerScript.Instance.gameDifficulty += 0.45f;
         } 
         else if (testLevelHard) {
         	difficulty = 3;
         	Pixelnest.BulletML.BulletManagerScript.Instance.gameDifficulty += 0.3f;
         } 
         else if (testLevelMedium) {
         	difficulty = 2;
         	Pixelnest.BulletML.BulletManagerScript.Instance.gameDifficulty += 0.15f;
         } 
         else if (testLevelEasy) {
         	difficulty = 1;
         }


        TileGenerator.Instance.Init(levelConfig.TileDesign);

		// Without enemy spawning the game goes straight to Playing and no wave is started.
		if (spawnEnemies) {
			HandleLevelStart();
		} else {
			CurrentGamePhase = GamePhase.Playing;
		}

		this.RefreshHighScoreTxt();

		GC.Collect();

        generateRandomStartItems = ApplicationModel.DevInput.GenerateRandomLoot;

		// A dev difficulty without a room jumps ahead. For 2 it builds levels 1 to 6 at difficulty
		// 1 and lays out their drops; for 5 it builds levels 1 to 5 at difficulty 4. isBossFight
		// makes StartNextWave treat this as a beaten boss, so 2 continues at level 7, which also
		// raises difficulty, and 5 continues at level 6. Any other value advances one level from
		// the current one.
		if (ApplicationModel.DevInput.Room != null && ApplicationModel.DevInput.Room.Length > 0) {
			forceLoadMinionFile = Convert.ToInt16 (ApplicationModel.DevInput.Room);
			if (ApplicationModel.DevInput.Difficulty != null && ApplicationModel.DevInput.Difficulty.Length > 0) {
				difficulty = Convert.ToInt16 (ApplicationModel.DevInput.Difficulty);
			}
            generateRandomStartItems = ApplicationModel.DevInput.GenerateRandomLoot;
            testBoss = ApplicationModel.DevInput.IsTestBoss;
		} else if (ApplicationModel.DevInput.Difficulty != null && ApplicationModel.DevInput.Difficulty.Length > 0) {
			int d = Convert.ToInt16 (ApplicationModel.DevInput.Difficulty);
			this.isBossFight = true;
			if (d == 2) {
                for (var i = 0; i < 6 * (d - 1); i++) {
                    levelConfig.GenerateLevelConfig(LevelGenerator.Instance.levels [i], i + 1, d - 1, forceLoadMinionFile, godMode, testBoss);
                    this.dropPastItems (i);
                }
                currentLevelNumber = 6;
            }

            if (d == 5) {
				for (var i = 0; i < 5; i++) {
                    levelConfig.GenerateLevelConfig(LevelGenerator.Instance.levels [i], i + 1, d - 1, forceLoadMinionFile, godMode, testBoss);
                    this.dropPastItems (i);
                }
				currentLevelNumber = 5;
			}
            StartNextWave(true);
			// Hides the next-level overlay that StartNextWave(true) shows when it lands on an
			// ordinary room.
			this.nextLevelOverlay.gameObject.SetActive(false);


		}

        // Dev start kit: fixed passive and active items placed at the origin.
        if (generateStartItems) {
            var pI = ItemFactory.Instance.GetPassiveItem("p1");
            pI.transform.position = Vector2.zero;

            var sM = ItemFactory.Instance.GetPassiveItem("p2");
            sM.transform.position = Vector2.zero;

            var nS = ItemFactory.Instance.GetPassiveItem("p3");
            nS.transform.position = Vector2.zero;

            var dB = ItemFactory.Instance.GetPassiveItem("p18");
            dB.transform.position = Vector2.zero;

            var gA = ItemFactory.Instance.GetPassiveItem("p16");
            gA.transform.position = Vector2.zero;

            var aI = ItemFactory.Instance.GetActiveItem("a14");
            aI.transform.position = Vector2.zero;
        }

        // Dev random kit: one active item from a1 to a19 at (-1, 0), since the int Range excludes
        // 20. Three to five distinct passives from p1 to p28 follow in a row at y = -1, 0.2 apart.
        if (generateRandomStartItems) {
            var pos = new Vector2(-1, 0);

            var r = UnityEngine.Random.Range(1, 20);

            var activeItem = ItemFactory.Instance.GetActiveItem("a" + r);
            activeItem.transform.position = pos;

            var itemIDs = new List<int>();
            for (var i = 1; i <= 28; i++) {
                itemIDs.Add(i);
            }

            Shuffle(itemIDs);

            var passiveNumber = UnityEngine.Random.Range(3, 6);

            for (var i = 0; i < passiveNumber; i++) {
                var passive = ItemFactory.Instance.GetPassiveItem("p" + itemIDs[i]);
                pos.x = -1 + i * 0.2f;
                pos.y = -1;
                passive.transform.position = pos;
            }
        }

        pauseBtn.gameObject.SetActive(true);

        // For non-manual logins both achievement loops run as long as this object lives.
        StartCoroutine(this.HandleEnemyKillsAchievement());
        StartCoroutine(this.HandleEnemyKillStreakAchievement());

        // Diagnostics only: logs background and world widths and the background's screen-space
        // size.
        float bgWorldWidth = TileGenerator.Instance.size_x * TileGenerator.Instance.tileSize;
        Debug.Log("Background widht: " + (TileGenerator.Instance.size_x * TileGenerator.Instance.tileSize));
        Debug.Log("World width: " + (MaximumScreen.x * 2));
        Debug.Log("Ratio: " + ((TileGenerator.Instance.size_x * TileGenerator.Instance.tileSize) / (MaximumScreen.x * 2)));

        var bgPixelSize = Camera.main.WorldToScreenPoint(new Vector2(bgWorldWidth, bgWorldWidth));
        Debug.Log("Background Pixel Size: " + (Vector2)bgPixelSize);
    }

    /// <summary>
    /// Forward Fisher–Yates shuffle: each slot i swaps with a random index from i to Count - 1,
    /// because the int Range excludes its maximum, so every ordering is equally likely. Empty and
    /// one-element lists stay unchanged.
    /// </summary>
    public void Shuffle<T>(List<T> list) {
        for (var i = 0; i < list.Count; i++) {
            var temp = list[i];
            var randomIndex = UnityEngine.Random.Range(i, list.Count);
            list[i] = list[randomIndex];
            list[randomIndex] = temp;
        }
    }

    /// <summary>
    /// Forces a garbage collection every half second of scaled time for as long as the coroutine
    /// runs.
    /// </summary>
    public IEnumerator Cleanup() {
		while(true){
			yield return new WaitForSeconds(0.5F);
			GC.Collect();
		}
	}

	/// <summary>
	/// Daily runs parse the shared seed as hexadecimal, so "1A" gives 26, and Int32.Parse throws on
	/// other text; other runs draw a random seed from 1 to int.MaxValue - 1. Difficulty is added to
	/// the seed, and this unchecked sum wraps negative near int.MaxValue.
	/// </summary>
	public void RegenerateLevels() {
		if (!overWriteStartLevel) {
			currentLevelNumber = currentRoomNumber = 1;
		}
		if(ApplicationModel.CurrentGameMode == GameMode.DailyRun){
			seed = Int32.Parse( ApplicationModel.Seed, System.Globalization.NumberStyles.HexNumber);
		} else {
			seed = UnityEngine.Random.Range(1,int.MaxValue);
		}

		if (!writeLevelGenToFile) {
			LevelGenerator.Instance.GenerateLevels(seed + difficulty);
			this.GenerateNextLevel ();

			GC.Collect();
		}
	}

	/// <summary>
	/// Time.time stamp from GenerateNextLevel; StartWaveAfterBossIntroduction subtracts it to get
	/// loadDuration.
	/// </summary>
	private float timeToGenerateLevels = 0.0F;
	private float loadDuration = 0.0F;
	private List<string> continueTexts;
	/// <summary>
	/// Index into TauntSceneUtil.Instance.Texts of the taunt line currently shown.
	/// </summary>
	private int tauntTextCounter = 0;
	private TauntScene tauntScene;
	/// <summary>
	/// True while the 0.1 s pause ramp runs, which keeps the pause button hidden.
	/// </summary>
	private bool isPrePausePhase = false;
	private bool isPostPausePhase = false;

	/// <summary>
	/// Builds levelConfig for currentLevelNumber, which must be between 1 and levels.Count; the
	/// timestamp is taken only when enemies spawn.
	/// </summary>
	private void GenerateNextLevel() {
		if(spawnEnemies){ timeToGenerateLevels = Time.time; }
		levelConfig.GenerateLevelConfig(LevelGenerator.Instance.levels[currentLevelNumber - 1], currentLevelNumber, difficulty, forceLoadMinionFile, godMode, testBoss);
	}

	/// <summary>
	/// Lays out all drops of a freshly built level as one column, as used by the dev level jump in
	/// Start. Level index 2 puts its column at x = -1 + 0.3 × 2 = -0.4. The column starts at y = 1
	/// and moves down 0.3 per drop, with an extra 0.6 gap between boss drops and wave drops. It
	/// reads levelConfig, so it must follow that level's GenerateLevelConfig call, and WaveConfigs
	/// needs an entry per wave.
	/// </summary>
	private void dropPastItems(int levelNo) {

		float rY = 1f;
		Vector2 pos = new Vector2(-1 + levelNo * 0.3f, rY);

		for (var w = 0; w < levelConfig.BossConfig.EnemyConfigs.Count; w++) {
			EnemyConfig enemyConfig = levelConfig.BossConfig.EnemyConfigs[w];

			if (enemyConfig.ItemsToDrop.Count > 0) {
				for (var p = 0; p < enemyConfig.ItemsToDrop.Count; p++) {
					pos.y = pos.y - 0.3f;
					enemyConfig.ItemsToDrop[p].transform.position = pos;
				}
			}

			if (enemyConfig.RefillsToDrop.Count > 0) {
				for (var p = 0; p < enemyConfig.RefillsToDrop.Count; p++) {
					pos.y = pos.y - 0.3f;
					enemyConfig.RefillsToDrop[p].transform.position = pos;
				}
			}

		}

		pos.y = pos.y - 0.6f;
		Level currLevel = LevelGenerator.Instance.levels [levelNo];
		for (var i = 0; i < currLevel.waves.Count; i++) {
			WaveConfig w = levelConfig.WaveConfigs[i];

			for (var j = 0; j < w.EnemyConfigs.Count; j++) {
				EnemyConfig enemyConfig = w.EnemyConfigs[j];
				if (enemyConfig.ItemsToDrop.Count > 0) {
					for (var p = 0; p < enemyConfig.ItemsToDrop.Count; p++) {
						pos.y = pos.y - 0.3f;
						enemyConfig.ItemsToDrop[p].transform.position = pos;
					}
				}

				if (enemyConfig.RefillsToDrop.Count > 0) {
					for (var p = 0; p < enemyConfig.RefillsToDrop.Count; p++) {
						pos.y = pos.y - 0.3f;
						enemyConfig.RefillsToDrop[p].transform.position = pos;
					}
				}
			}
		}
	}

	/// <summary>
	/// Appends a readable dump of one level to ShuffledLevels.txt in the working directory. The
	/// dump has a header with the level and boss file number, then the boss drops, then one block
	/// per wave with its file number and drops. Like dropPastItems it reads levelConfig, so that
	/// level's config must be the current one.
	/// </summary>
	private void writeLevelAndDropsToFile(int levelNo) {
		Level currLevel = LevelGenerator.Instance.levels [levelNo];
		string txt = "\nCurrentLevel: " + (levelNo+1) + "\nbossNo: " + currLevel.fileNumber + "\n";
		for (var w = 0; w < levelConfig.BossConfig.EnemyConfigs.Count; w++) {
			EnemyConfig enemyConfig = levelConfig.BossConfig.EnemyConfigs[w];

			if (enemyConfig.ItemsToDrop.Count > 0) {
				for (var p = 0; p < enemyConfig.ItemsToDrop.Count; p++) {
					txt += "Drop: " + enemyConfig.ItemsToDrop[p] + "\n";
				}
			}

			if (enemyConfig.RefillsToDrop.Count > 0) {
				for (var p = 0; p < enemyConfig.RefillsToDrop.Count; p++) {
					txt += "Drop: " + enemyConfig.RefillsToDrop[p] + "\n";
				}
			}

		}

		System.IO.File.AppendAllText(@"ShuffledLevels.txt", txt);

		for (var i = 0; i < currLevel.waves.Count; i++) {
			Wave w = currLevel.waves[i];
			WaveConfig waveConfig = levelConfig.WaveConfigs[i];
			txt = (i+1) + " roomNo: " + w.fileNumber + "\n";

			for (var j = 0; j < waveConfig.EnemyConfigs.Count; j++) {
				EnemyConfig enemyConfig = waveConfig.EnemyConfigs[j];
				if (enemyConfig.ItemsToDrop.Count > 0) {
					for (var p = 0; p < enemyConfig.ItemsToDrop.Count; p++) {
						txt += "Drop: " + enemyConfig.ItemsToDrop[p] + "\n";
					}
				}

				if (enemyConfig.RefillsToDrop.Count > 0) {
					for (var p = 0; p < enemyConfig.RefillsToDrop.Count; p++) {
						txt += "Drop: " + enemyConfig.RefillsToDrop[p] + "\n";
					}
				}

			}
			System.IO.File.AppendAllText(@"ShuffledLevels.txt", txt);
		}
	}

	public void HandleLevelStart() {
		StartNextWave (false);
	}

	/// <summary>
	/// Decides what follows a cleared room. Take level 3 with 4 waves: rooms 1 to 4 play as waves,
	/// and room 5 exceeds the count and loads the boss a second later. Clearing the boss comes back
	/// here with isBossFight set, which moves to level 4, room 1 with a fresh levelConfig and the
	/// next-level overlay. Going past the last level wraps to 1 and regenerates.
	/// </summary>
	public void StartNextWave(bool isForTesting) {
		this.currentSubwave = 1;

		if (forceSubwave > 0) {
			currentSubwave = forceSubwave;
		}

        // Boss test mode skips waves and loads the forced boss level directly.
        if (testBoss) {
            CurrentGamePhase = GamePhase.Playing;
            this.isBossFight = true;
            this.currentLevelNumber = forceLoadMinionFile;
            this.LoadBossFight();
        } else {
            if (this.isBossFight) {
                currentLevelNumber++;

                // Difficulty steps up on entering level 7, 13 and 18, with 0.15 more bullet
                // difficulty each time.
                if (currentLevelNumber == 7 || currentLevelNumber == 13 || currentLevelNumber == 18) {
                    difficulty += 1;

                    bulletManagerScript.gameDifficulty += 0.15f;
                }

                // generate new levels when infinite loop starts
                if (currentLevelNumber > LevelGenerator.Instance.levels.Count) {
                    currentLevelNumber = 1;
                    RegenerateLevels();
                }
                currentRoomNumber = 1;

                this.isBossFight = false;
                // generate level (boss with minions)
                this.GenerateNextLevel();
            }

            // EnemiesKilled restarts at 0 for the coming room; EnemyGotKilled compares it with
            // enemiesToKill.
            this.ResetRoomAttributes();

            // generate new levels when infinite loop starts
            if (currentLevelNumber > LevelGenerator.Instance.levels.Count){
                // This wrap also raises difficulty, and it starts the wave directly without
                // overlay or room move.
                difficulty += 1;
                currentLevelNumber = 1;
                RegenerateLevels();

                StartCoroutine(StartWave());
            }else if (currentRoomNumber > LevelGenerator.Instance.levels[currentLevelNumber - 1].waves.Count) {
                // One room past the last wave is the boss room; the music switches now and the
                // boss spawns through Invoke after a second.
                this.isBossFight = true;
                this.bgMusicHandler.SwitchToBossTracks();
                Invoke("LoadBossFight", 1.0f);
            }else {
                this.isBossFight = false;
                // Level 1, room 1 starts the wave at once unless called for testing; every other
                // room first shows the overlay and prepares the room change.
                if (currentLevelNumber != 1 || currentRoomNumber != 1 || isForTesting) {
                    this.ShowNextLevelOverlay();
                }
                else {
                    StartCoroutine(StartWave());
                }
            }
        }
	}

	private void ShowNextLevelOverlay() {
		this.nextLevelOverlay.gameObject.SetActive(true);

		//Parent overlay to current container so it gets moved properly by animation
		this.nextLevelOverlay.transform.SetParent(TileGenerator.Instance.GetActiveContainer());
		this.nextLevelOverlay.transform.localPosition = new Vector2(0.0f,0.0f);

		// The room change itself is prepared a frame later in LoadNextRoom.
		StartCoroutine(LoadNextRoom());
	}

	/// <summary>
	/// Slides the inactive container to the origin and the active one to its wait position over 3
	/// s, with spring easing for a boss intro, and tweens the ambient light toward the active
	/// colour. Only the active container's tween calls RoomMoveComplete. Drops left in the inactive
	/// container are destroyed first. On room 1 of any level after the first, the boss is
	/// introduced; the phase check keeps that from repeating.
	/// </summary>
	public void StartMoveRooms(bool bossIntro) {
		ClearItemsFromInActive();

		if (currentLevelNumber > 1 && currentRoomNumber == 1 && CurrentGamePhase != GamePhase.PreTauntScene) {
			CurrentGamePhase = GamePhase.PreTauntScene;
			MinionSpawner.Instance.IntroduceBoss(this.levelConfig.BossConfig);
		}

		IsRoomMoving = true;

		iTween.MoveTo(TileGenerator.Instance.GetInactiveContainer().gameObject, iTween.Hash("position", Vector3.zero, "time", 3.0F, "easetype", bossIntro ? iTween.EaseType.spring : iTween.EaseType.easeInSine));
		iTween.MoveTo(TileGenerator.Instance.GetActiveContainer().gameObject, iTween.Hash("position", TileGenerator.Instance.WaitPositionBottom, "time", 3.0F, "oncomplete", "RoomMoveComplete", "oncompletetarget", gameObject, "easetype", bossIntro ? iTween.EaseType.spring : iTween.EaseType.easeInSine));

		iTween.ColorTo(ambientLight.gameObject, TileGenerator.Instance.GetActiveColor(), 3.0F);
	}

	/// <summary>
	/// Waits a frame, then asks TileGenerator to prepare the next room with the current tile
	/// design.
	/// </summary>
	public IEnumerator LoadNextRoom() {
		yield return null;
		TileGenerator.Instance.PrepareChangeRoom(this.levelConfig.TileDesign);
	}

	/// <summary>
	/// Ends a room move: clears the movement and post-boss flags, hides the overlay and recycles
	/// last room's corpses on the next frame. The wave starts only when the phase is already
	/// Playing.
	/// </summary>
	public void RoomMoveComplete() {
		IsRoomMoving = false;
		IsPostBossPhase = false;

		this.nextLevelOverlay.gameObject.SetActive(false);
		TileGenerator.Instance.ResetInactiveBackground();

		StartCoroutine(ClearDeadEnemies());

		if (CurrentGamePhase == GamePhase.Playing) {
			StartCoroutine(StartWave());

		}
	}

	/// <summary>
	/// Walks each drop list and destroys entries parented to the inactive container, for items only
	/// the unlooted ones. Entries whose objects are already destroyed test false through Unity's
	/// bool conversion and are removed as well. After each removal i steps back so the shifted next
	/// entry is not skipped.
	/// </summary>
	private void ClearItemsFromInActive() {
		
		for (var i = 0; i < DroppedItems.Count; i++) {
			if (DroppedItems[i]) {
				Item item = DroppedItems[i].GetComponent<Item>();
				if (item && DroppedItems[i].transform.parent == TileGenerator.Instance.GetInactiveContainer() && !item.IsLooted) {
					if (DroppedItems[i] && DroppedItems[i].GetComponent<Item>() != null) {
						DroppedItems[i].GetComponent<Item> ().Clear ();
					}
					Destroy (DroppedItems [i]);
					DroppedItems.Remove (DroppedItems [i]);
					i--;
				}
			} else {
				DroppedItems.Remove (DroppedItems [i]);
				i--;
			}
		}
		

		for (var i = 0; i < DroppedRefills.Count; i++) {
			if (DroppedRefills[i]) {
				if (DroppedRefills[i].transform.parent == TileGenerator.Instance.GetInactiveContainer()) {
					Destroy (DroppedRefills[i]);
					DroppedRefills.Remove (DroppedRefills[i]);
					i--;
				}
			} else {
				DroppedRefills.Remove (DroppedRefills[i]);
				i--;
			}
		}

		for (var i = 0; i < DroppedCards.Count; i++) {
			if (DroppedCards[i]) {
				if (DroppedCards[i].transform.parent == TileGenerator.Instance.GetInactiveContainer()) {
					Destroy (DroppedCards[i]);
					DroppedCards.Remove (DroppedCards[i]);
					i--;
				}
			} else {
				DroppedCards.Remove (DroppedCards[i]);
				i--;
			}
		}
	}

	/// <summary>
	/// Runs a frame later and clears drops in every container: unlooted or already-gone items, all
	/// refills and all cards. Removing at i and stepping back means the refill and card loops keep
	/// taking index 0 until the list is empty.
	/// </summary>
	public IEnumerator ClearItems() {
		yield return null;
		for (var i = 0; i < DroppedItems.Count; i++) {
			// An entry whose object is already gone is dropped from the list as well.
			Item item = DroppedItems[i] ? DroppedItems[i].GetComponent<Item>() : null;
			if (!DroppedItems[i] || (item && !item.IsLooted)) {
				if (DroppedItems[i] && DroppedItems[i].GetComponent<Item>() != null) {
					DroppedItems[i].GetComponent<Item> ().Clear ();
				}
				Destroy (DroppedItems[i]);
				DroppedItems.Remove (DroppedItems[i]);
				i--;
			}
		}

		for (var i = 0; i < DroppedRefills.Count; i++) {
			Destroy (DroppedRefills[i]);
			DroppedRefills.Remove (DroppedRefills[i]);
			i--;
		}

		for (var i = 0; i < DroppedCards.Count; i++) {
			Destroy (DroppedCards[i]);
			DroppedCards.Remove (DroppedCards[i]);
			i--;
		}
	}

	/// <summary>
	/// Waits a frame, hands each dead enemy's object to Recycle and empties the list.
	/// </summary>
	private IEnumerator ClearDeadEnemies() {
		yield return null;
		for (var i = 0; i < DeadEnemies.Count; i++) {
			DeadEnemies[i].gameObject.Recycle ();
		}

		DeadEnemies.Clear ();
	}

	/// <summary>
	/// Called by name through Invoke, so it takes no arguments; the room clears once as many kills
	/// as boss config entries are counted.
	/// </summary>
	private void LoadBossFight() {
        this.isBossFight = true;
        this.enemiesToKill4NextWave = MinionSpawner.Instance.SpawnMinions(this.levelConfig.BossConfig, this.currentSubwave, difficulty);
        this.enemiesToKill = this.levelConfig.BossConfig.EnemyConfigs.Count;
    }

    public void StartLevelPlaying() {
		CurrentGamePhase = GamePhase.Playing;
	}

	/// <summary>
	/// First alive enemy whose sprite changer marks it as boss, or null.
	/// </summary>
	private EnemyController GetBossEnemy() {
		for(var i = 0; i < AliveEnemies.Count; i++) {
			if(AliveEnemies[i].minionSpriteChanger.IsBoss){
				return AliveEnemies[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Sets every alive enemy active or inactive according to enable.
	/// </summary>
	private void DisableAllEnemies(bool enable) {
		for (int i = 0; i < AliveEnemies.Count; i++) {
			AliveEnemies[i].gameObject.SetActive(enable);
		}
	}

	/// <summary>
	/// Level 1, room 1 path: introduces the boss, has the hero ask the boss's name, prepares the
	/// next room and starts the spring room move.
	/// </summary>
	private void makeBossIntroduction() {
		CurrentGamePhase = GamePhase.PreTauntScene;
		MinionSpawner.Instance.IntroduceBoss(this.levelConfig.BossConfig);
		HeroController.Instance.ShowSpeechBubble(this.levelConfig.BossConfig.EnemyConfigs[0].displayName + "?", 0f, 0f, false);
		StartCoroutine(LoadNextRoom());
		this.StartMoveRooms(true);
	}

	/// <summary>
	/// Waits a frame, then either runs the first-level boss intro or spawns the current wave and
	/// enters Playing. A forced minion file overwrites the wave's file number and also skips the
	/// intro.
	/// </summary>
	private IEnumerator StartWave() {
        yield return null;
		Wave currentWave = LevelGenerator.Instance.levels[currentLevelNumber - 1].waves[currentRoomNumber - 1];

		// for boss testing
		if (this.forceLoadMinionFile > 0) {
			currentWave.fileNumber = this.forceLoadMinionFile;
		}

		if (currentRoomNumber == 1 && currentLevelNumber == 1 && this.forceLoadMinionFile == 0) {
			makeBossIntroduction();
		} else {
			StartWaveAfterBossIntroduction();
			CurrentGamePhase = GamePhase.Playing;
		}
	}

	/// <summary>
	/// Freezes time, spawns the taunt scene for the current level's boss and shows its first line;
	/// GetBossConfig must find a boss or the name lookup fails.
	/// </summary>
	public void StartTauntScene() {

        Time.timeScale = 0;

        CurrentGamePhase = GamePhase.TauntScene;
		
		ScreenShake.Stop();

		this.tauntSceneGO = Instantiate(tauntScenePrefab);
		this.tauntScene = tauntSceneGO.GetComponent<TauntScene>();
		this.tauntTextCounter = 0;

		EnemyConfig bossConfig = this.GetBossConfig();

		tauntScene.characterImage.sprite = TauntSceneUtil.Instance.GetTauntSceneImage(bossConfig.name);

		TauntSceneUtil.Instance.SetTauntSceneText(bossConfig.name);

        // Maps the level into 1 to 6 within its cycle of six: level 7 gives 1, level 12 gives 6.
        int currLvl = this.currentLevelNumber % 6;
        if (currLvl == 0) {
            currLvl = 6; 
        }
		tauntScene.CurrentLevel = currLvl;
		tauntScene.bossName.text = this.levelConfig.BossConfig.EnemyConfigs[0].displayName;

		this.handleTauntSceneText();

		tauntScene.StartAnimations();

		tauntScene.continueBtn.Select();
	}

	/// <summary>
	/// Lines before the last get a random translated continue caption. The last line gets the
	/// default caption and schedules PostTauntScene. Invoke runs on scaled time, so with timeScale
	/// at 0 it fires only after HandleNextTauntSceneText resumes time.
	/// </summary>
	private void handleTauntSceneText() {
		tauntScene.speechBubbleText.text = TauntSceneUtil.Instance.Texts[this.tauntTextCounter];

		if (tauntTextCounter < TauntSceneUtil.Instance.Texts.Count - 1) {
			tauntScene.buttonText.text = continueTexts[UnityEngine.Random.Range(0, continueTexts.Count)].ToUpper();
		} else {
			tauntScene.buttonText.text = I18N.Instance.Get ("taunscene.continues.default");
			this.Invoke("setPostTauntScene", 0.5F);
		}
	}

	private void setPostTauntScene() {
		this.CurrentGamePhase = GamePhase.PostTauntScene;
	}

	/// <summary>
	/// Spawns the current room's wave and records how long it has been since the level was
	/// generated.
	/// </summary>
	public void StartWaveAfterBossIntroduction() {
		enemiesToKill4NextWave = MinionSpawner.Instance.SpawnMinions (levelConfig.WaveConfigs[currentRoomNumber - 1], currentSubwave, difficulty);
		enemiesToKill = levelConfig.WaveConfigs[currentRoomNumber - 1].EnemyConfigs.Count;

		loadDuration = Time.time - timeToGenerateLevels;

		StartLevelPlaying();

		GC.Collect();
	}

	/// <summary>
	/// Advances the taunt; one step past the last line destroys the scene and resumes time.
	/// </summary>
	public void HandleNextTauntSceneText() {
		tauntTextCounter++;

		if (tauntTextCounter == TauntSceneUtil.Instance.Texts.Count) {
			Destroy(tauntSceneGO);
			tauntSceneGO = null;
			Time.timeScale = 1;
		} else {
			handleTauntSceneText();
		}
	}

	/// <summary>
	/// First config in the boss config flagged IsBoss, or null if there is none.
	/// </summary>
	private EnemyConfig GetBossConfig() {
		for(int i = 0; i < this.levelConfig.BossConfig.EnemyConfigs.Count; i++){
			if(this.levelConfig.BossConfig.EnemyConfigs[i].IsBoss){
				return this.levelConfig.BossConfig.EnemyConfigs[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Shows the total score padded to eight digits, so 15600 appears as 00015600.
	/// </summary>
	public void RefreshHighScoreTxt() {
		this.highScoreTxt.text = GetTotalScore().ToString("D8");
	}

	/*
	 * Spawns the next subwave of minions after a delay of one second.
	 */
	private IEnumerator delayedWaveSpawner() {
		yield return new WaitForSeconds(1);
		enemiesToKill4NextWave = MinionSpawner.Instance.SpawnMinions (levelConfig.WaveConfigs[currentRoomNumber - 1], currentSubwave, difficulty);
	}

	/// <summary>
	/// Only enemies whose count4Subwave equals currentSubwave + 1 count down the subwave counter.
	/// In subwave 1, if SpawnMinions returned 3, the third such kill raises currentSubwave to 2 and
	/// spawns it a second later.
	/// </summary>
	public void EnemyGotKilled(EnemyController enemy, bool addToList) {

		if (enemy.enemyConfig.count4Subwave == currentSubwave + 1) {
			enemiesToKill4NextWave--;
			if (enemiesToKill4NextWave == 0) {
				currentSubwave++ ;
				StartCoroutine (delayedWaveSpawner());
			}
		}

		// EnemiesKilled is per room; TotalEnemiesKilled runs for the whole session.
		EnemiesKilled++;
		TotalEnemiesKilled++;
		HeroController.Instance.EnemyGotKilled (enemy);

		if (enemy.IsBoss) {
			this.LogBossKillWithFlurry(enemy.enemyConfig.name);
			BossesKilled++;
		} else {
			MinionsKilled++;
		}

		CurrentCombo++;

		if (CurrentCombo > LongestCombo) {
			LongestCombo = CurrentCombo;
		}

		comboLabelTxt.enabled = true;
		comboTxt.enabled = true;
		comboTxt.text = CurrentCombo + "X";

		if (enemy.IsBoss) {
			StartCoroutine(this.HandleBossKillAchievement(enemy.enemyConfig.name));
			// Every sixth level holds a final boss; on level 12 this reports 2 final-boss kills.
			if(this.currentLevelNumber % 6 == 0){
				Debug.Log("GameController -> EnemyGotKilled: CurrentLevelNumber " + this.currentLevelNumber + ", FinalBoss Kills: " + Mathf.FloorToInt(this.currentLevelNumber / 6.0f));
				StartCoroutine(this.HandleItemFinalBossAchievement(Mathf.FloorToInt(this.currentLevelNumber / 6.0f)));
			}

			// One specific boss name also triggers its own kill achievement.
			if (enemy.enemyConfig.name == "BossJonas") {
				StartCoroutine (this.HandleKilledPridalix ());
			}
		}

		// The enemy leaves AliveEnemies; only with addToList is it kept for recycling in
		// ClearDeadEnemies.
		AliveEnemies.Remove (enemy);

		if (addToList) {
			DeadEnemies.Add (enemy);
		}

		// The room clears on the kill that makes EnemiesKilled equal enemiesToKill. After a boss
		// the music returns to room tracks and IsPostBossPhase is set, and the next room starts a
		// second later.
		if (EnemiesKilled == enemiesToKill) {
			if (isBossFight) {
				this.bgMusicHandler.SwitchToRoomTracks();
				IsPostBossPhase = true;
			}
			Invoke("HandleNextRoom", 1.0f);
		}

		// Every 100th total kill shows a RAMPAGE text, unless one is already on screen.
		if (TotalEnemiesKilled % pointsPerMinion == 0) {
			this.DisplayActionText("RAMPAGE" + System.Environment.NewLine + " " + TotalEnemiesKilled + " KILLS");
		}

		this.RefreshHighScoreTxt();

	}

	private void LogBossKillWithFlurry(string bossName) {
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Boss Name", bossName);
	}

	private void LogHeroDeathWithFlurry() {
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		EnemyConfig bossConfig = this.GetBossConfig();

		if (bossConfig != null) {
			parameters.Add("Boss Name", bossConfig.name);
		}

		parameters.Add ("Difficulty", difficulty.ToString());
	}

	/// <summary>
	/// Non-manual logins report total kills every 15 s of scaled time, so reports stall while
	/// paused; for manual logins the coroutine ends at once.
	/// </summary>
	private IEnumerator HandleEnemyKillsAchievement() {
		if(ApplicationModel.UserInfo.Mode != UserInfo.LoginMode.Manual){
			while (true) {
				yield return new WaitForSeconds(15);
				AchievementsService.Instance.ReportKills (MinionsKilled + BossesKilled);
			}
		}
	}

	/// <summary>
	/// Same pattern for the longest combo, every 10 s of scaled time.
	/// </summary>
	private IEnumerator HandleEnemyKillStreakAchievement() {
		if(ApplicationModel.UserInfo.Mode != UserInfo.LoginMode.Manual){
			while (true) {
				yield return new WaitForSeconds(10);
				AchievementsService.Instance.ReportKillStreak (LongestCombo);
			}
		}
	}

	private IEnumerator HandleKilledPridalix() {
		yield return null;
		if(ApplicationModel.UserInfo.Mode != UserInfo.LoginMode.Manual){
			AchievementsService.Instance.ReportBloodironyKill ();
		}
	}

	private IEnumerator HandleSawPridalix() {
		yield return null;
		if(ApplicationModel.UserInfo.Mode != UserInfo.LoginMode.Manual){
			AchievementsService.Instance.ReportSawBloodirony ();
		}
	}

	/// <summary>
	/// Like the other one-shot achievement coroutines, waits a frame and reports only for
	/// non-manual logins.
	/// </summary>
	public IEnumerator HandleCardFoundAchievement(string cardID) {
		yield return null;
		if(ApplicationModel.UserInfo.Mode != UserInfo.LoginMode.Manual){
			AchievementsService.Instance.ReportCardFound (cardID);
		}
	}

	public IEnumerator HandleItemPickUpAchievement(string itemID) {
		yield return null;
		if(ApplicationModel.UserInfo.Mode != UserInfo.LoginMode.Manual){
			AchievementsService.Instance.ReportItemPickUp (itemID);
		}
	}

	public IEnumerator HandleItemFinalBossAchievement(int kills) {
		yield return null;
		if(ApplicationModel.UserInfo.Mode != UserInfo.LoginMode.Manual){
			AchievementsService.Instance.ReportFinalBossKills(kills, ApplicationModel.CurrentGameMode);
		}
	}

	public IEnumerator HandleBossKillAchievement(string bossID) {
		yield return null;
		if(ApplicationModel.UserInfo.Mode != UserInfo.LoginMode.Manual){
			AchievementsService.Instance.ReportBossKill (bossID);
		}
	}

	/// <summary>
	/// Ignored while a previous action text is still showing.
	/// </summary>
	public void DisplayActionText(string text) {
		if (!rampageContainer.activeSelf) {
			rampageText.text = text;
			this.rampageContainer.SetActive(true);
		}
	}

	/// <summary>
	/// Switches to DeathScene and game-over music.
	/// </summary>
	public void HeroGotKilled() {
		this.LogHeroDeathWithFlurry();

		this.CurrentGamePhase = GamePhase.DeathScene;
		this.bgMusicHandler.SwitchToGameOver();
	}

	public void HeroResurrects() {
		this.bgMusicHandler.SwitchToResurrect();
	}

	public void HeroResurrected() {
		this.bgMusicHandler.SwitchBackFromResurrect();
	}

	/// <summary>
	/// Invoked by name a second after a room is cleared.
	/// </summary>
	private void HandleNextRoom() {
		this.currentRoomNumber++;

		this.StartNextWave(false);
	}

	private void ResetRoomAttributes() {
		EnemiesKilled = 0;
	}

	/// <summary>
	/// Dev helper that spawns at the origin whatever the item-id field names. Exact codes give a
	/// shot modifier, heart, half heart, heart container or shield. Otherwise the first letter
	/// picks an active item, a card (id after the c) or a passive item, and unmatched text spawns
	/// nothing.
	/// </summary>
	public void SpawnItem() {
		string itemId = itemIdInput.text;

		if(itemId == "shotModifier"){
			GameObject shotModifier = ItemFactory.Instance.BuildShotModifier (HeroController.Instance.HeroShoot.ShootLevel);
			shotModifier.transform.position = Vector3.zero;
			shotModifier.transform.rotation = Quaternion.identity;
		}else if(itemId == "h"){
			GameObject heart = ItemFactory.Instance.GetHeart ();
			heart.transform.position = Vector3.zero;
			heart.transform.rotation = Quaternion.identity;
		}else if(itemId == "hh"){
			GameObject heart = ItemFactory.Instance.GetHalfHeart ();
			heart.transform.position = Vector3.zero;
			heart.transform.rotation = Quaternion.identity;
		}else if (itemId == "hc") {
			GameObject heart = ItemFactory.Instance.GetHeartContainer ();
			heart.transform.position = Vector3.zero;
			heart.transform.rotation = Quaternion.identity;
		} else if (itemId == "s") {
			GameObject shield = ItemFactory.Instance.GetShield ();
			shield.transform.position = Vector3.zero;
			shield.transform.rotation = Quaternion.identity;
		} else if (itemId.StartsWith ("a")) {
			GameObject item = ItemFactory.Instance.GetActiveItem (itemId);
			if (item != null) {
				item.transform.position = Vector3.zero;
				item.transform.rotation = Quaternion.identity;
			}
		} else if (itemId.StartsWith ("c")) {
			GameObject card = CardsService.Instance.GetDroppableCard (itemId.Substring(1));
			if (card != null) {
				card.transform.position = Vector3.zero;
				card.transform.rotation = Quaternion.identity;
			}
		} else if (itemId.StartsWith ("p")) {
			GameObject item = ItemFactory.Instance.GetPassiveItem (itemId);
			if (item != null) {
				item.transform.position = Vector3.zero;
				item.transform.rotation = Quaternion.identity;
			}
		}
	}

	void Update () {
		// Menu or Escape pauses only during Playing.
		if (InputManager.ActiveDevice.MenuWasPressed || Input.GetKeyDown(KeyCode.Escape)) {
			if (this.CurrentGamePhase == GamePhase.Playing) {
				StartPrePausePhase();
			}
		}

		// Forces a garbage collection every 20th frame.
		if (Time.frameCount % 20 == 0) {
			GC.Collect();
		}

        //calc rect for background camera
        float screenRatio = (float) Screen.width / (float)Screen.height;
        // Recomputed every frame so a resolution or window change keeps the viewport centred.
        float kRectX = masterRatio / screenRatio * 0.38263761336655f;
        float kRectXOffset = (1 - kRectX) / 2f;
        Camera.main.rect = new Rect(kRectXOffset, 0f, kRectX, 1f);

        // Hides the cursor while the left button is held during active play, and shows it again
        // once the button is released.
        if ((CurrentGamePhase == GamePhase.Playing ||
            Instance.CurrentGamePhase == GamePhase.PreTauntScene ||
            Instance.CurrentGamePhase == GamePhase.PostTauntScene) &&
            !HeroController.Instance.heroHealth.IsDead && Input.GetMouseButton(0) && Cursor.visible) {
            Cursor.visible = false;
        } else if (!Input.GetMouseButton(0) && !Cursor.visible) {
            Cursor.visible = true;
        }

        // The pause button is shown only while IsPauseBtnShowable holds.
        pauseBtn.gameObject.SetActive(this.IsPauseBtnShowable());
	}

	/// <summary>
	/// Screen shake is applied after every Update has run this frame.
	/// </summary>
	void LateUpdate() {
		ScreenShake.Refresh();
	}

    /// <summary>
    /// The parameter is true when focus is gained. Losing focus mid-play cancels both pause ramps
    /// and jumps straight to the paused state. The exposed MasterVolume mixer value is set to 0
    /// with focus and to -80 without.
    /// </summary>
    private void OnApplicationFocus(bool pauseStatus) {
        Debug.Log("GameController -> OnApplicationFocus( focusState: " + pauseStatus +
                ", CurrentGamePhase: " + CurrentGamePhase +
                ", isPostPausePhase: " + isPostPausePhase + ")");

        if (!pauseStatus) {
            if (!HeroController.Instance.HeroHealth.IsDead && CurrentGamePhase == GamePhase.Playing) {
                iTween.StopByName(gameObject, "prePause");
                iTween.StopByName(gameObject, "postPause");
                this.OnPrePauseComplete();
                StartCoroutine(SaveTimeScaleSet());
            }
        }

        if (pauseStatus) {
            masterMixerGroup.audioMixer.SetFloat("MasterVolume", 0);
        }
        else {
            masterMixerGroup.audioMixer.SetFloat("MasterVolume", -80);
        }
    }

    /// <summary>
    /// If time is still running, waits until the end of the frame before freezing it.
    /// </summary>
    private IEnumerator SaveTimeScaleSet() {
        if (Time.timeScale != 0) {
            Debug.Log("Will savely set TimeScale");
            yield return new WaitForEndOfFrame();
            Time.timeScale = 0;
        } else {
            Debug.Log("Won't savely set TimeScale");
            yield return null;
        }
    }
		

	/// <summary>
	/// Ramps timeScale from 1 to 0 over 0.1 s. ignoretimescale keeps the tween running while time
	/// itself slows, and any resume ramp is stopped first so the two do not fight.
	/// OnApplicationFocus can cancel the ramp by its name.
	/// </summary>
	private void StartPrePausePhase() {
		this.pauseBtn.gameObject.SetActive(false);
		isPrePausePhase = true;
		iTween.StopByName("postPause");
		iTween.ValueTo(gameObject, iTween.Hash("name", "prePause", "time", 0.1f, "from", 1.0f, "to", 0.0f, "onupdate", "TimeScaleUpdate", "oncomplete", "OnPrePauseComplete", "ignoretimescale", true, "easetype", iTween.EaseType.linear));
	}

	/// <summary>
	/// Receives each value of both the pause and the resume ramp.
	/// </summary>
	private void TimeScaleUpdate(float value) {
		Time.timeScale = value;
	}

	/// <summary>
	/// End of the pause ramp, also called directly on focus loss: sets Pause, freezes time, stops
	/// the shake and opens the pause scene.
	/// </summary>
	private void OnPrePauseComplete() {
		CurrentGamePhase = GamePhase.Pause;
		Time.timeScale = 0;
		isPrePausePhase = false;
		isPostPausePhase = false;
		pauseSceneController.PrepareOpen();
		pauseOverlay.SetActive(true);
		ScreenShake.Stop();
		pauseSceneController.Open();
	}

	/// <summary>
	/// Stops any earlier resume ramp, then ramps time from 0 back to 1 over a full second. It also
	/// clears hero movement and its double-tap timer.
	/// </summary>
	private void StartPostPausePhase() {
		iTween.StopByName("postPause");
		HeroController.Instance.ResetMovement();
		iTween.ValueTo(gameObject, iTween.Hash("name", "postPause", "time", 1.0f, "from", 0.0f, "to", 1.0f, "onupdate", "TimeScaleUpdate", "oncomplete", "OnPostPauseComplete", "ignoretimescale", true, "easetype", iTween.EaseType.linear));
		HeroController.Instance.DoubleTapTimeD = 0;
		pauseSceneController.Close();
	}

	private void OnPostPauseComplete() {
		Time.timeScale = 1.0f;
		isPostPausePhase = false;
	}

	/// <summary>
	/// Ignored when the hero is dead or a room is moving.
	/// </summary>
	public void OnPauseBtnClicked() {
		Debug.Log ("PauseBtn clicked");
		if (!HeroController.Instance.HeroHealth.IsDead && !IsRoomMoving) {
			StartPrePausePhase ();
		}
	}

	/// <summary>
	/// Normal runs save a local score; other modes submit the daily-run score.
	/// </summary>
	public void ExitBtnClicked() {
		if (ApplicationModel.CurrentGameMode == GameMode.Normal) {
			StartCoroutine(this.QuitNormalRun());
		} else {
			this.QuitDailyRun();
		}
	}

	/// <summary>
	/// Hidden during the pause ramp, outside Playing and after the hero dies.
	/// </summary>
	private bool IsPauseBtnShowable(){
		return CurrentGamePhase == GamePhase.Playing && !isPrePausePhase && !HeroController.Instance.HeroHealth.IsDead;
	}

	/// <summary>
	/// The phase returns to Playing at once while timeScale is still ramping up.
	/// </summary>
	public void ResumeBtnClicked() {
		StartPostPausePhase();
		pauseOverlay.SetActive(false);
		CurrentGamePhase = GamePhase.Playing;
		isPrePausePhase = false;
		isPostPausePhase = true;
		currentInactiveTime = 0;
		HeroController.Instance.ResetMovement();
		this.pauseBtn.gameObject.SetActive(true);
	}

	/// <summary>
	/// Submits the score and loads scene 0 without waiting for the result; the callback shows an
	/// error dialog only when submission failed.
	/// </summary>
	private void QuitDailyRun() {
		HighScoreService.Instance.AddScore(ApplicationModel.UserInfo.UserID, this.GetTotalScore(), new Action<bool>(this.QuitDailyRunCallback));
		Application.LoadLevelAsync(0);
	}

	public void QuitDailyRunCallback(bool success) {
		if(!success){
			DialogManager.Instance.ShowSubmitDialog(I18N.Instance.Get("error.title"), I18N.Instance.Get("error.no_inet_connection"), resultResult => {});
		}
	}

	/// <summary>
	/// IsScoreSubmitted stops a repeated exit from saving the local score twice.
	/// </summary>
	private IEnumerator QuitNormalRun() {
		if (!this.IsScoreSubmitted) {
			this.IsScoreSubmitted = true;
			HighScoreService.Instance.AddLocalScore(this.GetTotalScore());
		}
		Application.LoadLevelAsync (0);
		yield return null;
	}

	/// <summary>
	/// Defaults copied into MaxCorpses and CorpseStayRate in Awake.
	/// </summary>
	public static int DEFAULT_MAX_CORPSES = 20;
	public static float DEFAULT_CORPSE_STAY_RATE = 0.2f;
	public int MaxCorpses { get; set; }
	public float CorpseStayRate { get; set; }


	/// <summary>
	/// True once the background's top edge is below the screen bottom. With MaximumScreen.y at 5
	/// and a height of 4, y = -7.5 puts the top at -5.5, which counts as out.
	/// </summary>
	private bool IsBgOutOfScreen(Transform bg, Renderer bgRenderer) {
		Vector3 bgPosition = bg.position;
		if (bgPosition.y + bgRenderer.bounds.size.y / 2.0f < -MaximumScreen.y) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Linear search by prefab name; null if none matches.
	/// </summary>
	public GameObject GetEnemyPrefabByName(string name) {
		for(var i = 0; i < enemyPrefabs.Length; i++) {
			if(enemyPrefabs[i].name == name){
				return enemyPrefabs[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Sizes the bubble from a rough estimate: 30 characters per line, each 9 by 15 units, plus 30
	/// padding. 45 characters make 2 lines, 300 wide and 60 high; 10 characters make 1 line, 120
	/// wide and 45 high. Width is capped at two thirds of the container. Ignored while the
	/// container is active, and a duration of 0 or less keeps it up until HideUnicornBubble() is
	/// called.
	/// </summary>
	public void DisplayUnicornBubble(string text, float duration) {
		if(!unicornBubbleContainer.activeSelf) {

			this.unicornBubbleContainer.SetActive(true);
			this.unicornBubbleAnim.SetTrigger("show");
			
			var maxWidth = unicornBubbleContainer.GetComponent<RectTransform>().rect.size.x * 0.66f;
			var paddingTotalHorizontal = 30.0f;
			var paddingTotalVertical = 30.0f;
			var approxCharWidth = 9.0f;
			var approxCharHeight = 15.0f;
			var maxEstimatedCharsPerLine = 30;
			var linesCount = Mathf.CeilToInt((float)text.Length / (float)maxEstimatedCharsPerLine);
			var estimatedBubbleWidth = 0.0f;
			if(linesCount > 1) {
				estimatedBubbleWidth = approxCharWidth * maxEstimatedCharsPerLine + paddingTotalVertical;
			}else {
				estimatedBubbleWidth = approxCharWidth * text.Length + paddingTotalVertical;
			}
			if(estimatedBubbleWidth > maxWidth) {
				estimatedBubbleWidth = maxWidth;
			}
			var estimatedBubbleHeight = linesCount * approxCharHeight + paddingTotalHorizontal;
			
			this.unicornBubbleTxt.text = text;
			this.unicornBubble.GetComponent<RectTransform>().sizeDelta = new Vector2(estimatedBubbleWidth, estimatedBubbleHeight);
			if(duration > 0.0f) {
				StartCoroutine(HideUnicornBubble(duration));
			}
		}
	}

	/// <summary>
	/// Triggers the hide animation after duration seconds of scaled time.
	/// </summary>
	private IEnumerator HideUnicornBubble(float duration) {
		yield return new WaitForSeconds(duration);
		this.unicornBubbleAnim.SetTrigger("hide");
	}

	/// <summary>
	/// Triggers the hide animation only if the bubble container is active.
	/// </summary>
	public void HideUnicornBubble() {
		if(this.unicornBubbleContainer.activeSelf) {
			this.unicornBubbleAnim.SetTrigger("hide");
		}
	}

    /// <summary>
    /// Starts the scripted ending: music switch, FinalBossOutro phase, invulnerable hero and any
    /// running timed item stopped. Hero and boss then move to fixed spots over 0.5 s while the
    /// conversation coroutine plays.
    /// </summary>
    public void StartFinalBossOutro(EnemyController enemy) {
        bgMusicHandler.SwitchToAfterChuckFight();
        CurrentGamePhase = GamePhase.FinalBossOutro;
        HeroController.Instance.IsIndestructable = true;
        if (HeroController.Instance.LootedActiveItem != null && HeroController.Instance.LootedActiveItem is TimedItem) {
            ((TimedItem) HeroController.Instance.LootedActiveItem).StopItem();
        }

        iTween.MoveTo (HeroController.Instance.gameObject, iTween.Hash ("time", 0.5f, "position", new Vector3 (0.5f, -1.0f, 0), "easetype", iTween.EaseType.linear));
        iTween.MoveTo(enemy.gameObject, iTween.Hash("time", 0.5f, "position", new Vector3(-0.5f, 0.5f, 0f), "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject, "oncomplete", "CharactersMoveComplete"));
        StartCoroutine(this.HandleFinalBossOutroConversation(enemy));
    }

	/// <summary>
	/// Fixed timeline of speech bubbles and typed unicorn lines. The phase returns to Playing only
	/// at the end, before EnemyGotKilled, so the boss kill counts and the room advance run as
	/// usual. addToList is false because the enemy is recycled right here.
	/// </summary>
	private IEnumerator HandleFinalBossOutroConversation(EnemyController enemy) {
        yield return new WaitForSeconds(1.5f);
        enemy.ShowSpeechBubble(I18N.Instance.Get ("game_finished_alien.1"));
		yield return new WaitForSeconds(3.5f);
		enemy.HideSpeechBubble();
		enemy.EnemyAnimator.SetDie();
		enemy.shadowGO.SetActive(false);
        yield return new WaitForSeconds(1.0f);

        var lightbeamOverlayGO = Instantiate(lightbeamOverlayPrefab);
        yield return new WaitForSeconds(0.3f);

        unicornBubbleContainer.SetActive(true);
		unicornBubbleAnim.SetTrigger("show");
        yield return StartCoroutine(this.EnterText(I18N.Instance.Get ("game_finished_unicorn.1"), unicornBubbleTxt));

        yield return new WaitForSeconds (2.0f);
        yield return StartCoroutine(this.EnterText(I18N.Instance.Get ("game_finished_unicorn.2"), unicornBubbleTxt));

		yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(this.EnterText(I18N.Instance.Get ("game_finished_unicorn.3"), unicornBubbleTxt));

		yield return new WaitForSeconds(2.0f);
        yield return StartCoroutine(this.EnterText(I18N.Instance.Get ("game_finished_unicorn.4"), unicornBubbleTxt));

        yield return new WaitForSeconds(0.2f);
		HeroController.Instance.ShowSpeechBubble(I18N.Instance.Get ("game_finished_tscherno.1"), 0f, 0f, false);

		
		yield return new WaitForSeconds(2.2f);
		HeroController.Instance.HideSpeechBubble();
		
		yield return new WaitForSeconds(0.3f);
        yield return StartCoroutine(this.EnterText(I18N.Instance.Get ("game_finished_unicorn.5"), unicornBubbleTxt));

		yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(this.EnterText(I18N.Instance.Get ("game_finished_unicorn.6"), unicornBubbleTxt));

		yield return new WaitForSeconds(0.2f);
		HeroController.Instance.ShowSpeechBubble(I18N.Instance.Get ("game_finished_tscherno.2"), 0f, 0f, false);
		 
		yield return new WaitForSeconds(1.8f);
		HeroController.Instance.HideSpeechBubble();

		unicornBubbleAnim.SetTrigger("hide");
        yield return new WaitForSeconds(2.0f);


        CurrentGamePhase = GamePhase.Playing;
        EnemyGotKilled (enemy, false);
        enemy.Recycle();
        HeroController.Instance.IsIndestructable = false;
        unicornBubbleContainer.SetActive(false);
        yield return new WaitForSeconds(2.0f);
        Destroy(lightbeamOverlayGO);
        bgMusicHandler.SwitchToNextLevelAfterChuckFight();
    }

	/// <summary>
	/// Types text one character per 0.04 s of scaled time, so 50 characters take 2 s.
	/// </summary>
	private IEnumerator EnterText(string text, Text field) {
		field.text = string.Empty;
		for(int i = 0; i < text.Length; i++) {
			field.text += text[i];
			yield return new WaitForSeconds(0.04f);
		}
	}

	/// <summary>
	/// Sets the main camera's orthographic size; the viewport checks follow it, MaximumScreen does
	/// not.
	/// </summary>
	public void OnCameraZoom(float value) {
		Camera.main.orthographicSize = value;
	}

	/// <summary>
	/// Uses the MaximumScreen values taken in Start; IsOutOfViewport asks the camera on each call,
	/// so it follows zoom and movement.
	/// </summary>
	public static bool IsOutOfScreen(Vector3 position) {
		if(IsLeftOutOfScreen(position) || IsRightOutOfScreen(position) || IsTopOutOfScreen(position) || IsBottomOutOfScreen(position)) {
			return true;
		}
		return false;
	}

	public static bool IsOutOfViewport(Vector3 position) {
		if(IsLeftOutOfViewport(position) || IsRightOutOfViewport(position) || IsTopOutOfViewport(position) || IsBottomOutOfViewport(position)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when Unity reports at least one joystick name.
	/// </summary>
	public bool IsGamePadConnected(){
		return Input.GetJoystickNames() != null && Input.GetJoystickNames().Length > 0;
	}

	/// <summary>
	/// True only when both stick axes and both D-pad axes read exactly 0.
	/// </summary>
	public bool IsGamePadInDeadZone() {
        InputDevice device = InputManager.ActiveDevice;
		return device.LeftStickX == 0.0f && device.LeftStickY == 0.0f && device.DPad.X == 0.0f && device.DPad.Y == 0.0f;
	}

	/// <summary>
	/// Fire is the right trigger, the left mouse button or Action3.
	/// </summary>
	public bool IsFirePressed() {
        return InputManager.ActiveDevice.RightTrigger.IsPressed || Input.GetMouseButton(0) || InputManager.ActiveDevice.Action3;
	}

	public static bool IsLeftOutOfScreen(Vector3 position) {
		return position.x < -MaximumScreen.x;
	}

	public static bool IsRightOutOfScreen(Vector3 position) {
		return position.x > MaximumScreen.x;
	}

	public static bool IsTopOutOfScreen(Vector3 position) {
		return position.y > MaximumScreen.y;
	}

	public static bool IsBottomOutOfScreen(Vector3 position) {
		return position.y < -MaximumScreen.y;
	}

	/// <summary>
	/// Viewport corners are converted to world space on each call.
	/// </summary>
	public static bool IsLeftOutOfViewport(Vector3 position) {
		return position.x < Camera.main.ViewportToWorldPoint(new Vector2(0, 0)).x;
	}

	public static bool IsRightOutOfViewport(Vector3 position) {
		return position.x > Camera.main.ViewportToWorldPoint(new Vector2(1, 0)).x;
	}

	public static bool IsTopOutOfViewport(Vector3 position) {
		return position.y > Camera.main.ViewportToWorldPoint(new Vector2(0, 1)).y;
	}

	public static bool IsBottomOutOfViewport(Vector3 position) {
		return position.y < Camera.main.ViewportToWorldPoint(new Vector2(0, 0)).y;
	}

	public static float GetMaximumWorldPointX() {
		return Camera.main.ViewportToWorldPoint(new Vector2(1, 0)).x;
	}

	public static float GetMaximumWorldPointY() {
		return Camera.main.ViewportToWorldPoint(new Vector2(0, 1)).y;
	}

	/// <summary>
	/// Sum of the weighted counters: 30 minions, 1 boss, 2 passives, 1 active and a longest combo
	/// of 12 give 3000 + 10000 + 1000 + 1000 + 600 = 15600.
	/// </summary>
	public int GetTotalScore() {
		return this.GetMinionsScore() + this.GetBossScore() + this.GetPassiveScore() + this.GetActiveScore() + this.GetBonusScore();
	}

	public int GetMinionsScore() {
		return this.MinionsKilled * GameController.pointsPerMinion;
	}

	public int GetBossScore() {
		return this.BossesKilled * GameController.pointsPerBoss;
	}

	public int GetPassiveScore() {
		return this.PassiveCollected * GameController.pointsPerPassive;
	}

	public int GetActiveScore() {
		return this.ActiveCollected * GameController.pointsPerActive;
	}

	public int GetBonusScore() {
		return this.LongestCombo * GameController.bonusMultiplier;	
	}

    /// <summary>
    /// Removes the observer registration made in Awake.
    /// </summary>
    private void OnDestroy() {
        Debug.Log("GameController -> OnDestroy");
        SteamManager.Instance.RemoveObserver(this);
    }
}
