/*
 * Load restores the latest quick save through the engine's state manager.
 */
using UnityEngine;
using Naninovel;

//读取上次存档，为返回主菜单功能而使用。
public class LoadLastQuickSave : MonoBehaviour
{
    public void Load()
    {
        //快速存档槽
        Engine.GetService<IStateManager>().QuickLoadAsync();
    }
}
