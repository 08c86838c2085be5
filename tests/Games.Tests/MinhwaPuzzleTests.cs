/*
 * These tests cover the Minhwa puzzle: a group button opens a slide list of stages showing name
 * and star count, Start deals a six-piece board, pieces are dragged into slots against a clock,
 * and the result screen offers the picture, capture, share, retry and next stage. Start picks a
 * group, advances the slides a given number of times and starts the stage; Solve drops Piece_i
 * into Slot_i for all six. Group 1 covers stages 1 to 3 and group 2 starts at stage 4, as the
 * currentStage checks show.
 */
using System.IO;
using System.Linq;
using MinhwaPuzzle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class MinhwaPuzzleTests
    {
        /// <summary>
        /// Counts the children of Stars whose Star object is active.
        /// </summary>
        static int Stars(Game g) => g.Obj("Stars").transform.Cast<Transform>().Count(t => t.Find("Star").gameObject.activeSelf);

        static Game Start(string group, int nexts = 0)
        {
            var g = new Game("MinhwaPuzzle").Do("click " + group);
            // Each slide step waits 0.4 seconds for the slide to finish moving.
            for (int i = 0; i < nexts; i++) g.Do("click SlideNextButton", "wait 0.4");
            // The 0.1-second wait lets the PuzzleBoard(Clone) and its pieces appear before tests
            // touch them.
            return g.Do("click StartButton", "wait 0.1");
        }

        static Game Solve(Game g)
        {
            for (int i = 0; i < 6; i++) g.Do($"drag Piece_{i} Slot_{i}");
            return g;
        }

        [Fact]
        public void AGroupsSlidesShowNameAndStarsAndStartDealsTheBoard()
        {
            var g = new Game("MinhwaPuzzle").Do("click Group1Button");
            Assert.True(g.Active("SlideStep"));
            Assert.Equal("sign_group1", g.Get<Image>("SelectionSign").sprite.name);
            Assert.Equal("까치호랑이", g.Text("StageName"));
            Assert.Equal(2, Stars(g));
            g.Do("click SlideNextButton", "wait 0.4");
            Assert.Equal("모란도", g.Text("StageName"));
            Assert.Equal(3, Stars(g));
            // One slide step moves the content strip to x = -700.
            Assert.Equal(-700f, g.Pos("Content").x);

            g.Do("click BackButton", "click Group2Button");
            Assert.Equal("연화도", g.Text("StageName"));
            Assert.Equal(1, Stars(g));
            g.Do("click StartButton", "wait 0.1");
            Assert.True(g.Active("PuzzleBoard(Clone)"));
            Assert.Equal(6, g.Obj("PiecePool").GetComponentsInChildren<PuzzlePiece>(false).Length);
            // After the 0.1-second wait the 180-second clock already shows 02:59.
            Assert.Equal("남은 시간 02:59", g.Text("TimeText"));
            Assert.Equal(180f, g.Get<Slider>("TimeSlider").maxValue);
            Assert.Equal(4, g.Get<GamePlay>("Play").currentStage);

            // The WebGLPlayer run, given 0.1 seconds to load, shows the same first stage name.
            g = new Game("MinhwaPuzzle", "WebGLPlayer").Do("wait 0.1", "click Group1Button");
            Assert.Equal("까치호랑이", g.Text("StageName"));
        }

        [Fact]
        public void PiecesSnapIntoSlotsAndTheRoundEndsInSuccessOrFailure()
        {
            var g = Start("Group1Button");
            // A piece in the wrong slot still sits there but is tinted grey (217/255); in its own
            // slot it turns white.
            g.Do("drag Piece_0 Slot_1");
            Assert.Equal("Slot_1", g.Obj("Piece_0").transform.parent.name);
            Assert.Equal(new Color(217 / 255f, 217 / 255f, 217 / 255f, 1f), g.Get<PuzzlePiece>("Piece_0").pieceImage.color);
            g.Do("drag Piece_0 Slot_0");
            Assert.Equal("Slot_0", g.Obj("Piece_0").transform.parent.name);
            Assert.Equal(Color.white, g.Get<PuzzlePiece>("Piece_0").pieceImage.color);

            // A drop on empty space sends the piece back to PiecePool while leaving it at the drop
            // point (200, 200).
            g.Do("drag Piece_1 200 200");
            Assert.Equal("PiecePool", g.Obj("Piece_1").transform.parent.name);
            Assert.Equal(new Vector2(200, 200), (Vector2)g.Obj("Piece_1").transform.position);

            Solve(g);
            Assert.True(g.Active("Result"));
            Assert.Equal("성공!", g.Text("ResultTitle"));
            Assert.True(g.Active("ClearedSign") && g.Active("BottomSuccess"));

            // ClockButton raises the limit from 180 to 240 seconds, so the stage is still running
            // at 235 and fails by 241.
            g = Start("Group2Button").Do("click ClockButton");
            Assert.Equal(240f, g.Get<Slider>("TimeSlider").maxValue);
            g.Do("wait 235");
            Assert.False(g.Active("Result"));
            g.Do("wait 6");
            Assert.Equal("실패!", g.Text("ResultTitle"));
            Assert.True(g.Active("FailedSign") && g.Active("BottomFailure"));
            Assert.Empty(g.Player.Errors);
        }

        [Fact]
        public void TheManualPausesTheClockAndRestartDealsTheStageAgain()
        {
            // The clock text stays the same while the manual is open and moves again once it
            // closes.
            var g = Start("Group1Button").Do("wait 2", "click PlayManualButton");
            string time = g.Text("TimeText");
            Assert.True(g.Active("Manual"));
            g.Do("wait 5");
            Assert.Equal(time, g.Text("TimeText"));
            g.Do("click ManualCloseButton", "wait 2");
            Assert.NotEqual(time, g.Text("TimeText"));

            // Restart puts the placed piece back: all six are in the pool, none on the board, with
            // a fresh clock.
            g.Do("drag Piece_2 Slot_2", "click RestartButton", "wait 0.1");
            Assert.Equal("남은 시간 02:59", g.Text("TimeText"));
            Assert.Equal(6, g.Obj("PiecePool").GetComponentsInChildren<PuzzlePiece>(false).Length);
            Assert.Empty(g.Obj("PuzzleBoard(Clone)").GetComponentsInChildren<PuzzlePiece>(false));
            Assert.Equal(1, g.Get<GamePlay>("Play").currentStage);
        }

        [Fact]
        public void TheResultShowsThePictureAndGoesOnCapturesAndShares()
        {
            // One slide step makes this stage 2; the picture panel hides the score panel by alpha
            // 0 and shows the 675 by 900 "final" image.
            var g = Solve(Start("Group1Button", 1)).Do("click PictureButton");
            Assert.True(g.Active("CompletedPicturePanel"));
            Assert.Equal(0f, g.Get<CanvasGroup>("CompletedScorePanel").alpha);
            Assert.Equal("final", g.Get<RawImage>("ResultImage").texture.name);
            Assert.Equal(new Vector2(675, 900), g.Get<RectTransform>("ResultImage").sizeDelta);
            g.Do("click ClosePictureButton");
            Assert.False(g.Active("CompletedPicturePanel"));

            g.Do("click CaptureButton");
            // The screenshot path comes from its log line and must lie under persistentDataPath
            // with the puzzle prefix.
            string saved = g.Log.Single(l => l.StartsWith("스크린샷 저장 완료: ")).Substring("스크린샷 저장 완료: ".Length);
            Assert.StartsWith(Path.Combine(Application.persistentDataPath, "MinhwaPuzzle_"), saved);
            Assert.True(File.Exists(saved));

            g.Do("click ShareButton");
            // Outside WebGL, sharing logs a warning and then reports success False to its
            // completion callback.
            Assert.Contains("Warning: [SocialShare] 공유 메뉴는 WebGL 빌드에서만 지원됩니다.", g.Log);
            Assert.Equal("[SocialShare] onComplete 콜백 호출. success: False", g.Log.Last());

            // Retry replays stage 2, and Next moves to stage 3 with a 300-second clock; after the
            // last stage Next goes back to group selection.
            g.Do("click RetryButton", "wait 0.1");
            Assert.Equal(2, g.Get<GamePlay>("Play").currentStage);
            Solve(g).Do("click NextStageButton", "wait 0.1");
            Assert.Equal(3, g.Get<GamePlay>("Play").currentStage);
            Assert.Equal(300f, g.Get<Slider>("TimeSlider").maxValue);
            Solve(g);
            Assert.True(g.Active("BottomFinalSuccess"));
            g.Do("click NextStageButton");
            Assert.True(g.Active("GroupSelection"));
            Assert.False(g.Active("Play"));

            // Reset from a result returns to the intro with group selection showing.
            g = Solve(Start("Group2Button")).Do("click ResetButton");
            Assert.True(g.Active("Intro") && g.Active("GroupSelection"));
        }
    }
}
