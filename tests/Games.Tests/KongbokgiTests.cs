/*
 * These tests play the Kongbokgi scene, where a mission shown in MissionText asks for bean alone
 * or bean plus barley. The player adds those ingredients, stirs the pot with the spatula the
 * required number of times, waits for it to cook and drags it to the plate, and
 * GamePlay.AccumulatedScore changes by an amount that depends on the cooking time. Round plays one
 * mission this way and returns that change, so tests can clear missions until a wanted kind comes
 * up. Other tests cover refusal alerts, the two jokers that appear about every twenty seconds and
 * change the stir count, the manual pausing the three-minute clock, the result and restart.
 */
using System.Linq;
using Kongbokgi;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class KongbokgiTests
    {
        static GamePlay Play(Game g) => g.Get<GamePlay>("Play");
        /// <summary>
        /// A mission text of exactly "콩" is the bean-only mission; any other value needs barley
        /// too.
        /// </summary>
        static bool BeanOnly(Game g) => g.Text("MissionText") == "콩";

        // Puts in what the mission asks for, stirs it with the spatula, lets it cook and serves it on the plate.
        static int Round(Game g, float cookSeconds)
        {
            int before = Play(g).AccumulatedScore;
            g.Do("click BeanButton");
            if (!BeanOnly(g)) g.Do("click BarleyButton");
            g.Do("click SpatulaButton");
            // RequiredStirCount is read once when the loop starts, giving that many pot clicks.
            for (int i = Play(g).RequiredStirCount; i > 0; i--) g.Do("click Pot");
            // The closing 1.1-second wait lets the served pot clear before the score difference is
            // taken.
            g.Do($"wait {cookSeconds}", "drag Pot Plate", "wait 1.1");
            return Play(g).AccumulatedScore - before;
        }

        [Fact]
        public void AWellCookedMissionScoresAndABurnedOneLoses()
        {
            var g = new Game("Kongbokgi").Do("click StartButton");
            Assert.Contains(g.Text("MissionText"), new[] { "콩", "콩 + 보리" });
            Assert.Equal("남은 시간 03:00", g.Text("TimeText"));
            Assert.Equal("0", g.Text("ScoreText"));
            Assert.False(g.Active("StirRow"));

            while (!BeanOnly(g)) Round(g, 9);
            g.Do("click BeanButton");
            Assert.True(g.Active("BeanVisual") && g.Active("SteamVisual"));
            // A bean-only mission needs 5 stirs, and each pot click counts the display down by
            // one.
            Assert.Equal("5회", g.Text("StirCountText"));
            g.Do("click SpatulaButton");
            Assert.True(g.Active("SpatulaInPot"));
            g.Do("click Pot");
            Assert.Equal("4회", g.Text("StirCountText"));
            for (int i = 0; i < 4; i++) g.Do("click Pot");
            Assert.Equal("0회", g.Text("StirCountText"));
            g.Do("wait 9");
            Assert.True(g.Active("BeanVisual/Level1"));
            int before = Play(g).AccumulatedScore;
            g.Do("drag Pot Plate");
            Assert.Equal("+20", g.Text("DropScoreText"));
            Assert.Equal(before + 20, Play(g).AccumulatedScore);
            Assert.True(g.Active("BeanCooked/Level1"));
            g.Do("wait 1.1");
            Assert.False(g.Active("BeanVisual"));

            bool beanOnly = BeanOnly(g);
            // 14 seconds of cooking over-cooks the pot, so the round loses points, more for the
            // two-ingredient mission.
            Assert.Equal(beanOnly ? -5 : -10, Round(g, 14));
            Assert.Empty(g.Player.Errors);
        }

        [Fact]
        public void ServingEarlyOrStirringNothingShowsAnAlert()
        {
            // Stirring before adding anything raises the ingredient alert.
            var g = new Game("Kongbokgi").Do("click StartButton", "click SpatulaButton", "click Pot");
            Assert.True(g.Active("AlertBox"));
            Assert.Equal("재료를 투입해 주세요.", g.Text("AlertText"));
            g.Do("click AlertCloseButton", "click BeanButton", "click Pot", "drag Pot Plate");
            // Serving after 1 of 5 stirs is refused: the score stays 0 and the pot stays at its
            // rest position (-250, -150).
            Assert.Equal("목표 젓기 횟수를 채우세요.", g.Text("AlertText"));
            Assert.Equal(0, Play(g).AccumulatedScore);
            Assert.Equal(new Vector2(-250, -150), g.Pos("Pot"));
        }

        [Fact]
        public void JokersComeEveryTwentySecondsAndChangeTheRound()
        {
            // At 19.8 seconds no joker is up yet; each 0.3-second wait below steps just past the
            // next twenty-second mark.
            var g = new Game("Kongbokgi").Do("click StartButton", "wait 19.8");
            Assert.False(g.Active("Hyojason") || g.Active("Sutgarak"));
            bool seenHyojason = false, seenSutgarak = false;
            for (int tries = 0; tries < 6 && !(seenHyojason && seenSutgarak); tries++)
            {
                g.Do("wait 0.3");
                string joker = g.Active("Hyojason") ? "Hyojason" : "Sutgarak";
                Assert.True(g.Active(joker));
                // Clicking a joker on an empty pot raises the ingredient alert and the joker
                // stays.
                g.Do("click " + joker);
                Assert.Equal("재료를 투입해 주세요.", g.Text("AlertText"));
                Assert.True(g.Active(joker));
                g.Do("click AlertCloseButton", "click BeanButton");
                bool beanOnly = BeanOnly(g);
                if (!beanOnly) g.Do("click BarleyButton");
                g.Do("click " + joker);
                Assert.False(g.Active(joker));
                if (joker == "Hyojason")
                {
                    seenHyojason = true;
                    // Hyojason sets 2 stirs for bean-only or 4 for the two-ingredient mission,
                    // raises the speed to 2 and this serve after 5 seconds adds 10.
                    Assert.Equal(beanOnly ? "2회" : "4회", g.Text("StirCountText"));
                    Assert.True(g.Active("SpatulaHyojason"));
                    for (int i = Play(g).RequiredStirCount; i > 0; i--) g.Do("click Pot");
                    g.Do("wait 5");
                    Assert.Equal("속도 2", g.Text("SpeedText"));
                    int before = Play(g).AccumulatedScore;
                    g.Do("drag Pot Plate");
                    Assert.Equal(before + 10, Play(g).AccumulatedScore);
                }
                else
                {
                    seenSutgarak = true;
                    // Sutgarak sets 10 or 20 stirs, and the pot is served after 8.5 seconds.
                    Assert.Equal(beanOnly ? "10회" : "20회", g.Text("StirCountText"));
                    Assert.True(g.Active("SpatulaSutgarak"));
                    for (int i = Play(g).RequiredStirCount; i > 0; i--) g.Do("click Pot");
                    g.Do("wait 8.5", "drag Pot Plate");
                }
                g.Do("wait 1.1");
                // Game.Field reads the private _extraItemElapsed; waiting until 0.2 seconds before
                // twenty, e.g. 12.4 seconds when 7.6 have passed, keeps the next 0.3-second wait
                // landing just after the joker appears.
                float untilJoker = 20f - Game.Field<float>(Play(g), "_extraItemElapsed");
                g.Do($"wait {untilJoker - 0.2f}");
            }
            Assert.True(seenHyojason && seenSutgarak);
        }

        [Fact]
        public void TimeUpShowsTheResultTheManualPausesAndPagesAndRestart()
        {
            // The manual opens 2 seconds in; its pages move 0 to 2 and back to 1 with 0.3-second
            // waits, and the clock text stays frozen while it is open.
            var g = new Game("Kongbokgi").Do("click StartButton", "wait 2", "click PlayManualButton");
            string time = g.Text("TimeText");
            var carousel = g.Get<KongbokgiManualCarousel>("Manual");
            Assert.Equal(0, carousel.CurrentPageIndex);
            g.Do("click NextButton", "wait 0.3", "click NextButton", "wait 0.3");
            Assert.Equal(2, carousel.CurrentPageIndex);
            g.Do("click PrevButton", "wait 0.3");
            Assert.Equal(1, carousel.CurrentPageIndex);
            g.Do("wait 5");
            Assert.Equal(time, g.Text("TimeText"));
            g.Do("click ManualCloseButton", "wait 2");
            Assert.NotEqual(time, g.Text("TimeText"));

            // About 4 running seconds plus 177 pass the three-minute limit, and a 0 score shows
            // the fail sign.
            g.Do("wait 177");
            Assert.True(g.Active("Result"));
            Assert.Equal("총 0점을\n획득했어요!", g.Text("FinalScoreText"));
            Assert.True(g.Active("SignFail") && !g.Active("SignSuccess"));
            g.Do("click ResultRestartButton");
            Assert.True(g.Active("Intro"));

            g.Do("click StartButton");
            // After restart a 9-second round scores 20; 170 more seconds end the game, and the 20
            // points show the success sign.
            Assert.Equal(20, Round(g, 9));
            g.Do("wait 170");
            Assert.Equal("총 20점을\n획득했어요!", g.Text("FinalScoreText"));
            Assert.True(g.Active("SignSuccess"));
        }
    }
}
