/*
 * Points the wave config loader at boss level files and bullet-pattern config resources.
 */
using UnityEngine;

public class BossConfigMaker : WaveConfigMaker
{
    protected override string getFilePrefix()
    {
        return "Levels/Bosses/";
    }

    protected override string getShootPatternFilePrefix()
    {
        return "Config/BulletPatterns/";
    }
}
