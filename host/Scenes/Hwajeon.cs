// The Hwajeon scene: intro, the play panel with its five steps (picking flowers, pounding in the mortar, seasoning and
// liquid, decorating the cake by dragging the flowers, frying) and the alert, the result, the manual.
using System.Collections.Generic;
using System.Linq;
using Hwajeon;
using HwajeonGame;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class HwajeonScene
    {
        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<HwajeonGameManager>(new GameObject("HwajeonGameManager"));
            // The flower names come from the enum, so adding an enum member adds a flower, an icon
            // and a button.
            string[] flowers = System.Enum.GetNames(typeof(HwajeonFlowerType));
            // Sprite names are "flower_" plus the lower-cased enum name, in enum order.
            Sprite[] icons = flowers.Select(f => b.Sprite("flower_" + f.ToLower())).ToArray();

            GameObject intro = b.Intro(canvas, "화전 부치기", manager, "OnStartButton", "ShowManual");

            GameObject play = b.Ui("Play", canvas);
            var gamePlay = b.Add<GamePlay>(play);

            // Step 1: eight flowers on the bush, three baskets for the picked ones.
            GameObject s1 = b.Ui("Step1", play);
            var flowerObjects = new GameObject[flowers.Length];
            for (int i = 0; i < flowers.Length; i++)
            {
                // x = -700 + 200·i places eight flowers from -700 to 700.
                flowerObjects[i] = b.Image(flowers[i], s1, -700 + 200 * i, 200, 150, 150).gameObject;
                b.Add<Button>(flowerObjects[i]);
                // The 170x170 Selected image is slightly larger than the 150x150 flower, so it
                // frames the flower.
                b.Image("Selected", flowerObjects[i], 0, 0, 170, 170, false);
                // Casting i to the enum matches GetNames order only while the members are numbered
                // 0, 1, 2 and so on.
                b.Add<HwajeonFlowerButtonInput>(flowerObjects[i], ("flowerType", (HwajeonFlowerType)i));
            }
            GameObject baskets = b.Ui("PickedFlowers", s1, 0, -150, 600, 200);
            // Three baskets sit at x -200, 0 and 200, each with its own Selected image.
            for (int i = 0; i < 3; i++) b.Image("Selected", b.Image("Picked" + (i + 1), baskets, -200 + 200 * i, 0, 150, 150).gameObject, 0, 0, 150, 150, false);
            var step1 = b.Add<GameStep_1>(s1, ("flowerObjects", flowerObjects), ("flowerIconSprites", icons), ("selectedFlowerIconContainer", baskets.transform));
            b.Button("Step1NextButton", s1, 800, -450, step1, "OnClickNextStep");

            // Step 2: the mortar.
            GameObject s2 = b.Ui("Step2", play);
            GameObject mortar = b.Image("Mortar", s2, 0, 100, 500, 400).gameObject;
            b.Animator(mortar, ("Idle", 1f), ("hit_0", 0.2f), ("hit_1", 0.2f));
            // The mortar button is built here with no target or handler.
            var step2 = b.Add<GameStep_2>(s2, ("completedImage", b.Image("Dough", s2, 0, 100, 300, 200)), ("mortarAnimator", mortar.GetComponent<Animator>()),
                ("mortarHitButton", b.Button("MortarButton", s2, 0, -300, null, null)), ("hitCountText", b.Text("HitCountText", s2, "", -300, 400, 200)),
                ("remainingHitCountText", b.Text("RemainingHitText", s2, "", 300, 400, 200)));

            // Step 3: seasoning, then water or milk.
            GameObject s3 = b.Ui("Step3", play);
            GameObject bowl = b.Image("Bowl", s3, 0, 100, 600, 400).gameObject;
            b.Animator(bowl, ("Idle", 1f), ("Sugar", 0.5f), ("Salt", 0.5f), ("Cinnamon", 0.5f));
            GameObject jug = b.Image("Jug", s3, 400, 200, 200, 200).gameObject;
            b.Animator(jug, ("Wait", 1f), ("Idle", 1f), ("Water", 1f), ("Milk", 1f));
            var step3 = b.Add<GameStep_3>(s3, ("seasoningAnimator", bowl.GetComponent<Animator>()), ("waterAnimator", jug.GetComponent<Animator>()),
                ("finalImage", b.Image("DoughResult", s3, 0, 100, 400, 300)), ("finalSprites", new[] { b.Sprite("dough_plain"), b.Sprite("dough_cinnamon") }));
            // Each entry is "Label:Handler", split on the colon. Neither part may contain a colon.
            string[] step3Buttons = { "Sugar:OnClickSeasoningSugar", "Salt:OnClickSeasoningSalt", "Cinnamon:OnClickSeasoningCinnamon", "Water:OnClickWater", "Milk:OnClickMilk" };
            for (int i = 0; i < step3Buttons.Length; i++)
                b.Button(step3Buttons[i].Split(':')[0] + "Button", s3, -600 + 300 * i, -350, step3, step3Buttons[i].Split(':')[1]);

            // Step 4: the picked flowers to drag onto the three places of the cake.
            GameObject s4 = b.Ui("Step4", play);
            GameObject tray = b.Ui("FlowerTray", s4, -600, 0, 200, 700);
            var dragItems = Enumerable.Range(1, 3).Select(i =>
            {
                // y = 250 - 250·i + 250 gives 250, 0 and -250 for flowers 1 to 3.
                GameObject item = b.Image("Flower" + i, tray, 0, 250 - 250 * i + 250, 150, 150).gameObject;
                b.Add<HwajeonStep4FlowerDragItem>(item, ("_flowerImage", item.GetComponent<Image>()));
                return item;
            }).ToArray();
            GameObject cake = b.Image("Cake", s4, 200, 0, 700, 700).gameObject;
            // The three drop places sit at x -200, 0 and 200 on the cake.
            var places = Enumerable.Range(1, 3).Select(i => b.Image("Place" + i, cake, -200 + 200 * (i - 1), 0, 150, 150).transform).ToArray();
            // Step 4 reuses step 1's icon sprites, so the two steps index the flowers alike.
            var step4 = b.Add<GameStep_4>(s4, ("flowerIconSprites", icons), ("selectedFlowerObjects", dragItems), ("dropFlowerObjects", places),
                ("decorationParent", cake.transform));

            // Step 5: frying.
            GameObject s5 = b.Ui("Step5", play);
            GameObject pan = b.Image("Frypan", s5, 0, 50, 700, 500).gameObject;
            b.Animator(pan, ("Level_1", 1f), ("Level_2", 1f), ("Level_3", 1f), ("Level_4", 1f));
            GameObject fire = b.Image("Fire", s5, 0, -300, 400, 100).gameObject;
            b.Animator(fire, ("Burn", 1f));
            // The three pan flowers are children of the pan at x -200, 0 and 200.
            var step5 = b.Add<GameStep_5>(s5, ("decorationImages", Enumerable.Range(1, 3).Select(i => b.Image("PanFlower" + i, pan, -200 + 200 * (i - 1), 0, 100, 100)).ToList()),
                ("frypanAnimator", pan.GetComponent<Animator>()), ("fireAnimator", fire.GetComponent<Animator>()),
                ("cookingProgressSlider", b.Ui("CookingSlider", s5, 0, 400, 800, 30).AddComponent<Slider>()));
            b.Button("StopButton", s5, 700, -400, step5, "OnClickStopCooking");

            var (alert, alertText) = b.Alert(play);
            // The step fields are set only after every step has been built.
            b.Add<GamePlay>(play, ("step1", step1), ("step2", step2), ("step3", step3), ("step4", step4), ("step5", step5),
                ("alertPanel", alert), ("alertText", alertText));

            GameObject over = b.Ui("Result", canvas);
            // The sprite order is raw, good, burnt. The three cake flowers sit at x -150, 0 and
            // 150.
            var gameOver = b.Add<HwajeonGame.GameOver>(over, ("finalObjects", new List<Sprite> { b.Sprite("hwajeon_raw"), b.Sprite("hwajeon_good"), b.Sprite("hwajeon_burnt") }),
                ("finalImage", b.Image("FinalImage", over, 0, 100, 500, 500)),
                ("decorationImages", Enumerable.Range(1, 3).Select(i => b.Image("CakeFlower" + i, over, -150 + 150 * (i - 1), 100, 100, 100)).ToList()),
                ("finalScoreText", b.Text("FinalScore", over, "", 0, 420, 300)), ("finalMessageText", b.Text("FinalMessage", over, "", 0, -250, 800, 180)));
            // Restart goes to the manager, not to GameOver.
            b.Button("RestartButton", over, 0, -430, manager, "OnReStartButton");

            GameObject manual = b.Manual(canvas, "꽃을 따서 반죽에 올려 화전을 부쳐요", manager, "HideManual");

            b.Add<HwajeonGameManager>(manager.gameObject, ("introPanel", intro), ("manualPanel", manual), ("gamePlay", gamePlay), ("gameOver", gameOver));
        }
    }
}
