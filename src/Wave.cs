/*
 * Serializable room entry: a file number, which LevelGenerator assigns, and a seed.
 */
using System;

[Serializable]
public class Wave {

    public int fileNumber { get; set; }
    public int seed { get; set; }

    public Wave() {
    }
}
