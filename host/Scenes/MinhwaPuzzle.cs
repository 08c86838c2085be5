// The MinhwaPuzzle scene: the stage select (group buttons, picture slider with name and stars), the play panel (board
// root, piece pool with its drag area, timer, clock, manual and restart), a 3x2 puzzle board prefab per stage registered
// under Resources, the result panel with its completed-picture view, and the manual.
using MinhwaPuzzle;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class MinhwaPuzzleScene
    {
        /// <summary>
        /// 3 by 2 slots of 150 with a 4 spacing, so a board is 3 × 154 = 462 wide and 2 × 154 = 308
        /// high.
        /// </summary>
        const int Columns = 3, Rows = 2, SlotSize = 150, Spacing = 4;

        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<GameManager>(new GameObject("GameManager"));

            // Stage select
            GameObject intro = b.Ui("Intro", canvas);
            GameObject select = b.Ui("StageSelect", intro);
            var panel = b.Add<MinhwaStageSelectPanel>(select);
            Image sign = b.Image("SelectionSign", select, 0, 450, 400, 80);
            Image background = b.Image("SelectionBg", select, 0, 0, 1920, 1080);
            // The background is created after the sign. Moving it to index 0 draws it behind the
            // sign and the groups instead of covering them.
            background.transform.SetSiblingIndex(0);
            GameObject groups = b.Ui("GroupSelection", select);
            // Each group button gets two handlers on the same click: OnGroup1ButtonClick and
            // OnSelectGroup1, and likewise for group 2.
            Button group1 = b.Button("Group1Button", groups, -300, 0, panel, "OnGroup1ButtonClick");
            b.On(group1.onClick, panel, "OnSelectGroup1");
            b.Image("Selected", group1.gameObject, 0, 0, 320, 120, false);
            Button group2 = b.Button("Group2Button", groups, 300, 0, panel, "OnGroup2ButtonClick");
            b.On(group2.onClick, panel, "OnSelectGroup2");
            b.Image("Selected", group2.gameObject, 0, 0, 320, 120, false);

            // The slide step starts hidden, so the group selection shows first.
            GameObject slides = b.Ui("SlideStep", select, active: false);
            GameObject sliderObject = b.Ui("Slider", slides, 0, 50, 700, 600);
            GameObject viewport = b.Ui("Viewport", sliderObject, 0, 0, 700, 600);
            GameObject content = b.Ui("Content", viewport, 0, 0, 700, 600);
            GameObject slide = b.Prefab("Slide", 700, 600);
            Image frame = b.Image("ThumbnailFrame", slide, 0, 0, 600, 500);
            Image thumbnail = b.Image("Thumbnail", b.Ui("ThumbnailArea", slide, 0, 0, 600, 500), 0, 0, 600, 500);
            b.Add<MinhwaStageSlideUI>(slide, ("stageThumbnail", thumbnail), ("thumbnailFrame", frame),
                ("overlayPanel", b.Image("Overlay", slide, 0, 0, 700, 600, false).gameObject));
            // The slider gets the slide prefab's MinhwaStageSlideUI component, not the GameObject.
            var slider = b.Add<DOTweenImageSlider>(sliderObject, ("slidePrefab", slide.GetComponent<MinhwaStageSlideUI>()),
                ("viewport", (RectTransform)viewport.transform), ("content", (RectTransform)content.transform),
                ("previousButton", b.Button("SlidePrevButton", slides, -500, 50, null, null)),
                ("nextButton", b.Button("SlideNextButton", slides, 500, 50, null, null)));
            GameObject stars = b.Ui("Stars", slides, 0, -330, 500, 80);
            // Five star slots at x = -200 to 200 in steps of 100. Each is 80 wide, leaving 20
            // between them, and each holds a child Star.
            for (int i = 0; i < 5; i++)
                b.Image("Star", b.Image("StarSlot" + (i + 1), stars, -200 + 100 * i, 0, 80, 80).gameObject, 0, 0, 80, 80);
            var nameLabel = b.Text("StageName", slides, "", 0, -260, 600);
            b.Button("StartButton", slides, 0, -450, manager, "OnStartButton");
            b.Button("BackButton", slides, -700, -450, panel, "OnClickShowGroupSelection");
            b.Add<MinhwaStageSelectPanel>(select,
                ("selectionSignSprites", new[] { b.Sprite("sign_group1"), b.Sprite("sign_group2") }),
                ("selectionBgSprites", new[] { b.Sprite("bg_group1"), b.Sprite("bg_group2") }),
                ("selectionSignImage", sign), ("selectionBgImage", background), ("groupSelectionRoot", groups),
                ("group1Button", group1), ("group2Button", group2), ("slideStepRoot", slides), ("imageSlider", slider),
                ("difficultyStarRoot", stars), ("currentNameLabel", nameLabel));
            // The manual button belongs to the intro, not the stage select, so it stays visible in
            // both select steps.
            b.Button("ManualButton", intro, 800, 450, manager, "OnManualButton");

            // Play
            GameObject play = b.Ui("Play", canvas);
            var gamePlay = b.Add<GamePlay>(play);
            GameObject boardRoot = b.Ui("BoardRoot", play, 300, -50, 500, 350);
            GameObject pool = b.Ui("PiecePool", play);
            // The two anchors sit at ±960, ±540, the corners of the 1920 by 1080 area the
            // selection background also covers.
            GameObject dragLeftTop = b.Ui("DragAreaLeftTop", pool, -960, 540, 10, 10);
            GameObject dragRightBottom = b.Ui("DragAreaRightBottom", pool, 960, -540, 10, 10);
            var timeSlider = b.Ui("TimeSlider", play, 0, 500, 1000, 30).AddComponent<Slider>();
            var timeText = b.Text("TimeText", play, "", 650, 500);
            b.Button("ClockButton", play, 850, 400, gamePlay, "OnClickAddedTimeButton");
            b.Button("PlayManualButton", play, 850, 280, gamePlay, "OnShowManual");
            b.Button("RestartButton", play, 850, 160, gamePlay, "OnRestartButton");
            // Pieces are SlotSize square, the same size as a board slot.
            GameObject piece = b.Prefab("Piece", SlotSize, SlotSize);
            b.Add<PuzzlePiece>(piece);
            b.Add<GamePlay>(play, ("piecePrefab", piece.GetComponent<PuzzlePiece>()), ("piecePoolRoot", (RectTransform)pool.transform),
                ("dragAreaLeftTopAnchor", (RectTransform)dragLeftTop.transform), ("dragAreaRightBottomAnchor", (RectTransform)dragRightBottom.transform),
                ("puzzleBoardRoot", boardRoot.transform), ("remainingTimeSlider", timeSlider), ("remainingTimeText", timeText));
            // One board per stage, 1 to 5, stored at MinhwaPuzzle/Stages/Stage{n}/PuzzleBoard. A
            // stage number outside 1 to 5 has no board.
            for (int n = 1; n <= 5; n++)
                b.Resource($"MinhwaPuzzle/Stages/Stage{n}/PuzzleBoard", Board(b, n));

            // Result
            GameObject resultObject = b.Ui("Result", canvas);
            var result = b.Add<ResultManager>(resultObject);
            GameObject share = b.Ui("ShareUI", resultObject, 600, -300, 400, 200);
            b.Button("InstagramButton", share, -100, 0, result, "OnInstagramShareButton");
            b.Button("FacebookButton", share, 100, 0, result, "OnFacebookShareButton");
            GameObject score = b.Ui("CompletedScorePanel", resultObject);
            b.Add<CanvasGroup>(score);
            var title = b.Text("ResultTitle", score, "", 0, 350);
            GameObject cleared = b.Image("ClearedSign", score, 0, 200, 400, 150).gameObject;
            GameObject failed = b.Image("FailedSign", score, 0, 200, 400, 150).gameObject;
            // The three bottom panels share one spot.
            GameObject bottomSuccess = b.Image("BottomSuccess", score, 0, -250, 1400, 300).gameObject;
            GameObject bottomFinal = b.Image("BottomFinalSuccess", score, 0, -250, 1400, 300).gameObject;
            GameObject bottomFailure = b.Image("BottomFailure", score, 0, -250, 1400, 300).gameObject;
            // Six "ObjectName:Method" pairs split on ':', placed at x = -750, -450, -150, 150,
            // 450, 750.
            string[] buttons = { "PictureButton:OnShowCompletedPictureButton", "NextStageButton:OnNextStageButton", "RetryButton:OnRetryButton",
                "ResetButton:OnResetButton", "CaptureButton:OnCaptureButton", "ShareButton:OnShareButton" };
            for (int i = 0; i < buttons.Length; i++)
                b.Button(buttons[i].Split(':')[0], score, -750 + 300 * i, -450, result, buttons[i].Split(':')[1]);
            GameObject picture = b.Ui("CompletedPicturePanel", resultObject);
            GameObject pictureFrame = b.Image("PictureFrame", picture, 0, 0, 700, 950).gameObject;
            var resultImage = b.Ui("ResultImage", pictureFrame, 0, 0, 650, 900).AddComponent<RawImage>();
            b.Button("ClosePictureButton", picture, 800, 450, result, "HideCompletedPicture");
            b.Add<ResultManager>(resultObject, ("resultTitleText", title), ("shareUI", share), ("missionClearedSign", cleared),
                ("missionFailedSign", failed), ("resultBottomPanelType_Success", bottomSuccess),
                ("resultBottomPanelType_FinalSuccess", bottomFinal), ("resultBottomPanelType_Failure", bottomFailure),
                ("resultImage", resultImage), ("completedPicturePanel", picture), ("completedScorePanel", score));

            GameObject manual = b.Manual(canvas, "조각을 끌어 알맞은 칸에 놓아 그림을 완성해요", manager, "CloseManual");

            b.Add<GameManager>(manager.gameObject, ("introPanel", intro), ("stageSelectPanel", panel), ("playPanel", gamePlay),
                ("resultPanel", result), ("manualPanel", manual));
        }

        // A board prefab: Columns x Rows slots laid out from its top-left corner, each with the piece picture and its number.
        static PuzzleBoard Board(SceneBuilder b, int stage)
        {
            // The board's size comes from the constants: 462 by 308.
            GameObject board = b.Prefab("PuzzleBoard", Columns * (SlotSize + Spacing), Rows * (SlotSize + Spacing));
            b.Add<Image>(board);
            for (int i = 0; i < Columns * Rows; i++)
            {
                GameObject slot = b.Ui("Slot", board, 0, 0, SlotSize, SlotSize);
                var rt = (RectTransform)slot.transform;
                // Anchored at the board's top-left corner, so x grows rightward and y must be
                // negative to go down.
                rt.anchorMin = rt.anchorMax = new Vector2(0f, 1f);
                // The column is i % Columns and the row is i / Columns. For example, i = 4 gives
                // column 1, row 1, centred at (1.5 × 154, -1.5 × 154) = (231, -231); i = 0 gives
                // (77, -77).
                rt.anchoredPosition = new Vector2((i % Columns + 0.5f) * (SlotSize + Spacing), -(i / Columns + 0.5f) * (SlotSize + Spacing));
                // Part i is the slot in row-major order, so stage{n}_part_0 to _5 must follow that
                // layout.
                b.Image("PuzzleSlot_Image", slot).sprite = b.Sprite($"stage{stage}_part_{i}", SlotSize, SlotSize);
                b.Text("PuzzleSlot_Num", slot, "", 0, 0, 60, 40);
            }
            return b.Add<PuzzleBoard>(board, ("Columns", Columns), ("Rows", Rows), ("logRefreshAllFilledDebug", false));
        }
    }
}
