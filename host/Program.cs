// The console host: plays the part of the Unity player. It registers the scenes and prefabs, loads the
// title scene, runs frames and takes one command per line from standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the Unity player for a console session. The constructor fixes the culture, creates the
/// save folder and registers scenes and prefabs; Start loads the title scene; Main then alternates
/// between running one queued command and stepping one frame. Commands act only on what is shown: a
/// walk from Engine.Roots drops inactive objects, CanvasGroups at alpha 0 and zero-scaled objects,
/// together with all their children, and lookups by name, the cover check and the screen dump all
/// use that walk. Click, tap and swipe set the mouse or touch state, invoke the listener, then step
/// a frame.
/// </summary>
public class Host
{
    /// <summary>
    /// One frame is 1/30 s, about 33.33 ms of real time.
    /// </summary>
    public const float FrameTime = 1f / 30f;
    private readonly bool realTime;
    private readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Deadline of the next frame, in milliseconds on the stopwatch.
    /// </summary>
    private double nextFrameAt;
    private bool paused;

    public Host(string saveFolder, bool realTime)
    {
        this.realTime = realTime;
        // Sets the invariant culture for this thread and for new ones, so numbers parse and print
        // with the same decimal point on any machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Directory.CreateDirectory(saveFolder);
        // The folder is created first, then its absolute path becomes the data path the scripts
        // save under.
        Application.persistentDataPath = Path.GetFullPath(saveFolder);
        Scenes.Register();
        Prefabs.Register();
    }

    public void Start()
    {
        paused = false;
        Engine.LoadScene("title");
    }

    /// <summary>Steps one frame (at 30 per second in real time).</summary>
    public void Frame()
    {
        if (realTime)
        {
            // Each frame moves the deadline on by 33.33 ms and sleeps until it. If the host is
            // more than 500 ms late, for example deadline 2033 while the clock reads 2600, the
            // deadline jumps to now, so no burst of catch-up frames follows.
            nextFrameAt += FrameTime * 1000;
            double wait = nextFrameAt - clock.Elapsed.TotalMilliseconds;
            if (wait > 0) Thread.Sleep((int)wait);
            else if (wait < -500) nextFrameAt = clock.Elapsed.TotalMilliseconds;
        }
        // While paused the pacing still runs but game time does not advance.
        if (!paused) Engine.Step(FrameTime);
    }

    public void Wait(float seconds)
    {
        // A whole number of frames: 1 second gives 30 frames, while 0.01 gives 0.3, which rounds
        // to 0, so nothing happens.
        int frames = (int)Math.Round(seconds / FrameTime);
        for (int i = 0; i < frames; i++) Frame();
    }

    /// <summary>Runs one command; returns false for quit.</summary>
    public bool Run(string line)
    {
        // Runs of spaces are dropped. A missing argument throws IndexOutOfRangeException and a bad
        // number throws FormatException; Main catches both.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        // In the background the five input commands are refused, while screen, wait, pause, resume
        // and quit still run.
        if (paused && new[] { "click", "tap", "swipe", "slide", "type" }.Contains(words[0]))
        {
            Say("the game is in the background");
            return true;
        }
        switch (words[0])
        {
            case "quit":
                return false;
            case "screen":
                Console.Write(Screen());
                break;
            case "wait":
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "click":
                // The optional N picks the Nth visible button with that name in walk order; it
                // defaults to the first.
                Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
                break;
            case "tap":
                Tap(words.Length > 1 ? int.Parse(words[1]) : 1);
                break;
            case "swipe":
                Swipe(Num(words[1]), Num(words[2]), Num(words[3]), Num(words[4]));
                break;
            case "slide":
            {
                var slider = Visible<Slider>(words[1]).FirstOrDefault();
                if (slider == null) Say("no visible slider " + words[1]);
                else slider.value = Num(words[2]);
                break;
            }
            case "type":
            {
                var field = Visible<InputField>(words[1]).FirstOrDefault();
                if (field == null) { Say("no visible input field " + words[1]); break; }
                // The words after the name are joined again with single spaces; the text is set
                // and onEndEdit is invoked by hand, as if editing had just ended.
                string text = string.Join(" ", words.Skip(2));
                field.text = text;
                field.onEndEdit.Invoke(text);
                break;
            }
            case "pause":
                // Pause notifies the scripts before it stops stepping, and resume starts stepping
                // again before it notifies them.
                Engine.SendToAll("OnApplicationPause", true);
                paused = true;
                break;
            case "resume":
                paused = false;
                Engine.SendToAll("OnApplicationPause", false);
                break;
            default:
                Say("commands: screen, click NAME [N], tap [N], swipe X1 Y1 X2 Y2, slide NAME VALUE, type NAME TEXT, wait SECONDS, pause, resume, quit");
                break;
        }
        return true;
    }

