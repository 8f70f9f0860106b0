// The player's commands: one line each, turned into frames, touches, handler calls and dumps.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Commands
{
    /// <summary>
    /// Receives every message the commands write: refusals, unknown commands, missing objects and
    /// dump lines.
    /// </summary>
    readonly TextWriter Out;
    /// <summary>
    /// Position of the press started by "press"; it stays in effect until "release".
    /// </summary>
    Vector2 HeldAt;
    /// <summary>
    /// While true, every touch set goes through Touches and carries finger 0 at HeldAt in the Moved
    /// phase.
    /// </summary>
    bool Holding;

    public Commands(TextWriter output)
    {
        Out = output;
    }

    /// <summary>
    /// Runs one command line; false after quit. Errors of the game itself are not caught here.
    /// </summary>
    public bool Run(string line)
    {
        // Splits on spaces and tabs with empty entries dropped, so a blank line gives no tokens
        // and is ignored.
        var a = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0].StartsWith("#"))
            return true;
        float x = 0, y = 0;
        // True only if every argument parses as a number; with no arguments All gives true. Cases
        // guarded by numbers reject mixed input and fall through to the unknown-command message.
        bool numbers = a.Skip(1).All(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _));
        // x and y stay 0 when arguments are missing or not numeric.
        if (numbers && a.Length > 1) x = Num(a[1]);
        if (numbers && a.Length > 2) y = Num(a[2]);
        switch (a[0])
        {
            case "wait" when a.Length == 2 && numbers:
                // Seconds become frames at 60 per second, rounded: "wait 0.5" runs 30 frames and
                // "wait 0.01" runs 1.
                Host.RunFrames((int)Math.Round(x * 60));
                break;
            case "tap" when a.Length == 3 && numbers:
                // Finger 1 keeps a tap apart from the held finger 0. The Began and Ended phases
                // each last one frame, and the last call leaves only the held press, if any.
                Touches(new Touch(1, new Vector2(x, y), TouchPhase.Began));
                Host.RunFrame();
                Touches(new Touch(1, new Vector2(x, y), TouchPhase.Ended));
                Host.RunFrame();
                Touches();
                break;
            case "press" when a.Length == 3 && numbers:
                HeldAt = new Vector2(x, y);
                Holding = true;
                // Set directly, not through Touches, so the first frame carries only Began and no
                // extra Moved touch for the same finger.
                Host.SetTouches(new Touch(0, HeldAt, TouchPhase.Began));
                Host.RunFrame();
                Touches();
                break;
            case "release" when a.Length == 1:
                // A release with no press in effect does nothing and writes nothing.
                if (Holding)
                {
                    Host.SetTouches(new Touch(0, HeldAt, TouchPhase.Ended));
                    Holding = false;
                    Host.RunFrame();
                    Touches();
                }
                break;
            case "click" when a.Length >= 2:
                // Everything after the target is rejoined with single spaces into one argument, so
                // the original spacing is lost.
                Click(a[1], a.Length > 2 ? string.Join(" ", a.Skip(2)) : null);
                break;
            case "pause" when a.Length == 1:
                Host.SendApplicationPause(true);
                break;
            case "resume" when a.Length == 1:
                Host.SendApplicationPause(false);
                break;
            case "sleep" when a.Length == 2 && numbers:
                // Blocks the thread in real time without running any frames. The value is
                // truncated: "sleep 1.5" gives 1500 ms.
                Thread.Sleep((int)(x * 1000));
                break;
            case "dump":
                // Accepts any number of tokens; a name with spaces is rejoined.
                Dump(a.Length > 1 ? string.Join(" ", a.Skip(1)) : null);
                break;
            case "load" when a.Length == 2:
                if (Scenes.Names.Contains(a[1]))
                    Host.LoadScene(a[1]);
                else
                    Out.WriteLine("No scene named " + a[1]);
                break;
            case "seed" when a.Length == 2 && numbers:
                // The seed is truncated to an int: "seed 3.9" seeds 3.
                UnityEngine.Random.InitState((int)x);
                break;
            case "quit" when a.Length == 1:
                Host.Quit();
                // Host.Quit has already run here, and false tells the reading loop to stop.
                return false;
            default:
                Out.WriteLine("Unknown command or arguments: " + line.Trim());
                break;
        }
        return true;
    }

    /// <summary>
    /// Called only after numbers is true, so the parse cannot fail.
    /// </summary>
    static float Num(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }

    /// <summary>
    /// The touches of the next frames: the given ones plus a held press, if any.
    /// </summary>
    void Touches(params Touch[] touches)
    {
        // The held press comes first in the array, followed by the given touches.
        Host.SetTouches(Holding ? touches.Prepend(new Touch(0, HeldAt, TouchPhase.Moved)).ToArray() : touches);
    }

    void Click(string target, string arg)
    {
        if (UnityEngine.Object.FindObjectOfType(typeof(EventSystem)) == null)
        {
            Out.WriteLine("Refused: no active EventSystem");
            return;
        }
        // "Name#N" or "Type#N.Method": the N-th active one, in the order dump lists them.
        var nth = System.Text.RegularExpressions.Regex.Match(target, @"#(\d+)(?=\.|$)");
        // "#N" counts from 1 and must be followed by a dot or the end. "GameUIHome#2.OnPlay" skips
        // 1 match and leaves target as "GameUIHome.OnPlay".
        int skip = nth.Success ? int.Parse(nth.Groups[1].Value) - 1 : 0;
        // Keeps the "#N" form for messages.
        string shown = target;
        target = nth.Success ? target.Remove(nth.Index, nth.Length) : target;
        int dot = target.LastIndexOf('.');
        // The text before the last dot is looked up as a type name in the game's assembly. With no
        // dot, or with no matching type, the whole target is taken as an object name with a
        // Button.
        Type type = dot < 0 ? null : typeof(Playfield).Assembly.GetTypes().FirstOrDefault(t => t.Name == target.Substring(0, dot));
        if (type == null)
        {
            var go = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == target).Skip(skip).Select(t => t.gameObject).FirstOrDefault();
            var button = go == null ? null : go.GetComponent<Button>();
            if (button == null)
                Out.WriteLine("No active button named " + shown);
            else
                button.onClick.Invoke();
            return;
        }
        var component = UnityEngine.Object.FindObjectsOfType(type).Skip(skip).FirstOrDefault();
        // Only the first public instance method with that name and a parameter count of 0 or 1
        // (depending on whether an argument was given) is used; overloads differing in parameter
        // type are not told apart.
        var method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Length == (arg == null ? 0 : 1));
        if (component == null || method == null)
        {
            Out.WriteLine("No active " + shown.Substring(0, shown.LastIndexOf('.')) + " with a handler " + target.Substring(dot + 1) + (arg == null ? "()" : "(arg)"));
            return;
        }
        object[] args = null;
        if (arg != null)
        {
            var p = method.GetParameters()[0].ParameterType;
            // A string parameter gets the text as is, an enum is parsed by name, and anything else
            // is converted with the invariant culture: "click Foo.SetLevel 3" passes int 3. A
            // conversion failure throws to the caller.
            args = new[] { p == typeof(string) ? arg : p.IsEnum ? Enum.Parse(p, arg) : Convert.ChangeType(arg, p, CultureInfo.InvariantCulture) };
        }
        try
        {
            method.Invoke(component, args);
        }
        catch (TargetInvocationException e)
        {
            // Rethrows the game's own exception with its original stack instead of the reflection
            // wrapper.
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }

    /// <summary>
    /// One active object a line, indented by depth: name, screen rect, Text text, Image sprite and alpha.
    /// </summary>
    void Dump(string name)
    {
        if (name != null)
        {
            // GameObject.Find returns active objects only.
            var go = GameObject.Find(name);
            if (go == null)
                Out.WriteLine("No active object named " + name);
            else
                Dump(go.transform, 0);
            return;
        }
        // Starts from every parentless Transform, so each scene root is dumped with its subtree.
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
            if (t.parent == null)
                Dump(t, 0);
    }

    void Dump(Transform t, int depth)
    {
        // An inactive object is skipped together with its whole subtree.
        if (!t.gameObject.activeSelf)
            return;
        var rt = t.GetComponent<RectTransform>();
        Vector3 p = t.position;
        // The size is the RectTransform size times the accumulated scale.
        Vector2 size = new Vector2(rt.sizeDelta.x * t.lossyScale.x, rt.sizeDelta.y * t.lossyScale.y);
        // The position is read as an offset from the screen centre and shifted to the bottom-left
        // corner. On a 720x1280 screen, position (0,0) with size 200x60 prints [260,610 200x60].
        string line = new string(' ', depth * 2) + t.name + string.Format(CultureInfo.InvariantCulture, " [{0:0.#},{1:0.#} {2:0.#}x{3:0.#}]",
            p.x + Screen.width / 2f - size.x / 2f, p.y + Screen.height / 2f - size.y / 2f, size.x, size.y);
        var text = t.GetComponent<Text>();
        if (text != null)
            line += " text=\"" + text.text + "\"";
        var image = t.GetComponent<Image>();
        if (image != null)
            line += " sprite=" + (image.sprite == null ? "none" : image.sprite.name) + string.Format(CultureInfo.InvariantCulture, " alpha={0:0.##}", image.color.a);
        Out.WriteLine(line);
        foreach (Transform child in t)
            Dump(child, depth + 1);
    }
}
