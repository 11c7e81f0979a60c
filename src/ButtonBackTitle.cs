/*
 * Handles a click that returns to the main menu: it loads MainScene, then has the engine's script
 * player preload and play the startgame script.
 */
using UnityEngine;
using Naninovel;
using Naninovel.UI;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

//开始游戏按钮(tmpro版, script版)
public class ButtonBackTitle : MonoBehaviour
{
    public UnityEngine.UI.Button backButton;   //返回主菜单按键
    
    private void Start()
    {
        Debug.Log("test!");
    }

    public void TaskOnClick() //返回主菜单
    {
        Debug.Log("You have clicked the button!");
        SceneManager.LoadScene("MainScene");
        // The returned task is not awaited, so the handler returns while the script is still
        // loading.
        Engine.GetService<IScriptPlayer>().PreloadAndPlayAsync("startgame");
    }
}
