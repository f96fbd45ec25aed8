// Scene 0, the menu: the objects, serialized values and Button wiring that the scene file held.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Headless;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	/// <summary>
	/// Builds the menu scene: the SteamManager flag, camera, services and LoginController, plus a
	/// canvas holding the MenuScreenController. The canvas also holds the splash, home, start-game,
	/// name-change, high-score, cards, settings, credits, controls and level-loading panels. The
	/// controller's object is inactive while it is built and is switched on only at the end, after
	/// Fill, so its scripts start with their fields assigned. Most panels start inactive through
	/// Panel or an explicit SetActive(false). The Camera, Mixers, Label and OnSelect helpers are
	/// public and shared with other scenes; the rest are private builders for icon buttons, panels
	/// and sliders.
	/// </summary>
	public static class MenuScene
	{
		/// <summary>
		/// Create copies this into SteamManager.useSteam, so it must be set before Create runs.
		/// </summary>
		public static bool UseSteam;

		public static void Create()
		{
			var steam = Obj("SteamManager").AddComponent<SteamManager>();
			steam.useSteam = UseSteam;
			Camera("Main Camera");
			var events = Obj("EventSystem").AddComponent<EventSystem>();
			Obj("HttpService").AddComponent<HttpService>();
			Obj("NCProtector").AddComponent<NCProtector>();
			var login = Obj("LoginController").AddComponent<LoginController>();

			var canvas = Obj("Canvas", null, true);
			var menuGO = Obj("MenuScreenController", canvas.transform, true);
			// Deactivated before MenuScreenController is added, so the controller's Awake and
			// OnEnable wait until activation at the end of Create.
			menuGO.SetActive(false);
			var menu = menuGO.AddComponent<MenuScreenController>();
			menuGO.AddComponent<AudioSource>();
			menu.loginController = login;
			menu.eventSystem = events;
			Mixers(out menu.masterMixerGroup, out menu.musicMixerGroup, out menu.sfxMixerGroup);

			var splash = Obj("Splash", canvas.transform, true);
			menu.splashAnimator = splash.AddComponent<Animator>();
			AnimationEvents.AddAction(menu.splashAnimator, "hide", 1f, go => go.SetActive(false));
			Label("splashTitle", splash.transform, "splash.title");
			splash.SetActive(false);

			// Home
			var home = Obj("homeContainer", canvas.transform, true);
			menu.homeContainer = home;
			menu.homePanel = (RectTransform)home.transform;
			menu.homePanel.sizeDelta = new Vector2(1080, 1920);
			// Two fields hold the same button. The cast holds because IconButton always sets label
			// to a TextI18N from Label.
			menu.startGameButton = menu.startGameBtn = IconButton("startGameButton", home.transform, "home.start", menu.ShowStartGameContainer);
			menu.startGameBtnTxt = (TextI18N)menu.startGameBtn.label;
			var highscore = IconButton("highscoreButton", home.transform, "home.highscore", menu.HighScoreBtnClicked);
			menu.highscoreButton = menu.highScoreBtn = highscore;
			menu.highScoreBtnTxt = highscore.label;
			menu.cardsButton = menu.showCardsBtn = IconButton("cardsButton", home.transform, "home.cards", menu.ShowCards);
			menu.achievementsButton = menu.showAchievementsBtn = IconButton("achievementsButton", home.transform, "home.achievements", menu.OnShowAchievementsClicked);
			menu.settingsButton = IconButton("settingsButton", home.transform, "home.settings", menu.ShowSettingsContainer);
			menu.creditsButton = IconButton("creditsButton", home.transform, "home.credits", menu.ShowCreditsContainer);
			menu.exitButton = IconButton("exitButton", home.transform, "home.exit", menu.ExitGame);
			// The daily start field is the same button as the normal start button.
			menu.startDailyButton = menu.startGameButton;
			// This order (settings, highscore, start, cards, achievements, credits, exit) differs
			// from the creation order above.
			menu.homeBtns = new Button[] { menu.settingsButton, menu.highscoreButton, menu.startGameButton, menu.cardsButton, menu.achievementsButton, menu.creditsButton, menu.exitButton };
			foreach (var b in menu.homeBtns)
			{
				var go = b.gameObject;
				// go is declared inside the loop, so each pair of lambdas captures its own
				// button's object.
				OnSelect(go, () => menu.HomeBtnSelected(go), () => menu.HomeBtnDeselected(go));
			}
			// These buttons are wired but not stored in any field.
			Button("rightHomeBtn", home.transform, menu.RightHomeBtnClicked);
			Button("leftHomeBtn", home.transform, menu.LeftHomeBtnClicked);
			Button("alrenixLogo", home.transform, menu.OnAlrenixLogoClicked);
			Button("pridaLixLogo", home.transform, menu.OnPridaLixLogoClicked);
			menu.unicornSpeechBubble = (RectTransform)Obj("unicornSpeechBubble", home.transform, true).transform;
			menu.unicornSpeechBubble.gameObject.AddComponent<ContentSizeFitter>();
			AnimationEvents.AddAction(menu.unicornSpeechBubble.gameObject.AddComponent<Animator>(), "hide", 0.3f, go => go.SetActive(false));
			menu.unicornSpeechBubbleTxt = Add<Text>("unicornSpeechBubbleTxt", menu.unicornSpeechBubble);

			// Start game
			var start = Panel(canvas, "startGameContainer", out menu.startGamePanel);
			menu.startGameContainer = start;
			menu.startGameHeaderTxt = Label("startGameHeaderTxt", start.transform, "start.header");
			menu.startNormalGameBtn = IconButton("startNormalGameBtn", start.transform, "start.normal", menu.OnStartGameNormalClicked);
			menu.startNormalGameBtnTxt = (TextI18N)menu.startNormalGameBtn.label;
			menu.startDailyGameBtn = IconButton("startDailyGameBtn", start.transform, "start.daily", menu.OnStartGameDailyClicked);
			menu.startDailyGameBtnTxt = (TextI18N)menu.startDailyGameBtn.label;
			menu.startNormalGameDescTxt = Label("startNormalGameDescTxt", start.transform, "start.normal.desc");
			menu.startDailyGameDescTxt = Label("startDailyGameDescTxt", start.transform, "start.daily.desc");
			// The daily button also gets an Animator and an Image of its own.
			menu.startDailyGameBtnAnim = menu.startDailyGameBtn.gameObject.AddComponent<Animator>();
			menu.startDailyGameBtnImage = menu.startDailyGameBtn.gameObject.AddComponent<Image>();
			Button("startGameBackBtn", start.transform, menu.HideStartGameCotnainer);
			var dev = Obj("devInput", start.transform, true);
			menu.room = Add<InputField>("room", dev.transform);
			menu.difficulty = Add<InputField>("difficulty", dev.transform);
			// The start panel's devInput child holds two input fields and three toggles.
			menu.generateRandomLoot = Add<Toggle>("generateRandomLoot", dev.transform);
			menu.isTestBoss = Add<Toggle>("isTestBoss", dev.transform);
			menu.generateMoreRandomLoot = Add<Toggle>("generateMoreRandomLoot", dev.transform);

			// Name change
			var names = Obj("nameChangeContainer", canvas.transform, true);
			menu.nameChangeContainer = names;
			menu.nameInput = Add<InputField>("nameInput", names.transform);
			Button("createUserBtn", names.transform, menu.OnCreateManualUserBtnClicked);
			var cancel = Button("cancelUserBtn", names.transform, menu.OnCreateManualUserCancelBtnClicked);
			// Cancel has a second listener that also hides the name-change container.
			cancel.onClick.AddListener(() => names.SetActive(false));
			names.SetActive(false);

			// High scores
			var hs = Panel(canvas, "highscoreContainer", out menu.highscorePanel);
			menu.highscoreContainer = hs;
			menu.highscoreHeaderTxt = Label("highscoreHeaderTxt", hs.transform, "highscore.header");
			var headers = new List<TextI18N>();
			foreach (var h in new[] { "LocalHighscoreHeader", "GlobalHighscoreHeader", "DailyHighscoreHeader" })
			{
				// The key comes from the object name. For example, "LocalHighscoreHeader" loses
				// "HighscoreHeader", becomes "local", and gives "highscore.local".
				var label = Label(h, hs.transform, "highscore." + h.Replace("HighscoreHeader", "").ToLower());
				var b = label.gameObject.AddComponent<Button>();
				// Clicking a header selects its button, which fires the Select entry added by
				// OnSelect.
				b.onClick.AddListener(b.Select);
				OnSelect(b.gameObject, () => menu.HighscoreHeaderSelected(b), () => menu.HighscoreHeaderDeselected(b));
				headers.Add(label);
			}
			menu.highscoreHeaders = headers.ToArray();
			// Indices 0, 1 and 2 follow the local, global, daily order of the name array.
			menu.localBtnTxt = headers[0]; menu.globalBtnTxt = headers[1]; menu.dailyBtnTxt = headers[2];
			menu.highScoreTableContainer = Obj("highScoreTableContainer", hs.transform, true);
			menu.highScoreScrollRect = Add<ScrollRect>("highScoreScrollRect", hs.transform);
			menu.highScoreScrollBar = Add<ScrollbarGamePad>("highScoreScrollBar", hs.transform);
			// The scrollbar drives the scroll rect vertically. The change listener ignores the
			// value and just notifies the controller.
			menu.highScoreScrollRect.verticalScrollbar = menu.highScoreScrollBar;
			menu.highScoreScrollBar.onValueChanged.AddListener(v => menu.HighScoreScrollbarValueChanged());
			menu.friendsOptions = Obj("friendsOptions", hs.transform, true);
			menu.friendsOptionsTxt = Add<Text>("friendsOptionsTxt", menu.friendsOptions.transform);
			Button("nextFriendOption", menu.friendsOptions.transform, menu.NextFriendOptionClicked);
			Button("previousFriendOption", menu.friendsOptions.transform, menu.PreviousFriendOptionClicked);
			Button("highscoreBackBtn", hs.transform, menu.ExitHighScore);
			menu.highScoreRowPrefab = Prefab("HighScoreRow", go =>
			{
				go.AddComponent<RectTransform>();
				var row = go.AddComponent<HighScoreRow>();
				row.rankTxt = Add<Text>("rank", go.transform);
				row.aliasTxt = Add<Text>("alias", go.transform);
				row.pointsTxt = Add<Text>("points", go.transform);
				row.highlight = Obj("highlight", go.transform, true);
				// Row clones start with their highlight hidden.
				row.highlight.SetActive(false);
			});

			// Cards
			var cards = Panel(canvas, "cardsContainer", out menu.cardsPanel);
			menu.cardsContainer = cards;
			menu.cardsHeaterTxt = Label("cardsHeaterTxt", cards.transform, "cards.header");
			menu.cardsTable = Obj("cardsTable", cards.transform, true);
			menu.cardsTable.AddComponent<GridLayoutGroup>();
			var details = Button("cardDetailsPanel", cards.transform, menu.HideCardDetails);
			menu.cardDetailsPanel = details.transform;
			menu.cardDetailsPanelImage = details.gameObject.AddComponent<Image>();
			// The chained assignment disables both the details image and the details button.
			menu.cardDetailsPanelImage.enabled = details.enabled = false;
			Button("cardsBackBtn", cards.transform, menu.HideCards);
			// This prefab is kept only in a local, so only Card clones refer to it.
			var cardDetailsPrefab = Prefab("CardDetails", go =>
			{
				go.AddComponent<RectTransform>();
				go.AddComponent<Image>();
				var ctrl = go.AddComponent<CardDetailsController>();
				var b = go.AddComponent<Button>();
				b.onClick.AddListener(ctrl.HideDetails);
				Fill(ctrl, 0);
			});
			menu.cardPrefab = Prefab("Card", go =>
			{
				go.AddComponent<RectTransform>();
				var ctrl = go.AddComponent<CardUIController>();
				ctrl.cardDetailsPrefab = cardDetailsPrefab;
				// Every card clone holds a reference to this scene's menu controller.
				ctrl.menuController = menu;
				go.AddComponent<HighlightableCard>().toScale = go.transform;
				go.AddComponent<Button>().onClick.AddListener(ctrl.ShowCardDetails);
				ctrl.cardCount = Add<Text>("cardCount", Obj("badge", go.transform, true).transform);
				Fill(ctrl, 0);
			});
			// Unknown cards get a button with no listener.
			menu.unknownCardPrefab = Prefab("UnknownCard", go =>
			{
				go.AddComponent<RectTransform>();
				go.AddComponent<HighlightableCard>().toScale = go.transform;
				go.AddComponent<Button>();
			});

			// Settings
			var settings = Panel(canvas, "settingsContainer", out menu.settingsPanel);
			menu.settingsContainer = settings;
			menu.settingsHeaderTxt = Label("settingsHeaderTxt", settings.transform, "settings.header");
			menu.settingsVolumeTxt = Label("settingsVolumeTxt", settings.transform, "settings.volume");
			menu.settingsMusicTxt = Label("settingsMusicTxt", settings.transform, "settings.music");
			menu.settingsSFXTxt = Label("settingsSFXTxt", settings.transform, "settings.sfx");
			menu.settingsLanguageTxt = Label("settingsLanguageTxt", settings.transform, "settings.language");
			menu.resolutionHeaderTxt = Label("resolutionHeaderTxt", settings.transform, "settings.resolution");
			menu.fullScreenTxt = Label("fullScreenTxt", settings.transform, "settings.fullscreen");
			// Both volume sliders use the range -40 to 0 from Slider.
			menu.musicVolumeSlider = Slider("musicVolumeSlider", settings.transform, menu.MusicVolumeChanged);
			menu.sfxVolumeSlider = Slider("sfxVolumeSlider", settings.transform, menu.SfxVolumeChanged);
			menu.languageTxt = Add<Text>("languageTxt", settings.transform);
			Button("nextLanguageBtn", settings.transform, menu.OnNextLanguageClicked);
			Button("previousLanguageBtn", settings.transform, menu.OnPreviousLanguageClicked);
			menu.resolutionTxt = Add<Text>("resolutionTxt", settings.transform);
			Button("nextResolutionBtn", settings.transform, menu.OnNextResolutionClicked);
			Button("previousResolutionBtn", settings.transform, menu.OnPreviousResolutionClicked);
			menu.fullScreenToggle = Add<Toggle>("fullScreenToggle", settings.transform);
			menu.fullScreenToggle.onValueChanged.AddListener(v => menu.OnFullScreenToggleChanged());
			// The TextI18N goes on the button's own object, and its key is set right after.
			menu.applyBtnTxt = Button("applyBtn", settings.transform, menu.OnSaveSettingsClicked).gameObject.AddComponent<TextI18N>();
			menu.applyBtnTxt.key = "settings.apply";
			menu.resetBtnTxt = Button("resetBtn", settings.transform, menu.OnCancelSettingsClicked).gameObject.AddComponent<TextI18N>();
			menu.resetBtnTxt.key = "settings.reset";
			menu.controlsBtn = Button("controlsBtn", settings.transform, menu.OnControlsButtonClicked);
			menu.controlsBtnTxt = Label("controlsBtnTxt", menu.controlsBtn.transform, "settings.controls");

			// Credits
			var credits = Panel(canvas, "creditsContainer", out menu.creditsPanel);
			menu.creditsContainer = credits;
			menu.creditsHeaderTxt = Label("creditsHeaderTxt", credits.transform, "credits.header");
			menu.creditsBtnTxt = Label("creditsBtnTxt", credits.transform, "home.credits");
			menu.namesTxt = Add<Text>("namesTxt", credits.transform);
			// The credits names text is set to three lines.
			menu.namesTxt.text = "Programming\nArt\nMusic";
			menu.creditsScrollbar = Add<ScrollbarGamePad>("creditsScrollbar", credits.transform);
			Button("creditsBackBtn", credits.transform, menu.HideCreditsContainer);

			// Controls overlay
			var controls = Obj("controlsOverlay", canvas.transform, true);
			menu.controlsOverlay = controls;
			// The whole overlay is a button, so clicking anywhere on it hides it.
			controls.AddComponent<ControlsOverlayController>().menuController = menu;
			controls.AddComponent<Button>().onClick.AddListener(menu.HideControlsOverlay);
			menu.shootTxt = Label("shootTxt", controls.transform, "controls.shoot");
			menu.ultimateTxt = Label("ultimateTxt", controls.transform, "controls.ultimate");
			controls.SetActive(false);

			menu.levelLoadingContainer = Obj("levelLoadingContainer", canvas.transform, true);
			menu.loadingDisclaimer = Add<Text>("loadingDisclaimer", menu.levelLoadingContainer.transform);
			menu.levelLoadingContainer.SetActive(false);

			// Depth 1 blanks the controller's remaining references before the object is switched
			// on.
			Fill(menu, 1);
			menuGO.SetActive(true);
		}

		/// <summary>
		/// Tagged MainCamera so Camera.main finds it. It sits at z -10, in front of objects at z 0,
		/// with orthographicSize 5.
		/// </summary>
		public static Camera Camera(string name)
		{
			var cam = Obj(name).AddComponent<Camera>();
			cam.tag = "MainCamera";
			cam.orthographicSize = 5f;
			cam.transform.position = new Vector3(0, 0, -10);
			return cam;
		}

		/// <summary>
		/// Each call makes a new mixer, with three groups that all point to it.
		/// </summary>
		public static void Mixers(out AudioMixerGroup master, out AudioMixerGroup music, out AudioMixerGroup sfx)
		{
			var mixer = new AudioMixer { name = "Mixer" };
			master = new AudioMixerGroup { name = "Master", audioMixer = mixer };
			music = new AudioMixerGroup { name = "Music", audioMixer = mixer };
			sfx = new AudioMixerGroup { name = "Sfx", audioMixer = mixer };
		}

		/// <summary>
		/// A localized text whose key is set right after creation.
		/// </summary>
		public static TextI18N Label(string name, Transform parent, string key)
		{
			var t = Add<TextI18N>(name, parent);
			t.key = key;
			return t;
		}

		/// <summary>
		/// An IconButton with a label child named name plus "Txt" and an icon child named name plus
		/// "Icon".
		/// </summary>
		static IconButton IconButton(string name, Transform parent, string key, UnityEngine.Events.UnityAction onClick)
		{
			var b = Button<IconButton>(name, parent, onClick);
			b.label = Label(name + "Txt", b.transform, key);
			b.icon = Add<Image>(name + "Icon", b.transform);
			return b;
		}

		/// <summary>
		/// Panels share the home panel's 1080 by 1920 size and start inactive.
		/// </summary>
		static GameObject Panel(GameObject canvas, string name, out RectTransform panel)
		{
			var go = Obj(name, canvas.transform, true);
			panel = (RectTransform)go.transform;
			panel.sizeDelta = new Vector2(1080, 1920);
			go.SetActive(false);
			return go;
		}

		/// <summary>
		/// The value-change listener drops the new value and calls onChange. A HighlightableSlider
		/// gets an indicator image child.
		/// </summary>
		static Slider Slider(string name, Transform parent, UnityEngine.Events.UnityAction onChange)
		{
			var s = Add<Slider>(name, parent);
			s.minValue = -40; s.maxValue = 0;
			s.onValueChanged.AddListener(v => onChange());
			var h = s.gameObject.AddComponent<HighlightableSlider>();
			h.highlightIndicator = Add<Image>(name + "Highlight", s.transform);
			return s;
		}

		/// <summary>An EventTrigger with Select and Deselect entries, as the scene wired them.</summary>
		public static void OnSelect(GameObject go, System.Action select, System.Action deselect)
		{
			// One EventTrigger per call with one Select and one Deselect entry; the event data
			// passed to each callback is ignored.
			var trigger = go.AddComponent<EventTrigger>();
			var s = new EventTrigger.Entry { eventID = EventTriggerType.Select };
			s.callback.AddListener(d => select());
			var d2 = new EventTrigger.Entry { eventID = EventTriggerType.Deselect };
			d2.callback.AddListener(d => deselect());
			trigger.triggers.Add(s);
			trigger.triggers.Add(d2);
		}
	}
}
