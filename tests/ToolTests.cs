using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class ToolTests : Harness
{
    [Fact]
    public void TheLevelEditorSavesARoomTheGameReadsAndLoadsItBack()
    {
        string folder = Path.Combine(DataDir, "editor");
        string rooms = Path.Combine(folder, "Assets", "Resources", "Levels", "MinionRooms", "easy");
        Directory.CreateDirectory(rooms);
        string cwd = Directory.GetCurrentDirectory();
        Resources.Root.ToString();
        Directory.SetCurrentDirectory(folder);
        try
        {
            Start("LevelEditor");
            Run("send LevelEditor AddWave", "send LevelEditor AddWave", "send Wave1 AddEnemy Biker", "send Wave2 AddEnemy BigDrone", "send Biker(Clone) AddWayPoint");
            var point = Engine.Find("Biker(Clone)").GetComponentsInChildren<RouteEntry>()[1];
            point.transform.position = new Vector3(1.5f, 2f);
            point.walkDuration = 2;
            point.standTime = 1;
            point.lazer = true;
            point.lazerTo = new Vector2(0, -3);
            point.shoot = true;
            Run("send LevelEditor set_FileName level77", "send LevelEditor Save");
            string saved = File.ReadAllText(Path.Combine(rooms, "level77.xml"));

            var wave = (WaveConfig)typeof(WaveConfigMaker).GetMethod("CreateEnemyWave", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(new WaveConfigMaker(), new object[] { new TextAsset(saved), false });
            Assert.Equal(new[] { "Biker", "BigDrone" }, wave.EnemyConfigs.Select(e => e.name));
            Assert.Equal(new[] { 1, 2 }, wave.EnemyConfigs.Select(e => e.subwave));
            Assert.Equal(1.5f, wave.EnemyConfigs[0].movementDestinations[1].x);

            var editor = Find<LevelEditorObject>("LevelEditor");
            editor.FileToLoad = new TextAsset(saved);
            Run("send LevelEditor Load");
            var enemies = editor.GetComponentsInChildren<EnemyEditorObject>();
            Assert.Equal(new[] { EnemyType.Biker, EnemyType.BigDrone }, enemies.Select(e => e.Enemy));
            var loaded = enemies[0].GetComponentsInChildren<RouteEntry>();
            Assert.Equal(2, loaded.Length);
            Assert.Equal(new Vector2(0, -3), loaded[1].lazerTo);
            Assert.True(loaded[1].lazer && loaded[1].shoot);
            Assert.Equal(1f, loaded[1].standTime);
            Assert.Equal(2f, loaded[1].walkDuration);
        }
        finally { Directory.SetCurrentDirectory(cwd); }
    }

    [Fact]
    public void TheTauntTestBenchPagesTheChosenConversationAndBlinksTheProgressMarker()
    {
        Start("TauntSceneTest");
        Find<TauntSceneTestController>("TauntSceneTestController").enemy = "Viper";
        Run("wait 0.2", "send TauntSceneTestController StartTauntScene");
        var scene = Object.FindObjectOfType<TauntSceneTest>();
        Assert.Equal(TauntSceneUtil.Instance.Texts[0], scene.speechBubbleText.text);
        Assert.Equal("Viper", scene.bossName.text);
        Assert.NotNull(scene.characterImage.sprite);
        Assert.Equal(0f, Time.timeScale);
        Run("wait 0.4");
        Assert.Equal("lvl_1_active", scene.progressImage.sprite.name);
        Run("click continueBtn");
        Assert.Equal(TauntSceneUtil.Instance.Texts[1], scene.speechBubbleText.text);
        for (int i = 1; i < TauntSceneUtil.Instance.Texts.Count; i++) Run("click continueBtn");
        Assert.False(scene);
    }
}
