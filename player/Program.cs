// The start: loads the Load scene, runs the frames in real time and takes typed commands, one a line:
//   click NAME | type NAME TEXT | drag NAME DX DY | key Escape | wait SECONDS | show
// It ends at the end of its input or when the app quits.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Program
{
    /// <summary>
    /// Lines read by the input thread wait here until the frame loop takes them. Both threads touch
    /// the queue only under a lock on the queue itself.
    /// </summary>
    static readonly Queue<string> commands = new Queue<string>();
    /// <summary>
    /// The reader sets this under the same lock when standard input closes, so an empty queue plus
    /// this flag means every line has been taken.
    /// </summary>
    static bool inputEnded;

    public static int Main(string[] args)
    {
        // UTF-8 without a byte-order mark, so the Chinese labels printed by Show come out readable
        // and the output does not start with mark bytes.
        Console.OutputEncoding = new UTF8Encoding(false);
        // An optional first argument replaces the folder the app reads and writes its cached files
        // in.
        if (args.Length > 0) Application.persistentDataPath = args[0];
        Scenes.Register();
        Runtime.LoadScene("Load");

        // Reading runs on its own thread because Console.ReadLine blocks, and frames must keep
        // running while no input arrives.
        Thread reader = new Thread(() =>
        {
            Console.InputEncoding = Encoding.UTF8;
            string line;
            while ((line = Console.ReadLine()) != null)
                lock (commands) commands.Enqueue(line);
            lock (commands) inputEnded = true;
        });
        // A background thread does not keep the process alive once Main returns.
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0, waitUntil = 0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            // Each frame gets the real time since the last one; the first frame gets the time
            // since the clock started.
            Runtime.Frame((float)(now - last));
            last = now;
            if (Application.quitting) break;
            // A command is taken only once the last wait has run out. For example, "wait 2" at 5.0
            // s sets waitUntil to 7.0, and until then only frames run. The end-of-input check sits
            // inside this test too, so a final wait still plays out.
            if (now >= waitUntil)
            {
                string line = null;
                lock (commands)
                {
                    if (commands.Count > 0) line = commands.Dequeue();
                    else if (inputEnded) break;
                }
                if (line != null) waitUntil = now + Execute(line.Trim());
            }
            // Sleeps about 15 ms between passes, so each pass runs one frame and takes at most one
            // command.
            Thread.Sleep(15);
        }
        return 0;
    }

    /// <summary>Runs one command; returns how long to run frames before the next.</summary>
    static double Execute(string line)
    {
        if (line == "") return 0;
        Console.WriteLine("> " + line);
        // The split stops at three parts, so typed text keeps its spaces: "type inputAccount a b"
        // yields the name and "a b". For drag, the third part "30 -10" is split again below.
        string[] words = line.Split(new[] { ' ' }, 3);
        // The target is looked up for every command, wait and key included, but only click, type
        // and drag use it.
        GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
        switch (words[0])
        {
            case "wait":
                return double.Parse(words[1]);
            case "show":
                Show();
                return 0;
            case "key":
                Runtime.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                return 0;
            case "click":
            case "type":
            case "drag":
                if (target == null)
                {
                    Console.WriteLine("no active object named " + (words.Length > 1 ? words[1] : ""));
                    return 0;
                }
                if (words[0] == "click") Runtime.Click(target);
                else if (words[0] == "type") Runtime.Type(target, words.Length > 2 ? words[2] : "");
                else
                {
                    string[] d = words[2].Split(' ');
                    Runtime.Drag(target, new Vector2(float.Parse(d[0]), float.Parse(d[1])));
                }
                return 0;
            default:
                Console.WriteLine("commands: click NAME | type NAME TEXT | drag NAME DX DY | key Escape | wait SECONDS | show");
                return 0;
        }
    }

    /// <summary>The screen: every active object with what it shows.</summary>
    public static void Show()
    {
        Console.WriteLine("[" + Runtime.SceneName + "]");
        foreach (GameObject go in Runtime.SceneObjects())
        {
            if (!go.activeInHierarchy) continue;
            int depth = 0;
            // The indent is two spaces per ancestor, so an object under Canvas/Login_Panel has
            // depth 2 and is printed after four spaces.
            for (Transform t = go.transform.parent; t != null; t = t.parent) depth++;
            StringBuilder line = new StringBuilder(new string(' ', depth * 2) + go.name);
            Text text = go.GetComponent<Text>();
            // Text is shown quoted, with its color added unless the color's string form is
            // "white".
            if (text != null && text.text != "") line.Append(" \"" + text.text + "\"" + (text.color.ToString() == "white" ? "" : " " + text.color));
            InputField input = go.GetComponent<InputField>();
            if (input != null) line.Append(" [" + input.text + "]");
            Image image = go.GetComponent<Image>();
            // A sprite named after its own object, as the blank sprites from Scenes are, is left
            // out. A button showing another sprite, such as one set to CodeSprite_0, prints
            // <CodeSprite_0>.
            if (image != null && image.sprite != null && image.sprite.name != go.name) line.Append(" <" + image.sprite.name + ">");
            Slider slider = go.GetComponent<Slider>();
            if (slider != null) line.Append(" {" + slider.value.ToString("0.00") + "}");
            VideoPlayer video = go.GetComponent<VideoPlayer>();
            if (video != null) line.Append(" (video " + (video.isPlaying ? "playing " : "stopped ") + video.url + ")");
            // Audio sources without a clip are skipped. Each other source prints its clip name,
            // playing or paused, muted if so, and its position to one decimal.
            foreach (AudioSource audio in go.GetComponents<AudioSource>().Where(a => a.clip != null))
                line.Append(" (" + audio.clip.name + (audio.isPlaying ? " playing" : " paused") + (audio.mute ? " muted" : "") + " " + audio.time.ToString("0.0") + "s)");
            Console.WriteLine(line);
        }
    }
}
