extern alias server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Headless;

/// <summary>
/// Starts each test as the program starts: a fresh process state (engine, the game's static
/// singletons), an empty data folder, the host's scene, and the server stand-in when asked.
/// </summary>
public abstract class Harness : IDisposable
{
    static server::Backend.Server backend;
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "shooter-tests", Guid.NewGuid().ToString("N"));

    protected Harness()
    {
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Online(false);
        Engine.Reset();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }

    /// <summary>Starts or stops the server stand-in.</summary>
    protected static void Online(bool up)
    {
        if (up && backend == null) { backend = new server::Backend.Server(); backend.Start(); }
        if (!up && backend != null) { backend.Dispose(); backend = null; }
    }

    /// <summary>The day's seed as the server stand-in gives it.</summary>
    protected static string TodaysSeed() { return server::Backend.Server.SeedOf(DateTime.UtcNow.Date); }

    protected void Start(string scene = "0", bool online = false, Action beforeStart = null, bool steam = false)
    {
        Engine.Reset();
        ResetStatics(typeof(GameController).Assembly);
        ResetStatics(typeof(ObjectPoolExtensions).Assembly);
        Directory.CreateDirectory(DataDir);
        Application.persistentDataPath = DataDir;
        Online(online);
        if (beforeStart != null) beforeStart();
        Host.Runner.Start(scene, DataDir, true, steam);
    }

    protected static GameController Game { get { return GameController.Instance; } }

    /// <summary>The game scene with its enemy spawning off, so play starts at once in an empty room.</summary>
    protected void StartEmptyRoom(Action beforeStart = null, bool online = false)
    {
        Start("1", online, beforeStart);
        Game.spawnEnemies = false;
        Run("wait 1");
    }

    static readonly Dictionary<FieldInfo, object> startValues = new Dictionary<FieldInfo, object>();

    /// <summary>Every static field of the game and the plugins back to the value it had when the
    /// process started (the runtime runs a type's initializer only once).</summary>
    static void ResetStatics(Assembly assembly)
    {
        foreach (var type in assembly.GetTypes())
        {
            if (type.IsGenericTypeDefinition) continue;
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsLiteral || f.IsInitOnly) continue;
                if (!startValues.ContainsKey(f)) startValues[f] = f.GetValue(null);
                f.SetValue(null, startValues[f]);
            }
        }
    }

    /// <summary>A player who signed in with a name before (PlayerPrefs as the menu keeps them).</summary>
    protected static void ManualUser(int id, string name)
    {
        PlayerPrefs.SetInt("UserID", id);
        PlayerPrefs.SetString("UserName", name);
        PlayerPrefs.SetString("LoginMode", "Manual");
        PlayerPrefs.SetString("Alias", name);
    }

    /// <summary>The developer spawn (J30): the id typed into itemIdInput, then the spawn button,
    /// which is deselected again so Return does not press it; the item lies in the middle of the room.</summary>
    protected void Spawn(string id)
    {
        Run("type itemIdInput " + id, "click spawnItemBtn");
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>Runs host commands, one a line, and gives what they printed.</summary>
    protected string Run(params string[] commands)
    {
        int from = output.GetStringBuilder().Length;
        foreach (var c in commands) Host.Runner.Execute(c);
        return output.ToString().Substring(from);
    }

    protected string Screen() { return string.Join("\n", Host.Runner.Texts()); }

    protected string Log { get { return output.ToString(); } }

    protected static T Find<T>(string name) where T : Component { return Engine.Find(name).GetComponent<T>(); }

    protected static object Field(object target, string name)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) return f.GetValue(target);
            var p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (p != null) return p.GetValue(target);
        }
        throw new MissingMemberException(target.GetType().Name, name);
    }
}
