/*
 * Drives the menu scene headlessly through the shared Harness and checks sign-in, navigation,
 * settings, credits, achievements and the start-up quit checks. Each test calls Start, optionally
 * with online, steam or a beforeStart callback that writes PlayerPrefs before the scene boots. It
 * then advances time and input with Run commands such as wait, click, key, wheel and type. State
 * is read back through Find, Field, Engine, Log and Screen. Tests that need a second boot call
 * Dispose before calling Start again.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Harness
{
    /// <summary>
    /// This is a getter that calls Find on every access, so after Dispose and a new Start it
    /// resolves against the new scene rather than holding the old controller.
    /// </summary>
    MenuScreenController Menu { get { return Find<MenuScreenController>("MenuScreenController"); } }

    [Fact]
    public void NewUserSignsInOnlineAsPlaceholderAndDailyAsksForAName()
    {
        Start(online: true);
        Run("wait 6");
        // With no stored user, an online boot keeps the placeholder ID -1 but still marks the user
        // online and unlocks the high-score button. The log records the failed social
        // registration.
        Assert.Equal(-1, ApplicationModel.UserInfo.UserID);
        Assert.True(ApplicationModel.UserInfo.IsOnline);
        Assert.True(Find<IconButton>("highscoreButton").interactable);
        Assert.Contains("SocialRegisterFailed online: True", Log);

        // Choosing the daily run with the placeholder user ends with the name prompt shown instead
        // of a started run.
        Run("click startGameButton", "wait 1", "click startDailyGameBtn", "key Space", "wait 1");
        Assert.True(Engine.Find("nameChangeContainer").activeSelf);
    }

    [Fact]
    public void ExistingManualUserSignsInFromPrefs()
    {
        // ManualUser stores ID 7 and a name before boot. Sign-in then reads them back from
        // PlayerPrefs, and the daily button becomes interactable.
        Start(online: true, beforeStart: () => ManualUser(7, "Anna"));
        Run("wait 6");
        Assert.Equal(7, ApplicationModel.UserInfo.UserID);
        Assert.Equal("Anna", ApplicationModel.UserInfo.UserName);
        Assert.True(ApplicationModel.UserInfo.IsOnline);
        Assert.True(Find<IconButton>("startDailyGameBtn").interactable);
    }

    [Fact]
    public void OfflineSignInWipesANewUserAndKeepsAnExistingOne()
    {
        // Offline, a stored ID with no name or login mode is treated as a new user. Its UserID key
        // is deleted and high scores stay locked.
        Start(beforeStart: () => PlayerPrefs.SetInt("UserID", 3));
        Run("wait 6");
        Assert.False(ApplicationModel.UserInfo.IsOnline);
        Assert.False(PlayerPrefs.HasKey("UserID"));
        Assert.False(Find<IconButton>("highscoreButton").interactable);

        // Dispose ends the first boot so the second Start builds a new scene with its own
        // beforeStart.
        Dispose();
        // An offline boot keeps a complete manual user's ID and name, but the daily button stays
        // locked.
        Start(beforeStart: () => ManualUser(7, "Anna"));
        Run("wait 6");
        Assert.Equal(7, ApplicationModel.UserInfo.UserID);
        Assert.False(ApplicationModel.UserInfo.IsOnline);
        Assert.Equal("Anna", PlayerPrefs.GetString("UserName"));
        Assert.False(Find<IconButton>("startDailyGameBtn").interactable);
    }

    [Fact]
    public void BackWorksOnceTheSplashHides()
    {
        Start();
        Run("wait 3");
        // The splash is still up at 3 seconds. By 7 seconds it is hidden, both in the controller
        // flag and in the hierarchy.
        Assert.True(Menu.SplashScreenActive);
        Run("wait 4");
        Assert.False(Menu.SplashScreenActive);
        Assert.False(Engine.Find("Splash").activeSelf);

        Run("click startGameButton", "wait 1");
        Assert.True((bool)Field(Menu, "startGameActive"));
        // Escape backs out of the start-game submenu to home, as the private flags startGameActive
        // and homeActive show.
        Run("key Escape", "wait 1");
        Assert.False((bool)Field(Menu, "startGameActive"));
        Assert.True((bool)Field(Menu, "homeActive"));
    }

    [Fact]
    public void BackToTheMenuChecksHealthAndSignsInAgainWhenOffline()
    {
        Start(online: true, beforeStart: () => ManualUser(7, "Anna"));
        Run("wait 6");
        // The connection drops after a successful online sign-in, then reloading scene 0 reruns
        // the menu's start-up checks.
        Online(false);
        Engine.LoadScene(0);
        Run("wait 2");
        Assert.False(ApplicationModel.UserInfo.IsOnline);
        Assert.False(Find<IconButton>("highscoreButton").interactable);
        // Split yields one more piece than there are separators, so the minus one gives three
        // HealthCheck entries. The log text just before the last Existing User entry must end in
        // Offline, so the offline state is logged before the repeated sign-in.
        Assert.Equal(3, Log.Split("HealthCheck:").Length - 1);
        Assert.EndsWith("Offline", Log.Substring(0, Log.LastIndexOf("Existing User")).TrimEnd());
    }

    [Fact]
    public void RegisteringANameChecksItsFormTheServerAndStartsTheDailyRun()
    {
        Start(online: true);
        Run("wait 6", "click startGameButton", "wait 1", "click startDailyGameBtn", "key Space", "wait 1");

        // A name made of punctuation is refused with the format error.
        Run("type nameInput !!!", "click createUserBtn");
        Assert.Equal(I18N.Instance.Get("error.user_name_format"), DialogManager.Instance.LastMessage);

        // Offline, a well-formed name gets the no-connection error.
        Online(false);
        Run("type nameInput Anna", "click createUserBtn", "wait 4");
        Assert.Equal(I18N.Instance.Get("error.no_inet_connection"), DialogManager.Instance.LastMessage);

        Online(true);
        // Saving the name Taken directly through UserService makes it exist on the server, so the
        // prompt then reports it as already taken.
        new UserService().SaveUserInfo("Taken", UserInfo.LoginMode.Manual, "Taken", (id, e) => { });
        Run("wait 0.1", "type nameInput Taken", "click createUserBtn", "wait 1");
        Assert.Equal(I18N.Instance.Get("error.user_name_exists"), DialogManager.Instance.LastMessage);

        // A free name is stored in PlayerPrefs with Manual login mode, an alias equal to the name
        // and a positive server ID. The daily run then starts and scene 1 loads.
        Run("type nameInput Anna", "click createUserBtn", "wait 1");
        Assert.Equal("Anna", PlayerPrefs.GetString("UserName"));
        Assert.Equal("Manual", PlayerPrefs.GetString("LoginMode"));
        Assert.Equal("Anna", PlayerPrefs.GetString("Alias"));
        Assert.True(PlayerPrefs.GetInt("UserID") > 0);
        Assert.Equal(GameMode.DailyRun, ApplicationModel.CurrentGameMode);
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void CancellingTheNameKeepsThePlaceholderAndLocksDaily()
    {
        Start(online: true);
        // cancelUserBtn closes the prompt without registering: the ID stays -1 and the private
        // isDailyRunAllowed flag is false.
        Run("wait 6", "click startGameButton", "wait 1", "click startDailyGameBtn", "key Space", "wait 1", "click cancelUserBtn");
        Assert.False(Engine.Find("nameChangeContainer").activeSelf);
        Assert.Equal(-1, ApplicationModel.UserInfo.UserID);
        Assert.False((bool)Field(Menu, "isDailyRunAllowed"));
        // Choosing daily again just reopens the prompt, and the menu scene 0 stays loaded.
        Run("click startDailyGameBtn", "key Space", "wait 1");
        Assert.True(Engine.Find("nameChangeContainer").activeSelf);
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void ControlsOverlayShowsBeforeTheFirstFiveRunsAndFromSettings()
    {
        // With a PlayedGames count of 5, a normal start still shows the controls overlay.
        // Dismissing it raises the count to 6 and loads scene 1.
        Start(beforeStart: () => PlayerPrefs.SetInt("PlayedGames", 5));
        Run("wait 7", "click startGameButton", "wait 1", "click startNormalGameBtn");
        Assert.True(Engine.Find("controlsOverlay").activeSelf);
        Run("click controlsOverlay", "wait 0.1");
        Assert.Equal(6, PlayerPrefs.GetInt("PlayedGames"));
        Assert.Equal(1, Application.loadedLevel);

        Dispose();
        // With a count of 6, no overlay blocks the start and scene 1 loads right after the click.
        Start(beforeStart: () => PlayerPrefs.SetInt("PlayedGames", 6));
        Run("wait 7", "click startGameButton", "wait 1", "click startNormalGameBtn", "wait 0.1");
        Assert.Equal(1, Application.loadedLevel);

        Dispose();
        Start();
        // From settings the overlay opens whatever the count, and the K key closes it within half
        // a second.
        Run("wait 7", "click settingsButton", "wait 1", "click controlsBtn");
        Assert.True(Engine.Find("controlsOverlay").activeSelf);
        Run("key K", "wait 0.5");
        Assert.False(Engine.Find("controlsOverlay").activeSelf);
    }

    [Fact]
    public void CarouselMovesWithArrowsAndTheWheelAndStopsAtTheEnds()
    {
        Start();
        // One wheel step moves the selection from startGameButton to cardsButton, and a step of -1
        // moves it back.
        Run("wait 7", "wheel 1", "wait 1");
        Assert.Equal(Engine.Find("cardsButton"), UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
        Run("wheel -1", "wait 0.1");
        Assert.Equal(Engine.Find("startGameButton"), UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
        // Four right clicks reach exitButton. A fifth leaves currentBtnIdx at the last index of
        // homeBtns rather than wrapping, and one left click then selects creditsButton.
        for (int i = 0; i < 4; i++) Run("click rightHomeBtn");
        Assert.Equal(Engine.Find("exitButton"), UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
        Run("click rightHomeBtn");
        Assert.Equal(Menu.homeBtns.Length - 1, (int)Field(Menu, "currentBtnIdx"));
        Run("click leftHomeBtn", "wait 0.5");
        Assert.Equal(Engine.Find("creditsButton"), UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void SettingsChangeTheMixerAndLanguageAndCancelRestores()
    {
        Start();
        Run("wait 7", "click settingsButton", "wait 1");
        var mixer = Menu.musicMixerGroup.audioMixer;
        float db;
        // A slider value of -30 reaches the mixer as -80, while -10 passes through unchanged.
        Menu.musicVolumeSlider.value = -30;
        Assert.True(mixer.GetFloat("MusicVolume", out db));
        Assert.Equal(-80f, db);
        Menu.musicVolumeSlider.value = -10;
        mixer.GetFloat("MusicVolume", out db);
        Assert.Equal(-10f, db);

        // The next language switches menu texts and item names from ItemFactory at once, before
        // anything is applied.
        Run("click nextLanguageBtn", "wait 0.5");
        Assert.Equal("EINSTELLUNGEN", Menu.settingsHeaderTxt.text);
        Assert.Equal("BESTENLISTE", Menu.highScoreBtnTxt.text);
        Assert.Equal("PASSIVER GEGENSTAND 1", ItemFactory.Instance.GetPassiveItem("p1").GetComponent<Item>().ItemConfig.Name);

        // resetBtn brings back the English texts and puts the music slider back to 0.
        Run("click resetBtn", "wait 1");
        Assert.Equal("SETTINGS", Menu.settingsHeaderTxt.text);
        Assert.Equal(0f, Menu.musicVolumeSlider.value);

        // Apply stores the chosen language code in PlayerPrefs and sets the previous resolution,
        // 1600 pixels wide here.
        Run("click settingsButton", "wait 1", "click nextLanguageBtn", "wait 0.5", "click previousResolutionBtn", "click applyBtn", "wait 1");
        Assert.Equal("de", PlayerPrefs.GetString("Language"));
        Assert.Equal(1600, UnityEngine.Screen.width);

        Run("click settingsButton", "wait 1");
        Menu.sfxVolumeSlider.value = -35;
        // Quitting with the effects slider at -35 stores the mixer's -80 value under SfxVolume,
        // not the raw slider value.
        Application.Quit();
        Engine.Step();
        Assert.Equal(-80f, PlayerPrefs.GetFloat("SfxVolume"));
    }

    [Fact]
    public void CreditsLogoLinksAndQuit()
    {
        Start();
        // The logo clicks are only visible through the logged OpenURL call.
        Run("wait 7", "click alrenixLogo", "click pridaLixLogo");
        Assert.Contains("Application.OpenURL http", Log);
        Run("click creditsButton", "wait 1");
        Assert.True((bool)Field(Menu, "creditsActive"));
        Assert.Contains("PROGRAMMING", Screen());
        Run("click creditsBackBtn", "wait 1");
        Assert.False((bool)Field(Menu, "creditsActive"));
        // The exit button only requests a quit, which the engine records in QuitRequested.
        Run("click exitButton");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void AchievementsOpenTheSteamOverlayOnlyForASteamUser()
    {
        Start();
        Run("wait 7");
        // SteamAPI.Asked records each Steam call, so clearing it isolates this test's requests.
        // With Steam off, the achievements button asks for nothing at all.
        Steamworks.SteamAPI.Asked.Clear();
        Menu.OnShowAchievementsClicked();
        Assert.Empty(Steamworks.SteamAPI.Asked);

        // Only with useSteam on and a user in Steamworks login mode does the button open the
        // achievements overlay.
        SteamManager.Instance.useSteam = true;
        ApplicationModel.UserInfo = new UserInfo(4242, "4242", UserInfo.LoginMode.Steamworks, "SteamPlayer", true);
        Menu.OnShowAchievementsClicked();
        Assert.Contains("ActivateGameOverlay Achievements", Steamworks.SteamAPI.Asked);
    }

    [Fact]
    public void ExpiryCheckQuitsOnceItsDateHasPassed()
    {
        // On a normal start the expiry component starts and no quit is requested.
        Start();
        Run("wait 1");
        Assert.False(Engine.QuitRequested);
        Assert.Contains("NCProtector.Start", Log);

        Dispose();
        Start();
        var protector = Find<NCProtector>("NCProtector");
        // Setting its year, month and day fields to a date already past makes the next frame
        // request a quit.
        protector.year = 2020; protector.month = 1; protector.day = 1;
        Run("wait 0.1");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void SteamStartUpCheckQuitsWhenSteamIsOn()
    {
        // With steam enabled at boot, the restart check is asked with argument 0 and a quit
        // follows.
        Start(steam: true);
        Run("wait 0.1");
        Assert.True(Engine.QuitRequested);
        Assert.Contains("RestartAppIfNecessary 0", Steamworks.SteamAPI.Asked);
    }
}
