// Stand-in for Naninovel's scripts, script player, commands, expressions and PlayScript; scripts: HostSettings.ScriptsRoot/*.nani.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Naninovel;

public class Script
{
    public Script(string name, string text)
    {
        Name = name;
        Lines = (text ?? "").Replace("\r", "").Split('\n');
    }

    public string Name { get; }
    public string[] Lines { get; }

    public static Script FromScriptText(string name, string scriptText) => new Script(name, scriptText);

    public int GetLineIndexForLabel(string label) =>
        Array.FindIndex(Lines, l => l.TrimStart().StartsWith("#") && l.Trim().Substring(1).Trim() == label);
}

public interface IScriptManager : IEngineService
{
    UniTask<IReadOnlyCollection<string>> LocateScriptsAsync();
    UniTask<Script> LoadScriptAsync(string name);
}

[InitializeAtRuntime]
public class ScriptManager : IScriptManager
{
    // Names are the paths under the scripts folder without the .nani extension.
    public async UniTask<IReadOnlyCollection<string>> LocateScriptsAsync()
    {
        var root = HostSettings.ScriptsRoot;
        if (string.IsNullOrEmpty(root) || !Directory.Exists(root)) return Array.Empty<string>();
        return Directory.GetFiles(root, "*.nani", SearchOption.AllDirectories)
            .Select(f => Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/'))
            .OrderBy(n => n, StringComparer.Ordinal).ToList();
    }

    public async UniTask<Script> LoadScriptAsync(string name)
    {
        var path = Path.Combine(HostSettings.ScriptsRoot ?? "", (name ?? "") + ".nani");
        if (string.IsNullOrEmpty(name) || !File.Exists(path))
            throw new InvalidOperationException($"Failed to load `{name}` script: no such file in the scripts folder.");
        return new Script(name, File.ReadAllText(path));
    }
}

public interface IScriptPlayer : IEngineService
{
    Script PlayedScript { get; }
    UniTask PreloadAndPlayAsync(string scriptName, string label = null);
    void Stop();
}

[InitializeAtRuntime]
public class ScriptPlayer : IScriptPlayer
{
    private int playId;

    // Cleared by Stop, kept when the script plays to its end.
    public Script PlayedScript { get; private set; }

    // Returns once the script started.
    public async UniTask PreloadAndPlayAsync(string scriptName, string label = null)
    {
        Script script;
        try
        {
            script = await Engine.GetService<IScriptManager>().LoadScriptAsync(scriptName);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return;
        }
        var start = string.IsNullOrEmpty(label) ? 0 : script.GetLineIndexForLabel(label);
        if (start < 0)
        {
            Debug.LogError($"Label `{label}` not found in `{scriptName}` script.");
            return;
        }
        Stop();
        var id = playId;
        PlayedScript = script;
        ScriptPlaylist.RunAsync(script, start, () => id != playId).Forget();
    }

    public void Stop()
    {
        playId++;
        PlayedScript = null;
    }

    public void ResetService() => Stop();
}

// Runs the lines in order: `@alias ...` runs the command (awaited), `# label` and `; comment` lines are skipped,
// other lines are printed with their {expressions} replaced, one frame each.
public class ScriptPlaylist
{
    private readonly Script script;

    public ScriptPlaylist(Script script)
    {
        this.script = script;
    }

    public UniTask ExecuteAsync(AsyncToken asyncToken = default) => RunAsync(script, 0, () => asyncToken.Canceled);

    internal static async UniTask RunAsync(Script script, int index, Func<bool> stopped)
    {
        for (; index < script.Lines.Length && !stopped(); index++)
        {
            var line = script.Lines[index].Trim();
            if (line.Length == 0 || line[0] == '#' || line[0] == ';') continue;
            if (line[0] != '@')
            {
                // A printed line takes the frame it is shown in.
                Debug.Log(Command.Substitute(line));
                await UniTask.NextFrame();
            }
            else if (Command.Parse(line) is Command command) await command.ExecuteAsync();
        }
    }
}

public interface ICommandParameter
{
    bool HasValue { get; }
}

public class StringParameter : ICommandParameter
{
    public string Value { get; set; }
    public bool HasValue => Value != null;
    public static implicit operator StringParameter(string value) => new StringParameter { Value = value };
    public static implicit operator string(StringParameter parameter) => parameter?.Value;
    public override string ToString() => Value;
}

public abstract class Command
{
    public const string NamelessParameterAlias = "";
    private static List<Type> typesSource;
    private static Dictionary<string, Type> commandTypes;
    public abstract UniTask ExecuteAsync(AsyncToken asyncToken = default);
    protected bool Assigned(ICommandParameter parameter) => parameter != null && parameter.HasValue;

