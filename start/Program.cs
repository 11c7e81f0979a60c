// Start program: plays the game from the console. Options: --resources DIR, --scripts DIR,
// --prefs FILE, --dev (development console on). Reads typed lines from standard input.
using System;
using System.IO;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string resources = null, scripts = null, prefs = "playerprefs.json";
            bool dev = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--resources": resources = args[++i]; break;
                    case "--scripts": scripts = args[++i]; break;
                    case "--prefs": prefs = args[++i]; break;
                    case "--dev": dev = true; break;
                    default:
                        Console.Error.WriteLine("Usage: Start [--resources DIR] [--scripts DIR] [--prefs FILE] [--dev]");
                        return 2;
                }
            }
            resources ??= DefaultResources();
            scripts ??= Path.Combine(resources, "Naninovel", "Scripts");
            var game = new GameHost(resources, scripts, prefs, dev);
            game.Boot();
            string line;
            while ((line = Console.ReadLine()) != null && game.Execute(line))
            {
            }
            return 0;
        }

        // The shipped resources: src/Resources of the checkout this program was built from.
        static string DefaultResources()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var candidate = Path.Combine(dir.FullName, "src", "Resources");
                if (Directory.Exists(candidate)) return candidate;
            }
            return "Resources";
        }
    }
}
