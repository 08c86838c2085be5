// The SpotTheDifference scene: intro, play panel (timer slider and text, found count, energy icons, the picture
// container with its success and wrong mark templates), one stage whose picture prefab has five hot spots, result, manual.
using System.Collections.Generic;
using SpotTheDifference;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class SpotTheDifferenceScene
    {
        /// <summary>
        /// The manager is created first so the intro and result buttons can target it, and its
        /// fields are set last, once the play and result components exist.
        /// </summary>
        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<GameManager>(new GameObject("GameManager"));

            GameObject intro = b.Intro(canvas, "다른 그림 찾기", manager, "OnStartButton", "ShowManual");

            // The picture: the original on the left, the changed copy with its hot spots on the right.
            GameObject picture = b.Prefab("Picture_Hanok", 1800, 800);
            // The prefab root gets a plain Image as the backdrop behind both halves.
            b.Add<Image>(picture);
            b.Image("Picture_Main", picture, -460, 0, 860, 760);
            // The halves sit at x = -460 and 460 and are 860 wide each. Their inner edges at -30
            // and 30 leave a gap of 60, and their outer edges at -890 and 890 fit within the
            // 1800-wide prefab.
            GameObject sub = b.Image("Picture_Sub", picture, 460, 0, 860, 760).gameObject;
            Vector2[] spots = { new Vector2(-300, 250), new Vector2(250, 200), new Vector2(-200, -250), new Vector2(300, -200), new Vector2(100, 50) };
            for (int i = 0; i < spots.Length; i++)
            {
                b.Image("Spot" + (i + 1), sub, spots[i].x, spots[i].y, 120, 120);
                // GetChild(i) relies on the spots being the sub picture's only children, made in
                // this order, so child i is the spot just built. Each one then becomes a button.
                b.Add<Button>(sub.transform.GetChild(i).gameObject);
            }
            // PictureBox is added only after its five spots exist.
            var pictureBox = b.Add<PictureBox>(picture);

            GameObject play = b.Ui("GamePlay", canvas);
            var slider = b.Ui("TimerSlider", play, 0, 500, 1200, 30).AddComponent<Slider>();
            // The timer bar starts full.
            slider.value = 1f;
            var timerText = b.Text("TimerText", play, "", 700, 500);
            GameObject scoreBox = b.Ui("ScoreBox", play, -700, 500, 200, 60);
            b.Animator(scoreBox, ("Idle", 1f), ("Shake", 0.3f));
            var scoreText = b.Text("ScoreText", scoreBox, "", 0, 0, 200, 60);
            GameObject energy = b.Ui("Energy", play, -800, 420, 300, 60);
            b.Animator(energy, ("Idle", 1f), ("EnergyUpdate", 0.3f));
            for (int i = 0; i < 3; i++)
                b.Image("Active", b.Ui("Energy" + (i + 1), energy, -80 + 80 * i, 0, 60, 60), 0, 0, 60, 60);
            GameObject container = b.Ui("PictureContainer", play, 0, -60, 1800, 800);
            b.Add<CanvasGroup>(container);
            // With raycastTarget off, the mark templates do not catch clicks meant for the spots
            // beneath them.
            b.Image("dummyIconSuccess", container, 0, 0, 120, 120, false).raycastTarget = false;
            Image wrong = b.Image("dummyIconWrong", container, 0, 0, 100, 100, false);
            wrong.raycastTarget = false;
            // The wrong mark gets a CanvasGroup of its own, apart from the container's.
            b.Add<CanvasGroup>(wrong.gameObject);
            // There is a single stage holding a single picture prefab, and pictureContainer is the
            // parent of the mark templates.
            var gamePlay = b.Add<GamePlay>(play,
                ("stageInstanceList", new List<GamePlay.StageInstance> { new GamePlay.StageInstance { prefabList = new List<PictureBox> { pictureBox } } }),
                ("pictureContainer", container.transform), ("energyIcons", energy.transform),
                ("gameTimerSlider", slider), ("gameTimerText", timerText), ("currentScoreText", scoreText));

            GameObject over = b.Ui("GameOver", canvas);
            var gameOver = b.Add<GameOver>(over,
                ("successEffectObject", b.Text("SuccessEffect", over, "성공! 다른 곳을 모두 찾았어요", 0, 100, 900).gameObject),
                ("failEffectObject", b.Text("FailEffect", over, "실패! 다시 도전해 보세요", 0, 100, 900).gameObject));
            // Restart and Again call two different manager handlers.
            b.Button("RestartButton", over, -200, -300, manager, "OnReStartButton");
            b.Button("AgainButton", over, 200, -300, manager, "OnStartButton");

            GameObject manual = b.Manual(canvas, "두 그림에서 다른 곳을 찾아 눌러요. 틀리면 에너지가 줄어요", manager, "HideManual");

            b.Add<GameManager>(manager.gameObject, ("introPanel", intro), ("manualPanel", manual), ("gamePlay", gamePlay), ("gameOver", gameOver));
        }
    }
}
