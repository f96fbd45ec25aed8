/*
 * Builds one level's setup: a tile design, a wave config per room of the Level, and a boss wave
 * config, then scatters item, refill and card drops onto their enemies. GenerateLevelConfig must
 * fill WaveConfigs and BossConfig before the drop helpers run, since they index into them. After a
 * one-time roll of shot-modifier flags it reseeds Unity's global Random from the level seed, so
 * the later rolls in this class repeat for the same seed.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelConfig
{
    /// <summary>
    /// Makes the four flags below roll only on the first GenerateLevelConfig call of this instance;
    /// later levels reuse them.
    /// </summary>
    private bool foundPlacesForShootDrops;
    /// <summary>
    /// True on 8 of the 10 values Random.Range(0, 10) can return; true puts the shot modifier on
    /// level 1, false on level 2.
    /// </summary>
    private bool firstOrSecond;
    /// <summary>
    /// Even odds; true puts the shot modifier on level 4, false on level 5.
    /// </summary>
    private bool thirdOrFifth;
    /// <summary>
    /// Even odds; true puts it on level 9, false on level 14.
    /// </summary>
    private bool sixthOrEighth;
    private bool ninthOr13th;

    public string TileDesign { get; private set; }

    public List<WaveConfig> WaveConfigs { get; set; }

    public WaveConfig BossConfig { get; set; }

    /// <summary>
    /// Folds the level into 1 to 6, then pairs levels: 1-2 give 0, 3-4 give 1, 5-6 give 2. Example:
    /// 15 becomes 3 and gives 1; 19 becomes 7 and gives -1.
    /// </summary>
    private int getTileSetIndex(int currentLevelNumber)
    {
        if (currentLevelNumber > 12)
        {
            currentLevelNumber -= 12;
        }
        else if (currentLevelNumber > 6)
        {
            currentLevelNumber -= 6;
        }

        if (currentLevelNumber <= 2)
        {
            return 0;
        }
        else if (currentLevelNumber <= 4)
        {
            return 1;
        }
        else if (currentLevelNumber <= 6)
        {
            return 2;
        }
        else return -1;
    }

    public void GenerateLevelConfig(Level level, int currentLevelNumber, int difficulty, int forceWaveFile, bool godMode, bool testBoss)
    {
        if (!foundPlacesForShootDrops)
        {
            foundPlacesForShootDrops = true;
            firstOrSecond = Random.Range(0, 10) < 8;
            thirdOrFifth = Random.Range(0, 2) == 1;
            sixthOrEighth = Random.Range(0, 2) == 1;
            ninthOr13th = Random.Range(0, 2) == 1;
        }

        // Reseeding after the flag rolls keeps those flags independent of the level seed.
        Random.seed = level.seed;
        TileDesign = TileGenerator.Instance.tileDesigns[getTileSetIndex(currentLevelNumber)];

        WaveConfigs = new List<WaveConfig>();
        MinionConfigMaker waveConfigMaker = new MinionConfigMaker();
        for (int i = 0; i < level.waves.Count; i++)
        {
            int fileNumber = level.waves[i].fileNumber;
            // testBoss is checked after forceWaveFile, so with both set each wave uses file 1.
            if (forceWaveFile > 0)
            {
                fileNumber = forceWaveFile;
            }

            if (testBoss)
            {
                fileNumber = 1;
            }

            WaveConfigs.Add(waveConfigMaker.GenerateWave(fileNumber, difficulty, godMode));
        }

        // Needs every wave built first, because drops land on randomly chosen waves.
        AddItemsToMinions(currentLevelNumber, difficulty);

        if (ApplicationModel.CurrentGameMode == GameMode.Save)
        {
            AddCardsToMinions();
        }

        BossConfigMaker bossConfigMaker = new BossConfigMaker();

        int fileNoForBoss = level.fileNumber;
        if (testBoss && forceWaveFile > 0)
        {
            fileNoForBoss = forceWaveFile;
        }

        BossConfig = bossConfigMaker.GenerateWave(fileNoForBoss, difficulty, godMode);
        BossConfig.IsBoss = true;
        // Passes the level number, so the odd and sixth level rule in addOnlyByPercentage applies
        // to the boss by level.
        AddItemsToBoss(currentLevelNumber);

        if (ApplicationModel.CurrentGameMode == GameMode.Save)
        {
            AddCardsToBoss();
        }
    }

    /// <summary>
    /// True outright for odd levels and multiples of 6; otherwise Random.Range(1, 100) yields 1 to
    /// 99, so 33 passes on 32 of 99 values. Level 4 rolls, level 6 does not, and only a roll
    /// consumes a random value.
    /// </summary>
    private bool addOnlyByPercentage(int currentLevelNumber, int percentage)
    {
        return (currentLevelNumber % 2 == 1) || (currentLevelNumber % 6 == 0) || (Random.Range(1, 100) < percentage);
    }

    private void AddItemsToMinions(int currentLevelNumber, int difficulty)
    {
        List<GameObject> itemsToDrop = new List<GameObject>();
        if (addOnlyByPercentage(currentLevelNumber, 33))
        {
            itemsToDrop = ItemFactory.Instance.GetActiveItemsForLevel();
        }

        if (addOnlyByPercentage(currentLevelNumber, 50))
        {
            itemsToDrop.AddRange(ItemFactory.Instance.GetPassiveItemsForLevel());
        }

        // Below difficulty 4, levels 1, 2, 4, 5, 9 and 14 may add one shot modifier built from the
        // hero's current ShootLevel, the flags choosing one level of each pair.
        if (difficulty < 4)
        {
            switch (currentLevelNumber)
            {
                case 1:
                    if (firstOrSecond)
                    {
                        itemsToDrop.Add(ItemFactory.Instance.BuildShotModifier(HeroController.Instance.HeroShoot.ShootLevel));
                    }
                    break;
                case 2:
                    if (!firstOrSecond)
                    {
                        itemsToDrop.Add(ItemFactory.Instance.BuildShotModifier(HeroController.Instance.HeroShoot.ShootLevel));
                    }
                    break;
                case 4:
                    if (thirdOrFifth)
                    {
                        itemsToDrop.Add(ItemFactory.Instance.BuildShotModifier(HeroController.Instance.HeroShoot.ShootLevel));
                    }
                    break;
                case 5:
                    if (!thirdOrFifth)
                    {
                        itemsToDrop.Add(ItemFactory.Instance.BuildShotModifier(HeroController.Instance.HeroShoot.ShootLevel));
                    }
                    break;
                case 9:
                    if (sixthOrEighth)
                    {
                        itemsToDrop.Add(ItemFactory.Instance.BuildShotModifier(HeroController.Instance.HeroShoot.ShootLevel));
                    }
                    break;
                case 14:
                    if (!sixthOrEighth)
                    {
                        itemsToDrop.Add(ItemFactory.Instance.BuildShotModifier(HeroController.Instance.HeroShoot.ShootLevel));
                    }
                    break;
            }
        }

        // Heart containers and shields are always requested; hearts and half hearts each pass
        // their own 50% check.
        List<GameObject> refillsToDrop = ItemFactory.Instance.GetHeartContainersForLevel();
        if (addOnlyByPercentage(currentLevelNumber, 50))
        {
            refillsToDrop.AddRange(ItemFactory.Instance.GetHeartsForLevel());
        }

        refillsToDrop.AddRange(ItemFactory.Instance.GetShieldsForLevel());

        if (addOnlyByPercentage(currentLevelNumber, 50))
        {
            refillsToDrop.AddRange(ItemFactory.Instance.GetHalfHeartsForLevel());
        }

        // Each item goes to a random enemy of a random wave, so one enemy can collect several;
        // WaveConfigs and each picked EnemyConfigs list must be non-empty or the indexing throws.
        for (int i = 0; i < itemsToDrop.Count; i++)
        {
            WaveConfig randomWave = WaveConfigs[Random.Range(0, WaveConfigs.Count)];
            EnemyConfig randomEnemy = randomWave.EnemyConfigs[Random.Range(0, randomWave.EnemyConfigs.Count)];
            randomEnemy.ItemsToDrop.Add(itemsToDrop[i]);
        }

        for (int i = 0; i < refillsToDrop.Count; i++)
        {
            WaveConfig randomWave = WaveConfigs[Random.Range(0, WaveConfigs.Count)];
            EnemyConfig randomEnemy = randomWave.EnemyConfigs[Random.Range(0, randomWave.EnemyConfigs.Count)];
            randomEnemy.RefillsToDrop.Add(refillsToDrop[i]);
        }
    }

    private void AddItemsToBoss(int fileNumber)
    {
        List<GameObject> itemsToDrop = new List<GameObject>();
        if (addOnlyByPercentage(fileNumber, 50))
        {
            itemsToDrop = ItemFactory.Instance.GetActiveItemsForBoss();
        }

        // Passive boss items use 15%, which on a rolling level passes on 14 of 99 values.
        if (addOnlyByPercentage(fileNumber, 15))
        {
            itemsToDrop.AddRange(ItemFactory.Instance.GetPassiveItemsForBoss());
        }

        List<GameObject> refillsToDrop = ItemFactory.Instance.GetHeartContainersForBoss();
        if (addOnlyByPercentage(fileNumber, 50))
        {
            refillsToDrop.AddRange(ItemFactory.Instance.GetHeartsForBoss());
        }

        refillsToDrop.AddRange(ItemFactory.Instance.GetShieldsForBoss());

        if (addOnlyByPercentage(fileNumber, 50))
        {
            refillsToDrop.AddRange(ItemFactory.Instance.GetHalfHeartsForBoss());
        }

        // Drops go to the first enemy config flagged IsBoss; with none flagged the lists are built
        // but attached nowhere.
        for (int i = 0; i < BossConfig.EnemyConfigs.Count; i++)
        {
            if (BossConfig.EnemyConfigs[i].IsBoss)
            {
                BossConfig.EnemyConfigs[i].ItemsToDrop.AddRange(itemsToDrop);
                BossConfig.EnemyConfigs[i].RefillsToDrop.AddRange(refillsToDrop);
                break;
            }
        }
    }

    private void AddCardsToMinions()
    {
    }

    private void AddCardsToBoss()
    {
        // Cards follow the same first-IsBoss rule as boss items.
        List<GameObject> cardsToDrop = CardsService.Instance.GetCardsForBoss();
        for (int i = 0; i < BossConfig.EnemyConfigs.Count; i++)
        {
            if (BossConfig.EnemyConfigs[i].IsBoss)
            {
                BossConfig.EnemyConfigs[i].CardsToDrop.AddRange(cardsToDrop);
                break;
            }
        }
    }
}
