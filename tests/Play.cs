using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The program as a user starts it: the host afresh in its own data folder (or a given one, for a
/// second launch), driven by the host's own commands, with everything it printed kept.
/// </summary>
public class Play
{
    public readonly string Data;
    public readonly List<string> Log = new List<string>();
    public readonly Host Host;

    public Play(string data = null)
    {
        Data = data ?? Path.Combine(Path.GetTempPath(), "goalkeeper-tests", Guid.NewGuid().ToString("N"));
        Engine.Log = Log.Add;
        Host = new Host(Data);
    }

    public Play Run(params string[] commands)
    {
        foreach (string command in commands) Host.Run(command);
        return this;
    }

    public GameObject Find(string name)
    {
        return Engine.Objects.LastOrDefault(o => o.name == name);
    }

    public T Get<T>(string name) where T : Component
    {
        return Find(name).GetComponent<T>();
    }

    public bool Drew(string text)
    {
        return Engine.Drawn.Any(item => item.Text == text);
    }

    public bool Printed(string text)
    {
        return Log.Any(line => line.Contains(text));
    }

    /// <summary>Past the splash, into a match: the tutorial on a first run, the countdown, the first shot.</summary>
    public Play Match(string scene = "GameScene")
    {
        Run("wait 2.1", "load " + scene, "wait 2.1");
        if (Find("TutorialBall").activeSelf) Run("hit Keeper TutorialBall");
        return Run("wait 4.2");
    }

    /// <summary>The newest thrown object (ball or chicken) meets the target, then the given wait.</summary>
    public Play Shot(string target, float wait)
    {
        string thrown = Engine.Objects.Last(o => o.name == "Ball(Clone)" || o.name == "Chicken(Clone)").name;
        return Run("hit " + thrown + " " + target, FormattableString.Invariant($"wait {wait}"));
    }

    /// <summary>A goal: the goal animation plays and the next one is thrown.</summary>
    public Play Goal()
    {
        return Shot("Net", 3);
    }

    /// <summary>A save: the next one comes after the shot delay.</summary>
    public Play Save()
    {
        return Shot("Keeper", 10);
    }

    /// <summary>Three goals, then the camera rises and the game-over screen shows.</summary>
    public Play GameOver()
    {
        return Goal().Goal().Shot("Net", 4);
    }

    /// <summary>Clicks the middle of what the GUI drew last frame with that text or texture, as a user clicks what `look` shows.</summary>
    public Play Press(string label)
    {
        Rect r = Engine.Drawn.Last(i => i.Text == label || i.Texture == label).Rect;
        return Run(FormattableString.Invariant($"click {r.x + r.width / 2} {r.y + r.height / 2}"));
    }
}
