using System;
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

// The engine stand-in is one world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the engine afresh with the example's scenes and plays input lines on it, as
/// the example does. Debug.Log lines are kept in log; a script's exception fails the test.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter log = new StringWriter();
    readonly Commands commands;

    protected GameTest()
    {
        EngineHost.Reset();
        UnityEngine.Random.InitState(42);
        Console.SetOut(log);
        Scenes.Register();
        commands = new Commands(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Assert.DoesNotContain("Exception", log.ToString());
    }

    protected void Play(params string[] lines)
    {
        foreach (string line in lines)
        {
            commands.Execute(line);
        }
    }

    protected static GameObject Find(string name) => EngineHost.FindAny(name);

    protected static T Get<T>(string name) => Find(name).GetComponent<T>();

    protected static string Text(string name) => Get<TMP_Text>(name).text;

    protected static GameSessionManager Gsm => GameSessionManager.gameSessionManager;

    /// <summary>
    /// Scene 0 past the title: the heroine stands in the room.
    /// </summary>
    protected void Apartment()
    {
        EngineHost.LoadScene(0);
        Play("wait 1.5", "press Accept", "wait 3.3");
    }

    protected void Stage()
    {
        EngineHost.LoadScene(1);
        Play("wait 0.1");
    }
}
