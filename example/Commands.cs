// The example's commands: each drives the player as a user would (the input module's and the
// launcher's part) and runs frames; "show" prints the stand-in's screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Commands
{
    public const string Help =
        "commands, one per line (# starts a comment):\n" +
        "  wait SECONDS        run frames for that much game time\n" +
        "  click NAME          click NAME's button or click trigger (or its nearest parent's), pointer over UI\n" +
        "  gaze NAME           the pointer enters NAME and leaves the previous one; 'gaze -' only leaves\n" +
        "  tap                 mouse button 0 down for a frame, pointer on no UI\n" +
        "  key KEY             a KeyCode (Escape, F1, P, Keypad1, ...) pressed for one frame\n" +
        "  hold KEY SECONDS    a KeyCode held down for that long\n" +
        "  button NAME         an input button (Fire2, Start, ...) pressed for one frame\n" +
        "  axis NAME VALUE     an input axis (Horizontal, DPad X, ...) set until set again\n" +
        "  drag DX DY          one touch moved by DX, DY pixels for a frame\n" +
        "  link URL            the launcher stores a deep link; the app is paused and resumed\n" +
        "  show                the active objects with their texts, images and alpha\n" +
        "  quit                stop\n" +
        "NAME is an active object's name; a clone's \"(Clone)\" may be left out. When several active objects\n" +
        "share it, NAME#N is the N-th of them (from 0) in hierarchy order, as 'show' numbers them.";

    public static bool Quitting { get; private set; }

    static GameObject gazed;

    public static void Reset()
    {
        Quitting = false;
        gazed = null;
        EventSystem.pointerOverUI = false;
    }

    public static void Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        Console.WriteLine("> " + line);
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        try
        {
            switch (words[0].ToLowerInvariant())
            {
                case "wait": Engine.RunFor(Number(words, 1)); break;
                case "click": Click(rest); break;
                case "gaze": Gaze(rest); break;
                case "tap": Tap(); break;
                case "key": Input.PressKey(Key(words, 1)); Engine.Frame(); break;
                case "hold": Hold(Key(words, 1), Number(words, 2)); break;
                case "button": Input.PressButton(Word(rest)); Engine.Frame(); break;
                case "axis": Axis(words); break;
                case "drag": Drag(Number(words, 1), Number(words, 2)); break;
                case "link": Link(Word(rest)); break;
                case "show": Console.Write(Screen()); break;
                case "quit": Quitting = true; break;
                case "help": Console.WriteLine(Help); break;
                default: throw new FormatException("unknown command " + words[0]);
            }
        }
        catch (FormatException e)
        {
            Console.WriteLine("? " + e.Message + " (help lists the commands)");
        }
    }

    static string Word(string value) => value.Length > 0 ? value : throw new FormatException("missing argument");

    static float Number(string[] words, int index)
    {
        if (index < words.Length && float.TryParse(words[index], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            return value;
        throw new FormatException("expected a number as argument " + index);
    }

    static KeyCode Key(string[] words, int index)
    {
        if (index < words.Length && Enum.TryParse(words[index], true, out KeyCode key) && Enum.IsDefined(typeof(KeyCode), key))
            return key;
        throw new FormatException("expected a KeyCode as argument " + index);
    }

    static void Tap()
    {
        EventSystem.pointerOverUI = false;
        Input.Tap();
        Engine.Frame();
    }

    static void Hold(KeyCode key, float seconds)
    {
        Input.SetKey(key, true);
        Engine.RunFor(seconds);
        Input.SetKey(key, false);
        Engine.Frame();
    }

    /// The axis name may hold spaces ("DPad X"); the value is the last word.
    static void Axis(string[] words)
    {
        float value = Number(words, words.Length - 1);
        if (words.Length < 3) throw new FormatException("expected axis NAME VALUE");
        Input.SetAxis(string.Join(" ", words, 1, words.Length - 2), value);
        Engine.Frame();
    }

    static void Drag(float dx, float dy)
    {
        EventSystem.pointerOverUI = false;
        Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Moved, deltaPosition = new Vector2(dx, dy), tapCount = 1 });
        Engine.Frame();
    }

    /// As the launcher does: the link is stored, the app goes to the background and comes back.
    static void Link(string url)
    {
        PlayerPrefs.SetString("DeepLinkUrl", url);
        PlayerPrefs.Save();
        Engine.SetPaused(true);
        Engine.Frame();
        Engine.SetPaused(false);
        Engine.Frame();
    }

    /// The click goes to the first object from NAME up that handles it (a Button or an EventTrigger),
    /// unless a CanvasGroup above turns raycasts off; mouse button 0 is down for that frame.
    static void Click(string spec)
    {
        GameObject target = Find(spec);
        if (target == null || Blocked(target)) return;
        var data = new PointerEventData(EventSystem.current);
        EventSystem.pointerOverUI = true;
        Input.Tap();
        Button button = Handler(target, out EventTrigger trigger);
        if (button != null) button.OnPointerClick(data);
        else if (trigger != null) trigger.OnPointerClick(data);
        else Console.WriteLine("? " + spec + " has no button or click trigger");
        Engine.Frame();
        EventSystem.pointerOverUI = false;
    }

    static void Gaze(string spec)
    {
        var data = new PointerEventData(EventSystem.current);
        if (gazed != null)
        {
            Handler(gazed, out EventTrigger previous);
            if (previous != null) previous.OnPointerExit(data);
        }
        gazed = null;
        if (spec.Length > 0 && spec != "-")
        {
            GameObject target = Find(spec);
            if (target != null && !Blocked(target))
            {
                Handler(target, out EventTrigger trigger);
                if (trigger != null) trigger.OnPointerEnter(data);
                gazed = target;
            }
        }
        Engine.Frame();
    }

    /// The first object from go up with an enabled Button or an EventTrigger (as Unity's event
    /// bubbling finds it); returns its button, with its trigger in the out parameter.
    static Button Handler(GameObject go, out EventTrigger trigger)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            var button = t.GetComponent<Button>();
            trigger = t.GetComponent<EventTrigger>();
            if (button != null && button.enabled) return button;
            if (trigger != null && trigger.enabled) return null;
        }
        trigger = null;
        return null;
    }

    /// Raycasts don't reach objects under a CanvasGroup that blocks none.
    static bool Blocked(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && group.enabled && !group.blocksRaycasts)
            {
                Console.WriteLine("? " + go.name + " takes no pointer now: " + t.name + " blocks raycasts");
                return true;
            }
        }
        return false;
    }

    static string BaseName(string name) => name.EndsWith("(Clone)") ? name.Substring(0, name.Length - 7).TrimEnd() : name;

    /// NAME or NAME#N among the active objects, in hierarchy order.
    public static GameObject Find(string spec)
    {
        string name = spec;
        int index = 0, hash = spec.LastIndexOf('#');
        if (hash > 0 && int.TryParse(spec.Substring(hash + 1), out index)) name = spec.Substring(0, hash);
        else index = 0;
        name = BaseName(name);
        List<GameObject> matches = Active().Where(g => BaseName(g.name) == name).ToList();
        if (index < 0 || index >= matches.Count)
        {
            Console.WriteLine("? no active object " + spec + (matches.Count > 0 ? " (" + matches.Count + " named so)" : ""));
            return null;
        }
        return matches[index];
    }

    /// The active objects, depth first from the roots.
    public static IEnumerable<GameObject> Active()
    {
        foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
            foreach (GameObject go in Below(root)) yield return go;
    }

    static IEnumerable<GameObject> Below(Transform t)
    {
        if (!t.gameObject.activeSelf) yield break;
        yield return t.gameObject;
        for (int i = 0; i < t.childCount; i++)
            foreach (GameObject go in Below(t.GetChild(i))) yield return go;
    }

    /// The stand-in's screen: each active object, indented by depth, with what it shows.
    public static string Screen()
    {
        var text = new StringBuilder();
        text.AppendLine(string.Format(CultureInfo.InvariantCulture, "== scene {0}, {1:0.00} s",
            SceneManager.GetActiveScene().name, Time.time));
        List<GameObject> all = Active().ToList();
        var counts = all.GroupBy(g => BaseName(g.name)).ToDictionary(g => g.Key, g => g.Count());
        var seen = new Dictionary<string, int>();
        foreach (GameObject go in all)
        {
            string name = BaseName(go.name);
            int depth = 0;
            for (Transform t = go.transform.parent; t != null; t = t.parent) depth++;
            text.Append(' ', depth * 2).Append(go.name);
            if (counts[name] > 1)
            {
                seen.TryGetValue(name, out int n);
                seen[name] = n + 1;
                text.Append('#').Append(n);
            }
            text.Append(Describe(go)).AppendLine();
        }
        return text.ToString();
    }

    static string Describe(GameObject go)
    {
        var parts = new StringBuilder();
        var group = go.GetComponent<CanvasGroup>();
        if (group != null) parts.Append(Format(" alpha={0:0.00}", group.alpha));
        var tmp = go.GetComponent<TextMeshProUGUI>();
        if (tmp != null) parts.Append(" \"").Append(Escape(tmp.text)).Append('"');
        var label = go.GetComponent<Text>();
        if (label != null) parts.Append(" \"").Append(Escape(label.text)).Append('"');
        var image = go.GetComponent<Image>();
        if (image != null)
        {
            parts.Append(" image=").Append(image.sprite != null ? image.sprite.name : "-");
            if (!image.enabled) parts.Append(" (off)");
            if (image.fillAmount < 1) parts.Append(Format(" fill={0:0.00}", image.fillAmount));
            Color c = image.color;
            if (c.r != 1 || c.g != 1 || c.b != 1 || c.a != 1) parts.Append(Format(" color=({0:0.##},{1:0.##},{2:0.##},{3:0.##})", c.r, c.g, c.b, c.a));
        }
        var raw = go.GetComponent<RawImage>();
        if (raw != null)
        {
            parts.Append(" texture=").Append(raw.texture != null ? Format("{0} {1}x{2}", raw.texture.name, raw.texture.width, raw.texture.height) : "-");
            if (!raw.enabled) parts.Append(" (off)");
        }
        var renderer = go.GetComponent<Renderer>();
        if (renderer != null && renderer.sharedMaterial != null)
        {
            Material m = renderer.sharedMaterial;
            Texture main = m.GetTexture("_MainTex");
            parts.Append(" shader=").Append(m.shader != null ? m.shader.name : "-");
            if (main != null) parts.Append(" texture=").Append(main.name);
        }
        if (go.GetComponent<Button>() != null) parts.Append(" [button]");
        else if (go.GetComponent<EventTrigger>() != null) parts.Append(" [trigger]");
        return parts.ToString();
    }

    static string Format(string format, params object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

    static string Escape(string s) => (s ?? "").Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"");
}
