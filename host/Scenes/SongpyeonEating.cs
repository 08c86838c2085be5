// The SongpyeonEating scene: intro and manual, the play panel (the field the songpyeon fall in, the character with its
// idle and eating pictures, hearts, countdown, floating numbers in their own container, the joystick) and the result.
using System.Linq;
using SongpyeonEating;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class SongpyeonEatingScene
    {
        /// <summary>
        /// Uses the same order as the other scenes: the manager first as a button target, then the
        /// prefabs and panels, and the manager's panel fields last.
        /// </summary>
        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<GameManager>(new GameObject("GameManager"));

            GameObject intro = b.Intro(canvas, "송편 먹기", manager, "OnStartButton", "OnManualButton");

            // A songpyeon with its mould spots (shown on bad ones) under one parent.
            GameObject songpyeon = b.Prefab("Songpyeon", 100, 80);
            GameObject mould = b.Ui("Fungus", songpyeon, 0, 0, 100, 80);
            // The three mould spots sit at x = -30 + 30 * (i - 1), that is -30, 0 and 30, all
            // under the one Fungus parent.
            b.Add<Songpyeon>(songpyeon, ("image", songpyeon.AddComponent<Image>()), ("sprites", new[] { b.Sprite("songpyeon_white"), b.Sprite("songpyeon_pink") }),
                ("fungusSprites", new[] { b.Sprite("fungus_1"), b.Sprite("fungus_2") }),
                ("fungus", Enumerable.Range(1, 3).Select(i => b.Image("Spot" + i, mould, -30 + 30 * (i - 1), 0, 20, 20)).ToArray()));
            var body = songpyeon.AddComponent<BoxCollider2D>();
            body.size = new Vector2(100, 80);
            // As a trigger, the songpyeon's collider reports overlaps instead of pushing the
            // character.
            body.isTrigger = true;
            GameObject floating = b.Prefab("ScorePopup", 200, 60);
            floating.AddComponent<TMPro.TextMeshProUGUI>();
            b.Add<Score>(floating);

            GameObject play = b.Ui("Play", canvas);
            GameObject field = b.Ui("Field", play, 0, 0, 1920, 1080);
            // The character stands at y = -380 in the 1080-high field, whose bottom edge is at
            // -540, so it is near the floor.
            GameObject character = b.Ui("Character", field, 0, -380, 200, 150);
            b.Image("Idle", character, 0, 0, 200, 150);
            // Eating shares Idle's rect exactly and is the one built with the false flag.
            b.Image("Eating", character, 0, 0, 200, 150, false);
            character.AddComponent<BoxCollider2D>().size = new Vector2(200, 150);
            // Unity raises 2D trigger events only when one of the two bodies has a Rigidbody2D.
            // The character carries it, and kinematic means code moves it, not gravity.
            character.AddComponent<Rigidbody2D>().isKinematic = true;
            UltimateJoystick joystick = b.Joystick("Joystick", play, -750, -400, 200);
            // Hearts sit at x = 250 + 90 * i: 340, 430 and 520. The Scores container is a later
            // child of play than Field, so the floating numbers draw over the falling songpyeon.
            var gamePlay = b.Add<GamePlay>(play, ("timeText", b.Text("TimeText", play, "", -600, 480, 400)),
                ("scoreText", b.Text("ScoreText", play, "", 600, 480, 200)),
                ("countdownText", b.Ui("CountdownText", play, 0, 100, 400, 200).AddComponent<Text>()),
                ("character", (RectTransform)character.transform),
                ("hearts", Enumerable.Range(1, 3).Select(i => b.Image("Heart" + i, play, 250 + 90 * i, 480, 80, 80).gameObject).ToArray()),
                ("songpyeonUIPrefab", songpyeon), ("canvasTransform", (RectTransform)field.transform),
                ("scoreTextPrefab", floating), ("scoreParentTransform", (RectTransform)b.Ui("Scores", play).transform),
                ("joystick", joystick), ("joystickButtons", new[] { joystick.gameObject }));
            b.Button("ExitButton", play, 850, -480, gamePlay, "OnExitButton");

            GameObject over = b.Ui("Result", canvas);
            var result = b.Add<ResultManager>(over, ("scoreText", b.Text("ResultScore", over, "", 0, 250, 300)),
                ("countText", b.Text("ResultCount", over, "", 0, 50, 700, 120)));
            // Retry reuses the manager's start handler, and Home calls its reset.
            b.Button("RetryButton", over, -200, -300, manager, "OnStartButton");
            b.Button("HomeButton", over, 200, -300, manager, "OnResetButton");

            // Unlike the other manuals, no close method is named for this one.
            GameObject manual = b.Manual(canvas, "방향키로 움직여 송편을 받아먹어요. 곰팡이 핀 송편은 피해요");

            b.Add<GameManager>(manager.gameObject, ("introPanel", intro), ("playPanel", gamePlay), ("resultPanel", result), ("manualPanel", manual));
        }
    }
}
