/*
 * Throws the yut sticks in YutDivination with Space, three throws per reading, and checks each
 * throw's sticks, bubble text and the divination looked up from the three throws. Throws lists the
 * five throw names so that an index maps through {1,2,3,4,0} to the number of flat sticks. Thrown
 * presses Space and waits 1.6 s for the throw to settle. The second test fixes the seed and checks
 * that the GameManager data covers every three-throw code.
 */
using System.Linq;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class YutDivinationTests
    {
        static readonly string[] Throws = { "도", "개", "걸", "윷", "모" };

        static Game Thrown(Game g) => g.Do("key Space", "wait 1.6");

        [Fact]
        public void ThreeThrowsEachTurnTheSticksToMatch()
        {
            var g = new Game("YutDivination").Do("click StartButton");
            Assert.True(g.Active("ThrowButton"));
            Assert.False(g.Active("YutResultPanel"));
            for (int i = 0; i < 3; i++)
            {
                Thrown(g);
                string thrown = g.Text("YutResultText");
                Assert.Contains(thrown, Throws);
                // Counts flat sprites among Yut1 to Yut4. 걸 is index 2 and needs three flat
                // sticks; 모 is index 4 and needs none.
                int flat = Enumerable.Range(1, 4).Count(n => g.Get<Image>("Yut" + n).sprite.name == "yut_flat");
                Assert.Equal(new[] { 1, 2, 3, 4, 0 }[System.Array.IndexOf(Throws, thrown)], flat);
                float tilt = g.Obj("Yut1").transform.localEulerAngles.z;
                // Requires a tilt within about 30 degrees of upright. Unity reports 0..360, so a
                // tilt of -30 reads as 330.
                Assert.True(tilt <= 29 || tilt >= 330);
                Assert.Equal(thrown, g.Text("BubbleResult"));
                // 걸 and 윷 end in a consonant, so they take 이 while the others take 가.
                Assert.Equal(thrown == "걸" || thrown == "윷" ? "이 나왔어요!" : "가 나왔어요!", g.Obj("BubbleText").GetComponent<Text>().text);
                Assert.Equal(i < 2 ? "다음 윷 던지기" : "결과 확인하기", g.Text("NextButtonText"));
                g.Do("click NextButton");
                Assert.Equal(thrown, g.Text("Throw" + (i + 1)));
            }
        }

        [Fact]
        public void TheResultShowsTheDivinationOfTheThreeThrows()
        {
            var g = new Game("YutDivination", seed: 7).Do("click StartButton");
            for (int i = 0; i < 3; i++) Thrown(g).Do("click NextButton");
            // Builds the lookup code from the three throws. 윷 is written as 모 here, so codes use
            // only 도개걸모, giving 4³ = 64 codes.
            string code = string.Concat(Enumerable.Range(1, 3).Select(i => g.Text("Throw" + i))).Replace("윷", "모");
            // The description is read only after 3.5 s.
            g.Do("wait 3.5");
            var datas = g.Get<YutDivination.GameManager>("GameManager").datas;
            Assert.Equal(datas.Single(d => d.code == code).result, g.Text("Description"));
            Assert.Equal("yut_" + g.Text("Throw1"), g.Get<Image>("ResultImage1").sprite.name);

            // Each of the 64 codes must appear exactly once, be the concatenation of its three
            // parts and have its own distinct result.
            var codes = from a in "도개걸모" from b in "도개걸모" from c in "도개걸모" select $"{a}{b}{c}";
            Assert.Equal(codes.OrderBy(c => c), datas.Select(d => d.code).OrderBy(c => c));
            Assert.All(datas, d => Assert.Equal(d.code, d.code1 + d.code2 + d.code3));
            Assert.Equal(64, datas.Select(d => d.result).Distinct().Count());
        }

        [Fact]
        public void ManualAndHomeStartANewReading()
        {
            var g = new Game("YutDivination").Do("click ManualButton");
            Assert.True(g.Active("Manual"));
            g.Do("click ManualCloseButton", "click StartButton");
            for (int i = 0; i < 3; i++) Thrown(g).Do("click NextButton");
            // Home after the result, then a new start, clears the throw slots to "?" and resets
            // the button text for the first throw.
            g.Do("wait 1.1", "click HomeButton");
            Assert.True(g.Active("Intro"));
            g.Do("click StartButton");
            Assert.Equal("?", g.Text("Throw1"));
            Thrown(g);
            Assert.Equal("다음 윷 던지기", g.Text("NextButtonText"));
        }
    }
}
