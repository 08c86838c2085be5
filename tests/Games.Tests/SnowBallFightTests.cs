/*
 * Plays SnowBallFight. Snowballs spawn outside the arena after a 4-second countdown and fly inward
 * at the character, which arrow keys move within bounds. A hit removes a heart and freezes play
 * briefly, and losing the last heart shows the survival time as mm:ss. The setting file is read
 * from StreamingAssets/SnowballFight as "key | value", and the manual pauses both time and
 * snowballs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class SnowBallFightTests
    {
        /// <summary>
        /// Only active children of Arena whose names start with "Snowball" count, so inactive balls
        /// are skipped.
        /// </summary>
        static GameObject[] Snowballs(Game g) =>
            g.Obj("Arena").transform.Cast<Transform>().Select(t => t.gameObject).Where(s => s.name.StartsWith("Snowball") && s.activeSelf).ToArray();

        [Fact]
        public void AfterTheCountdownSnowballsFlyAtTheCharacterWhoMovesInsideTheArea()
        {
            // No ball exists at 3.9 seconds, and one does at 4.1.
            var g = new Game("SnowBallFight").Do("click StartButton", "wait 3.9");
            Assert.Empty(Snowballs(g));
            g.Do("wait 0.2");
            GameObject ball = Assert.Single(Snowballs(g));
            Vector2 start = ((RectTransform)ball.transform).anchoredPosition;
            // A ball spawns beyond 800 horizontally or 400 vertically from the centre.
            Assert.True(System.Math.Abs(start.x) > 800 || System.Math.Abs(start.y) > 400);
            g.Do("wait 0.5");
            // In 0.5 seconds its distance from the centre drops by more than 140.
            Assert.True(((RectTransform)ball.transform).anchoredPosition.magnitude < start.magnitude - 140);
            g.Do("hold RightArrow", "wait 0.5");
            // Half a second of RightArrow moves about 205 units. The settings test below moves the
            // same distance in 0.25 seconds at character_speed 800.
            Assert.InRange(g.Pos("Character").x, 195, 215);
            g.Do("wait 3", "release RightArrow", "hold UpArrow", "wait 2", "release UpArrow");
            // Long presses stop at the bounds, x 740 and y 320.
            Assert.Equal(new Vector2(740, 320), g.Pos("Character"));
            Assert.Matches("^생존 시간 00:0[56]$", g.Text("TimeText"));
        }

        [Fact]
        public void HitsFreezeTheGameAndTheLastHeartEndsIt()
        {
            // By 6.5 seconds the first ball has hit: Heart3 is gone and the freeze effect is on.
            var g = new Game("SnowBallFight").Do("click StartButton", "wait 6.5");
            Assert.False(g.Active("Heart3"));
            Assert.True(g.Active("Heart2"));
            Assert.True(g.Active("FrozenEffect") && g.Active("FrozenBackground"));
            Assert.Contains("Freeze", g.Get<Animator>("Character").triggers);
            Assert.Empty(Snowballs(g));
            string time = g.Text("TimeText");
            // While frozen, the timer stops and the arrow key does not move the character. The
            // freeze has ended 0.6 seconds after the key is released.
            g.Do("hold RightArrow", "wait 0.5");
            Assert.Equal(time, g.Text("TimeText"));
            Assert.Equal(Vector2.zero, g.Pos("Character"));
            g.Do("release RightArrow", "wait 0.6");
            Assert.False(g.Active("FrozenEffect"));
            g.Do("wait 30");
            Assert.True(g.Active("Result"));
            float survived = g.Get<SnowBallFight.GamePlay>("Play").GetSurvivalTime();
            // The expected text formats the float survival time as whole minutes and seconds. For
            // example, 75.4 gives 01:15.
            string clock = $"{(int)survived / 60:00}:{(int)survived % 60:00}";
            Assert.Equal(clock, g.Text("ResultTime"));
            Assert.Equal(clock + "의 시간을\n기록했어요!", g.Text("ResultDetail"));
        }

        /// <summary>
        /// Runs once on the default platform and once with WebGLPlayer, so the pause and the speeds
        /// are checked on both.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("WebGLPlayer")]
        public void TheManualPausesAndTheSettingsSetTheSpeeds(string platform)
        {
            using (Game.Data("StreamingAssets/SnowballFight/setting.txt", "snowball_speed | 600\ncharacter_speed | 800\n"))
            {
                // The manual opened at 4.5 seconds, after the first spawn, freezes the timer and
                // the ball for 2 seconds.
                var g = new Game("SnowBallFight", platform).Do("wait 0.1", "click StartButton", "wait 4.5", "click PlayManualButton");
                Assert.True(g.Active("Manual"));
                Assert.Equal("눈뭉치 속도 : 600", g.Text("SnowballSpeedSlider/Label"));
                string time = g.Text("TimeText");
                Vector2 ball = ((RectTransform)Snowballs(g)[0].transform).anchoredPosition;
                g.Do("wait 2");
                Assert.Equal(time, g.Text("TimeText"));
                Assert.Equal(ball, ((RectTransform)Snowballs(g)[0].transform).anchoredPosition);
                g.Do("click ManualCloseButton", "wait 0.1");
                // At snowball_speed 600, the 0.1 seconds after closing move the ball about 60
                // units.
                Assert.InRange((((RectTransform)Snowballs(g)[0].transform).anchoredPosition - ball).magnitude, 60, 75);
                g.Do("hold LeftArrow", "wait 0.25", "release LeftArrow");
                Assert.InRange(g.Pos("Character").x, -215, -195);
            }
        }

        [Fact]
        public void RestartExitAndReset()
        {
            // Restart removes the balls and runs the countdown again: none at 3.8 seconds, one at
            // 4.2.
            var g = new Game("SnowBallFight").Do("click StartButton", "wait 4.5", "click RestartButton");
            Assert.Empty(Snowballs(g));
            Assert.True(g.Active("Play"));
            g.Do("wait 3.8");
            Assert.Empty(Snowballs(g));
            g.Do("wait 0.4");
            Assert.Single(Snowballs(g));
            g.Do("click ExitButton");
            Assert.True(g.Active("Intro"));
            // 40 seconds are enough for hits to end the game, and Reset on the result screen
            // returns to Intro.
            g.Do("click StartButton", "wait 40", "click ResetButton");
            Assert.True(g.Active("Intro"));
            Assert.False(g.Active("Result"));
        }
    }
}
