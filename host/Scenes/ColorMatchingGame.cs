// The ColorMatchingGame scene: intro, the play panel (goal texts and image, stage and time, rule hint, the column
// container with its row layout, the column template with five item slots stacked bottom-up, the stage-clear sign
// and bottle, restart and manual), the stage result view, the result with its five bottle icons, the manual.
using System.Collections.Generic;
using System.Linq;
using ColorMatchingGame;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class ColorMatchingGameScene
    {
        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<GameManager>(new GameObject("GameManager"));
            // Five drink names that build every sprite name; array index i means the same drink in
            // each sprite set.
            string[] drinks = { "dugeonju", "gukhaju", "changpoju", "aengduhwachae", "dosoju" };
            // Sprites("bottle") asks for bottle_dugeonju, bottle_gukhaju and so on, in drink
            // order.
            Sprite[] Sprites(string kind) => drinks.Select(d => b.Sprite($"{kind}_{d}")).ToArray();
            Sprite[] bottles = Sprites("bottle");

            GameObject intro = b.Intro(canvas, "명절 술 빚기", manager, "OnStartButton", "ShowManual");

            GameObject play = b.Ui("Play", canvas);
            var gamePlay = b.Add<GamePlay>(play);
            // A 1500x720 container at y -80 that holds the columns.
            GameObject columns = b.Ui("Cylinders", play, 0, -80, 1500, 720);
            b.Layout(columns, false, 60);

            // The column template: a raycast-target bottle holding five slots, the last one spare.
            GameObject column = b.Image("Cylinder", play, 0, 0, 220, 700, false).gameObject;
            // A 200x680 slot area inside the 220x700 bottle.
            GameObject slotColumn = b.Image("Slots", column, 0, 0, 200, 680).gameObject;
            b.Layout(slotColumn, true, 10, true);
            // Five 120-tall slots with 10 between them take 5*120 + 4*10 = 640 of the 680 units.
            for (int i = 0; i < 5; i++)
            {
                GameObject slot = b.Image("Slot" + (i + 1), slotColumn, 0, 0, 180, 120).gameObject;
                b.Text("Name", slot, "", 0, 0, 170, 50);
                // Each slot's own Image shows the item, and a Button is added to the slot so it
                // can be pressed.
                b.Add<ItemSlot>(slot, ("itemImage", slot.GetComponent<Image>()), ("slotButton", b.Add<Button>(slot)));
            }
            // The template gets a Cylinder component, which is given the slot area as its
            // container.
            b.Add<Cylinder>(column, ("slotContainer", slotColumn.transform));

            // The stage-clear sign holds the clear bottle image that the bottle sprites fill.
            GameObject sign = b.Image("StageClearSign", play, 0, 330, 220, 100, false).gameObject;
            // The play object gets the column container, the template, item sprites, texts and the
            // stage-clear pieces.
            b.Add<GamePlay>(play, ("cylinderContainer", columns.transform), ("cylinderPrefab", column),
                ("itemSprites", Sprites("item").ToList()), ("timeText", b.Text("TimeText", play, "", 700, 480, 400)),
                ("stageText", b.Text("StageText", play, "", -800, 480, 200)),
                ("clearBottleImage", b.Image("ClearBottle", sign, 0, 0, 100, 100, false)), ("clearBottleSprites", bottles),
                ("stageClearText", b.Text("StageClearText", play, "", 0, 400, 400, 60, false)), ("stageClearSign", (RectTransform)sign.transform),
                ("stageGoalMessage_1", b.Text("GoalMessage1", play, "", -100, 480, 900)),
                ("stageGoalMessage_2", b.Text("GoalMessage2", play, "", -100, 420, 900)),
                ("stageGoalMessage_Image", b.Image("GoalImage", play, -650, 450, 80, 80)),
                ("ruleHintText", b.Text("RuleHintText", play, "", 0, 360, 900, 60, false)));
            b.Button("RestartButton", play, -780, -485, gamePlay, "OnRestartButton");
            b.Button("PlayManualButton", play, 780, -485, gamePlay, "OnShowManual");

            GameObject view = b.Image("StageResultView", canvas, 0, 0, 900, 600, false).gameObject;
            // Built without a target, because the view it calls does not exist yet; its click is
            // wired at the next step.
            GameObject next = b.Button("NextButton", view, 0, -220, null, null).gameObject;
            var stageResult = b.Add<StageResultView>(view, ("messageText", b.Text("StageResultMessage", view, "", 0, 150, 800, 120)),
                ("bottleImage", b.Image("StageResultBottle", view, 0, 0, 150, 150)), ("bottleSprites", bottles),
                ("nextButtonText", b.Text("NextLabel", next, "", 0, 0, 280, 80)));
            // Hooks the next button's onClick to OnNextButton on the view created just above.
            b.On(next.GetComponent<Button>().onClick, stageResult, "OnNextButton");
            // A further Add gives GamePlay the stage result view once it exists.
            b.Add<GamePlay>(play, ("stageResultView", stageResult));
            // A plain image panel, passed to the manager as the stage result panel.
            GameObject stagePanel = b.Image("StageResultPanel", canvas, 0, -350, 1200, 200).gameObject;

            GameObject resultObject = b.Ui("Result", canvas);
            GameObject icons = b.Ui("BottleIcons", resultObject, 0, 0, 1000, 200);
            // Five icons at x -400, -200, 0, 200 and 400, under the transform given to
            // ResultManager.
            for (int i = 0; i < 5; i++) b.Image("Bottle" + (i + 1), icons, -400 + 200 * i, 0, 150, 150);
            // The result uses the same bottle sprites as the stage views.
            var result = b.Add<ResultManager>(resultObject, ("resultMessageText", b.Text("ResultMessage", resultObject, "", 0, 250)),
                ("timeText", b.Text("ResultTime", resultObject, "", 0, 150, 800, 120)),
                ("completedbottleIconTransform", icons.transform), ("completedBottleSprites", bottles));
            b.Button("ResetButton", resultObject, 0, -300, result, "OnResetButton");

            GameObject manual = b.Manual(canvas, "맨 위 재료를 다른 병으로 옮기거나 두 재료를 눌러 바꿔 같은 재료 다섯 개를 모아요", manager, "HideManual");

            // Panels are passed by role, including the stage panel and the ResultManager.
            b.Add<GameManager>(manager.gameObject, ("introPanel", intro), ("manualPanel", manual), ("stageResultPanel", stagePanel),
                ("gamePlay", gamePlay), ("resultManager", result));
        }
    }
}
