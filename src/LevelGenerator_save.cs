/*
 * Builds an ordered list of at most 18 levels from one seed, drawing boss files from 27 and medium
 * rooms from 17. After seeding Unity's global Random it shuffles the boss files, makes a level
 * with generated rooms per boss, inserts a special level every sixth slot, trims to 18 and
 * reassigns room files from shuffled easy and medium pools. All of these draw from the same seeded
 * sequence, so the call order fixes which levels a seed yields.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System;
using UnityEngine;

public class LevelGenerator_save
{
    private int easyRoomsAvailable = 12;

    private int mediumRoomsAvailable = 17;

    private int hardRoomsAvailable = 15;

    private int bossesAvailable = 27;

    public List<Level> levels;

    private List<int> easyRoomNumbers;

    private List<int> mediumRoomNumbers;

    private List<int> hardRoomNumbers;

    List<int> bossNumbers;

    public static LevelGenerator instance;

    public static LevelGenerator Instance
    {
        get
        {
            if(null == instance)
            {
                instance = new LevelGenerator();
            }

            return instance;
        }
    }

    public void GenerateLevels(int seed)
    {
        bossNumbers = new List<int>();
        UnityEngine.Random.seed = seed;
        for (int i = 1; i <= bossesAvailable; i++)
        {
            bossNumbers.Add(i);
        }

        Shuffle(bossNumbers);

        levels = new List<Level>();
        int roomSum = 0;

        for (int i = 0; i < bossesAvailable; i++)
        {
            Level tempLevel = new Level();
            tempLevel.fileNumber = bossNumbers[i];
            // Slots 0 and 1 keep the raw file 1 to 27, slots 2 through 7 add 300 and later slots
            // add 600; slot 9 drawing 4 becomes 604.
            if (0 == i || 1 == i)
            {
                // do not assign noExcpt to easy boss levels
            }
            else if (i == 2 || i == 3 || i == 4 || i == 5 || i == 6 || i == 7)
            {
                tempLevel.fileNumber = 300 + tempLevel.fileNumber;
            }
            else if (i >= 8)
            {
                tempLevel.fileNumber = 600 + tempLevel.fileNumber;
            }

            // 2 of the 99 values from Random.Range(1, 100) switch slot 1 to file 66; only slot 1
            // rolls.
            if (i == 1 && UnityEngine.Random.Range(1, 100) < 3)
            {
                tempLevel.fileNumber = 66;
            }

            // Drawn in this order for every level; the level seed feeds LevelConfig's reseeding.
            int waveGenSeed = UnityEngine.Random.Range(1, int.MaxValue);
            tempLevel.seed = UnityEngine.Random.Range(1, int.MaxValue);
            tempLevel.waves = WaveGenerator.Instance.generateRooms(i + 1, easyRoomNumbers, waveGenSeed);
            levels.Add(tempLevel);
            roomSum += tempLevel.waves.Count;
        }

        easyRoomNumbers = new List<int>();
        fillAndShuffleList(easyRoomNumbers, easyRoomsAvailable);

        mediumRoomNumbers = new List<int>();
        fillAndShuffleList(mediumRoomNumbers, mediumRoomsAvailable);


        hardRoomNumbers = new List<int>();
        // Fills 15 entries cycling 1, 2, 3, as tempCounter wraps to 1 on reaching 4.
        int tempCounter = 1;
        for (int i = 0; i < hardRoomsAvailable; i++)
        {
            hardRoomNumbers.Add(tempCounter);
            tempCounter++;

            if (4 == tempCounter)
            {
                tempCounter = 1;
            }
        }

        int bossCounter = 1;
        // The bound is rechecked against the growing count: 27 levels receive five specials at 5,
        // 11, 17, 23 and 29, files 1000 to 5000, and trimming to 18 keeps the first three.
        for (int i = 6; i - 1 <= levels.Count; i += 6)
        {
            Level tempLevel = new Level();
            tempLevel.fileNumber = 1000 * bossCounter;

            int bossRoomSeed = UnityEngine.Random.Range(1, int.MaxValue);
            tempLevel.waves = WaveGenerator.Instance.generateTschukkRoom(bossCounter, bossRoomSeed);
            // First room file is 501 to 503.
            tempLevel.waves[0].fileNumber = 500 + UnityEngine.Random.Range(1, 4);
            levels.Insert(i - 1, tempLevel);
            bossCounter++;
        }

        if (levels.Count > 18)
        {
            levels.RemoveRange(18, levels.Count - 18);
        }

        int easyIndex = 0;
        int mediumIndex = 0;
        int hardIndex = 0;
        for (int i = 0; i < levels.Count; i++)
        {
            Level level = levels[i];

            int fileNumber = 0;
            for (int j = 0; j < level.waves.Count; j++)
            {
                // The easy pool has 12 entries and is read in order by levels 0 and 1 only; other
                // non-special levels take 300 plus the next of 17 medium entries, the index
                // wrapping to 0 after 16.
                if (0 == i || 1 == i)
                {
                    fileNumber = 0 + easyRoomNumbers[easyIndex];
                    easyIndex++;
                }
                else
                {
                    if(i == 5 || i == 11 || i == 17)
                    {

                    }
                    else
                    {
                        if(mediumIndex > mediumRoomNumbers.Count - 1)
                        {
                            mediumIndex = 0;
                        }
                        fileNumber = 300 + mediumRoomNumbers[mediumIndex];
                        mediumIndex++;
                    }
                }

                // Special slots leave the room files set at insertion.
                if (i == 5 || i == 11 || i == 17 || i == 23)
                {
                    continue;
                }

                Wave wave = levels[i].waves[j];
                wave.fileNumber = fileNumber;
            }
        }
    }

    private void fillAndShuffleList(List<int> listTofill, int roomsAvailable)
    {
        List<int> temporaryList = new List<int>();

        for (int i = 1; i <= roomsAvailable; i++)
        {
            temporaryList.Add(i);
        }

        Shuffle(temporaryList);

        listTofill.AddRange(temporaryList);
    }

    private void writeDifficultyList(List<int> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // One line per entry, like "2 Listno: 5", then a separator; appends create the file
            // but not the files directory.
            File.AppendAllText("files/ShufffdifficultyList.txt", (i + 1) + " Listno: " + list[i] + "\n");
        }
        File.AppendAllText("files/ShufffdifficultyList.txt", "----->: " + "\n");
    }

    public void Shuffle<T>(List<T> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            T temp = list[i];
            // Each position swaps with a random index from itself to the end, which Unity's
            // exclusive int bound allows; this yields a uniform shuffle.
            int randomIndex = UnityEngine.Random.Range(i, list.Count);
            list[i] = list[randomIndex];
            list[randomIndex] = temp;
        }
    }

    private void writeLevelConfigurationToFile()
    {
        for (int i = 0; i < levels.Count; i++)
        {
            Level level = levels[i];
            // Every sixth level is preceded by a "WAVE:" line.
            if ((i + 1) % 6 == 0)
            {
                File.AppendAllText("files/ShuffledLevels.txt", "\n WAVE: \n");
            }
            File.AppendAllText("files/ShuffledLevels.txt", (i + 1) + " bossNo: " + level.fileNumber + "\n");
            for (int j = 0; j < level.waves.Count; j++)
            {
                Wave wave = level.waves[j];
                File.AppendAllText("files/ShuffledLevels.txt", (j + 1) + " -->roomNo: " + wave.fileNumber + "\n");
            }
        }
    
    }

}
