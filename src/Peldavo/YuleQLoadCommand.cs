/*
 * Naninovel script command, used as @qload, that starts a quick load of the game state and
 * completes at once without waiting for the load.
 */
using UnityEngine;
using Naninovel;
using Naninovel.Commands;

namespace Peldavo {
    [CommandAlias("qload")]
    public class YuleQLoadCommand : Command
    {
        public StringParameter Cmd;

        public override UniTask ExecuteAsync(AsyncToken asyncToken = default)
        {
            asyncToken.ThrowIfCanceled();

            QuickLoadAsync();  
            return UniTask.CompletedTask; 
        }


        /// <summary>
        /// The method is async void, so the command's caller never observes the load's completion
        /// or its exceptions.
        /// </summary>
        async void QuickLoadAsync() 
        {
            await Naninovel.Engine.GetService<Naninovel.IStateManager>().QuickLoadAsync();
        }


    }
}
