// The Quiz scene: background, intro, the quiz panel (number, question, four UIButton answers, hint, restart, manual),
// the O/X panel, result and manual.
using Quiz;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class QuizScene
    {
        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            // The background is kept so the manager can swap its sprite through bgImage.
            Image background = b.Image("Background", canvas);
            var manager = b.Add<QuizManager>(new GameObject("QuizManager"));

            GameObject intro = b.Intro(canvas, "명절 낱말 퀴즈", manager, "OnStartButton", "ShowManual");

            GameObject play = b.Ui("QuizPlay", canvas);
            // The component is added empty so that the buttons below can target it; its fields
            // follow in the second Add call.
            var quizPlay = b.Add<QuizPlay>(play);
            TextMeshProUGUI number = b.Text("QuestionNo", play, "", -800, 450, 100);
            GameObject questionPanel = b.Ui("QuestionPanel", play);
            TextMeshProUGUI question = b.Text("QuestionText", questionPanel, "", 0, 250, 1400, 200);
            var answers = new UIButton[4];
            for (int i = 0; i < 4; i++)
            {
                // The answers form a 2 x 2 grid: even indices go left (-350) and odd ones right
                // (350), while 0 and 1 sit at y = 0 and 2 and 3 at y = -200.
                GameObject answer = b.Image("Answer" + (i + 1), questionPanel, i % 2 == 0 ? -350 : 350, i < 2 ? 0 : -200, 600, 150).gameObject;
                b.Text("Label", answer, "", 0, 4, 560, 120);
                // UIButton is added after the label, so each answer carries its Label child.
                answers[i] = b.Add<UIButton>(answer);
            }
            GameObject hint = b.Image("HintButton", play, 800, 450, 200, 100).gameObject;
            b.Text("Label", hint, "힌트", 0, 4, 180, 80);
            // The hint button gets four state sprites, all 200 x 100 to match its size.
            var hintButton = b.Add<UIButtonWithOutSprite>(hint,
                ("normalSprite", b.Sprite("hint_normal", 200, 100)), ("hoverSprite", b.Sprite("hint_hover", 200, 100)),
                ("pressedSprite", b.Sprite("hint_pressed", 200, 100)), ("outSprite", b.Sprite("hint_out", 200, 100)));
            // The hint is wired through its own onClick, not through b.Button.
            b.On(hintButton.onClick, quizPlay, "OnHintButton");
            b.Button("RestartButton", play, 800, 300, quizPlay, "OnRestartButton");
            b.Button("PlayManualButton", play, 800, 150, quizPlay, "OnManualButton");

            GameObject ox = b.Ui("OXPanel", play);
            // The marks go in as O first, then X, so index 0 is O and index 1 is X.
            GameObject[] marks = { b.Image("O", ox, 0, 200, 300, 300).gameObject, b.Image("X", ox, 0, 200, 300, 300).gameObject };
            TextMeshProUGUI answerText = b.Text("ResultText", ox, "", 0, -50, 800);
            TextMeshProUGUI description = b.Text("ResultDescription", ox, "", 0, -150, 1200);
            b.Button("NextButton", ox, 0, -350, quizPlay, "OnNextButton");
            // The answers go in as an array in grid order 0 to 3.
            b.Add<QuizPlay>(play, ("questionNo", number), ("questionText", question), ("answerItems", answers),
                ("questionPanel", questionPanel), ("resultPanel", ox), ("resultImage", marks),
                ("resultText", answerText), ("resultDescription", description));

            GameObject resultObject = b.Ui("Result", canvas);
            var result = b.Add<ResultManager>(resultObject,
                ("scoreText", b.Text("ScoreText", resultObject, "", 0, 200)), ("correctCountText", b.Text("CorrectCountText", resultObject, "", 0, 50)));
            b.Button("CloseButton", resultObject, 0, -300, result, "OnCloseButton");

            GameObject manual = b.Manual(canvas, "알맞은 답을 고르고, 모르면 힌트를 눌러 보세요", manager, "HideManual");

            b.Add<QuizManager>(manager.gameObject,
                ("bgSprites", new[] { b.Sprite("bg_seollal"), b.Sprite("bg_chuseok"), b.Sprite("bg_dano") }), ("bgImage", background),
                ("introPanel", intro), ("manualPanel", manual), ("quizPlay", quizPlay), ("resultPanel", result));
        }
    }
}
