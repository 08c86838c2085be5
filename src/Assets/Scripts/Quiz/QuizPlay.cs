using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Quiz
{
    public class QuizPlay : MonoBehaviour
    {
        public TextMeshProUGUI questionNo; // 문제 번호
        public TextMeshProUGUI questionText; // 문제 텍스트
        public UIButton[] answerItems; // 각 문제당 나오는 답지들
        public GameObject questionPanel; // 문제 패널
        public GameObject resultPanel; // 결과 패널
        public GameObject[] resultImage; // 결과 이미지
        public TextMeshProUGUI resultText; // 결과 텍스트
        public TextMeshProUGUI resultDescription; // 결과 설명 텍스트

        private QuizManager quizManager;
        List<QuestionData> questions;
        private int currentQuestionIndex = 0;

        void Start()
        {
        }

        public void QuizStart(List<QuestionData> questionList)
        {
            // Quizmanager GameObject FindObject
            if (quizManager == null)
            {
                quizManager = FindObjectOfType<QuizManager>();
            }

            questions = questionList;
            currentQuestionIndex = 0;
            for (int i = 0; i < answerItems.Length; i++)
            {
                // QuizStart can run many times, and clearing the listeners keeps one click from
                // calling CheckAnswer several times.
                answerItems[i].onClick.RemoveAllListeners();
                // A copy of i is captured; capturing the loop variable itself would leave every
                // lambda with the final value.
                int index = i;
                // The answer is read from the button text at click time, so it matches whatever
                // UpdateQuestionUI last wrote there.
                answerItems[i].onClick.AddListener(() => CheckAnswer(answerItems[index].GetComponentInChildren<TextMeshProUGUI>().text));
            }
            OnStart();
        }

        private void OnStart()
        {
            currentQuestionIndex = 0;
            // Always restarts from the first entry of the current list, in the same order.
            UpdateQuestionUI(questions[currentQuestionIndex]);
        }

        /// <summary>
        /// 정답 확인 함수
        /// </summary>
        private void CheckAnswer(string selectedAnswerText)
        {
            if (questions[currentQuestionIndex].CheckAnswer(selectedAnswerText))
            {
                ShowResult(true);
            }
            else
            {
                ShowResult(false);
            }
        }

        /// <summary>
        /// 문제 UI 업데이트 함수
        /// </summary>
        public void UpdateQuestionUI(QuestionData question)
        {
            // 결과 패널 비활성화
            resultPanel.SetActive(false);

            // 문제 패널 활성화
            questionPanel.SetActive(true);

            // TextMeshPro 문제 텍스트 변경
            questionText.text = question.QUESTION;
            if (quizManager.isTest)
            {
                // string 문제 + 답변
                questionText.text += "(" + question.ANSWER + ")";
            }

            // 버튼 텍스트 업데이트
            string[] answers = question.GetShuffledAnswers();
            // GetShuffledAnswers must return at least answerItems.Length entries.
            for (int i = 0; i < answerItems.Length; i++)
            {
                answerItems[i].GetComponentInChildren<TextMeshProUGUI>().text = answers[i];
            }

            // TextMeshPro 문제 번호 갱신
            questionNo.text = (currentQuestionIndex + 1).ToString();
        }

        /// <summary>
        /// 결과 패널 보이기/숨기기
        /// 맞으면 true, 틀리면 false
        /// </summary>
        public void ShowResult(bool result)
        {
            // 문제 패널 비활성화
            questionPanel.SetActive(false);

            // 결과 패널 활성화
            resultPanel.SetActive(true);

            // resultText is only written for a wrong answer, where it shows the correct answer.
            if (result)
            {
                quizManager.AddAnswer();
            }
            else
            {
                // 결과 텍스트 변경
                resultText.text = questions[currentQuestionIndex].ANSWER;
            }

            // 결과 이미지 변경
            resultImage[0].SetActive(result);
            // resultImage needs at least two entries: [0] marks a correct answer and [1] a wrong
            // one.
            resultImage[1].SetActive(!result);
        }

        /// <summary>
        /// 결과 패널 숨기기
        /// </summary>
        public void HideResult()
        {
            resultPanel.SetActive(false);
        }

        /// <summary>
        /// 다음 버튼을 누르면 다음 문제를 보여줌
        /// 다음 문제가 없으면 결과 화면으로 이동
        /// </summary>
        public void OnNextButton()
        {
            resultPanel.SetActive(false);
            currentQuestionIndex++;
            // With 10 questions, the tenth press of Next raises the index to 10 and goes to the
            // result instead.
            if (currentQuestionIndex < questions.Count)
            {
                UpdateQuestionUI(questions[currentQuestionIndex]);
            }
            else
            {
                HideResult();
                quizManager.SetState(QuizManager.GameState.Result);
            }
        }

        /// <summary>
        /// 이어 풀기 버튼을 누르면 처음부터 다시 시작
        /// </summary>

        public void OnRestartButton()
        {
            // The answer count is reset and the same question list is replayed from the start.
            quizManager.answerCount = 0;
            OnStart();
        }
        public void OnManualButton()
        {
            quizManager.manualPanel.SetActive(true);
        }

        public void OnHintButton()
        {
            Debug.Log("힌트버튼 클릭 - " + questions[currentQuestionIndex].URL);
            if (!string.IsNullOrEmpty(questions[currentQuestionIndex].URL))
            {
                // URL 수정: @와 \ 제거
                string cleanUrl = questions[currentQuestionIndex].URL;
                cleanUrl = cleanUrl.Replace("@", "").Replace("\\", "");
                // URL이 http:// 또는 https://로 시작하지 않으면 https:// 추가
                if (!cleanUrl.StartsWith("http://") && !cleanUrl.StartsWith("https://"))
                {
                    cleanUrl = "https://" + cleanUrl;
                }

                Debug.Log("힌트버튼 클릭 - " + cleanUrl);

                Application.OpenURL(cleanUrl);
            }
            
        }
    }
}
