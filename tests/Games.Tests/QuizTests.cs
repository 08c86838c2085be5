/*
 * Plays the Quiz game, reading QuizPlay's questions list and currentQuestionIndex through
 * Game.Field to learn the current answer. This lets Answer click a right or wrong label even
 * though the four labels appear in any order. The tests cover the ten-question run and its score,
 * the hint link built from the question's URL, the manual and restart flows, and the hint button's
 * sprite states.
 */
using System.Collections.Generic;
using System.Linq;
using Quiz;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class QuizTests
    {
        /// <summary>
        /// Indexes the questions list with currentQuestionIndex to get the question on screen.
        /// </summary>
        static QuestionData Current(Game g)
        {
            var play = g.Get<QuizPlay>("QuizPlay");
            return Game.Field<List<QuestionData>>(play, "questions")[Game.Field<int>(play, "currentQuestionIndex")];
        }

        /// <summary>
        /// Collects the labels of Answer1 to Answer4 in button order.
        /// </summary>
        static string[] Labels(Game g) => Enumerable.Range(1, 4).Select(i => g.Text("Answer" + i + "/Label")).ToArray();

        static void Answer(Game g, bool right)
        {
            string answer = Current(g).ANSWER;
            // (l == answer) == right matches the answer's label when right is true, and the first
            // other label when false. The 0-based index is turned into a button number.
            int i = System.Array.FindIndex(Labels(g), l => (l == answer) == right);
            g.Do("click Answer" + (i + 1));
        }

        [Fact]
        public void TenQuestionsAreAnsweredAndTheResultCountsTheRightOnes()
        {
            var g = new Game("Quiz").Do("click StartButton");
            Assert.Equal("1", g.Text("QuestionNo"));
            QuestionData q = Current(g);
            Assert.Equal(q.QUESTION, g.Text("QuestionText"));
            // The labels hold the answer and the three wrong answers, in some order, so both sides
            // are sorted before comparing.
            Assert.Equal(new[] { q.ANSWER, q.INCORRECT_ANSWER_1, q.INCORRECT_ANSWER_2, q.INCORRECT_ANSWER_3 }.OrderBy(x => x), Labels(g).OrderBy(x => x));

            Answer(g, true);
            Assert.True(g.Active("O"));
            Assert.False(g.Active("X"));
            // Answering hides the question panel and shows O for a right answer.
            Assert.False(g.Active("QuestionPanel"));
            g.Do("click NextButton");
            Assert.Equal("2", g.Text("QuestionNo"));
            string right = Current(g).ANSWER;
            Answer(g, false);
            Assert.True(g.Active("X"));
            // A wrong answer shows X and the correct answer in ResultText.
            Assert.Equal(right, g.Text("ResultText"));
            g.Do("click NextButton");

            // Questions 3 to 7 right and 8 to 10 wrong, plus question 1 right and question 2
            // wrong, make 6 right, which scores 60 at 10 each.
            for (int n = 3; n <= 10; n++)
            {
                Assert.Equal(n.ToString(), g.Text("QuestionNo"));
                Answer(g, n <= 7);
                g.Do("click NextButton");
            }
            Assert.True(g.Active("Result"));
            Assert.Equal("60", g.Text("ScoreText"));
            Assert.Equal("총 6문제를\n맞혔어요!", g.Text("CorrectCountText"));
            Assert.Empty(g.Player.Errors);
        }

        [Fact]
        public void HintOpensTheCleanedAddress()
        {
            var g = new Game("Quiz").Do("click StartButton");
            string url = Current(g).URL;
            g.Do("click HintButton");
            string opened = g.Log.Last();
            Assert.StartsWith("OpenURL: https://", opened);
            Assert.DoesNotContain("@", opened);
            Assert.DoesNotContain("\\", opened);
            Assert.EndsWith(url.Replace("@", "").Replace("\\", "").Replace("https://", ""), opened);
        }

        [Fact]
        public void ManualRestartAndClose()
        {
            var g = new Game("Quiz").Do("click ManualButton");
            Assert.True(g.Active("Manual"));
            Assert.False(g.Active("Intro"));
            g.Do("click ManualCloseButton");
            Assert.True(g.Active("Intro"));

            // PlayManualButton opens the manual over the question, which stays visible.
            g.Do("click StartButton", "click PlayManualButton");
            Assert.True(g.Active("Manual") && g.Active("QuestionText"));
            g.Do("click ManualCloseButton");
            Assert.False(g.Active("Manual"));

            for (int n = 0; n < 3; n++)
            {
                Answer(g, true);
                g.Do("click NextButton");
            }
            Assert.Equal("4", g.Text("QuestionNo"));
            // Restart from question 4 goes back to question 1 and drops the earlier right answers:
            // the next ten right answers score exactly 100.
            g.Do("click RestartButton");
            Assert.Equal("1", g.Text("QuestionNo"));
            for (int n = 0; n < 10; n++)
            {
                Answer(g, true);
                g.Do("click NextButton");
            }
            Assert.Equal("총 10문제를\n맞혔어요!", g.Text("CorrectCountText"));
            Assert.Equal("100", g.Text("ScoreText"));
            g.Do("click CloseButton");
            Assert.True(g.Active("Intro"));
            Assert.False(g.Active("Result"));
        }

        [Fact]
        public void TheHintButtonsSpriteFollowsThePointer()
        {
            var g = new Game("Quiz").Do("click StartButton");
            Image image = g.Get<Image>("HintButton");
            Assert.Equal("hint_normal", image.sprite.name);
            // Pressing shows the pressed sprite without opening the link. The link opens on
            // release, which shows the hover sprite.
            g.Do("down HintButton");
            Assert.Equal("hint_pressed", image.sprite.name);
            Assert.DoesNotContain(g.Log, l => l.StartsWith("OpenURL"));
            g.Do("up HintButton");
            Assert.Equal("hint_hover", image.sprite.name);
            Assert.StartsWith("OpenURL", g.Log.Last());
            // A press and release elsewhere switches the hint button to its out sprite.
            g.Do("down QuestionText", "up QuestionText");
            Assert.Equal("hint_out", image.sprite.name);
        }
    }
}
