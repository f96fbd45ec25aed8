/*
 * Runs the main menu scene. The first Awake of a session loads user prefs and settings,
 * initializes configs and starts a login coroutine; its callbacks hide the splash, initialize the
 * achievement and card services and set up the daily-run button, while later loads run a health
 * check instead. Sub-screens slide in by tweening the home panel and the target panel one
 * panel-size apart with iTween, and each tween's complete handler switches containers and the
 * per-screen active flags. Update reads those flags to send Escape or the gamepad back button to
 * the matching hide method, unless the splash, Busy or the Steam overlay blocks it. The highscore
 * table loads page by page as its scrollbar nears the bottom, and settings apply volume and
 * language live, then save or restore them on apply or cancel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.Audio;
using Boomlagoon.JSON;
using Boomlagoon.Util;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using InControl;
using System.Diagnostics;

/// <summary>
/// The OverlayObserver methods below are called through SteamManager, to which Awake adds this
/// instance and from which OnDestroy removes it again.
/// </summary>
public class MenuScreenController : SceneController, OverlayObserver
{
    /// <summary>
    /// Must point at the open card's details before HideCardDetails runs, which selects its
    /// Parent's button and then hides it.
    /// </summary>
    public CardDetailsController CurrentCardDetails { get; set; }

    [Header("Splashscreen")]
    public Animator splashAnimator;

    [Header("Home")]
    public IconButton startGameBtn;
    public TextI18N startGameBtnTxt;
    public IconButton highScoreBtn;
    public Text highScoreBtnTxt;
    public IconButton showAchievementsBtn;
    public IconButton showCardsBtn;
    public RectTransform unicornSpeechBubble;
    public Text unicornSpeechBubbleTxt;
    public RectTransform sliderContainer;
    public GameObject logoContainer;
    public Button highscoreButton;
    public Button cardsButton;
    public Button startGameButton;
    public Button startDailyButton;
    public IconButton achievementsButton;
    public Button settingsButton;
    public Button creditsButton;
    public Button exitButton;

    /// <summary>
    /// Ordered left to right for arrow and wheel navigation; currentBtnIdx indexes into it, and
    /// HomeBtnSelected keeps that index matched to whichever button gets selected, including by
    /// mouse.
    /// </summary>
    public Button[] homeBtns;

    private int currentBtnIdx = 0;

    [Header("Start Game")]
    public TextI18N startGameHeaderTxt;
    public IconButton startNormalGameBtn;
    public TextI18N startNormalGameBtnTxt;
    public IconButton startDailyGameBtn;
    public TextI18N startDailyGameBtnTxt;
    public TextI18N startNormalGameDescTxt;
    public TextI18N startDailyGameDescTxt;
    public Animator startDailyGameBtnAnim;
    public Sprite startDailyGameBtnDoneSprite;
    public Image startDailyGameBtnImage;

    [Header("Highscore Game")]
    public TextI18N highscoreHeaderTxt;
    public TextI18N globalBtnTxt;
    public TextI18N dailyBtnTxt;
    public TextI18N localBtnTxt;

    [Header("Settings")]
    public List<LanguageEntry> languageList = new List<LanguageEntry>(new LanguageEntry[]{
                                                                      new LanguageEntry("en", "English"),
                                                                      new LanguageEntry("de", "Deutsch"),
                                                                      new LanguageEntry("cn", "Chinese"),
                                                                      new LanguageEntry("jp", "Japanese"),
                                                                      new LanguageEntry("ko", "Korean"),
                                                                      new LanguageEntry("fr", "français"),
                                                                      new LanguageEntry("es", "español"),
                                                                      new LanguageEntry("it", "italiano"),
                                                                      new LanguageEntry("ru", "русский"),
                                                                      new LanguageEntry("pt", "português")});

    /// <summary>
    /// Index into languageList: SelectLanguage sets it from the saved language ID, and the next and
    /// previous buttons move it with wrap-around at both ends.
    /// </summary>
    private int currentLanguageIndex = 0;
    /// <summary>
    /// Index into resolutionList, moved by the resolution arrows without wrap-around and realigned
    /// with the real screen size when settings open or are cancelled.
    /// </summary>
    private int currentResolutionIndex = 0;
    public TextI18N settingsHeaderTxt;
    public TextI18N settingsVolumeTxt;
    public TextI18N settingsMusicTxt;
    public TextI18N settingsSFXTxt;
    public TextI18N settingsLanguageTxt;
    public AudioMixerGroup masterMixerGroup;
    public AudioMixerGroup musicMixerGroup;
    public AudioMixerGroup sfxMixerGroup;
    public TextI18N settingsGooglePlaySignInOutTxt;

    [Header("Credits")]
    public TextI18N creditsHeaderTxt;
    public TextI18N creditsBtnTxt;
    public Text namesTxt;
    public ScrollbarGamePad creditsScrollbar;

    [Header("Container")]
    public GameObject homeContainer;
    public GameObject highscoreContainer;
    public GameObject startGameContainer;
    public GameObject cardsContainer;
    public GameObject settingsContainer;
    public GameObject creditsContainer;
    public GameObject nameChangeContainer;
    public GameObject levelLoadingContainer;
    public GameObject generalActivityIndicator;

    [Header("Moving Panels")]
    public RectTransform homePanel;
    public RectTransform highscorePanel;
    public RectTransform startGamePanel;
    public RectTransform cardsPanel;
    public RectTransform settingsPanel;
    public RectTransform creditsPanel;

    [Header("Name Change")]
    public bool deleteUserName = false;
    public InputField nameInput;
    public GameObject nameChangeActivity;

    [Header("HighScore")]
    public GameObject highScoreRowPrefab;
    public GameObject highScoreTableContainer;
    public GameObject highScoreActivity;
    public ScrollRect highScoreScrollRect;
    /// <summary>
    /// When ticked, Awake deletes the local cards file through CardsService on every load of the
    /// scene.
    /// </summary>
    public bool deleteCardsFile = false;
    public GameObject friendsOptions;
    public Text friendsOptionsTxt;
    /// <summary>
    /// Cycled by the friends option arrows; HighScoreBtnClicked starts each visit at index 1, so
    /// friendsMode begins as "all".
    /// </summary>
    public List<string> friendsOptionsList = new List<string>(new string[]{"friends", "all"});
    public RectTransform highScoreTableWrapper;
    public RectTransform highscoreSlidingHeader;
    /// <summary>
    /// Bumper navigation selects highscoreHeaders[currentHighscoreHeaderIdx], and
    /// HandleHighScoreChange sets 0 for local, 1 for global and 2 for daily, so the two agree only
    /// when the array lists the headers in that order.
    /// </summary>
    private int currentHighscoreHeaderIdx;
    public TextI18N[] highscoreHeaders;
    public ScrollbarGamePad highScoreScrollBar;

    [Header("Cards")]
    public RectTransform cardsRelativeDimensions;
    public GameObject cardsTable;
    public GameObject cardsActivityIndicator;
    public Transform cardDetailsPanel;
    public Image cardDetailsPanelImage;
    public TextI18N cardsHeaterTxt;

    [Header("Prefabs")]
    public GameObject cardPrefab;
    public GameObject unknownCardPrefab;

    [Header("DevInput")]
    public InputField room;
    public Toggle generateRandomLoot;
    public Toggle isTestBoss;
    public InputField difficulty;
    public Toggle generateMoreRandomLoot;

    [Header("Settings")]
    public Slider musicVolumeSlider;
    public Slider sfxVolumeSlider;
    public Text languageTxt;
    public Text resolutionTxt;
    public TextI18N resolutionHeaderTxt;
    public TextI18N fullScreenTxt;
    public Toggle fullScreenToggle;
    public TextI18N applyBtnTxt;
    public TextI18N resetBtnTxt;

    private bool changeLanguage = false;
    private bool changeResolution = false;

    /// <summary>
    /// Filled once in Awake as "widthxheight" strings, for example "1920x1080"; the settings code
    /// splits them on 'x' to get the numbers back.
    /// </summary>
    private List<string> resolutionList = new List<string>();
    private string friendsMode = "all";
    private int currenthighScoreTopOptionIndex = 0;

    /// <summary>
    /// Set true by the successful login, register and switch callbacks, and false by the failed
    /// manual ones and by a social registration failure while offline.
    /// </summary>
    private bool isDailyRunAllowed;

    [Header("Controls")]
    public GameObject controlsOverlay;
    public Button controlsBtn;
    public TextI18N controlsBtnTxt;
    public TextI18N shootTxt;
    public TextI18N ultimateTxt;

    [Header("LoginController")]
    public LoginController loginController;

    [Header("LoadingOverlay")]
    public Text loadingDisclaimer;

    [Header("LandScape")]
    public GameObject landScapeContainer;
    public GameObject landScapeFront;
    public GameObject landScapeMid;
    public GameObject landScapeBack;
    public GameObject landsCapeStars;
    public GameObject ufoMover;

    [Header("Navigation")]
    public GameObject arrowsContainer;
    public EventSystem eventSystem;

    private static bool friendsAvailable;
    /// <summary>
    /// Static, so it keeps its value when this scene is loaded again; the first Awake does the
    /// one-time setup and login, and every later Awake takes the reopen path.
    /// </summary>
    public static bool isInitialized = false;

    /// <summary>
    /// Top inset, in pixels, of the score table wrapper: the larger value leaves room for the
    /// friends options row, and HighScoreBtnClicked applies the smaller one.
    /// </summary>
    float highScoreWrapperFriends = 120;
    float highScoreWrapperNoFriends = 85;

    /// <summary>
    /// Shared by every panel and landscape tween, so all layers move in step and finish after
    /// panelMoveTime seconds.
    /// </summary>
    private iTween.EaseType panelEaseType = iTween.EaseType.easeOutCirc;
    private float panelMoveTime = 0.5f;

    /// <summary>
    /// Unscaled time before which scrolling may not request another page;
    /// HighScoreScrollbarValueChanged pushes it 2 seconds ahead after each request.
    /// </summary>
    private float nextHighScorePage = 0f;
    /// <summary>
    /// One-based number of the next page to ask for; StartLoadHighScore increments it as soon as a
    /// request is sent, not when its answer arrives.
    /// </summary>
    private int page = 1;
    /// <summary>
    /// Rank printed on the next row; it runs on across pages so ranks stay continuous, and each
    /// table reset sets it back to 1.
    /// </summary>
    private int currentScoreRow = 1;
    /// <summary>
    /// "general", "daily" or "local"; local tables are read in one go from HighScoreService, so
    /// scroll paging is skipped for them.
    /// </summary>
    private string mode = "general";
    /// <summary>
    /// Cleared once a page comes back empty or the request fails, which ends paging for the current
    /// table until it is reloaded.
    /// </summary>
    private bool moreDataAvailable = true;

    /// <summary>
    /// Set when social registration fails while online; StartGameDaily then opens the name entry
    /// form instead of starting the run.
    /// </summary>
    private bool openManualUserOverlay = false;

    /// <summary>
    /// These flags record which screen owns back input. A screen's flag turns true in its slide-in
    /// complete handler and false as soon as it starts hiding, and homeActive works the same way.
    /// During a slide no flag is set, so back presses are ignored.
    /// </summary>
    private bool homeActive = false;
    private bool highScoreActive = false;
    private bool settingsActive = false;
    private bool startGameActive = false;
    private bool creditsActive = false;
    private bool cardsActive = false;

    private float maxScroll;

    /// <summary>
    /// Stopping navigation events keeps keyboard and gamepad from moving the menu selection
    /// underneath the Steam overlay; Update separately checks OverlayActive before acting on back
    /// input.
    /// </summary>
    void OverlayObserver.OverlayActivated()
    {
        UnityEngine.Debug.Log("MenuScreenController -> OverlayActivated");
        eventSystem.sendNavigationEvents = false;
    }

    void OverlayObserver.OverlayDeactivated()
    {
        UnityEngine.Debug.Log("MenuScreenController -> OverlayDeactivated");
        eventSystem.sendNavigationEvents = true;
    }

    /// <summary>
    /// Last non-null selection; Update reselects it when a mouse click on empty space clears the
    /// EventSystem selection, so keyboard and gamepad navigation keep a starting point.
    /// </summary>
    GameObject lastSelected;

    /// <summary>
    /// True while the controls overlay is open, a language change is running or the card details
    /// panel is shown; it blocks back input, card details and the controls button.
    /// </summary>
    private bool Busy { get; set; }

    private bool _splashScreenActive;
    /// <summary>
    /// Clearing the flag also enables the event system, so menu input only starts working once the
    /// splash is gone.
    /// </summary>
    public bool SplashScreenActive
    {
        get { return _splashScreenActive; }
        set
        {
            _splashScreenActive = value;
            if(!value)
            {
                eventSystem.enabled = true;
            }
        }
    }

    /// <summary>
    /// Holds the home panel rect's x and y, which are minus the pivot share of its width and
    /// height. With a centred pivot, a 1920x1080 panel gives (-960, -540), so panelSize*2 is minus
    /// one full panel and the Move methods shift by exactly one panel.
    /// </summary>
    Vector2 panelSize;
    /// <summary>
    /// The first row carrying the player's user ID is highlighted and remembered here for
    /// ScrollToUserPosition; both are reset when the general or daily table is reloaded.
    /// </summary>
    bool bestUserScoreFound = false;
    RectTransform bestUserScorePosition = null;

    /// <summary>
    /// True from the moment a page load starts until its callback finishes, so scroll events cannot
    /// queue a second request meanwhile.
    /// </summary>
    bool highScoreLoading;
    bool loading;

    void Awake()
    {
        UnityEngine.Debug.Log("MenuScreenController -> Awake");

        namesTxt.text = namesTxt.text.ToUpper();

        // Resets time to normal speed, since the splash delay, the speech bubble and the other
        // WaitForSeconds waits in this scene all run on scaled time.
        Time.timeScale = 1f;

        Application.targetFrameRate = 45;

        // Runs before LoadUserPrefs further down, so the deleted keys are already gone when the
        // stored user is read.
        if( deleteUserName ) 
        {
            PlayerPrefs.DeleteKey( "UserName" );
            PlayerPrefs.DeleteKey("UserID");
        }

        if(deleteCardsFile)
        {
            CardsService.DeleteLocalFile();
        }

        // The one-time branch sets up prefs, settings, language and item configs before the login
        // starts. isInitialized is set before the login call, so no later Awake repeats this work.
        if(!isInitialized)
        {
            UnityEngine.Debug.Log("MenuScreenController -> First");
            ApplicationModel.UserInfo = loginController.LoadUserPrefs();

            isInitialized = true;

            // Settings must be loaded before the language is applied, and RefreshI18N in Start
            // then draws the texts in that language.
            ApplicationModel.Settings.Load();
            I18N.Instance.SetLanguage(ApplicationModel.Settings.Language);
            GeneralConfig.Init();
            ItemFactory.Init();
            ItemDropChanceConfig.Init();

            // The login coroutine reports back through these methods; each of the six login and
            // register callbacks calls HideSplashScreen, which is what ends the splash on this
            // path.
            StartCoroutine(loginController.DoLogin(
                SocialRegisterFailed,
                SocialRegisterSuccess,
                SocialLoginFailed,
                SocialLoginSuccess,
                ManualLoginFailed,
                ManualLoginSuccess,
                FriendsLoaded
            ));

            // The splash screen stays active until HideSplashScreen, which the login callbacks
            // call. SplashScreenActive blocks back input in Update until the splash hides.
            splashAnimator.gameObject.SetActive(true);   
           
            SplashScreenActive = true;
        }
        else
        {
            // On the reopen path the splash is skipped, which enables the event system at once,
            // and HandleMenuSceneOpen uses a health check to decide whether a new login is needed.
            SplashScreenActive = false;
            UnityEngine.Debug.Log("MenuScreenController -> Reopen");

            HandleMenuSceneOpen();

            splashAnimator.gameObject.SetActive(false);

            // Steamworks users get achievements at once here, since on this path no login callback
            // runs unless the health check asks for a new login.
            if(ApplicationModel.UserInfo.Mode == UserInfo.LoginMode.Steamworks)
            {
                achievementsButton.SetInteractable(true);
            }
        }
            
        Init();
   
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        StartCoroutine(ShowUnicornSpeechBubble());

        homeActive = true;
        // Arrow and wheel navigation start from homeBtns[2]: a left press then selects index 1, a
        // right press index 3.
        currentBtnIdx = 2;

        // Keeps only modes of at least 1024x768: 800x600 and 1280x720 are dropped, 1366x768 is
        // kept. Screen.resolutions can list one size once per refresh rate, so the same string may
        // be added more than once.
        for(int i=0;i<Screen.resolutions.Length;i++)
        {
            if(Screen.resolutions[i].width >= 1024 && Screen.resolutions[i].height >= 768) {
                resolutionList.Add(Screen.resolutions[i].width+"x"+Screen.resolutions[i].height);
            }
        }

        // Paired with RemoveObserver in OnDestroy, so the Steam manager stops calling into this
        // menu once it is destroyed.
        SteamManager.Instance.AddObserver(this);
    }

    void Start()
    {
        // Applies the saved volumes to the exposed mixer parameters. The values are on the mixer's
        // decibel scale, where -80 is silent.
        musicMixerGroup.audioMixer.SetFloat("MusicVolume", ApplicationModel.Settings.MusicVolume);
        sfxMixerGroup.audioMixer.SetFloat("SfxVolume", ApplicationModel.Settings.SfxVolume);

        panelSize = new Vector2(homePanel.rect.x, homePanel.rect.y);

        // Draws all menu texts in the language chosen in Awake.
        RefreshI18N();
        
    }

    /// <summary>
    /// Keeps the splash up for at least 5 seconds after startup: a login that ends at 1.8 s waits
    /// another 3.2 s, and one that ends at 6 s hides it on the next frame. The activeSelf check
    /// makes this do nothing on the reopen path, where the splash object was switched off.
    /// </summary>
    private void HideSplashScreen()
    {
        if(splashAnimator.gameObject.activeSelf)
        {
            UnityEngine.Debug.Log("TimeSinceStartup: " +  Time.realtimeSinceStartup);
            if(Time.realtimeSinceStartup >= 5)
            {
                StartCoroutine(HideDelayedSplashScreen(0f));
            }
            else
            {
                StartCoroutine(HideDelayedSplashScreen(5f - Time.realtimeSinceStartup));
            }

        }
    }

    /// <summary>
    /// Fires the splash's hide animation and clears SplashScreenActive at the same moment, so input
    /// is enabled while the animation is still playing.
    /// </summary>
    private IEnumerator HideDelayedSplashScreen(float delay)
    {
        yield return new WaitForSeconds(delay);
        splashAnimator.SetTrigger("hide");
        SplashScreenActive = false;
    }

    private void HandleMenuSceneOpen()
    {
        UnityEngine.Debug.Log("HandleMenuSceneOpen");
        

        // The health check result becomes the online state. New users and offline players go
        // through the full login again, and its callbacks set the daily button; otherwise the
        // daily button is enabled here directly. The highscore button follows the online state
        // either way.
        StartCoroutine(loginController.DoHealthCheck((bool success) =>
            {
                ApplicationModel.UserInfo.IsOnline = success;

                if(UserService.Instance.IsNewUser() || ApplicationModel.UserInfo.IsOnline == false)
                {
                    startDailyGameBtn.SetInteractable(false);
                    startDailyGameBtnAnim.enabled = true;

                    StartCoroutine(loginController.DoLogin(
                        SocialRegisterFailed,
                        SocialRegisterSuccess,
                        SocialLoginFailed,
                        SocialLoginSuccess,
                        ManualLoginFailed,
                        ManualLoginSuccess,
                        FriendsLoaded
                    ));
                }
                else
                {
                    startDailyGameBtnAnim.enabled = false;
                    startDailyGameBtn.SetInteractable(true);
                    startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;
                }

                if(ApplicationModel.UserInfo.IsOnline == true)
                {
                    highScoreBtn.SetInteractable(true);
                }
                else
                {
                    highScoreBtn.SetInteractable(false);
                }
            }
        ));
    }

    /// <summary>
    /// callback names a method on this GameObject that iTween invokes by name when the home panel
    /// tween ends; null becomes an empty string, so the hash never carries a null. Only the home
    /// tween gets oncomplete, so the handler runs once per move even when other panels slide along.
    /// </summary>
    private void MovePanelsDown(string callback="")
    {
        MoveLandScapeDown();

        if(callback==null)
        {
            callback = string.Empty;
        }

        //Bewegung nach unten muss immer im Kontext des Homepanels ausgelöst / beendet
        //werden. Also Action entweder im Homepanel belassen (Settings, Credits) oder im Homepanel ausgelöst (ShowStartGameContainer)


        iTween.ValueTo( gameObject, iTween.Hash(
            new object[] {
                "from",  homePanel.anchoredPosition,
                "to",  new Vector2(homePanel.anchoredPosition.x, homePanel.anchoredPosition.y + panelSize.y*2),
                "time", panelMoveTime,
                "onupdate", "MoveHomePanelUpdate",
                "oncomplete", callback,
                "easetype", panelEaseType
        }));

        // A panel slides along only while its container is active, which is why the Show methods
        // activate the target container before calling a Move method. Example: with panelSize.y at
        // -540, ShowStartGameContainer puts the start panel at y 1080, and this tween brings it to
        // 0 while the home panel goes from 0 to -1080.
        if(startGameContainer.activeSelf)
        {
            iTween.ValueTo( gameObject, iTween.Hash(
                new object[] {
                    "from",  startGamePanel.anchoredPosition,
                    "to",  new Vector2(startGamePanel.anchoredPosition.x, startGamePanel.anchoredPosition.y + panelSize.y*2),
                    "time", panelMoveTime,
                    "onupdate", "MoveStartGamePanelUpdate",
                    "easetype", panelEaseType
            }));
        }

        if(cardsContainer.activeSelf)
        {
            iTween.ValueTo( gameObject, iTween.Hash(
                new object[] {
                    "from",  cardsPanel.anchoredPosition,
                    "to",  new Vector2(cardsPanel.anchoredPosition.x, cardsPanel.anchoredPosition.y + panelSize.y*2),
                    "time", panelMoveTime,
                    "onupdate", "MoveCardsPanelUpdate",
                    "easetype", panelEaseType
                }));
        }
    }



    /// <summary>
    /// Mirror of MovePanelsDown: everything shifts up by one panel height. ShowCards places the
    /// cards panel one height below, at y -1080 for a 1080-high panel, so this tween lifts it to 0
    /// while home rises to 1080; HideStartGameCotnainer uses it to bring home back from below.
    /// </summary>
    private void MovePanelsUp(string callback="")
    {
        MoveLandScapeUp();

        if(callback==null)
        {
            callback = string.Empty;
        }

        iTween.ValueTo( gameObject, iTween.Hash(
            new object[] {
                "from",  homePanel.anchoredPosition,
                "to",  new Vector2(homePanel.anchoredPosition.x, homePanel.anchoredPosition.y - panelSize.y*2),
                "time", panelMoveTime,
                "onupdate", "MoveHomePanelUpdate",
                "oncomplete", callback,
                "easetype", panelEaseType
        }));

        if(startGameContainer.activeSelf)
        {
            iTween.ValueTo( gameObject, iTween.Hash(
                new object[] {
                    "from",  startGamePanel.anchoredPosition,
                    "to",  new Vector2(startGamePanel.anchoredPosition.x, startGamePanel.anchoredPosition.y - panelSize.y*2),
                    "time", panelMoveTime,
                    "onupdate", "MoveStartGamePanelUpdate",
                    "easetype", panelEaseType
            }));
        }

        if(cardsContainer.activeSelf)
        {
            iTween.ValueTo( gameObject, iTween.Hash(
                new object[] {
                    "from",  cardsPanel.anchoredPosition,
                    "to",  new Vector2(cardsPanel.anchoredPosition.x, cardsPanel.anchoredPosition.y - panelSize.y*2),
                    "time", panelMoveTime,
                    "onupdate", "MoveCardsPanelUpdate",
                    "easetype", panelEaseType
                }));
        }
    }

    /// <summary>
    /// Shifts panels left by one panel width, since panelSize.x*2 is minus the width. Settings and
    /// credits start one width to the right and end at 0, and ExitHighScore uses this move to send
    /// the highscore panel back from 0 to the left while home returns from the right.
    /// </summary>
    private void MovePanelsLeft(string callback="")
    {
        MoveLandScapeLeft();

        if(callback==null)
        {
            callback = string.Empty;
        }

        iTween.ValueTo( gameObject, iTween.Hash(
            new object[] {
                "from",  homePanel.anchoredPosition,
                "to",  new Vector2(homePanel.anchoredPosition.x + panelSize.x*2, homePanel.anchoredPosition.y),
                "time", panelMoveTime,
                "onupdate", "MoveHomePanelUpdate",
                "oncomplete", callback,
                "easetype", panelEaseType
        }));

        if(highscoreContainer.activeSelf)
        {
            iTween.ValueTo( gameObject, iTween.Hash(
                new object[] {
                    "from",  highscorePanel.anchoredPosition,
                    "to",  new Vector2(highscorePanel.anchoredPosition.x + panelSize.x*2, highscorePanel.anchoredPosition.y),
                    "time", panelMoveTime,
                    "onupdate", "MoveHighScorePanelUpdate",
                    "easetype", panelEaseType
            }));
        }

        if(settingsContainer.activeSelf)
        {
            iTween.ValueTo( gameObject, iTween.Hash(
                new object[] {
                    "from",  settingsPanel.anchoredPosition,
                    "to",  new Vector2(settingsPanel.anchoredPosition.x + panelSize.x*2, settingsPanel.anchoredPosition.y),
                    "time", panelMoveTime,
                    "onupdate", "MoveSettingsPanelUpdate",
                    "easetype", panelEaseType
            }));
        }

        if(creditsContainer.activeSelf)
        {
            iTween.ValueTo( gameObject, iTween.Hash(
                new object[] {
                    "from",  creditsPanel.anchoredPosition,
                    "to",  new Vector2(creditsPanel.anchoredPosition.x + panelSize.x*2, creditsPanel.anchoredPosition.y),
                    "time", panelMoveTime,
                    "onupdate", "MoveCreditsPanelUpdate",
                    "easetype", panelEaseType
            }));
        }

    }

    /// <summary>
    /// Shifts panels right by one width. The highscore panel is tweened here whether or not its
    /// container is active; HighScoreBtnClicked places it one width to the left so it ends at 0,
    /// and the credits and settings hide methods use this move to carry their panels back off to
    /// the right.
    /// </summary>
    private void MovePanelsRight(string callback="")
    {
        MoveLandScapeRight();

        if(callback==null)
        {
            callback = string.Empty;
        }

        iTween.ValueTo( gameObject, iTween.Hash(
            new object[] {
                "from",  homePanel.anchoredPosition,
                "to",  new Vector2(homePanel.anchoredPosition.x - panelSize.x*2, homePanel.anchoredPosition.y),
                "time", panelMoveTime,
                "onupdate", "MoveHomePanelUpdate",
                "oncomplete", callback,
                "easetype", panelEaseType
        }));



        iTween.ValueTo( gameObject, iTween.Hash(
            new object[] {
                "from",  highscorePanel.anchoredPosition,
                "to",  new Vector2(highscorePanel.anchoredPosition.x - panelSize.x*2, highscorePanel.anchoredPosition.y),
                "time", panelMoveTime,
                "onupdate", "MoveHighScorePanelUpdate",
                "easetype", panelEaseType
        }));

        if(settingsContainer.activeSelf)
        {
            iTween.ValueTo( gameObject, iTween.Hash(
                new object[] {
                    "from",  settingsPanel.anchoredPosition,
                    "to", new Vector2(settingsPanel.anchoredPosition.x - panelSize.x*2, settingsPanel.anchoredPosition.y),
                    "time", panelMoveTime,
                    "onupdate", "MoveSettingsPanelUpdate",
                    "easetype", panelEaseType
            }));
        }

        if(creditsContainer.activeSelf)
        {
            iTween.ValueTo( gameObject, iTween.Hash(
                new object[] {
                    "from",  creditsPanel.anchoredPosition,
                    "to",  new Vector2(creditsPanel.anchoredPosition.x - panelSize.x*2, creditsPanel.anchoredPosition.y),
                    "time", panelMoveTime,
                    "onupdate", "MoveCreditsPanelUpdate",
                    "easetype", panelEaseType
            }));
        }
    }

    /// <summary>
    /// The landscape container moves 2 world units the same way as the panels, and
    /// MoveLandScapeDown undoes it, giving a backdrop shift with each up or down panel move.
    /// </summary>
    private void MoveLandScapeUp()
    {
        iTween.MoveTo( landScapeContainer, iTween.Hash(
            new object[] {
                "position",  new Vector3(landScapeContainer.transform.position.x,
                                            landScapeContainer.transform.position.y + 2),
                "time", panelMoveTime,
                "easetype", panelEaseType
        }));
    }

    private void MoveLandScapeDown()
    {
        iTween.MoveTo( landScapeContainer, iTween.Hash(
            new object[] {
                "position",  new Vector3(landScapeContainer.transform.position.x,
                                            landScapeContainer.transform.position.y - 2),
                "time", panelMoveTime,
                "easetype", panelEaseType
        }));
    }

    /// <summary>
    /// Parallax: layers move by different amounts, 1 unit for the front, 0.5 for the middle and
    /// 0.25 for the back and stars, so nearer layers travel further and the scene gains depth.
    /// </summary>
    private void MoveLandScapeLeft()
    {
        iTween.MoveTo( landScapeFront, iTween.Hash(
            new object[] {
                "position",  new Vector3(landScapeFront.transform.position.x-1,
                                            landScapeFront.transform.position.y),
                "time", panelMoveTime,
                "easetype", panelEaseType
        }));

        iTween.MoveTo( landScapeMid, iTween.Hash(
            new object[] {
                "position",  new Vector3(landScapeMid.transform.position.x-0.5f,
                                            landScapeMid.transform.position.y),
                "time", panelMoveTime,
                "easetype", panelEaseType
        }));

        iTween.MoveTo( landScapeBack, iTween.Hash(
            new object[] {
                "position",  new Vector3(landScapeBack.transform.position.x-0.25f,
                                            landScapeBack.transform.position.y),
                "time", panelMoveTime,
                "easetype", panelEaseType
        }));

        iTween.MoveTo( landsCapeStars, iTween.Hash(
            new object[] {
                "position",  new Vector3(landsCapeStars.transform.position.x-0.25f,
                                            landsCapeStars.transform.position.y),
                "time", panelMoveTime,
                "easetype", panelEaseType
        }));
    }

    /// <summary>
    /// The exact inverse of MoveLandScapeLeft. Each target is computed from the layer's position at
    /// call time, so a left move followed by a right move returns the layers to their start once
    /// the first tween has finished.
    /// </summary>
    private void MoveLandScapeRight()
    {
        iTween.MoveTo( landScapeFront, iTween.Hash(
            new object[] {
                "position",  new Vector3(landScapeFront.transform.position.x+1,
                                            landScapeFront.transform.position.y),
                "time", panelMoveTime,
                "easetype", panelEaseType
        }));

        iTween.MoveTo( landScapeMid, iTween.Hash(
            new object[] {
                "position",  new Vector3(landScapeMid.transform.position.x+0.5f,
                                            landScapeMid.transform.position.y),
                "time", panelMoveTime,
                "easetype", panelEaseType
        }));

        iTween.MoveTo( landScapeBack, iTween.Hash(
            new object[] {
                "position",  new Vector3(landScapeBack.transform.position.x+0.25f,
                                            landScapeBack.transform.position.y),
                "time", panelMoveTime,
                "easetype", panelEaseType
        }));

        iTween.MoveTo( landsCapeStars, iTween.Hash(
            new object[] {
                "position",  new Vector3(landsCapeStars.transform.position.x+0.25f,
                                            landsCapeStars.transform.position.y),
                "time", panelMoveTime,
                "easetype", panelEaseType
        }));
    }

    /// <summary>
    /// These onupdate receivers are called by name each frame by the ValueTo tweens with the
    /// interpolated Vector2, which they write straight into the panel's anchored position.
    /// </summary>
    private void MoveHomePanelUpdate(Vector2 value)
    {
        homePanel.anchoredPosition = value;
    }

    private void MoveStartGamePanelUpdate(Vector2 value)
    {
        startGamePanel.anchoredPosition = value;
    }

    private void MoveHighScorePanelUpdate(Vector2 value)
    {
        highscorePanel.anchoredPosition = value;
    }

    private void MoveCardsPanelUpdate(Vector2 value)
    {
        cardsPanel.anchoredPosition = value;
    }

    private void MoveSettingsPanelUpdate(Vector2 value)
    {
        settingsPanel.anchoredPosition = value;
    }

    private void MoveCreditsPanelUpdate(Vector2 value)
    {
        creditsPanel.anchoredPosition = value;
    }

    /// <summary>
    /// Picks one of eight conversation keys, since Random.Range with int bounds excludes the upper
    /// bound. A bubble wider than 130 is clamped by switching the fitter off horizontally; narrower
    /// ones keep preferred-size fitting. It appears 2.5 s in, stays 3 s, then plays its hide
    /// animation and is switched off 1 s later.
    /// </summary>
    private IEnumerator ShowUnicornSpeechBubble()
    {
        yield return new WaitForSeconds(2.5f);

        unicornSpeechBubble.gameObject.SetActive(true);
        unicornSpeechBubbleTxt.text = I18N.Instance.Get("unicorn.conversation."+UnityEngine.Random.Range(1,9));

        ContentSizeFitter sizeFitter = unicornSpeechBubble.GetComponent<ContentSizeFitter>();
        Vector2 size = unicornSpeechBubble.sizeDelta;
        if(size.x > 130)
        {
            sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            unicornSpeechBubble.sizeDelta = new Vector2(130, unicornSpeechBubble.sizeDelta.y);
        }
        else
        {
            sizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        }

        yield return new WaitForSeconds(3);

        unicornSpeechBubble.GetComponent<Animator>().SetTrigger("hide");

        yield return new WaitForSeconds(1);
        unicornSpeechBubble.gameObject.SetActive(false);
    }

    /// <summary>
    /// Copies the developer input fields into ApplicationModel.DevInput; both game start paths call
    /// it before the level loads, so the values in the fields at that moment are the ones used.
    /// </summary>
    private void HandleDevInput()
    {
        ApplicationModel.DevInput.Room = room.text;
        ApplicationModel.DevInput.Difficulty = difficulty.text;
        ApplicationModel.DevInput.GenerateRandomLoot = generateRandomLoot.isOn;
        ApplicationModel.DevInput.GenerateMoreRandomLoot = generateMoreRandomLoot.isOn;
        ApplicationModel.DevInput.IsTestBoss = isTestBoss.isOn;
    }


    /// <summary>
    /// Left empty; this controller updates its texts through RefreshI18N instead.
    /// </summary>
    public override void InitStaticI18N()
    {
    }

    /// <summary>
    /// Online players may still start the daily run, but openManualUserOverlay makes that start ask
    /// for a user name first; offline players lose both the daily run and the highscore button.
    /// </summary>
    public void SocialRegisterFailed()
    {
        HideSplashScreen();
        InitServices();

        UnityEngine.Debug.Log("SocialRegisterFailed online: " + ApplicationModel.UserInfo.IsOnline);

        if(ApplicationModel.UserInfo.IsOnline == true)
        {
            startDailyGameBtn.SetInteractable(true);
            startDailyGameBtnAnim.enabled = false;
            startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;

            openManualUserOverlay = true;
        }
        else
        {
            startDailyGameBtnAnim.enabled = false;
            startDailyGameBtn.SetInteractable(false);
            startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;

            highScoreBtn.SetInteractable(false);

            isDailyRunAllowed = false;
        }
    }

    /// <summary>
    /// A successful social registration enables the daily button whatever the online state is, and
    /// also turns on the achievements button.
    /// </summary>
    public void SocialRegisterSuccess()
    {
        HideSplashScreen();

        isDailyRunAllowed = true;

        InitServices();

        startDailyGameBtnAnim.enabled = false;

        startDailyGameBtn.SetInteractable(true);
        startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;

        achievementsButton.SetInteractable(true);

    }

    /// <summary>
    /// After a failed social login the daily button follows the online state, and isDailyRunAllowed
    /// is left as it was.
    /// </summary>
    public void SocialLoginFailed()
    {
        HideSplashScreen();

        InitServices();

        startDailyGameBtn.SetInteractable(ApplicationModel.UserInfo.IsOnline);

        startDailyGameBtnAnim.enabled = false;
        startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;
    }

    /// <summary>
    /// Handles the daily button the same way as the failed case, but also allows the daily run and
    /// enables achievements.
    /// </summary>
    public void SocialLoginSuccess()
    {
        HideSplashScreen();

        InitServices();

        startDailyGameBtn.SetInteractable(ApplicationModel.UserInfo.IsOnline);

        startDailyGameBtnAnim.enabled = false;
        startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;

        isDailyRunAllowed = true;

        achievementsButton.SetInteractable(true);
    }

    /// <summary>
    /// The daily button follows the online state here even though the daily flag is cleared; the
    /// button state and the flag are kept separately.
    /// </summary>
    public void ManualLoginFailed()
    {
        HideSplashScreen();

        isDailyRunAllowed = false;

        InitServices();

        startDailyGameBtn.SetInteractable(ApplicationModel.UserInfo.IsOnline);

        startDailyGameBtnAnim.enabled = false;
        startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;
    }

    public void ManualLoginSuccess()
    {
        HideSplashScreen();

        isDailyRunAllowed = true;

        InitServices();

        startDailyGameBtn.SetInteractable(ApplicationModel.UserInfo.IsOnline);

        startDailyGameBtnAnim.enabled = false;
        startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;
    }

    /// <summary>
    /// Also reached when the name entry form is cancelled, after the user info has been replaced
    /// there.
    /// </summary>
    public void ManualRegisterFailed()
    {
        HideSplashScreen();

        InitServices();

        isDailyRunAllowed = false;

        startDailyGameBtn.SetInteractable(ApplicationModel.UserInfo.IsOnline);

        startDailyGameBtnAnim.enabled = false;        
        startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;
    }

    /// <summary>
    /// Reached from CreateManualUser after the name was accepted; since the name form only opens
    /// from StartGameDaily, the daily run starts right away without asking again.
    /// </summary>
    public void ManualRegisterSuccess()
    {
        HideSplashScreen();

        InitServices();

        isDailyRunAllowed = true;

        startDailyGameBtn.SetInteractable(ApplicationModel.UserInfo.IsOnline);

        startDailyGameBtnAnim.enabled = false;
        startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;

        StartGameDailyInternal();
    }

    /// <summary>
    /// A failed switch only ends the splash; services, buttons and flags stay as they were.
    /// </summary>
    public void SocialSwitchFailed()
    {
        HideSplashScreen();

        return;
    }

    /// <summary>
    /// Reported by HandleShowAchievements; re-initializes the services for the switched user and
    /// allows the daily run.
    /// </summary>
    public void SocialSwitchSuccess()
    {
        HideSplashScreen();

        InitServices();

        isDailyRunAllowed = true;

        startDailyGameBtn.SetInteractable(ApplicationModel.UserInfo.IsOnline);

        startDailyGameBtnAnim.enabled = false;
        startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;
    }

    /// <summary>
    /// Resets the friends state so the highscore table shows everybody.
    /// </summary>
    public void FriendsLoaded()
    {
        friendsAvailable = false;
        friendsMode = "all";
    }

    /// <summary>
    /// Both services take the current user info, so they are re-initialized whenever
    /// ApplicationModel.UserInfo is replaced.
    /// </summary>
    private void InitServices()
    {
        AchievementsService.Init(ApplicationModel.UserInfo);
        CardsService.Init(ApplicationModel.UserInfo);
    }

    public void OnCreateManualUserBtnClicked() {

        // IsMatch looks for the pattern anywhere in the text, so a name passes when it contains at
        // least one letter or digit: "a b!" passes, while "" and "!!" get the format error.
        if(Regex.IsMatch(nameInput.text, "[a-zA-Z0-9]+" ,RegexOptions.IgnoreCase)) {
            CreateManualUser();
        } else {
            DialogManager.Instance.ShowSubmitDialog(I18N.Instance.Get("error.title"),
                                         I18N.Instance.Get("error.user_name_format"),
                                         result => {});
        }
    }

    public void OnCreateManualUserCancelBtnClicked()
    {
        // Replaces the user with one whose ID is -1 and whose name fields are null, then runs the
        // failed manual registration path, which hides the splash and clears the daily flag.
        ApplicationModel.UserInfo = new UserInfo(-1, null, null, null, true);
        ManualRegisterFailed();
       
    }

    /// <summary>
    /// Shows a spinner during the request. On success it stores ID, name, login mode and alias in
    /// PlayerPrefs so a later Awake can load them, replaces the user info, closes the form and
    /// starts the daily run. An existing name or any other error shows a dialog and leaves the form
    /// open for another try.
    /// </summary>
    private void CreateManualUser()
    {
        nameChangeActivity.SetActive(true);
        string userName = nameInput.text;

        UserService.Instance.SaveUserInfo(userName, UserInfo.LoginMode.Manual, userName, (userID, error) =>
            {
                nameChangeActivity.SetActive(false);
                if( error == BackendService.ErrorType.OK )
                {
                    PlayerPrefs.SetInt( "UserID", userID);
                    PlayerPrefs.SetString( "UserName", userName );
                    PlayerPrefs.SetString( "LoginMode", UserInfo.LoginMode.Manual.ToString() );
                    PlayerPrefs.SetString("Alias", userName);

                    ApplicationModel.UserInfo = new UserInfo(userID, userName, UserInfo.LoginMode.Manual, userName, true);

                    nameChangeContainer.SetActive(false);

                    ManualRegisterSuccess();
                }
                else if(error == BackendService.ErrorType.UserExists)
                {
                    DialogManager.Instance.ShowSubmitDialog(I18N.Instance.Get("error.title"),
                        I18N.Instance.Get("error.user_name_exists"),
                        result => {});
                }
                else
                {
                    DialogManager.Instance.ShowSubmitDialog(I18N.Instance.Get("error.title"),
                        I18N.Instance.Get("error.no_inet_connection"),
                        result => {});
                }
            }
        );
    }

    #region MainMenu

    //-------------------------------------------- Main Menu

    public void ShowStartGameContainer()
    {
        // The start panel is put one panel height above home, as minus twice the negative rect.y,
        // and is activated before MovePanelsDown, which only moves panels whose containers are
        // active.
        homeActive = false;

        startGamePanel.anchoredPosition = new Vector2(0,- (homePanel.rect.y * 2));
        startGameContainer.SetActive(true);

        MovePanelsDown("ShowStartGameContainerComplete");
    }

    /// <summary>
    /// Home is switched off only after the slide, so it stays visible while it moves away.
    /// </summary>
    public void ShowStartGameContainerComplete()
    {
        homeContainer.SetActive(false);
        startGameActive = true;
    }

    public void HideStartGameCotnainer()
    {
        // Home is switched on before the move so it is visible while sliding back; the start
        // container is still active, so it slides out too and is switched off in
        // HideStartGameContainerComplete.
        homeContainer.SetActive(true);
        MovePanelsUp("HideStartGameContainerComplete");

        startGameActive = false;
    }

    private void HideStartGameContainerComplete()
    {
        startGameContainer.SetActive(false);
        homeActive = true;
    }

    public void ShowCards()
    {
        // The cards panel starts one height below home and rises with it; the card grid is built
        // only once the slide ends.
        DetailFormOpened();

        cardsContainer.SetActive(true);
        cardsPanel.anchoredPosition = new Vector2(0, (homePanel.rect.y * 2));

        MovePanelsUp("CardsContainerVisible");
        homeActive = false;
    }

    private void CardsContainerVisible()
    {
        homeContainer.SetActive(false);

        StartCoroutine(LoadMyCards());

        cardsActive = true;
    }

    public IEnumerator LoadMyCards()
    {
        // Destroy takes effect at the end of the frame, so childCount and the indices stay stable
        // while this loop runs.
        for(int i=0;i<cardsTable.transform.childCount;i++)
        {
            Destroy(cardsTable.transform.GetChild(i).gameObject);
        }

        // The spinner is shown only when a sync is needed; otherwise the grid is built without it.
        if(CardsService.Instance.MustSync())
        {
            cardsActivityIndicator.SetActive(true);
        }

        // Waits a frame so the old cards are really gone and the spinner is drawn before the sync
        // starts.
        yield return new WaitForEndOfFrame();

        // The success flag is not read; the grid is built from GetMyCards whatever the sync
        // reported.
        CardsService.Instance.Sync((success) =>
            {
                List<HighlightableCard> navLink = new List<HighlightableCard>();
                List<CardView> myCards = CardsService.Instance.GetMyCards();
                GridLayoutGroup cardsGrid = cardsTable.GetComponent<GridLayoutGroup>();

                for(int i=0;i<myCards.Count;i++)
                {
                    GameObject cardGameObj;

                    // Cards found at least once get the interactive prefab, wired to this menu,
                    // their view and the shared details panel; the others get the unknown
                    // placeholder.
                    if(myCards[i].FoundCount > 0) {
                        cardGameObj = Instantiate(cardPrefab) as GameObject;
                        CardUIController cardCtrl = cardGameObj.GetComponent<CardUIController>();

                        cardCtrl.menuController = this;
                        cardCtrl.CardView = myCards[i];
                        cardCtrl.CardDetailsPanel = cardDetailsPanel;
                    } else {

                        cardGameObj = Instantiate(unknownCardPrefab) as GameObject;
                    }

                    cardGameObj.transform.SetParent(cardsTable.transform);
                    // SetParent keeps the world scale by default, so the local scale is set back
                    // to 1 to match the grid cells.
                    cardGameObj.transform.localScale = new Vector2(1,1);

                    navLink.Add(cardGameObj.GetComponent<HighlightableCard>());
                }

                // Links cards for gamepad navigation as a grid of 8 columns. Left and right join
                // neighbours in list order, even across row ends. Only the first row gets down
                // links (to i+8), and every later card gets only an up link (to i-8). Example:
                // card 3 links left to 2, right to 4 and down to 11; card 10 links up to 2.
                for(int i=0;i<navLink.Count;i++)
                {
                    if(i < navLink.Count-1)
                    {
                        navLink[i].navigateRight = navLink[i+1];
                    }
                    if(i > 0)
                    {
                        navLink[i].navigateLeft = navLink[i-1];
                    }
                    if(i < 8)
                    {
                        navLink[i].navigateDown = navLink[i+8];
                    }
                    else
                    {
                        navLink[i].navigateUp = navLink[i-8];
                    }
                }



                // Focuses the first card so gamepad input has a selection.
                navLink[0].SetFocus();
                navLink[0].GetComponent<Button>().Select();

                cardsActivityIndicator.SetActive(false);
            }
        );
    }

    public void HideCards()
    {
        // Guards against a second back press during the slide: the flag is set when hiding starts
        // and cleared in HideCardsComplete, so a quick double press of Escape starts only one
        // move.
        if(IsCloseDetailFormActive) {
            return;
        }

        DetailFormClosed();
        homeContainer.SetActive(true);

        MovePanelsDown("HideCardsComplete");

        cardsActive = false;
        IsCloseDetailFormActive = true;
    }

    private void HideCardsComplete()
    {
        cardsContainer.SetActive(false);
        homeActive = true;

        // Reselects the home button the screen was opened from, so gamepad focus returns where the
        // user left it.
        cardsButton.Select();

        IsCloseDetailFormActive = false;
    }

    public void ShowCreditsContainer()
    {
        DetailFormOpened();

        creditsContainer.SetActive(true);
        // -panelSize.x*2 is one full width, so the credits start off screen to the right and
        // MovePanelsLeft brings them to 0.
        creditsPanel.anchoredPosition = new Vector2(-panelSize.x*2, 0);
        MovePanelsLeft("ShowCreditsContainerComplete");
    }

    private void ShowCreditsContainerComplete()
    {
        // Settings is switched off as well as home, so no other side panel stays active behind the
        // credits.
        settingsContainer.SetActive(false);
        homeContainer.SetActive(false);
        creditsActive = true;
        homeActive = false;

        // Focuses the credits scrollbar so the gamepad can scroll the names right away.
        creditsScrollbar.Select();
    }

    public void HideCreditsContainer()
    {
        if(IsCloseDetailFormActive) {
            return;
        }

        DetailFormClosed();

        homeContainer.SetActive(true);

        MovePanelsRight("HideCreditsContainerComplete");
        creditsActive = false;
        IsCloseDetailFormActive = true;
    }

    private void HideCreditsContainerComplete()
    {
        creditsContainer.SetActive(false);
        creditsActive = false;
        homeActive = true;

        creditsButton.Select();

        IsCloseDetailFormActive = false;
    }

    //--------------------------------------------- HighScore

    public void HighScoreBtnClicked()
    {
        // Opens the highscore screen with the global table. The panel starts one width to the
        // left, since rect.x*2 is minus the width. The spinner shows during the slide, the table
        // wrapper gets the smaller top inset, and the friends option restarts at "all".
        DetailFormOpened();

        highscoreContainer.SetActive(true);

        highscorePanel.anchoredPosition = new Vector2(homePanel.rect.x * 2, 0);
        MovePanelsRight("HighScorePanelVisible");
        highScoreActivity.SetActive(true);

        highScoreTableWrapper.offsetMax = new Vector2(highScoreTableWrapper.offsetMax.x, -highScoreWrapperNoFriends);
        currenthighScoreTopOptionIndex = 1;
        friendsMode = friendsOptionsList[currenthighScoreTopOptionIndex];
        homeActive = false;
    }

    public void ExitHighScore()
    {
        if(IsCloseDetailFormActive) {
            return;
        }

        DetailFormClosed();

        homeContainer.SetActive(true);

        MovePanelsLeft("ExitHighScoreComplete");

        highScoreActive = false;
        IsCloseDetailFormActive = true;
    }

    /// <summary>
    /// Like the other complete handlers, it clears the close guard last, so a new back press is
    /// accepted only after the slide has ended.
    /// </summary>
    private void ExitHighScoreComplete()
    {
        highscoreContainer.SetActive(false);
        homeActive = true;

        highscoreButton.Select();

        IsCloseDetailFormActive = false;
    }

    private void HighScorePanelVisible()
    {
        homeContainer.SetActive(false);
        // The global table is loaded on every visit; the Select on the global header then gives
        // the gamepad its starting tab.
        LoadGeneralHighScore();
        highScoreActive = true;

        globalBtnTxt.GetComponent<Button>().Select();
    }

    /// <summary>
    /// Sets highScoreLoading before the first yield, so scroll events in the next frames cannot
    /// start a second load. The two yields let the spinner appear before the request. page is
    /// increased right after the request is sent: the first call asks for page 1 and leaves page at
    /// 2.
    /// </summary>
    IEnumerator StartLoadHighScore(string mode)
    {
        highScoreLoading = true;

        yield return null;

        highScoreActivity.SetActive(true);

        yield return new WaitForEndOfFrame();

        bool success = false;
        if(moreDataAvailable){
            HighScoreService.Instance.GetHighScore(mode, page, LoadHighScoreCallback);
            page++;
        } else {
            // Nothing is left to fetch, so the flag and the spinner are cleared here instead of in
            // the callback.
            highScoreLoading = false;
            highScoreActivity.SetActive(false);

        }
    }

    /// <summary>
    /// Called by HighScoreService with the page that was asked for. Page 1 clears the table so rows
    /// from an earlier mode vanish; later pages append.
    /// </summary>
    public void LoadHighScoreCallback(bool success, int _page, List<ScoreData> scores)
    {
        if(_page == 1)
        {
            for(int i=0;i<highScoreTableContainer.transform.childCount;i++)
            {
                Destroy(highScoreTableContainer.transform.GetChild(i).gameObject);
            }
        }

        if(success == true) {

            if(scores.Count > 0) {
                for(int j=0;j<scores.Count;j++)
                {
                    GameObject highScoreRowObj = Instantiate(highScoreRowPrefab) as GameObject;
                    HighScoreRow row = highScoreRowObj.GetComponent<HighScoreRow>();

                    // Ranks run on from earlier pages: if page 1 had 20 rows, page 2 starts at 21.
                    row.rankTxt.text = currentScoreRow + "";
                    row.aliasTxt.text = scores[j].Alias.ToUpper();
                    row.pointsTxt.text = scores[j].Points + "";

                    highScoreRowObj.transform.SetParent(highScoreTableContainer.transform);
                    highScoreRowObj.transform.localScale = Vector2.one;

                    // Only the first matching row is highlighted, so the player's best entry is
                    // marked once per table even if they appear on several pages.
                    if(scores[j].UserID == ApplicationModel.UserInfo.UserID && !bestUserScoreFound)
                    {
                        bestUserScorePosition = highScoreRowObj.GetComponent<RectTransform>();
                        bestUserScoreFound = true;
                        row.highlight.SetActive(true);
                    }

                    currentScoreRow++;
                }
            } else {
                // An empty page ends paging. The no-entries row is added only when the very first
                // page is empty, so a table that simply ran out keeps its rows unchanged.
                moreDataAvailable = false;
                if(_page==1) {
                    GameObject highScoreRowObj = Instantiate(highScoreRowPrefab) as GameObject;
                    HighScoreRow row = highScoreRowObj.GetComponent<HighScoreRow>();
                    
                    row.rankTxt.text = string.Empty;
                    row.aliasTxt.text = I18N.Instance.Get("no_entries");
                    row.pointsTxt.text = string.Empty;
                    
                    highScoreRowObj.transform.SetParent(highScoreTableContainer.transform);
                    highScoreRowObj.transform.localScale = Vector2.one;
                }
            }
        } else {  
            // A failed request ends paging in the same way, and shows the no-entries row only when
            // nothing has been listed yet.
            moreDataAvailable = false;
            if(_page==1) {
                GameObject highScoreRowObj = Instantiate(highScoreRowPrefab) as GameObject;
                HighScoreRow row = highScoreRowObj.GetComponent<HighScoreRow>();

                row.rankTxt.text = string.Empty;
                row.aliasTxt.text = I18N.Instance.Get("no_entries");
                row.pointsTxt.text = string.Empty;

                highScoreRowObj.transform.SetParent(highScoreTableContainer.transform);
                highScoreRowObj.transform.localScale = Vector2.one;
            }
        }

        // Runs in every case, so the scroll handler may request again after the 2 s throttle while
        // more data is available.
        highScoreLoading = false;
        highScoreActivity.SetActive(false);
    }

    /// <summary>
    /// Builds the local table synchronously from HighScoreService, with every row under the
    /// player's alias; mode "local" stops scroll paging.
    /// </summary>
    public void LoadLocalHighScore()
    {
        for(int i=0;i<highScoreTableContainer.transform.childCount;i++)
        {
            Destroy(highScoreTableContainer.transform.GetChild(i).gameObject);
        }

        currentScoreRow = 1;
        mode = "local";

        List<int> scoresUnsorted = HighScoreService.Instance.GetLocalHighScores();
        // The negated comparison sorts highest first: [300, 1200, 50] becomes [1200, 300, 50].
        scoresUnsorted.Sort((a,b)=>-1*a.CompareTo(b));

        if(scoresUnsorted.Count > 0) {
            for(int j=0;j<scoresUnsorted.Count;j++)
            {
                GameObject highScoreRowObj = Instantiate(highScoreRowPrefab) as GameObject;
                HighScoreRow row = highScoreRowObj.GetComponent<HighScoreRow>();

                row.rankTxt.text = currentScoreRow + "";
                // A missing alias shows as an empty name.
                row.aliasTxt.text = (ApplicationModel.UserInfo.Alias ?? string.Empty).ToUpper();
                row.pointsTxt.text = scoresUnsorted[j] + "";

                highScoreRowObj.transform.SetParent(highScoreTableContainer.transform);
                highScoreRowObj.transform.localScale = Vector2.one;

                currentScoreRow++;
            }
        } else {
            GameObject highScoreRowObj = Instantiate(highScoreRowPrefab) as GameObject;
            HighScoreRow row = highScoreRowObj.GetComponent<HighScoreRow>();

            row.rankTxt.text = string.Empty;
            row.aliasTxt.text = I18N.Instance.Get("no_entries");
            row.pointsTxt.text = string.Empty;

            highScoreRowObj.transform.SetParent(highScoreTableContainer.transform);
            highScoreRowObj.transform.localScale = Vector2.one;
        }
    }

    /// <summary>
    /// Resets paging and highlight state before starting at page 1, so the rank counter and the
    /// highlighted row start fresh for the new table.
    /// </summary>
    public void LoadGeneralHighScore()
    {
        for(int i=0;i<highScoreTableContainer.transform.childCount;i++)
        {
            Destroy(highScoreTableContainer.transform.GetChild(i).gameObject);
        }

        bestUserScoreFound = false;
        bestUserScorePosition = null;
        page = 1;
        currentScoreRow = 1;
        moreDataAvailable = true;
        mode = "general";

        StartCoroutine(StartLoadHighScore(mode));
    }

    /// <summary>
    /// Does the same reset as LoadGeneralHighScore, but with the daily mode.
    /// </summary>
    public void LoadDailyHighScore()
    {
        for(int i=0;i<highScoreTableContainer.transform.childCount;i++)
        {
            Destroy(highScoreTableContainer.transform.GetChild(i).gameObject);
        }

        bestUserScoreFound = false;
        bestUserScorePosition = null;
        page = 1;
        currentScoreRow = 1;
        moreDataAvailable = true;

        mode = "daily";

        StartCoroutine(StartLoadHighScore(mode));
    }

    public void NextFriendOptionClicked()
    {
        // Wraps from the last option to the first; with the two entries of friendsOptionsList,
        // next and previous both just toggle between "friends" and "all".
        if(currenthighScoreTopOptionIndex == friendsOptionsList.Count-1) {
            currenthighScoreTopOptionIndex = 0;
        } else {
            currenthighScoreTopOptionIndex++;
        }
        friendsMode = friendsOptionsList[currenthighScoreTopOptionIndex];

        friendsOptionsTxt.text = I18N.Instance.Get("friendsOptions."+friendsOptionsList[currenthighScoreTopOptionIndex]);

        // Only the daily mode is reloaded as daily; any other mode, local included, reloads the
        // general table.
        if(mode == "daily") {
            LoadDailyHighScore();
        } else {
            LoadGeneralHighScore();
        }
    }

    public void PreviousFriendOptionClicked()
    {
        if(currenthighScoreTopOptionIndex == 0) {
            currenthighScoreTopOptionIndex = friendsOptionsList.Count-1;
        } else {
            currenthighScoreTopOptionIndex--;
        }
        friendsMode = friendsOptionsList[currenthighScoreTopOptionIndex];

        friendsOptionsTxt.text = I18N.Instance.Get("friendsOptions."+friendsOptionsList[currenthighScoreTopOptionIndex]);

        if(mode == "daily") {
            LoadDailyHighScore();
        } else {
            LoadGeneralHighScore();
        }
    }
    
    public void HighScoreScrollbarValueChanged()
    {
        // The vertical scrollbar reads 1 at the top and 0 at the bottom, so 0.2 or less means the
        // user is near the end. Together with the loading flag and the throttle, this requests at
        // most one page per two seconds. Example: scrolling to 0.15 at t=10 loads a page and
        // blocks new ones until t=12.
        if(highScoreLoading == false && highScoreScrollRect.verticalScrollbar.value <= 0.2f && mode != "local" && Time.unscaledTime > nextHighScorePage)
        {
            StartCoroutine(StartLoadHighScore(mode));
            nextHighScorePage = Time.unscaledTime + 2f;
        }
    }

    /// <summary>
    /// Scrolls from the top to the row's relative position: a row at local y -600 in a 3000-high
    /// table gives 1 - 600/3000 = 0.8. The short wait lets the layout place the rows before they
    /// are measured.
    /// </summary>
    IEnumerator ScrollToUserPosition(RectTransform position)
    {
        yield return new WaitForSeconds(0.1f);

        float tableHeight = highScoreTableContainer.GetComponent<RectTransform>().rect.height;

        iTween.ValueTo(gameObject, iTween.Hash(
            new object[] {
                "from",  1f,
                "to",  1-((position.localPosition.y*-1)/tableHeight),
                "onUpdate", "ScrollSmooth",
                "time", 0.5f
        }));
    }

    void ScrollSmooth(float value)
    {
        // Forcing a canvas update before and after keeps the layout current when the value is
        // applied, and redraws the content in the same frame.
        Canvas.ForceUpdateCanvases();
        highScoreScrollRect.verticalScrollbar.value = value;
        Canvas.ForceUpdateCanvases();
    }

    //--------------------------------------------------------Game Functions

    public void OnStartGameNormalClicked()
    {
        // The controls overlay is shown first while GetGameStarts returns 5 or less; from 6 on the
        // game starts directly. The callback passed in starts the game when the overlay is closed.
        if(ApplicationModel.GetGameStarts() > 5)
        {
            StartGameNormal();
        }
        else
        {
            ShowControlsOverlay(HideControlsOverlayNormalCallback);
        }
    }

    public void OnStartGameDailyClicked()
    {
        if(ApplicationModel.GetGameStarts() > 5)
        {
            StartGameDaily();
        }
        else
        {
            ShowControlsOverlay(HideControlsOverlayDailyCallback);
        }
    }

    private void StartGameNormal()
    {
        ApplicationModel.GameStarted();

        HandleDevInput();


        Time.timeScale = 1;
        SetRandomLoadingText();

        levelLoadingContainer.SetActive(true);
        
        // With no user, both services get a placeholder user with ID -1 in manual mode.
        if(ApplicationModel.UserInfo != null)
        {
            AchievementsService.Init(ApplicationModel.UserInfo);
            CardsService.Init(ApplicationModel.UserInfo);
        }
        else
        {
            AchievementsService.Init(new UserInfo(-1, null, UserInfo.LoginMode.Manual, null, false));
            CardsService.Init(new UserInfo(-1, null, UserInfo.LoginMode.Manual, null, false));
        }

        ApplicationModel.CurrentGameMode = GameMode.Normal;

        // Loads the scene at build index 1 in the background; the loading container stays up until
        // the new scene replaces this one.
        Application.LoadLevelAsync(1);

    }

    private void StartGameDaily()
    {
        // The name form has to be completed first; CreateManualUser then starts the run through
        // ManualRegisterSuccess.
        if(openManualUserOverlay)
        {
            nameChangeContainer.SetActive(true);
        }
        else
        {
            StartGameDailyInternal();
        }
    }

    private void StartGameDailyInternal()
    {
        ApplicationModel.GameStarted();

        HandleDevInput();

        Time.timeScale = 1;
        SetRandomLoadingText();

        levelLoadingContainer.SetActive(true);

        // The mode is set before the seed is fetched; the level loads only once a seed is there.
        ApplicationModel.CurrentGameMode = GameMode.DailyRun;
        StartCoroutine(GetDailySeed());
    }

    private void SetRandomLoadingText()
    {
        // Picks one of five loading messages, since the int Random.Range excludes 6.
        loadingDisclaimer.text = I18N.Instance.Get("loading_message."+UnityEngine.Random.Range(1,6));
    }

    IEnumerator GetDailySeed()
    {
        // Waits a frame so the loading container is drawn before the seed call, whose result is
        // assigned here directly.
        yield return null;

        ApplicationModel.Seed = UserService.Instance.GetDailySeed( ApplicationModel.UserInfo.UserName, ApplicationModel.UserInfo.Mode.ToString());

        // A null seed closes the loading screen and shows the connection error; the daily game
        // mode set before stays in ApplicationModel.
        if( ApplicationModel.Seed == null)
        {
            levelLoadingContainer.SetActive(false);
            DialogManager.Instance.ShowSubmitDialog(I18N.Instance.Get("error.title"),
                                         I18N.Instance.Get("error.no_inet_connection"),
                                         result => {});
        }

        else
        {
            Application.LoadLevelAsync(1);
        }
    }
    #endregion

    void Update()
    {
        // Set when a back press is handled this frame, so the bumper code below ignores that
        // frame.
        bool backPressed = false;

        // Back input is ignored while the splash shows, while Busy is set (controls overlay,
        // language change, card details) and while the Steam overlay is open.
        if(!SplashScreenActive && !Busy && !SteamManager.Instance.OverlayActive)
        {
            if(Input.GetKeyDown(KeyCode.Escape) ||
                InputManager.ActiveDevice.Action2.WasPressed)
            {
                backPressed = true;

                // The checks run in this order and only the first active screen is closed; on home
                // a back press does nothing.
                if(homeActive)
                {
                    //Do nothing.
                }
                else if(startGameActive)
                {
                    HideStartGameCotnainer();
                }
                else if(highScoreActive)
                {
                    ExitHighScore();
                }
                else if(settingsActive)
                {
                    OnCancelSettingsClicked();
                }
                else if(cardsActive)
                {
                    HideCards();
                }
                else if(creditsActive)
                {
                    HideCreditsContainer();
                }
            }
        }

        if(highScoreActive && !backPressed)
        {
            // Bumpers move between highscore tabs without wrap-around: at index 0 the left bumper
            // does nothing.
            if(InputManager.ActiveDevice.LeftBumper.WasPressed &&
                currentHighscoreHeaderIdx > 0)
            {
                currentHighscoreHeaderIdx--;
                highscoreHeaders[currentHighscoreHeaderIdx].GetComponent<Button>().Select();
            }
            else if(InputManager.ActiveDevice.RightBumper.WasPressed &&
                currentHighscoreHeaderIdx < highscoreHeaders.Length-1)
            {
                currentHighscoreHeaderIdx++;
                highscoreHeaders[currentHighscoreHeaderIdx].GetComponent<Button>().Select();
            }
        }


        // Keeps a selection alive for gamepad use: when something clears it, for example a mouse
        // click on empty space, the last selected object is selected again.
        if(EventSystem.current != null)
        {
            if(EventSystem.current.currentSelectedGameObject == null)
            {
                if(lastSelected != null)
                {
                    lastSelected.GetComponent<Selectable>().Select();
                }
            }
            else
            {
                lastSelected = EventSystem.current.currentSelectedGameObject;
            }
        }

        if(homeActive)
        {
            // The wheel reacts only beyond ±0.3, and at most once per 0.8 s of scaled time; wheel
            // up moves to the home button on the right, wheel down to the one on the left.
            float scrollWheel = Input.GetAxis("Mouse ScrollWheel");

            if(scrollWheel < -0.3f ||
                scrollWheel > 0.3f)
            {
                if(nextWheelNavigation < Time.time)
                {
                    if(scrollWheel > 0.0f)
                    {
                        RightHomeBtnClicked();
                    }
                    else
                    {
                        LeftHomeBtnClicked();
                    }

                    nextWheelNavigation = Time.time + 0.8f;
                }

            }
        }
    }

    /// <summary>
    /// Scaled time after which the next wheel step is allowed.
    /// </summary>
    private float nextWheelNavigation = 0f;

    private void DetailFormOpened()
    {
        // Hides the home arrow buttons while a sub-screen is open; DetailFormClosed shows them
        // again.
        arrowsContainer.SetActive(false);
    }

    private void DetailFormClosed()
    {
        arrowsContainer.SetActive(true);
    }

    /// <summary>
    /// Matches by ID; an unknown ID leaves both the label and currentLanguageIndex unchanged.
    /// </summary>
    private void SelectLanguage(string language) 
    {
        for(int i=0;i<languageList.Count;i++)
        {
            if(languageList[i].ID == language)
            {
                languageTxt.text = languageList[i].Name;
                currentLanguageIndex = i;
                break;
            }
        }
    }

    #region Settings

    public void ShowSettingsContainer()
    {
        // The panel starts one width to the right, and the controls are loaded from the saved
        // settings each time the screen opens.
        DetailFormOpened();

        settingsContainer.SetActive(true);
        settingsPanel.anchoredPosition = new Vector2(-panelSize.x*2, 0);
        MovePanelsLeft("ShowSettingsContainerComplete");

        musicVolumeSlider.value = ApplicationModel.Settings.MusicVolume;
        fullScreenToggle.isOn = Screen.fullScreen;
        sfxVolumeSlider.value = ApplicationModel.Settings.SfxVolume;

        SelectLanguage(ApplicationModel.Settings.Language);

        UnityEngine.Debug.Log("MenuSceneController -> ShowSettingsContainer -> CurrentResolution: " + Screen.width + "x" + Screen.height);
        // Finds the current screen size in the list. When it is not there, for example in a window
        // smaller than 1024x768, the index and the label keep their previous values.
        for(int i=0;i<resolutionList.Count;i++)
        {
            string[] txt = resolutionList[i].Split('x');
            int width = Convert.ToInt32(txt[0]);
            int height = Convert.ToInt32(txt[1]);

            if(Screen.width == width && Screen.height == height)
            {
                currentResolutionIndex = i;
                resolutionTxt.text = width +"x" + height;
                break;
            }
        }


        homeActive = false;
    }

    private void ShowSettingsContainerComplete()
    {
        homeContainer.SetActive(false);
        settingsActive = true;

        // Focus starts on the music slider.
        musicVolumeSlider.GetComponent<HighlightableSlider>().SetFocus();
        musicVolumeSlider.Select();
    }
   
    public void HideSettingsContainer()
    {
        // Uses the same double-press guard as HideCards.
        if(IsCloseDetailFormActive) {
            return;
        }

        DetailFormClosed();

        homeContainer.SetActive(true);

        // Picks a new unicorn line, so the bubble shows it in the language now active when home
        // comes back.
        unicornSpeechBubbleTxt.text = I18N.Instance.Get("unicorn.conversation."+UnityEngine.Random.Range(1,9));

        MovePanelsRight("HideSettingsContainerComplete");
        settingsActive = false;
        IsCloseDetailFormActive = true;
    }

    private void HideSettingsContainerComplete()
    {
        settingsContainer.SetActive(false);
        homeActive = true;

        settingsButton.Select();

        IsCloseDetailFormActive = false;
    }

    public void MusicVolumeChanged()
    {
        // Values below -28 dB snap to -80, the mixer's silence: -30 becomes -80, while -20 stays
        // -20. The change is heard at once but is stored only by SaveSettings.
        float value = musicVolumeSlider.value;
        if(value < -28)
        {
            value = -80;
        }
        musicMixerGroup.audioMixer.SetFloat("MusicVolume", value);

    }

    public void SfxVolumeChanged()
    {
        float value = sfxVolumeSlider.value;
        if(value < -28)
        {
            value = -80;
        }
        sfxMixerGroup.audioMixer.SetFloat("SfxVolume", value);

        // Plays the sound on this object as a sample of the new level, unless it is already
        // playing.
        if(!GetComponent<AudioSource>().isPlaying)
        {
            GetComponent<AudioSource>().Play();
        }
    }

    /// <summary>
    /// Waits 0.2 s so the spinner appears, then applies the language, refreshes the texts and
    /// reloads item and droppable card data in it. The finally block clears Busy and runs the
    /// callback even if one of these steps throws.
    /// </summary>
    IEnumerator ChangeLanguage(System.Action callback)
    {
        yield return new WaitForSeconds(0.2f);

        UnityEngine.Debug.Log("MenuScreenController -> ChangeLanguage: " + languageList[currentLanguageIndex].ID + " " + languageList[currentLanguageIndex].Name);
        try {
        languageTxt.text = languageList[currentLanguageIndex].Name;
        I18N.Instance.SetLanguage(languageList[currentLanguageIndex].ID);

        RefreshI18N();

        ItemFactory.Init(true);
        CardsService.Instance.LoadDroppableCards();

        generalActivityIndicator.SetActive(false);
        } finally {
            Busy = false;
            if(callback != null)
            {
                callback();
            }
        }
    }

    public void OnNextLanguageClicked()
    {
        // Busy is set before the change starts, so back input and the controls button wait for it;
        // the index wraps from the last language to the first.
        Busy = true;
        generalActivityIndicator.SetActive(true);
        if(currentLanguageIndex == languageList.Count-1)
        {
            currentLanguageIndex = 0;
        }
        else
        {
            currentLanguageIndex++;
        }

        StartCoroutine(ChangeLanguage(null));

        changeLanguage = true;
    }

    public void OnPreviousLanguageClicked()
    {
        Busy = true;
        generalActivityIndicator.SetActive(true);
        if(currentLanguageIndex == 0)
        {
            currentLanguageIndex = languageList.Count-1;
        }
        else
        {
            currentLanguageIndex--;
        }

        StartCoroutine(ChangeLanguage(null));

        changeLanguage = true;
    }

    /// <summary>
    /// Uses the same -28 dB snap as the sliders. The control type and the last argument are fixed,
    /// and the resolution is not part of this save: it is applied through Screen.SetResolution
    /// instead.
    /// </summary>
    private void SaveSettings()
    {
        float sfxVolume = sfxVolumeSlider.value;
        if(sfxVolume < -28)
        {
            sfxVolume = -80;
        } 

        float musicVolume = musicVolumeSlider.value;
        if(musicVolume < -28)
        {
            musicVolume = -80;
        }

        string[] resParts = resolutionList[currentResolutionIndex].Split('x');

        ApplicationModel.Settings.Save(musicVolume, sfxVolume, ApplicationModel.Settings.ControlType.Direct, languageList[currentLanguageIndex].ID, 0);
    }

    public void OnSaveSettingsClicked()
    {
        // Parses the shown label, such as "1280x720", into width and height; SetResolution is
        // called only if the size or the full-screen state differs from the current screen.
        string[] resParts = resolutionTxt.text.Split('x');
        int screenWidth = Convert.ToInt32(resParts[0]);
        int screenHeight = Convert.ToInt32(resParts[1]);

        if(Screen.width != screenWidth ||
            Screen.height != screenHeight ||
            fullScreenToggle.isOn != Screen.fullScreen)
        {
            Screen.SetResolution(screenWidth, screenHeight, fullScreenToggle.isOn);
        }

        // Saving comes before hiding, so the settings are stored by the time the panel slides
        // away.
        SaveSettings();
        HideSettingsContainer();
    }

    public void OnCancelSettingsClicked()
    {
        // Puts the controls back to the saved values and the resolution label back to the real
        // screen size, then reapplies the saved language; HideSettingsContainer runs as
        // ChangeLanguage's callback once that is done.
        musicVolumeSlider.value = ApplicationModel.Settings.MusicVolume;
        sfxVolumeSlider.value = ApplicationModel.Settings.SfxVolume;
        for(int i=0;i<resolutionList.Count;i++)
        {
            if(resolutionList[i] == Screen.width +"x" + Screen.height)
            {
                resolutionTxt.text = resolutionList[i];
                currentResolutionIndex = i;
                break;
            }
        }
        fullScreenToggle.isOn = Screen.fullScreen;

        UnityEngine.Debug.Log("MenuScreenController -> OnCancelSettingsClicked: " + ApplicationModel.Settings.Language);
        SelectLanguage(ApplicationModel.Settings.Language);
        StartCoroutine(ChangeLanguage(HideSettingsContainer));
    }

    private void OnApplicationQuit()
    {
        // Settings are stored on quit only while the settings screen is open, so changes pending
        // there are kept as if applied.
        if(settingsContainer.activeSelf) {
            SaveSettings();
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        // Mutes the master mix at -80 dB while the app is in the background and restores 0 dB when
        // focus returns.
        if(focus)
        {
            masterMixerGroup.audioMixer.SetFloat("MasterVolume",0);
        }
        else
        {
            masterMixerGroup.audioMixer.SetFloat("MasterVolume",-80);
        }
    }

    #endregion

    /// <summary>
    /// Redraws every localized label after a language change. The casts require these buttons and
    /// labels to be IconButton and TextI18N; any other type makes a cast throw
    /// InvalidCastException.
    /// </summary>
    public void RefreshI18N()
    {
        startGameBtnTxt.Refresh();
        startGameHeaderTxt.Refresh();
        startNormalGameBtnTxt.Refresh();
        startNormalGameDescTxt.Refresh();
        startDailyGameBtnTxt.Refresh();
        startDailyGameDescTxt.Refresh();
        highscoreHeaderTxt.Refresh();
        globalBtnTxt.Refresh();
        dailyBtnTxt.Refresh();
        localBtnTxt.Refresh();

        settingsHeaderTxt.Refresh();
        settingsVolumeTxt.Refresh();
        settingsMusicTxt.Refresh();
        settingsSFXTxt.Refresh();
        settingsLanguageTxt.Refresh();
        applyBtnTxt.Refresh();
        resetBtnTxt.Refresh();
        ((TextI18N)((IconButton)settingsButton).label).Refresh();
        ((TextI18N)highScoreBtnTxt).Refresh();
        resolutionHeaderTxt.Refresh();
        fullScreenTxt.Refresh();
        controlsBtnTxt.Refresh();
        shootTxt.Refresh();
        ultimateTxt.Refresh();
        ((TextI18N)((IconButton)creditsButton).label).Refresh();
        creditsHeaderTxt.Refresh();
        ((TextI18N)((IconButton)cardsButton).label).Refresh();
        cardsHeaterTxt.Refresh();
        ((TextI18N)achievementsButton.label).Refresh();
        ((TextI18N)((IconButton)exitButton).label).Refresh();
        
    }

    /// <summary>
    /// Card details open only on the cards screen, and not while another fade or overlay holds
    /// Busy.
    /// </summary>
    public bool IsCardDetailsShowable() 
    {
        return cardsActive && !Busy;
    }

    /// <summary>
    /// The switch callbacks handle the result; a failed switch only hides the splash.
    /// </summary>
    public void OnShowAchievementsClicked()
    {
        loginController.HandleShowAchievements(SocialSwitchSuccess, SocialSwitchFailed, FriendsLoaded);
    }

    #region CardDetails

    public void HideCardDetails()
    {
        // Focus returns to the card the details belong to before they are hidden.
        CurrentCardDetails.Parent.GetComponent<Button>().Select();

        CurrentCardDetails.HideMe();

        FadeOutCardDetails();

    }

    public void FadeOutCardDetails()
    {
        // The panel's button is switched off first, so clicks during the fade do nothing; when the
        // alpha reaches 0, the image is disabled and Busy is cleared.
        cardDetailsPanel.GetComponent<Button>().enabled = false;

        iTween.ValueTo( gameObject, iTween.Hash(
            new object[] {
                "from",  cardDetailsPanelImage.color.a,
                "to",  0f,
                "time", 0.5f,
                "onupdate", "FadeCardDetailsPanel",
                "oncomplete", "FadeOutCardDetailsPanelComplete",
        }));
    }

    public void FadeInCardDetails()
    {
        // Busy stays set while the details are visible, which keeps back input away from the cards
        // screen. The dimmed panel fades to 200/255 alpha, about 0.78, and its button becomes
        // clickable only when the fade ends.
        Busy = true;
        cardDetailsPanelImage.enabled = true;

        iTween.ValueTo( gameObject, iTween.Hash(
            new object[] {
                "from",  0f,
                "to",  200f/255f,
                "time", 0.5f,
                "onupdate", "FadeCardDetailsPanel",
                "oncomplete", "FadeInCardDetailsPanelComplete",
        }));
    }

    /// <summary>
    /// Set while a hide slide runs and cleared in its complete handler; the hide methods return
    /// early while it is set.
    /// </summary>
    private bool IsCloseDetailFormActive { get; set; }

    /// <summary>
    /// Keeps the panel black and changes only its alpha.
    /// </summary>
    void FadeCardDetailsPanel(float value)
    {
        cardDetailsPanelImage.color = new UnityEngine.Color(0, 0, 0, value);
    }

    public void FadeInCardDetailsPanelComplete()
    {
        cardDetailsPanel.GetComponent<Button>().enabled = true;
    }

    private void FadeOutCardDetailsPanelComplete()
    {
        cardDetailsPanelImage.enabled = false;
        Busy = false;
    }

    #endregion

    #region homebuttonanimations

    public void HomeBtnSelected(GameObject selected)
    {
        // Stops the previous named tweens so quick selection changes do not fight. The slider
        // moves to minus the button's local x, which centres it: a button at x 400 puts the slider
        // at -400.
        iTween.StopByName("homebtnmove");
        iTween.StopByName("homebtnupscale");
        iTween.ValueTo( gameObject, iTween.Hash(
            new object[] {
                "name", "homebtnmove",
                "from",  sliderContainer.localPosition.x,
                "to", -selected.GetComponent<RectTransform>().localPosition.x,
                "time", 0.3f,
                "onupdate", "SliderMoveUpdate",
                "easetype", iTween.EaseType.easeOutQuart
        }));

        iTween.ScaleTo(selected, iTween.Hash(new object[] {
            "name", "homebtnupscale",
            "scale", new Vector3(1f,1f,0f),
            "time", 0.4f,
            "easetype", iTween.EaseType.easeOutQuart
        }));

        // Keeps currentBtnIdx on the selected button, so arrows and wheel carry on from a mouse
        // selection.
        for(int i=0;i<homeBtns.Length;i++)
        {
            if(selected == homeBtns[i].gameObject)
            {
                currentBtnIdx = i;
                break;
            }
        }
    }

    public void HomeBtnDeselected(GameObject deselected)
    {
        // Deselected buttons shrink back to 0.7, while the selected one grows to 1.
        iTween.ScaleTo(deselected, iTween.Hash(new object[] {
            "scale", new Vector3(0.7f,0.7f,0f),
            "time", 0.4f,
            "easetype", iTween.EaseType.easeOutQuart
        }));
    }

    void SliderMoveUpdate(float value)
    {
        sliderContainer.localPosition = new Vector3(value, 
            sliderContainer.localPosition.y);
    }

    public void SliderSelected(Image indicator)
    {
        // The indicator gets a faint white of 61/255 alpha, about 0.24, when selected, and is made
        // fully transparent again when deselected.
        indicator.color = new UnityEngine.Color(1f,1f,1f, 61f/255f);
    }

    public void SliderDeselected(Image indicator)
    {
        indicator.color = new UnityEngine.Color(1f,1f,1f, 0f);
    }

    public void HighscoreHeaderSelected(Button btn)
    {
        // Slides the tab strip to centre the chosen header, grows it slightly, shows it at full
        // opacity and loads its table.
        iTween.StopByName("highscorebtnmove");
        iTween.StopByName("highscorebtnupscale");
        iTween.ValueTo( gameObject, iTween.Hash(
            new object[] {
                "name", "highscorebtnmove",
                "from",  highscoreSlidingHeader.localPosition.x,
                "to", -btn.GetComponent<RectTransform>().localPosition.x,
                "time", 0.3f,
                "onupdate", "HighScoreHeaderMoveUpdate",
                "oncomplete", "HighScoreHeaderMoveComplete",
                "easetype", iTween.EaseType.easeOutQuart
        }));

        iTween.ScaleTo(btn.gameObject, iTween.Hash(new object[] {
            "name", "highscorebtnupscale",
            "scale", new Vector3(1.01f,1.01f,0f),
            "time", 0.4f,
            "easetype", iTween.EaseType.easeOutQuart
        }));

        TextI18N hdr = btn.GetComponent<TextI18N>();
        hdr.color = new Color(1,1,1,1);

        HandleHighScoreChange(btn.gameObject.name);


        // Navigation is a struct, so it is copied, changed and assigned back; up from the
        // scrollbar then leads to the active tab.
        Navigation holdNavigation = highScoreScrollBar.navigation;
        holdNavigation.selectOnUp = btn;
        highScoreScrollBar.navigation = holdNavigation;
    }

    private void HandleHighScoreChange(string goName)
    {
        // Selecting the same header again does not reload its table.
        if(currentHeader == goName)
        {
            return;
        }

        // An unknown name changes neither the index nor the table, but still becomes
        // currentHeader.
        switch(goName)
        {
            case "GlobalHighscoreHeader":
                currentHighscoreHeaderIdx = 1;
                LoadGeneralHighScore();
                break;
            case "LocalHighscoreHeader":
                currentHighscoreHeaderIdx = 0;
                LoadLocalHighScore();
                break;
            case "DailyHighscoreHeader":
                currentHighscoreHeaderIdx = 2;
                LoadDailyHighScore();
                break;
        }

        currentHeader = goName;
    }

    /// <summary>
    /// Name of the header whose table is shown; null until the first header is handled.
    /// </summary>
    string currentHeader = null;

    public void HighscoreHeaderDeselected(Button btn)
    {
        bool found = false;

        // The header is dimmed only when the selection moved to another header, so moving down
        // into the table keeps the active tab bright.
        for( int i=0;i<highscoreHeaders.Length;i++)
        {
            if(highscoreHeaders[i].gameObject == EventSystem.current.currentSelectedGameObject)
            {
                found = true;
                break;
            }
        }

        if(found)
        {
            iTween.ScaleTo(btn.gameObject, iTween.Hash(new object[] {
                "scale", new Vector3(0.7f,0.7f,0f),
                "time", 0.4f,
                "easetype", iTween.EaseType.easeOutQuart
            }));

            TextI18N hdr = btn.GetComponent<TextI18N>();
            hdr.color = new Color(1,1,1,0.2784314f);
            hdr.transform.localScale = new Vector2(0.7f, 0.7f);
        }
    }

    /// <summary>
    /// onupdate receiver for the header slide, writing the tweened x.
    /// </summary>
    void HighScoreHeaderMoveUpdate(float value)
    {
        highscoreSlidingHeader.localPosition = new Vector3(value, 
            sliderContainer.localPosition.y);
    }

    public void HomeBtnHovered(Button hover)
    {
    }

    public void RightHomeBtnClicked()
    {
        // No wrap-around: at the last button a right press does nothing. The Select call leads to
        // HomeBtnSelected, which moves the slider.
        if(currentBtnIdx < homeBtns.Length-1)
        {
            currentBtnIdx++;
            UnityEngine.Debug.Log("Will select Button with Idx: " + currentBtnIdx);
            homeBtns[currentBtnIdx].Select();
        }
    }

    public void LeftHomeBtnClicked()
    {
        if(currentBtnIdx > 0)
        {
            currentBtnIdx--;
            UnityEngine.Debug.Log("Will select Button with Idx: " + currentBtnIdx);
            homeBtns[currentBtnIdx].Select();
        }
    }

    #endregion  

    public void OnNextResolutionClicked()
    {
        // Clamped at the end of the list. The label is rewritten either way, and the choice only
        // takes effect when settings are applied.
        if(currentResolutionIndex +1 < resolutionList.Count)
        {
            currentResolutionIndex++;
            HandleResolutionChanged(resolutionList[currentResolutionIndex]);
        }

          resolutionTxt.text = resolutionList[currentResolutionIndex]; 

        changeResolution = true;
    }

    public void OnPreviousResolutionClicked()
    {
        if(currentResolutionIndex >0)
        {
            currentResolutionIndex--;  
            HandleResolutionChanged(resolutionList[currentResolutionIndex]);
        }

           resolutionTxt.text = resolutionList[currentResolutionIndex]; 

        changeResolution = true;
    }

    private void HandleResolutionChanged(string res)
    { }

    public void OnFullScreenToggleChanged()
    { }

    public void OnControlsButtonClicked()
    {
        // Ignored while Busy, so the overlay cannot be opened over a language change or over
        // itself.
        if(Busy) {
            return;
        }
        ShowControlsOverlay(HideControlsOverlaySettingsCallback);
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void ShowControlsOverlay(System.Action callback)
    {
        UnityEngine.Debug.Log("MenuScreenController -> ShowControlsOverlay: " + callback);
        // Busy blocks back input while the overlay shows; the callback is stored on the overlay
        // and run by HideControlsOverlay.
        Busy = true;
        controlsOverlay.SetActive(true);
        controlsOverlay.GetComponent<ControlsOverlayController>().OnHideCallback = callback;

        controlsOverlay.GetComponent<Button>().Select();
    }

    public void HideControlsOverlay()
    {
        UnityEngine.Debug.Log("MenuScreenController -> HideControlsOverlay");
        // Busy is cleared before the callback, which may start a game or reselect the controls
        // button; the overlay is switched off after it.
        Busy = false;
        controlsOverlay.GetComponent<ControlsOverlayController>().OnHideCallback();
        controlsOverlay.SetActive(false);
    }

    public void HideControlsOverlayDailyCallback()
    {
        StartGameDaily();
    }

    public void HideControlsOverlayNormalCallback()
    {
        StartGameNormal();
    }

    public void HideControlsOverlaySettingsCallback()
    {
        UnityEngine.Debug.Log("MenuScreenController -> HideControlsOverlaySettingsCallback");

        // Reselects the controls button after 0.1 s, once the overlay is gone.
        StartCoroutine(SelectDelayed(controlsBtn));
    }

    IEnumerator SelectDelayed(Selectable o)
    {
        yield return new WaitForSeconds(0.1f);
        o.Select();
    }

    void OnDestroy()
    {
        UnityEngine.Debug.Log("MenuScreenController -> OnDestroy");
        // Matches AddObserver in Awake.
        SteamManager.Instance.RemoveObserver(this);
    }

    public void OnAlrenixLogoClicked()
    {
        Application.OpenURL("http://www.publisher.example/");
    }

    public void OnPridaLixLogoClicked()
    {
        Application.OpenURL("http://www.studio.example/");
    }

    /// <summary>
    /// Pairs a language ID with the name the settings screen shows for it.
    /// </summary>
    public class LanguageEntry
    {
        public LanguageEntry(string id, string name)
        {
            // Names are upper-cased once here, so "Deutsch" is shown as "DEUTSCH".
            Name = name.ToUpper();
            ID = id;
        }

        public string Name { get; set; }
        public string ID { get; set; }
    }
}
