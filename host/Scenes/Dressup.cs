// The Dressup scene: intro, the play panel (season menu of four entries with their confirm buttons, season icons, the
// doll with one layer slot per category, the palette of every catalog item, alert box, Done and Reset), result and the
// two-page manual carousel.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dressup;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class DressupScene
    {
        // The category and subcategory an item id belongs to (a hair, b hats, c fans, d-1..4 ring / glasses / earrings /
        // blush, e scarves, f props, g tops, h skirts).
        static (DressupCategory, DressupSubCategory) Kind(string id)
        {
            // Only the first character matters, except for d. Anything that is not a to g, such as
            // h, falls to Bottom.
            switch (id[0])
            {
                case 'a': return (DressupCategory.Hair, DressupSubCategory.Default);
                case 'b': return (DressupCategory.HairAccessory, DressupSubCategory.Default);
                case 'c': return (DressupCategory.Accessory, DressupSubCategory.Fan);
                case 'd':
                    // The third character picks the category: d-3 gives index '3' - '1' = 2, which
                    // is Earrings. An id shorter than three characters, or a digit outside 1..4,
                    // throws.
                    DressupCategory[] d = { DressupCategory.Ring, DressupCategory.Glass, DressupCategory.Earrings, DressupCategory.Makeup };
                    return (d[id[2] - '1'], DressupSubCategory.Default);
                case 'e': return (DressupCategory.Scarf, DressupSubCategory.Default);
                case 'f': return (DressupCategory.Accessory, DressupSubCategory.Other);
                case 'g': return (DressupCategory.Top, DressupSubCategory.Default);
                default: return (DressupCategory.Bottom, DressupSubCategory.Default);
            }
        }

        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<DressupGameManager>(new GameObject("DressupGameManager"));
            // The index of each season becomes (DressupSeason)i in the menu, and its lower-case
            // name picks a result background.
            string[] seasons = { "Spring", "Summer", "Autumn", "Winter" };

            GameObject intro = b.Intro(canvas, "한복 입히기", manager, "OnStartButton", "ShowManual");

            GameObject play = b.Ui("Play", canvas);
            var gamePlay = b.Add<DressupGamePlay>(play);
            // Four 80x80 icons at x -860, -770, -680 and -590, y 480.
            var icons = seasons.Select((s, i) => b.Image(s + "Icon", play, -860 + 90 * i, 480, 80, 80, false).gameObject).ToArray();

            GameObject doll = b.Image("Doll", play, -400, -40, 500, 900).gameObject;
            // One slot per category value, named after it (for example HairSlot), all stacked at
            // the doll's centre.
            foreach (DressupCategory category in System.Enum.GetValues(typeof(DressupCategory)))
                b.Add<DressupLayerSlot>(b.Ui(category + "Slot", doll, 0, 0, 400, 400), ("category", category));
            var dropZone = b.Add<DressupDollDropZone>(doll);

            GameObject palette = b.Image("Palette", play, 500, -40, 700, 900).gameObject;
            // The catalog maps display names to item ids, and several names can share one id.
            var catalog = (Dictionary<string, string>)typeof(DressupItemCatalog).GetField("NameToItemId", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var ids = new HashSet<string>();
            // n counts only items actually placed, so skipped names leave no gap in the grid.
            int n = 0;
            foreach (var (name, id) in catalog.Select(kv => (kv.Key, kv.Value)))
            {
                if (!ids.Add(id)) continue; // another name of an item already in the palette
                // Six per row, 110 apart: the eighth item (n = 7) sits at x -165, y 275.
                GameObject item = b.Image(name, palette, -275 + 110 * (n % 6), 385 - 110 * (n / 6), 100, 100).gameObject;
                // A hidden 300x300 Worn picture, larger than the 100x100 tile.
                b.Image("Worn", item, 0, 0, 300, 300).enabled = false;
                var (category, sub) = Kind(id);
                b.Add<DressupDraggableItem>(item, ("category", category), ("subCategory", sub), ("itemId", id));
                n++;
            }

            GameObject menu = b.Ui("SeasonMenu", play);
            for (int i = 0; i < 4; i++)
            {
                // Entries at x -450, -150, 150 and 450; each is a button with a selected child
                // that holds its confirm button.
                GameObject entry = b.Image(seasons[i], menu, -450 + 300 * i, 0, 250, 250).gameObject;
                b.Add<Button>(entry);
                GameObject selected = b.Ui("selected", entry, 0, -200, 250, 100);
                // The confirm button is built without a target.
                b.Button(seasons[i] + "Confirm", selected, 0, 0, null, null);
                b.Add<DressupSeasonMenuEntry>(entry, ("season", (DressupSeason)i), ("play", gamePlay));
            }

            GameObject alert = b.Image("AlertBox", play, 0, 300, 900, 200, false).gameObject;
            b.Text("AlertText", alert, "", 0, 20, 800, 80);
            // The close button calls SetActive(false) on the alert box itself.
            b.Button("AlertCloseButton", alert, 0, -60, alert, "SetActive", false);
            b.Button("DoneButton", play, 800, -480, gamePlay, "RequestShowResult");
            b.Button("ResetButton", play, 450, -480, gamePlay, "ResetWearingItems");
            b.Add<DressupGamePlay>(play, ("selectedSeasonIcons", icons), ("selectedSeasonMenuPanel", menu),
                ("dollDropZone", dropZone), ("paletteRoot", palette.transform), ("alertAndHintGuideBox", alert));

            GameObject over = b.Ui("Result", canvas);
            var background = b.Image("ResultBackground", over);
            GameObject cloneParent = b.Ui("ResultDoll", over, 0, 0, 500, 900);
            GameObject message = b.Image("MessageBox", over, 500, 300, 600, 200).gameObject;
            var gameOver = b.Add<DressupGameOver>(over,
                ("resultBackgrounds", seasons.Select(s => b.Sprite("result_" + s.ToLower())).ToArray()), ("resultBackgroundImage", background),
                ("resultDollCloneParent", cloneParent.transform), ("resultMessageText", b.Text("ResultMessage", message, "", 0, 0, 560, 160)));
            b.Button("RestartButton", over, 700, -450, manager, "OnReStartButton");

            // The manual starts inactive.
            GameObject manual = b.Ui("Manual", canvas, active: false);
            GameObject viewport = b.Ui("Viewport", manual, 0, 0, 1200, 700);
            GameObject content = b.Ui("Content", viewport, 0, 0, 1200, 700);
            ((RectTransform)content.transform).pivot = new Vector2(0f, 0.5f);
            // Both pages are created in the same place and at the same size; the carousel gets
            // them in order.
            var pages = new[] { b.Image("Page1", content, 0, 0, 1200, 700).rectTransform, b.Image("Page2", content, 0, 0, 1200, 700).rectTransform };
            pages[0].GetComponent<Image>().sprite = b.Sprite("manual_1");
            pages[1].GetComponent<Image>().sprite = b.Sprite("manual_2");
            Button prev = b.Button("PrevButton", manual, -700, 0, null, null);
            // Each arrow button has an inactive child image.
            b.Image("inactive", prev.gameObject, 0, 0, 300, 100);
            Button next = b.Button("NextButton", manual, 700, 0, null, null);
            b.Image("inactive", next.gameObject, 0, 0, 300, 100);
            b.Add<DressupManualCarousel>(manual, ("viewport", (RectTransform)viewport.transform), ("content", (RectTransform)content.transform),
                ("manualPages", pages), ("buttonPrev", prev), ("buttonNext", next));
            b.Button("ManualCloseButton", manual, 0, -450, manager, "HideManual");

            // Panels are passed by role, with the result screen as gameOver.
            b.Add<DressupGameManager>(manager.gameObject, ("introPanel", intro), ("manualPanel", manual), ("gamePlay", gamePlay), ("gameOver", gameOver));
        }
    }
}