    private static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    private static void Say(string s) => Engine.Print("[host] " + s);

    public void Click(string name, int n)
    {
        // Skip(n - 1) picks the Nth match, so 2 gives the second; 0 or a negative value skips
        // nothing and gives the first.
        var button = Visible<Button>(name).Skip(n - 1).FirstOrDefault();
        if (button == null) { Say("no visible button " + name + (n > 1 ? " " + n : "")); return; }
        // Checks run in order: found, interactable, not covered; only then is the mouse placed on
        // the button, the click invoked and one frame stepped.
        if (!button.interactable) { Say(name + " is not interactable"); return; }
        if (Covered(button.gameObject)) { Say(name + " is covered"); return; }
        Vector2 at = Camera.main.WorldToScreenPoint(button.transform.position);
        Input.SetMouse(at, true, true);
        button.onClick.Invoke();
        Frame();
    }

    public void Tap(int count)
    {
        // Taps need EnemyArea to be visible. They press at world (-1.5, 0, 0), where the play
        // scene puts image_enemy. The cover check runs before every tap, because a tap can bring
        // up a cover part way through the count.
        var area = Visible<HostEventTrigger>("EnemyArea").FirstOrDefault();
        if (area == null) { Say("the enemy is not on the screen"); return; }
        Vector2 at = Camera.main.WorldToScreenPoint(new Vector3(-1.5f, 0f, 0f));
        for (int i = 0; i < count; i++)
        {
            if (Covered(area.gameObject)) { Say("the enemy is covered"); return; }
            Input.SetMouse(at, true, true);
            area.onClick.Invoke();
            Frame();
        }
    }

    /// <summary>A finger from one world point to another over 0.3 s, dragging over the enemy area.</summary>
    public void Swipe(float x1, float y1, float x2, float y2)
    {
        // The trigger is searched among all objects, shown or not, and the swipe still sends
        // touches if none is found. Ten samples, i = 0 to 9, give Began, eight Moved, then Ended,
        // one frame each; onDragExit fires even after a cover stops the loop.
        var area = Engine.AllObjects().Select(g => g.GetComponent<HostEventTrigger>()).FirstOrDefault(t => t != null);
        Vector2 from = Camera.main.WorldToScreenPoint(new Vector3(x1, y1, 0));
        Vector2 to = Camera.main.WorldToScreenPoint(new Vector3(x2, y2, 0));
        const int steps = 9;
        for (int i = 0; i <= steps; i++)
        {
            if (area != null && Covered(area.gameObject)) { Say("the enemy is covered"); break; }
            Vector2 pos = Vector2.Lerp(from, to, (float)i / steps);
            var phase = i == 0 ? TouchPhase.Began : (i == steps ? TouchPhase.Ended : TouchPhase.Moved);
            Input.SetTouches(new Touch { position = pos, phase = phase });
            if (area != null) area.onDrag.Invoke();
            Frame();
        }
        if (area != null) area.onDragExit.Invoke();
    }

    // ---- what is visible ------------------------------------------------------------------
    private static bool Shown(GameObject g)
    {
        // Only the object's own active flag is checked; inactive parents are handled because the
        // walks stop at any hidden object and never reach its children.
        if (!g.activeSelf) return false;
        var cg = g.GetComponent<CanvasGroup>();
        if (cg != null && cg.alpha <= 0) return false;
        var s = g.transform.localScale;
        return s.x != 0 && s.y != 0;
    }

    private static IEnumerable<GameObject> VisibleObjects()
    {
        // Depth first, each parent before its children, in child order; Covered reads this order
        // as drawing order.
        var list = new List<GameObject>();
        void Walk(GameObject g)
        {
            if (!Shown(g)) return;
            list.Add(g);
            for (int i = 0; i < g.transform.childCount; i++) Walk(g.transform.GetChild(i).gameObject);
        }
        foreach (var r in Engine.Roots) Walk(r);
        return list;
    }

