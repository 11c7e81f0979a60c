/*
 * A script command that logs its Cmd argument and, only for delete_all_save, wipes PlayerPrefs. A
 * missing Cmd logs an error, and any other value finishes with no effect.
 */
using Naninovel;
using UnityEngine;

namespace Peldavo
{
    [CommandAlias("yuledev")]
    public class YuleDevCommand : Command
    {
        public StringParameter Cmd;

        public override UniTask ExecuteAsync(AsyncToken asyncToken = new AsyncToken())
        {
            asyncToken.ThrowIfCanceled();
            
            if (!Assigned(Cmd))
            {
                Debug.LogError("Cmd not defined in @yuledev command");
                return UniTask.CompletedTask;
            }
            
            var cmd = Cmd.Value;
            Debug.Log(cmd);
            if (cmd == "delete_all_save")
            {
                // DeleteAll removes every PlayerPrefs key the app has written, so settings are
                // erased along with any saves.
                PlayerPrefs.DeleteAll();
                Debug.Log("PlayerPrefs.DeleteAll ... delete all saves and settings");
            }

            return UniTask.CompletedTask;
        }
    }
}
