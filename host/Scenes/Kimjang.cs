// The Kimjang scene: intro, the play panel with its five steps (cutting the cabbage, salting it in the pot, the cabbage
// into the bowl, picking the ingredients, seasoning) and the alert, the result message, the manual.
using System.Linq;
using Kimjang;
using KimjangGame;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class KimjangScene
    {
        /// <summary>
        /// There are ten names, one for each of the ten ingredient buttons built at 439. The
        /// resource list keeps this order.
        /// </summary>
        static readonly string[] Ingredients = { "고춧가루", "마늘", "생강", "멸치액젓", "새우젓", "무", "쪽파", "갓", "배", "찹쌀풀" };

        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<KimjangGameManager>(new GameObject("KimjangGameManager"));

            GameObject intro = b.Intro(canvas, "김장 담그기", manager, "OnStartButton", "ShowManual");

            GameObject play = b.Ui("Play", canvas);
            var gamePlay = b.Add<GamePlay>(play);

            GameObject s1 = b.Ui("Step1", play);
            GameObject cabbage = b.Image("Cabbage", s1, 0, 100, 600, 400).gameObject;
            b.Animator(cabbage, ("Idle", 1f), ("cut", 0.2f));
            // The cut button is built here with no target or handler.
            var step1 = b.Add<GameStep_1>(s1, ("cabbageAnimator", cabbage.GetComponent<Animator>()), ("cutButton", b.Button("CutButton", s1, 0, -300, null, null)),
                ("cutCountText", b.Text("CutCountText", s1, "", -300, 400, 200)), ("remainingCutCountText", b.Text("RemainingCutText", s1, "", 300, 400, 200)));

            GameObject s2 = b.Ui("Step2", play);
            GameObject cups = b.Ui("SaltCups", s2, -500, 0, 300, 800);
            // Five cups sit at y = 300 - 150·i, from 300 down to -300. Each has a Button but no
            // handler set here.
            for (int i = 0; i < 5; i++) b.Add<Button>(b.Image("SaltCup" + (i + 1), cups, 0, 300 - 150 * i, 120, 120).gameObject);
            GameObject pot = b.Image("Pot", s2, 300, 0, 600, 500).gameObject;
            b.Animator(pot, ("Idle", 1f), ("Salt", 0.5f));
            // Step 2 is given the cups' parent rather than the cups themselves, along with the
            // pot's rectangle as the drop zone.
            var step2 = b.Add<GameStep_2>(s2, ("saltButtonsRoot", cups.transform), ("saltDropZoneRect", (RectTransform)pot.transform),
                ("defaultSaltSprite", b.Sprite("salt_cup")), ("selectedSaltSprite", b.Sprite("salt_cup_empty")), ("saltActionAnimator", pot.GetComponent<Animator>()));
            b.Button("Step2NextButton", s2, 800, -450, step2, "OnClickNextStep");

            GameObject s3 = b.Ui("Step3", play);
            GameObject pieces = b.Ui("CabbagePieces", s3, -500, 0, 300, 900);
            // The five pieces sit at y = 320 - 160·i, from 320 down to -320.
            for (int i = 0; i < 5; i++) b.Image("Piece" + (i + 1), pieces, 0, 320 - 160 * i, 200, 140);
            GameObject bowl = b.Image("Bowl", s3, 300, 0, 700, 500).gameObject;
            // The bowl pieces sit at x = -200 + 100·i, so -100, 0, 100, 200 and 300 for pieces 1
            // to 5.
            var sequence = Enumerable.Range(1, 5).Select(i => b.Image("BowlCabbage" + i, bowl, -200 + 100 * i, 0, 150, 150, false).gameObject).ToList();
            GameObject water = b.Image("Water", s3, 300, -300, 700, 100).gameObject;
            b.Animator(water, ("Flow", 1f), ("Stop", 0.5f));
            var step3 = b.Add<GameStep_3>(s3, ("cabbageSourceRoot", pieces.transform), ("bowlDropArea", (RectTransform)bowl.transform),
                ("bowlCabbageSequence", sequence), ("waterActionAnimator", water.GetComponent<Animator>()));

            GameObject s4 = b.Ui("Step4", play);
            GameObject buttons = b.Ui("IngredientButtons", s4, 0, 150, 1500, 500);
            for (int i = 0; i < 10; i++)
            {
                // The column is i % 5 and the row is i < 5. For example, i = 7 gives x 0, y -120,
                // and i = 2 gives x 0, y 120.
                Button button = b.Button("Ingredient" + (i + 1), buttons, -600 + 300 * (i % 5), i < 5 ? 120 : -120, null, null);
                // Each button gets a picture, a name and a masked Selected image as children, in
                // that order.
                b.Ui("Picture", button.gameObject, 0, 20, 120, 120).AddComponent<RawImage>();
                b.Text("Name", button.gameObject, "", 0, -60, 280, 40);
                b.Image("Selected", b.Ui("Mask", button.gameObject, 0, 0, 300, 100), 0, 0, 300, 100);
            }
            GameObject picked = b.Ui("SelectedIngredients", s4, 0, -300, 1000, 150);
            // Four picked slots sit at x -375, -125, 125 and 375.
            for (int i = 0; i < 4; i++) b.Ui("Picked" + (i + 1), picked, -375 + 250 * i, 0, 150, 150).AddComponent<RawImage>();
            // Each ingredient gets a 120x120 image and a 150x150 selected image, named after the
            // ingredient.
            var resources = Ingredients.Select(n => new GameStep_4.IngredientResource
                { name = n, image = new Texture2D(n, 120, 120), selectedImage = new Texture2D(n + "_selected", 150, 150) }).ToList();
            var step4 = b.Add<GameStep_4>(s4, ("ingredientButtonParent", buttons.transform), ("selectedIngredientParent", picked.transform),
                ("ingredientResources", resources));
            b.Button("Step4NextButton", s4, 800, -450, step4, "OnClickNextStep");
            b.Button("Step4ClearButton", s4, 500, -450, step4, "OnClickClearSelectedIngredient");

            GameObject s5 = b.Ui("Step5", play);
            Image tub = b.Image("SeasoningTub", s5, -600, 0, 250, 250);
            GameObject zone = b.Image("SaltedCabbage", s5, 300, 0, 800, 600).gameObject;
            var slots = Enumerable.Range(1, 5).Select(i =>
            {
                // The five slots sit at x = -300 + 150·(i - 1), from -300 to 300, each holding a
                // Seasoned image.
                GameObject slot = b.Ui("SeasonSlot" + i, zone, -300 + 150 * (i - 1), 0, 120, 400);
                b.Image("Seasoned", slot, 0, 0, 120, 400);
                return slot.transform;
            }).ToList();
            var step5 = b.Add<GameStep_5>(s5, ("seasoningTubImage", tub), ("seasoningDropZoneRect", (RectTransform)zone.transform), ("seasoningDropSlotParents", slots));

            var (alert, alertText) = b.Alert(play);
            // The step fields are set only after all five steps exist.
            b.Add<GamePlay>(play, ("step1", step1), ("step2", step2), ("step3", step3), ("step4", step4), ("step5", step5),
                ("alertPanel", alert), ("alertText", alertText));

            GameObject over = b.Ui("Result", canvas);
            var gameOver = b.Add<GameOver>(over, ("finalMessageText", b.Text("FinalMessage", over, "", 0, 100, 800, 160)));
            // Restart goes to the manager, not to GameOver.
            b.Button("RestartButton", over, 0, -300, manager, "OnReStartButton");

            GameObject manual = b.Manual(canvas, "배추를 자르고 소금에 절여 양념을 버무려요", manager, "HideManual");

            // Pairs the intro, manual, play and result objects with the manager's field names.
            b.Add<KimjangGameManager>(manager.gameObject, ("introPanel", intro), ("manualPanel", manual), ("gamePlay", gamePlay), ("gameOver", gameOver));
        }
    }
}
