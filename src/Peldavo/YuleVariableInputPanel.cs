using Naninovel;
using Naninovel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Peldavo
{
    /// <summary>
    /// Input panel for a custom variable (the player's name): submitting stores the field's text in
    /// the variable and hides the panel.
    /// </summary>
    public class YuleVariableInputPanel : CustomUI
    {
        [SerializeField] private InputField inputField = default;
        [SerializeField] private string variableName = YuleCustomFunctions.PLAYER_NAME_VAR;

        public void HandleSubmit()
        {
            Engine.GetService<ICustomVariableManager>().SetVariableValue(variableName, inputField.text);
            Hide();
        }
    }
}
