// The Monaegi scene: intro, the play panel (eleven key slots with their animators and highlights, thirty round
// indicators, player and NPC, score, time, three hearts, the on-screen Space button, home), the stage result between
// stages, the result and the manual.
using System.Linq;
using PelveTia.Monaegi;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class MonaegiScene
    {
        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            // The manager is built empty; its panels are handed over at the end of Build, once
            // they exist.
            var manager = b.Add<GameManager>(new GameObject("GameManager"));
            // The order of this array fixes the icon order: the key, correct and wrong arrays all
            // use the same index for the same key.
            string[] keys = { "left", "right", "up", "down", "space1", "space2" };
            // Builds one sprite per key named "<kind>_<key>", for example Icons("correct") starts
            // with "correct_left".
            Sprite[] Icons(string kind) => keys.Select(k => b.Sprite($"{kind}_{k}")).ToArray();

            GameObject intro = b.Intro(canvas, "모내기", manager, "OnStartButton", "OnManualButton");

            GameObject play = b.Ui("Play", canvas);
            var gamePlay = b.Add<GamePlay>(play);
            GameObject slots = b.Ui("KeySlots", play, 0, -380, 1800, 150);
            // The three icon arrays are built once and shared by every slot.
            Sprite[] typeIcons = Icons("key"), correctIcons = Icons("correct"), wrongIcons = Icons("wrong");
            for (int i = 0; i < GamePlay.SlotsCount; i++)
            {
                // Slots step by 160 from x = -800, so slot index 10 lands at 800 and sits inside
                // the 1800-wide container.
                GameObject slot = b.Image("Slot" + (i + 1), slots, -800 + 160 * i, 0, 140, 140).gameObject;
                // Each slot gets an animator with an Idle state and a short Correct state.
                b.Animator(slot, ("Idle", 1f), ("Correct", 0.3f));
                b.Add<KeySlotUI>(slot, ("labelText", b.Text("Label", slot, "", 0, -90, 150, 40)), ("iconImage", b.Image("Icon", slot, 0, 0, 100, 100)),
                    ("typeIcons", typeIcons), ("correctInputIcons", correctIcons), ("wrongInputIcons", wrongIcons),
                    ("highlight", b.Image("Highlight", slot, 0, 0, 140, 140, false).gameObject),
                    ("wrongHighlight", b.Image("WrongHighlight", slot, 0, 0, 140, 140, false).gameObject));
            }
            // The container is 173 wide per round, and each round below is 170 wide, so there is a
            // 3-unit gap between neighbours.
            GameObject indicators = b.Ui("RoundIndicators", play, 174, 150, 173 * GamePlay.MaxRoundCount, 60);
            for (int r = 0; r < GamePlay.MaxRoundCount; r++)
            {
                // The rounds are centred on the container: the first x is -173 * count / 2 and
                // each next one adds 173. For 30 rounds that gives -2595, -2422 and so on; the 2f
                // keeps the half from being rounded when the count is odd.
                GameObject round = b.Ui("Round" + (r + 1), indicators, -173 * GamePlay.MaxRoundCount / 2f + 173 * r, 0, 170, 60);
                GameObject cells = b.Ui("Cells", round, 0, 0, 170, 60);
                // One cell per key slot, 15 apart from x = -75; for example, 11 cells run from -75
                // to 75 inside the 170-wide round.
                for (int c = 0; c < GamePlay.SlotsCount; c++) b.Image("Cell" + (c + 1), cells, -75 + 15 * c, 0, 14, 40);
                b.Add<MonaegiRoundIndicator>(round, ("indicatorImagesContainer", cells.transform),
                    ("indicatorImages", new[] { b.Image("Current", round, 0, 40, 40, 20).gameObject, b.Image("Default", round, 0, 40, 40, 20).gameObject }));
            }
            GameObject player = b.Image("Player", play, -600, -18, 120, 160).gameObject;
            b.Animator(player, ("Idle", 1f), ("Success", 0.3f), ("Fail", 0.3f));
            // Hearts 1 to 3 are placed at x = -900 + 70 * i, which is -830, -760 and -690 along
            // the top edge.
            GameObject[] hearts = Enumerable.Range(1, 3).Select(i => b.Image("Heart" + i, play, -900 + 70 * i, 480, 60, 60).gameObject).ToArray();
            // The Space button is kept so it can be passed as the only entry in joystickButtons.
            GameObject space = b.Button("SpaceButton", play, 750, -250, gamePlay, "OnSpaceButtonClick").gameObject;
            // The home button goes straight to the manager, not to the play component.
            b.Button("HomeButton", play, 850, 480, manager, "OnResetButton");
            // The casts to RectTransform rely on these objects being UI objects made by the
            // builder.
            b.Add<GamePlay>(play, ("npcObject", (RectTransform)b.Image("Npc", play, 0, 260, 120, 160).transform),
                ("startMessageObject", b.Text("StartMessage", play, "화면의 순서대로 키를 눌러 모를 심어요!", 0, 400, 1000).gameObject),
                ("keySlotsContainer", slots.transform), ("completionIndicatorsContainer", (RectTransform)indicators.transform),
                ("scoreText", b.Text("ScoreText", play, "0", 700, 480, 200)), ("stageRemainingTimeText", b.Text("TimeText", play, "", 400, 480, 200)),
                ("playerRectTransform", (RectTransform)player.transform), ("animatorPlayer", player.GetComponent<Animator>()),
                ("hearts", hearts), ("joystickButtons", new[] { space }));

            // The stage result is a sibling of the play panel on the canvas, not a child of it.
            GameObject stageResultObject = b.Image("StageResult", canvas, 0, 0, 900, 500).gameObject;
            var stageResult = b.Add<StageResultManager>(stageResultObject, ("stageResultText", b.Text("StageResultText", stageResultObject, "", 0, 100)),
                ("stageClearedSign", b.Image("StageClearedSign", stageResultObject, -300, 100, 100, 100).gameObject),
                ("stageFailedSign", b.Image("StageFailedSign", stageResultObject, -300, 100, 100, 100).gameObject));
            // Next calls ContinueToNextStage on the play component, not on the stage result
            // manager.
            b.Button("NextButton", stageResultObject, 0, -150, gamePlay, "ContinueToNextStage");

            GameObject resultObject = b.Ui("Result", canvas);
            var result = b.Add<ResultManager>(resultObject, ("resultTitleText", b.Text("ResultTitle", resultObject, "", 0, 250)),
                ("scoreText", b.Text("ResultScore", resultObject, "", 0, 50, 600, 120)),
                ("missionClearedSign", b.Image("MissionCleared", resultObject, 0, 400, 400, 100).gameObject),
                ("missionFailedSign", b.Image("MissionFailed", resultObject, 0, 400, 400, 100).gameObject));
            b.Button("ResetButton", resultObject, 0, -300, result, "OnResetButton");

            GameObject manual = b.Manual(canvas, "나오는 순서대로 방향키와 스페이스를 눌러 모를 심어요", manager, "CloseManual");

            // The manager's fields, the stage result panel among them, are filled once every panel
            // exists.
            b.Add<GameManager>(manager.gameObject, ("introPanel", intro), ("playPanel", gamePlay), ("resultPanel", result),
                ("stageResultPanel", stageResult), ("manualPanel", manual));
        }
    }
}