    // `@alias value name:value name:"quoted value"`: names match the StringParameter fields ignoring case, others go to the nameless one.
    internal static Command Parse(string line)
    {
        if (typesSource != Engine.Types)
        {
            typesSource = Engine.Types;
            commandTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            foreach (var type in typesSource.Where(t => !t.IsAbstract && typeof(Command).IsAssignableFrom(t)))
                foreach (var alias in type.GetCustomAttributes<CommandAliasAttribute>().Select(a => a.Alias).Append(type.Name))
                    commandTypes.TryAdd(alias, type);
        }
        var tokens = Regex.Matches(line.Substring(1), "(?:\"[^\"]*\"|[^\\s\"])+").Select(m => m.Value).ToList();
        if (tokens.Count == 0 || !commandTypes.TryGetValue(tokens[0], out var commandType))
        {
            Debug.LogError($"Unknown command: {line}");
            return null;
        }
        var command = (Command)Activator.CreateInstance(commandType);
        // Only public StringParameter fields take values; a field of any other parameter type is
        // never set from the line here, whereas Naninovel also parses integer, decimal, boolean
        // and other parameter kinds.
        var fields = commandType.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.FieldType == typeof(StringParameter)).ToList();
        string Alias(FieldInfo f) => f.GetCustomAttribute<ParameterAliasAttribute>()?.Alias;
        foreach (var token in tokens.Skip(1))
        {
            var named = Regex.Match(token, @"^(\w+):(.*)$");
            var field = named.Success ? fields.FirstOrDefault(f => string.Equals(f.Name, named.Groups[1].Value, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Alias(f), named.Groups[1].Value, StringComparison.OrdinalIgnoreCase) && Alias(f) != "") : null;
            var value = field != null ? named.Groups[2].Value : token;
            field ??= fields.FirstOrDefault(f => Alias(f) == NamelessParameterAlias);
            if (field == null)
            {
                Debug.LogWarning($"@{tokens[0]} has no parameter for `{token}`.");
                continue;
            }
            if (value.Length >= 2 && value[0] == '"' && value[^1] == '"') value = value[1..^1];
            field.SetValue(command, new StringParameter { Value = Substitute(value) });
        }
        return command;
    }

    // {name}: the custom variable; {Function("arg", ...)}: that public static method of an [ExpressionFunctions] class.
    internal static string Substitute(string text) => Regex.Replace(text, @"\{([^{}]*)\}", m => Evaluate(m.Groups[1].Value.Trim()));

    private static string Evaluate(string expression)
    {
        // Anything but a single call is looked up as a variable name, so `{score + 1}` asks for a
        // variable literally named `score + 1`, whereas Naninovel evaluates the arithmetic.
        var call = Regex.Match(expression, @"^(\w+)\s*\((.*)\)$");
        if (!call.Success) return Engine.GetService<ICustomVariableManager>()?.GetVariableValue(expression) ?? "";
        var args = Regex.Matches(call.Groups[2].Value, "\"([^\"]*)\"|[^,\\s]+").Select(a => a.Groups[1].Success ? a.Groups[1].Value : a.Value).ToArray();
        var method = Engine.Types.Where(t => t.IsDefined(typeof(ExpressionFunctionsAttribute), false))
            .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
            .FirstOrDefault(mi => mi.Name == call.Groups[1].Value && mi.GetParameters().Length >= args.Length
                && mi.GetParameters().Count(p => !p.IsOptional) <= args.Length);
        if (method == null)
        {
            Debug.LogError($"Unknown expression function: {expression}");
            return "";
        }
        var values = method.GetParameters().Select((p, i) => i < args.Length
            ? Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture) : p.DefaultValue);
        return method.Invoke(null, values.ToArray())?.ToString() ?? "";
    }
}

public class PlayScript : MonoBehaviour
{
    public string scriptName;
    public string scriptText;
    public void Play() => PlayAsync().Forget();

    private async UniTask PlayAsync()
    {
        if (!string.IsNullOrEmpty(scriptName)) await Engine.GetService<IScriptPlayer>().PreloadAndPlayAsync(scriptName);
        else if (!string.IsNullOrEmpty(scriptText)) await new ScriptPlaylist(Script.FromScriptText($"`{name}` generated script", scriptText)).ExecuteAsync();
        else Debug.LogError($"PlayScript on `{name}` has no script name or text.");
    }
}
