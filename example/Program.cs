// The host's part: builds the two scenes, loads scene 0 and runs the game loop on the input lines
// read from standard input (see README.md for the lines and the objects they reach).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        PlayerPrefs.Load();
        EngineHost.LoadScene(0);
        Commands commands = new Commands(Console.Out);
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            commands.Execute(line);
        }
        PlayerPrefs.Save();
    }
}

/// <summary>
/// One input line a call: wait, press, hold, release, axis, put, send, show.
/// </summary>
public class Commands
{
    readonly TextWriter output;

    public Commands(TextWriter output)
    {
        this.output = output;
    }

    static Player Player => ReInput.players.GetPlayer(0);

    public void Execute(string line)
    {
        string[] words = Split(line);
        if (words.Length == 0)
        {
            return;
        }
        switch (words[0])
        {
            case "wait":
                EngineHost.Run(Number(words[1]));
                break;
            case "press":
                Player.SetButton(words[1], true);
                EngineHost.Step();
                Player.SetButton(words[1], false);
                break;
            case "hold":
                Player.SetButton(words[1], true);
                break;
            case "release":
                Player.SetButton(words[1], false);
                break;
            case "axis":
                Player.SetAxis(words[1], Number(words[2]));
                break;
            case "put":
                Transform t = Find(words[1]).transform;
                t.position = new Vector3(Number(words[2]), Number(words[3]), t.position.z);
                break;
            case "send":
                Find(words[1]).SendMessage(words[2], words.Length > 3 ? Argument(words[3]) : null);
                break;
            case "show":
                Show();
                break;
            default:
                output.WriteLine("Unknown line: " + line);
                break;
        }
    }

    void Show()
    {
        foreach (TMP_Text t in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
        {
            Print(t.name, t.text);
        }
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            Print(t.name, t.text);
        }
        foreach ((string objectName, string text) in EngineHost.GuiLabels)
        {
            Print(objectName, text);
        }
    }

    void Print(string name, string text)
    {
        if (!string.IsNullOrEmpty(text))
        {
            output.WriteLine(name + ": " + text.Replace("\n", " | "));
        }
    }

    static GameObject Find(string name)
    {
        GameObject go = EngineHost.FindAny(name);
        if (go == null)
        {
            throw new ArgumentException("No object named " + name);
        }
        return go;
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A whole number, a number, an object's name, or else the word itself.
    /// </summary>
    static object Argument(string word)
    {
        if (int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
        {
            return i;
        }
        if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
        {
            return f;
        }
        GameObject go = EngineHost.FindAny(word);
        return go != null ? go : word;
    }

    /// <summary>
    /// Words split on spaces; a name with spaces stands in double quotes.
    /// </summary>
    static string[] Split(string line)
    {
        return line.Split('"')
            .SelectMany((part, i) => i % 2 == 1 ? new[] { part } : part.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            .ToArray();
    }
}
