/*
 * Tracks player progress against achievement thresholds read from an XML resource, and saves both
 * the counters and the per-achievement state as encrypted JSON files named after the user ID. Init
 * must run first: it builds the shared instance and loads configs, then stats, then achievement
 * state, because the achievement loader fills gaps from the configs. Each Report method updates
 * counters where needed, takes the configs of one type from GetConfigsForType and compares each
 * Amount to a count. Matches go to SubmitAchievement, which sets the Steam achievement or records
 * it locally and then rewrites the achievements file. The stats file is written on short-lived
 * background threads, with a lock around the shared dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using SimpleJSON;
using UnityEngine;

public class AchievementsService
{
    /// <summary>
    /// Held only around the achievements file write; the dictionary is serialized before this lock
    /// is taken.
    /// </summary>
    private readonly object writePlayerAchievementLock = new object();
    /// <summary>
    /// Guards the three stats dictionaries and the stats file: Report methods hold it while
    /// changing counts, and the parameterless WritePlayerStats holds it for the whole
    /// serialize-and-write, so a background writer never enumerates a dictionary while it is being
    /// changed.
    /// </summary>
    private readonly object writePlayerStatsLock = new object();

    public AchievementsService()
    {
    }

    /// <summary>
    /// Keyed by InternalID; after loading it holds an entry for every config ID, so the Report
    /// methods index it without checking.
    /// </summary>
    private Dictionary<string, PlayerAchievement> PlayerAchievements { get; set; }

    private Dictionary<string, AchievementConfig> AchievementConfigs { get; set; }

    private PlayerStats PlayerStatistics { get; set; }

    private string PlayerStatsFileName { get; set; }

    private string PlayerAchievementsFileName { get; set; }

    private static AchievementsService _instance { get; set; }

    private UserInfo UserInfo { get; set; }

    public bool InitDone { get; set; }

    /// <summary>
    /// Null until Init runs; the public setter lets callers replace or clear the shared instance,
    /// and Init rebuilds it when it is null or not InitDone.
    /// </summary>
    public static AchievementsService Instance
    {
        get { return _instance; }
        set { _instance = value; }
    }

    public static void Init(UserInfo userInfo)
    {
        // A fully initialized instance is kept as is, so a second Init with a different user
        // changes nothing; a missing or half-built instance is replaced with a fresh one.
        if (_instance == null || !_instance.InitDone)
        {
            _instance = new AchievementsService();
            _instance.UserInfo = userInfo;
            // File names embed the user ID, e.g. ID 42 gives playerStats_42.txt and
            // playerAchievements_42.txt.
            _instance.PlayerStatsFileName = "playerStats_" + userInfo.UserID + ".txt";
            _instance.PlayerAchievementsFileName = "playerAchievements_" + userInfo.UserID + ".txt";
            // Outside Steam, progress stored under ID -1 is moved to the user's own files, but
            // only for a real ID and only when that user has no file yet, so an existing user file
            // is never overwritten.
            if (!SteamManager.Instance.useSteam)
            {
                if (userInfo.UserID != -1 && FileAccessUtil.Exists("playerStats_-1.txt") &&
                    !FileAccessUtil.Exists("playerStats_" + userInfo.UserID + ".txt"))
                {
                    FileAccessUtil.Move("playerStats_-1.txt", "playerStats_" + userInfo.UserID + ".txt");
                }

                if (userInfo.UserID != -1 && FileAccessUtil.Exists("playerAchievements_-1.txt") &&
                    !FileAccessUtil.Exists("playerAchievements_" + userInfo.UserID + ".txt"))
                {
                    FileAccessUtil.Move("playerAchievements_-1.txt", "playerAchievements_" + userInfo.UserID + ".txt");
                }
            }

            // Order matters: LoadPlayerAchievements reads AchievementConfigs to add missing
            // entries, so configs load first; InitDone is set last, so a throw in any loader
            // leaves the instance replaceable by the next Init.
            _instance.AchievementConfigs = _instance.LoadAchievementConfigs();
            _instance.PlayerStatistics = _instance.LoadPlayerStats();
            _instance.PlayerAchievements = _instance.LoadPlayerAchievements();
            _instance.InitDone = true;
        }
    }

    /// <summary>
    /// Per-run threshold: only this run's count is compared and nothing is stored, so each config
    /// is checked on its own; e.g. 120 kills meets configs of 50 and 100 but not 150.
    /// </summary>
    public void ReportKills(int kills)
    {
        List<AchievementConfig> killsPerRunConfigs = GetConfigsForType(AchievementType.KillsPerRun);
        for (int i = 0; i < killsPerRunConfigs.Count; i++)
        {
            string id = killsPerRunConfigs[i].InternalID;
            if (kills >= killsPerRunConfigs[i].Amount)
            {
                // Equivalent to not (Done and Submitted): an achievement recorded locally but not
                // yet accepted by Steam is submitted again on every later qualifying report.
                if (!PlayerAchievements[id].Done ||
                    (PlayerAchievements[id].Done && !PlayerAchievements[id].Submitted))
                {
                    SubmitAchievement(killsPerRunConfigs[i].InternalID, killsPerRunConfigs[i].ExternalID);
                }
            }
        }
    }

    /// <summary>
    /// Same pattern as ReportKills, comparing the streak length supplied by the caller.
    /// </summary>
    public void ReportKillStreak(int kills)
    {
        List<AchievementConfig> killStreakConfigs = GetConfigsForType(AchievementType.KillStreak);
        for (int i = 0; i < killStreakConfigs.Count; i++)
        {
            if (kills >= killStreakConfigs[i].Amount)
            {
                if (!PlayerAchievements[killStreakConfigs[i].InternalID].Done ||
                    (PlayerAchievements[killStreakConfigs[i].InternalID].Done &&
                     !PlayerAchievements[killStreakConfigs[i].InternalID].Submitted))
                {
                    SubmitAchievement(killStreakConfigs[i].InternalID, killStreakConfigs[i].ExternalID);
                }
            }
        }
    }

    public void ReportBossKill(string bossID)
    {
        // The increment runs under the stats lock because a writer thread started by an earlier
        // report may still be enumerating BossKills.
        lock (writePlayerStatsLock)
        {
            if (PlayerStatistics.BossKills.ContainsKey(bossID))
            {
                PlayerStatistics.BossKills[bossID] = PlayerStatistics.BossKills[bossID] + 1;
            }
            else
            {
                PlayerStatistics.BossKills.Add(bossID, 1);
            }
        }

        // The stats file is written on a background thread while the dictionaries stay live here;
        // writePlayerStatsLock keeps their changes out of the writer's enumeration.
        new Thread(() => { WritePlayerStats(); }).Start();
        List<AchievementConfig> uniqueBossConfigs = GetConfigsForType(AchievementType.UniqueBossKills);
        // The threshold compares the number of distinct boss IDs, not total kills: killing boss A
        // three times and boss B once gives 2.
        for (int i = 0; i < uniqueBossConfigs.Count; i++)
        {
            //get amount of unique bosses
            if (PlayerStatistics.BossKills.Count >= uniqueBossConfigs[i].Amount)
            {
                if (!PlayerAchievements[uniqueBossConfigs[i].InternalID].Done ||
                    (PlayerAchievements[uniqueBossConfigs[i].InternalID].Done &&
                     !PlayerAchievements[uniqueBossConfigs[i].InternalID].Submitted))
                {
                    SubmitAchievement(uniqueBossConfigs[i].InternalID, uniqueBossConfigs[i].ExternalID);
                }
            }
        }
    }

    public void ReportCardFound(string cardID)
    {
        // A card not yet in FoundCards counts as one more, so the count is right whether the card
        // is recorded before or after this call: with 9 found and a new ID, 10 is compared to each
        // Amount.
        int uniqueCardsFound = CardsService.Instance.FoundCards.Count;
        if (!CardsService.Instance.FoundCards.ContainsKey(cardID))
        {
            uniqueCardsFound++;
        }

        List<AchievementConfig> uniqueCardConfigs = GetConfigsForType(AchievementType.UniqueCards);
        for (int i = 0; i < uniqueCardConfigs.Count; i++)
        {
            if (uniqueCardsFound >= uniqueCardConfigs[i].Amount)
            {
                if (!PlayerAchievements[uniqueCardConfigs[i].InternalID].Done ||
                    (PlayerAchievements[uniqueCardConfigs[i].InternalID].Done &&
                     !PlayerAchievements[uniqueCardConfigs[i].InternalID].Submitted))
                {
                    SubmitAchievement(uniqueCardConfigs[i].InternalID, uniqueCardConfigs[i].ExternalID);
                }
            }
        }
    }

    public void ReportItemPickUp(string itemID)
    {
        // IDs starting with "a" count as active items; every other ID, including an empty one,
        // counts as passive, and a null ID throws here.
        if (itemID.StartsWith("a"))
        {
            lock (writePlayerStatsLock)
            {
                if (PlayerStatistics.ActiveItemPickUps.ContainsKey(itemID))
                {
                    PlayerStatistics.ActiveItemPickUps[itemID] = PlayerStatistics.ActiveItemPickUps[itemID] + 1;
                }
                else
                {
                    PlayerStatistics.ActiveItemPickUps.Add(itemID, 1);
                }
            }

            // Started after the lock is released; the writer takes the same lock before
            // serializing, so it never sees a dictionary mid-change.
            new Thread(() => { WritePlayerStats(); }).Start();
            List<AchievementConfig> uniqueItemsConfigs = GetConfigsForType(AchievementType.UniqueActiveItems);
            for (int i = 0; i < uniqueItemsConfigs.Count; i++)
            {
                // Compares the number of distinct active item IDs ever picked up, not the total of
                // pick-ups.
                if (PlayerStatistics.ActiveItemPickUps.Count >= uniqueItemsConfigs[i].Amount)
                {
                    if (!PlayerAchievements[uniqueItemsConfigs[i].InternalID].Done ||
                        (PlayerAchievements[uniqueItemsConfigs[i].InternalID].Done &&
                         !PlayerAchievements[uniqueItemsConfigs[i].InternalID].Submitted))
                    {
                        SubmitAchievement(uniqueItemsConfigs[i].InternalID, uniqueItemsConfigs[i].ExternalID);
                    }
                }
            }
        }
        else
        {
            lock (writePlayerStatsLock)
            {
                if (PlayerStatistics.PassiveItemPickUps.ContainsKey(itemID))
                {
                    PlayerStatistics.PassiveItemPickUps[itemID] = PlayerStatistics.PassiveItemPickUps[itemID] + 1;
                }
                else
                {
                    PlayerStatistics.PassiveItemPickUps.Add(itemID, 1);
                }
            }

            new Thread(() => { WritePlayerStats(); }).Start();
            List<AchievementConfig> uniqueItemsConfigs = GetConfigsForType(AchievementType.UniquePassiveItems);
            for (int i = 0; i < uniqueItemsConfigs.Count; i++)
            {
                // Distinct passive IDs, counted the same way as active ones.
                if (PlayerStatistics.PassiveItemPickUps.Count >= uniqueItemsConfigs[i].Amount)
                {
                    if (!PlayerAchievements[uniqueItemsConfigs[i].InternalID].Done ||
                        (PlayerAchievements[uniqueItemsConfigs[i].InternalID].Done &&
                         !PlayerAchievements[uniqueItemsConfigs[i].InternalID].Submitted))
                    {
                        SubmitAchievement(uniqueItemsConfigs[i].InternalID, uniqueItemsConfigs[i].ExternalID);
                    }
                }
            }
        }
    }

    public void ReportFinalBossKills(int kills, GameMode mode)
    {
        // FinalBossKills is a lifetime total: a third final boss kill meets KilledFinalBoss
        // configs of 1 and 3, while the mode-specific configs below compare the caller's per-run
        // kills instead.
        PlayerStatistics.FinalBossKills += 1;
        new Thread(() => { WritePlayerStats(); }).Start();
        List<AchievementConfig> uniqueItemsConfigs = GetConfigsForType(AchievementType.KilledFinalBoss);
        for (int i = 0; i < uniqueItemsConfigs.Count; i++)
        {
            if (PlayerStatistics.FinalBossKills >= uniqueItemsConfigs[i].Amount)
            {
                if (!PlayerAchievements[uniqueItemsConfigs[i].InternalID].Done ||
                    (PlayerAchievements[uniqueItemsConfigs[i].InternalID].Done &&
                     !PlayerAchievements[uniqueItemsConfigs[i].InternalID].Submitted))
                {
                    SubmitAchievement(uniqueItemsConfigs[i].InternalID, uniqueItemsConfigs[i].ExternalID);
                }
            }
        }

        // Every mode other than DailyRun is checked against the card-hunt configs.
        if (mode == GameMode.DailyRun)
        {
            uniqueItemsConfigs = GetConfigsForType(AchievementType.KilledFinalBossDailyRun);
            for (int i = 0; i < uniqueItemsConfigs.Count; i++)
            {
                if (kills >= uniqueItemsConfigs[i].Amount)
                {
                    if (!PlayerAchievements[uniqueItemsConfigs[i].InternalID].Done ||
                        (PlayerAchievements[uniqueItemsConfigs[i].InternalID].Done &&
                         !PlayerAchievements[uniqueItemsConfigs[i].InternalID].Submitted))
                    {
                        SubmitAchievement(uniqueItemsConfigs[i].InternalID, uniqueItemsConfigs[i].ExternalID);
                    }
                }
            }
        }
        else
        {
            uniqueItemsConfigs = GetConfigsForType(AchievementType.KilledFinalBossCardHunt);
            for (int i = 0; i < uniqueItemsConfigs.Count; i++)
            {
                if (kills >= uniqueItemsConfigs[i].Amount)
                {
                    if (!PlayerAchievements[uniqueItemsConfigs[i].InternalID].Done ||
                        (PlayerAchievements[uniqueItemsConfigs[i].InternalID].Done &&
                         !PlayerAchievements[uniqueItemsConfigs[i].InternalID].Submitted))
                    {
                        Debug.Log("AchievementService -> ReportFinalBossKills: Submit Achievement: " +
                                  uniqueItemsConfigs[i].InternalID);
                        SubmitAchievement(uniqueItemsConfigs[i].InternalID, uniqueItemsConfigs[i].ExternalID);
                        // Skips the log below, so each config produces exactly one of the two
                        // messages.
                        continue;
                    }
                }

                Debug.Log("AchievementService -> ReportFinalBossKills: Don't Submit Achievement: " +
                          uniqueItemsConfigs[i].InternalID + "( config: " + uniqueItemsConfigs[i].Amount +
                          ", kills: " + kills + ", done: " + PlayerAchievements[uniqueItemsConfigs[i].InternalID].Done + ", submitted: " + PlayerAchievements[uniqueItemsConfigs[i].InternalID].Submitted + ")");
            }
        }
    }

    public void ReportSawBloodirony()
    {
        // Expects at least one config of this type and uses only the first in dictionary order; an
        // empty list makes the index throw ArgumentOutOfRangeException.
        AchievementConfig config = GetConfigsForType(AchievementType.SawBloodirony)[0];
        if (!PlayerAchievements[config.InternalID].Done ||
            (PlayerAchievements[config.InternalID].Done && !PlayerAchievements[config.InternalID].Submitted))
        {
            SubmitAchievement(config.InternalID, config.ExternalID);
        }
    }

    public void ReportBloodironyKill()
    {
        // Same single-config rule as ReportSawBloodirony.
        AchievementConfig config = GetConfigsForType(AchievementType.KilledBloodIrony)[0];
        if (!PlayerAchievements[config.InternalID].Done ||
            (PlayerAchievements[config.InternalID].Done && !PlayerAchievements[config.InternalID].Submitted))
        {
            SubmitAchievement(config.InternalID, config.ExternalID);
        }
    }

    private void SubmitAchievement(string internalID, string externalID)
    {
        // Three outcomes: online with a real user ID and Steam on, the Steam result sets
        // Submitted; online with a real ID and Steam off, nothing is recorded; otherwise the entry
        // is stored as done but not submitted, and later qualifying reports try again.
        if (this.UserInfo != null && this.UserInfo.IsOnline && this.UserInfo.UserID != -1)
        {
            if (SteamManager.Instance.useSteam)
            {
                bool result = Steamworks.SteamUserStats.SetAchievement(externalID);
                // Only SetAchievement's return value becomes Submitted, so a false result leaves
                // the entry eligible for resubmission.
                Steamworks.SteamUserStats.StoreStats();
                Debug.Log("SubmitAchievement -> Steam -> " + externalID + " -> result " + result);
                PlayerAchievements[internalID] = new PlayerAchievement(internalID, true, result);
                // Written synchronously on the calling thread, unlike the stats file.
                WritePlayerAchievements();
            }
        }
        else
        {
            PlayerAchievements[internalID] = new PlayerAchievement(internalID, true, false);
            WritePlayerAchievements();
        }
    }

    private List<AchievementConfig> GetConfigsForType(AchievementType type)
    {
        // Linear scan that builds a new list on each call; order follows dictionary enumeration,
        // and a type with no configs yields an empty list.
        List<AchievementConfig> configs = new List<AchievementConfig>();
        foreach (KeyValuePair<string, AchievementConfig> pair in AchievementConfigs)
        {
            if (pair.Value.Type == type)
            {
                configs.Add(pair.Value);
            }
        }

        return configs;
    }

    private PlayerStats LoadPlayerStats()
    {
        PlayerStats stats = new PlayerStats();
        // With no file, an empty stats file is written first and then read back below, so both
        // cases go through the same parse.
        if (!FileAccessUtil.Exists(PlayerStatsFileName))
        {
            stats.ActiveItemPickUps = new Dictionary<string, int>();
            stats.BossKills = new Dictionary<string, int>();
            stats.FinalBossKills = 0;
            stats.PassiveItemPickUps = new Dictionary<string, int>();
            WritePlayerStats(stats);
        }

        string data = FileAccessUtil.ReadAllText(PlayerStatsFileName);
        string dataDecrypted = EncryptionUtil.Decrypt(data);

        JSONNode node = JSON.Parse(dataDecrypted);
        Dictionary<string, int> bosses = new Dictionary<string, int>();
        // A repeated ID within one array makes Add throw; files written by WritePlayerStats list
        // each dictionary key once.
        for (int i = 0; i < node["uniqueBosses"].Count; i++)
        {
            bosses.Add(node["uniqueBosses"][i]["bossID"].Value, node["uniqueBosses"][i]["kills"].AsInt);
        }

        stats.BossKills = bosses;
        // The local is reused for all three dictionaries, but each is a fresh instance, so the
        // stored references stay separate.
        bosses = new Dictionary<string, int>();
        for (int i = 0; i < node["uniqueActiveItems"].Count; i++)
        {
            bosses.Add(node["uniqueActiveItems"][i]["itemID"].Value, node["uniqueActiveItems"][i]["pickUps"].AsInt);
        }

        stats.ActiveItemPickUps = bosses;
        bosses = new Dictionary<string, int>();
        for (int i = 0; i < node["uniquePassiveItems"].Count; i++)
        {
            bosses.Add(node["uniquePassiveItems"][i]["itemID"].Value, node["uniquePassiveItems"][i]["pickUps"].AsInt);
        }

        stats.PassiveItemPickUps = bosses;
        stats.FinalBossKills = node["finalBossKills"].AsInt;
        return stats;
    }

    private void WritePlayerStats()
    {
        // Holding the lock across serialization keeps Report methods from changing a dictionary
        // during enumeration; the overload's inner lock re-enters the same monitor, which C#
        // allows on one thread.
        lock (writePlayerStatsLock)
        {
            WritePlayerStats(PlayerStatistics);
        }
    }

    /// <summary>
    /// Takes the lock only around the file write, so callers passing the shared dictionaries must
    /// already hold writePlayerStatsLock; LoadPlayerStats passes a fresh object no other thread
    /// sees.
    /// </summary>
    private void WritePlayerStats(PlayerStats _playerStats)
    {
        JSONClass rootNode = new JSONClass();
        JSONArray bossesArray = new JSONArray();
        JSONClass bossNode;
        JSONArray itemsArray = new JSONArray();
        JSONClass itemNode;
        JSONArray passiveItemsArray = new JSONArray();
        rootNode.Add("uniqueBosses", bossesArray);
        JSONClass passiveItemNode;
        foreach (var pair in _playerStats.BossKills)
        {
            bossNode = new JSONClass();
            bossNode.Add("bossID", new JSONData(pair.Key));
            bossNode.Add("kills", new JSONData(pair.Value));
            // LoadPlayerStats reads array entries by position, so the key given here is not relied
            // on.
            bossesArray.Add("boss", bossNode);
        }

        rootNode.Add("uniqueActiveItems", itemsArray);
        foreach (var pair in _playerStats.ActiveItemPickUps)
        {
            itemNode = new JSONClass();
            itemNode.Add("itemID", new JSONData(pair.Key));
            itemNode.Add("pickUps", new JSONData(pair.Value));
            itemsArray.Add("item", itemNode);
        }

        rootNode.Add("finalBossKills", new JSONData(_playerStats.FinalBossKills));
        rootNode.Add("uniquePassiveItems", passiveItemsArray);
        foreach (var pair in _playerStats.PassiveItemPickUps)
        {
            passiveItemNode = new JSONClass();
            passiveItemNode.Add("itemID", new JSONData(pair.Key));
            passiveItemNode.Add("pickUps", new JSONData(pair.Value));
            // Passive entries reuse the boss key; only the itemID and pickUps fields are read
            // back.
            passiveItemsArray.Add("boss", passiveItemNode);
        }

        lock (writePlayerStatsLock)
        {
            FileAccessUtil.WriteAllText(PlayerStatsFileName, EncryptionUtil.Encrypt(rootNode.ToString()));
        }
    }

    private void WritePlayerAchievements()
    {
        WritePlayerAchievements(PlayerAchievements);
    }

    private void WritePlayerAchievements(Dictionary<string, PlayerAchievement> _playerAchievements)
    {
        JSONClass rootNode = new JSONClass();
        JSONArray achievementsArray = new JSONArray();
        JSONClass achievementNode;
        rootNode.Add("achievements", achievementsArray);
        // One entry per dictionary key with its done and submitted flags, the fields
        // LoadPlayerAchievements reads back.
        foreach (var pair in _playerAchievements)
        {
            achievementNode = new JSONClass();
            achievementNode.Add("acID", new JSONData(pair.Key));
            achievementNode.Add("done", new JSONData(pair.Value.Done));
            achievementNode.Add("submitted", new JSONData(pair.Value.Submitted));
            achievementsArray.Add("item", achievementNode);
        }

        lock (writePlayerAchievementLock)
        {
            FileAccessUtil.WriteAllText(PlayerAchievementsFileName, EncryptionUtil.Encrypt(rootNode.ToString()));
        }
    }

    /// <summary>
    /// IDs present in the file are loaded; config entries added after the file was created start
    /// as not done and not submitted.
    /// </summary>
    private Dictionary<string, PlayerAchievement> LoadPlayerAchievements()
    {
        PlayerAchievement achievement;
        Dictionary<string, PlayerAchievement> achievements = new Dictionary<string, PlayerAchievement>();
        // A first run writes every config as not done and not submitted, then falls through to
        // read that file back.
        if (!FileAccessUtil.Exists(PlayerAchievementsFileName))
        {
            foreach (KeyValuePair<string, AchievementConfig> pair in AchievementConfigs)
            {
                achievement = new PlayerAchievement(pair.Key, false, false);
                achievements.Add(pair.Key, achievement);
            }

            WritePlayerAchievements(achievements);
        }

        string data = FileAccessUtil.ReadAllText(PlayerAchievementsFileName);
        string dataDecrypted = EncryptionUtil.Decrypt(data);

        JSONNode node = JSON.Parse(dataDecrypted);
        // Discards the defaults built above so the file is the single source; a duplicate acID in
        // it makes Add throw.
        achievements = new Dictionary<string, PlayerAchievement>();
        for (int i = 0; i < node["achievements"].Count; i++)
        {
            achievement = new PlayerAchievement();
            achievement.ID = node["achievements"][i]["acID"].Value;
            achievement.Done = node["achievements"][i]["done"].AsBool;
            achievement.Submitted = node["achievements"][i]["submitted"].AsBool;
            // IDs with no matching config are kept as loaded and written back on the next save.
            achievements.Add(achievement.ID, achievement);
        }

        foreach (KeyValuePair<string, AchievementConfig> pair in AchievementConfigs)
        {
            if (!achievements.ContainsKey(pair.Key))
            {
                achievements.Add(pair.Key, new PlayerAchievement(pair.Key, false, false));
            }
        }

        return achievements;
    }


    private Dictionary<string, AchievementConfig> LoadAchievementConfigs()
    {
        Dictionary<string, AchievementConfig> configs = new Dictionary<string, AchievementConfig>();
        AchievementConfig config;

        var xmlDocument = new XmlDocument();
        // Each achievement element in the Unity Resources text asset becomes one config built from
        // its attributes.
        xmlDocument.LoadXml(Resources.Load<TextAsset>("Config/Achievements/Achievements").text);
        XmlNodeList nodes = xmlDocument.GetElementsByTagName("achievement");

        for (int i = 0; i < nodes.Count; i++)
        {
            XmlAttributeCollection currentConfig = nodes[i].Attributes;
            config = new AchievementConfig();
            // Every attribute must be present: a missing one makes GetNamedItem return null and
            // .Value throw, and a non-numeric amount makes Convert.ToInt32 throw FormatException.
            config.Amount = Convert.ToInt32(currentConfig.GetNamedItem("amount").Value);
            config.GoogleID = currentConfig.GetNamedItem("googleID").Value;
            config.IosID = currentConfig.GetNamedItem("iosID").Value;
            config.SteamID = currentConfig.GetNamedItem("steamID").Value;
            config.InternalID = currentConfig.GetNamedItem("id").Value;
            config.SetType(currentConfig.GetNamedItem("type").Value);
            // A repeated id attribute makes Add throw, so internal IDs must be unique in the
            // resource.
            configs.Add(config.InternalID, config);
        }


        return configs;
    }
}

/// <summary>
/// Done means the threshold was reached and Submitted that Steam returned true; Done without
/// Submitted is the pending state the Report methods resubmit.
/// </summary>
public class PlayerAchievement
{
    public PlayerAchievement(string iD, bool done, bool submitted)
    {
        ID = iD;
        Done = done;
        Submitted = submitted;
    }

    /// <summary>
    /// Used by LoadPlayerAchievements, which sets each property from the file.
    /// </summary>
    public PlayerAchievement()
    {
    }

    public string ID { get; set; }
    public bool Done { get; set; }
    public bool Submitted { get; set; }
}

/// <summary>
/// Lifetime counters keyed by boss or item ID; the number of keys, not the counts, feeds the
/// unique-boss and unique-item thresholds.
/// </summary>
public class PlayerStats
{
    public PlayerStats()
    {
    }

    public Dictionary<string, int> BossKills { get; set; }

    public Dictionary<string, int> ActiveItemPickUps { get; set; }

    public Dictionary<string, int> PassiveItemPickUps { get; set; }

    public int FinalBossKills { get; set; }
}
