using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Example
{
    // The game as a program: frames at real time, typed commands from stdin (one a line, a script can be piped in).
    public static class Program
    {
        static volatile bool endOfInput;

        public static int Main(string[] args)
        {
            Settings settings;
            try { settings = Settings.Parse(args); }
            catch (ArgumentException e) { Console.Error.WriteLine(e.Message); Console.Error.WriteLine(Settings.Usage); return 2; }

            var runner = new Runner(settings, true);
            var lines = new ConcurrentQueue<string>();
            var reader = new Thread(() =>
            {
                for (string line; (line = Console.In.ReadLine()) != null;) lines.Enqueue(line);
                endOfInput = true;
            }) { IsBackground = true };
            bool echo = Console.IsInputRedirected;

            runner.Start();
            reader.Start();
            while (!Host.QuitRequested && !runner.Quit)
            {
                if (lines.TryDequeue(out string line))
                {
                    if (echo && line.Trim() != "") Console.WriteLine("> " + line.Trim());
                    string output = runner.Execute(line);
                    if (output != "") Console.WriteLine(output);
                    continue;
                }
                if (endOfInput && lines.IsEmpty) break;
                runner.Frame();
            }
            if (Host.QuitRequested) Console.WriteLine("(the game called Application.Quit)");
            return 0;
        }
    }
}
