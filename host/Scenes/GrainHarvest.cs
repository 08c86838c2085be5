// The GrainHarvest scenes: intro and manual, the play panel with the 1P group (count, time, phase icons, hand and sack)
// and the 2P group (both players' counts, shared phase icons, round signs and records), the result. The mode is the
// scene's: GrainHarvest opens the 1P game, GrainHarvest2P the 2P duel.
using GrainHarvest;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// Builds the 1P game. The 2P duel goes through GrainHarvest2PScene, which calls the same
    /// builder with the other mode.
    /// </summary>
    public static class GrainHarvestScene
    {
        public static void Build(SceneBuilder b) => Build(b, GameMode.SinglePlayer);

        /// <summary>
        /// Every sack and hand in both groups gets this one Animator with the same four states, so
        /// a state added here appears on all six.
        /// </summary>
        static Animator Thresher(SceneBuilder b, string name, GameObject parent, float x, float y) =>
            b.Animator(b.Image(name, parent, x, y, 300, 300).gameObject, ("Idle", 1f), ("LeftHand", 0.2f), ("RightHand", 0.2f), ("UpDown", 0.2f));

        /// <summary>
        /// Both the 1P and 2P groups are always built. The mode only reaches GamePlay through
        /// gameMode and picks the intro title.
        /// </summary>
        internal static void Build(SceneBuilder b, GameMode mode)
        {
            GameObject canvas = b.Canvas();
            // Created before any panel because the intro, retry and manual buttons take it as
            // their target. Its panel fields are only passed at the end, once those panels exist.
            var manager = b.Add<GameManager>(new GameObject("GameManager"));

            GameObject intro = b.Intro(canvas, mode == GameMode.SinglePlayer ? "벼 타작" : "벼 타작 2인 대결", manager, "OnStartButton", "OnManualButton");

            GameObject play = b.Ui("Play", canvas);
            // GamePlay is added before the groups because their buttons need it as a target. The
            // later Adds on the same object pass the fields.
            var gamePlay = b.Add<GamePlay>(play, ("gameMode", mode));

            GameObject single = b.Ui("SinglePlayer", play);
            UltimateJoystick joystick = b.Joystick("Joystick", single, -700, -400, 200);
            Button space = b.Button("SpaceButton", single, 700, -400, gamePlay, "OnSpaceButtonClick");
            // The left/right icon and the space icon sit at the same spot, so they overlap.
            b.Add<GamePlay>(play, ("singlePlayerGroup", single), ("grainCountText", b.Text("GrainCount", single, "", 0, 300, 300)),
                ("leftRightIcon", b.Image("LeftRightIcon", single, -300, 400, 100, 100).gameObject),
                ("spaceIcon", b.Image("SpaceIcon", single, -300, 400, 100, 100).gameObject),
                ("remainingTimeText", b.Text("RemainingTime", single, "", 600, 480, 400)), ("cooltimeStatusText", b.Text("Cooltime", single, "", 0, 400, 500)),
                ("threshAnimator", Thresher(b, "Sack", single, 200, 0)), ("handAnimator", Thresher(b, "Hand", single, -200, 0)),
                ("joystick", joystick), ("joystickButtons", new[] { joystick.gameObject, space.gameObject }));

            GameObject two = b.Ui("TwoPlayer", play);
            // P1's controls sit on the left half and P2's on the right: joystick at -800 and 400,
            // space button at -400 and 800.
            UltimateJoystick p1Joystick = b.Joystick("JoystickP1", two, -800, -400, 200), p2Joystick = b.Joystick("JoystickP2", two, 400, -400, 200);
            // The trailing 0 and 1 are the argument handed to OnSpaceButtonClick2P. That argument
            // is the only thing telling the two players' buttons apart.
            Button p1Space = b.Button("SpaceButtonP1", two, -400, -400, gamePlay, "OnSpaceButtonClick2P", 0);
            Button p2Space = b.Button("SpaceButtonP2", two, 800, -400, gamePlay, "OnSpaceButtonClick2P", 1);
            GameObject startSign = b.Image("StartSign", two, 0, 100, 600, 300).gameObject;
            b.Text("StartSignText", startSign, "", 0, 0, 600, 200);
            // Only the text inside the overlay is passed to GamePlay, not the overlay itself.
            GameObject overlay = b.Image("RoundResultOverlay", two, 0, 0, 1000, 500).gameObject;
            // The keys are passed exactly as spelled, including the lowercase in roundresultText
            // and the _2P suffix carried only by P1's fields. In each half the hand sits outward
            // of the sack: P1 hand at -650, sack at -300; P2 sack at 650, hand at 300.
            b.Add<GamePlay>(play, ("twoPlayerGroup", two), ("leftRightIcon_2P", b.Image("LeftRightIcon2P", two, 0, 400, 100, 100).gameObject),
                ("spaceIcon_2P", b.Image("SpaceIcon2P", two, 0, 400, 100, 100).gameObject),
                ("remainingTimeText_2P", b.Text("RemainingTime2P", two, "", 0, 480, 400)), ("cooltimeStatusText_2P", b.Text("Cooltime2P", two, "", 0, 320, 500)),
                ("TwoPlayerModeStartSign", startSign), ("TwoPlayerGuideSign", b.Image("GuideSign", two, 0, -200, 600, 100).gameObject),
                ("p1WinLossRecordText", b.Text("P1Record", two, "", -500, 400, 300)), ("p2WinLossRecordText", b.Text("P2Record", two, "", 500, 400, 300)),
                ("roundResultP1WinSign", b.Image("P1WinSign", two, -500, 100, 300, 200).gameObject),
                ("roundResultP2WinSign", b.Image("P2WinSign", two, 500, 100, 300, 200).gameObject),
                ("roundResultDrawSign", b.Image("DrawSign", two, 0, 100, 300, 200).gameObject),
                ("roundresultText", b.Text("RoundResultText", overlay, "", 0, 0, 900, 400)),
                ("grainCountTextP1_2P", b.Text("GrainCountP1", two, "", -500, 250, 300)),
                ("threshAnimatorP1_2P", Thresher(b, "SackP1", two, -300, 0)), ("handAnimatorP1_2P", Thresher(b, "HandP1", two, -650, 0)),
                ("joystickP1_2P", p1Joystick), ("joystickButtonsP1_2P", new[] { p1Joystick.gameObject, p1Space.gameObject }),
                ("grainCountTextP2", b.Text("GrainCountP2", two, "", 500, 250, 300)),
                ("threshAnimatorP2", Thresher(b, "SackP2", two, 650, 0)), ("handAnimatorP2", Thresher(b, "HandP2", two, 300, 0)),
                ("joystickP2", p2Joystick), ("joystickButtonsP2", new[] { p2Joystick.gameObject, p2Space.gameObject }));
            // These buttons are children of play, not of a group, so they show in both modes.
            b.Button("PlayManualButton", play, 850, 380, gamePlay, "OnShowManual");
            b.Button("RestartButton", play, 600, -480, gamePlay, "OnRestartButton");
            b.Button("ExitButton", play, 850, -480, gamePlay, "OnExitButton");
            b.Button("TestEndButton", play, -800, 490, gamePlay, "OnTestEndGameButton");

            GameObject over = b.Image("Result", canvas, 0, 0, 1000, 700).gameObject;
            var result = b.Add<ResultManager>(over, ("winnerText", b.Text("ResultWinner", over, "", 0, 250, 600)),
                ("countText", b.Text("ResultCount", over, "", 0, 100, 600, 120)), ("timeText", b.Text("ResultTime", over, "", 0, -50, 600, 120)));
            // Retry reuses the intro's start handler instead of a result-specific one.
            b.Button("RetryButton", over, -200, -250, manager, "OnStartButton");
            b.Button("ResetButton", over, 200, -250, result, "OnResetButton");

            GameObject manual = b.Manual(canvas, "← → 를 번갈아 눌러 타작하고, 털어내기 때는 Space를 눌러요", manager, "CloseManual");

            // Last step: every panel it references now exists.
            b.Add<GameManager>(manager.gameObject, ("introPanel", intro), ("playPanel", gamePlay), ("resultPanel", result), ("manualPanel", manual));
        }
    }

    public static class GrainHarvest2PScene
    {
        public static void Build(SceneBuilder b) => GrainHarvestScene.Build(b, GameMode.TwoPlayer);
    }
}
