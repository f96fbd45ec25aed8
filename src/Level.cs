/*
 * Plain data holder for a level: file number, seed and waves.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level
{
    public int fileNumber { get; set; }
    public int seed { get; set; }

    public List<Wave> waves;
}
