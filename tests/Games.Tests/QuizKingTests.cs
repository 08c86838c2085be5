/*
 * Plays QuizKing against two NPC contestants. The correct choice is read through Game.Field from
 * the manager's correctChoiceIndex, so the player can answer right or wrong on purpose. Per
 * question the NPCs buzz in after a delay, time-up shows correct and wrong effects and awards 10
 * points per right answer, and the next question follows. After ten questions the result ranks all
 * three, with tied scores sharing a rank.
 */
using System.Linq;
using QuizKing;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class QuizKingTests
    {
        /// <summary>
        /// correctChoiceIndex is 0-based, while the buttons are named Answer1 to Answer4, hence the
        /// + 1.
        /// </summary>
        static int Right(Game g) => Game.Field<int>(g.Get<QuizKingGameManager>("QuizKingGameManager"), "correctChoiceIndex") + 1;

        [Fact]
        public void NpcsAnswerAfterADelayAndTimeUpMarksAndScoresEveryContestant()
        {
            var g = new Game("QuizKing").Do("click StartButton");
            Assert.Equal("1", g.Text("QuestionNo"));
            Assert.False(g.Active("Npc1/Badge"));
            // The NPC badges are off at the start and both are on by 6.2 seconds.
            g.Do("wait 6.2");
            Assert.True(g.Active("Npc1/Badge") && g.Active("Npc2/Badge"));
            Assert.Equal("buzzer_on", g.Obj("Npc1/Buzzer").GetComponent<Image>().sprite.name);

            int right = Right(g);
            g.Do("click Answer" + right);
            Assert.Equal(right.ToString(), g.Text("Player/Badge/Number"));
            Assert.True(g.Active("Player/ClearSign"));
            // Four more seconds reach time-up, when every contestant is marked and scored.
            g.Do("wait 4");
            Assert.True(g.Active("Player/Effect_Correct"));
            Assert.Equal("10점", g.Text("Player/Score"));
            foreach (string npc in new[] { "Npc1", "Npc2" })
            {
                bool correct = g.Text(npc + "/Badge/Number") == right.ToString();
                Assert.Equal(correct, g.Active(npc + "/Effect_Correct"));
                Assert.Equal(!correct, g.Active(npc + "/Effect_Wrong"));
                Assert.Equal(correct ? "10점" : "0점", g.Text(npc + "/Score"));
            }

            // The next question appears 1.5 seconds after the reveal, and the player's effect
            // returns to its default.
            g.Do("wait 1.5");
            Assert.Equal("2", g.Text("QuestionNo"));
            Assert.True(g.Active("Player/Effect_Default"));
            // Right % 4 + 1 picks the next button round, which is wrong: 4 gives 1, and 2 gives 3.
            // The wrong answer leaves the score at 10.
            g.Do("click Answer" + (Right(g) % 4 + 1), "wait 10");
            Assert.True(g.Active("Player/Effect_Wrong"));
            Assert.Equal("10점", g.Text("Player/Score"));
            Assert.Empty(g.Player.Errors);
        }

        [Fact]
        public void TheResultRanksTheContestantsWithTiesSharingAndRestartReturnsToTheIntro()
        {
            var g = new Game("QuizKing").Do("click StartButton");
            for (int q = 1; q <= 10; q++)
            {
                Assert.Equal(q.ToString(), g.Text("QuestionNo"));
                // 11.5 seconds covers the answering time, the reveal and the gap before the next
                // question. Seven right answers give the player 70.
                g.Do("click Answer" + (q <= 7 ? Right(g) : Right(g) % 4 + 1), "wait 11.5");
            }
            Assert.True(g.Active("Result"));
            // The NPCs get 5 and 7 right: the player's 70 ties the second NPC for first place.
            Assert.Equal("50점", g.Text("Npc1/Score"));
            Assert.Equal("70점", g.Text("Npc2/Score"));
            Assert.Equal("퀴즈왕 선발대회에서 70점을\n획득해서, 1등이 되었어요", g.Text("ResultMessage"));
            Assert.Equal("1등", g.Text("PlayerRank/Rank"));
            Assert.Equal("1등", g.Text("Npc2Rank/Rank"));
            Assert.Equal("3등", g.Text("Npc1Rank/Rank"));
            // Third place shows the ThirdPlace child image and hides the rank's own image. First
            // place does the reverse.
            Assert.False(g.Get<Image>("Npc1Rank").enabled);
            Assert.True(g.Get<Image>("Npc1Rank/ThirdPlace").enabled);
            Assert.True(g.Get<Image>("PlayerRank").enabled);
            Assert.False(g.Get<Image>("PlayerRank/ThirdPlace").enabled);

            g.Do("click RestartButton");
            Assert.True(g.Active("Intro"));
            Assert.False(g.Active("Result"));
        }

        [Fact]
        public void ManualOpensAndCloses()
        {
            var g = new Game("QuizKing").Do("click ManualButton");
            Assert.True(g.Active("Manual"));
            g.Do("click ManualCloseButton");
            Assert.False(g.Active("Manual"));
            Assert.True(g.Active("Intro"));
        }
    }
}
