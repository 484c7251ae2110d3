// The start: plays Unity's part. It registers the scenes (through assets/), loads the first one, runs the frame loop
// and reads typed commands, one per line, from standard input or from the file given as its argument.
using System;
using System.IO;

namespace ProjectHolo.Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            GameRunner runner = new GameRunner(Console.Out);
            runner.Start();
            string line;
            while (!runner.HasQuit && (line = input.ReadLine()) != null)
            {
                runner.Execute(line);
            }
            runner.Quit();
            Console.WriteLine("(the game has quit)");
            return 0;
        }
    }
}
