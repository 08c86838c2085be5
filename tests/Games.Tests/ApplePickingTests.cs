/*
 * Drives the ApplePicking game through scripted clicks and waits, then checks what the player
 * would see: apples spawning in the Orchard, score and gauge changes on taps, the gauge drain, the
 * result screen, the pause while the manual is open, and the restart, exit and reset buttons. The
 * helpers find apples by their Image sprite name, tap them by hierarchy path and read the GaugeBar
 * slider. Each test builds its own Game, and every Do call advances that same game, so each
 * assertion depends on the waits that came before it.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class ApplePickingTests
    {
        /// <summary>
        /// Only direct children of Orchard that carry an ApplePicking.Apple component are matched,
        /// so other children of Orchard are skipped; the sprite name, such as "apple_red", picks
        /// the kind.
        /// </summary>
        static GameObject[] Apples(Game g, string sprite) =>
            g.Obj("Orchard").transform.Cast<Transform>().Select(t => t.gameObject)
                .Where(a => a.GetComponent<ApplePicking.Apple>() != null && a.GetComponent<Image>().sprite.name == sprite).ToArray();

        /// <summary>
        /// Clicks by the path that Player.PathOf builds, so the tap reaches this exact apple even
        /// when several apples share a name.
        /// </summary>
        static Game Tap(Game g, GameObject apple) => g.Do("click " + Player.PathOf(apple));

        static float Gauge(Game g) => g.Get<Slider>("GaugeBar").value;

        [Fact]
        public void TappedApplesScoreOrCostAHeartAndUntappedOnesFallAway()
        {
            // No normal apple exists 3.9 seconds after Start, and at least one exists 3 seconds
            // later, which brackets the first spawn.
            var g = new Game("ApplePicking").Do("click StartButton", "wait 3.9");
            Assert.Empty(Apples(g, "apple_red").Concat(Apples(g, "apple_green")));
            g.Do("wait 3");
            GameObject normal = Apples(g, "apple_red").Concat(Apples(g, "apple_green")).First();
            Vector2 spot = ((RectTransform)normal.transform).anchoredPosition;
            // The apple must lie within 300 of x = ±450 and within 200 of y = 50; for example, x =
            // -600 and y = 100 passes because |600 - 450| = 150 and |100 - 50| = 50.
            Assert.True(System.Math.Abs(System.Math.Abs(spot.x) - 450) <= 300 && System.Math.Abs(spot.y - 50) <= 200);
            float gauge = Gauge(g);
            Tap(g, normal);
            Assert.Equal("10", g.Text("ScoreText"));
            // A normal apple adds 10 points and raises the gauge by exactly 1 from the value read
            // just before the tap.
            Assert.Equal(gauge + 1, Gauge(g));
            Assert.Contains("ScoreUp", g.Get<Animator>("ScoreText").triggers);
            Assert.Equal("+10", g.Text("ScorePopup(Clone)"));
            g.Do("wait 0.4");
            // Unity's overloaded == makes a destroyed object compare equal to null, so this checks
            // that the tapped apple is gone within 0.4 seconds.
            Assert.True(normal == null);

            GameObject left = Apples(g, "apple_red").Concat(Apples(g, "apple_green")).First();
            float y = ((RectTransform)left.transform).anchoredPosition.y;
            g.Do("wait 4");
            // An untapped apple has either been destroyed already or has dropped more than 20
            // units in 4 seconds; 1.1 seconds later it must be gone.
            Assert.True(left == null || ((RectTransform)left.transform).anchoredPosition.y < y - 20);
            g.Do("wait 1.1");
            Assert.True(left == null);

            while (Apples(g, "apple_rotten").Length == 0) g.Do("wait 0.5");
            // The loop above polls in half-second steps until a rotten apple exists. Tapping it
            // hides Heart3 and leaves the score at 10.
            Tap(g, Apples(g, "apple_rotten")[0]);
            Assert.False(g.Active("Heart3"));
            Assert.Equal("10", g.Text("ScoreText"));

            while (Apples(g, "apple_golden").Length == 0) g.Do("wait 0.5");
            gauge = Gauge(g);
            Tap(g, Apples(g, "apple_golden")[0]);
            // A golden apple adds 100 points (10 becomes 110) and adds 10 to the gauge.
            Assert.Equal("110", g.Text("ScoreText"));
            Assert.Equal(gauge + 10, Gauge(g));
        }

        [Fact]
        public void TheGaugeDrainsFasterUntilTheResult()
        {
            var g = new Game("ApplePicking").Do("click StartButton", "wait 6");
            float gauge = Gauge(g);
            g.Do("wait 5");
            // Between seconds 6 and 11 the gauge falls by 4 to 5. About 50 seconds later, the same
            // five seconds take 9 to 10, so the drain is roughly twice as fast.
            Assert.InRange(gauge - Gauge(g), 4, 5);
            g.Do("wait 45");
            gauge = Gauge(g);
            g.Do("wait 5");
            Assert.InRange(gauge - Gauge(g), 9, 10);
            g.Do("wait 40");
            // After 101 seconds without a tap the result is shown while Play stays active, which
            // lets GetElapsedTime still be read from it.
            Assert.True(g.Active("Result") && g.Active("Play"));
            float played = g.Get<ApplePicking.GamePlay>("Play").GetElapsedTime();
            // The elapsed time is shown as minutes and seconds from whole seconds; for example,
            // 95.7 becomes "01:35".
            Assert.Equal($"{(int)played / 60:00}:{(int)played % 60:00}의 시간을\n기록했어요!", g.Text("ResultTime"));
            Assert.Equal("0<size=47>점</size>", g.Text("ResultScore"));
        }

        [Fact]
        public void TheLastRottenAppleEndsTheGameWithTheScore()
        {
            var g = new Game("ApplePicking").Do("click StartButton", "wait 4");
            int hearts = 3;
            while (hearts > 0)
            {
                g.Do("wait 0.5");
                foreach (GameObject red in Apples(g, "apple_red")) Tap(g, red);
                // Only red apples are tapped for points. A rotten apple is tapped only once its
                // CanvasGroup alpha reaches 1, and each such tap is counted as a lost heart, so
                // the loop stops after three.
                if (Apples(g, "apple_rotten").FirstOrDefault() is GameObject rotten && rotten.GetComponent<CanvasGroup>().alpha == 1)
                {
                    Tap(g, rotten);
                    hearts--;
                }
            }
            int score = g.Get<ApplePicking.GamePlay>("Play").GetScore();
            Assert.True(score > 0);
            Assert.True(g.Active("Result"));
            // N0 formats the score with group separators under the current culture, for example
            // 1230 as "1,230".
            Assert.Equal($"{score:N0}<size=47>점</size>", g.Text("ResultScore"));
        }

        [Fact]
        public void TheManualPausesAndTheSettingSetsTheSpawnInterval()
        {
            // The setting file written through Game.Data exists only inside this using block.
            using (Game.Data("StreamingAssets/ApplePicking/setting.txt", "spawn_interval = 0.25\n"))
            {
                var g = new Game("ApplePicking").Do("click StartButton", "wait 5");
                // With the 0.25 spawn interval above, Orchard holds four or five children beyond
                // two after 5 seconds.
                Assert.InRange(g.Obj("Orchard").transform.childCount - 2, 4, 5);
                g.Do("click PlusButton");
                Assert.True(g.Active("Manual"));
                string time = g.Text("TimeText");
                float gauge = Gauge(g);
                int apples = g.Obj("Orchard").transform.childCount;
                g.Do("wait 3");
                // While the manual is open, the time text and the gauge stay frozen and Orchard
                // gains no children.
                Assert.Equal(time, g.Text("TimeText"));
                Assert.Equal(gauge, Gauge(g));
                Assert.True(g.Obj("Orchard").transform.childCount <= apples);
                g.Do("click ManualCloseButton", "wait 2");
                Assert.NotEqual(time, g.Text("TimeText"));
            }
        }

        [Fact]
        public void RestartExitAndReset()
        {
            // Restarting mid-game sets the score back to 0 and the gauge back to 100.
            var g = new Game("ApplePicking").Do("click StartButton", "wait 6", "click RestartButton");
            Assert.Equal("0", g.Text("ScoreText"));
            Assert.Equal(100, Gauge(g));
            g.Do("click ExitButton");
            Assert.True(g.Active("Intro"));
            // Reset after a 100-second game returns to Intro and hides both Result and Play.
            g.Do("click StartButton", "wait 100", "click ResetButton");
            Assert.True(g.Active("Intro"));
            Assert.False(g.Active("Result") || g.Active("Play"));
        }
    }
}
