/*
 * Plays Weeding, where a character moves with the arrow keys and cuts weeds with Space, and checks
 * stages, counters, movement bounds, the timeout and the settings. At reads anchored positions, so
 * every coordinate in these tests is in canvas units. Weed is an autopilot for the stage tests.
 * Every 0.05 s it picks the nearest weed whose collider is still enabled, routes toward it axis by
 * axis, and swings once within 60 units on both axes. The settings test supplies a file with
 * speed, weed counts and spawn intervals, then checks that the result sums the stage times.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class WeedingTests
    {
        static Vector2 At(GameObject o) => ((RectTransform)o.transform).anchoredPosition;

        // Walks to the nearest weed (down out of the grave's row first, then across, then up or down) and swings at it,
        // until the stage popup shows or the time is up.
        static Game Weed(Game g, float seconds)
        {
            // t counts only the 0.05 s steps, not the extra 0.5 s after each swing, so the game
            // time used can exceed seconds.
            for (float t = 0; t < seconds && !g.Active("StepPopup"); t += 0.05f)
            {
                Vector2 me = At(g.Obj("Character"));
                // An enabled collider marks a weed that has not been cut yet.
                GameObject weed = g.Obj("Weeds").transform.Cast<Transform>().Select(w => w.gameObject)
                    .Where(w => w.GetComponent<BoxCollider2D>().enabled).OrderBy(w => (At(w) - me).magnitude).FirstOrDefault();
                string key = null;
                if (weed != null)
                {
                    Vector2 d = At(weed) - me;
                    // A weed counts as central when its x is within 600 of 70, that is, between
                    // -530 and 670.
                    bool inCentre = System.Math.Abs(At(weed).x - 70) < 600;
                    // While the character is above y = -130 and the weed lies below, it first
                    // moves down. Otherwise it closes the horizontal gap, then the vertical gap,
                    // each beyond 60 units, then swings. For example, with the character at
                    // (0,-100) and a weed at (-900,-300), the weed is not central but d.x² =
                    // 810000 > 3600, so the first key is DownArrow.
                    key = me.y > -130 && (inCentre || d.x * d.x > 3600) && d.y < 0 ? "DownArrow"
                        : System.Math.Abs(d.x) > 60 ? (d.x > 0 ? "RightArrow" : "LeftArrow")
                        : System.Math.Abs(d.y) > 60 ? (d.y > 0 ? "UpArrow" : "DownArrow") : "Space";
                }
                // To swing, the arrow is released, then Space is pressed, then half a second
                // passes for the cut.
                if (key == "Space") g.Steer(null).Do("key Space", "wait 0.5");
                else g.Steer(key);
                g.Do("wait 0.05");
            }
            // Releases any held arrow so later steps start from rest.
            return g.Steer(null);
        }

        [Fact]
        public void CuttingTheStagesWeedsClearsIt()
        {
            var g = new Game("Weeding").Do("click StartButton", "wait 3");
            Assert.Equal("1단계", g.Text("StepLabel"));
            Assert.True(g.Active("Count10") && !g.Active("Count11"));
            Assert.NotEmpty(g.Obj("Weeds").transform.Cast<Transform>());
            Weed(g, 170);
            Assert.True(g.Active("StepPopup"));
            Assert.Equal("1단계 ", g.Text("StepText"));
            Assert.Equal("성공!", g.Text("ResultText"));
            Assert.Equal("다음 단계로", g.Text("NextText"));
            // A cleared stage turns Count10 to the count_clear sprite and fires Clear on Count1's
            // animator.
            Assert.Equal("count_clear", g.Get<UnityEngine.UI.Image>("Count10").sprite.name);
            Assert.Contains("Clear", g.Get<Animator>("Count1").triggers);
            g.Do("click NextButton");
            Assert.Equal("2단계", g.Text("StepLabel"));
            Assert.True(g.Active("Count20") && !g.Active("Count21"));
            // Next starts stage two with its counters and resets Count1 to the default sprite.
            Assert.Equal("count_default", g.Get<UnityEngine.UI.Image>("Count1").sprite.name);
        }

        [Fact]
        public void TheCharacterStaysInTheAllowedZones()
        {
            // Together these moves probe the bounds. Up from the start stops at (0,-130), left
            // then up stops at (-960,120), one second right reaches about -535, and down stops at
            // y = -400.
            var g = new Game("Weeding").Do("click StartButton", "hold UpArrow", "wait 1", "release UpArrow");
            Assert.Equal(new Vector2(0, -130), At(g.Obj("Character")));
            g.Do("hold LeftArrow", "wait 3", "release LeftArrow", "hold UpArrow", "wait 1", "release UpArrow");
            Assert.Equal(new Vector2(-960, 120), At(g.Obj("Character")));
            g.Do("hold RightArrow", "wait 1", "release RightArrow");
            Assert.InRange(At(g.Obj("Character")).x, -540, -530);
            g.Do("hold DownArrow", "wait 2", "release DownArrow");
            Assert.Equal(-400, At(g.Obj("Character")).y);
        }

        [Fact]
        public void TimeRunningOutFailsTheStageWithRetry()
        {
            // With no weeding, 179 s plus 1.1 s fails the stage, and Retry hides the popup and
            // restarts the clock, which then reads 02 : 59.
            var g = new Game("Weeding").Do("click StartButton", "wait 179");
            g.Do("wait 1.1");
            Assert.Equal("실패!", g.Text("ResultText"));
            Assert.True(g.Active("RetryButton") && !g.Active("NextButton"));
            g.Do("click RetryButton");
            Assert.False(g.Active("StepPopup"));
            Assert.Equal("02 : 59", g.Text("TimeText"));
        }

        [Fact]
        public void TheSettingsSetSpeedCountsAndIntervalsAndTheResultAddsTheStageTimes()
        {
            // Sets speed 1000, weed counts 1, 2 and 1 for the three stages, and spawn intervals of
            // 0.5 to 0.6 s.
            using (Game.Data("StreamingAssets/Weeding/setting.txt",
                "character_speed=1000\nweed_count_1=1\nweed_count_2=2\nweed_count_3=1\nspawn_weed_1=0.5~0.6\nspawn_weed_2=0.5~0.6\nspawn_weed_3=0.5~0.6\n"))
            {
                // While the manual is open the clock stands still for 2 s, yet by then at least
                // two weeds exist.
                var g = new Game("Weeding").Do("click StartButton", "click PlayManualButton");
                string time = g.Text("TimeText");
                g.Do("wait 2");
                Assert.Equal(time, g.Text("TimeText"));
                Assert.True(g.Obj("Weeds").transform.childCount >= 2);
                g.Do("click ManualCloseButton", "hold RightArrow", "wait 0.3", "release RightArrow");
                // At speed 1000, a 0.3 s press moves the character about 300 units right.
                Assert.InRange(At(g.Obj("Character")).x, 290, 320);
                // weed_count_1=1 leaves Count1 active but not Count2.
                Assert.True(g.Active("Count1") && !g.Active("Count2"));
                float total = 0;
                for (int stage = 1; stage <= 3; stage++)
                {
                    Weed(g, 170);
                    Assert.Equal($"{stage}단계 ", g.Text("StepText"));
                    // The total is read after each stage, and the value from the third stage is
                    // the one the result must show.
                    total = g.Get<Weeding.GamePlay>("Play").GetTotalSuccessTime();
                    g.Do("click NextButton");
                }
                Assert.True(g.Active("Result"));
                // Splits the total seconds into minutes and seconds. For example, 125.7 truncates
                // to 125, giving "02분 05초".
                Assert.Equal($"총 {(int)total / 60:00}분 {(int)total % 60:00}초 만에\n벌초를 성공했어요!", g.Text("TotalTime"));
                g.Do("click HomeButton");
                Assert.True(g.Active("Intro"));
            }
        }
    }
}
