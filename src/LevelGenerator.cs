/*
 * Turns one seed into an ordered list of at most 18 levels. GenerateLevels seeds Unity's global
 * Random once, shuffles boss files 1 to 35, builds a level with generated rooms for each, inserts
 * a special level at every sixth slot, trims to 18, and then overwrites room file numbers from
 * shuffled easy and medium pools. Every step draws from that one seeded sequence, so adding or
 * reordering Random calls changes all later levels for the same seed.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System;
using UnityEngine;

public class LevelGenerator
{
    private int easyRoomsAvailable = 12;

    private int mediumRoomsAvailable = 20;

    private int hardRoomsAvailable = 15;

    private int bossesAvailable = 35;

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
            // Slot sets the file range: slots 0 and 1 keep 1 to 35, slots 2, 3, 4, 6 and 7 add
            // 300, slot 5 and slots from 8 add 600; slot 5 drawing 12 becomes 612.
            if (0 == i || 1 == i)
            {
                // do not assign noExcpt to easy boss levels
            }
            else if (i == 2 || i == 3 || i == 4 || i == 6 || i == 7)
            {
                tempLevel.fileNumber = 300 + tempLevel.fileNumber;
            }
            else if (i == 5 || i >= 8)
            {
                tempLevel.fileNumber = 600 + tempLevel.fileNumber;
            }

            // Random.Range(1, 100) yields 1 to 99, so slot 1 becomes file 66 on 2 of 99 values;
            // other slots skip the roll.
            if (i == 1 && UnityEngine.Random.Range(1, 100) < 3)
            {
                tempLevel.fileNumber = 66;
            }

            // Two draws per level in this order; the stored seed is what LevelConfig reseeds from.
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
        // Inserts at index 5, 11, 17 and onward while the index stays within the growing count; 35
        // levels receive seven, numbered 1000, 2000 and up, and after trimming only the first
        // three remain, at 5, 11 and 17.
        for (int i = 6; i - 1 <= levels.Count; i += 6)
        {
            Level tempLevel = new Level();
            tempLevel.fileNumber = 1000 * bossCounter;

            int bossRoomSeed = UnityEngine.Random.Range(1, int.MaxValue);
            tempLevel.waves = WaveGenerator.Instance.generateTschukkRoom(bossCounter, bossRoomSeed);
            // Its first room gets file 501, 502 or 503, as Random.Range excludes 4.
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
                // Levels 0 and 1 read the easy pool in order, so together they may hold at most 12
                // waves; others take 300 plus the next medium entry, with mediumIndex shared
                // across levels and wrapping after entry 19, so the 21st medium room reuses entry
                // 0.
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

                // Special slots skip the write and keep their files from insertion.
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
            // Appends lines such as "1 Listno: 7" then a separator; the files directory must
            // already exist.
            File.AppendAllText("files/ShufffdifficultyList.txt", (i + 1) + " Listno: " + list[i] + "\n");
        }
        File.AppendAllText("files/ShufffdifficultyList.txt", "----->: " + "\n");
    }

    public void Shuffle<T>(List<T> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            T temp = list[i];
            // Range's exclusive upper bound keeps the pick in [i, Count), swapping each slot with
            // itself or a later one for a uniform permutation.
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
            // A "WAVE:" marker precedes each sixth level, at index 5, 11 and 17.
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
