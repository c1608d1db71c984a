using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One game in a fresh save folder, built by the host's scenes and prefabs and stepped at a fixed
/// 1/30 s with a seeded Random. The tutorial is skipped by storing TUTORIAL = 39 first, unless asked.
/// </summary>
public sealed class TestGame : IDisposable
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "clicker-test-" + Guid.NewGuid().ToString("N"));
    public readonly Host Host;

    /// <summary>No login bonus and no time-away coins at start.</summary>
    public const string Quiet = "update Main set LOGINDATE = 20991231, LASTTIME = '2099/01/01 00:00:00'";

    /// <param name="setup">SQL run on the new save before the game starts (statements split by ';').</param>
    public TestGame(string setup = null, bool skipTutorial = true, bool start = true, int seed = 1)
    {
        Engine.Reset();
        UnityEngine.Random.InitState(seed);
        Host = new Host(Folder, false);
        if (skipTutorial) Sql("update Main set TUTORIAL = 39");
        foreach (var statement in (setup ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries)) Sql(statement);
        if (start) Start();
    }

    /// <summary>Loads the title scene and waits until the play scene has started.</summary>
    public void Start()
    {
        Host.Start();
        Host.Wait(2.5f);
        Assert.Equal("play", Engine.ActiveScene);
    }

    /// <summary>Quits (destroys the world) and starts again on the same save folder.</summary>
    public void Restart()
    {
        Engine.Reset();
        Application.persistentDataPath = Folder;
        Start();
    }

    public DataTable Sql(string query) => new SqliteDatabase("clicker.db").ExecuteQuery(query);
    public int MainInt(string column) => (int)Sql("select " + column + " from Main").Rows[0][column];

    public void Wait(float seconds) => Host.Wait(seconds);

    /// <summary>The first active object named so, and its component T.</summary>
    public T Find<T>(string name) where T : Component
    {
        var go = GameObject.Find(name);
        return go == null ? null : go.GetComponent<T>();
    }

    public static T Get<T>(object target, string field) => Build.Field<T>(target, field);

    public void Run(params string[] commands)
    {
        foreach (var c in commands) Host.Run(c);
    }

    public string Screen => Host.Screen();
    public bool Logged(string part) => Engine.Log.Any(l => l.Contains(part));
    public int Count(string part) => Engine.Log.Count(l => l.Contains(part));

    /// <summary>Closes the login bonus that greets every start.</summary>
    public void CloseLogin() => Run("click button_ok", "wait 1");

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}
