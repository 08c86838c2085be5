/*
 * Shows the quiz's final score at 10 points per correct answer, and returns to the intro state
 * through QuizManager when closed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Quiz
{
    public class ResultManager : MonoBehaviour
    {
        public TextMeshProUGUI scoreText;
        public TextMeshProUGUI correctCountText;

        private QuizManager quizManager;
        void Start()
        {
        }

        void Update()
        {

        }

        public void SetShow(int correctCount)
        {
            if (quizManager == null)
            {
                // Found once and cached; OnCloseButton relies on SetShow having run before it.
                quizManager = FindObjectOfType<QuizManager>();
            }

            // For example, 7 correct answers give a score of 70.
            int score = correctCount * 10;
            scoreText.text = score.ToString();
            correctCountText.text = "총 " + correctCount.ToString() + "문제를\n맞혔어요!";
        }

        public void OnCloseButton()
        {
            quizManager.SetState(QuizManager.GameState.Intro);
        }
        
    }
}
