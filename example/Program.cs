// The start: plays Unity's part for one scene of the touchscreen build. It builds the scene, runs the frame
// loop in real time, prints what the scene logs and each text a UI Text shows, and takes the user's input
// from standard input, one action a line:
//   click NAME          clicks the button or collider object of that name
//   hold NAME SECONDS   holds the pointer down on it
//   key KEY[+KEY]       presses keys together (KeyCode names), e.g. key BackQuote+P skips a sequence
//   wait SECONDS        lets time pass
//   quit
// It ends when the last stage completes, on quit, or at the end of input.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace WelmeLin.Example
{
    public static class Program
    {
        public static int Main()
        {
            Host.Reset();
            Host.Logged += message => Console.WriteLine("[log] " + message);
            Host.TextShown += (text, value) =>
            {
                if (!string.IsNullOrEmpty(value))
                    Console.WriteLine($"[{text.name}] {value}");
            };

            var lastStage = MobileScene.Build();

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            GameObject held = null;
            var releaseAt = 0.0;
            var resumeAt = 0.0;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            var last = 0.0;

            while (!Host.Quit && !lastStage.IsComplete)
            {
                Thread.Sleep(10);
                var now = clock.Elapsed.TotalSeconds;
                Host.Frame((float)(now - last));
                last = now;

                if (held != null && now >= releaseAt)
                {
                    Host.PointerUp(held);
                    held = null;
                }

                if (now < resumeAt || held != null)
                    continue;

                if (!lines.TryTake(out var command))
                {
                    if (lines.IsCompleted)
                        break;
                    continue;
                }

                Console.WriteLine("> " + command);
                var words = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                var argument = words.Length > 1 ? words[1] : "";
                switch (words[0])
                {
                    case "click":
                        WithObject(argument, Host.Click);
                        break;
                    case "hold":
                        var cut = argument.LastIndexOf(' ');
                        WithObject(argument.Substring(0, cut), target =>
                        {
                            Host.PointerDown(target);
                            held = target;
                            releaseAt = now + double.Parse(argument.Substring(cut + 1), CultureInfo.InvariantCulture);
                        });
                        break;
                    case "key":
                        var keys = Array.ConvertAll(argument.Split('+'), k => Enum.Parse<KeyCode>(k, true));
                        Array.ForEach(keys, Input.Press);
                        Host.Frame(0.001f);
                        Array.ForEach(keys, Input.Release);
                        break;
                    case "wait":
                        resumeAt = now + double.Parse(argument, CultureInfo.InvariantCulture);
                        break;
                    case "quit":
                        Application.Quit();
                        break;
                    default:
                        Console.WriteLine("Unknown command: " + command);
                        break;
                }
            }

            Console.WriteLine(lastStage.IsComplete ? "All stages complete." : "Ended.");
            return 0;
        }

        private static void WithObject(string name, Action<GameObject> act)
        {
            var target = Host.Find(name);
            if (target == null)
                Console.WriteLine("No object named " + name);
            else
                act(target);
        }
    }
}
