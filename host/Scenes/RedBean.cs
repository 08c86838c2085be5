// The RedBean scene: intro, the play panel with the steps that exist (choosing the 새알심, stirring the pot) and the
// alert, the result with the finished 팥죽, the manual.
using System.Linq;
using RedBean;
using RedBeanGame;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class RedBeanScene
    {
        /// <summary>
        /// Three 새알심 names; their order is shared by the buttons, their textures and the final
        /// result images.
        /// </summary>
        static readonly string[] Saealsims = { "동그란 새알심", "하트 새알심", "별 새알심" };

        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<RedBeanGameManager>(new GameObject("RedBeanGameManager"));

            GameObject intro = b.Intro(canvas, "팥죽 만들기", manager, "OnStartButton", "ShowManual");

            GameObject play = b.Ui("Play", canvas);
            var gamePlay = b.Add<GamePlay>(play);

            GameObject s3 = b.Ui("Step3", play);
            // One choice button per name.
            GameObject saealsims = b.Choices("Saealsims", s3, "Saealsim", Saealsims.Length, 250);
            foreach (Transform button in saealsims.transform)
            {
                // Texture and label are both picked by sibling index, so the buttons have to keep
                // the array's order.
                button.GetComponentInChildren<RawImage>().texture = new Texture2D(Saealsims[button.GetSiblingIndex()], 100, 100);
                button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = Saealsims[button.GetSiblingIndex()];
            }
            GameObject bowls = b.Ui("Bowls", s3, 0, -200, 1200, 300);
            // Three bowls at x = -400, 0 and 400, each holding a 100 x 100 RawImage child named
            // Saealsim.
            for (int i = 1; i <= 3; i++) b.Ui("Saealsim", b.Image("Bowl" + i, bowls, -400 + 400 * (i - 1), 0, 300, 200).gameObject, 0, 0, 100, 100).AddComponent<RawImage>();
            // selectedSaealsimParent is the container of choice buttons, and redBeanSoupBowl is
            // the row of bowls.
            var step3 = b.Add<GameStep_3>(s3, ("selectedSaealsimParent", saealsims.transform), ("redBeanSoupBowl", bowls.transform));
            b.Button("Step3NextButton", s3, 800, -450, step3, "OnClickNextStep");

            GameObject s4 = b.Ui("Step4", play);
            GameObject board = b.Ui("ShakeScoreBoard", s4, 600, 300, 400, 200);
            // Only the count text on the board gets an animator, with Idle and a short Shake
            // state; the target text does not.
            b.Animator(b.Text("Text_ShakeCount", board, "", 0, 50, 200).gameObject, ("Idle", 1f), ("Shake", 0.2f));
            b.Text("Text_TargetCount", board, "", 0, -50, 200);
            GameObject pot = b.Image("Pot", s4, 0, 0, 600, 500).gameObject;
            // The pot's animator has an Idle state and a 0.3-long shake state.
            var step4 = b.Add<GameStep_4>(s4, ("shakeCountText", b.Text("ShakeCountText", s4, "", 0, 400, 800, 120)),
                ("cookingPotAnimator", b.Animator(pot, ("Idle", 1f), ("shake", 0.3f))), ("shakeScoreBoard", board.transform));
            b.Button("ShakeButton", s4, 0, -400, step4, "OnClickShake");

            var (alert, alertText) = b.Alert(play);
            // Only step3 and step4 are handed to the play component, together with the alert.
            b.Add<GamePlay>(play, ("step3", step3), ("step4", step4), ("alertPanel", alert), ("alertText", alertText));

            GameObject over = b.Ui("Result", canvas);
            // One finished picture per 새알심, all stacked at the same spot, in the same order as
            // Saealsims.
            var gameOver = b.Add<GameOver>(over, ("finalObjects", Saealsims.Select(n => b.Image("팥죽 " + n, over, 0, 100, 600, 400).gameObject).ToList()));
            b.Text("FinalMessage", over, "맛있는 팥죽이 완성됐어요!", 0, -250, 800);
            b.Button("RestartButton", over, 0, -400, manager, "OnReStartButton");

            GameObject manual = b.Manual(canvas, "새알심을 골라 넣고 팥죽을 저어요", manager, "HideManual");

            // An AudioSource is added to the manager's own object, and the button clip is built by
            // name.
            b.Add<RedBeanGameManager>(manager.gameObject, ("introPanel", intro), ("manualPanel", manual), ("gamePlay", gamePlay), ("gameOver", gameOver),
                ("audioSource", manager.gameObject.AddComponent<AudioSource>()), ("buttonSound", new AudioClip("button")));
        }
    }
}
