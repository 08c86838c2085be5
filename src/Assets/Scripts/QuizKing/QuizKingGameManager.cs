/*
 * Runs a quiz round. Start loads the question array from JSON under StreamingAssets and shows the
 * intro, and entering Play picks up to questionCount questions at random and runs PlayRound as a
 * coroutine. PlayRound shows each question with shuffled answers and tells the characters
 * controller. It then counts down questionTime, during which isAnswering lets OnAnswerButton pass
 * player choices on, and waits resultDelay before the next question. After the last question the
 * Result state takes rank labels and the player's score from the controller.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

namespace QuizKing
{
    /// <summary>
    /// 퀴즈왕 선발대회 진행: 인트로 → 10문제 (NPC 두 명과 대결) → 결과.
    /// 문제는 StreamingAssets/QuizKing/QuizData.json (Quiz와 같은 배열 형식)에서 불러옵니다.
    /// </summary>
    public class QuizKingGameManager : MonoBehaviour
    {
        public static QuizKingGameManager instance;

        public GameObject introPanel;
        public GameObject manualPanel;
        public GameObject playPanel;
        public QuizKingGameOver gameOver;
        public QuizKingPlayCharactersController charactersController;
        public TextMeshProUGUI questionNo; // 문제 번호
        public TextMeshProUGUI questionText; // 문제 텍스트
        public TextMeshProUGUI[] answerTexts; // 답지 4개
        public TextMeshProUGUI timerText; // 제한 시간
        [Tooltip("문제당 제한 시간(초). NPC 답변 지연 최대값보다 길어야 합니다.")]
        public float questionTime = 10f;
        [Tooltip("제한 시간 종료 후 정답/오답 이펙트를 보여주는 시간(초)")]
        public float resultDelay = 1.5f;

        public enum GameState
        {
            Intro,
            Play,
            Result
        }
        /// <summary>
        /// Empty until loading finishes; an empty array makes PlayRound go straight to Result.
        /// </summary>
        private QuizKingQuestionData[] questions = new QuizKingQuestionData[0];
        private int questionCount = 10;
        private int answerCount = 0;
        /// <summary>
        /// Position of the correct answer among the shuffled choices, or −1 when ANSWER is not
        /// among them.
        /// </summary>
        private int correctChoiceIndex;
        private bool isAnswering;

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            // On platforms other than WebGL the coroutine reaches no yield before reading the
            // file, so questions are filled before StartCoroutine returns.
            StartCoroutine(LoadQuestionsFromJson());
            manualPanel.SetActive(false);
            SetState(GameState.Intro);
        }

        IEnumerator LoadQuestionsFromJson()
        {
            string filePath = Application.streamingAssetsPath + "/QuizKing/QuizData.json";
            string jsonContent = "";
            // On WebGL streamingAssetsPath is a URL, so the file is fetched with a web request
            // instead of being read from disk.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                using UnityWebRequest request = UnityWebRequest.Get(filePath);
                yield return request.SendWebRequest();
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogWarning("JSON 파일 로드 실패: " + request.error);
                    yield break;
                }
                jsonContent = request.downloadHandler.text;
            }
            else if (File.Exists(filePath))
            {
                jsonContent = File.ReadAllText(filePath);
            }
            else
            {
                Debug.LogWarning("JSON 파일을 찾을 수 없습니다: " + filePath);
                yield break;
            }
            // JsonUtility cannot parse a bare top-level array, so the file's array is wrapped as
            // the questions field of an object: [ {...} ] becomes { "questions": [ {...} ] }.
            QuizKingQuestionDataWrapper wrapper = JsonUtility.FromJson<QuizKingQuestionDataWrapper>("{ \"questions\": " + jsonContent + " }");
            questions = wrapper.questions;
            Debug.Log("문제 개수: " + questions.Length);
        }

        public void SetState(GameState newState)
        {
            introPanel.SetActive(false);
            playPanel.SetActive(false);
            gameOver.gameObject.SetActive(false);
            switch (newState)
            {
                case GameState.Intro:
                    introPanel.SetActive(true);
                    break;
                case GameState.Play:
                    answerCount = 0;
                    playPanel.SetActive(true);
                    // Each question gets a random sort key, so this is a shuffle; with 25
                    // questions Take gives 10 distinct ones, and with 6 it gives all 6.
                    StartCoroutine(PlayRound(questions.OrderBy(x => UnityEngine.Random.value).Take(questionCount).ToArray()));
                    break;
                case GameState.Result:
                    gameOver.gameObject.SetActive(true);
                    charactersController.GetRankLabels(out string npc1Rank, out string npc2Rank, out string playerRank);
                    gameOver.ShowResult(npc1Rank, npc2Rank, playerRank, charactersController.PlayerScore);
                    break;
            }
        }

        // 문제마다: 문제와 섞인 답지 표시 → NPC 답변 시작 → 제한 시간 → 정답 공개 → 다음 문제
        private IEnumerator PlayRound(QuizKingQuestionData[] picked)
        {
            charactersController.BeginRound(picked.Length);
            for (int i = 0; i < picked.Length; i++)
            {
                string[] answers = picked[i].GetShuffledAnswers();
                // A null ANSWER is searched for as an empty string.
                correctChoiceIndex = Array.IndexOf(answers, picked[i].ANSWER ?? "");
                questionNo.text = (i + 1).ToString();
                questionText.text = picked[i].QUESTION;
                for (int a = 0; a < answerTexts.Length; a++)
                {
                    answerTexts[a].text = answers[a];
                }
                charactersController.OnQuestionStarted(i, correctChoiceIndex);
                isAnswering = true;
                // Shown as the seconds left, rounded up: 9.3 seconds shows 10, so with a
                // questionTime of 10 the display starts at 10 and never shows 0 inside the loop.
                for (float remaining = questionTime; remaining > 0f; remaining -= Time.deltaTime)
                {
                    timerText.text = string.Format("제한 시간 {0}초", Mathf.CeilToInt(remaining));
                    yield return null;
                }
                timerText.text = "제한 시간 0초";
                // Answering closes before the controller hears that time is up, so later clicks
                // are ignored.
                isAnswering = false;
                charactersController.OnQuestionTimeExpired();
                // The delay also runs after the last question, before Result.
                yield return new WaitForSeconds(resultDelay);
            }
            SetState(GameState.Result);
        }

        public void OnAnswerButton(int choiceIndex)
        {
            // Repeat clicks on one question are all passed on.
            if (!isAnswering) return;
            charactersController.OnPlayerAnswered(choiceIndex, choiceIndex == correctChoiceIndex);
        }

        public void RegisterCorrectAnswer()
        {
            answerCount++;
            Debug.Log("answerCount : " + answerCount);
        }

        public void OnStartButton()
        {
            SetState(GameState.Play);
        }

        public void OnReStartButton()
        {
            SetState(GameState.Intro);
        }

        public void ShowManual()
        {
            manualPanel.SetActive(true);
        }

        public void HideManual()
        {
            manualPanel.SetActive(false);
        }
    }
}
