// Stand-in for Naninovel's built-in commands @bgm, @stopBgm, @toast, @openURL, @unlock, @showUI, @goto, @set (Naninovel.Commands).
using UnityEngine;

namespace Naninovel.Commands;

[CommandAlias("bgm")]
public class PlayBgm : Command
{
    [ParameterAlias(NamelessParameterAlias)]
    public StringParameter BgmPath;

    public override UniTask ExecuteAsync(AsyncToken asyncToken = default)
    {
        if (Assigned(BgmPath)) Engine.GetService<IAudioManager>().PlayBgm(BgmPath);
        else Debug.LogError("@bgm needs a track path.");
        return UniTask.CompletedTask;
    }
}

[CommandAlias("stopBgm")]
public class StopBgm : Command
{
    [ParameterAlias(NamelessParameterAlias)]
    public StringParameter BgmPath;

    public override UniTask ExecuteAsync(AsyncToken asyncToken = default)
    {
        Engine.GetService<IAudioManager>().StopBgm(BgmPath);
        return UniTask.CompletedTask;
    }
}

[CommandAlias("toast")]
public class ShowToast : Command
{
    [ParameterAlias(NamelessParameterAlias)]
    public StringParameter Message;

    public override UniTask ExecuteAsync(AsyncToken asyncToken = default)
    {
        // This only logs the message, whereas Naninovel's @toast shows it in a toast UI.
        Debug.Log("Toast: " + Message);
        return UniTask.CompletedTask;
    }
}

[CommandAlias("openURL")]
public class OpenURL : Command
{
    [ParameterAlias(NamelessParameterAlias)]
    public StringParameter URL;

    public override UniTask ExecuteAsync(AsyncToken asyncToken = default)
    {
        if (Assigned(URL)) Application.OpenURL(URL);
        else Debug.LogError("@openURL needs a URL.");
        return UniTask.CompletedTask;
    }
}

[CommandAlias("unlock")]
public class UnlockItem : Command
{
    [ParameterAlias(NamelessParameterAlias)]
    public StringParameter Id;

    public override UniTask ExecuteAsync(AsyncToken asyncToken = default)
    {
        if (Assigned(Id)) Engine.GetService<IUnlockableManager>().UnlockItem(Id);
        else Debug.LogError("@unlock needs an item id.");
        return UniTask.CompletedTask;
    }
}

[CommandAlias("showUI")]
public class ShowUI : Command
{
    [ParameterAlias(NamelessParameterAlias)]
    public StringParameter UIName;

    public override UniTask ExecuteAsync(AsyncToken asyncToken = default)
    {
        var ui = Engine.GetService<IUIManager>().GetUI(UIName);
        if (ui != null) ui.Show();
        else Debug.LogError($"@showUI: no UI {UIName}.");
        return UniTask.CompletedTask;
    }
}

// `@goto script.label`, `@goto script` or `@goto .label` (a label of the script playing).
[CommandAlias("goto")]
public class Goto : Command
{
    [ParameterAlias(NamelessParameterAlias)]
    public StringParameter Path;

    public override async UniTask ExecuteAsync(AsyncToken asyncToken = default)
    {
        var player = Engine.GetService<IScriptPlayer>();
        string path = Path, scriptName = path;
        var dot = path?.IndexOf('.') ?? -1;
        if (dot >= 0) scriptName = dot == 0 ? player.PlayedScript?.Name : path.Substring(0, dot);
        if (string.IsNullOrEmpty(scriptName))
        {
            Debug.LogError($"@goto {Path}: no script to go to.");
            return;
        }
        await player.PreloadAndPlayAsync(scriptName, dot < 0 ? null : path.Substring(dot + 1));
    }
}

// `@set name=value`: sets that custom variable (a quoted value loses its quotes).
[CommandAlias("set")]
public class SetCustomVariable : Command
{
    [ParameterAlias(NamelessParameterAlias)]
    public StringParameter Expression;

    public override UniTask ExecuteAsync(AsyncToken asyncToken = default)
    {
        var eq = Assigned(Expression) ? Expression.Value.IndexOf('=') : -1;
        // The value is stored as plain text and not evaluated, so `@set a=b+1` stores b+1, whereas
        // Naninovel evaluates the expression.
        if (eq > 0) Engine.GetService<ICustomVariableManager>().SetVariableValue(Expression.Value[..eq].Trim(), Expression.Value[(eq + 1)..].Trim().Trim('"'));
        else Debug.LogError("@set needs name=value.");
        return UniTask.CompletedTask;
    }
}
