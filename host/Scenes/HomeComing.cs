// The HomeComing scene: intro and manual, the play panel (scrolling road, the walker with its fall-strength slider, the
// distance bar, the trophy, the gift popup, the joystick) and the result overlay with capture and share.
using System.Linq;
using HomeComing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class HomeComingScene
    {
        /// <summary>
        /// The same three names, in the same order, build both the effects and the popup children.
        /// Index i of each array therefore refers to the same gift.
        /// </summary>
        static readonly string[] Gifts = { "Yakgwa", "Gulbi", "Envelope" };

        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<GameManager>(new GameObject("GameManager"));

            GameObject intro = b.Intro(canvas, "귀성길", manager, "OnStartButton", "OnManualButton");

            GameObject play = b.Ui("Play", canvas);
            GameObject road = b.Ui("Road", play);
            // The two 1920-wide tiles sit side by side at x 0 and 1920, making a strip twice the
            // screen's width.
            var background = b.Add<BackgroundController>(road, ("backgroundObjects", new[] { b.Image("Tile0", road, 0, 0, 1920, 1080).gameObject,
                b.Image("Tile1", road, 1920, 0, 1920, 1080).gameObject }));

            GameObject walker = b.Image("Walker", play, 0, -150, 200, 400).gameObject;
            Animator animator = b.Animator(walker, ("Idle", 1f), ("Walking", 1f), ("FallForward", 1f), ("FallBackward", 1f));
            Slider fallSlider = b.Ui("FallAccelerationSlider", play, -700, 450, 400, 40).AddComponent<Slider>();
            // The slider's range is 0 to 3.
            fallSlider.maxValue = 3f;
            b.Text("Label", fallSlider.gameObject, "", 0, 40, 400);
            // The namespace is spelled out because UnityEngine also has a CharacterController
            // type.
            var character = b.Add<HomeComing.CharacterController>(walker, ("fallAccelerationSlider", fallSlider));

            // The trophy starts at x 1200, while TrophyTarget sits at x 0. Both are 200x200 at
            // height -150.
            GameObject trophy = b.Image("Trophy", play, 1200, -150, 200, 200).gameObject;
            GameObject popup = b.Image("GiftPopup", play, 0, 100, 800, 500).gameObject;
            UltimateJoystick joystick = b.Joystick("Joystick", play, -700, -350, 250);
            b.Add<GamePlay>(play, ("distanceSlider", b.Ui("DistanceSlider", play, 0, 450, 1200, 40).AddComponent<Slider>()),
                ("distanceText", b.Text("DistanceText", play, "", 0, 380, 300)),
                ("characterController", character), ("backgroundController", background), ("characterAnimator", animator),
                ("trophyTargetSampleTransform", (RectTransform)b.Ui("TrophyTarget", play, 0, -150, 200, 200).transform),
                ("gameMissionClearSign", (RectTransform)trophy.transform),
                ("giftAcquisitionEffects", Gifts.Select(g => b.Image(g + "Effect", play, 0, 300, 200, 200).gameObject).ToArray()),
                ("giftAcquisitionPopupUI", popup),
                ("giftAcquisitionPopupChildren", Gifts.Select(g => b.Image(g, popup, 0, 50, 300, 300).transform).ToArray()),
                ("giftAcquisitionDistanceText", b.Text("GiftDistanceText", popup, "", 0, 200, 600)),
                ("giftAcquisitionItemText", b.Text("GiftItemText", popup, "", 0, -180, 600)),
                ("joystick", joystick), ("joystickButtons", new[] { joystick.gameObject }));
            // The GamePlay added above is fetched back so the buttons below can target it.
            var gamePlay = play.GetComponent<GamePlay>();
            b.Button("RestartButton", play, 500, 450, gamePlay, "OnRestartButton");
            b.Button("ExitButton", play, 800, 450, gamePlay, "OnExitButton");
            b.Button("TestGameoverButton", play, 800, 330, gamePlay, "OnTestGameover");

            // The result is a 1200x900 image over the canvas. Its share buttons show and hide with
            // shareUI, as its children.
            GameObject over = b.Image("Result", canvas, 0, 0, 1200, 900).gameObject;
            GameObject shareUI = b.Ui("ShareUI", over, 0, -300, 700, 120);
            var result = b.Add<ResultManager>(over, ("resultTitleText", b.Text("ResultTitle", over, "", 0, 350, 400)),
                ("distanceText", b.Text("ResultDistance", over, "", 0, 200, 600, 120)),
                ("missionClearedSign", b.Image("MissionCleared", over, 0, 0, 250, 250).gameObject), ("shareUI", shareUI));
            b.Button("InstagramButton", shareUI, -150, 0, result, "OnInstagramShareButton");
            b.Button("FacebookButton", shareUI, 150, 0, result, "OnFacebookShareButton");
            b.Button("CaptureButton", over, -400, -400, result, "OnCaptureButton");
            b.Button("ShareButton", over, 0, -400, result, "OnShareButton");
            // Here reset goes to ResultManager, not to the manager.
            b.Button("ResetButton", over, 400, -400, result, "OnResetButton");

            GameObject manual = b.Manual(canvas, "방향키로 균형을 잡으며 1000m를 걸어 고향에 가요");

            b.Add<GameManager>(manager.gameObject, ("introPanel", intro), ("playPanel", gamePlay), ("resultPanel", result), ("manualPanel", manual));
        }
    }
}
