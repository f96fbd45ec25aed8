/*
 * Drives the hero through movement, shooting, item pickups, damage, death, pause and leaving a
 * run. Most tests start an empty room, spawn items through the developer input, and walk the hero
 * onto them with the mouse. They then read state from HeroController.Instance,
 * GameController.Instance and the scene's objects, using Field for members that are not public.
 * Waits are in game seconds, so the durations asserted follow the game's own timers.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class HeroTests : Harness
{
    /// <summary>
    /// The hero singleton, read again on each use so each test sees its own scene's hero.
    /// </summary>
    static HeroController Hero { get { return HeroController.Instance; } }

    /// <summary>Holds the left mouse on the middle of the room, where spawned items lie.</summary>
    void WalkToTheMiddle(string seconds = "2") { Run("mouse 960 560 0 " + seconds); }

    [Fact]
    public void KeysAndTheMouseMoveTheHeroAndKFires()
    {
        StartEmptyRoom();
        var start = Hero.transform.position;
        // Holding D for half a second must move the hero more than half a unit to the right, and W
        // does the same upward; holding the mouse on the left side pulls the hero back past the
        // start.
        Run("key D 0.5");
        Assert.True(Hero.transform.position.x > start.x + 0.5f);
        Run("key W 0.5");
        Assert.True(Hero.transform.position.y > start.y + 0.5f);
        Run("mouse 200 540 0 3");
        Assert.True(Hero.transform.position.x < start.x - 0.5f);

        // In one second of K at shoot level 0, the hero must fire at least two basic bullets and
        // no rockets.
        Run("key K 1");
        int shots = Object.FindObjectsOfType<Projectile>().Count(p => p.name.StartsWith("BulletLevel0"));
        Assert.True(shots >= 2);
        Assert.Empty(Object.FindObjectsOfType<Rocket>());

        Run("wait 1");
        // The gamepad is driven by setting its controls directly, with the left stick pushed right
        // and the trigger held; clearing it at the end releases them again.
        var pad = InControl.InputManager.Pad;
        pad[InControl.InputControlType.LeftStickX] = 1f;
        pad[InControl.InputControlType.RightTrigger] = 1f;
        float x = Hero.transform.position.x;
        Run("wait 0.5");
        Assert.True(Hero.transform.position.x > x + 0.5f);
        Assert.NotEmpty(Object.FindObjectsOfType<Projectile>());
        pad.Clear();
    }

    [Fact]
    public void ShotModifiersRaiseTheShootLevelAndLevelThreeFiresRockets()
    {
        StartEmptyRoom();
        // Each shot modifier is walked onto and then stepped off, so the next one spawned on the
        // same spot is picked up afresh; three of them give level 3 and three bullets.
        for (int i = 0; i < 3; i++)
        {
            Spawn("shotModifier");
            WalkToTheMiddle();
            Run("mouse 960 900 0 1");
        }
        Assert.Equal(3, Hero.HeroShoot.ShootLevel);
        Assert.Equal(3, Hero.HeroShoot.BulletCount);
        Run("key K 1");
        Assert.NotEmpty(Object.FindObjectsOfType<Rocket>().Where(r => r.name.StartsWith("Rocket")));
    }

    [Fact]
    public void APassiveItemJoinsTheHeroAndThePauseList()
    {
        StartEmptyRoom();
        Spawn("p4");
        WalkToTheMiddle();
        Assert.Single(Hero.PassiveItems);
        // Item p4 becomes a RevengeItem, and the pause screen lists its localized name.
        Assert.IsType<RevengeItem>(Hero.PassiveItems[0]);
        Assert.Equal(1, Game.PassiveCollected);
        Run("key Escape", "wait 0.5");
        Assert.Equal(GamePhase.Pause, Game.CurrentGamePhase);
        Assert.Contains(I18N.Instance.Get("item_p4_name"), Screen());
    }

    [Fact]
    public void ASecondActiveItemReplacesTheHeldOneAfterStandingOnItAndKeepsItsCooldown()
    {
        StartEmptyRoom();
        Spawn("a2");
        WalkToTheMiddle();
        var first = Hero.LootedActiveItem;
        Assert.Equal("a2", first.ItemConfig.ID);
        Run("key Space");
        float triggered = first.LastTrigger;
        Assert.True(triggered > 0);

        Spawn("a4");
        WalkToTheMiddle("0.5");
        // Half a second on the second item only starts the pickup timer, so the old item is still
        // held; a second half second completes the swap.
        Assert.Same(first, Hero.LootedActiveItem);
        Assert.True(Hero.HeroLoot.ItemPickupStatus);
        WalkToTheMiddle("0.5");
        Assert.Equal("a4", Hero.LootedActiveItem.ItemConfig.ID);
        // The new item keeps the old one's LastTrigger, so the cooldown carries over, and the old
        // item is destroyed.
        Assert.Equal(triggered, Hero.LootedActiveItem.LastTrigger);
        Assert.False(first);
        Run("wait 0.5");
        Assert.False(Hero.HeroLoot.itemPickupTimerAnim.gameObject.activeSelf);

        Spawn("a5");
        Spawn("a6");
        // With two items on the same spot, the first half second keeps a4 and the next swaps to
        // one of them. The third must not swap back, since the held item was just taken from that
        // spot.
        WalkToTheMiddle("0.5");
        Assert.Equal("a4", Hero.LootedActiveItem.ItemConfig.ID);
        WalkToTheMiddle("0.5");
        var second = Hero.LootedActiveItem;
        Assert.NotEqual("a4", second.ItemConfig.ID);
        WalkToTheMiddle("0.5");
        Assert.Same(second, Hero.LootedActiveItem);
    }

    [Fact]
    public void HeartsAreRefusedAtFullHealthAndHealOtherwise()
    {
        StartEmptyRoom();
        float full = Hero.HeroHealth.CurrentHealth;
        Spawn("h");
        WalkToTheMiddle();
        // At full health the heart is refused and stays active in the room.
        Assert.Equal(full, Hero.HeroHealth.CurrentHealth);
        Assert.Contains(Object.FindObjectsOfType<HeartMove>(), h => h.gameObject.activeInHierarchy);

        Hero.HeroHealth.Hit(1f, null);
        // The hero walks off the heart for two seconds and then waits two more before returning,
        // so the damage shows and the heart heals back to full.
        Run("mouse 960 900 0 2", "wait 2");
        Assert.Equal(full - 1, Hero.HeroHealth.CurrentHealth);
        WalkToTheMiddle();
        Assert.Equal(full, Hero.HeroHealth.CurrentHealth);

        Spawn("hc");
        WalkToTheMiddle();
        // Item hc raises the total health by one heart, and item s adds one whole shield.
        Assert.Equal(full + 1, Hero.HeroHealth.TotalHealth);
        Spawn("s");
        WalkToTheMiddle();
        Assert.Equal(1f, Hero.HeroHealth.totalShields);
    }

    [Fact]
    public void EveryItemIdBuildsAndAnUnknownIdSpawnsNothing()
    {
        StartEmptyRoom();
        // Every active id from a1 to a19 and passive id from p1 to p28 must build an item of the
        // matching kind.
        for (int i = 1; i <= 19; i++) Assert.IsAssignableFrom<ActiveItem>(ItemFactory.Instance.GetActiveItem("a" + i).GetComponent<Item>());
        for (int i = 1; i <= 28; i++) Assert.IsAssignableFrom<PassiveItem>(ItemFactory.Instance.GetPassiveItem("p" + i).GetComponent<Item>());

        int objects = Object.FindObjectsOfType<Transform>().Length;
        // An unknown id must leave the number of Transforms in the scene unchanged.
        Spawn("x9");
        Assert.Equal(objects, Object.FindObjectsOfType<Transform>().Length);
    }

    [Fact]
    public void SpaceReturnAndTheRightMouseTriggerTheActiveItemWhichRunsItsDurationAndCooldown()
    {
        StartEmptyRoom();
        Spawn("a1");
        WalkToTheMiddle();
        var clone = (CloneItem)Hero.LootedActiveItem;
        // Return triggers the clone item, which adds two clones; after 5.5 seconds its duration is
        // over, the clones are gone and the cooldown runs.
        Run("key Return");
        Assert.True(clone.isActive);
        Assert.Equal(2, Hero.CloneList.Count);
        Run("wait 5.5");
        Assert.True(clone.isInCooldown);
        Assert.Empty(Hero.CloneList);
        // A right click during the cooldown does nothing; ten seconds later the same click
        // triggers the item again.
        Run("mouse 960 900 1");
        Assert.True(clone.isInCooldown);
        Run("wait 10");
        Assert.False(clone.isInCooldown);
        Run("mouse 960 900 1");
        Assert.True(clone.isActive);

        Spawn("a2");
        Run("wait 6");
        WalkToTheMiddle();
        var bouncing = Hero.LootedActiveItem;
        Run("wait 10");
        int before = Object.FindObjectsOfType<Projectile>().Length;
        Run("key Space");
        // One trigger of the item from a2 must add at least 16 projectiles.
        Assert.True(Object.FindObjectsOfType<Projectile>().Length >= before + 16);
    }

    /// <summary>An enemy bullet, as the enemies fire it, dropped on the hero.</summary>
    void EnemyBulletOnTheHero()
    {
        // The first enemy prefab's fireball, spawned on the hero's position, hits at once; a tenth
        // of a second lets the hit register.
        Game.enemyPrefabs[0].GetComponent<EnemyController>().fireBallPrefab.Spawn(Hero.transform.position, Quaternion.identity);
        Run("wait 0.1");
    }

    [Fact]
    public void ShieldsGoBeforeHeartsGraceTimeProtectsAndARevengeItemFiresBack()
    {
        StartEmptyRoom();
        float full = Hero.HeroHealth.CurrentHealth;
        Spawn("s");
        WalkToTheMiddle();
        Spawn("p4");
        WalkToTheMiddle();

        EnemyBulletOnTheHero();
        // With one shield, the first hit halves it to 0.5 and leaves the hearts untouched. The
        // revenge item answers with four seeking projectiles, which must have moved a tenth of a
        // second later.
        Assert.Equal(0.5f, (float)Field(Hero.HeroHealth, "currentShields"));
        Assert.Equal(full, Hero.HeroHealth.CurrentHealth);
        var seeking = Object.FindObjectsOfType<SeekingProjectile>();
        Assert.Equal(4, seeking.Length);
        var from = seeking.Select(p => p.transform.position).ToArray();
        Run("wait 0.1");
        Assert.All(seeking.Zip(from), p => Assert.NotEqual(p.Second, p.First.transform.position));
        // A hit straight after the first falls in the grace time and changes nothing.
        EnemyBulletOnTheHero();
        Assert.Equal(0.5f, (float)Field(Hero.HeroHealth, "currentShields"));
        Run("wait 1");
        // After a second, the next hit takes the last half shield, giving 0 shields and full
        // hearts; only the hit after that costs half a heart.
        EnemyBulletOnTheHero();
        Assert.Equal(0f, Hero.HeroHealth.totalShields);
        Assert.Equal(full, Hero.HeroHealth.CurrentHealth);
        Run("wait 1");
        EnemyBulletOnTheHero();
        Assert.Equal(full - 0.5f, Hero.HeroHealth.CurrentHealth);
    }

    [Fact]
    public void ChainLightningStrikesOnEnemyHitsAndShrapnelBurstsOnKills()
    {
        StartEmptyRoom();
        Spawn("p1");
        WalkToTheMiddle();
        Spawn("p2");
        WalkToTheMiddle();
        var enemy = Game.enemyPrefabs[0].Spawn(new Vector3(0, 3), Quaternion.identity).GetComponent<EnemyController>();
        enemy.enemyConfig = new EnemyConfig(1) { name = "Biker", displayName = "Biker", movementDestinations = new System.Collections.Generic.List<MovementDestination>() };
        enemy.initialize(1000f, "Biker", false, false);
        // Sixty hits of 0.001 leave the enemy with 1000 health alive while the chain lightning
        // item reacts to the hits; the large hit then kills it and shrapnel must appear.
        for (int i = 0; i < 60; i++) enemy.Hit(0.001f);
        Assert.NotEmpty(Object.FindObjectsOfType<ChainSeekingProjectile>());
        enemy.Hit(10000f);
        Assert.NotEmpty(Object.FindObjectsOfType<ShootingProjectile>());
    }

    [Fact]
    public void EnemyContactMissilesAndLasersHitTheHero()
    {
        // Room 4 is chosen before start; putting the hero on the first enemy must cost contact
        // damage down to 2.5 hearts, and twelve seconds away from it must cost more.
        Start("1", beforeStart: () => ApplicationModel.DevInput.Room = "4");
        Run("wait 1");
        Hero.transform.position = Game.AliveEnemies[0].transform.position;
        Run("wait 0.1");
        Assert.Equal(2.5f, Hero.HeroHealth.CurrentHealth);
        Hero.transform.position = new Vector3(0, -3);
        Run("wait 12");
        Assert.True(Hero.HeroHealth.CurrentHealth < 2.5f);

        // The harness is disposed and started again, so room 5 runs in a fresh state within the
        // same test.
        Dispose();
        Start("1", beforeStart: () => ApplicationModel.DevInput.Room = "5");
        Hero.transform.position = new Vector3(0, -3);
        Run("wait 5");
        Assert.True(Hero.HeroHealth.CurrentHealth < 3f);
    }

    [Fact]
    public void AnExtraLifeRevivesOnceThenZeroHeartsOpenTheDeathScreen()
    {
        StartEmptyRoom();
        Spawn("p3");
        WalkToTheMiddle();
        // With the extra life, a fatal hit only fakes death; the bubble shows the resurrect text
        // and hides again, and the hero goes on with one heart.
        Hero.HeroHealth.Hit(100f, null);
        Assert.True(Hero.HeroHealth.FakeDead);
        Run("wait 2");
        Assert.True(Game.unicornBubbleContainer.activeInHierarchy);
        Assert.Equal(I18N.Instance.Get("resurrect"), Game.unicornBubbleTxt.text);
        Run("wait 2");
        Assert.False(Game.unicornBubbleTxt.gameObject.activeInHierarchy);
        Assert.False(Hero.HeroHealth.IsDead);
        Assert.Equal(1f, Hero.HeroHealth.CurrentHealth);
        Assert.Equal(GamePhase.Playing, Game.CurrentGamePhase);

        Run("wait 3");
        // Three seconds later a second fatal hit is real, and after three more seconds the death
        // scene is showing.
        Hero.HeroHealth.Hit(100f, null);
        Assert.False(Hero.HeroHealth.FakeDead);
        Run("wait 3");
        Assert.Equal(GamePhase.DeathScene, Game.CurrentGamePhase);
        Assert.True(Engine.Find("DeathScene").activeInHierarchy);
    }

    [Fact]
    public void EscPausesWithATimeRampResumeRampsBackAndFocusLossPausesAtOnce()
    {
        StartEmptyRoom();
        // Escape starts a ramp, so time is already slowed at once and fully stopped 0.2 seconds
        // later.
        Run("key Escape");
        Assert.True(Time.timeScale < 1f);
        Run("wait 0.2");
        Assert.Equal(GamePhase.Pause, Game.CurrentGamePhase);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Engine.Find("pauseOverlay").activeSelf);
        Run("click resumeBtn", "wait 0.5");
        // Resuming ramps back up: half a second in, the scale lies between 0.2 and 0.8, and after
        // one more second it is back to 1.
        Assert.InRange(Time.timeScale, 0.2f, 0.8f);
        Run("wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(GamePhase.Playing, Game.CurrentGamePhase);

        // Losing focus pauses within a tenth of a second, without the ramp.
        Engine.Focus(false);
        Run("wait 0.1");
        Assert.Equal(GamePhase.Pause, Game.CurrentGamePhase);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void LeavingANormalRunFromThePauseSavesTheLocalScoreOnceAndGoesHome()
    {
        StartEmptyRoom();
        Game.MinionsKilled = 3;
        Run("click pauseBtn", "wait 0.5", "click exitBtn", "wait 1");
        Assert.Equal(0, Application.loadedLevel);
        // A single line shows the score was written once; with 3 kills it must contain 3 times
        // pointsPerMinion.
        var scores = File.ReadAllLines(Path.Combine(DataDir, "localScores.txt"));
        Assert.Single(scores);
        Assert.Contains((3 * GameController.pointsPerMinion).ToString(), scores[0]);
    }

    [Fact]
    public void LeavingADailyRunFromThePauseSubmitsTheScoreToTheServer()
    {
        StartEmptyRoom(() => { ApplicationModel.CurrentGameMode = GameMode.DailyRun; ApplicationModel.Seed = "5eed"; }, online: true);
        Game.MinionsKilled = 4;
        Run("click pauseBtn", "wait 0.5", "click exitBtn", "wait 2");
        Assert.Equal(0, Application.loadedLevel);
        System.Collections.Generic.List<ScoreData> daily = null;
        // The score is read back from the server's daily list, page 1, through the callback; one
        // second lets the reply arrive before the assertion.
        HighScoreService.Instance.GetHighScore("daily", 1, (ok, page, scores) => daily = scores);
        Run("wait 1");
        Assert.Equal(4 * GameController.pointsPerMinion, daily.Single().Points);
    }
}
