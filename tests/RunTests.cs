/*
 * Plays the game scene headlessly through the Harness and checks level generation, the boss taunt,
 * combat, drops, room scrolling, boss fights, difficulty steps and developer overrides. The
 * helpers build on one another: StartRun boots scene "1" and clicks through the taunt, and KillAll
 * hits every live enemy. ClearRoom repeats KillAll with waits so later subwaves also die, and
 * NextRoom walks the hero into the opened exit. A beforeStart callback sets
 * ApplicationModel.DevInput or static fields before the scene reads them. Private members such as
 * seed are read through Field.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class RunTests : Harness
{
    /// <summary>The game scene as the host builds it, through the boss's taunt into the first room;
    /// that start runs in the culture given, if any.</summary>
    protected void StartRun(System.Action beforeStart = null, string culture = null)
    {
        Start("1", beforeStart: beforeStart);
        // Start runs before the swap, so the chosen culture covers the waits and taunt clicks
        // where the scene loads. The finally block restores the host culture even when Run throws,
        // so later code sees the original culture again.
        var hostCulture = System.Globalization.CultureInfo.CurrentCulture;
        if (culture != null) System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(culture);
        try
        {
            // After the first wait, continueBtn is clicked for as long as the taunt phase lasts,
            // whatever its page count, and then the wave gets 3 seconds.
            Run("wait 5");
            while (Game.CurrentGamePhase == GamePhase.TauntScene) Run("click continueBtn");
            Run("wait 3");
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = hostCulture; }
    }

    static void KillAll()
    {
        // ToList takes a copy first, so the loop does not enumerate the live collection while hits
        // land. The Unity bool check and IsDead skip destroyed or already dead enemies.
        foreach (var e in Game.AliveEnemies.ToList()) if (e && !e.IsDead) e.Hit(10000f);
    }

    /// <summary>Kills every enemy of the room, later subwaves too, until its exit opens or the boss
    /// fight begins.</summary>
    void ClearRoom()
    {
        // At most five passes of kill, then wait 2 seconds; each pass gives a following subwave
        // time to spawn. It stops early once the exit overlay is active or the boss fight has
        // begun. If neither happens, it returns anyway and leaves the caller's assertions to fail.
        for (int i = 0; i < 5 && !Game.nextLevelOverlay.gameObject.activeSelf && !Game.isBossFight; i++)
        {
            KillAll();
            Run("wait 2");
        }
    }

    /// <summary>Clears the room, stands in the exit and waits for the rooms to scroll.</summary>
    void NextRoom()
    {
        ClearRoom();
        // The hero is moved onto the exit. The 5-second wait covers the scroll, which
        // ClearingARoomOpensTheExit shows ends within 4.5 seconds.
        HeroController.Instance.transform.position = Game.nextLevelOverlay.transform.position;
        Run("wait 5");
    }

    [Fact]
    public void NormalRunCountsTheGameAndLoadsTheGameSceneWithARandomSeed()
    {
        // With 9 played games no controls overlay holds the start, so the count becomes 10 and
        // scene 1 loads after half a second. A seed other than 0 shows a random one was set.
        Start(beforeStart: () => PlayerPrefs.SetInt("PlayedGames", 9));
        Run("wait 7", "click startGameButton", "wait 1", "click startNormalGameBtn", "wait 0.5");
        Assert.Equal(10, PlayerPrefs.GetInt("PlayedGames"));
        Assert.Equal(GameMode.Normal, ApplicationModel.CurrentGameMode);
        Assert.Equal(1, Application.loadedLevel);
        Assert.NotNull(GameController.Instance);
        Assert.NotEqual(0, (int)Field(Game, "seed"));
    }

    [Fact]
    public void DailyRunTakesTheServersSeedAsHexAndFailsWithoutIt()
    {
        // A complete stored manual user with 9 played games, so neither the name prompt nor the
        // controls overlay interrupts the daily start.
        System.Action user = () =>
        {
            PlayerPrefs.SetInt("PlayedGames", 9);
            PlayerPrefs.SetInt("UserID", 1);
            PlayerPrefs.SetString("UserName", "Anna");
            PlayerPrefs.SetString("LoginMode", "Manual");
        };
        Start(beforeStart: user);
        Run("wait 7", "click startGameButton", "wait 1");
        // Offline sign-in leaves the daily button locked, so it is forced interactable. The click
        // then fails with the no-connection error, and scene 0 stays loaded.
        Engine.Find("startDailyGameBtn").GetComponent<IconButton>().interactable = true;
        Run("click startDailyGameBtn", "wait 1");
        Assert.Equal(I18N.Instance.Get("error.no_inet_connection"), DialogManager.Instance.LastMessage);
        Assert.Equal(0, Application.loadedLevel);

        Dispose();
        Start(online: true, beforeStart: user);
        Run("wait 7", "click startGameButton", "wait 1", "click startDailyGameBtn", "wait 1");
        // Online, ApplicationModel.Seed equals the harness's TodaysSeed, and the game's integer
        // seed is that string parsed as hex.
        Assert.Equal(TodaysSeed(), ApplicationModel.Seed);
        Assert.Equal(GameMode.DailyRun, ApplicationModel.CurrentGameMode);
        Assert.Equal(int.Parse(ApplicationModel.Seed, System.Globalization.NumberStyles.HexNumber), (int)Field(Game, "seed"));
    }

    [Fact]
    public void LevelsAreSeededAndEveryFileTheyNameLoads()
    {
        StartRun();
        var generator = LevelGenerator.Instance;
        // Generating twice with seed 4711 must give identical room and wave file numbers, compared
        // as "room:wave,wave" strings, and 18 levels.
        generator.GenerateLevels(4711);
        var first = generator.levels.Select(l => l.fileNumber + ":" + string.Join(",", l.waves.Select(w => w.fileNumber))).ToList();
        generator.GenerateLevels(4711);
        Assert.Equal(first, generator.levels.Select(l => l.fileNumber + ":" + string.Join(",", l.waves.Select(w => w.fileNumber))).ToList());
        Assert.Equal(18, generator.levels.Count);
        // Across 39 seeds spaced 7919 apart, every boss and minion room file a level names must
        // load from Resources under easy.
        for (int seed = 1; seed < 40; seed++)
        {
            generator.GenerateLevels(seed * 7919);
            foreach (var level in generator.levels)
            {
                Assert.NotNull(Resources.Load<TextAsset>("Levels/Bosses/easy/level" + level.fileNumber));
                foreach (var wave in level.waves) Assert.NotNull(Resources.Load<TextAsset>("Levels/MinionRooms/easy/level" + wave.fileNumber));
            }
        }

        var config = new LevelConfig();
        // The first level's config carries at least one item or refill drop among all wave and
        // boss enemies, and its boss config's first enemy is marked as the boss.
        config.GenerateLevelConfig(generator.levels[0], 1, 1, 0, false, false);
        var drops = config.WaveConfigs.SelectMany(w => w.EnemyConfigs).Concat(config.BossConfig.EnemyConfigs).Sum(e => e.ItemsToDrop.Count + e.RefillsToDrop.Count);
        Assert.True(drops > 0);
        Assert.True(config.BossConfig.EnemyConfigs[0].IsBoss);

        // Across all levels, the last enemy of waves with more than one enemy must carry at least
        // one drop somewhere.
        int onLastEnemies = 0;
        foreach (var level in generator.levels)
        {
            config = new LevelConfig();
            config.GenerateLevelConfig(level, 1, 1, 0, false, false);
            var last = config.WaveConfigs.Where(w => w.EnemyConfigs.Count > 1).Select(w => w.EnemyConfigs.Last());
            onLastEnemies += last.Sum(e => e.ItemsToDrop.Count + e.RefillsToDrop.Count);
        }
        Assert.True(onLastEnemies > 0);
    }

    [Fact]
    public void TheBossIntroStopsTimeAndTheTauntPagesBeforeTheWaveSpawns()
    {
        Start("1");
        // After 5 seconds the taunt holds Time.timeScale at 0. Each continue click shows the next
        // text from TauntSceneUtil.
        Run("wait 5");
        Assert.Equal(GamePhase.TauntScene, Game.CurrentGamePhase);
        Assert.Equal(0f, Time.timeScale);
        var taunt = Object.FindObjectOfType<TauntScene>();
        Assert.Equal(TauntSceneUtil.Instance.Texts[0], taunt.speechBubbleText.text);
        Assert.NotNull(taunt.characterImage.sprite);
        Run("click continueBtn");
        Assert.Equal(TauntSceneUtil.Instance.Texts[1], taunt.speechBubbleText.text);
        // Three clicks end the taunt; time runs at scale 1 again, and enemies that are not part of
        // the boss introduction are alive.
        Run("click continueBtn", "click continueBtn", "wait 3");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(GamePhase.Playing, Game.CurrentGamePhase);
        Assert.True(Game.AliveEnemies.Count(e => !e.IsDead && !e.bossIntroduction) > 0);
    }

    [Fact]
    public void HeroBulletsKillTheRoomsEnemiesAndScore()
    {
        StartRun();
        // Damage is raised to 50, and the hero fires from three spots at x -1.5, 1.5 and 0.
        HeroController.Instance.Damage = new BaseStat(50f);
        int enemies = Game.AliveEnemies.Count(e => !e.bossIntroduction);
        HeroController.Instance.transform.position = new Vector3(-1.5f, -3f);
        Run("key K 3");
        HeroController.Instance.transform.position = new Vector3(1.5f, -3f);
        Run("key K 3");
        HeroController.Instance.transform.position = new Vector3(0f, -3f);
        Run("key K 3");
        // Every enemy counted at the start must be killed. The score text is the total padded to 8
        // digits, and the total is at least pointsPerMinion per kill.
        Assert.Equal(enemies, Game.MinionsKilled);
        Assert.Equal(Game.GetTotalScore().ToString("D8"), Game.highScoreTxt.text);
        Assert.True(Game.GetTotalScore() >= enemies * GameController.pointsPerMinion);
    }

    [Fact]
    public void TheSecondSubwaveSpawnsOnceTheFirstIsKilledAndEnemiesWalkTheirRoute()
    {
        // DevInput.Room "3" fixes the minion file, so the spawns are known. Girl and Horsehead
        // come first, spawning above y 5 and standing at (-1.5, 2) after 3 seconds.
        Start("1", beforeStart: () => ApplicationModel.DevInput.Room = "3");
        Run("wait 0.1");
        var first = Game.AliveEnemies.Where(e => !e.IsDead).ToList();
        Assert.Equal(new[] { "Girl", "Horsehead" }, first.Select(e => e.enemyConfig.name));
        Assert.True(first[0].transform.position.y > 5f);
        Run("wait 3");
        Assert.Equal(new Vector3(-1.5f, 2f), first[0].transform.position);
        // RoboCube appears only after both of the first pair die, and the exit stays shut while it
        // lives.
        KillAll();
        Run("wait 1.5");
        Assert.Equal("RoboCube", Game.AliveEnemies.Single(e => !e.IsDead).enemyConfig.name);
        Assert.False(Game.nextLevelOverlay.gameObject.activeSelf);
    }

    [Fact]
    public void AKilledEnemysDropComesToRestInTheRoomAndIsPickedUp()
    {
        StartRun();
        var enemy = Game.AliveEnemies.First(e => !e.IsDead && !e.bossIntroduction);
        var drop = ItemFactory.Instance.GetPassiveItem("p4");
        // Adding p4 to a live enemy's drops makes it come out on the kill. The dead enemy object
        // stays active, and the item turns kinematic, is parented to the active tile container and
        // is listed in DroppedItems.
        enemy.enemyConfig.ItemsToDrop.Add(drop);
        enemy.Hit(10000f);
        Run("wait 1");
        Assert.True(enemy.gameObject.activeSelf);
        Assert.True(drop.GetComponent<Rigidbody2D>().isKinematic);
        Assert.Same(TileGenerator.Instance.GetActiveContainer(), drop.transform.parent);
        Assert.Contains(drop, Game.DroppedItems);
        var rest = drop.transform.position;
        Run("wait 0.5");
        Assert.Equal(rest, drop.transform.position);
        // The item stays still for half a second, and moving the hero onto it loots it.
        HeroController.Instance.transform.position = rest;
        Run("wait 1");
        Assert.True(drop.GetComponent<Item>().IsLooted);
    }

    [Fact]
    public void EveryHundredthKillShowsTheRampageTextForAWhile()
    {
        StartRun();
        // With the count at 99, the next kill shows the 100-kill rampage banner at once, and 3
        // seconds later it is gone.
        Game.TotalEnemiesKilled = 99;
        Game.AliveEnemies.First(e => !e.IsDead && !e.bossIntroduction).Hit(10000f);
        Assert.Contains("rampageTxt: RAMPAGE |  100 KILLS", Screen());
        Run("wait 3");
        Assert.DoesNotContain("RAMPAGE", Screen());
    }

    [Fact]
    public void ClearingARoomOpensTheExitWhichScrollsToTheNextRoom()
    {
        // minRoomRange is set to 2 before the scene reads it. Clearing the room opens the exit,
        // and after 1.5 seconds on it the room is moving. Three seconds later the scroll is done,
        // room 2 is current and the exit is hidden.
        StartRun(() => WaveGenerator.minRoomRange = 2);
        KillAll();
        Run("wait 2");
        Assert.True(Game.nextLevelOverlay.gameObject.activeSelf);
        HeroController.Instance.transform.position = Game.nextLevelOverlay.transform.position;
        Run("wait 1.5");
        Assert.True(Game.IsRoomMoving);
        Run("wait 3");
        Assert.False(Game.IsRoomMoving);
        Assert.Equal(2, Game.currentRoomNumber);
        Assert.False(Game.nextLevelOverlay.gameObject.activeSelf);
    }

    [Fact]
    public void PastTheLastRoomTheBossFightLeadsToTheNextLevel()
    {
        StartRun();
        // NextRoom runs once for each room except the last. Clearing the last room starts the boss
        // fight, and killing the boss advances to level 2 and counts one boss.
        int rooms = LevelGenerator.Instance.levels[0].waves.Count;
        for (int i = 1; i < rooms; i++) NextRoom();
        ClearRoom();
        Run("wait 1");
        Assert.True(Game.isBossFight);
        Assert.Contains(Game.AliveEnemies, e => e.IsBoss && !e.IsDead);
        KillAll();
        Run("wait 3");
        Assert.Equal(2, Game.currentLevelNumber);
        Assert.Equal(1, Game.BossesKilled);
    }

    [Fact]
    public void DifficultyStepsUpOnLevelSevenAndTheRunLoopsPastTheLast()
    {
        StartRun();
        // Forcing isBossFight at level 6 makes StartNextWave(false) advance the level. Level 7
        // raises difficulty to 2 and bullet difficulty by 0.15, compared to 3 decimals.
        Game.isBossFight = true;
        Game.currentLevelNumber = 6;
        float bullets = Pixelnest.BulletML.BulletManagerScript.Instance.gameDifficulty;
        Game.StartNextWave(false);
        Assert.Equal(7, Game.currentLevelNumber);
        Assert.Equal(2, Game.difficulty);
        Assert.Equal(bullets + 0.15f, Pixelnest.BulletML.BulletManagerScript.Instance.gameDifficulty, 3);

        Game.isBossFight = true;
        // From level 18 the next level is 1, so the run loops.
        Game.currentLevelNumber = 18;
        Game.StartNextWave(false);
        Assert.Equal(1, Game.currentLevelNumber);
    }

    [Fact]
    public void DeveloperDifficultyTwoPlaysSixLevelsAheadAndDropsTheirLoot()
    {
        // Developer difficulty "2" starts on level 7 at difficulty 2, with items already placed.
        Start("1", beforeStart: () => ApplicationModel.DevInput.Difficulty = "2");
        Run("wait 1");
        Assert.Equal(7, Game.currentLevelNumber);
        Assert.Equal(2, Game.difficulty);
        Assert.NotEmpty(Object.FindObjectsOfType<Item>());
    }

    [Fact]
    public void TheFinalBossOnLevelSixDiesTwiceThenTheOutroPlaysAndTheRunGoesOn()
    {
        // Developer difficulty "5" starts on level 6. Clearing the minions brings the boss Nuck,
        // which is still alive after one more KillAll and enters FinalBossOutro on the next kill.
        Start("1", beforeStart: () => ApplicationModel.DevInput.Difficulty = "5");
        Run("wait 1");
        Assert.Equal(6, Game.currentLevelNumber);
        KillAll();
        Run("wait 3");
        var nuck = Game.AliveEnemies.First(e => e.IsBoss && !e.IsDead);
        Assert.Equal("Nuck", nuck.enemyConfig.name);
        KillAll();
        Run("wait 3");
        nuck.Hit(10000f);
        Run("wait 1");
        Assert.Equal(GamePhase.FinalBossOutro, Game.CurrentGamePhase);
        Run("wait 1");
        Assert.Equal(I18N.Instance.Get("game_finished_alien.1"), nuck.speechBubbleTxt.text);
        Assert.True(nuck.speechBubbleContainer.activeInHierarchy);
        Run("wait 29");
        Assert.Equal(I18N.Instance.Get("game_finished_unicorn.6"), Game.unicornBubbleTxt.text);
        Run("wait 5");
        Assert.Equal(GamePhase.Playing, Game.CurrentGamePhase);
        Assert.False(Game.unicornBubbleTxt.gameObject.activeInHierarchy);
        Assert.Equal(7, Game.currentLevelNumber);
    }

    [Fact]
    public void DeveloperRoomForcesTheRoomFileAndRandomLootDropsItemsOnADeviceWithADecimalComma()
    {
        // de-DE is set only while StartRun boots the scene, so loading runs under a decimal comma.
        // A movement destination with x of exactly plus or minus 1.5 shows the decimals still read
        // correctly.
        StartRun(() =>
        {
            ApplicationModel.DevInput.Room = "7";
            ApplicationModel.DevInput.GenerateRandomLoot = true;
            ApplicationModel.DevInput.GenerateMoreRandomLoot = true;
        }, "de-DE");
        Assert.Equal(7, Game.forceLoadMinionFile);
        Assert.Contains("GameCenter: all achievements reset", Log);
        Assert.True(Object.FindObjectsOfType<Item>().Length >= 4);
        Assert.Contains(Game.AliveEnemies.SelectMany(e => e.enemyConfig.movementDestinations), d => Mathf.Abs(d.x) == 1.5f);
    }
}
