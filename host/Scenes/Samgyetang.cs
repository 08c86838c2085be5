// The Samgyetang scene: intro, the play panel with its steps (preparing the chicken, the ingredients, boiling, the bowl)
// and the alert, the result with score, message and the chosen bowl, the manual.
using System.Collections.Generic;
using System.Linq;
using Samgyetang;
using SamgyetangGame;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class SamgyetangScene
    {
        /// <summary>
        /// Order and spelling matter here: the same eight strings set the number of ingredient
        /// choice buttons, the IngredientResource entries and the names of the decoration children,
        /// so these three stay in step by name.
        /// </summary>
        static readonly string[] Ingredients = { "인삼", "마늘", "찹쌀", "대추", "대파", "밤", "감자", "초콜릿" };

        // The preparation sub-steps: their label and the action buttons, each named as the chicken Animator's trigger.
        static readonly (string label, string[] actions)[] Prep =
            { ("씻기", new[] { "Wash" }), ("손질", new[] { "CutWing", "CutNeck" }), ("속 채우기", new[] { "Stuff" }) };

        // Children named as the ingredients, which the game turns on for those picked.
        static GameObject Decorations(SceneBuilder b, string name, GameObject parent)
        {
            GameObject root = b.Ui(name, parent, 0, 0, 500, 300);
            // There is one child per ingredient, named with the ingredient string. Every child
            // sits at the root's centre at 80×80.
            foreach (string n in Ingredients) b.Image(n, root, 0, 0, 80, 80);
            return root;
        }

        /// <summary>
        /// Objects are built in dependency order. The manager exists first so the intro, restart
        /// and manual buttons can target it, and each step exists before the buttons that call it.
        /// The manager's panel fields are filled last, once every panel exists.
        /// </summary>
        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<SamgyetangGameManager>(new GameObject("SamgyetangGameManager"));

            GameObject intro = b.Intro(canvas, "삼계탕 만들기", manager, "OnStartButton", "ShowManual");

            GameObject play = b.Ui("Play", canvas);
            var gamePlay = b.Add<GamePlay>(play);

            GameObject s1 = b.Ui("Step1", play);
            GameObject chicken = b.Image("Chicken", s1, 0, 100, 600, 400).gameObject;
            // The states passed are Idle at 1f, then the four Prep actions (Wash, CutWing,
            // CutNeck, Stuff) at 0.35f each, five in all, so every action name in Prep also
            // appears in the chicken Animator.
            Animator chickenAnimator = b.Animator(chicken, new[] { ("Idle", 1f) }.Concat(Prep.SelectMany(p => p.actions).Select(a => (a, 0.35f))).ToArray());
            // There is one sub-step per Prep row i. Its buttons go at x = -300 + 300·j by action
            // index j and at y = -300 - 120·i by row. For the second row (i = 1), CutWing sits at
            // (-300, -420) and CutNeck at (0, -420). The buttons get no target or method here.
            var subSteps = Prep.Select((p, i) => new GameStep_1.PrepSubStep
            {
                preObject = b.Text("Pre" + (i + 1), s1, p.label, 0, 400).gameObject,
                label = p.label,
                targetAnimator = chickenAnimator,
                actionButtons = p.actions.Select((a, j) => b.Button(a, s1, -300 + 300 * j, -300 - 120 * i, null, null)).ToList(),
            }).ToList();
            var step1 = b.Add<GameStep_1>(s1, ("prepSubSteps", subSteps));
            // The next button is assigned after step1 exists, because the button itself targets
            // step1's OnClickNextStep.
            SceneBuilder.Set(step1, "nextStepButton", b.Button("Step1NextButton", s1, 800, -450, step1, "OnClickNextStep"));

            GameObject s2 = b.Ui("Step2", play);
            GameObject pot2 = b.Image("Pot", s2, 500, 0, 500, 400).gameObject;
            // This creates eight ingredient choices and three picked slots. Textures are named
            // after each ingredient: 100×100 plain, and 150×150 with the _selected suffix. The
            // pot's decoration children reuse the same names.
            var step2 = b.Add<GameStep_2>(s2, ("ingredientButtonParent", b.Choices("IngredientButtons", s2, "Ingredient", Ingredients.Length, 200).transform),
                ("selectedIngredientParent", b.Slots("SelectedIngredients", s2, "Picked", 3)),
                ("ingredientResources", Ingredients.Select(n => new GameStep_2.IngredientResource
                    { name = n, image = new Texture2D(n, 100, 100), selectedImage = new Texture2D(n + "_selected", 150, 150) }).ToList()),
                ("ingredientDecorationRoot", Decorations(b, "PotIngredients", pot2).transform));
            b.Button("Step2NextButton", s2, 800, -450, step2, "OnClickNextStep");
            b.Button("Step2ClearButton", s2, 500, -450, step2, "OnClickClearSelectedIngredient");

            GameObject s3 = b.Ui("Step3", play);
            GameObject fire = b.Image("Fire", s3, 0, -300, 400, 100).gameObject;
            // The plain pot and the chocolate pot have the same position and size, so they overlap
            // exactly. Each gets its own Boil animator, and both are handed to the step as
            // separate fields.
            var step3 = b.Add<GameStep_3>(s3, ("cookingPotAnimator", b.Animator(b.Image("Pot", s3, 0, 0, 600, 500).gameObject, ("Boil", 1f))),
                ("cookingPotAnimatorType2", b.Animator(b.Image("ChocolatePot", s3, 0, 0, 600, 500).gameObject, ("Boil", 1f))),
                ("fireAnimator", b.Animator(fire, ("Burn", 1f))), ("cookingProgressSlider", b.Ui("CookingSlider", s3, 0, 400, 800, 30).AddComponent<Slider>()));
            b.Button("StopButton", s3, 700, -400, step3, "OnClickStopCooking");

            GameObject s4 = b.Ui("Step4", play);
            // The four bowl designs here line up with the four FinalBowl objects built for the
            // result.
            GameObject bowls = b.Choices("Bowls", s4, "Bowl", 4, 0);
            var step4 = b.Add<GameStep_4>(s4, ("bowlDesignButtonParent", bowls.transform));
            b.Button("Step4NextButton", s4, 800, -450, step4, "OnClickNextStep");

            var (alert, alertText) = b.Alert(play);
            b.Add<GamePlay>(play, ("step1", step1), ("step2", step2), ("step3", step3), ("step4", step4), ("alertPanel", alert), ("alertText", alertText));

            // The result: one finished bowl per bowl design, its first child the chocolate soup.
            GameObject over = b.Ui("Result", canvas);
            GameObject final = b.Ui("Final", over);
            b.Text("Text_FinalScore", final, "", 0, 420, 300);
            b.Text("Text_FinalMessage", b.Ui("Message", final, 0, -250, 800, 200), "", 0, 0, 800, 200);
            var finals = new List<GameObject>();
            // Bowls are numbered 1 to 4, all placed at the same spot, and added to finals in that
            // order.
            for (int i = 1; i <= 4; i++)
            {
                GameObject bowl = b.Image("FinalBowl" + i, over, 0, 100, 600, 400).gameObject;
                b.Image("ChocolateSoup", bowl, 0, 0, 500, 300);
                finals.Add(bowl);
            }
            // The explicit cast throws InvalidCastException if the decoration root's transform is
            // not a RectTransform.
            var gameOver = b.Add<GameOver>(over, ("finalObjects", finals), ("decorationObject", (RectTransform)Decorations(b, "BowlIngredients", over).transform));
            b.Button("RestartButton", over, 0, -430, manager, "OnReStartButton");

            GameObject manual = b.Manual(canvas, "닭을 손질하고 재료를 넣어 삼계탕을 끓여요", manager, "HideManual");

            // This wires the manager once every panel exists. It also adds an AudioSource to the
            // manager's own object and passes a clip named button.
            b.Add<SamgyetangGameManager>(manager.gameObject, ("introPanel", intro), ("manualPanel", manual), ("gamePlay", gamePlay), ("gameOver", gameOver),
                ("audioSource", manager.gameObject.AddComponent<AudioSource>()), ("buttonSound", new AudioClip("button")));
        }
    }
}
