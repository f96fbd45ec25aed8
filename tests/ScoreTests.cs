/*
 * Checks the end of a run, the death screen, score saving and posting, and the menu's high-score
 * tables through the Harness. DieInARun boots an empty room with a stored manual user, a chosen
 * mode and seed "5eed", sets the minion kills and then kills the hero. Rows reads the rendered
 * table back as text, so assertions compare whole rows. Local scores are read from localScores.txt
 * in DataDir.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class ScoreTests : Harness
{
    /// <summary>The game scene in the given mode, the room left empty, then the hero killed.</summary>
    void DieInARun(GameMode mode, int minions)
    {
        // The room is left empty, so the preset MinionsKilled is the only kill count feeding the
        // score.
        StartEmptyRoom(() => { ManualUser(1, "Anna"); ApplicationModel.CurrentGameMode = mode; ApplicationModel.Seed = "5eed"; });
        Game.MinionsKilled = minions;
        HeroController.Instance.HeroHealth.Hit(100f, null);
        Run("wait 6");
    }

    /// <summary>The rows of the high-score table, as "rank alias points [*]" (* = highlighted).</summary>
    static string[] Rows()
    {
        // Trim removes the trailing space when a field is empty, and highlighted rows get " *". A
        // row with no alias therefore reads "1  900", with two spaces.
        return Engine.Find("highScoreTableContainer").GetComponentsInChildren<HighScoreRow>()
            .Select(r => (r.rankTxt.text + " " + r.aliasTxt.text + " " + r.pointsTxt.text).Trim() + (r.highlight.activeSelf ? " *" : "")).ToArray();
    }

    [Fact]
    public void ANormalRunsDeathShowsTheBreakdownSavesTheLocalScoreAndTryAgainReloads()
    {
        DieInARun(GameMode.Normal, 2);
        var death = Object.FindObjectOfType<DeathScene>();
        Assert.Equal(GamePhase.DeathScene, Game.CurrentGamePhase);
        // In normal mode the retry button stays hidden and two minions show as "2 x 100". The
        // total is shown at full alpha and saved to localScores.txt, compared with spaces
        // stripped.
        Assert.False(Engine.Find("retryBtn").activeInHierarchy);
        Assert.NotNull(death.image.sprite);
        Assert.Contains(death.text.text, new[] { "death.text.1", "death.text.2" }.Select(k => I18N.Instance.Get(k).ToUpper()));
        Assert.Equal("2 x 100", death.minionsScore.text);
        Assert.Equal(1f, death.totalScore.color.a);
        Assert.Equal(Game.GetTotalScore().ToString(), death.totalScore.text);
        Assert.Contains("\"points\":\"" + Game.GetTotalScore() + "\"", File.ReadAllText(Path.Combine(DataDir, "localScores.txt")).Replace(" ", ""));

        var before = Game;
        // restartBtn reloads scene 1 with a new game object whose kill count starts at 0.
        Run("click restartBtn", "wait 1");
        Assert.Equal(1, Application.loadedLevel);
        Assert.NotSame(before, Game);
        Assert.Equal(0, Game.MinionsKilled);
    }

    [Fact]
    public void ADailyRunsScoreFailsWithoutTheServerThenTheRetryPostsItAndHomeShowsItInTheDailyList()
    {
        DieInARun(GameMode.DailyRun, 3);
        var death = Object.FindObjectOfType<DeathScene>();
        // Offline, the daily score fails to post, so the error is shown and the status hidden.
        Assert.True(death.scoreError.activeSelf);
        Assert.False(death.scoreStatus.activeSelf);

        Online(true);
        // Once online, retry clears the error, and the local file then holds two points entries.
        Run("click retryBtn", "wait 1");
        Assert.False(death.scoreError.activeSelf);
        Assert.Equal(2, File.ReadAllText(Path.Combine(DataDir, "localScores.txt")).Split("points").Length - 1);

        // Back in the menu, the daily list holds only this score, at rank 1 with an empty alias
        // and highlighted.
        Run("click quitBtn", "wait 7", "click highscoreButton", "wait 2", "click DailyHighscoreHeader", "wait 1");
        Assert.Equal(0, Application.loadedLevel);
        Assert.Equal(new[] { "1  " + 3 * GameController.pointsPerMinion + " *" }, Rows());
    }

    [Fact]
    public void TryAgainAfterADailyRunPlaysTheSameSeedAgain()
    {
        DieInARun(GameMode.DailyRun, 0);
        Run("click restartBtn", "wait 1");
        Assert.Equal(GameMode.DailyRun, ApplicationModel.CurrentGameMode);
        // Try again keeps the daily mode and replays the stored seed parsed as hex.
        Assert.Equal(0x5eed, (int)Field(Game, "seed"));
    }

    [Fact]
    public void HighScoresShowTheLocalListBestFirstAndPageTheGlobalOneFromTheServer()
    {
        Start(online: true, beforeStart: () => ManualUser(7, "Anna"));
        Run("wait 7");
        // Twenty-five server scores of i*10 go to users 101 and up, except i = 5, which goes to
        // the signed-in user 7.
        for (int i = 1; i <= 25; i++) HighScoreService.Instance.AddScore(i == 5 ? 7 : 100 + i, i * 10, ok => { });
        // Opening loads the global table twice (the panel, then its selected header): pages 1 and 2.
        Run("wait 1", "click highscoreButton", "wait 2");
        // The first load gives 20 rows, with the best score, 250, first.
        Assert.Equal(20, Rows().Length);
        Assert.Equal("1  250", Rows()[0]);

        var scrollbar = Find<ScrollbarGamePad>("highScoreScrollBar");
        // Scrolling near the bottom loads the remaining 5 rows, and row 21 is user 7's 50,
        // highlighted. A second scroll finds no more data.
        scrollbar.value = 0.1f;
        Run("wait 1");
        Assert.Equal(25, Rows().Length);
        Assert.Equal("21  50 *", Rows()[20]);
        Run("wait 2");
        scrollbar.value = 0.05f;
        Run("wait 1");
        Assert.Equal(25, Rows().Length);
        Assert.False((bool)Field(Find<MenuScreenController>("MenuScreenController"), "moreDataAvailable"));

        HighScoreService.Instance.AddLocalScore(300);
        HighScoreService.Instance.AddLocalScore(900);
        Run("click LocalHighscoreHeader", "wait 1");
        // The two local scores, 900 and 300, rank above 250 in the local list, which then has 27
        // rows.
        Assert.Equal(new[] { "1 ANNA 900", "2 ANNA 300", "3 ANNA 250" }, Rows().Take(3));
        Assert.Equal(27, Rows().Length);

        Run("click nextFriendOption");
        Assert.Equal(I18N.Instance.Get("friendsOptions.friends"), Find<UnityEngine.UI.Text>("friendsOptionsTxt").text);
    }

    [Fact]
    public void WithoutTheServerTheGlobalListShowsNoEntriesAndANamelessPlayersLocalListShows()
    {
        Start();
        Run("wait 7");
        Find<MenuScreenController>("MenuScreenController").HighScoreBtnClicked();
        Run("wait 5");
        // Offline, the global list shows a single no_entries row.
        Assert.Equal(new[] { I18N.Instance.Get("no_entries") }, Rows());

        Assert.Null(ApplicationModel.UserInfo.Alias);
        HighScoreService.Instance.AddLocalScore(300);
        HighScoreService.Instance.AddLocalScore(900);
        Run("click LocalHighscoreHeader", "wait 1");
        // With no alias, the local rows keep an empty alias field.
        Assert.Equal(new[] { "1  900", "2  300" }, Rows());
    }

    [Fact]
    public void BehindSteamsStartUpCheckADailyScoreIsUploadedToTheLeaderboard()
    {
        Steamworks.SteamAPI.Asked.Clear();
        StartEmptyRoom(() => { ManualUser(1, "Anna"); ApplicationModel.CurrentGameMode = GameMode.DailyRun; ApplicationModel.Seed = "5eed"; }, online: true);
        SteamManager.Instance.useSteam = true;
        // SteamManager's private upload call result is filled in by reflection before the hero
        // dies, so the daily death uploads its total to the leaderboard.
        typeof(SteamManager).GetField("LeaderboardScoreUploaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(SteamManager.Instance, Steamworks.CallResult<Steamworks.LeaderboardScoreUploaded_t>.Create());
        Game.MinionsKilled = 1;
        HeroController.Instance.HeroHealth.Hit(100f, null);
        Run("wait 3");
        Assert.Contains("UploadLeaderboardScore " + Game.GetTotalScore(), Steamworks.SteamAPI.Asked);
    }
}
