/*
 * Checks two pieces of game logic directly, without starting the game: JsonHelper writing an array
 * and reading it back, and YuleKoreanPP picking the particle form that fits a name.
 */
using Peldavo;
using Xunit;

namespace Tests
{
    public class PureLogicTests
    {
        // J37
        [Fact]
        public void JsonHelperRoundTripsAnArray()
        {
            var json = JsonHelper.ToJson(new[] { new SpotState { nodeid = "vik", state = 2 }, new SpotState { nodeid = "myvatn", state = 1 } });
            // The array is written as the value of an Items key.
            Assert.Equal("{\"Items\":[{\"nodeid\":\"vik\",\"state\":2},{\"nodeid\":\"myvatn\",\"state\":1}]}", json);
            var back = JsonHelper.FromJson<SpotState>(json);
            Assert.Equal(new[] { "vik", "myvatn" }, new[] { back[0].nodeid, back[1].nodeid });
            Assert.Equal(2, back[0].state);
        }

        // J34: the particle fits the name's last sound; either form may be asked for.
        [Theory]
        [InlineData("민준", "을", "민준을")]
        [InlineData("지수", "을", "지수를")]
        [InlineData("지수", "를", "지수를")]
        [InlineData("Yule", "을", "Yule")]
        [InlineData("R2", "은", "R2는")]
        [InlineData("R1", "은", "R1은")]
        [InlineData("지수", "야", "지수야")]
        [InlineData("민준", "께", "민준께")]
        public void KoreanParticleFitsTheName(string name, string particle, string expected)
        {
            // The cases fix that a name ending in Latin letters, such as Yule, comes back without
            // a particle, while R2 and R1 take different forms.
            Assert.Equal(expected, YuleKoreanPP.ConvertKoreaStringJongSung(name, particle));
        }
    }
}
