/*
 * Drives two tool scenes through text commands. The level editor builds a two-wave room, saves it,
 * loads it back, and then the game plays it as room 77. The taunt test bench shows a chosen
 * conversation, pages through it with the continue button and is destroyed after the last page.
 * The editor test runs inside a scratch copy of Assets and restores the working directory and
 * Resources.Root afterwards, even on failure.
 */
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
        // As README says: a scratch folder holding a copy of Assets.
        string folder = Path.Combine(DataDir, "editor");
        // The Assets folder is taken as the parent of the current Resources.Root, so the whole
        // tree under it is copied.
        string assets = Path.GetDirectoryName(Resources.Root);
        foreach (var f in Directory.GetFiles(assets, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(folder, "Assets", Path.GetRelativePath(assets, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        string cwd = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(folder);
        // Cleared after the directory change so the copy is used; the finally block clears it
        // again so later tests do not keep pointing at the copy.
        Resources.Root = null;
        try
        {
            Start("LevelEditor");
            Run("send LevelEditor AddWave", "send LevelEditor AddWave", "send Wave1 AddEnemy Biker", "send Wave2 AddEnemy BigDrone", "send Biker(Clone) AddWayPoint",
                "set WayPoint(Clone) position 1.5 2", "set WayPoint(Clone) walkDuration 2", "set WayPoint(Clone) standTime 1",
                "set WayPoint(Clone) lazer true", "set WayPoint(Clone) lazerTo 0 -3", "set WayPoint(Clone) shoot true");
            // Dragon is refused as a wave enemy, and the refusal shows up in the command output.
            Assert.Contains("cannot use Dragon", Run("send Wave1 AddEnemy Dragon"));
            Run("set LevelEditor FileName level77", "send LevelEditor Save");

            var editor = Find<LevelEditorObject>("LevelEditor");
            Run("set LevelEditor FileToLoad Levels/MinionRooms/easy/level77", "send LevelEditor Load");
            var enemies = editor.GetComponentsInChildren<EnemyEditorObject>();
            Assert.Equal(new[] { EnemyType.Biker, EnemyType.BigDrone }, enemies.Select(e => e.Enemy));
            var loaded = enemies[0].GetComponentsInChildren<RouteEntry>();
            // The route holds two entries, and the added waypoint is the second one, at index 1.
            Assert.Equal(2, loaded.Length);
            Assert.Equal(new Vector2(0, -3), loaded[1].lazerTo);
            Assert.True(loaded[1].lazer && loaded[1].shoot);
            Assert.Equal(1f, loaded[1].standTime);
            Assert.Equal(2f, loaded[1].walkDuration);

            // The room number is set before the scene starts so room 77 is loaded.
            Start("1", beforeStart: () => ApplicationModel.DevInput.Room = "77");
            Run("wait 0.1");
            var biker = GameController.Instance.AliveEnemies.Single(e => !e.IsDead).enemyConfig;
            Assert.Equal("Biker", biker.name);
            Assert.Equal(new[] { 1.5f, 2f }, new[] { biker.movementDestinations[1].x, biker.movementDestinations[1].y });
            // Wave2 from the editor is read as subwave 2 inside the first wave config.
            Assert.Equal(2, GameController.Instance.levelConfig.WaveConfigs[0].EnemyConfigs.Single(e => e.name == "BigDrone").subwave);
        }
        finally
        {
            Directory.SetCurrentDirectory(cwd);
            Resources.Root = null;
        }
    }

    [Fact]
    public void TheTauntTestBenchPagesTheChosenConversationAndBlinksTheProgressMarker()
    {
        Start("TauntSceneTest");
        Run("set TauntSceneTestController enemy Brute", "set TauntSceneTestController conversationNumber 1", "wait 0.2", "send TauntSceneTestController StartTauntScene");
        var scene = Object.FindObjectOfType<TauntSceneTest>();
        // Conversation number 1 maps to keys under taunt.Brute.2, so the first page is its .1
        // text.
        Assert.Equal(I18N.Instance.Get("taunt.Brute.2.1"), scene.speechBubbleText.text);
        Assert.Equal("Brute", scene.bossName.text);
        Assert.NotNull(scene.characterImage.sprite);
        // The game is paused while the taunt is shown.
        Assert.Equal(0f, Time.timeScale);
        Run("wait 0.4");
        Assert.Equal("lvl_1_active", scene.progressImage.sprite.name);
        Run("click continueBtn");
        Assert.Equal(TauntSceneUtil.Instance.Texts[1], scene.speechBubbleText.text);
        // One click per remaining page. After the last click, the scene object is destroyed and
        // compares as false.
        for (int i = 1; i < TauntSceneUtil.Instance.Texts.Count; i++) Run("click continueBtn");
        Assert.False(scene);
    }
}
