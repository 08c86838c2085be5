// The SwingJump scene: intro, play panel (step, target, banner, joystick and jump button), a character canvas with the
// swing and the shoes' spawn point, the shoe prefab, result, a manual image with PC and web sprites, and a UI camera.
using SwingJump;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class SwingJumpScene
    {
        public static void Build(SceneBuilder b)
        {
            // The canvas, the manager and the UI camera come first. The character and play panel
            // are built next, and the manager's panel fields are set last.
            GameObject canvas = b.Canvas();
            b.Add<UltimateJoystickScreenSizeUpdater>(canvas);
            var manager = b.Add<GameManager>(new GameObject("GameManager"));
            GameObject camera = new GameObject("UICamera");
            b.Add<Camera>(camera);
            // The camera object holds both a Camera and a UICamera.
            b.Add<UICamera>(camera);

            GameObject intro = b.Intro(canvas, "그네 타고 신발 날리기", manager, "OnStartButton", "OnManualButton");

            // The swing hangs from its top; the seat at its bottom is where the shoe leaves from.
            GameObject characterCanvas = b.Canvas("CharacterCanvas");
            // The swing lives on a canvas of its own, separate from the main UI canvas.
            GameObject swing = b.Image("Swing", characterCanvas, 0, 400, 100, 500).gameObject;
            ((RectTransform)swing.transform).pivot = new Vector2(0.5f, 1f);
            // As a child of the swing, the seat moves with it, so shoes spawn from wherever the
            // swing currently is.
            GameObject seat = b.Ui("Seat", swing, 0, -200, 80, 80);
            GameObject shoe = b.Prefab("Shoe", 120, 120);
            b.Image("ShoeImage", shoe, 0, 0, 100, 100);
            b.Ui("DistanceText", shoe, 0, 80, 200, 50).AddComponent<Text>();
            b.Add<Shoes>(shoe);

            GameObject play = b.Ui("Play", canvas);
            UltimateJoystick joystick = b.Joystick("Joystick", play, -700, -350, 300);
            // The Character component sits on the swing object itself and is given the character
            // canvas and the seat as its spawn point.
            var character = b.Add<Character>(swing,
                ("joystick", joystick), ("canvas", characterCanvas.GetComponent<Canvas>()),
                ("jumpObjectPrefab", shoe), ("spawnPoint", seat.transform));
            // The jump button calls OnPlayButton on the character, not on GamePlay.
            Button jump = b.Button("JumpButton", play, 700, -350, character, "OnPlayButton");
            // joystickButtons holds both controls, the joystick and the jump button.
            var gamePlay = b.Add<GamePlay>(play,
                ("character", character), ("characterCanvas", characterCanvas),
                ("stepText", b.Text("StepText", play, "", -200, 450)), ("targetDistanceText", b.Text("TargetDistanceText", play, "", 100, 450)),
                ("resultText", b.Text("ResultText", play, "", 0, 100)), ("joystickButtons", new[] { joystick.gameObject, jump.gameObject }));

            GameObject resultObject = b.Ui("Result", canvas);
            var result = b.Add<Result>(resultObject,
                ("stepText", b.Text("ResultStep", resultObject, "", 0, 200)), ("distanceText", b.Text("ResultDistance", resultObject, "", 0, 50)));
            b.Button("HomeButton", resultObject, 0, -300, manager, "OnResetButton");

            GameObject manual = b.Ui("Manual", canvas);
            GameObject manualImage = b.Image("ManualImage", manual, 0, 0, 1200, 800).gameObject;
            // The manual image component gets two sprites, one for PC and one for web.
            b.Add<UIMenual>(manualImage, ("pc_sprites", b.Sprite("manual_pc")), ("web_sprites", b.Sprite("manual_web")));
            // The close button calls SetActive with false on the manual panel itself, so no
            // manager method is involved.
            b.Button("ManualCloseButton", manual, 0, -450, manual, "SetActive", false);

            // The play and result panels go in as their GamePlay and Result components.
            b.Add<GameManager>(manager.gameObject,
                ("introPanel", intro), ("playPanel", gamePlay), ("resultPanel", result), ("manualPanel", manual));
        }
    }
}
