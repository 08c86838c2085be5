// The SnowBallFight scene: intro and manual, the play panel (the arena with the character, the snowball prefab, hearts,
// survival time, the freeze sign, the speed slider, the joystick) and the result.
using System.Linq;
using SnowBallFight;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class SnowBallFightScene
    {
        /// <summary>
        /// Builds in dependency order: the manager comes first so the intro buttons can target it,
        /// then the snowball prefab, the play panel, the result and the manual, and last the
        /// manager's panel fields, which need all of those to exist.
        /// </summary>
        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<GameManager>(new GameObject("GameManager"));

            GameObject intro = b.Intro(canvas, "눈싸움", manager, "OnStartButton", "OnManualButton");

            // The snowball: a picture with its sprites; the game gives it a trigger collider of its size.
            GameObject snowball = b.Prefab("Snowball", 60, 60);
            b.Add<Snowball>(snowball, ("snowballImage", snowball.AddComponent<Image>()),
                ("snowballSprites", new[] { b.Sprite("snowball_1"), b.Sprite("snowball_2") }));

            GameObject play = b.Ui("Play", canvas);
            GameObject arena = b.Ui("Arena", play);
            GameObject area = b.Image("GameArea", arena, 0, 0, 1600, 800).gameObject;
            GameObject character = b.Image("Character", area, 0, 0, 120, 160).gameObject;
            // The collider is set to the picture's own 120 by 160, so hits line up with what the
            // player sees.
            character.AddComponent<BoxCollider2D>().size = new Vector2(120, 160);
            b.Animator(character, ("Idle", 1f), ("Freeze", 1f));
            // As a child of the character, the 160 by 200 frozen effect follows it and overhangs
            // it by 20 on every side.
            b.Image("FrozenEffect", character, 0, 0, 160, 200);
            Slider speedSlider = b.Ui("SnowballSpeedSlider", play, -700, 480, 300, 30).AddComponent<Slider>();
            // With the slider's default minimum of zero, this gives a range of 0 to 1000.
            speedSlider.maxValue = 1000;
            b.Text("Label", speedSlider.gameObject, "", 0, 35, 300);
            UltimateJoystick joystick = b.Joystick("Joystick", play, -750, -400, 200);
            // The hearts Heart1 to Heart3 sit at x = 450 + 100 * i, that is 550, 650 and 750.
            // canvasTransform gets the arena, not the canvas, and joystickButtons holds only the
            // joystick.
            var gamePlay = b.Add<GamePlay>(play, ("timeText", b.Text("TimeText", play, "", 0, 480, 400)),
                ("character", (RectTransform)character.transform), ("gameArea", (RectTransform)area.transform),
                ("snowballUIPrefab", snowball), ("canvasTransform", (RectTransform)arena.transform),
                ("hearts", Enumerable.Range(1, 3).Select(i => b.Image("Heart" + i, play, 450 + 100 * i, 480, 80, 80).gameObject).ToArray()),
                ("frozenSign", b.Ui("FrozenSign", play, 0, 420, 300, 20).AddComponent<Slider>()),
                ("snowballIntervalText", b.Text("SnowballIntervalText", play, "", -700, 380, 400, 140)),
                ("snowballMoveSpeedSlider", speedSlider), ("frozenBackground", b.Image("FrozenBackground", play, 0, 0, 1600, 800).gameObject),
                ("joystick", joystick), ("joystickButtons", new[] { joystick.gameObject }));
            // The manual button calls the manager, while restart and exit call the play component.
            b.Button("PlayManualButton", play, 300, 480, manager, "OnManualButton");
            b.Button("RestartButton", play, 600, -480, gamePlay, "OnRestartButton");
            b.Button("ExitButton", play, 850, -480, gamePlay, "OnExitButton");

            GameObject over = b.Ui("Result", canvas);
            var result = b.Add<ResultManager>(over, ("timeText", b.Text("ResultTime", over, "", 0, 200, 300)),
                ("timeTextDetail", b.Text("ResultDetail", over, "", 0, 0, 600, 120)));
            b.Button("ResetButton", over, 0, -300, result, "OnResetButton");

            GameObject manual = b.Manual(canvas, "방향키로 움직여 날아오는 눈뭉치를 피해요", manager, "OnCloseManualButton");

            // The play and result panels are handed over as their GamePlay and ResultManager
            // components; intro and manual go in as plain objects.
            b.Add<GameManager>(manager.gameObject, ("introPanel", intro), ("playPanel", gamePlay), ("resultPanel", result), ("manualPanel", manual));
        }
    }
}
