/*
 * Drives the quiz screen through Intro, Quiz and Result states by switching panels on and off.
 * Start launches the JSON load and then enters Intro. On WebGL the file comes from a web request,
 * so the array is only replaced after that request completes. On other platforms the coroutine
 * reads the file before its first yield, so loading is done by the time Start returns. Entering
 * Quiz shuffles the loaded questions, hands up to ten to QuizPlay and resets the count that
 * AddAnswer raises, and entering Result passes that count to ResultManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Quiz
{
    public class QuizManager : MonoBehaviour
    {
        public Sprite[] bgSprites; // 배경 스프라이트 배열
        public QuestionData[] questions; // JSON에서 불러온 문제 데이터
        public GameObject introPanel;
        public GameObject manualPanel;
        public QuizPlay quizPlay; // 퀴즈 진행 패널
        public ResultManager resultPanel;
        public Image bgImage; // 배경 이미지
        public bool isTest; // 테스트 진행시에만 활성화, 배포시 비활성화
        public enum GameState
        {
            Intro,
            Quiz,
            Result
        }
        private GameState currentState;
        /// <summary>
        /// Upper bound on questions per round; fewer are used if the loaded array is shorter.
        /// </summary>
        int questionCount = 10;
        /// <summary>
        /// Correct answers in the current round: reset when the Quiz state begins and reported when
        /// Result is shown.
        /// </summary>
        internal int answerCount = 0;

        private void Start()
        {
            StartCoroutine(LoadQuestionsFromJson());
            manualPanel.SetActive(false);
            SetState(GameState.Intro);
        }

        IEnumerator LoadQuestionsFromJson()
        {
            // On WebGL streamingAssetsPath is a URL rather than a folder, which is why that
            // platform takes the web request branch below.
            string filePath = Application.streamingAssetsPath + "/Quiz/QuizData.json";
            string jsonContent = "";
            Debug.Log("file url : " + filePath);
            // WebGL 플랫폼에 대한 처리 추가
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                // WebGL에서는 네트워크 요청으로 파일을 로드해야 함
                using UnityWebRequest request = UnityWebRequest.Get(filePath);
                yield return request.SendWebRequest();
                
                if (request.result == UnityWebRequest.Result.Success)
                {
                    jsonContent = request.downloadHandler.text;
                }
                else
                {
                    Debug.LogWarning("JSON 파일 로드 실패: " + request.error);
                    yield break; // 코루틴 종료
                }
            }
            // 다른 네이티브 플랫폼에서는 직접 파일 접근
            else if (File.Exists(filePath))
            {
                jsonContent = File.ReadAllText(filePath);
            }
            else
            {
                Debug.LogWarning("JSON 파일을 찾을 수 없습니다: " + filePath);
                yield break; // 코루틴 종료
            }
            Debug.Log("jsonText : " + jsonContent);
            // JSON 데이터를 래퍼 객체에 파싱
            QuestionDataWrapper wrapper = JsonUtility.FromJson<QuestionDataWrapper>("{ \"questions\": " + jsonContent + " }");
            questions = wrapper.questions;
            Debug.Log("문제 개수: " + questions.Length);
        }
        
        // Resources 폴더에서 로드 (대체 방식)
        IEnumerator LoadQuestionsFromResources()
        {
            TextAsset jsonFile = Resources.Load<TextAsset>("Quiz/QuizData");
            
            if (jsonFile == null)
            {
                Debug.LogWarning("Resources 폴더에서 Quiz/QuizData 파일을 찾을 수 없습니다.");
                yield break;
            }
            
            string fileContent = jsonFile.text;
            Debug.Log("Resources에서 읽은 파일 내용: " + fileContent);
            
            // 파일 내용에서 실제 JSON 배열 부분만 추출
            int startIndex = fileContent.IndexOf('[');
            int endIndex = fileContent.LastIndexOf(']');
            
            // Rejects text with no brackets, or with the last ']' before the first '['.
            if (startIndex == -1 || endIndex == -1 || endIndex <= startIndex)
            {
                Debug.LogWarning("유효한 JSON 배열을 찾을 수 없습니다.");
                yield break;
            }
            
            string jsonArrayContent = fileContent.Substring(startIndex, endIndex - startIndex + 1);
            Debug.Log("추출된 JSON 배열 내용: " + jsonArrayContent);
            
            // JSON 데이터를 래퍼 객체에 파싱
            QuestionDataWrapper wrapper = JsonUtility.FromJson<QuestionDataWrapper>("{ \"questions\": " + jsonArrayContent + " }");
            questions = wrapper.questions;
            Debug.Log("문제 개수: " + (questions != null ? questions.Length : 0));
            yield break;
        }

        public void SetState(GameState newState)
        {
            // All three state panels are hidden first, so only the one chosen below is visible
            // afterwards; the manual panel is not touched here.
            introPanel.SetActive(false);
            quizPlay.gameObject.SetActive(false);
            resultPanel.gameObject.SetActive(false);
            currentState = newState;
            switch (currentState)
            {
                case GameState.Intro:
                    introPanel.SetActive(true);
                    SetRandomBgImage();
                    break;
                case GameState.Quiz:
                    answerCount = 0;
                    // 무작위로 문제 가져오기
                    var pickedQuestions = questions.ToList();
                    // Sorting by a fresh random key per element gives a random order. GetRange
                    // then takes the first min(10, count) items: 25 loaded questions give 10, and
                    // 6 give all 6.
                    pickedQuestions = pickedQuestions.OrderBy(x => UnityEngine.Random.value).ToList();
                    quizPlay.gameObject.SetActive(true);
                    quizPlay.QuizStart(pickedQuestions.GetRange(0, Math.Min(questionCount, pickedQuestions.Count)));
                    break;
                case GameState.Result:
                    resultPanel.gameObject.SetActive(true);
                    resultPanel.SetShow(answerCount);
                    break;
            }
        }

        private void SetRandomBgImage()
        {
            // With an empty sprite array the background keeps its current sprite.
            if (bgSprites.Length > 0)
            {
                int randomIndex = UnityEngine.Random.Range(0, bgSprites.Length);
                bgImage.sprite = bgSprites[randomIndex];
                Debug.Log("배경 이미지 설정: " + bgSprites[randomIndex].name);
            }
            else
            {
                Debug.LogWarning("스프라이트가 없습니다!");
            }
        }

        public void OnStartButton()
        {
            SetState(GameState.Quiz);
        }

        /// <summary>
        /// Hides every state panel without changing currentState, so HideManual can tell which
        /// panel to bring back.
        /// </summary>
        public void ShowManual()
        {
            manualPanel.SetActive(true);
            introPanel.SetActive(false);
            quizPlay.gameObject.SetActive(false);
            resultPanel.gameObject.SetActive(false);
        }

        public void HideManual()
        {
            manualPanel.SetActive(false);
            // Only the Intro and Quiz panels are restored here.
            if (currentState == GameState.Intro)
            {
                introPanel.SetActive(true);
            }
            else if (currentState == GameState.Quiz)
            {
                quizPlay.gameObject.SetActive(true);
            }
        }


        /// <summary>
        /// Called once per correct answer; the total is shown only when SetState(Result) runs.
        /// </summary>
        public void AddAnswer()
        {
            answerCount++;
            Debug.Log("answerCount : " + answerCount);
        }
    }
} 
