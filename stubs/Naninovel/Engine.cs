// Stand-in for Naninovel's Engine, configurations and attributes; HostSettings: the host's settings (stand-in only).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Naninovel;

public static class HostSettings
{
    public static string ScriptsRoot { get; set; }
    public static string Locale { get; set; } = "en";
    public static float SfxVolume { get; set; } = 1f;
    public static bool EnableDevelopmentConsole { get; set; }
}

public interface IEngineService
{
    UniTask InitializeServiceAsync() => UniTask.CompletedTask;

    void ResetService() { }
}

public static class Engine
{
    private static readonly List<IEngineService> services = new();
    private static readonly Dictionary<Type, object> configurations = new();
    private static List<Type> types;
    public static event Action OnInitializationFinished;

    public static bool Initialized { get; private set; }

    internal static IReadOnlyList<IEngineService> Services => services;

    // Types of the stand-in and of every loaded assembly built against it (the game's among them).
    internal static List<Type> Types => types ??= AppDomain.CurrentDomain.GetAssemblies()
        .Where(a => !a.IsDynamic && (a == typeof(Engine).Assembly
            || a.GetReferencedAssemblies().Any(n => n.Name == typeof(Engine).Assembly.GetName().Name)))
        .SelectMany(a => a.GetTypes()).ToList();

    // Creates the [InitializeAtRuntime] services by priority (an override type is replaced) and initializes them.
    public static async UniTask InitializeAsync()
    {
        Initialized = false;
        services.Clear();
        configurations.Clear();
        types = null;
        var found = Types.Where(t => !t.IsAbstract && typeof(IEngineService).IsAssignableFrom(t))
            .Select(t => (type: t, attr: t.GetCustomAttribute<InitializeAtRuntimeAttribute>(false)))
            .Where(x => x.attr != null).ToList();
        found.RemoveAll(x => found.Any(o => o.attr.OverrideType == x.type));
        foreach (var (type, _) in found.OrderBy(x => x.attr.Priority))
        {
            var ctor = type.GetConstructors()[0];
            var args = ctor.GetParameters().Select(p => services.FirstOrDefault(p.ParameterType.IsInstanceOfType) ?? GetConfiguration(p.ParameterType));
            services.Add((IEngineService)ctor.Invoke(args.ToArray()));
        }
        foreach (var service in services.ToList()) await service.InitializeServiceAsync();
        Initialized = true;
        OnInitializationFinished?.Invoke();
    }

    public static T GetService<T>() where T : class => services.OfType<T>().FirstOrDefault();
    public static bool TryGetService<T>(out T service) where T : class => (service = GetService<T>()) != null;
    public static T GetConfiguration<T>() where T : class => (T)GetConfiguration(typeof(T));

    /// <summary>
    /// A configuration here is a default instance created on first request and kept until the next
    /// InitializeAsync clears it, unlike Naninovel, which takes each configuration from the
    /// project's configuration assets.
    /// </summary>
    private static object GetConfiguration(Type type)
    {
        if (!configurations.TryGetValue(type, out var configuration))
            configurations[type] = configuration = Activator.CreateInstance(type);
        return configuration;
    }

    public static void Reset()
    {
        foreach (var service in services.ToList()) service.ResetService();
    }
}

public class EngineConfiguration
{
    public bool EnableDevelopmentConsole = HostSettings.EnableDevelopmentConsole;
}

public class StateConfiguration
{
    public string QuickSaveSlotMask = "QuickSave{0}";
}

[AttributeUsage(AttributeTargets.Class)]
public class InitializeAtRuntimeAttribute(int priority = 0, Type @override = null) : Attribute
{
    public int Priority { get; } = priority;
    public Type OverrideType { get; } = @override;
}

[AttributeUsage(AttributeTargets.Class)]
public class DontResetAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class CommandAliasAttribute(string alias) : Attribute
{
    public string Alias { get; } = alias;
}

// A command parameter's name in scripts; Command.NamelessParameterAlias marks the nameless parameter.
[AttributeUsage(AttributeTargets.Field)]
public class ParameterAliasAttribute(string alias) : Attribute
{
    public string Alias { get; } = alias;
}

[AttributeUsage(AttributeTargets.Class)]
public class ExpressionFunctionsAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public class ManagedTextAttribute(string category = "Uncategorized") : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public class ResourcePopupAttribute(string category, string pathPrefix = null, string emptyOption = null) : Attribute { }
