/*
 * Plays SongpyeonEating. Songpyeon fall as children of Field, and a mouldy one has an active
 * Fungus child. Chase steers the character with arrow keys toward the lowest good or mouldy one.
 * Eating a good one shows +60, and a missed good one or a mouldy one eaten shows -30, with a
 * mouldy one also costing a heart. The game ends in Result when time runs out or the last heart is
 * lost. Settings come from a Resources setting file with key=value lines.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class SongpyeonEatingTests
    {
        static int Score(Game g) => int.Parse(g.Text("ScoreText"));

        /// <summary>
        /// The enabled collider check skips pieces that can no longer be caught, and bad chooses
        /// mouldy (Fungus active) or good pieces.
        /// </summary>
        static Transform[] Falling(Game g, bool bad) => g.Obj("Field").transform.Cast<Transform>()
            .Where(s => s.name.StartsWith("Songpyeon") && s.Find("Fungus").gameObject.activeSelf == bad && s.GetComponent<BoxCollider2D>().enabled).ToArray();

        // Keeps the character under the lowest songpyeon of the kind (or away from all when avoiding) for the given time.
        static Game Chase(Game g, float seconds, bool bad)
        {
            // Steps in 0.05-second waits and stops early when Play is inactive or Result is shown,
            // so long durations end with the game.
            for (float t = 0; t < seconds && g.Active("Play") && !g.Active("Result"); t += 0.05f)
            {
                // Pieces at or below y −380 are skipped, and the lowest of the rest is the target.
                Transform target = Falling(g, bad).Where(s => s.localPosition.y > -380).OrderBy(s => s.localPosition.y).FirstOrDefault();
                float dx = target == null ? 0 : target.localPosition.x - g.Obj("Character").transform.localPosition.x;
                // Within 30 units no key is held, so the character does not swing back and forth
                // over the target.
                string key = dx > 30 ? "RightArrow" : dx < -30 ? "LeftArrow" : null;
                g.Steer(key);
                g.Do("wait 0.05");
            }
            // Steer(null) lets go of the keys before returning the same Game.
            return g.Steer(null);
        }

        [Fact]
        public void GoodSongpyeonScoreAndMouldyOnesCostAHeart()
        {
            var g = new Game("SongpyeonEating").Do("click StartButton", "wait 1");
            Assert.Equal("2", g.Obj("CountdownText").GetComponent<UnityEngine.UI.Text>().text);
            g.Do("wait 3.1");
            Assert.Contains(g.Obj("Field").transform.Cast<Transform>(), s => s.name.StartsWith("Songpyeon"));
            int before = g.Get<SongpyeonEating.GamePlay>("Play").GetCount();
            while (g.Get<SongpyeonEating.GamePlay>("Play").GetCount() == before) Chase(g, 0.05f, false);
            Assert.True(g.Active("Character/Eating") && !g.Active("Character/Idle"));
            // Only active popups are searched for +60, and 0.6 seconds later the character is back
            // to Idle.
            Assert.Contains("+60", g.Obj("Scores").GetComponentsInChildren<TMPro.TextMeshProUGUI>(false).Select(t => t.text));
            g.Do("wait 0.6");
            Assert.True(g.Active("Character/Idle"));
            while (g.Active("Heart3")) Chase(g, 0.05f, true);
            Assert.Contains("-30", g.Obj("Scores").GetComponentsInChildren<TMPro.TextMeshProUGUI>(true).Select(t => t.text));
            Assert.True(Score(g) >= 0);
        }

        [Fact]
        public void MissedGoodOnesCostThirtyButNeverBelowZero()
        {
            // Holding left for 8 seconds misses the good pieces, and each miss costs 30, but from
            // 0 the score stays at 0.
            var g = new Game("SongpyeonEating").Do("click StartButton", "hold LeftArrow", "wait 8");
            Assert.Equal(0, Score(g));
            Assert.Contains("-30", g.Obj("Scores").GetComponentsInChildren<TMPro.TextMeshProUGUI>(true).Select(t => t.text));
        }

        [Fact]
        public void TheTimeOrTheLastHeartEndsInTheResult()
        {
            // Catching only mouldy pieces loses every heart well within 200 seconds. The result
            // shows the score and count, and the popups are cleared.
            var g = Chase(new Game("SongpyeonEating").Do("click StartButton", "wait 4"), 200, true);
            Assert.True(g.Active("Result"));
            Assert.False(g.Active("Heart1"));
            var play = g.Get<SongpyeonEating.GamePlay>("Play");
            Assert.Equal(play.GetScore().ToString(), g.Text("ResultScore"));
            Assert.Equal($"총 {play.GetCount()}개의 송편을\n먹었어요!", g.Text("ResultCount"));
            Assert.Equal(0, g.Obj("Scores").transform.childCount);

            // Without catching anything, 126 seconds outlast the default play time, and the timer
            // ends at 00:00.
            g = new Game("SongpyeonEating").Do("click StartButton", "hold RightArrow", "wait 126");
            Assert.True(g.Active("Result"));
            Assert.Equal("남은 시간 00:00", g.Text("TimeText"));
        }

        [Fact]
        public void TheSettingsManualAndHome()
        {
            // These settings give a 10-second timer, a character scale of 2, a fall of about 95
            // units in 0.95 seconds at fall_speed 100, three pieces about a second after the first
            // at a 0.5-second interval, and about 200 units of movement in 0.5 seconds at speed
            // 400.
            using (Game.Data("Resources/SongpyeonEating/setting.txt",
                "spawn_interval=0.5\nfall_speed=100\nmax_play_time=10\ncharacter_speed=400\ncharacter_size=2\n"))
            {
                var g = new Game("SongpyeonEating").Do("click ManualButton");
                Assert.True(g.Active("Manual"));
                g.Do("click ManualCloseButton", "click StartButton", "wait 4.1");
                Assert.Equal(new Vector3(2, 2, 1), g.Obj("Character").transform.localScale);
                Assert.Equal("남은 시간 00:10", g.Text("TimeText"));
                Transform first = g.Obj("Field").transform.Cast<Transform>().First(s => s.name.StartsWith("Songpyeon"));
                float y = first.localPosition.y;
                g.Do("wait 0.95");
                Assert.InRange(y - first.localPosition.y, 90, 100);
                Assert.Equal(3, g.Obj("Field").transform.Cast<Transform>().Count(s => s.name.StartsWith("Songpyeon")));
                g.Do("hold RightArrow", "wait 0.5", "release RightArrow");
                Assert.InRange(g.Obj("Character").transform.localPosition.x, 195, 215);
                // Ten more seconds pass max_play_time, so Result shows, and Home returns to Intro.
                g.Do("wait 10");
                Assert.True(g.Active("Result"));
                g.Do("click HomeButton");
                Assert.True(g.Active("Intro"));
            }
        }
    }
}
