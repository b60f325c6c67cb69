// The example's commands: each drives the player as a user, the input module or the launcher would,
// and runs frames; "show" prints the stand-in's screen.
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
using static System.FormattableString;

/// <summary>
/// Reads one text line at a time, splits it into a command word and its arguments, and sends it to
/// Input, Engine, PlayerPrefs or the pointer helpers below. Bad input is reported as a line
/// starting with "? " and the loop goes on. Click and Gaze find their target through Find, which
/// walks the active hierarchy depth first and takes NAME#N to pick among objects with the same base
/// name. Screen lists the same objects in the same order with the same #N suffixes, so a name
/// printed by show can be typed back into click or gaze. Quitting, gazed and
/// EventSystem.pointerOverUI are shared static state that Reset clears.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Only the quit command sets it. Program's read loop checks it before it reads each next line.
    /// </summary>
    public static bool Quitting { get; private set; }

    /// <summary>
    /// The object the last gaze settled on. It is kept so the next gaze can send it a pointer-exit
    /// first, and it is null when nothing is gazed at.
    /// </summary>
    static GameObject gazed;

    /// <summary>
    /// Program.Boot calls this before each start, so state from an earlier run does not carry into
    /// the next.
    /// </summary>
    public static void Reset()
    {
        Quitting = false;
        gazed = null;
        EventSystem.pointerOverUI = false;
    }

    public static void Run(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with # are skipped without being echoed.
        if (line.Length == 0 || line.StartsWith("#")) return;
        Console.WriteLine("> " + line);
        // A null separator array splits on any whitespace, and RemoveEmptyEntries drops the empty
        // pieces. Because the trimmed line is not empty, w[0] always exists here.
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // rest is everything after the command word, inner spaces kept, so multi-word names reach
        // Click, Gaze, button and link whole; for "click Start Button" it is "Start Button".
        string rest = line.Substring(w[0].Length).Trim();
        try
        {
            switch (w[0].ToLowerInvariant())
            {
                // Number throws a FormatException when the argument is missing or not a number in
                // invariant format, and the catch below reports it.
                case "wait": Engine.RunFor(Number(w, 1)); break;
                case "click": Click(rest); break;
                case "gaze": Gaze(rest); break;
                // A tap counts as a touch outside the UI, so pointerOverUI is cleared before it.
                case "tap": EventSystem.pointerOverUI = false; Input.Tap(); Engine.Frame(); break;
                case "key": Input.PressKey(Key(w)); Engine.Frame(); break;
                // For "hold KEY N" the key stays down across Engine.RunFor(N) and is then
                // released, and one more frame follows the release.
                case "hold":
                    Input.SetKey(Key(w), true);
                    Engine.RunFor(Number(w, 2));
                    Input.SetKey(Key(w), false);
                    Engine.Frame();
                    break;
                case "button": Input.PressButton(Word(rest)); Engine.Frame(); break;
                case "axis":
                    // The name may hold spaces ("DPad X"); the value is the last word.
                    float value = Number(w, Math.Max(2, w.Length - 1));
                    // For w = [axis, DPad, X, 0.5] the join takes 2 words from index 1, giving
                    // "DPad X", and the value is w[3]. For [axis, 0.5], Math.Max asks for w[2],
                    // which is missing, so Number throws before 0.5 could be read as a name.
                    Input.SetAxis(string.Join(" ", w, 1, w.Length - 2), value);
                    Engine.Frame();
                    break;
                case "drag":
                    EventSystem.pointerOverUI = false;
                    // A single moved touch with the given x and y delta, sent with the pointer
                    // outside the UI.
                    Input.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(Number(w, 1), Number(w, 2)) });
                    Engine.Frame();
                    break;
                case "link":
                    // As the launcher does: the link is stored, the app goes to the background and back.
                    PlayerPrefs.SetString("DeepLinkUrl", Word(rest));
                    PlayerPrefs.Save();
                    Engine.SetPaused(true);
                    Engine.Frame();
                    Engine.SetPaused(false);
                    Engine.Frame();
                    break;
                case "show": Console.Write(Screen()); break;
                case "quit": Quitting = true; break;
                // Unknown commands go through the same FormatException path, so they are reported
                // and the loop continues.
                default: throw new FormatException("unknown command " + w[0]);
            }
        }
        catch (FormatException e)
        {
            // Only FormatException is caught here. Anything else a command throws reaches the
            // caller.
            Console.WriteLine("? " + e.Message);
        }
    }

    /// <summary>
    /// Used where the whole remainder is the argument. An empty remainder is an error.
    /// </summary>
    static string Word(string value) => value.Length > 0 ? value : throw new FormatException("missing argument");

    /// <summary>
    /// i indexes the split words, with the command word at 0. The invariant culture makes "0.5"
    /// parse whatever the system locale is.
    /// </summary>
    static float Number(string[] w, int i) =>
        i < w.Length && float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out float v)
            ? v : throw new FormatException("expected a number as argument " + i);

    /// <summary>
    /// Parsing ignores case. IsDefined rejects numeric strings that Enum.TryParse accepts even
    /// though they name no KeyCode member.
    /// </summary>
    static KeyCode Key(string[] w) =>
        w.Length > 1 && Enum.TryParse(w[1], true, out KeyCode k) && Enum.IsDefined(typeof(KeyCode), k)
            ? k : throw new FormatException("expected a KeyCode");

    /// Mouse button 0 is down for the click's frame, with the pointer over UI.
    static void Click(string spec)
    {
        // Find and Blocked print their own message, so on a miss the click returns without running
        // a frame.
        GameObject target = Find(spec);
        if (target == null || Blocked(target)) return;
        var data = new PointerEventData(EventSystem.current);
        // For this one frame the tap counts as landing on UI; the flag is cleared once the frame
        // has run.
        EventSystem.pointerOverUI = true;
        Input.Tap();
        // The handler is called directly, without a raycast. It is the first enabled Button or
        // EventTrigger on the target or its ancestors.
        Button button = Handler(target, out EventTrigger trigger);
        if (button != null) Send(() => button.OnPointerClick(data));
        else if (trigger != null) Send(() => trigger.OnPointerClick(data));
        else Console.WriteLine("? " + spec + " has no button or click trigger");
        Engine.Frame();
        EventSystem.pointerOverUI = false;
    }

    static void Gaze(string spec)
    {
        var data = new PointerEventData(EventSystem.current);
        // Enter and exit go only to targets handled by an EventTrigger. When Handler finds a
        // Button first, no hover event is sent, the same precedence the click path uses.
        if (gazed != null && Handler(gazed, out EventTrigger previous) == null && previous != null) Send(() => previous.OnPointerExit(data));
        // An empty spec or "-" clears the gaze without choosing a new target.
        gazed = spec.Length > 0 && spec != "-" ? Find(spec) : null;
        // A blocked target is not remembered, so a later gaze sends it no exit.
        if (gazed != null && Blocked(gazed)) gazed = null;
        if (gazed != null && Handler(gazed, out EventTrigger trigger) == null && trigger != null) Send(() => trigger.OnPointerEnter(data));
        Engine.Frame();
    }

    /// As Unity's EventSystem does, an exception in a handler is logged and the player goes on.
    static void Send(Action handler)
    {
        try { handler(); }
        catch (Exception e) { Debug.LogException(e); }
    }

    /// The first enabled Button or EventTrigger from go up, as Unity's event bubbling finds it.
    static Button Handler(GameObject go, out EventTrigger trigger)
    {
        // Walks from go to the root. On each level an enabled Button wins over an enabled
        // EventTrigger, and disabled components are passed over.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            var button = t.GetComponent<Button>();
            trigger = t.GetComponent<EventTrigger>();
            if (button != null && button.enabled) return button;
            // Returning null with trigger set tells the caller that an EventTrigger, not a Button,
            // handles this object.
            if (trigger != null && trigger.enabled) return null;
        }
        // No handler on any level: both results are null.
        trigger = null;
        return null;
    }

    /// Raycasts don't reach objects under a CanvasGroup that blocks them.
    static bool Blocked(GameObject go)
    {
        // Checks go and each of its ancestors. The first enabled CanvasGroup with blocksRaycasts
        // off is reported.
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

    /// <summary>
    /// Strips the "(Clone)" suffix, which is 7 characters, so "Hotspot(Clone)" and "Hotspot
    /// (Clone)" both give "Hotspot".
    /// </summary>
    static string BaseName(string name) => name.EndsWith("(Clone)") ? name.Substring(0, name.Length - 7).TrimEnd() : name;

    /// NAME or NAME#N among the active objects.
    public static GameObject Find(string spec)
    {
        // The index is read after the last #, so "A#B#2" looks for "A#B" at index 2. A # at
        // position 0 or a non-numeric tail makes the whole spec a name with index 0, and a
        // negative index parses but matches nothing.
        int hash = spec.LastIndexOf('#');
        if (hash <= 0 || !int.TryParse(spec.Substring(hash + 1), out int index))
        {
            hash = spec.Length;
            index = 0;
        }
        // The name part is stripped of (Clone) too, so either spelling finds the same objects.
        string name = BaseName(spec.Substring(0, hash));
        List<GameObject> matches = Active().Where(g => BaseName(g.name) == name).ToList();
        if (index >= 0 && index < matches.Count) return matches[index];
        // The count shows that the name exists but the index was out of range.
        Console.WriteLine("? no active object " + spec + (matches.Count > 0 ? " (" + matches.Count + " so named)" : ""));
        return null;
    }

    /// The active objects, depth first from the roots.
    public static IEnumerable<GameObject> Active() =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).SelectMany(Below);

    /// <summary>
    /// An object with activeSelf false is skipped together with its whole subtree. Children follow
    /// their parent in sibling order.
    /// </summary>
    static IEnumerable<GameObject> Below(Transform t) =>
        t.gameObject.activeSelf
            ? new[] { t.gameObject }.Concat(Enumerable.Range(0, t.childCount).SelectMany(i => Below(t.GetChild(i))))
            : Enumerable.Empty<GameObject>();

    /// The stand-in's screen: each active object, indented by depth, with what it shows.
    public static string Screen()
    {
        // Invariant formatting keeps the decimal point fixed whatever the locale.
        var text = new StringBuilder(Invariant($"== scene {SceneManager.GetActiveScene().name}, {Time.time:0.00} s\n"));
        List<GameObject> all = Active().ToList();
        // Counts by base name decide whether a line needs a #N suffix. A unique name is printed
        // bare, and Find still takes it as index 0.
        var counts = all.GroupBy(g => BaseName(g.name)).ToDictionary(g => g.Key, g => g.Count());
        var seen = new Dictionary<string, int>();
        foreach (GameObject go in all)
        {
            string name = BaseName(go.name);
            // Two spaces per ancestor show the nesting depth.
            for (Transform t = go.transform.parent; t != null; t = t.parent) text.Append("  ");
            // The raw name is printed, with any (Clone) suffix, while #N counts every object
            // sharing its base name in this same order, matching Find's indices.
            text.Append(go.name);
            if (counts[name] > 1)
            {
                seen.TryGetValue(name, out int n);
                seen[name] = n + 1;
                text.Append('#').Append(n);
            }
            text.Append(Describe(go)).Append('\n');
        }
        return text.ToString();
    }

    static string Describe(GameObject go)
    {
        var s = new StringBuilder();
        var group = go.GetComponent<CanvasGroup>();
        if (group != null) s.Append(Invariant($" alpha={group.alpha:0.00}"));
        string label = go.GetComponent<TextMeshProUGUI>()?.text ?? go.GetComponent<Text>()?.text;
        // Backslashes are escaped first, so the backslashes added for newlines and quotes are not
        // doubled.
        if (label != null) s.Append(" \"").Append(label.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"")).Append('"');
        var image = go.GetComponent<Image>();
        if (image != null)
        {
            Color c = image.color;
            // "-" means no sprite, and "(off)" marks a disabled Image on an active object.
            s.Append(" image=").Append(image.sprite != null ? image.sprite.name : "-").Append(image.enabled ? "" : " (off)");
            // Fill is printed only below 1, for example fill=0.40.
            if (image.fillAmount < 1) s.Append(Invariant($" fill={image.fillAmount:0.00}"));
            // Color is printed only when it differs from opaque white in some channel.
            if (c.r != 1 || c.g != 1 || c.b != 1 || c.a != 1) s.Append(Invariant($" color=({c.r:0.##},{c.g:0.##},{c.b:0.##},{c.a:0.##})"));
        }
        var raw = go.GetComponent<RawImage>();
        if (raw != null)
        {
            Texture t = raw.texture;
            s.Append(" texture=").Append(t != null ? Invariant($"{t.name} {t.width}x{t.height}") : "-").Append(raw.enabled ? "" : " (off)");
        }
        // sharedMaterial is read, so inspecting the object does not create a per-renderer material
        // copy as .material would.
        Material m = go.GetComponent<Renderer>()?.sharedMaterial;
        if (m != null)
            s.Append(" shader=").Append(m.shader?.name).Append(" texture=").Append(m.GetTexture("_MainTex")?.name ?? "-")
                .Append(" tiling=").Append(m.GetTextureScale("_MainTex").ToString("0.###")).Append(" offset=").Append(m.GetTextureOffset("_MainTex").ToString("0.###"));
        // A Button is tagged in preference to an EventTrigger, the same order Handler uses.
        if (go.GetComponent<Button>() != null) s.Append(" [button]");
        else if (go.GetComponent<EventTrigger>() != null) s.Append(" [trigger]");
        return s.ToString();
    }
}
