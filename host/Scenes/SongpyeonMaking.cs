// The SongpyeonMaking scene: intro, the play panel with its steps (fillings, dough, shape, steaming) and the alert, the
// result with score, message and the steamed shape, the manual.
using System.Linq;
using SongpyeonMaking;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class SongpyeonMakingScene
    {
        // The fillings as the scoring spells them.
        static readonly string[] Fillings = { "강낭콩", "고추장", "설탕", "치즈", "간장", "멸치", "대파", "볶은 깨" };
        /// <summary>
        /// Each dough name serves as the button name, the label and the texture name in step 2.
        /// </summary>
        static readonly string[] MainDough = { "멥쌀가루", "밀가루", "찹쌀가루" };
        static readonly string[] SubDough = { "물", "우유", "식초" };
        /// <summary>
        /// Shapes feeds the step 3 buttons, both pots and the result sprites, so one order holds
        /// across all of them: index 0 names the same shape in each.
        /// </summary>
        static readonly string[] Shapes = { "반달", "조개", "꽃" };

        // A button with its picture (named picture), its name text and a Selected mark.
        static Button Choice(SceneBuilder b, string name, GameObject parent, float x, float y, string picture, string text = "")
        {
            // The button is made with no target or method, so no click handler is wired here.
            Button button = b.Button(name, parent, x, y, null, null);
            // The picture child takes the given name, which is how step 2 finds it again with
            // Find("mainImage").
            b.Ui(picture, button.gameObject, 0, 10, 100, 100).AddComponent<RawImage>();
            b.Text("Name", button.gameObject, text, 0, -50, 280, 40);
            b.Image("Selected", button.gameObject, 0, 0, 300, 100);
            return button;
        }

        // The pot with one songpyeon per shape.
        static Transform Pot(SceneBuilder b, GameObject step)
        {
            GameObject pot = b.Image("Pot", step, 300, 0, 600, 500).gameObject;
            // Each shape gets an image named after it, and all of them are stacked at the pot's
            // centre.
            foreach (string s in Shapes) b.Image(s, pot, 0, 0, 200, 150);
            return pot.transform;
        }

        /// <summary>
        /// GamePlay is added empty at first so the play panel exists as a component. Its step and
        /// alert fields are filled only after all four steps and the alert are built.
        /// </summary>
        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<GameManager>(new GameObject("GameManager"));

            GameObject intro = b.Intro(canvas, "송편 빚기", manager, "OnStartButton", "ShowManual");

            GameObject play = b.Ui("Play", canvas);
            var gamePlay = b.Add<GamePlay>(play);

            GameObject s1 = b.Ui("Step1", play);
            GameObject fillings = b.Ui("FillingButtons", s1, 0, 200, 1600, 300);
            // Eight fillings form two rows of four. x = -600 + 300 * (i % 4) gives -600, -300, 0
            // and 300, and y is 80 for i from 0 to 3 and -80 for 4 to 7. For example, Filling6 (i
            // = 5) lands at (-300, -80).
            for (int i = 0; i < Fillings.Length; i++) Choice(b, "Filling" + (i + 1), fillings, -600 + 300 * (i % 4), i < 4 ? 80 : -80, "Picture");
            // Each resource pairs a filling name with a 100 by 100 picture and a 150 by 150
            // selected picture named name + "_selected". The picked fillings show in three slots.
            var step1 = b.Add<GameStep_1>(s1, ("ingredientButtonParent", fillings.transform), ("selectedIngredientParent", b.Slots("SelectedFillings", s1, "Picked", 3)),
                ("ingredientResourceList", Fillings.Select(n => new GameStep_1.IngredientResource
                    { name = n, image = new Texture2D(n, 100, 100), selectedImage = new Texture2D(n + "_selected", 150, 150) }).ToList()));
            b.Button("Step1NextButton", s1, 800, -450, step1, "OnClickNextStep");
            b.Button("Step1ClearButton", s1, 500, -450, step1, "OnClickClearSelectedIngredient");

            GameObject s2 = b.Ui("Step2", play);
            GameObject main = b.Ui("MainDough", s2, -400, 250, 1000, 150), sub = b.Ui("SubDough", s2, -400, 50, 1000, 150);
            for (int i = 0; i < 3; i++)
            {
                // Main and sub dough buttons use the same x = -300 + 300 * i (-300, 0 and 300) in
                // their own rows. The texture set on each mainImage child carries that dough's
                // name.
                Choice(b, MainDough[i], main, -300 + 300 * i, 0, "mainImage", MainDough[i]).transform.Find("mainImage").GetComponent<RawImage>().texture = new Texture2D(MainDough[i], 100, 100);
                Choice(b, SubDough[i], sub, -300 + 300 * i, 0, "mainImage", SubDough[i]).transform.Find("mainImage").GetComponent<RawImage>().texture = new Texture2D(SubDough[i], 100, 100);
            }
            GameObject bowl = b.Ui("DoughBowl", s2, 0, -250, 600, 200);
            // The bowl holds two RawImages for the chosen doughs, main at x = -150 and sub at 150.
            foreach (string part in new[] { "main", "sub" }) b.Ui(part, bowl, part == "main" ? -150 : 150, 0, 200, 200).AddComponent<RawImage>();
            var step2 = b.Add<GameStep_2>(s2, ("mainIngredientButtonParent", main.transform), ("subIngredientButtonParent", sub.transform),
                ("selectedIngredientParent", bowl.transform));
            b.Button("Step2NextButton", s2, 800, -450, step2, "OnClickNextStep");
            b.Button("Step2ClearButton", s2, 500, -450, step2, "OnClickClearSelectedIngredient");

            GameObject s3 = b.Ui("Step3", play);
            GameObject shapes = b.Ui("Shapes", s3, -400, 0, 400, 900);
            for (int i = 0; i < Shapes.Length; i++)
            {
                // y = 300 - 300 * i places the three shapes at 300, 0 and -300.
                GameObject shape = b.Image(Shapes[i], shapes, 0, 300 - 300 * i, 250, 200).gameObject;
                // The shape picture is itself the button. Its 260 by 210 SelectedSign child is 5
                // larger than the 250 by 200 picture on each side.
                b.Add<Button>(shape);
                b.Animator(shape, ("Idle", 1f), ("Selected", 1f));
                b.Image("SelectedSign", shape, 0, 0, 260, 210);
            }
            // Step 3 and step 4 each get their own pot from Pot.
            var step3 = b.Add<GameStep_3>(s3, ("songpyeonShapeButtonParent", shapes.transform), ("songpyeonPot", Pot(b, s3)));
            b.Button("Step3NextButton", s3, 800, -450, step3, "OnClickNextStep");

            GameObject s4 = b.Ui("Step4", play);
            Transform steamer = Pot(b, s4);
            GameObject fire = b.Image("Fire", s4, 300, -300, 400, 100).gameObject;
            // Step 4 reaches its pot two ways: as a transform and through the Steam animator on
            // the same object. The fire has its own Burn animator.
            var step4 = b.Add<GameStep_4>(s4, ("cookingProgressSlider", b.Ui("SteamSlider", s4, 0, 400, 800, 30).AddComponent<Slider>()),
                ("fireAnimator", b.Animator(fire, ("Burn", 1f))), ("songpyeonPotAnimator", b.Animator(steamer.gameObject, ("Steam", 1f))), ("songpyeonPot", steamer));
            b.Button("StopButton", s4, 700, -400, step4, "OnClickStopCooking");

            // The alert is built after the four steps, so it is a later child of play than any of
            // them.
            var (alert, alertText) = b.Alert(play);
            b.Add<GamePlay>(play, ("step1", step1), ("step2", step2), ("step3", step3), ("step4", step4), ("alertPanel", alert), ("alertText", alertText));

            GameObject over = b.Ui("Result", canvas);
            b.Text("Text_FinalScore", over, "", 0, 420, 300);
            b.Text("Text_FinalMessage", b.Ui("Message", over, 0, -250, 800, 200), "", 0, 0, 800, 200);
            // The final sprites come from Shapes in the same order as the step 3 buttons and the
            // pots, and at 400 by 300 they match FinalImage.
            var gameOver = b.Add<GameOver>(over, ("finalSpriteList", Shapes.Select(s => b.Sprite("songpyeon_" + s, 400, 300)).ToList()),
                ("finalImage", b.Image("FinalImage", over, 0, 100, 400, 300)));
            b.Button("RestartButton", over, 0, -430, manager, "OnReStartButton");

            GameObject manual = b.Manual(canvas, "소를 고르고 반죽해 송편을 빚어 쪄요", manager, "HideManual");

            // The manager also gets an AudioSource added on its own object, along with the button
            // clip.
            b.Add<GameManager>(manager.gameObject, ("introPanel", intro), ("manualPanel", manual), ("gamePlay", gamePlay), ("gameOver", gameOver),
                ("audioSource", manager.gameObject.AddComponent<AudioSource>()), ("buttonSound", new AudioClip("button")));
        }
    }
}
