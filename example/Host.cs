/*
 * Turns typed command lines into engine input and fixed-length frames, so a scene can be driven
 * and inspected from text. The constructor starts a fresh engine on the data folder, registers the
 * scene builders, loads Intro and runs one frame. Run checks a line against the Commands usage
 * table, then Execute maps the verb to mouse, key, touch, contact or message calls, each followed
 * by frames of Step seconds. Coordinates are typed with the origin at the top left and flipped to
 * Unity's bottom-left screen space. Look reports the active objects and the GUI items that the
 * last frame drew.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public class Host
{
    /// <summary>
    /// Every frame advances 1/60 s, so "wait 0.5" runs round(0.5 * 60) = 30 frames.
    /// </summary>
    const float Step = 1f / 60f;

    /// <summary>
    /// The first word of each entry is the verb Run matches. Words without brackets count as
    /// required, so "click X Y [BUTTON]" needs at least 3 words.
    /// </summary>
    static readonly string[] Commands =
    {
        "load SCENE", "wait SECONDS", "click X Y [BUTTON]", "move X Y", "key NAME", "swipe X1 Y1 X2 Y2",
        "hit OBJECT OBJECT", "send OBJECT METHOD [TEXT]", "screen WIDTH HEIGHT", "look", "help", "quit",
    };

    public bool Quit { get; private set; }

    public Host(string dataFolder)
    {
        Engine.Reset(dataFolder);
        Scenes.Register();
        Engine.Load("Intro");
        // This first frame gives Intro's scripts Start and Update before any command arrives.
        Frames(1);
    }

    public void Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        string[] p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // This runs before the argument check, so an empty split cannot occur here: a blank line
        // already returned.
        string usage = Commands.FirstOrDefault(c => c.Split(' ')[0] == p[0]);
        if (usage == null)
        {
            Print($"unknown command: {line} (commands: {string.Join(", ", Commands)})");
            return;
        }
        // For example, "swipe 1 2 3" has 4 words but the usage needs 5, so only the usage is
        // printed. Extra words are ignored.
        if (p.Length < usage.Split(' ').Count(w => !w.StartsWith("[")))
        {
            Print("usage: " + usage);
            return;
        }
        try
        {
            Execute(p, line);
        }
        catch (FormatException)
        {
            // Bad numbers and the explicit throws in Execute end here. Other exception types reach
            // the caller.
            Print("usage: " + usage);
        }
    }

    void Execute(string[] p, string line)
    {
        switch (p[0])
        {
            case "load":
                Engine.Load(p[1]);
                Frames(1);
                break;
            case "wait":
                // "wait 0" runs no frames. "wait 0.01" rounds 0.6 up to one frame.
                Frames((int)Math.Round(F(p[1]) * 60));
                break;
            case "click":
                int button = p.Length > 3 ? int.Parse(p[3]) : 0;
                // Only buttons 0 to 2 are accepted, matching the engine's three-slot mouseHeld
                // array.
                if (button < 0 || button > 2) throw new FormatException();
                // A click spans three frames: the pointer moves first, then the press frame shows
                // the button-down edge, then the release.
                Point(F(p[1]), F(p[2]));
                Frames(1);
                Engine.Press(button);
                Frames(1);
                Engine.Release(button);
                Frames(1);
                break;
            case "move":
                Point(F(p[1]), F(p[2]));
                Frames(1);
                break;
            case "key":
                // Key names ignore case. The engine clears keysDown at the end of the frame, so
                // the key counts for this one frame only.
                if (!Enum.TryParse(p[1], true, out KeyCode key)) throw new FormatException();
                Engine.KeyDown(key);
                Frames(1);
                break;
            case "swipe":
                // Each Finger call replaces the whole touch list and runs a frame, so a swipe
                // takes three frames and Moved and Ended share the end point.
                Finger(TouchPhase.Began, F(p[1]), F(p[2]));
                Finger(TouchPhase.Moved, F(p[3]), F(p[4]));
                Finger(TouchPhase.Ended, F(p[3]), F(p[4]));
                break;
            case "hit":
                // Newest takes the last-created object with that name, so a fresh instance wins
                // over an older one.
                GameObject a = Newest(p[1]), b = Newest(p[2]);
                if (a == null || b == null) return;
                Engine.Contact(a, b);
                Frames(1);
                break;
            case "send":
                // The line is split into at most 4 parts so the text keeps its spaces: "send
                // Keeper Say hi there" gives the text "hi there".
                string[] s = line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                GameObject target = Newest(s[1]);
                if (target == null) return;
                target.SendMessage(s[2], s.Length > 3 ? s[3] : null);
                Frames(1);
                break;
            case "screen":
                // The size changes at once, without a frame.
                Screen.width = int.Parse(p[1]);
                Screen.height = int.Parse(p[2]);
                break;
            case "look":
                Print(Look());
                break;
            case "help":
                Print("commands: " + string.Join(", ", Commands));
                break;
            case "quit":
                Quit = true;
                break;
        }
    }

    public string Look()
    {
        var s = new StringBuilder();
        s.Append(Inv($"scene {Engine.SceneName}, {Time.timeSinceLevelLoad:0.00} s"));
        if (Time.timeScale != 1) s.Append(Inv($", timeScale {Time.timeScale}"));
        s.AppendLine();
        // Inactive objects are left out.
        foreach (GameObject go in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            s.Append("  ").Append(go.name);
            if (go.tag != "Untagged") s.Append($" [{go.tag}]");
            s.Append(' ').Append(go.transform.position);
            var animator = go.GetComponent<Animator>();
            if (animator != null) s.Append(" anim ").Append(animator.State);
            var sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.enabled && sprite.sprite != null) s.Append(" sprite ").Append(Name(sprite.sprite));
            s.AppendLine();
        }
        s.Append("gui:");
        foreach (var item in Engine.Drawn)
        {
            s.AppendLine().Append("  ").Append(item.Kind);
            if (item.Texture != null) s.Append(' ').Append(item.Texture);
            if (!string.IsNullOrEmpty(item.Text)) s.Append($" \"{item.Text}\"");
            Rect r = item.Rect;
            s.Append(Inv($" ({r.x:0.#}, {r.y:0.#}, {r.width:0.#}, {r.height:0.#})"));
        }
        return s.ToString();
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame(Step);
    }

    static void Point(float x, float y)
    {
        // The y value is flipped: with Screen.height 800, "move 100 50" sets mousePosition to
        // (100, 750).
        Input.mousePosition = new Vector3(x, Screen.height - y, 0);
    }

    static void Finger(TouchPhase phase, float x, float y)
    {
        Engine.Touches.Clear();
        Engine.Touches.Add(new Touch { phase = phase, position = new Vector2(x, Screen.height - y) });
        Frames(1);
    }

    static GameObject Newest(string name)
    {
        GameObject go = Engine.Objects.LastOrDefault(o => o.name == name);
        if (go == null) Print("no object named " + name);
        return go;
    }

    /// <summary>
    /// A sprite with no name is listed by its size instead, for example "(unnamed 40x60)".
    /// </summary>
    static string Name(Sprite sprite) =>
        string.IsNullOrEmpty(sprite.name) ? Inv($"(unnamed {sprite.rect.width}x{sprite.rect.height})") : sprite.name;

    static float F(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static string Inv(FormattableString text) => FormattableString.Invariant(text);

    static void Print(string text) => Engine.Log(text);
}
