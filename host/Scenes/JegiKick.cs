// The JegiKick scene: intro, play panel (score, hearts, character, jegi, "+N" score prefab, joystick), result and manual.
using JegiKick;
using TMPro;
using UnityEngine;

namespace Host.Scenes
{
    public static class JegiKickScene
    {
        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<GameManager>(new GameObject("GameManager"));

            GameObject intro = b.Intro(canvas, "제기차기", manager, "OnStartButton", "OnManualButton");

            GameObject play = b.Ui("Play", canvas);
            TextMeshProUGUI score = b.Text("ScoreText", play, "0", 0, 480);
            // The hearts sit left to right, 70 pixels apart, at x -860, -790 and -720.
            GameObject[] hearts =
            {
                b.Image("Heart1", play, -860, 480, 60, 60).gameObject,
                b.Image("Heart2", play, -790, 480, 60, 60).gameObject,
                b.Image("Heart3", play, -720, 480, 60, 60).gameObject,
            };
            UltimateJoystick joystick = b.Joystick("Joystick", play, -700, -350, 300);
            GameObject characterObject = b.Image("Character", play, 0, -350, 200, 300).gameObject;
            b.Animator(characterObject, ("PlayAni", 0.5f));
            // The character reads the joystick built just above.
            var character = b.Add<Character>(characterObject, ("joystick", joystick));
            // The jegi starts at y 300, above the character at -350.
            var jegi = b.Add<Jegi>(b.Image("Jegi", play, 0, 300, 80, 80).gameObject);
            // ScoreParent holds the spawned score popups.
            GameObject scoreParent = b.Ui("ScoreParent", play);
            b.Button("PlayManualButton", play, 860, 480, manager, "OnManualButton");

            // The popup prefab carries a TextMeshProUGUI and a Score, both on its root.
            GameObject scorePrefab = b.Prefab("ScorePopup", 200, 80);
            b.Add<TextMeshProUGUI>(scorePrefab);
            b.Add<Score>(scorePrefab);

            // The only joystick button passed is the joystick's own GameObject.
            var gamePlay = b.Add<GamePlay>(play,
                ("scoreText", score), ("hearts", hearts), ("character", character), ("jegi", jegi),
                ("scoreParent", scoreParent.transform), ("joystickButtons", new[] { joystick.gameObject }), ("scorePrefab", scorePrefab));

            GameObject resultObject = b.Ui("Result", canvas);
            var result = b.Add<Result>(resultObject,
                ("scoreText", b.Text("ResultScore", resultObject, "", 0, 200)),
                ("kickCountText", b.Text("KickCountText", resultObject, "", 0, 50)),
                ("maxComboText", b.Text("MaxComboText", resultObject, "", 0, -50)));
            // Home resets through the manager. Retry calls the same start handler as the intro.
            b.Button("HomeButton", resultObject, -200, -300, manager, "OnResetButton");
            b.Button("RetryButton", resultObject, 200, -300, manager, "OnStartButton");

            // This manual is built with no manager or close handler, unlike the intro.
            GameObject manual = b.Manual(canvas, "←/→ 로 움직이고 Space 로 제기를 차요");

            b.Add<GameManager>(manager.gameObject,
                ("introPanel", intro), ("playPanel", gamePlay), ("resultPanel", result), ("manualPanel", manual));
        }
    }
}
