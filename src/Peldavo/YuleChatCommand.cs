/*
 * Implements the @chat script command. It forwards one of three fixed instructions, by method
 * name, to the panel of the text printer actor named "Chat" using Unity's SendMessage.
 */
using Naninovel;

namespace Peldavo
{
    [CommandAlias("chat")]
    public class YuleChatCommand : Command
    {
        public const string KIDOKU = "kidoku";
        public const string SCROLL_UP = "scroll_up";
        public const string SCROLL_DOWN = "scroll_down";
        public StringParameter Cmd;

        public override UniTask ExecuteAsync (AsyncToken asyncToken = default)
        {
            asyncToken.ThrowIfCanceled();

            var manager = Engine.GetService<ITextPrinterManager>();
            var printer = manager.GetActor("Chat");
            Naninovel.UI.UITextPrinterPanel printerPanel = null;

            // Each failed check logs an error and returns a completed task instead of throwing, so
            // the script keeps running.
            if (printer == null) { 
                UnityEngine.Debug.LogError("TextPrinter [Chat] not found");
                return UniTask.CompletedTask;
            }
            if (!(printer is UITextPrinter)) { 
                UnityEngine.Debug.LogError("TextPrinter [Chat] not UITextPrinter");
                return UniTask.CompletedTask;
            }
            if (!Assigned(Cmd)) { 
                UnityEngine.Debug.LogError("Cmd not defined in @chat command");
                return UniTask.CompletedTask;
            }
            printerPanel = (printer as UITextPrinter).PrinterPanel;
            var cmd = Cmd.Value;
            UnityEngine.Debug.Log(cmd);
                
            // Any other value matches no branch and is only logged above.
            if (cmd == KIDOKU) {
                // SendMessage calls a method with this name on the components of the panel's
                // GameObject. With the default options, Unity logs an error if no component has
                // such a method.
                printerPanel.SendMessage("SetKidoku");
            }
            else if (cmd == SCROLL_UP) {
                printerPanel.SendMessage("SetScrollUp");
            }
            else if (cmd == SCROLL_DOWN) {
                printerPanel.SendMessage("SetScrollDown");
            }

            return UniTask.CompletedTask;
        }

    }
}
