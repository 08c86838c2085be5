// The ApplePicking scene: intro and manual, the play panel (the orchard with its two spawn areas, the apple prefab, score,
// gauge, hearts, floating numbers) and the result overlay.
using System.Linq;
using ApplePicking;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class ApplePickingScene
    {
        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            // Created with no fields, so the intro and manual buttons can target it before the
            // panels exist. The panels are passed to it by the last Add on its object.
            var manager = b.Add<GameManager>(new GameObject("GameManager"));

            GameObject intro = b.Intro(canvas, "사과따기", manager, "OnStartButton", "OnManualButton");

            GameObject apple = b.Prefab("Apple", 80, 80);
            // The apple prefab gets two normal sprites and one each for golden and rotten, as
            // named sprite arrays.
            b.Add<Apple>(apple, ("image", apple.AddComponent<Image>()), ("normalSprites", new[] { b.Sprite("apple_red"), b.Sprite("apple_green") }),
                ("goldenSprites", new[] { b.Sprite("apple_golden") }), ("rottenSprites", new[] { b.Sprite("apple_rotten") }));
            // A prefab for the floating numbers, holding a TextMeshPro text and a Score component.
            GameObject floating = b.Prefab("ScorePopup", 200, 60);
            floating.AddComponent<TMPro.TextMeshProUGUI>();
            b.Add<Score>(floating);

            GameObject play = b.Ui("Play", canvas);
            // The orchard is 1920x1080, and GamePlay receives it as its canvas transform.
            GameObject orchard = b.Ui("Orchard", play, 0, 0, 1920, 1080);
            // Two 600x400 spawn areas mirrored at x -450 and 450, y 50.
            var areas = new[] { (RectTransform)b.Ui("Tree1", orchard, -450, 50, 600, 400).transform, (RectTransform)b.Ui("Tree2", orchard, 450, 50, 600, 400).transform };
            var score = b.Text("ScoreText", play, "", 700, 480, 300);
            b.Animator(score.gameObject, ("Idle", 1f), ("ScoreUp", 0.3f));
            Slider gauge = b.Ui("GaugeBar", play, 0, 480, 800, 40).AddComponent<Slider>();
            // Fields are wired by name. hearts gets three 80x80 images at x 390, 480 and 570, y
            // 400.
            var gamePlay = b.Add<GamePlay>(play, ("timeText", b.Text("TimeText", play, "", -700, 480, 400)), ("scoreText", score),
                ("difficultyDebugLabel", b.Text("DifficultyLabel", play, "", -700, 380, 400, 140)),
                ("hearts", Enumerable.Range(1, 3).Select(i => b.Image("Heart" + i, play, 300 + 90 * i, 400, 80, 80).gameObject).ToArray()),
                ("gaugeBar", gauge), ("gaugeValueText", b.Text("GaugeValue", gauge.gameObject, "", 0, 0, 100)),
                ("appleUIPrefab", apple), ("canvasTransform", (RectTransform)orchard.transform), ("appleSpawnAreas", areas),
                ("scoreTextPrefab", floating), ("scoreParentTransform", (RectTransform)b.Ui("Scores", play).transform));
            // Buttons are given a target component and a method name to call on click.
            b.Button("PlusButton", play, 850, 380, gamePlay, "OnShowManual");
            b.Button("RestartButton", play, 600, -480, gamePlay, "OnRestartButton");
            b.Button("ExitButton", play, 850, -480, gamePlay, "OnExitButton");

            // The result overlay is an image, with ResultManager and the reset button on it.
            GameObject over = b.Image("Result", canvas, 0, 0, 1000, 700).gameObject;
            var resultScore = b.Text("ResultScore", over, "", 0, 150, 600, 100);
            // The final score is set larger than the default text.
            resultScore.fontSizeValue = 72;
            var result = b.Add<ResultManager>(over, ("scoreText", resultScore),
                ("timeText", b.Text("ResultTime", over, "", 0, 0, 600, 120)));
            b.Button("ResetButton", over, 0, -250, result, "OnResetButton");

            GameObject manual = b.Manual(canvas, "사과를 눌러 따요. 썩은 사과는 피해요", manager, "CloseManual");

            // Panels are passed by role: intro, play (the GamePlay), result (the ResultManager)
            // and manual.
            b.Add<GameManager>(manager.gameObject, ("introPanel", intro), ("playPanel", gamePlay), ("resultPanel", result), ("manualPanel", manual));
        }
    }
}
