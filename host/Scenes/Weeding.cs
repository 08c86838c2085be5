// The Weeding scene: intro and manual, the play panel (the grave with its spawn areas, the character with its swing
// clip whose event cuts, the weed prefab, 30 count icons, the timer, the stage popup) and the result.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Weeding;

namespace Host.Scenes
{
    public static class WeedingScene
    {
        /// <summary>
        /// Builds in order: the manager first so buttons can target it, then the weed prefab, the
        /// play panel and popup, the result and the manual, with the manager's fields last.
        /// </summary>
        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<GameManager>(new GameObject("GameManager"));

            GameObject intro = b.Intro(canvas, "벌초", manager, "OnStartButton", "OnManualButton");

            // The weed: its grow sprites, then the cut one last.
            GameObject weed = b.Prefab("Weed", 100, 100);
            // Unity copies a prefab's tag to its instances, so every spawned weed carries "Weed".
            weed.tag = "Weed";
            weed.AddComponent<Image>();
            // The collider matches the weed's 100 by 100 picture.
            weed.AddComponent<BoxCollider2D>().size = new Vector2(100, 100);
            b.Add<Weed.Weed>(weed, ("weedSpriteList", new[] { "weed_1", "weed_2", "weed_cut" }.Select(n => b.Sprite(n)).ToList()));

            // The play panel is active at load, as in the scene: the character's Start runs before the first Play.
            GameObject play = b.Ui("Play", canvas);
            b.Image("Grave", play, 70, 100, 1000, 400);
            // The spawn areas are listed left, right, then side.
            var areas = new[] { b.Ui("AreaLeft", play, -450, -280, 500, 180), b.Ui("AreaRight", play, 550, -280, 500, 180),
                b.Ui("AreaSide", play, -800, 0, 200, 200) }.Select(a => (RectTransform)a.transform).ToList();
            GameObject weeds = b.Ui("Weeds", play);
            GameObject character = b.Image("Character", play, 0, -300, 150, 200).gameObject;
            Animator swing = b.Animator(character, ("Idle", 1f), ("PlayAni", 0.5f));
            // PlayAni lasts 0.5 seconds, so the event at 0.25 fires OnCuttingWeed halfway through
            // the swing.
            b.AnimationEvent(swing, "PlayAni", 0.25f, "OnCuttingWeed");
            // Unity raises 2D trigger events only when a Rigidbody2D is present, and kinematic
            // keeps gravity from moving the character.
            character.AddComponent<Rigidbody2D>().isKinematic = true;
            var reach = character.AddComponent<BoxCollider2D>();
            // The 250 by 250 reach exceeds the 150 by 200 picture by 50 on each side and by 25
            // above and below.
            reach.size = new Vector2(250, 250);
            reach.isTrigger = true;
            UltimateJoystick joystick = b.Joystick("Joystick", play, -750, -400, 200);
            var gameCharacter = b.Add<GameCharacter>(character, ("joystick", joystick));
            Button swingButton = b.Button("SwingButton", play, 750, -400, gameCharacter, "OnPlayButton");
            b.Button("PlayManualButton", play, 850, 250, manager, "OnManualButton");

            GameObject counts = b.Ui("Counts", play, 0, 450, 1800, 80);
            // Thirty icons sit at x = -870 + 60 * i, so Count1 is at -870 and Count30 at 870. Each
            // has Idle and Clear states.
            for (int i = 0; i < 30; i++) b.Animator(b.Image("Count" + (i + 1), counts, -870 + 60 * i, 0, 50, 50).gameObject, ("Idle", 1f), ("Clear", 0.3f));

            GameObject popup = b.Image("StepPopup", play, 0, 0, 800, 500).gameObject;
            // GamePlay is added empty so the popup buttons can target it. Its fields are set once
            // the popup and its result component exist.
            var gamePlay = b.Add<GamePlay>(play);
            Button next = b.Button("NextButton", popup, -150, -180, gamePlay, "OnNextStepButton");
            // RetryButton shares NextButton's position at (-150, -180). The buttons array lists
            // Next first and Retry second.
            var stepResult = b.Add<PlayStepResult>(popup, ("stepText", b.Text("StepText", popup, "", -100, 150, 300)),
                ("resultText", b.Text("ResultText", popup, "", 100, 150, 300)),
                ("resultImages", new[] { b.Image("SuccessImage", popup, 0, 0, 300, 200), b.Image("FailImage", popup, 0, 0, 300, 200) }),
                ("buttons", new[] { next.gameObject, b.Button("RetryButton", popup, -150, -180, gamePlay, "OnRestartButton").gameObject }),
                ("buttonText", b.Text("NextText", next.gameObject, "", 0, 0, 300)));
            b.Button("PopupHomeButton", popup, 150, -180, gamePlay, "OnHomeButton");
            // The play component gets the count icons' parent, both count sprites, the weed prefab
            // and parent, the popup's result component and the spawn areas.
            b.Add<GamePlay>(play, ("step", b.Text("StepLabel", play, "", -800, 480, 200)), ("countParent", counts),
                ("timeSlider", b.Ui("TimeSlider", play, 500, 380, 600, 30).AddComponent<Slider>()), ("timeText", b.Text("TimeText", play, "", 800, 380, 200)),
                ("character", gameCharacter), ("weedPrefab", weed), ("weedParent", weeds.transform), ("resultPanel", stepResult),
                ("clearImage", b.Sprite("count_clear")), ("defaultImage", b.Sprite("count_default")),
                ("joystickButtons", new[] { joystick.gameObject, swingButton.gameObject }), ("spawnAreas", areas));

            GameObject over = b.Ui("Result", canvas);
            var result = b.Add<ResultManager>(over, ("totalTimeText", b.Text("TotalTime", over, "", 0, 100, 800, 160)));
            // The home button on the result calls the result component, not the manager.
            b.Button("HomeButton", over, 0, -300, result, "OnHomeButton");

            // Unlike most of the other manuals, no close method is named for this one.
            GameObject manual = b.Manual(canvas, "방향키로 움직여 Space로 잡초를 베어요");

            b.Add<GameManager>(manager.gameObject, ("introPanel", intro), ("playPanel", gamePlay), ("resultPanel", result), ("manualPanel", manual));
        }
    }
}