    /// <summary>
    /// Under a shown image that takes the touch, drawn later: a locked skill's image_unlock over the
    /// buttons of its row, the tutorial's image_lock over the whole screen.
    /// </summary>
    private static bool Covered(GameObject g)
    {
        // Anything after g in walk order counts as drawn over it. If g is not in the list, IndexOf
        // gives -1 and the whole list is checked. image_lock covers everything, while image_unlock
        // covers only its siblings, such as the buttons of its skill row.
        var all = VisibleObjects().ToList();
        return all.Skip(all.IndexOf(g) + 1).Any(c => c.name == "image_lock"
            || (c.name == "image_unlock" && g.transform.parent == c.transform.parent));
    }

    /// <summary>
    /// Names must match exactly; shown objects with that name but without the component are left
    /// out.
    /// </summary>
    public static IEnumerable<T> Visible<T>(string name) where T : Component =>
        VisibleObjects().Where(g => g.name == name).Select(g => g.GetComponent<T>()).Where(c => c != null);

    /// <summary>The visible UI as text, indented by depth.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        sb.AppendLine("== " + Engine.ActiveScene + " ==");
        void Walk(GameObject g, int depth)
        {
            if (!Shown(g)) return;
            string line = Describe(g);
            if (line != null) sb.Append(new string(' ', depth * 2)).AppendLine(line);
            // Objects with no description print nothing, and their children stay at the same
            // depth.
            int next = line != null ? depth + 1 : depth;
            for (int i = 0; i < g.transform.childCount; i++) Walk(g.transform.GetChild(i).gameObject, next);
        }
        foreach (var r in Engine.Roots) Walk(r, 0);
        return sb.ToString();
    }

    private static string Describe(GameObject g)
    {
        // Checked in this order: button, slider, input field. The Text inside an input field is
        // skipped because the field's own line already shows its text; a Text prints only when
        // non-empty, and a TextMeshPro text only when non-empty and not fully transparent.
        var button = g.GetComponent<Button>();
        if (button != null) return "[" + g.name + "]" + (button.interactable ? "" : " (off)");
        var slider = g.GetComponent<Slider>();
        if (slider != null) return g.name + ": " + slider.value;
        var field = g.GetComponent<InputField>();
        if (field != null) return g.name + ": <" + field.text + ">";
        if (g.transform.parent != null && g.transform.parent.GetComponent<InputField>() != null) return null;
        var text = g.GetComponent<Text>();
        if (text != null && text.text.Length > 0) return g.name + " " + Quote(text.text);
        var tmp = g.GetComponent<TextMeshProUGUI>();
        if (tmp != null && !string.IsNullOrEmpty(tmp.text) && tmp.color.a > 0) return g.name + " " + Quote(tmp.text);
        return null;
    }

    /// <summary>
    /// Newlines become " / " so each element stays on one line.
    /// </summary>
    private static string Quote(string s) => "\"" + s.Replace("\n", " / ") + "\"";

    public static void Main(string[] args)
    {
        // UTF-8 output, so the Chinese labels print as text.
        Console.OutputEncoding = Encoding.UTF8;
        Engine.Echo = true;
        var host = new Host(args.Length > 0 ? args[0] : "save", true);
        // Console.ReadLine blocks, so a background thread feeds lines into this queue and the main
        // loop keeps stepping frames while it waits; being a background thread, the reader does
        // not keep the process alive.
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();
        host.Start();
        while (true)
        {
            // One command per pass, otherwise one frame. When input ends, the loop leaves only
            // after the queue is empty, because IsCompleted needs both CompleteAdding and no items
            // left.
            if (lines.TryTake(out var command))
            {
                // Echoes each command before its output.
                Console.WriteLine("> " + command);
                try
                {
                    if (!host.Run(command)) break;
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
                {
                    // Only format and index errors are reported here; any other exception ends
                    // Main.
                    Say("cannot read '" + command + "'");
                }
            }
            else if (lines.IsCompleted) break;
            else host.Frame();
        }
    }
}
