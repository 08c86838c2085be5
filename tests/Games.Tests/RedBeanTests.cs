/*
 * Plays the RedBean porridge game: a saealsim shape is chosen, the pot is stirred with the shake
 * button, and the result shows the dish with that shape. The stirring target comes from a setting
 * file under StreamingAssets, written as "key | value". Choosing a shape is required before moving
 * on, and the result appears 0.6 seconds after the last stir.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class RedBeanTests
    {
        /// <summary>
        /// Each click is one stir, which fires the pot's shake trigger.
        /// </summary>
        static Game Stirred(Game g, int times)
        {
            for (int i = 0; i < times; i++) g.Do("click ShakeButton");
            return g;
        }

        [Fact]
        public void TheChosenSaealsimGoesIntoEveryBowl()
        {
            // Without a chosen shape, Step3's next button raises the alert and the bowls stay
            // hidden.
            var g = new Game("RedBean").Do("click StartButton", "click Step3NextButton");
            Assert.Equal("새알심 모양을 선택해주세요.", g.Text("AlertText"));
            Assert.False(g.Active("Bowl1"));
            // Choosing shape 2 sets the texture in every bowl's Saealsim, checked here on Bowl1
            // and Bowl3.
            g.Do("click AlertCloseButton", "click Saealsims/2");
            Assert.True(g.Active("Saealsims/2/Mask/Selected"));
            Assert.Equal("별 새알심", g.Get<RawImage>("Bowl3/Saealsim").texture.name);
            Assert.Equal("별 새알심", g.Get<RawImage>("Bowl1/Saealsim").texture.name);
            g.Do("click Step3NextButton");
            Assert.True(g.Active("Step4"));
        }

        [Fact]
        public void ThirtyStirsShowTheResultWithTheChosenSaealsim()
        {
            var g = Stirred(new Game("RedBean").Do("click StartButton", "click Saealsims/1", "click Step3NextButton"), 2);
            // The default target is 30 stirs. After 2 stirs the count reads 02 and the remaining
            // count 28회, that is 30 − 2.
            Assert.Equal("팥죽을 30번 저으면\n다음으로 넘어가요.", g.Text("ShakeCountText"));
            Assert.Equal("02", g.Text("Text_ShakeCount"));
            Assert.Equal("28회", g.Text("Text_TargetCount"));
            Assert.Equal(new[] { "shake", "shake" }, g.Get<Animator>("Pot").triggers);
            // The thirtieth stir ends the step. The result object shown belongs to shape index 1,
            // not to the other shapes.
            Stirred(g, 28).Do("wait 0.6");
            Assert.True(g.Active("Result"));
            Assert.True(g.Active("팥죽 하트 새알심"));
            Assert.False(g.Active("팥죽 별 새알심"));
        }

        [Fact]
        public void TheSettingSetsTheStirsAndRestartReturnsToTheIntro()
        {
            // cook_shake_count | 3 lowers the target, so 2 stirs leave 01회, and one more stir
            // reaches the result.
            using (Game.Data("StreamingAssets/RedBean/setting.txt", "cook_shake_count | 3\n"))
            {
                var g = new Game("RedBean").Do("click ManualButton");
                Assert.True(g.Active("Manual"));
                g.Do("click ManualCloseButton");
                Assert.False(g.Active("Manual"));
                Stirred(g.Do("click StartButton", "click Saealsims/0", "click Step3NextButton"), 2);
                Assert.Equal("팥죽을 3번 저으면\n다음으로 넘어가요.", g.Text("ShakeCountText"));
                Assert.Equal("01회", g.Text("Text_TargetCount"));
                Stirred(g, 1).Do("wait 0.6");
                Assert.True(g.Active("팥죽 동그란 새알심"));
                g.Do("click RestartButton");
                Assert.True(g.Active("Intro"));
                Assert.False(g.Active("Result"));
            }
        }
    }
}
