/*
 * A title-menu button that hides the title UI and enters trip mode by running a SwitchToTripMode
 * command with the configured level name. Awake caches the engine services and looks for the title
 * menu first among parent objects, then through the UI manager. The click handler repeats that
 * lookup if the menu is still missing.
 */
using Naninovel;
using Naninovel.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using Peldavo;

//开始游戏按钮(button版,静态标签获取）
public class StartTripModeButton : ScriptableButton
{
    public string playerLevel = "SOLO";  //传入gamesetting的Levelname，不能使用title级别
    public string playerStartRoadId = "sw_49";  //如果在json里带入了，则会覆盖这个初始值


    [TooltipAttribute("Services to exclude from state reset when starting a new game.")]
    [SerializeField] private string[] excludeFromReset = { };

    IScriptPlayer scriptPlayer;
    IStateManager stateManager;
    IScriptManager scriptManager;
    IUIManager uiManager;
    ITitleUI titleMenu;

    protected override void Awake ()
    {
        base.Awake();

        scriptManager = Engine.GetService<IScriptManager>();
        scriptPlayer = Engine.GetService<IScriptPlayer>();
        stateManager = Engine.GetService<IStateManager>();
        uiManager = Engine.GetService<IUIManager>();
        titleMenu = GetComponentInParent<TitleMenu>();

        if (titleMenu == null)
            titleMenu = uiManager.GetUI<ITitleUI>();
    }

    protected override void Start ()
    {
        base.Start();
    }

    protected override async void OnButtonClick ()
    {
        //按钮为启动游戏按钮(title界面), 被model控制激活

        //关闭标题UI
        if (titleMenu == null)
            titleMenu = uiManager.GetUI<ITitleUI>();
        titleMenu?.Hide();

        //进入RPG游戏
        
        //User Defined Path
        TripSingleton.Instance.SetRoadId(playerStartRoadId);  //因为这里是独立的设置
        // Setting NONE here means SwitchToTripMode reads NONE as the previous level when it
        // compares levels and logs a change.
        TripSingleton.Instance.SetLevel(Level.NONE); //change to NONE
        // The command's ExecuteAsync returns a completed task while its loading work continues, so
        // this await does not wait for TripScene.
        await new SwitchToTripMode() { LevelName = playerLevel }.ExecuteAsync();
    }
}
