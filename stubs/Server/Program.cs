// Plain stand-in of the game's backend and of Facebook's sign-in and Graph API, since neither can be reached here.
using System;
using System.Threading;

namespace Server
{
    public static class Program
    {
        // Usage: Server [port] [--free]  (port 8085 by default; --free makes the game mode "free", else "campaign")
        public static void Main(string[] args)
        {
            int port = 8085;
            bool free = false;
            foreach (string arg in args)
                if (arg == "--free") free = true;
                else if (!int.TryParse(arg, out port)) { Console.Error.WriteLine("Usage: Server [port] [--free]"); Environment.Exit(2); }
            Console.WriteLine("Backend stand-in on " + new Backend(port, free).Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
