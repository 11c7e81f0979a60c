/*
 * Exposes script-expression functions: one returns the selected locale, or null when no
 * localization service is found, and one returns the player's name. The name comes from a custom
 * variable, then a text record, then a literal fallback, and can have a Korean particle added by
 * YuleKoreanPP.
 */
using Naninovel;
using UnityEngine;

namespace Peldavo
{
    [ExpressionFunctions]
    public static class YuleCustomFunctions
    {
        public static string CurrentLocale()
        {
            return Engine.GetService<ILocalizationManager>()?.SelectedLocale;
        }

        public static string PLAYER_NAME_VAR = "playerName";

        public static string pp(string pp = "")
        {
            var defaultName = Engine.GetService<ICustomVariableManager>().GetVariableValue(PLAYER_NAME_VAR);
            if (string.IsNullOrEmpty(defaultName))
            {
                defaultName = Engine.GetService<ITextManager>().GetRecordValue("T_DefaultName", "Script");
                if (string.IsNullOrEmpty(defaultName))
                {
                    defaultName = "Player";
                }
            }

            // An empty or omitted pp gives the bare name, and the name is never empty, so
            // YuleKoreanPP can always read its last character.
            if (string.IsNullOrEmpty(pp)) return defaultName;
            return YuleKoreanPP.ConvertKoreaStringJongSung(defaultName, pp);
        }
    }
}
