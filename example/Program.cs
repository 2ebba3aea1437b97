/*
 * Entry point of the example: runs the game with the player's commands from standard input.
 * Usage: GameHost [--screen WxH] [--offline] [--prefs FILE]
 */
using System;

namespace GameHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new Host(Console.In, Console.Out);
            try { host.ParseArgs(args); }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }
            host.Run();
            return 0;
        }
    }
}
