// The YutDivination scene: intro and manual, the play panel (the throw clip, the throw button, the three results, the
// speech bubble, the YutResult panel with its four sticks) and the result with the three pictures and the divination.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using YutDivination;

namespace Host.Scenes
{
    public static class YutDivinationScene
    {
        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            // Created at once with no fields, because the intro and HomeButton below name it as
            // the target of their click methods.
            var manager = b.Add<GameManager>(new GameObject("GameManager"));

            GameObject intro = b.Intro(canvas, "윷점", manager, "OnStartButton", "OnManualButton");

            GameObject play = b.Ui("Play", canvas);
            GameObject thrower = b.Image("Thrower", play, 0, 0, 600, 600).gameObject;
            // Pairs each animator state with a length: Idle with 1 and PlayAni with 1.5.
            Animator throwClip = b.Animator(thrower, ("Idle", 1f), ("PlayAni", 1.5f));
            // Made before its fields exist so that NextButton and ThrowButton can name it as their
            // click target; the later b.Add<GamePlay> call on play supplies the fields.
            var gamePlay = b.Add<GamePlay>(play);
            GameObject bubble = b.Image("Bubble", play, 400, 250, 500, 150).gameObject;
            GameObject panel = b.Image("YutResultPanel", play, 0, 0, 900, 700).gameObject;
            // The two sprites take index 0 (yut_flat) and index 1 (yut_round). The four sticks sit
            // 200 apart, at x = -300, -100, 100 and 300.
            var yutResult = b.Add<YutResult>(panel, ("sprites", new[] { b.Sprite("yut_flat"), b.Sprite("yut_round") }),
                ("Yuts", Enumerable.Range(1, 4).Select(i => b.Image("Yut" + i, panel, -300 + 200 * (i - 1), 50, 80, 400)).ToArray()),
                ("resultText", b.Text("YutResultText", panel, "", 0, 300, 300)));
            Button next = b.Button("NextButton", panel, 0, -280, gamePlay, "OnNextPlay");
            // Given only after the button exists, because this text is a child of NextButton,
            // which itself needs gamePlay.
            SceneBuilder.Set(yutResult, "buttonText", b.Text("NextButtonText", next.gameObject, "", 0, 0, 300));
            // The three throw texts run left to right at x = -700, -550 and -400.
            b.Add<GamePlay>(play, ("resultTexts", Enumerable.Range(1, 3).Select(i => b.Text("Throw" + i, play, "", -700 + 150 * (i - 1), 450, 100)).ToArray()),
                ("yutResult", yutResult), ("animator", throwClip), ("resultBubble1", b.Text("BubbleResult", bubble, "", -150, 0, 100)),
                ("resultBubble2", b.Ui("BubbleText", bubble, 80, 0, 300, 100).AddComponent<Text>()),
                ("yutPlayButton", b.Button("ThrowButton", play, 0, -450, gamePlay, "OnPlayButton").gameObject));

            GameObject over = b.Ui("Result", canvas);
            var description = b.Text("Description", over, "", 0, -150, 600, 300);
            description.gameObject.AddComponent<CanvasGroup>();
            // The order of the five names fixes each sprite's index in resultSprites. The three
            // pictures sit at x = -300, 0 and 300.
            var result = b.Add<ResultManager>(over, ("resultSprites", new[] { "도", "개", "걸", "윷", "모" }.Select(n => b.Sprite("yut_" + n)).ToArray()),
                ("resultImages", Enumerable.Range(1, 3).Select(i => b.Image("ResultImage" + i, over, -300 + 300 * (i - 1), 200, 200, 200)).ToArray()),
                ("descriptionText", description));
            b.Button("HomeButton", over, 0, -430, manager, "OnResetButton");

            GameObject manual = b.Manual(canvas, "윷을 세 번 던져 올해의 운세를 알아봐요");

            // Comes last because the four panels it names exist only after the steps above.
            b.Add<GameManager>(manager.gameObject, ("introPanel", intro), ("playPanel", gamePlay), ("resultPanel", result), ("manualPanel", manual));
        }
    }
}
