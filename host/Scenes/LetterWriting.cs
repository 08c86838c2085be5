// The LetterWriting scene: intro, the play panel (five topic buttons, Next, the five papers each with its four input
// fields, the capture anchors, Complete, the alert), the result with the captured letter and its share handler, manual.
// The fifth paper has no line limit of its own: an InputOverflowChecker on its body shows the alert instead.
using PelveTia.LetterWriting;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class LetterWritingScene
    {
        /// <summary>
        /// Five topic labels indexed by the paper button loop below, so the array length has to
        /// stay at five to match that loop.
        /// </summary>
        static readonly string[] Topics = { "고마운 분께", "생일 축하", "미안한 마음", "힘내라 응원", "보고 싶은 친구" };

        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            // The manager is created empty here, because the panels it points to are only built
            // further down; its fields are filled in at the end of Build.
            var manager = b.Add<LetterWritingGameManager>(new GameObject("GameManager"));

            GameObject intro = b.Intro(canvas, "마음을 담은 편지 쓰기", manager, "OnStartButton", "OnManualButton");

            GameObject play = b.Ui("Play", canvas);
            // The component is added before its fields are known so that the Next, Complete and
            // alert close buttons below have a target; its fields are passed in the later Add call
            // on this same object.
            var gamePlay = b.Add<LetterWritingGamePlayMultiBody>(play);
            GameObject buttonPanel = b.Ui("PaperButtons", play);
            var buttons = new Button[5];
            for (int i = 0; i < 5; i++)
            {
                // Buttons sit 380 apart from -760, giving x = -760, -380, 0, 380, 760, centred on
                // the panel; they get no target or method here.
                buttons[i] = b.Button("Paper" + (i + 1), buttonPanel, -760 + 380 * i, 100, null, null);
                b.Image("Selected", b.Ui("Mask", buttons[i].gameObject, 0, 0, 300, 100), 0, 0, 300, 100, false);
                b.Text("Label", buttons[i].gameObject, " " + Topics[i] + " ", 0, 0, 280, 80);
            }
            b.Button("NextButton", buttonPanel, 0, -300, gamePlay, "OnClickNextToWriting");
            var topic = b.Text("TopicText", play, "", 0, 480, 600);

            GameObject writing = b.Ui("PaperSelection", play);
            // The two anchors sit on the corners of the 1000 x 800 paper centred at (0, 20): left
            // = -500, top = 20 + 400 = 420, right = 500, bottom = 20 - 400 = -380.
            GameObject leftTop = b.Ui("LetterLeftTop", writing, -500, 420, 10, 10);
            GameObject rightBottom = b.Ui("LetterRightBottom", writing, 500, -380, 10, 10);
            var papers = new GameObject[5];
            // Holds the body field of the last paper built; each pass of the loop overwrites it,
            // so after the loop it is the fifth paper's body.
            InputField checkedBody = null;
            for (int i = 0; i < 5; i++)
            {
                papers[i] = b.Image("PaperView" + (i + 1), writing, 0, 20, 1000, 800).gameObject;
                InputField body = Field(b, papers[i], "BodyTop", 0, 80, 200);
                // The limit is chosen by index: i = 0 to 3 gives 3 lines, i = 4 gives 0.
                b.Add<LetterPaperVisualInputs>(papers[i], ("titleInput", Field(b, papers[i], "To", -200, 320, 60)),
                    ("bodyInputTop", body), ("bodyInputBottom", Field(b, papers[i], "BodyBottom", 0, -140, 200)),
                    ("recipientInput", Field(b, papers[i], "From", 200, -320, 60)), ("bodyMaxAllowedLines", i < 4 ? 3 : 0));
                checkedBody = body;
            }
            b.Button("CompleteButton", play, 800, -450, gamePlay, "OnClickComplete");

            GameObject alert = b.Image("AlertPanel", play, 0, 0, 900, 300).gameObject;
            b.Text("AlertText", alert, "", 0, 40, 800, 120);
            b.Button("AlertCloseButton", alert, 0, -90, gamePlay, "CloseAlertPanel");
            // Every object named in this call already exists at this point, which is why the
            // fields go in only after the papers and the alert are built.
            b.Add<LetterWritingGamePlayMultiBody>(play, ("paperSelectButtonPanel", buttonPanel), ("paperSelectButtons", buttons),
                ("paperSelectionPanel", writing), ("paperVisualRoots", papers), ("selectedLetterTypeText", topic),
                ("alertPanel", alert), ("leftTopAnchor", leftTop.transform), ("rightBottomAnchor", rightBottom.transform));
            // The checker is put on the fifth body with the same 3-line limit that the other four
            // papers carry.
            var checker = b.Add<InputOverflowChecker>(checkedBody.gameObject, ("mainInputField", checkedBody),
                ("textComponent", checkedBody.textComponent), ("maxAllowedLines", 3));
            // When the checker raises onExceededMaxLines, the alert panel is turned on through
            // SetActive(true).
            b.On(checker.onExceededMaxLines, alert, "SetActive", true);

            GameObject resultObject = b.Ui("Result", canvas);
            // One RawImage is shared: it goes to the Save button as its argument and to the result
            // manager as letterImage.
            var letter = b.Ui("LetterImage", resultObject, 0, 40, 1000, 800).AddComponent<RawImage>();
            GameObject share = b.Ui("ShareUI", resultObject, 600, -250, 400, 150);
            var handler = b.Add<ResultShareHandler>(resultObject, ("gameName", "편지쓰기"), ("shareUI", share));
            b.Button("InstagramButton", share, -100, 0, handler, "OnInstagramShareButton");
            b.Button("FacebookButton", share, 100, 0, handler, "OnFacebookShareButton");
            // The letter image is passed as the argument of OnCaptureButtonWithRawImage.
            b.Button("SaveButton", resultObject, -300, -450, handler, "OnCaptureButtonWithRawImage", letter);
            b.Button("ShareButton", resultObject, 0, -450, handler, "OnShareButton");
            var result = b.Add<LetterWritingResultManager>(resultObject, ("shareHandler", handler), ("letterImage", letter));
            b.Button("ResetButton", resultObject, 300, -450, result, "OnResetButton");

            GameObject manual = b.Manual(canvas, "편지지를 고르고 받는 사람, 내용, 보낸이를 써요", manager, "CloseManual");

            // Last step: the manager gets the intro, the play and result components and the
            // manual, all of which exist by now.
            b.Add<LetterWritingGameManager>(manager.gameObject, ("introPanel", intro), ("playPanel", gamePlay),
                ("resultPanel", result), ("manualPanel", manual));
        }

        // A legacy input field: its Text (40 px, so about 22 Hangul characters a line on a 900 px field) and placeholder.
        static InputField Field(SceneBuilder b, GameObject paper, string name, float x, float y, float h)
        {
            // The width is chosen by name: "BodyTop" and "BodyBottom" get 900, while "To" and
            // "From" get 400.
            GameObject go = b.Image(name, paper, x, y, name.StartsWith("Body") ? 900 : 400, h).gameObject;
            var text = b.Ui("Text", go).AddComponent<Text>();
            // The font size is written through Set under the name fontSizeValue, not through a
            // property.
            SceneBuilder.Set(text, "fontSizeValue", 40f);
            var placeholder = b.Ui("Placeholder", go).AddComponent<Text>();
            // The Text and the placeholder made above become the field's text and placeholder
            // components.
            return b.Add<InputField>(go, ("textComponentValue", text), ("placeholderValue", placeholder));
        }
    }
}
