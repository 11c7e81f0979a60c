using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests
{
    /// <summary>
    /// Plays the game through the start program, as a player types it, and returns what it printed.
    /// Each game gets its own PlayerPrefs file; a second Play on the same Game continues from its saves.
    /// </summary>
    public sealed class Game
    {
        readonly string dir = Directory.CreateTempSubdirectory("yule").FullName;
        string scripts, resources;

        public string Prefs => Path.Combine(dir, "prefs.json");

        // Plays with these scripts (name, text) in place of the shipped ones.
        public Game WithScripts(params (string name, string text)[] files)
        {
            scripts = Path.Combine(dir, "scripts");
            Directory.CreateDirectory(scripts);
            foreach (var (name, text) in files) File.WriteAllText(Path.Combine(scripts, name + ".nani"), text);
            return this;
        }

        // Plays with a copy of src/Resources plus these files (path under it, text; null text: a blank image).
        public Game WithResources(params (string path, string text)[] files)
        {
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(root.FullName, "src", "Resources"))) root = root.Parent;
            var from = Path.Combine(root.FullName, "src", "Resources");
            resources = Path.Combine(dir, "resources");
            var blank = Path.Combine(from, "TripResource", "UI", "map_btn_not_visit.png");
            var all = Directory.GetFiles(from, "*", SearchOption.AllDirectories).Select(f => (Path.GetRelativePath(from, f), (string)null, f))
                .Concat(files.Select(f => (f.path, f.text, blank)));
            foreach (var (path, text, copy) in all)
            {
                var to = Path.Combine(resources, path);
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                if (text != null) File.WriteAllText(to, text);
                else File.Copy(copy, to, true);
            }
            return this;
        }

        public string Play(params string[] lines) => Run("", lines);

        public string PlayDev(params string[] lines) => Run(" --dev", lines);

        string Run(string options, string[] lines)
        {
            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Start.dll")}\" --prefs \"{Prefs}\"{options}"
                + (scripts != null ? $" --scripts \"{scripts}\"" : "") + (resources != null ? $" --resources \"{resources}\"" : ""))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            foreach (var line in lines) process.StandardInput.WriteLine(line);
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output + error.Result;
        }

        // The last "[show] NAME ..." line printed for that object.
        public static string Shown(string output, string name) =>
            output.Split('\n').Last(l => l.StartsWith($"[show] {name} "));
    }
}
