/*
 * Pairs one wave's enemy configs with its shoot pattern asset; IsBoss marks the boss wave
 * LevelConfig builds.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WaveConfig
{
    public WaveConfig(List<EnemyConfig> enemyConfig, TextAsset shootPattern) {
        EnemyConfigs = enemyConfig;
        ShootPattern = shootPattern;
    }

    public List<EnemyConfig> EnemyConfigs { get; set; }

    public TextAsset ShootPattern { get; set; }

    public bool IsBoss;
}
