// The console player: `dotnet run --project host -- <Game> [--platform P] [--seed N] [commands-file]`.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Returns 0 after a run or when no game is named (usage only), and 1 for an unknown game
        /// name.
        /// </summary>
        public static int Main(string[] args)
        {
            // Covers both this thread and threads created later.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            string game = null, platform = null, file = null;
            int? seed = null;
            // The first plain argument is the game and any later one is the commands file, with
            // the last winning. A flag without a value at the end is taken as a plain argument,
            // and a non-numeric seed throws.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--platform" && i + 1 < args.Length) platform = args[++i];
                else if (args[i] == "--seed" && i + 1 < args.Length) seed = int.Parse(args[++i]);
                else if (game == null) game = args[i];
                else file = args[i];
            }
            if (game == null || !Player.Games.ContainsKey(game))
            {
                if (game != null) Console.WriteLine($"No game named {game}.");
                Console.WriteLine("Games: " + string.Join(", ", Player.Games.Keys.OrderBy(k => k)));
                Console.WriteLine("Usage: dotnet run --project host -- <Game> [--platform WebGLPlayer] [--seed N] [commands-file]");
                return game == null ? 0 : 1;
            }
            var player = Player.Open(game, platform, seed, Console.WriteLine);
            // Without a file, commands come from standard input until end of input or quit.
            TextReader input = file != null ? new StreamReader(file) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
                if (!player.Execute(line)) break;
            return 0;
        }
    }
}
