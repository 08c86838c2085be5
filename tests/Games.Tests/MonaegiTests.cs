/*
 * These tests play the Monaegi key game, where each round shows eleven key slots and the player
 * presses the key each slot names, in order, for points, while wrong keys cost one of three
 * hearts. The helpers read each slot's KeySlotUI.keyType and press the matching keys or a
 * deliberately wrong one, so tests follow whatever keys the game dealt. The tests cover scoring,
 * heart loss, the two-minute stage clock, three stages of 10, 15 and 20 rounds, and how stage
 * results decide the final result.
 */
using System.Linq;
using PelveTia.Monaegi;
using Xunit;

namespace Games.Tests
{
    public class MonaegiTests
    {
        /// <summary>
        /// Indexed by the KeyType's integer value, so the rows must follow the enum's order; the
        /// last row is a double Space press.
        /// </summary>
        static readonly string[][] Presses =
        {
            new[] { "key LeftArrow" }, new[] { "key RightArrow" }, new[] { "key UpArrow" }, new[] { "key DownArrow" },
            new[] { "key Space" }, new[] { "key Space", "key Space" },
        };

        static KeyType Expected(Game g, int slot) => g.Get<KeySlotUI>("Slot" + (slot + 1)).keyType;

        static void Press(Game g, int slot) => g.Do(Presses[(int)Expected(g, slot)]);

        /// <summary>
        /// Right when Left is expected, otherwise Left, so the key is always wrong for the slot.
        /// </summary>
        static void Wrong(Game g, int slot) => g.Do(Expected(g, slot) == KeyType.Left ? "key RightArrow" : "key LeftArrow");

        static void PlayRound(Game g)
        {
            for (int s = 0; s < 11; s++) Press(g, s);
            // The 0.8-second wait covers the gap before the next round's slots appear.
            g.Do("wait 0.8");
        }

        [Fact]
        public void TheShownKeysScoreARoundAndAWrongKeyCostsAHeart()
        {
            var g = new Game("Monaegi").Do("click StartButton");
            Assert.Equal("02:00", g.Text("TimeText"));
            Assert.Equal(MonaegiKeys.GetDisplayName(Expected(g, 0)), g.Text("Slot1/Label"));
            Assert.True(g.Active("Slot1/Highlight"));

            Press(g, 0);
            Assert.Equal("5", g.Text("ScoreText"));
            Assert.True(g.Active("Slot2/Highlight"));
            for (int s = 1; s < 11; s++) Press(g, s);
            // Eleven keys at 5 points make 55, so the 65 shown includes 10 more for completing the
            // round.
            Assert.Equal("65", g.Text("ScoreText"));
            g.Do("wait 0.8");
            Assert.Equal(1, g.Get<GamePlay>("Play").CurrentRoundIndex);
            Assert.True(g.Active("Slot1/Highlight"));

            // A wrong key lights the slot's wrong highlight and removes Heart3 without changing
            // the score.
            Wrong(g, 0);
            Assert.True(g.Active("Slot1/WrongHighlight"));
            Assert.False(g.Active("Heart3"));
            Assert.True(g.Active("Heart2"));
            Assert.Equal("65", g.Text("ScoreText"));
            Assert.Empty(g.Player.Errors);
        }

        [Fact]
        public void ThreeStagesOfRoundsEndInTheSuccessResult()
        {
            var g = new Game("Monaegi").Do("click StartButton");
            for (int r = 0; r < 10; r++) PlayRound(g);
            Assert.True(g.Active("StageResult"));
            Assert.Equal("1단계 성공!", g.Text("StageResultText"));
            Assert.True(g.Active("StageClearedSign") && !g.Active("StageFailedSign"));
            g.Do("click NextButton");
            Assert.Equal(2, g.Get<GamePlay>("Play").CurrentStageNumber);
            for (int r = 0; r < 15; r++) PlayRound(g);
            Assert.Equal("2단계 성공!", g.Text("StageResultText"));
            g.Do("click NextButton");
            for (int r = 0; r < 20; r++) PlayRound(g);
            Assert.True(g.Active("Result"));
            Assert.Equal("성공!", g.Text("ResultTitle"));
            // 10 + 15 + 20 = 45 rounds at 65 points each give 2,925.
            Assert.Equal("총 2,925점을\n획득했어요!", g.Text("ResultScore"));
            Assert.True(g.Active("MissionCleared"));
        }

        [Fact]
        public void HeartsOrTimeRunningOutFailTheStageAndTheNextStartsWithFullHearts()
        {
            var g = new Game("Monaegi").Do("click StartButton");
            // Three wrong keys, each followed by the 0.8-second wait, use up the three hearts and
            // fail stage 1.
            for (int i = 0; i < 3; i++)
            {
                Wrong(g, 0);
                g.Do("wait 0.8");
            }
            Assert.Equal("1단계 실패", g.Text("StageResultText"));
            Assert.True(g.Active("StageFailedSign"));
            g.Do("click NextButton");
            Assert.True(g.Active("Heart1") && g.Active("Heart2") && g.Active("Heart3"));
            Assert.Equal("02:00", g.Text("TimeText"));

            // Just past the 120-second clock the stage fails even with hearts left.
            g.Do("wait 120.1");
            Assert.Equal("2단계 실패", g.Text("StageResultText"));
            g.Do("click NextButton");
            Assert.Equal(3, g.Get<GamePlay>("Play").CurrentStageNumber);
            // One correct key (5 points) and three wrong ones end stage 3, so the game's total is
            // 5.
            Press(g, 0);
            Wrong(g, 1);
            Assert.True(g.Active("Heart2"));
            g.Do("wait 0.8");
            Wrong(g, 0);
            g.Do("wait 0.8");
            Wrong(g, 0);
            Assert.True(g.Active("Result"));
            Assert.Equal("실패", g.Text("ResultTitle"));
            Assert.Equal("총 5점을\n획득했어요!", g.Text("ResultScore"));
            Assert.True(g.Active("MissionFailed"));
        }

        [Fact]
        public void AnEarlierFailedStageFailsTheGameThoughTheLastIsCleared()
        {
            var g = new Game("Monaegi").Do("click StartButton");
            // Failing stages 1 and 2 makes the final result a failure even after stage 3 is played
            // through.
            for (int stage = 1; stage <= 2; stage++)
            {
                for (int i = 0; i < 3; i++)
                {
                    Wrong(g, 0);
                    g.Do("wait 0.8");
                }
                Assert.Equal($"{stage}단계 실패", g.Text("StageResultText"));
                g.Do("click NextButton");
            }
            for (int r = 0; r < 20; r++) PlayRound(g);
            Assert.True(g.Active("Result"));
            Assert.Equal("실패", g.Text("ResultTitle"));
        }

        [Fact]
        public void ManualAndAResetDuringARoundChangeStartAgainAndTakeInput()
        {
            var g = new Game("Monaegi").Do("click ManualButton");
            Assert.True(g.Active("Manual"));
            g.Do("click ManualCloseButton");
            Assert.False(g.Active("Manual"));

            g.Do("click StartButton");
            for (int s = 0; s < 11; s++) Press(g, s);
            // Home in the middle of a round returns to the intro, and the next start begins at
            // stage 1 with 0 points.
            g.Do("click HomeButton");
            Assert.True(g.Active("Intro"));
            g.Do("click StartButton");
            Assert.Equal(1, g.Get<GamePlay>("Play").CurrentStageNumber);
            Assert.Equal("0", g.Text("ScoreText"));
            Press(g, 0);
            Assert.Equal("5", g.Text("ScoreText"));
        }
    }
}
