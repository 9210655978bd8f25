using System;
using System.IO;
using System.Text;

/// <summary>
/// The start: builds GameScene, then reads input words line by line (typed or piped) until
/// "quit" or the end of the input, showing the screen after each.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        string save = "./save";
        int? seed = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--save" && i + 1 < args.Length)
            {
                save = args[++i];
            }
            else if (args[i] == "--seed" && i + 1 < args.Length)
            {
                seed = int.Parse(args[++i]);
            }
            else
            {
                Console.Error.WriteLine("usage: host [--save <folder>] [--seed <n>]");
                return 2;
            }
        }

        Console.OutputEncoding = new UTF8Encoding(false);
        Console.InputEncoding = new UTF8Encoding(false);
        using (var session = new GameSession(save, seed))
        {
            Console.WriteLine("input: " + GameSession.Words);
            Console.WriteLine(session.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                if (Console.IsInputRedirected) Console.WriteLine("> " + line.Trim());
                string shown = session.Execute(line);
                if (shown == null) break;
                Console.WriteLine(shown);
            }
        }
        return 0;
    }
}
