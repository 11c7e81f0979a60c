/*
 * Adds a Korean particle to a name, choosing one of each pair's two forms by whether the name's
 * last character ends in a final consonant. The two-argument method maps the requested particle
 * onto its pair and adds the result to the name. The three-argument method picks the form.
 */
namespace Peldavo
{
    public static class YuleKoreanPP
    {
        /// <summary>
        /// In each pair, VALUE1 follows a final consonant and VALUE2 follows a vowel, and the
        /// caller may pass either form.
        /// </summary>
        private const string KOREA_JONGSUNG1_VALUE1 = "을";
        private const string KOREA_JONGSUNG1_VALUE2 = "를";
        private const string KOREA_JONGSUNG2_VALUE1 = "이";
        private const string KOREA_JONGSUNG2_VALUE2 = "가";
        private const string KOREA_JONGSUNG3_VALUE1 = "은";
        private const string KOREA_JONGSUNG3_VALUE2 = "는";
        private const string KOREA_JONGSUNG4_VALUE1 = "과";
        private const string KOREA_JONGSUNG4_VALUE2 = "와";
        private const string KOREA_JONGSUNG5_VALUE1 = "이랑";
        private const string KOREA_JONGSUNG5_VALUE2 = "랑";
        private const string KOREA_JONGSUNG6_VALUE1 = "아";
        private const string KOREA_JONGSUNG6_VALUE2 = "야";
        private const string KOREA_JONGSUNG7_VALUE1 = "이네";
        private const string KOREA_JONGSUNG7_VALUE2 = "네";
        private const string KOREA_JONGSUNG8_VALUE1 = "이라";
        private const string KOREA_JONGSUNG8_VALUE2 = "라";
        private const string KOREA_JONGSUNG9_VALUE1 = "이에요";
        private const string KOREA_JONGSUNG9_VALUE2 = "에요";
        private const string KOREA_JONGSUNG10_VALUE1 = "이야";
        private const string KOREA_JONGSUNG10_VALUE2 = "야";

        /// <summary>
        /// An unknown pp is added unchanged. A known pp resolving to empty leaves the name bare, so
        /// "Player" with "을" stays "Player".
        /// </summary>
        public static string ConvertKoreaStringJongSung(string playerName, string pp)
        {
            string suffix = "";
            if (pp == KOREA_JONGSUNG1_VALUE1 || pp == KOREA_JONGSUNG1_VALUE2)
            {
                suffix = ConvertKoreaStringJongSung(playerName, KOREA_JONGSUNG1_VALUE1, KOREA_JONGSUNG1_VALUE2);
            }
            else if (pp == KOREA_JONGSUNG2_VALUE1 || pp == KOREA_JONGSUNG2_VALUE2)
            {
                suffix = ConvertKoreaStringJongSung(playerName, KOREA_JONGSUNG2_VALUE1, KOREA_JONGSUNG2_VALUE2);
            }
            else if (pp == KOREA_JONGSUNG3_VALUE1 || pp == KOREA_JONGSUNG3_VALUE2)
            {
                suffix = ConvertKoreaStringJongSung(playerName, KOREA_JONGSUNG3_VALUE1, KOREA_JONGSUNG3_VALUE2);
            }
            else if (pp == KOREA_JONGSUNG4_VALUE1 || pp == KOREA_JONGSUNG4_VALUE2)
            {
                suffix = ConvertKoreaStringJongSung(playerName, KOREA_JONGSUNG4_VALUE1, KOREA_JONGSUNG4_VALUE2);
            }
            else if (pp == KOREA_JONGSUNG5_VALUE1 || pp == KOREA_JONGSUNG5_VALUE2)
            {
                suffix = ConvertKoreaStringJongSung(playerName, KOREA_JONGSUNG5_VALUE1, KOREA_JONGSUNG5_VALUE2);
            }
            else if (pp == KOREA_JONGSUNG6_VALUE1 || pp == KOREA_JONGSUNG6_VALUE2)
            {
                // "야" is also pair 10's second form, but this branch is tested first, so "야"
                // always resolves as 아/야 and pair 10 is reached only through "이야".
                suffix = ConvertKoreaStringJongSung(playerName, KOREA_JONGSUNG6_VALUE1, KOREA_JONGSUNG6_VALUE2);
            }
            else if (pp == KOREA_JONGSUNG7_VALUE1 || pp == KOREA_JONGSUNG7_VALUE2)
            {
                suffix = ConvertKoreaStringJongSung(playerName, KOREA_JONGSUNG7_VALUE1, KOREA_JONGSUNG7_VALUE2);
            }
            else if (pp == KOREA_JONGSUNG8_VALUE1 || pp == KOREA_JONGSUNG8_VALUE2)
            {
                suffix = ConvertKoreaStringJongSung(playerName, KOREA_JONGSUNG8_VALUE1, KOREA_JONGSUNG8_VALUE2);
            }
            else if (pp == KOREA_JONGSUNG9_VALUE1 || pp == KOREA_JONGSUNG9_VALUE2)
            {
                suffix = ConvertKoreaStringJongSung(playerName, KOREA_JONGSUNG9_VALUE1, KOREA_JONGSUNG9_VALUE2);
            }
            else if (pp == KOREA_JONGSUNG10_VALUE1 || pp == KOREA_JONGSUNG10_VALUE2)
            {
                suffix = ConvertKoreaStringJongSung(playerName, KOREA_JONGSUNG10_VALUE1, KOREA_JONGSUNG10_VALUE2);
            }
            else
            {
                suffix = pp;
            }

            if (suffix != "")
                return playerName + suffix;
            else
                return playerName;
        }

        /// <summary>
        /// playerName must not be empty, because its last character is read directly.
        /// </summary>
        public static string ConvertKoreaStringJongSung(string playerName, string first, string second)
        {
            var lastWord = playerName.ToCharArray(playerName.Length - 1, 1);
            if (lastWord.Length > 0)
            {
                // The range 44032 to 55203 is the Unicode Hangul syllable block, and each syllable
                // falls in one of 28 final-consonant slots, where slot zero means none.
                if (lastWord[0] >= 44032 && lastWord[0] <= 55203)
                {
                    // For example, 김 is 44608, giving an offset of 576 and 576 % 28 = 16, so it
                    // takes the first form. 수 has offset 5656 and 5656 % 28 = 0, so it takes the
                    // second.
                    if ((lastWord[0] - 44032) % 28 <= 0)
                    {
                        return second;
                    }
                    else
                    {
                        return first;
                    }
                }
                else if (lastWord[0] == '0' || lastWord[0] == '1' || lastWord[0] == '3' ||
                         lastWord[0] == '6' || lastWord[0] == '7' || lastWord[0] == '8')
                {
                    // Digits whose Korean reading ends in a consonant (영, 일, 삼, 육, 칠, 팔) take the
                    // first form, and 2, 4, 5 and 9 take the second.
                    return first;
                }
                else if (lastWord[0] == '2' || lastWord[0] == '4' || lastWord[0] == '5' || lastWord[0] == '9')
                {
                    return second;
                }
            }

            // Any other last character, such as a Latin letter, yields no particle.
            return "";
        }
    }
}
