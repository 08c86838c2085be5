// The TalnoriBingo scene: intro, the play panel (stage goal and progress texts, stage and goal signs, the 5x5 board of
// cells with their mask images, the four line signs, the full-screen BINGO sign, the hand of five mask cards), result,
// manual. The stage rules are left to the code's defaults.
using System.Linq;
using PelveTia.TalnoriBingo;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class TalnoriBingoScene
    {
        /// <summary>
        /// Builds in order: the manager first as a button target, then the play panel, board, hand,
        /// result and manual, and last the manager's panel fields.
        /// </summary>
        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<BingoGameManager>(new GameObject("BingoGameManager"));

            GameObject intro = b.Intro(canvas, "탈놀이 빙고", manager, "OnStartButton", "OnManualButton");

            GameObject play = b.Ui("Play", canvas);
            // BingoGamePlay is added empty so the card container can reference it. Its fields are
            // given only after the board and hand exist.
            var gamePlay = b.Add<BingoGamePlay>(play);
            var goal = b.Text("StageGoalText", play, "", 0, 490, 1200);
            var progress = b.Text("BingoCompletionText", play, "", 700, 490, 200);
            GameObject stageSigns = b.Ui("StageSigns", play, -700, 400, 500, 80);
            GameObject goalSigns = b.Ui("StageGoalSigns", play, 650, 400, 600, 80);
            // Five stage signs and five goal signs are each stacked at their container's centre,
            // and every goal sign holds a GoalText.
            for (int i = 0; i < 5; i++)
            {
                b.Image("StageSign" + (i + 1), stageSigns, 0, 0, 200, 80);
                b.Text("GoalText", b.Image("GoalSign" + (i + 1), goalSigns, 0, 0, 600, 80).gameObject, "", 0, 0, 580, 70);
            }

            GameObject board = b.Image("Board", play, 0, 0, 650, 650).gameObject;
            for (int i = 0; i < 25; i++)
            {
                // Cells 0 to 24 fill a 5 by 5 grid row by row, with x = -260 + 130 * (i % 5) and y
                // = 260 - 130 * (i / 5) using integer division. Cell7 lands at (0, 130) and Cell24
                // at (260, -260), and 5 cells at a pitch of 130 span the board's 650.
                GameObject cell = b.Image("Cell" + i, board, -260 + 130 * (i % 5), 260 - 130 * (i / 5), 120, 120).gameObject;
                Image mask = b.Image("TalImage", cell, 0, 0, 110, 110);
                // The mask image starts disabled, so a fresh cell shows only its own background.
                mask.enabled = false;
                b.Add<BingoCell>(cell, ("talImage", mask));
            }
            // The four line signs are kept in this order: row, column, down diagonal, up diagonal.
            // Each is sized to the board's width and one row's height.
            Transform[] lineSigns = new[] { "RowSign", "ColumnSign", "DiagonalDownSign", "DiagonalUpSign" }
                .Select(n => b.Image(n, play, 0, 0, 650, 130, false).transform).ToArray();
            GameObject bingoSign = b.Image("BingoSign", play, 0, 0, 1920, 1080, false).gameObject;
            // Eight mask sprites are passed to the card in this order.
            string[] spriteNames = { "tal_gaksi", "tal_nojang", "tal_yangban", "tal_palseonnyeo", "tal_malttugi", "tal_chwibari", "tal_sisittakttagi", "tal_darongi" };
            var bingoCard = b.Add<BingoCard>(board, ("talSprites", spriteNames.Select(n => b.Sprite(n)).ToArray()), ("fullScreenBingoSign", bingoSign));

            GameObject hand = b.Ui("Hand", play, 0, -450, 1000, 160);
            for (int i = 0; i < 5; i++)
            {
                // The five hand cards sit at x = -400 + 200 * i, from -400 to 400.
                GameObject card = b.Image("Card" + (i + 1), hand, -400 + 200 * i, 0, 150, 150).gameObject;
                b.Add<CanvasGroup>(card);
                // Each card gets a CanvasGroup, an icon raised 15 above centre and a label below
                // it.
                b.Add<TalCard>(card, ("iconImage", b.Image("Icon", card, 0, 15, 110, 110)));
                b.Text("Label", card, "", 0, -60, 150, 30);
            }
            // The card container gets both the play component and the board.
            var container = b.Add<TalCardContainer>(hand, ("gamePlay", gamePlay), ("bingoCard", bingoCard));
            b.Add<BingoGamePlay>(play, ("bingoCard", bingoCard), ("talCardContainer", container), ("stageGoalText", goal),
                ("bingoCompletionText", progress), ("bingoLineSigns", lineSigns), ("stageSignContainer", stageSigns.transform),
                ("stageGoalsignContainer", goalSigns.transform));

            GameObject resultObject = b.Ui("Result", canvas);
            // The result shows a single text for the bingo line count, and its own component
            // handles reset.
            var result = b.Add<BingoResultManager>(resultObject, ("bingoLineCountText", b.Text("ResultText", resultObject, "", 0, 100)));
            b.Button("ResetButton", resultObject, 0, -200, result, "OnResetButton");

            GameObject manual = b.Manual(canvas, "탈 카드를 빙고판에 끌어다 놓아 같은 탈 다섯 개로 줄을 만들어요", manager, "CloseManual");

            b.Add<BingoGameManager>(manager.gameObject, ("introPanel", intro), ("playPanel", gamePlay), ("resultPanel", result), ("manualPanel", manual));
        }
    }
}
