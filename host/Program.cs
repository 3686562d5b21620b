/*
 * Runs the game from a console. A background thread queues each typed line. The main loop polls
 * about once a millisecond: it steps the engine whenever a sixtieth of a second has passed, and it
 * takes at most one queued command per pass. Each command is split into its word and its
 * slash-started paths. wait, pause, resume and quit change the loop itself; any other word goes to
 * Execute, which resolves paths with Engine.FindPath and then taps, drags or prints the object
 * tree through Print. Frames keep running during a wait, so waiting lets the scene advance before
 * the next command.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The start: does what the engine does for a player. Loads the Splash scene, runs frames in
    /// real time at about 60 a second, and hands typed commands to the scene between frames.
    /// </summary>
    public static class Program
    {
        const double FrameSeconds = 1.0 / 60;
        /// <summary>
        /// Caps one frame's delta. After a 2-second stall the next Step gets 0.333 s, not 2, so
        /// timers and movement jump by at most a third of a second.
        /// </summary>
        const float MaxDeltaTime = 1f / 3;

        public static void Main()
        {
            Start();
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                // End of input, such as a closed pipe, queues quit. The loop then still sends
                // OnApplicationQuit and returns.
                lines.Add("quit");
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            // lastFrame is when the previous Step ran. waitUntil holds back commands, not frames,
            // until that time.
            double lastFrame = 0, waitUntil = 0;
            bool paused = false;
            while (true)
            {
                double now = clock.Elapsed.TotalSeconds;
                if (!paused && now - lastFrame >= FrameSeconds)
                {
                    // The delta is the real time since the last frame: 0.02 s when the loop woke
                    // 20 ms later. The check above keeps it from going below 1/60 s.
                    Engine.Step(Math.Min((float)(now - lastFrame), MaxDeltaTime));
                    lastFrame = now;
                }
                if (now >= waitUntil && lines.TryTake(out var command))
                {
                    Console.WriteLine("> " + command);
                    // The command word, then paths: each path starts with "/" and may hold spaces.
                    var space = command.Trim().IndexOf(' ');
                    // Only runs of spaces followed by / split the line, so names with spaces
                    // survive. For example, "drag /A/B C /D" gives ["drag", "/A/B C", "/D"], and a
                    // line with no space is just the word.
                    var words = space < 0 ? new[] { command.Trim() }
                        : new[] { command.Trim().Substring(0, space) }.Concat(Regex.Split(command.Trim().Substring(space + 1).Trim(), " +(?=/)")).ToArray();
                    switch (words[0])
                    {
                        case "wait":
                            // Seconds are parsed with . as the decimal mark whatever the system
                            // locale, so "wait 1.5" holds commands for 1.5 s.
                            waitUntil = now + double.Parse(words[1], CultureInfo.InvariantCulture);
                            break;
                        case "pause":
                            Engine.Pause();
                            paused = true;
                            break;
                        case "resume":
                            paused = false;
                            // Restarting the frame clock here keeps the paused span out of the
                            // first delta. Otherwise that delta would jump by the full cap of 1/3
                            // s.
                            lastFrame = clock.Elapsed.TotalSeconds;
                            Engine.Resume();
                            break;
                        case "quit":
                            Engine.Quit();
                            return;
                        default:
                            Execute(words);
                            break;
                    }
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>The screen from SCREEN_SIZE (e.g. 1125x2436), then the Splash scene.</summary>
        public static void Start()
        {
            var size = Environment.GetEnvironmentVariable("SCREEN_SIZE")?.Split('x');
            // Only a value that splits into exactly two parts, such as 1125x2436, changes the
            // resolution; anything else keeps the default. A part that is not a number makes
            // int.Parse throw.
            if (size?.Length == 2) Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), false);
            Engine.LoadScene("Splash");
        }

        /// <summary>tap PATH, drag PATH TO, tree [PATH].</summary>
        static void Execute(string[] words)
        {
            var command = words[0];
            var target = words.Length > 1 ? Engine.FindPath(words[1]) : null;
            // A path that finds nothing stops the command, even a command that would not use the
            // target.
            if (words.Length > 1 && target == null)
            {
                Console.WriteLine("no object at " + words[1]);
                return;
            }
            // tap without a path has no target and falls through to the help line.
            if (command == "tap" && target != null) Engine.Tap(target.gameObject);
            else if (command == "drag" && words.Length == 3)
            {
                // drag needs exactly two paths. The pointer ends at the second object's world
                // position, not on the object itself.
                var to = Engine.FindPath(words[2]);
                if (to == null) Console.WriteLine("no object at " + words[2]);
                else Engine.Drag(target.gameObject, to.position);
            }
            else if (command == "tree")
            {
                // With a path, only that subtree prints. Without one, every root prints, walked
                // from a copy of the list.
                if (target != null) Print(target, 0);
                else foreach (var root in Engine.Roots.ToList()) Print(root.transform, 0);
            }
            else Console.WriteLine("commands: tap PATH, drag PATH TO, wait SECONDS, tree [PATH], pause, resume, quit");
        }

        static void Print(Transform node, int depth)
        {
            var go = node.gameObject;
            // Each line is two spaces of indent per depth, then the name, an inactive mark and the
            // world position, for example "  Panel (inactive) (0.00, 1.00, 0.00)".
            var line = new string(' ', depth * 2) + node.name + (go.activeSelf ? "" : " (inactive)") + " " + node.position;
            // Transform is left out because every object has one. Disabled Behaviours are marked.
            var components = go.GetComponents<Component>().Where(c => !(c is Transform)).ToList();
            if (components.Count > 0) line += " [" + string.Join(", ", components.Select(c => c.GetType().Name + (c is Behaviour b && !b.enabled ? " (disabled)" : ""))) + "]";
            var text = go.GetComponent<Text>();
            if (text != null) line += " \"" + text.text + "\"";
            var selectable = go.GetComponent<Selectable>();
            if (selectable != null && !selectable.interactable) line += " interactable=false";
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null) line += " isOn=" + toggle.isOn;
            Console.WriteLine(line);
            // Children print after their parent, one level deeper, in child order.
            foreach (Transform child in node) Print(child, depth + 1);
        }
    }
}
