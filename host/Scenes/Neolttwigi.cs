// The Neolttwigi scene: intro and manual, the play panel (the see-saw, the player and the NPC standing on their anchors,
// the jump gauge, score and timer, the on-screen jump button with its pointer down and up) and the result.
using Neolttwigi;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class NeolttwigiScene
    {
        // A jumper inside the area, anchored at its bottom-left as the landing math expects, standing on its anchor.
        static PlayerController Jumper(SceneBuilder b, string name, GameObject area, float x)
        {
            // The anchor is placed relative to the area's centre, while the jumper is placed from
            // its bottom-left corner, so half of the 1600 width is taken off. The player at x =
            // 400 gets its anchor at -400, and the NPC at 1200 gets its anchor at 400.
            RectTransform anchor = (RectTransform)b.Ui(name + "Anchor", area, x - 800, -200, 10, 10).transform;
            GameObject jumper = b.Image(name, area, x, 200, 150, 250).gameObject;
            var rect = (RectTransform)jumper.transform;
            // Both anchors are moved to the bottom-left corner, so the jumper's position is
            // measured from that corner of the area.
            rect.anchorMin = rect.anchorMax = Vector2.zero;
            b.Animator(jumper, ("Idle", 1f), ("Fail", 1f), ("Jump", 1f));
            // Each jumper is given its own anchor and the shared area.
            return b.Add<PlayerController>(jumper, ("landedAnchor", anchor), ("area", (RectTransform)area.transform));
        }

        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<GameManager>(new GameObject("GameManager"));

            GameObject intro = b.Intro(canvas, "널뛰기", manager, "OnStartButton", "ShowManual");

            GameObject play = b.Ui("Play", canvas);
            GameObject seesaw = b.Image("Neol", play, 0, -300, 1000, 100).gameObject;
            GameObject area = b.Ui("Area", play, 0, 0, 1600, 800);
            Slider gauge = b.Ui("JumpPowerSlider", play, 0, -450, 600, 30).AddComponent<Slider>();
            // The slider's range is raised to 100; its minimum is left as it was.
            gauge.maxValue = 100;
            GameObject jumpButton = b.Image("JumpButton", play, 750, -400, 200, 200).gameObject;
            // The player and the NPC are built inside this call, so both are children of the same
            // area.
            var gamePlay = b.Add<GamePlay>(play, ("player", Jumper(b, "Player", area, 400)), ("npcPlayer", Jumper(b, "Npc", area, 1200)),
                ("jumpPowerSlider", gauge), ("neolttwigiAnimator", b.Animator(seesaw, ("Idle", 1f), ("LeftDown", 0.5f), ("RightDown", 0.5f))),
                ("scoreText", b.Text("ScoreText", play, "", 700, 480, 200)), ("addedScoreText", b.Text("AddedScoreText", play, "", 700, 400, 200)),
                ("gameTimerText", b.Text("TimerText", play, "", -600, 480, 400)), ("joystickButton", jumpButton));
            // The jump button uses an EventTrigger, not a Button, so that press and release arrive
            // as two separate calls.
            var trigger = jumpButton.AddComponent<EventTrigger>();
            // Pointer down goes to OnJoystickDown and pointer up goes to OnJoystickUp.
            foreach (var (id, method) in new[] { (EventTriggerType.PointerDown, "OnJoystickDown"), (EventTriggerType.PointerUp, "OnJoystickUp") })
            {
                var entry = new EventTrigger.Entry { eventID = id };
                // The callback is wired before the entry is added to the trigger's list.
                b.On(entry.callback, gamePlay, method);
                trigger.triggers.Add(entry);
            }
            // The home button and the restart button on the result both call OnReStartButton on
            // the manager.
            b.Button("HomeButton", play, 850, 380, manager, "OnReStartButton");

            GameObject over = b.Ui("Result", canvas);
            var gameOver = b.Add<GameOver>(over, ("scoreText", b.Text("ResultScore", over, "", 0, 200, 400)),
                ("successCountText", b.Text("ResultCount", over, "", 0, 0, 700, 120)));
            b.Button("RestartButton", over, 0, -300, manager, "OnReStartButton");

            GameObject manual = b.Manual(canvas, "Space를 눌러 힘을 모으고, 상대가 내려앉을 때 떼어 뛰어요", manager, "HideManual");

            b.Add<GameManager>(manager.gameObject, ("introPanel", intro), ("manualPanel", manual), ("gamePlay", gamePlay), ("gameOver", gameOver));
        }
    }
}
