// The Bongseonhwa scene: intro, the play panel with its steps (flowers and leaves, the powder, painting the nails with the
// bowl, wrapping them) and the alert, the result messages, the manual.
using System.Linq;
using Bongseonhwa;
using BongseonhwaGame;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class BongseonhwaScene
    {
        /// <summary>
        /// Eight pick buttons: four flowers, with Pink used under two names, and four leaves. The
        /// order fixes each button's grid cell.
        /// </summary>
        static readonly (string name, BongseonhwaFlowerType type)[] Picks =
        {
            ("Pink", BongseonhwaFlowerType.Pink), ("Cherry", BongseonhwaFlowerType.Cherry), ("Purple", BongseonhwaFlowerType.Purple),
            ("Pink2", BongseonhwaFlowerType.Pink), ("Leaf1", BongseonhwaFlowerType.Leaf), ("Leaf2", BongseonhwaFlowerType.Leaf),
            ("Leaf3", BongseonhwaFlowerType.Leaf), ("Leaf4", BongseonhwaFlowerType.Leaf),
        };
        /// <summary>
        /// Labels for the four powder buttons, matched by sibling index.
        /// </summary>
        static readonly string[] Powders = { "봉선화 가루", "카레 가루", "설탕 가루", "고춧가루" };

        // Three slots for the picked icons, each an Image with a Selected child.
        static Transform PickedSlots(SceneBuilder b, string name, GameObject parent, float y)
        {
            // A 600-wide row at x 500 whose three slots sit at x -200, 0 and 200.
            GameObject slots = b.Ui(name, parent, 500, y, 600, 150);
            // Slots are named name1 to name3; each is 120x120 with a 100x100 Selected image
            // inside.
            for (int i = 0; i < 3; i++) b.Image("Selected", b.Image(name + (i + 1), slots, -200 + 200 * i, 0, 120, 120).gameObject, 0, 0, 100, 100);
            return slots.transform;
        }

        // A hand of five nails, each a drop slot with its hidden Active picture.
        static BongseonhwaStep4NailDropSlot[] Nails(SceneBuilder b, GameObject step, string name)
        {
            // A 900x600 hand at x 300; its five nails sit at x -320, -160, 0, 160 and 320, y 150.
            GameObject hand = b.Image("Hand", step, 300, 0, 900, 600).gameObject;
            return Enumerable.Range(1, 5).Select(i =>
            {
                GameObject nail = b.Image(name + i, hand, -320 + 160 * (i - 1), 150, 100, 120).gameObject;
                b.Image("Active", nail, 0, 0, 100, 120);
                // The drop slot components are returned in nail order, for the step's nailSlots.
                return b.Add<BongseonhwaStep4NailDropSlot>(nail);
            }).ToArray();
        }

        // The object dragged onto the nails, with its preview cursor (IdleMode, DragMode).
        static GameObject Source(SceneBuilder b, string name, GameObject step)
        {
            // The source and its cursor are both direct children of the step, the cursor 300 units
            // below. The step finds the cursor by the name plus Cursor, so the two names must stay
            // in step.
            GameObject source = b.Image(name, step, -600, 0, 250, 250).gameObject;
            GameObject cursor = b.Image(name + "Cursor", step, -600, -300, 150, 150).gameObject;
            // IdleMode and DragMode overlap exactly in the same 150x150 place.
            b.Image("IdleMode", cursor, 0, 0, 150, 150);
            b.Image("DragMode", cursor, 0, 0, 150, 150);
            return source;
        }

        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            // Created bare so buttons can target it; its panels are passed to it at the end.
            var manager = b.Add<BongseonhwaGameManager>(new GameObject("BongseonhwaGameManager"));

            GameObject intro = b.Intro(canvas, "봉선화 물들이기", manager, "OnStartButton", "ShowManual");

            GameObject play = b.Ui("Play", canvas);
            // Added bare here and given its steps, alert and text only after they exist.
            var gamePlay = b.Add<GamePlay>(play);

            GameObject s1 = b.Ui("Step1", play);
            GameObject picks = b.Ui("FlowerLeafButtons", s1, -400, 0, 600, 800);
            // Two columns at x -150 and 150 and four rows at y 300, 100, -100 and -300. Leaf1, at
            // index 4, lands at (-150, -100).
            for (int i = 0; i < Picks.Length; i++)
                b.Add<BongseonhwaStep1ButtonItem>(b.Button(Picks[i].name, picks, -150 + 300 * (i % 2), 300 - 200 * (i / 2), null, null).gameObject,
                    ("flowerType", Picks[i].type), ("iconSprite", b.Sprite(Picks[i].name + "_icon")));
            // Two slot rows: picked flowers at y 200 and picked leaves at y -100.
            var step1 = b.Add<GameStep_1>(s1, ("flowerLeafContainer", picks), ("selectedFlowerIconContainer", PickedSlots(b, "PickedFlower", s1, 200)),
                ("selectedFlowerLeafContainer", PickedSlots(b, "PickedLeaf", s1, -100)));
            b.Button("Step1NextButton", s1, 800, -450, step1, "OnClickNextStep");

            GameObject s2 = b.Ui("Step2", play);
            GameObject powders = b.Choices("Powders", s2, "Powder", Powders.Length, 0);
            // Each label is chosen by sibling index, so the Powders order must follow the order of
            // the created buttons.
            foreach (Transform button in powders.transform)
                button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = Powders[button.GetSiblingIndex()];
            var step2 = b.Add<GameStep_2>(s2, ("powderButtonParent", powders.transform));
            b.Button("Step2NextButton", s2, 800, -450, step2, "OnClickNextStep");

            GameObject s4 = b.Ui("Step4", play);
            BongseonhwaStep4NailDropSlot[] nails4 = Nails(b, s4, "Nail");
            GameObject bowl = Source(b, "Bowl", s4);
            // The bowl's drag source gets the cursor object made by Source.
            var step4 = b.Add<GameStep_4>(s4, ("bowl", b.Add<BongseonhwaStep4BowlDragSource>(bowl, ("dragPreviewCursor", (RectTransform)s4.transform.Find("BowlCursor")))),
                ("nailSlots", nails4));

            GameObject s5 = b.Ui("Step5", play);
            BongseonhwaStep4NailDropSlot[] nails5 = Nails(b, s5, "WrapNail");
            GameObject onion = Source(b, "OnionSkin", s5);
            // Uses an onion-skin source with the step-5 drag source type, but the same nail slot
            // type as step 4.
            var step5 = b.Add<GameStep_5>(s5, ("bowl", b.Add<BongseonhwaStep5BowlDragSource>(onion, ("dragPreviewCursor", (RectTransform)s5.transform.Find("OnionSkinCursor")))),
                ("nailSlots", nails5));

            var (alert, alertText) = b.Alert(play);
            // The second Add passes the finished steps and the alert to the play object.
            b.Add<GamePlay>(play, ("step1", step1), ("step2", step2), ("step4", step4), ("step5", step5), ("alertPanel", alert), ("alertText", alertText));

            GameObject over = b.Ui("Result", canvas);
            // Two result texts, the second taller (160) for a longer message.
            var gameOver = b.Add<GameOver>(over, ("finalMessage1", b.Text("FinalMessage1", over, "", 0, 200, 800)),
                ("finalMessage2", b.Text("FinalMessage2", over, "", 0, 0, 800, 160)));
            b.Button("RestartButton", over, 0, -400, manager, "OnReStartButton");

            GameObject manual = b.Manual(canvas, "꽃과 잎을 골라 빻아 손톱을 물들여요", manager, "HideManual");

            // Panels are passed by role; gameOver is the result screen's component.
            b.Add<BongseonhwaGameManager>(manager.gameObject, ("introPanel", intro), ("manualPanel", manual), ("gamePlay", gamePlay), ("gameOver", gameOver));
        }
    }
}
