/*
 * Plays SpotTheDifference by clicking checker objects that mark the differences, and checks the
 * score, energy, marks and end effects. A difference counts when its checker is clicked in either
 * picture. Both pictures then get a success mark, and the checker with that index is hidden in
 * each. A click on a picture away from a checker costs one energy and shows a wrong icon that
 * fades and is destroyed. The last test supplies a settings file through Game.Data so that the
 * stage lasts three seconds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class SpotTheDifferenceTests
    {
        /// <summary>
        /// Counts the lit energy slots. Each child of Energy must have an Active child, or Find
        /// returns null and the property access throws.
        /// </summary>
        static int Energy(Game g) => g.Obj("Energy").transform.Cast<Transform>().Count(t => t.Find("Active").gameObject.activeSelf);

        /// <summary>
        /// Matches the exact clone name, so only success marks are counted and wrong icons are not.
        /// </summary>
        static int Marks(Game g, string side) =>
            g.Obj(side).transform.Cast<Transform>().Count(t => t.name == "dummyIconSuccess(Clone)");

        [Fact]
        public void FindingEveryDifferenceInEitherPictureEndsInSuccess()
        {
            var g = new Game("SpotTheDifference").Do("click StartButton");
            Assert.True(g.Active("Picture_Hanok(Clone)"));
            Assert.Equal(3, Energy(g));
            Assert.Equal("남은 시간 02 : 00", g.Text("TimerText"));
            Assert.Equal("0/5", g.Text("ScoreText"));

            // A checker clicked in the sub picture marks both pictures and hides checker 1 in
            // each.
            g.Do("click Picture_Sub/Checker_1");
            Assert.Equal("1/5", g.Text("ScoreText"));
            Assert.Equal(1, Marks(g, "Picture_Main"));
            Assert.Equal(1, Marks(g, "Picture_Sub"));
            Assert.False(g.Obj("Picture_Main/Checker_1").activeSelf);
            Assert.False(g.Obj("Picture_Sub/Checker_1").activeSelf);

            g.Do("click Picture_Main/Checker_2");
            Assert.Equal("2/5", g.Text("ScoreText"));
            // Checkers 0 to 4 give 5/5 with no wrong clicks, so energy stays at 3.
            g.Do("click Picture_Sub/Checker_0", "click Picture_Main/Checker_3", "click Picture_Sub/Checker_4");
            Assert.Equal("5/5", g.Text("ScoreText"));
            Assert.Equal(3, Energy(g));
            // The success effect appears only after about a second.
            g.Do("wait 1");
            Assert.True(g.Active("SuccessEffect"));
            Assert.False(g.Active("FailEffect"));
            Assert.Empty(g.Player.Errors);
        }

        [Fact]
        public void AWrongClickShowsAFadingXAndCostsEnergyUntilTheGameFails()
        {
            // Clicking Picture_Main itself, not a checker, counts as a wrong click.
            var g = new Game("SpotTheDifference").Do("click StartButton", "click Picture_Main");
            Assert.Equal(2, Energy(g));
            GameObject x = g.Obj("dummyIconWrong(Clone)");
            Assert.True(x.activeInHierarchy);
            // At 1.25 s the icon is partly faded. By 1.75 s it is destroyed, which Unity's
            // overloaded == reports as null.
            g.Do("wait 1.25");
            Assert.InRange(x.GetComponent<CanvasGroup>().alpha, 0.1f, 0.9f);
            g.Do("wait 0.5");
            Assert.True(x == null);

            // Two more wrong clicks bring energy to 0, after which a correct checker click no
            // longer scores.
            g.Do("click Picture_Sub", "click Picture_Main");
            Assert.Equal(0, Energy(g));
            g.Do("click Picture_Sub/Checker_0");
            Assert.Equal("0/5", g.Text("ScoreText"));
            g.Do("wait 1");
            Assert.True(g.Active("FailEffect"));
        }

        [Fact]
        public void TheSettingsSetTheTimeThatEndsTheGameAndRestartStartsAfresh()
        {
            using (Game.Data("Resources/SpotTheDifference/setting.txt", "# short\nstage_duration | 3\n"))
            {
                var g = new Game("SpotTheDifference").Do("click ManualButton");
                Assert.True(g.Active("Manual"));
                g.Do("click ManualCloseButton");
                Assert.False(g.Active("Manual"));

                g.Do("click StartButton");
                Assert.Equal("남은 시간 00 : 03", g.Text("TimerText"));
                // One find and one wrong click, then 4 seconds pass the 3-second limit, so the
                // timeout alone ends the game in failure.
                g.Do("click Picture_Sub/Checker_0", "click Picture_Main", "wait 4");
                Assert.True(g.Active("FailEffect"));

                // A new start after restart restores full energy and a zero score.
                g.Do("click RestartButton");
                Assert.True(g.Active("Intro"));
                g.Do("click StartButton");
                Assert.Equal(3, Energy(g));
                Assert.Equal("0/5", g.Text("ScoreText"));
            }
        }
    }
}
