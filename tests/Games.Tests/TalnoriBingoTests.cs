using System.Linq;
using PelveTia.TalnoriBingo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    // The hand is dealt at random; the container's own test setting (testTalTypeId) fixes the mask of the next card
    // dealt, so each move places a known mask. Every move drags Card1, which is dealt again after each placement.
    public class TalnoriBingoTests
    {
        /// <summary>
        /// Mask ids as passed to TalDef.GetTalName.
        /// </summary>
        const int Yangban = 2, Malttugi = 4, Darongi = 7;

        static Game Start(int firstMask)
        {
            var g = new Game("TalnoriBingo");
            g.Get<TalCardContainer>("Hand").testTalTypeId = firstMask;
            return g.Do("click StartButton", "wait 0.1");
        }

        /// <summary>
        /// An empty cell has a negative id (-1 once a line is cleared).
        /// </summary>
        static int Mask(Game g, int cell) => g.Get<BingoCell>("Cell" + cell).TalTypeId;

        // Places the mask Card1 holds on the cell; the card dealt after it holds `next`. A card dealt right after a
        // bingo may turn out a 다롱이 by the joker chance, which stands in for any mask.
        static void Place(Game g, int cell, int mask, int next)
        {
            // Card1 must hold the expected mask, or the joker name if the joker chance dealt a
            // 다롱이.
            Assert.Contains(g.Text("Card1/Label"), new[] { TalDef.GetTalName(mask), TalDef.DalongiName });
            // The next mask must be set before the drag, because the card is dealt again while the
            // drop is handled.
            g.Get<TalCardContainer>("Hand").testTalTypeId = next;
            g.Do($"drag Card1 Cell{cell}");
        }

        static void Line(Game g, int[] cells, int mask, int next)
        {
            // Every card but the last deals the same mask again; the last deals `next`, ready for
            // the following call. E.g. Line(Row(0), Yangban, Malttugi) places 2 five times and
            // leaves Card1 holding 4.
            for (int i = 0; i < cells.Length; i++) Place(g, cells[i], mask, i < cells.Length - 1 ? mask : next);
        }

        /// <summary>
        /// Cells are numbered row * 5 + column on a 5x5 board: Row(1) is 5..9, Column(2) is 2, 7,
        /// 12, 17, 22.
        /// </summary>
        static int[] Row(int r) => Enumerable.Range(r * 5, 5).ToArray();
        static int[] Column(int c) => Enumerable.Range(0, 5).Select(r => r * 5 + c).ToArray();

        [Fact]
        public void ACardDroppedOnAnEmptyCellPlacesItsMaskAndIsDealtAgain()
        {
            var g = new Game("TalnoriBingo").Do("click StartButton", "wait 0.1");
            Assert.Equal("1단계: 양반탈 또는 말뚝이탈 빙고 3줄", g.Text("StageGoalText"));
            Assert.Equal("(0/3)", g.Text("GoalSign1/GoalText"));
            Assert.True(g.Active("StageSign1") && !g.Active("StageSign2"));
            string[] names = Enumerable.Range(0, 7).Select(TalDef.GetTalName).ToArray();
            Assert.All(Enumerable.Range(1, 5), i => Assert.Contains(g.Text($"Card{i}/Label"), names));

            string mask = g.Text("Card1/Label");
            g.Get<TalCardContainer>("Hand").testTalTypeId = Malttugi;
            g.Do("drag Card1 Cell12");
            Assert.Equal(mask, TalDef.GetTalName(Mask(g, 12)));
            Assert.True(g.Get<Image>("Cell12/TalImage").enabled);
            Assert.Equal("말뚝이탈", g.Text("Card1/Label"));
            Assert.Equal("Hand", g.Obj("Card1").transform.parent.name);

            Vector2 home = g.Pos("Card1");
            // A drop on a cell that is already filled changes neither the cell nor the card.
            g.Do("drag Card1 Cell12");
            Assert.Equal(mask, TalDef.GetTalName(Mask(g, 12)));
            Assert.Equal("말뚝이탈", g.Text("Card1/Label"));
            // A drop off the board puts the card back in the hand at the place it started from.
            g.Do("drag Card1 100 900");
            Assert.Equal("Hand", g.Obj("Card1").transform.parent.name);
            Assert.Equal(home, g.Pos("Card1"));
            Assert.Equal(24, Enumerable.Range(0, 25).Count(c => Mask(g, c) < 0));
        }

        [Fact]
        public void LinesOfOneMaskWithTheJokerCountUnderTheStageRule()
        {
            var g = Start(Yangban);
            Line(g, Row(0), Yangban, Malttugi);
            Assert.Equal("001", g.Text("BingoCompletionText"));
            Assert.Equal("(1/3)", g.Text("GoalSign1/GoalText"));
            Assert.True(g.Active("RowSign") && g.Active("BingoSign"));
            Assert.Equal(g.Obj("Cell2").transform.position, g.Obj("RowSign").transform.position);
            // The cells of a finished line are emptied, so rows can be used again for the next
            // lines.
            Assert.All(Row(0), c => Assert.Equal(-1, Mask(g, c)));
            // The row sign is only shown for a short time.
            g.Do("wait 0.6");
            Assert.False(g.Active("RowSign"));

            // Four 말뚝이 and a 다롱이 make a 말뚝이 column.
            Line(g, Column(0).Take(4).ToArray(), Malttugi, Darongi);
            Place(g, 20, Darongi, 1);
            Assert.Equal("002", g.Text("BingoCompletionText"));
            Assert.True(g.Active("ColumnSign"));

            // A line of another mask is emptied but does not count.
            Line(g, Row(2), 1, Yangban);
            Assert.Equal("002", g.Text("BingoCompletionText"));
            Assert.All(Row(2), c => Assert.Equal(-1, Mask(g, c)));

            Line(g, Row(4), Yangban, 0);
            Assert.Equal("003", g.Text("BingoCompletionText"));
            // The change to the next stage happens after a delay.
            g.Do("wait 1.1");
            Assert.Equal("2단계: 각시탈 또는 팔선녀탈 빙고 3줄", g.Text("StageGoalText"));
            Assert.True(g.Active("StageSign2") && !g.Active("StageSign1"));
            Assert.Equal("(0/3)", g.Text("GoalSign2/GoalText"));
            Assert.Empty(g.Player.Errors);
        }

        [Fact]
        public void AllFiveStagesWinAFullBoardLosesAndResetStartsAgain()
        {
            var g = Start(Yangban);
            // Each stage needs three lines, and cleared rows are filled again with the next mask.
            for (int r = 0; r < 3; r++) Line(g, Row(r), Yangban, r < 2 ? Yangban : 0);
            g.Do("wait 1.1");
            for (int r = 0; r < 3; r++) Line(g, Row(r), 0, r < 2 ? 0 : 1);
            g.Do("wait 1.1");
            Assert.StartsWith("3단계", g.Text("StageGoalText"));
            Line(g, Row(0), 1, 2);
            for (int r = 1; r < 4; r++) Line(g, Row(r), 2, r < 3 ? 2 : 5);
            g.Do("wait 1.1");
            Assert.StartsWith("4단계", g.Text("StageGoalText"));
            for (int r = 0; r < 3; r++) Line(g, Row(r), 5, r < 2 ? 5 : 6);
            for (int r = 0; r < 3; r++) Line(g, Row(r), 6, r < 2 ? 6 : 3);
            g.Do("wait 1.1");
            Assert.StartsWith("5단계", g.Text("StageGoalText"));
            for (int play = 0; play < 3; play++)
            {
                // Row 0 and column 4 wait on their shared corner: a 다롱이 there makes two lines at once.
                Line(g, new[] { 0, 1, 2, 3, 9, 14, 19, 24 }, 3, Darongi);
                // The corner card completes row 0 and column 4 together and deals a 3 for the next
                // play.
                Place(g, 4, Darongi, 3);
                // Two lines finished by one card raise the counter by one only.
                Assert.Equal($"00{play + 1}", g.Text("BingoCompletionText"));
            }
            g.Do("wait 1.1");
            Assert.True(g.Active("Result"));
            Assert.Equal("성공", g.Text("ResultText"));

            // Masks laid so that no line is ever of one mask: the board fills up.
            g.Do("click ResetButton");
            Assert.True(g.Active("Intro"));
            Assert.False(g.Active("Play"));
            g.Do("click ManualButton");
            Assert.True(g.Active("Manual"));
            g.Do("click ManualCloseButton");
            Assert.False(g.Active("Manual"));
            g.Get<TalCardContainer>("Hand").testTalTypeId = 0;
            g.Do("click StartButton", "wait 0.1");
            Assert.StartsWith("1단계", g.Text("StageGoalText"));
            Assert.Equal("000", g.Text("BingoCompletionText"));
            for (int cell = 0; cell < 25; cell++)
                Place(g, cell, (2 * (cell / 5) + cell % 5) % 5, (2 * ((cell + 1) / 5) + (cell + 1) % 5) % 5);
            // A full board with no line left to make ends the game as a loss.
            Assert.True(g.Active("Result"));
            Assert.Equal("실패", g.Text("ResultText"));
        }
    }
}
