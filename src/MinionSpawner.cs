/*
 * Creates enemies for waves. A lazily built singleton spawns the enemies of one subwave from a
 * WaveConfig, sets their config, shoot pattern and health, and registers them in GameController's
 * alive list. IntroduceBoss instead places the first enemy of a boss wave into the inactive
 * container for its introduction.
 */
using UnityEngine;
using Pixelnest.BulletML;

public class MinionSpawner : EnemySpawner {
	public static MinionSpawner instance;

	public MinionSpawner() {
	}
	
	public static MinionSpawner Instance{
		get {
			if (instance == null) {
				instance = new MinionSpawner();
			}

			return instance;
		}
	}

	public void IntroduceBoss(WaveConfig bossConfig){
		// show only one enemy for boss
		EnemyConfig enemyConfig = bossConfig.EnemyConfigs[0];
		GameObject enemyObject = GameController.Instance.GetEnemyPrefabByName(enemyConfig.type).Spawn();
		EnemyController enemyController = enemyObject.GetComponent<EnemyController>();
		enemyController.enemyConfig = enemyConfig;
		enemyController.bossIntroduction = true;
		enemyController.initialize(enemyConfig.health, enemyConfig.name, true, true);
		enemyController.Reset(true);

		enemyObject.transform.SetParent(TileGenerator.Instance.GetInactiveContainer());
		// This is a local position within the inactive container, not world space.
		enemyObject.transform.localPosition = new Vector3 (0.0f,1.2f,0);
	}


	public int SpawnMinions (WaveConfig waveConfig, int currentSubwave, int difficulty) {
		int longestSubwaveCount = 0;
		for (int i=0; i<waveConfig.EnemyConfigs.Count ; i++) {
			EnemyConfig enemyConfig = waveConfig.EnemyConfigs[i];

			// Counts configs whose count4Subwave points at the next subwave. This count is the
			// return value, whichever configs spawn now.
			if (enemyConfig.count4Subwave ==(currentSubwave+1)){
				longestSubwaveCount++;
			}
			if (enemyConfig.subwave != currentSubwave ) continue;
			GameObject enemyObject = GameController.Instance.GetEnemyPrefabByName(enemyConfig.type).Spawn();
			// The first movement destination is the spawn point, so each spawned config needs at
			// least one.
			enemyObject.transform.position = new Vector3 (enemyConfig.movementDestinations[0].x, enemyConfig.movementDestinations[0].y, 0);
			enemyObject.transform.rotation = Quaternion.Euler (Vector2.zero);


			EnemyController enemyController = enemyObject.GetComponent<EnemyController>();
			enemyController.GetComponentInChildren<SpriteRenderer>().sortingLayerName = "Characters";
			enemyController.enemyConfig = enemyConfig;
		
			
			if (enemyConfig.shootPattern != null && enemyConfig.shootPattern != default(TextAsset)) {
				BulletSourceScript bulletSource = enemyObject.GetComponent<BulletSourceScript>();
				bulletSource.xmlFile = enemyConfig.shootPattern;
				bulletSource.ReadConfig();
				bulletSource.Reset();
			}
			
			bool bossIntroduction = false;
			// Only the first config in the list counts as the boss, whatever its subwave.
			if ( waveConfig.IsBoss && i==0) {
				bossIntroduction = true;	
			}

			// The new value is written back into enemyConfig.health. For difficulty 3 the boss
			// gains (3-1)*40 = 80 and other enemies gain 3*2 = 6. Difficulty 1 or less adds
			// nothing.
			if (waveConfig.IsBoss && difficulty > 1 && i==0) {
				enemyConfig.health = enemyConfig.health + (difficulty-1) * 40;
			} else if (difficulty >1) {
				enemyConfig.health = enemyConfig.health + difficulty  * 2;
			}

			enemyController.initialize(enemyConfig.health, enemyConfig.name, bossIntroduction, false);
			enemyController.Reset(bossIntroduction);

			// Only enemies registered here are seen by EnemyUtils' target searches.
			GameController.Instance.AliveEnemies.Add (enemyController);
		}
		return longestSubwaveCount;
	}


}
