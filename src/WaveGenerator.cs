/*
 * Builds lists of Wave objects that all carry the caller's seed, with a room count drawn at
 * random. Instance creates one shared generator on first access and returns it afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WaveGenerator
{
    public static WaveGenerator instance;

	public WaveGenerator()
	{
	}

	public static WaveGenerator Instance
	{
		get 
		{ 
			if (instance == null) {
				instance = new WaveGenerator();
			}
			return instance; 
		}
	}

	/// <summary>
	/// Unity's int Random.Range excludes its upper bound, so these defaults give 1 or 2 rooms.
	/// These are public statics, so changing them affects every later call.
	/// </summary>
	public static int minRoomRange = 1;
	public static int maxRoomRange = 3;

	/// <summary>
	/// With 1 and 2 as the bounds, the tschukk room count is always 1.
	/// </summary>
	public static int minTschukkRoomRange = 1;
	public static int maxTschukkRoomRange = 2;

	public List<Wave> generateRooms(int level, List<int> waveNumbers, int roomSeed)
	{
		List<Wave> waveConfigs = new List<Wave>();

		int roomCounter = UnityEngine.Random.Range(minRoomRange, maxRoomRange);

		for(int i = 0 ; i < roomCounter ; i++)
		{
			Wave waveConfig = new Wave();
            waveConfig.seed = roomSeed;
			waveConfigs.Add(waveConfig);
		}

        return waveConfigs;
	}

    public List<Wave> generateTschukkRoom(int difficultyNumber, int roomSeed)
	{
		List<Wave> waveConfigs = new List<Wave>();

		int roomCounter = UnityEngine.Random.Range(minTschukkRoomRange, maxTschukkRoomRange);

		for(int i = 0 ; i < roomCounter ; i++)
		{
			Wave waveConfig = new Wave();
            waveConfig.seed = roomSeed;
			waveConfigs.Add(waveConfig);
		}

        return waveConfigs;
	}

}
