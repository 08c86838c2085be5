// The Kongbokgi scene: intro, the play panel (time, score, mission, stir count, alert, the two jokers, the three
// spatula visuals, bean / barley / spatula buttons, the pot with its visuals and the plate as serving area), result,
// and the four-page manual carousel.
using System.Linq;
using Kongbokgi;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class KongbokgiScene
    {
        // A visual root with one child per cooking level (under, well, burned).
        static GameObject Levels(SceneBuilder b, string name, GameObject parent, float x, float y, bool active = true)
        {
            // The active flag applies to the root only; the three Level children are all created
            // at the root's centre.
            GameObject root = b.Ui(name, parent, x, y, 300, 200, active);
            for (int i = 0; i < 3; i++) b.Image("Level" + i, root, 0, 0, 300, 200);
            return root;
        }

        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<KongbokgiGameManager>(new GameObject("KongbokgiGameManager"));

            GameObject intro = b.Intro(canvas, "콩 볶기", manager, "OnStartButton", "ShowManual");

            GameObject play = b.Ui("Play", canvas);
            var gamePlay = b.Add<GamePlay>(play);
            var timeSlider = b.Ui("TimeSlider", play, 0, 500, 1000, 30).AddComponent<Slider>();
            GameObject scoreBox = b.Ui("ScoreBox", play, 700, 420, 300, 120);
            b.Animator(scoreBox, ("Idle", 1f), ("AddScore", 0.5f));
            var missionText = b.Text("MissionText", b.Ui("MissionRow", play, -700, 420, 400, 80), "", 0, 0, 400, 80);
            var stirText = b.Text("StirCountText", b.Ui("StirRow", play, -200, 300, 300, 80), "", 0, 0, 300, 80);
            GameObject alert = b.Image("AlertBox", play, 0, 100, 900, 250, false).gameObject;
            b.Text("AlertText", alert, "", 0, 40, 800, 80);
            // The close button calls SetActive(false) on the alert box itself, with no script in
            // between.
            b.Button("AlertCloseButton", alert, 0, -60, alert, "SetActive", false);
            GameObject hyojason = b.Button("Hyojason", play, 800, 100, gamePlay, "OnClickExtraItemHyojason").gameObject;
            GameObject sutgarak = b.Button("Sutgarak", play, 800, -50, gamePlay, "OnClickExtraItemSutgarak").gameObject;
            // Both jokers are built and wired, then hidden.
            hyojason.SetActive(false);
            sutgarak.SetActive(false);
            // The three spatula images are stacked on one spot. Their order (default, Hyojason,
            // Sutgarak) is the order passed as spatulaVisualObjects.
            GameObject[] spatulas = { b.Image("SpatulaDefault", play, -800, -300, 150, 150).gameObject,
                b.Image("SpatulaHyojason", play, -800, -300, 150, 150).gameObject, b.Image("SpatulaSutgarak", play, -800, -300, 150, 150).gameObject };

            // The pot: clicked it stirs, dragged onto the plate it serves.
            GameObject pot = b.Image("Pot", play, -250, -150, 400, 300).gameObject;
            b.Add<CanvasGroup>(pot);
            var potAnimator = b.Animator(pot, ("Default", 1f), ("Shake", 0.3f));
            GameObject potVisual = Levels(b, "PotVisual", pot, 0, 0);
            // Bean, barley and steam visuals start hidden; only the plain pot visual is shown.
            GameObject bean = Levels(b, "BeanVisual", pot, 0, 20, false), barley = Levels(b, "BarleyVisual", pot, 0, -20, false);
            GameObject steam = Levels(b, "SteamVisual", pot, 0, 150, false);
            GameObject spatulaInPot = b.Image("SpatulaInPot", pot, 100, 100, 80, 200, false).gameObject;
            // The drag handler exists before the click is wired to it. Its drop area is passed
            // later, at the plate step, because the plate is built after the pot.
            var drag = b.Add<KongbokgiPotDragHandler>(pot);
            b.On(b.Add<Button>(pot).onClick, drag, "OnClickPot");

            GameObject plate = b.Image("Plate", play, 450, -150, 400, 300).gameObject;
            var plateAnimator = b.Animator(plate, ("Idle", 1f), ("Clear", 0.3f));
            var dropScore = b.Text("DropScoreText", plate, "", 0, 150, 200, 60);
            // The cooked visuals live under the plate, at x = -80 and 80, not in the pot.
            var controller = b.Add<KongbokgiPotController>(pot, ("beanVisual", bean), ("barleyVisual", barley), ("potVisual", potVisual),
                ("steamVisual", steam), ("beanVisualCooked", Levels(b, "BeanCooked", plate, -80, 0, false).transform),
                ("barleyVisualCooked", Levels(b, "BarleyCooked", plate, 80, 0, false).transform), ("dropAddedScoreText", dropScore),
                ("potSlider", b.Ui("PotSlider", play, -250, 50, 400, 30).AddComponent<Slider>()),
                ("potSliderTextTestSpeed", b.Text("SpeedText", play, "", -250, 90, 200, 40)), ("spatulaInPotVisual", spatulaInPot),
                ("potAnimator", potAnimator), ("potDropAreaAnimator", plateAnimator));
            // Passes the drop area now that the plate exists.
            b.Add<KongbokgiPotDragHandler>(pot, ("servingDropArea", (RectTransform)plate.transform));
            b.Button("BeanButton", play, -800, 200, controller, "OnClickSelectBean");
            b.Button("BarleyButton", play, -800, 50, controller, "OnClickSelectBarley");
            b.Button("SpatulaButton", play, -800, -100, controller, "OnClickSpatula");
            b.Button("RestartButton", play, 850, 300, gamePlay, "OnClickRestart");
            b.Button("PlayManualButton", play, 850, 200, gamePlay, "OnClickShowManual");
            b.Add<GamePlay>(play, ("timeSlider", timeSlider), ("timeText", b.Text("TimeText", play, "", 0, 450, 400)),
                ("scoreText", b.Text("ScoreText", scoreBox, "", 0, 20, 300, 60)), ("addScoreText", b.Text("AddScoreText", scoreBox, "", 0, -40, 300, 40)),
                ("extraItemHyojason", hyojason), ("extraItemSutgarak", sutgarak),
                ("scoreFontMaterials", new[] { new Material(), new Material() }), ("spatulaVisualObjects", spatulas),
                ("scoreAnimator", scoreBox.GetComponent<Animator>()), ("missionText", missionText), ("stirCountText", stirText),
                ("alertBox", alert), ("potController", controller), ("potDragHandler", drag));

            GameObject over = b.Ui("Result", canvas);
            var gameOver = b.Add<KongbokgiGame.GameOver>(over, ("finalScoreText", b.Text("FinalScoreText", over, "", 0, 100, 700, 120)),
                ("signSuccess", b.Image("SignSuccess", over, 0, 300, 400, 150).gameObject), ("signFail", b.Image("SignFail", over, 0, 300, 400, 150).gameObject));
            b.Button("ResultRestartButton", over, 0, -300, manager, "OnReStartButton");

            // Built here rather than with b.Manual because it holds a four-page carousel with its
            // own Prev and Next.
            GameObject manual = b.Ui("Manual", canvas, active: false);
            GameObject viewport = b.Ui("Viewport", manual, 0, 0, 1200, 700);
            GameObject content = b.Ui("Content", viewport, 0, 0, 1200, 700);
            ((RectTransform)content.transform).pivot = new Vector2(0f, 0.5f);
            var pages = Enumerable.Range(1, 4).Select(i => b.Image("Page" + i, content, 0, 0, 1200, 700).rectTransform).ToArray();
            Button prev = b.Button("PrevButton", manual, -700, 0, null, null), next = b.Button("NextButton", manual, 700, 0, null, null);
            // Each arrow button carries a child named "inactive", 300 by 100.
            b.Image("inactive", prev.gameObject, 0, 0, 300, 100);
            b.Image("inactive", next.gameObject, 0, 0, 300, 100);
            b.Add<KongbokgiManualCarousel>(manual, ("viewport", (RectTransform)viewport.transform), ("content", (RectTransform)content.transform),
                ("manualPages", pages), ("buttonPrev", prev), ("buttonNext", next));
            b.Button("ManualCloseButton", manual, 0, -450, manager, "HideManual");

            b.Add<KongbokgiGameManager>(manager.gameObject, ("introPanel", intro), ("manualPanel", manual), ("gamePlay", gamePlay), ("gameOver", gameOver));
        }
    }
}
