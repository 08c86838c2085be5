// The Jangbogi scene: intro, the play panel (mission panel, time, hint, alert, the carousel of four shops with three
// ingredients each, the basket with five slots and an icon for every ingredient, Done, manual), three missions on the
// manager, the result with its speech bubbles and share buttons, manual.
using System.Linq;
using Jangbogi;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class JangbogiScene
    {
        /// <summary>
        /// Four shops of three ids each. Every id names the sprites shelf_, basket_ and
        /// basket_large_. Each mission's required ids below come from this table, so each has a
        /// shelf item and basket icons.
        /// </summary>
        static readonly string[][] Shops =
        {
            new[] { "pork_ribs", "beef", "chicken" }, new[] { "radish", "carrot", "green_onion" },
            new[] { "apple", "pear", "persimmon" }, new[] { "mackerel", "squid", "anchovy" },
        };

        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<JangbogiGameManager>(new GameObject("JangbogiGameManager"));

            GameObject intro = b.Intro(canvas, "장보기 심부름", manager, "OnStartButton", "ShowManual");

            GameObject play = b.Ui("Play", canvas);
            var gamePlay = b.Add<JangbogiGamePlay>(play);
            GameObject shops = b.Ui("Shops", play, 350, 0, 1000, 600);
            GameObject viewport = b.Ui("Viewport", shops, 0, 0, 1000, 600);
            GameObject content = b.Ui("Content", viewport, 0, 0, 1000, 600);
            // The size 4 here and the loop bounds 4 and 3 below must follow the shape of Shops. A
            // longer row would be skipped, and a shorter one would throw.
            var panels = new RectTransform[4];
            for (int s = 0; s < 4; s++)
            {
                panels[s] = b.Image("Shop" + (s + 1), content, 0, 0, 1000, 600).rectTransform;
                for (int i = 0; i < 3; i++)
                {
                    string id = Shops[s][i];
                    // The three items sit at x = -300, 0 and 300, 200 wide, leaving 100 between
                    // them.
                    GameObject item = b.Image(id, panels[s].gameObject, -300 + 300 * i, 0, 200, 200).gameObject;
                    item.GetComponent<Image>().sprite = b.Sprite("shelf_" + id, 200, 200);
                    // The Select frame is 220 square, 10 larger on each side than the 200 item it
                    // covers.
                    b.Image("Select", item, 0, 0, 220, 220);
                    b.Add<JangbogiDraggableIngredient>(item, ("ingredientId", id));
                }
            }
            // Prev and Next get no handler here; they are only handed to the carousel.
            var carousel = b.Add<JangbogiShopCarousel>(shops, ("viewport", (RectTransform)viewport.transform), ("shopPanels", panels),
                ("content", (RectTransform)content.transform), ("buttonPrev", b.Button("PrevButton", play, -200, -350, null, null)),
                ("buttonNext", b.Button("NextButton", play, 900, -350, null, null)));

            GameObject basketObject = b.Image("Basket", play, -650, -50, 400, 700).gameObject;
            GameObject slots = b.Ui("Slots", basketObject, 0, 0, 360, 660);
            // Slot centres fall at y = 260, 130, 0, -130, -260. With 110-high slots this leaves 20
            // between them, and the top slot spans 205 to 315, inside the 660-high root (±330).
            for (int i = 0; i < 5; i++)
            {
                GameObject slot = b.Image("Slot" + (i + 1), slots, 0, 260 - 130 * i, 300, 110).gameObject;
                GameObject filled = b.Image("Filled", slot, 0, 0, 280, 100).gameObject;
                // The Button sits on the Filled visual, so it can only be clicked where that
                // visual is shown.
                b.Add<JangbogiPlacedIngredient>(slot, ("itemButton", b.Add<Button>(filled)),
                    ("emptyVisual", b.Image("Empty", slot, 0, 0, 280, 100).gameObject), ("filledVisual", filled));
            }
            // One binding per id across all four shops, twelve in shop order.
            var bindings = Shops.SelectMany(ids => ids).Select(id => new JangbogiShoppingBasket.BasketIngredientIconBinding
                { ingredientId = id, basketIconNormal = b.Sprite("basket_" + id), basketIconLarge = b.Sprite("basket_large_" + id) }).ToArray();
            var basket = b.Add<JangbogiShoppingBasket>(basketObject, ("ingredientIconBindings", bindings), ("slotsRoot", (RectTransform)slots.transform));

            GameObject mission = b.Image("MissionPanel", play, 0, 0, 1400, 500).gameObject;
            // The alert starts hidden. Its close button hides the alert through the same GamePlay
            // method that hides the hint guide.
            GameObject alert = b.Image("AlertBox", play, 0, 300, 1200, 300, false).gameObject;
            b.Text("AlertText", alert, "", 0, 40, 1100, 160);
            b.Button("AlertCloseButton", alert, 0, -100, gamePlay, "HideAlertAndHintGuide");
            b.Button("HintButton", play, 500, 480, gamePlay, "ShowMissionHint");
            b.Button("DoneButton", play, 850, 480, gamePlay, "RequestShowResult");
            b.Button("PlayManualButton", play, 850, 360, manager, "ShowManual");
            b.Add<JangbogiGamePlay>(play, ("shopCarousel", carousel), ("basket", basket), ("missionPanel", mission),
                ("alertAndHintGuideBox", alert), ("missionTitleText", b.Text("MissionTitle", mission, "", 0, 0, 1300, 400)),
                ("remainingTimeSlider", b.Ui("TimeSlider", play, -300, 480, 800, 30).AddComponent<Slider>()),
                ("remainingTimeText", b.Text("TimeText", play, "", 150, 480, 300)));

            GameObject over = b.Ui("Result", canvas);
            // Bubble 1 and bubble 2 share one spot. Bubble 3 is taller and is the only one with an
            // Animator.
            GameObject bubble1 = b.Image("Bubble1", over, 0, 300, 800, 200).gameObject;
            GameObject bubble2 = b.Image("Bubble2", over, 0, 300, 800, 200).gameObject;
            GameObject bubble3 = b.Image("Bubble3", over, 0, 300, 800, 300).gameObject;
            b.Animator(bubble3, ("Idle", 1f), ("speech", 0.3f));
            var result = b.Add<JangbogiResultManager>(over, ("speechBubble1Root", bubble1), ("speechBubble1Text", b.Text("Bubble1Text", bubble1, "", 0, 0, 760, 160)),
                ("speechBubble2Root", bubble2), ("speechBubble2Text", b.Text("Bubble2Text", bubble2, "", 0, 0, 760, 160)), ("speechBubble3Root", bubble3),
                ("reviewItemNameText", b.Text("ReviewName", bubble3, "", 0, 100, 600)), ("reviewItemIcon", b.Image("ReviewIcon", bubble3, -200, -40, 260, 260)),
                ("reviewMarkCorrect", b.Image("MarkCorrect", bubble3, 250, -40, 120, 120).gameObject),
                ("reviewMarkWrong", b.Image("MarkWrong", bubble3, 250, -40, 120, 120).gameObject),
                ("finishCharacterSuccess", b.Image("CharacterSuccess", over, 0, -100, 300, 400).gameObject),
                ("finishCharacterFail", b.Image("CharacterFail", over, 0, -100, 300, 400).gameObject),
                ("finishCharacterDefault", b.Image("CharacterDefault", over, 0, -100, 300, 400).gameObject));
            // Each entry is "ObjectName:Method", split on ':', so neither part may contain a
            // colon. The five buttons land at x = -600, -300, 0, 300, 600.
            string[] buttons = { "CaptureButton:OnCaptureButton", "ShareButton:OnShareButton", "InstagramButton:OnInstagramShareButton",
                "FacebookButton:OnFacebookShareButton", "ResetButton:OnResetButton" };
            for (int i = 0; i < buttons.Length; i++)
                b.Button(buttons[i].Split(':')[0], over, -600 + 300 * i, -450, result, buttons[i].Split(':')[1]);

            GameObject manual = b.Manual(canvas, "심부름 목록을 보고 가게를 돌며 재료를 장바구니에 담아요", manager, "HideManual");

            JangbogiMissionConfig Mission(string message, params string[] ids) => new JangbogiMissionConfig { missionMessage = message, requiredIngredientIds = ids };
            // Three missions of three ingredients each, matching the first three of the five
            // basket slots.
            b.Add<JangbogiGameManager>(manager.gameObject, ("introPanel", intro), ("manualPanel", manual), ("gamePlay", gamePlay), ("resultManager", result),
                ("missions", new[]
                {
                    Mission("다롱아, 할머니 생신상에 갈비찜을 올리려고 해.\n돼지갈비랑 무, 당근을 사 오렴.", "pork_ribs", "radish", "carrot"),
                    Mission("다롱아, 저녁에 고등어를 구워 먹자.\n고등어랑 대파, 후식으로 사과를 사 오렴.", "mackerel", "green_onion", "apple"),
                    Mission("다롱아, 추석 차례상을 차려야 한단다.\n소고기랑 배, 감을 사 오렴.", "beef", "pear", "persimmon"),
                }));
        }
    }
}
