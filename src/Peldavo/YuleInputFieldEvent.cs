/*
 * When the input field's text contains a newline, the newline is removed and the change counts as
 * a submit on the parent YuleVariableInputPanel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Peldavo
{
    public class YuleInputFieldEvent : MonoBehaviour
    {
        public void OnValueChanged()
        {
            var text = GetComponent<InputField>().text;
            if (text.IndexOf("\n") != -1)
            {
                GetComponent<InputField>().text = text.Replace("\n", "");
                GetComponentInParent<YuleVariableInputPanel>().HandleSubmit();
            }
        }
    }
}
