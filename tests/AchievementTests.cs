/*
 * Checks achievements and per-user stats for Steam and signed-in players, and how a guest's files
 * pass to a user. Each test seeds PlayerPrefs and encrypted files in the beforeStart callback, so
 * they exist in the fresh data folder before the scene loads. It then plays through host commands
 * and direct calls on the game's objects, and asserts on the calls recorded in
 * Steamworks.SteamAPI.Asked and on the decrypted files.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class AchievementTests : Harness
{
    static void SteamUser()
    {
        PlayerPrefs.SetInt("UserID", 4242);
        PlayerPrefs.SetString("UserName", "4242");
        PlayerPrefs.SetString("LoginMode", "Steamworks");
        PlayerPrefs.SetString("Alias", "SteamPlayer");
    }

    /// <summary>
    /// Every space is removed so the assertions can match compact JSON fragments whatever spacing
    /// the writer used.
    /// </summary>
    static string Decrypted(string file) { return EncryptionUtil.Decrypt(FileAccessUtil.ReadAllText(file)).Replace(" ", ""); }

    void PickUp(string id)
    {
        Spawn(id);
        // Holds the left mouse on the middle, where Spawn leaves the item, for two seconds, then
        // toward the bottom for one second to step off the spot.
        Run("mouse 960 560 0 2", "mouse 960 900 0 1");
    }

    /// <summary>The game scene for a Steam user, whose stats or achievements file holds what is given;
    /// online means signed in behind Steam's start-up check.</summary>
    void StartRunAsSteamUser(bool online, string file = null, string json = null)
    {
        // Asked is a static list, so clearing it first keeps calls from earlier tests out of this
        // test's assertions.
        Steamworks.SteamAPI.Asked.Clear();
        StartEmptyRoom(() =>
        {
            SteamUser();
            // The callback runs after the data folder is set and before the scene starts, so the
            // game finds this file when it loads the user's data.
            if (file != null) FileAccessUtil.WriteAllText(file, EncryptionUtil.Encrypt(json));
        });
        // Set after start-up so these values hold for the rest of the run whatever the start-up
        // derived.
        ApplicationModel.UserInfo.IsOnline = online;
        SteamManager.Instance.useSteam = online;
    }

    [Fact]
    public void AnOnlineSteamUsersAchievementsAreSubmittedToSteamAndKept()
    {
        // The stats file starts with one final boss kill, so the boss kill below should raise it
        // to 2.
        StartRunAsSteamUser(true, "playerStats_4242.txt", "{\"finalBossKills\":\"1\"}");
        PickUp("a2");
        PickUp("p4");
        Assert.Contains("SetAchievement ACH_UNIQUEACTIVEITEMS", Steamworks.SteamAPI.Asked);
        Assert.Contains("SetAchievement ACH_UNIQUEPASSIVEITEMS", Steamworks.SteamAPI.Asked);
        // Lowercased so the boolean fields match whatever their casing; online, the achievement is
        // stored as both done and submitted.
        Assert.Contains("{\"acid\":\"ac5\",\"done\":\"true\",\"submitted\":\"true\"}", Decrypted("playerAchievements_4242.txt").ToLower());
        Assert.Contains("\"itemID\":\"a2\",\"pickUps\":\"1\"", Decrypted("playerStats_4242.txt"));

        // Ten kills are set directly, and fifteen seconds of play give the game time to check the
        // kills-per-run achievement.
        Game.MinionsKilled = 10;
        Run("wait 15");
        Assert.Contains("SetAchievement ACH_KILLSPERRUN", Steamworks.SteamAPI.Asked);

        // A boss named Viper on level 6 is killed with one hit far above its health of 10; the
        // test expects this to count as both a unique boss kill and a final boss kill.
        Game.currentLevelNumber = 6;
        var boss = Game.enemyPrefabs[0].Spawn().GetComponent<EnemyController>();
        boss.enemyConfig = new EnemyConfig(1) { name = "Viper", displayName = "Viper", movementDestinations = new System.Collections.Generic.List<MovementDestination>() };
        boss.initialize(10f, "Viper", true, false);
        boss.Hit(10000f);
        Run("wait 1");
        Assert.Contains("SetAchievement ACH_UNIQUEBOSSKILLS", Steamworks.SteamAPI.Asked);
        Assert.Contains("SetAchievement ACH_KILLEDFINALBOSS", Steamworks.SteamAPI.Asked);
        Assert.Contains("\"bossID\":\"Viper\",\"kills\":\"1\"", Decrypted("playerStats_4242.txt"));
        Assert.Contains("\"finalBossKills\":\"2\"", Decrypted("playerStats_4242.txt"));
    }

    [Fact]
    public void AnOfflineUsersAchievementsAreStoredButNotSubmitted()
    {
        // Offline, the same pickup must still mark the achievement done in the file, with
        // submitted false and no SetAchievement call.
        StartRunAsSteamUser(false, "playerAchievements_4242.txt", "{\"achievements\":[]}");
        PickUp("a2");
        Assert.DoesNotContain(Steamworks.SteamAPI.Asked, a => a.StartsWith("SetAchievement"));
        Assert.Contains("{\"acid\":\"ac5\",\"done\":\"true\",\"submitted\":\"false\"}", Decrypted("playerAchievements_4242.txt").ToLower());
    }

    [Fact]
    public void AGuestsFilesMoveToTheUserWhoSignsInUnlessTheyHaveTheirOwn()
    {
        // User 7 has no stats or cards of its own, but it does have an achievements file, while
        // the guest (id -1) has all three.
        Start(online: true, beforeStart: () =>
        {
            PlayerPrefs.SetInt("UserID", 7);
            PlayerPrefs.SetString("UserName", "Anna");
            PlayerPrefs.SetString("LoginMode", "Manual");
            PlayerPrefs.SetString("Alias", "Anna");
            FileAccessUtil.WriteAllText("playerStats_-1.txt", EncryptionUtil.Encrypt("{\"uniqueBosses\":[{\"bossID\":\"Viper\",\"kills\":\"2\"}]}"));
            FileAccessUtil.WriteAllText("playerCards_-1.txt", EncryptionUtil.Encrypt("{\"cards\":[{\"cardId\":\"card01\",\"foundCount\":\"1\"}]}"));
            FileAccessUtil.WriteAllText("playerAchievements_7.txt", EncryptionUtil.Encrypt("{\"achievements\":[]}"));
            FileAccessUtil.WriteAllText("playerAchievements_-1.txt", EncryptionUtil.Encrypt("{\"achievements\":[]}"));
        });
        Run("wait 7");
        // The guest's stats file is moved, not copied, and its boss and card data show up under
        // user 7.
        Assert.False(File.Exists(Path.Combine(DataDir, "playerStats_-1.txt")));
        Assert.Contains("Viper", Decrypted("playerStats_7.txt"));
        Assert.Contains("card01", Decrypted("playerCards_7.txt"));
        // The guest's achievements stay behind because user 7 already had an achievements file.
        Assert.True(File.Exists(Path.Combine(DataDir, "playerAchievements_-1.txt")));
    }
}
