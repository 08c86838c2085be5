// The FrogEating scene: intro and manual, the play panel (the field the items fall in, the frog, the life bar, the
// countdown, floating numbers, the joystick) and the result with capture and share.
using System.Linq;
using FrogEating;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class FrogEatingScene
    {
        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<GameManager>(new GameObject("GameManager"));

            // The manager is created first so the intro buttons can target it; its panel fields
            // are filled in at the end, once every panel exists.
            GameObject intro = b.Intro(canvas, "개구리알먹기", manager, "OnStartButton", "OnManualButton");

            // A falling item: one picture per kind, in the order of FrogEggType.
            GameObject item = b.Prefab("Item", 80, 80);
            // Each name becomes an 80x80 image child centred on the 80x80 item, so whichever
            // visual is shown covers the whole item.
            b.Add<FrogEgg>(item, ("typeVisuals", new[] { "GreenEgg", "GoldenEgg", "GreenFrog", "RedFrog", "Tadpole" }
                .Select(n => b.Image(n, item, 0, 0, 80, 80).gameObject).ToArray()));
            // The collider matches the prefab's 80x80 size, so overlap is tested against the
            // item's full visible area.
            var collider = item.AddComponent<BoxCollider2D>();
            collider.size = new Vector2(80, 80);
            // As a trigger, the item reports overlap with the frog without being pushed by it.
            collider.isTrigger = true;
            GameObject floating = b.Prefab("ScorePopup", 200, 60);
            floating.AddComponent<TMPro.TextMeshProUGUI>();
            b.Add<Score>(floating);

            GameObject play = b.Ui("Play", canvas);
            GameObject field = b.Ui("Field", play, 0, 0, 1920, 1080);
            // The frog's centre is at -430 inside the 1080-tall field, so its 150-pixel body spans
            // -505 to -355, just above the field's bottom edge at -540.
            GameObject frog = b.Image("Frog", field, 0, -430, 150, 150).gameObject;
            frog.AddComponent<BoxCollider2D>().size = new Vector2(150, 150);
            // In Unity 2D, trigger events need a Rigidbody2D on one of the two colliders;
            // kinematic keeps gravity and collisions from moving the frog.
            frog.AddComponent<Rigidbody2D>().isKinematic = true;
            // Slider min stays at its default 0, so life runs 0 to 100.
            Slider life = b.Ui("LifeSlider", play, 0, 480, 800, 40).AddComponent<Slider>();
            life.maxValue = 100;
            b.Text("LifeText", life.gameObject, "", 0, 0, 100);
            UltimateJoystick joystick = b.Joystick("Joystick", play, -750, -400, 200);
            // canvasTransform is the field, not the canvas, so items and the frog share one
            // parent. Floating numbers go under the separate Scores object instead.
            var gamePlay = b.Add<GamePlay>(play, ("timeText", b.Text("TimeText", play, "", -600, 480, 400)),
                ("scoreText", b.Text("ScoreText", play, "", 600, 480, 200)),
                ("countdownText", b.Ui("CountdownText", play, 0, 100, 400, 200).AddComponent<Text>()),
                ("character", (RectTransform)frog.transform), ("animator", b.Animator(frog, ("Idle", 1f), ("Clear", 0.5f), ("Fail", 0.5f))),
                ("frogEggUIPrefab", item), ("canvasTransform", (RectTransform)field.transform),
                ("scoreTextPrefab", floating), ("scoreParentTransform", (RectTransform)b.Ui("Scores", play).transform),
                ("joystick", joystick), ("joystickButtons", new[] { joystick.gameObject }), ("lifeSlider", life));
            // This manual button calls the manager, while the other play buttons call GamePlay.
            b.Button("PlayManualButton", play, 300, 480, manager, "OnManualButton");
            b.Button("RestartButton", play, 600, -480, gamePlay, "OnRestartButton");
            b.Button("ExitButton", play, 850, -480, gamePlay, "OnExitButton");
            b.Button("TestGameoverButton", play, 850, -360, gamePlay, "OnTestGameover");

            GameObject over = b.Ui("Result", canvas);
            GameObject shareUI = b.Ui("ShareUI", over, 0, -250, 700, 120);
            var result = b.Add<ResultManager>(over, ("scoreText", b.Text("ResultTime", over, "", 0, 250, 300)),
                ("countText", b.Text("ResultCount", over, "", 0, 50, 700, 120)), ("shareUI", shareUI));
            // Being children of shareUI, the two share buttons show and hide with it.
            b.Button("InstagramButton", shareUI, -150, 0, result, "OnInstagramShareButton");
            b.Button("FacebookButton", shareUI, 150, 0, result, "OnFacebookShareButton");
            b.Button("CaptureButton", over, -400, -400, result, "OnCaptureButton");
            b.Button("ShareButton", over, 0, -400, result, "OnShareButton");
            // Reset goes to the manager rather than to ResultManager.
            b.Button("ResetButton", over, 400, -400, manager, "OnResetButton");

            GameObject manual = b.Manual(canvas, "방향키로 개구리를 움직여 개구리알을 먹어요", manager, "OnCloseManualButton");

            // Pairs each panel field name with its built panel. The play and result entries are
            // the components, not their GameObjects.
            b.Add<GameManager>(manager.gameObject, ("introPanel", intro), ("playPanel", gamePlay), ("resultPanel", result), ("manualPanel", manual));
        }
    }
}
