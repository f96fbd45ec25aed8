/*
 * Supplies the resource path prefixes for minion room waves and their bullet patterns.
 */
using System;

public class MinionConfigMaker : WaveConfigMaker {

	protected override String getFilePrefix(){return "Levels/MinionRooms/";}
	protected override String getShootPatternFilePrefix(){return "Config/BulletPatterns/";}
}
