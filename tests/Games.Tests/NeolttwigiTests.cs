/*
 * Plays the Neolttwigi jumping game with a held Space key, or with the on-screen button on the
 * web, and checks score text, animator triggers, each character's isJumping flag and the result
 * screen. A release counts as a jump only while neither character is in the air. A bad release
 * shows -50 and fires Fail, while the score text stays at 000 when nothing is banked. Every fifth
 * success adds a bonus, and settings change the timing window, play time and jump power.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class NeolttwigiTests
    {
        /// <summary>
        /// Reads the isJumping flag of the PlayerController on the named object, "Player" or "Npc".
        /// </summary>
        static bool Jumping(Game g, string who) => g.Get<Neolttwigi.PlayerController>(who).isJumping;

        // Charges, waits for the NPC to land (with both on the ground) and releases: a jump inside the window.
        static Game Jump(Game g, string press = "hold Space", string release = "release Space")
        {
            g.Do(press);
            while (Jumping(g, "Npc") || Jumping(g, "Player")) g.Do("wait 0.02");
            return g.Do(release);
        }

        [Fact]
        public void ReleasingInTheWindowJumpsAndEveryFifthSuccessAddsTheBonusShown()
        {
            // Releasing 0.3 seconds after start, before the window, shows -50 but leaves the score
            // at 000.
            var g = new Game("Neolttwigi").Do("click StartButton", "hold Space", "wait 0.3", "release Space");
            Assert.Equal("000", g.Text("ScoreText"));
            Assert.Equal("-50", g.Text("AddedScoreText"));
            Assert.Contains("Fail", g.Get<Animator>("Player").triggers);
            // After the fail, the first Jump leaves the player grounded and the second one jumps
            // and scores 50.
            Jump(g);
            Assert.False(Jumping(g, "Player"));
            Jump(g);
            Assert.True(Jumping(g, "Player"));
            Assert.Equal("050", g.Text("ScoreText"));
            Assert.Equal("+50", g.Text("AddedScoreText"));
            Assert.Contains("LeftDown", g.Get<Animator>("Neol").triggers);
            // The power gauge drops back to 0 once a charged release is used.
            Assert.Equal(0, g.Get<Slider>("JumpPowerSlider").value);
            // The board's trigger alternates between LeftDown and RightDown. Four successes give 4
            // × 50 = 200.
            for (int i = 0; i < 3; i++) Jump(g);
            Assert.Contains("RightDown", g.Get<Animator>("Neol").triggers);
            Assert.Equal("200", g.Text("ScoreText"));
            // The fifth success adds 150, that is 50 plus a 100 bonus, so the score goes from 200
            // to 350.
            Jump(g);
            Assert.Equal("350", g.Text("ScoreText"));
            Assert.Equal("+150", g.Text("AddedScoreText"));
            while (!Jumping(g, "Npc")) g.Do("wait 0.02");
            g.Do("hold Space", "wait 0.05", "release Space");
            Assert.Equal("300", g.Text("ScoreText"));
            Assert.Equal(5, g.Get<Neolttwigi.GamePlay>("Play").jumpSuccessCount);
        }

        [Fact]
        public void TheJumpButtonPlaysOnTheWeb()
        {
            // With the WebGLPlayer platform the JumpButton appears, and holding it for 0.5 seconds
            // charges the gauge to between 70 and 80. On the default platform the button is
            // inactive.
            var g = new Game("Neolttwigi", "WebGLPlayer").Do("click StartButton", "down JumpButton", "wait 0.5");
            Assert.InRange(g.Get<Slider>("JumpPowerSlider").value, 70, 80);
            Jump(g, "down JumpButton", "up JumpButton");
            Assert.Equal("050", g.Text("ScoreText"));
            Assert.True(Jumping(g, "Player"));
            Assert.False(new Game("Neolttwigi").Active("JumpButton"));
        }

        [Fact]
        public void TheTimeEndsInTheResultAndTheSettingsChangeWindowTimeAndPower()
        {
            // These setting values drive the checks below: a 10-second game, a 1-second input
            // window, and a jump power of 800 that puts the NPC at a y of 250 to 300 after 0.2
            // seconds.
            using (Game.Data("Resources/Neolttwigi/setting.txt", "jumpinput_duration = 1\nplay_duration = 10\nmaxjumppower = 800\n"))
            {
                var g = new Game("Neolttwigi").Do("click ManualButton");
                Assert.True(g.Active("Manual"));
                g.Do("click ManualCloseButton", "click StartButton");
                // The timer shows whole seconds rounded down, so just after the start 10 seconds
                // reads 00 : 09.
                Assert.Equal("남은 시간 00 : 09", g.Text("TimerText"));
                g.Do("wait 0.2");
                Assert.InRange(g.Pos("Npc").y, 250, 300);
                // Passing a 0.8-second wait as the release step holds the key 0.8 seconds past
                // landing, which still succeeds because the window is 1 second.
                Jump(g, "hold Space", "wait 0.8").Do("release Space");
                Assert.Equal("050", g.Text("ScoreText"));
                g.Do("wait 12");
                Assert.True(g.Active("Result"));
                Assert.Equal("50<size=55%>점</size>", g.Text("ResultScore"));
                Assert.Equal("총 1번의 널뛰기에\n성공했어요!", g.Text("ResultCount"));
                g.Do("click RestartButton");
                Assert.True(g.Active("Intro"));
            }
        }

        [Fact]
        public void LeavingAfterAFailStartsANewGameWithTimerAndScore()
        {
            // Two successes, then a release while the NPC is airborne. Home followed by Start
            // resets the score, and 1.5 seconds into the new game the timer reads 01 : 58.
            var g = Jump(Jump(new Game("Neolttwigi").Do("click StartButton", "wait 0.1")));
            while (!Jumping(g, "Npc")) g.Do("wait 0.02");
            g.Do("hold Space", "wait 0.05", "release Space", "wait 2", "click HomeButton", "click StartButton", "wait 1.5");
            Assert.Equal("000", g.Text("ScoreText"));
            Assert.Equal("남은 시간 01 : 58", g.Text("TimerText"));
        }
    }
}
