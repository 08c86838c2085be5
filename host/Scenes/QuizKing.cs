// The QuizKing scene: intro, the play panel (question number and text, timer, four answer buttons, the two NPC
// contestants and the player, each with buzzer, answer badge, clear sign, effects and score), result and manual.
using QuizKing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class QuizKingScene
    {
        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<QuizKingGameManager>(new GameObject("QuizKingGameManager"));

            GameObject intro = b.Intro(canvas, "퀴즈왕 선발대회", manager, "OnStartButton", "ShowManual");

            GameObject play = b.Ui("Play", canvas);
            var number = b.Text("QuestionNo", play, "", -800, 450, 100);
            var question = b.Text("QuestionText", play, "", 0, 450, 1400, 120);
            var timer = b.Text("TimerText", play, "", 800, 450, 300);
            var labels = new TextMeshProUGUI[4];
            for (int i = 0; i < 4; i++)
                labels[i] = b.Text("Label", b.Button("Answer" + (i + 1), play, -600 + 400 * i, -400, manager, "OnAnswerButton", i).gameObject, "", 0, 0, 280, 80);
            // The off sprite comes first and the on sprite second; all three contestants share
            // this one array.
            Sprite[] buzzer = { b.Sprite("buzzer_off"), b.Sprite("buzzer_on") };
            // The contestants are at x = -500, 0 and 500, and the result view below uses the same
            // three x values.
            var npc1 = Contestant(b, play, "Npc1", -500, buzzer);
            var npc2 = Contestant(b, play, "Npc2", 0, buzzer);
            var player = Contestant(b, play, "Player", 500, buzzer);
            var controller = b.Add<QuizKingPlayCharactersController>(play,
                ("npc1Character", npc1), ("npc2Character", npc2), ("playerCharacter", player));

            GameObject over = b.Ui("Result", canvas);
            var gameOver = b.Add<QuizKingGameOver>(over, ("resultMessageText", b.Text("ResultMessage", over, "", 0, 350, 1200, 120)),
                ("npc1Character", Ranked(b, over, "Npc1Rank", -500)), ("npc2Character", Ranked(b, over, "Npc2Rank", 0)),
                ("playerCharacter", Ranked(b, over, "PlayerRank", 500)));
            b.Button("RestartButton", over, 0, -400, gameOver, "OnReStartButton");

            GameObject manual = b.Manual(canvas, "제한 시간 안에 답을 골라 두 동물보다 많이 맞혀 보세요", manager, "HideManual");

            // playPanel is given the play GameObject itself, while the controller carries the
            // characters.
            b.Add<QuizKingGameManager>(manager.gameObject, ("introPanel", intro), ("manualPanel", manual), ("playPanel", play),
                ("gameOver", gameOver), ("charactersController", controller), ("questionNo", number), ("questionText", question),
                ("answerTexts", labels), ("timerText", timer));
        }

        // A contestant: character art, buzzer, the answer badge (its own holder), clear sign, three effects, score.
        static QuizKingPlayCharacter Contestant(SceneBuilder b, GameObject parent, string name, float x, Sprite[] buzzer)
        {
            GameObject root = b.Image(name, parent, x, 0, 300, 400).gameObject;
            // The badge is a child of the contestant, so the answer number text moves with it.
            GameObject badge = b.Image("Badge", root, 0, 250, 80, 80).gameObject;
            // The effect images go in the order Default, Wrong, Correct.
            return b.Add<QuizKingPlayCharacter>(root,
                ("buzzerImage", b.Image("Buzzer", root, 0, -150, 120, 60)), ("buzzerSprites", buzzer),
                ("selectedAnswerNumberText", b.Text("Number", badge, "", 0, 0, 80, 80)),
                ("cumulativeScoreText", b.Text("Score", root, "0점", 0, -230, 200, 60)),
                ("clearSignObject", b.Image("ClearSign", root, 0, 180, 120, 60).gameObject),
                ("characterEffectImages", new[] { b.Image("Effect_Default", root, 0, 0, 200, 200), b.Image("Effect_Wrong", root, 0, 0, 200, 200), b.Image("Effect_Correct", root, 0, 0, 200, 200) }));
        }

        // A ranked character on the result: its art, the 3rd-place art as first child, and the rank text.
        static GameObject Ranked(SceneBuilder b, GameObject parent, string name, float x)
        {
            GameObject root = b.Image(name, parent, x, 0, 300, 400).gameObject;
            b.Image("ThirdPlace", root, 0, 0, 300, 400);
            b.Text("Rank", root, "", 0, -250, 200, 60);
            return root;
        }
    }
}
