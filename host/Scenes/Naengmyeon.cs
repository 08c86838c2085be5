// The Naengmyeon scene: intro, the play panel with its steps (soup ingredients, boiling the soup, the noodle, boiling the
// noodle, toppings) and the alert, the result with score, message and pictures, the manual.
using System.Collections.Generic;
using System.Linq;
using Naengmyeon;
using NaengmyeonGame;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class NaengmyeonScene
    {
        /// <summary>
        /// The ten ingredient names, in button order; the same list builds the ingredient resources
        /// in Step 1.
        /// </summary>
        static readonly string[] Ingredients = { "사골", "멸치", "무", "다시마", "소고기", "양파", "대파", "초콜릿", "딸기", "아이스크림" };
        static readonly string[] Noodles = { "메밀면", "전분면", "칡면" };
        static readonly string[] Toppings = { "삶은 달걀", "자른 파", "무채", "삶은 고기", "오이", "사탕" };

        /// <summary>
        /// Builds a 600 x 500 pot image with an animator that has Idle plus one state per trigger
        /// name, each lasting 1. For example, the Step 2 call gives Idle, chocolate, strawberry and
        /// icecream.
        /// </summary>
        static Animator Boiling(SceneBuilder b, GameObject step, params string[] triggers)
        {
            GameObject pot = b.Image("Pot", step, 0, 0, 600, 500).gameObject;
            // Idle is put first, then the trigger states follow in the order they were passed.
            return b.Animator(pot, new[] { ("Idle", 1f) }.Concat(triggers.Select(t => (t, 1f))).ToArray());
        }

        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            // The manager starts with no references; its panels are set in the last Add of Build.
            var manager = b.Add<NaengmyeonGameManager>(new GameObject("NaengmyeonGameManager"));

            GameObject intro = b.Intro(canvas, "냉면 만들기", manager, "OnStartButton", "ShowManual");

            GameObject play = b.Ui("Play", canvas);
            var gamePlay = b.Add<GamePlay>(play);

            GameObject s1 = b.Ui("Step1", play);
            // One ingredient button per name, ten in all.
            GameObject ingredients = b.Choices("IngredientButtons", s1, "Ingredient", Ingredients.Length, 200);
            // The resource list is built from Ingredients in the same order as the buttons, one
            // resource per name, each with a 100 x 100 texture made from the name.
            var step1 = b.Add<GameStep_1>(s1, ("ingredientButtonParent", ingredients.transform),
                ("selectedIngredientParent", b.Slots("SelectedIngredients", s1, "Picked", 3)),
                ("ingredientResources", Ingredients.Select(n => new GameStep_1.IngredientResource { name = n, image = new Texture2D(n, 100, 100) }).ToList()));
            b.Button("Step1NextButton", s1, 800, -450, step1, "OnClickNextStep");
            b.Button("Step1ClearButton", s1, 500, -450, step1, "OnClickClearSelectedIngredient");

            GameObject s2 = b.Ui("Step2", play);
            GameObject fire2 = b.Image("Fire", s2, 0, -300, 400, 100).gameObject;
            // The soup pot's states after Idle are chocolate, strawberry and icecream; a Burn
            // animator drives the fire, and a slider shows progress.
            var step2 = b.Add<GameStep_2>(s2, ("cookingPotAnimator", Boiling(b, s2, "chocolate", "strawberry", "icecream")),
                ("fireAnimator", b.Animator(fire2, ("Burn", 1f))), ("stepFinishObject", b.Text("SoupDone", s2, "육수 완성!", 0, 300).gameObject),
                ("cookingProgressSlider", b.Ui("SoupSlider", s2, 0, 400, 800, 30).AddComponent<Slider>()));
            b.Button("Step2StopButton", s2, 700, -400, step2, "OnClickStopCooking");

            GameObject s3 = b.Ui("Step3", play);
            GameObject noodles = b.Choices("NoodleButtons", s3, "Noodle", Noodles.Length, 100);
            // Labels are matched by sibling index, so the noodle buttons have to stay in the same
            // order as Noodles.
            foreach (Transform button in noodles.transform)
                button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = Noodles[button.GetSiblingIndex()];
            var step3 = b.Add<GameStep_3>(s3, ("noodleTypeButtonParent", noodles.transform));
            b.Button("Step3NextButton", s3, 800, -450, step3, "OnClickNextStep");

            GameObject s32 = b.Ui("Step3_2", play);
            GameObject fire32 = b.Image("Fire", s32, 0, -300, 400, 100).gameObject;
            // The noodle pot has three trigger states, one per entry in Noodles.
            var step3_2 = b.Add<GameStep_3_2>(s32, ("cookingPotAnimator", Boiling(b, s32, "noodle0", "noodle1", "noodle2")),
                ("fireAnimator", b.Animator(fire32, ("Burn", 1f))), ("cookingProgressSlider", b.Ui("NoodleSlider", s32, 0, 400, 800, 30).AddComponent<Slider>()));
            b.Button("Step3_2StopButton", s32, 700, -400, step3_2, "OnClickStopCooking");

            GameObject s4 = b.Ui("Step4", play);
            GameObject toppings = b.Choices("ToppingButtons", s4, "Topping", Toppings.Length, 200);
            // Toppings are built the same way as the ingredients in Step 1, but with two picked
            // slots.
            var step4 = b.Add<GameStep_4>(s4, ("decorationButtonParent", toppings.transform),
                ("selectedDecorationParent", b.Slots("SelectedToppings", s4, "Topped", 2)),
                ("decorationResources", Toppings.Select(n => new GameStep_4.DecorationResource { name = n, image = new Texture2D(n, 100, 100) }).ToList()));
            b.Button("FinishButton", s4, 800, -450, step4, "OnClickFinish");
            b.Button("Step4ClearButton", s4, 500, -450, step4, "OnClickClearSelectedDecoration");

            // The alert and its text come back as a pair and are both handed to the play
            // component.
            var (alert, alertText) = b.Alert(play);
            b.Add<GamePlay>(play, ("step1", step1), ("step2", step2), ("step3", step3), ("step3_2", step3_2), ("step4", step4),
                ("alertPanel", alert), ("alertText", alertText));

            // The result: one topping picture per pair of toppings, named "a_b"; soups plain, chocolate, strawberry, ice cream.
            GameObject over = b.Ui("Result", canvas);
            // The order of this array is the index order shared by the bottom and upper soup
            // sprite arrays.
            string[] soups = { "plain", "chocolate", "strawberry", "icecream" };
            var pairs = new List<Sprite>();
            // Each unordered pair is taken once, with i < j, so six toppings give 6 * 5 / 2 = 15
            // pair sprites.
            for (int i = 0; i < Toppings.Length; i++)
                for (int j = i + 1; j < Toppings.Length; j++)
                    pairs.Add(b.Sprite(GameOver.MakeSortedDecorationComboKey(Toppings[i], Toppings[j]), 300, 200));
            // The ice cream image is a child of the soup bottom, so it moves with it.
            Image bottom = b.Image("SoupBottom", over, 0, 100, 500, 300);
            b.Image("Icecream", bottom.gameObject, 0, 0, 200, 200);
            b.Add<GameOver>(over, ("decorationSprites", pairs.ToArray()),
                ("scoreText", b.Text("ScoreText", over, "", 0, 420, 300)), ("messageText", b.Text("MessageText", over, "", 0, -250, 800, 180)),
                ("noodleBgSprites", Noodles.Select(n => b.Sprite(n + "_bg")).ToArray()), ("noodleBgImage", b.Image("NoodleBg", over, 0, 100, 600, 400)),
                ("soupBottomSprites", soups.Select(s => b.Sprite("soup_bottom_" + s)).ToArray()), ("soupBottomImage", bottom),
                ("soupUpperSprites", soups.Select(s => b.Sprite("soup_upper_" + s)).ToArray()), ("soupUpperImage", b.Image("SoupUpper", over, 0, 100, 500, 300)),
                ("resultToppingPairImage", b.Image("ToppingPair", over, 0, 150, 300, 200)));
            // The result of Add is not kept, so the component is looked up again for the manager.
            var gameOver = over.GetComponent<GameOver>();
            // Restart calls the manager, not the GameOver component.
            b.Button("RestartButton", over, 0, -430, manager, "OnReStartButton");

            GameObject manual = b.Manual(canvas, "육수를 끓이고 면을 삶아 고명을 올려요", manager, "HideManual");

            // Last step: the manager is linked to the intro, manual, play and result, all of which
            // exist by now.
            b.Add<NaengmyeonGameManager>(manager.gameObject, ("introPanel", intro), ("manualPanel", manual), ("gamePlay", gamePlay), ("gameOver", gameOver));
        }
    }
}
