using UnityEngine;
using NaengmyeonGame;

namespace Naengmyeon
{
    /// <summary>
    /// 냉면 게임 매니저
    /// 게임의 전반적인 상태 관리와 이벤트 처리를 담당합니다.
    /// </summary>
    public class NaengmyeonGameManager : MonoBehaviour
    {
        /// <summary>
        /// Only the first manager to run Awake becomes the shared instance. Later ones still run
        /// but are never assigned here.
        /// </summary>
        public static NaengmyeonGameManager instance;

        /// <summary>
        /// 게임 상태
        /// </summary>
        public enum GameState
        {
            Intro,  // 초기 화면
            Play,   // 게임 진행 중
            Result  // 결과 화면
        }

        [Header("Panels")]
        public GameObject introPanel;   // 시작 화면
        public GameObject manualPanel;  // 게임 설명 화면

        [Header("Views")]
        public GamePlay gamePlay;       // 게임 플레이 화면
        public GameOver gameOver;       // 게임 오버 화면

        [Header("Settings")]
        public int cookingDuration = 10;    // 요리 시간(초)
        public int cookShakeCount = 30;     // 면 흔들기 횟수

        public GameState currentState;      // 현재 게임 상태

        /// <summary>
        /// 초기화
        /// </summary>
        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            
            // 게임 설정 로드
            LoadSetting();
        }

        /// <summary>
        /// 게임 초기화
        /// </summary>
        void Start()
        {
            // Start runs after every Awake, so the settings are already loaded when the intro is
            // first shown.
            SetState(GameState.Intro);  // 인트로 화면으로 시작
        }

        /// <summary>
        /// 게임 상태 변경
        /// </summary>
        public void SetState(GameState newState)
        {
            // 모든 패널 비활성화
            if (introPanel != null)
                introPanel.SetActive(false);
            // The manual is also hidden on every state change, so it never stays open over the
            // next screen.
            if (manualPanel != null)
                manualPanel.SetActive(false);
            if (gamePlay != null)
                gamePlay.gameObject.SetActive(false);
            if (gameOver != null)
                gameOver.gameObject.SetActive(false);

            // The state is stored before the switch, so StartGame and ShowScoreBoard already see
            // the new state. Setting Play again calls StartGame again.
            currentState = newState;

            // 새로운 상태에 따른 패널 활성화
            switch (currentState)
            {
                case GameState.Intro:
                    if (introPanel != null)
                        introPanel.SetActive(true);
                    break;

                case GameState.Play:
                    if (gamePlay != null)
                    {
                        gamePlay.gameObject.SetActive(true);
                        gamePlay.StartGame();
                    }
                    break;

                case GameState.Result:
                    if (gameOver != null)
                    {
                        gameOver.gameObject.SetActive(true);
                        gameOver.ShowScoreBoard();
                    }
                    break;
            }
        }

        /// <summary>
        /// 시작 버튼 클릭 이벤트
        /// </summary>
        public void OnStartButton()
        {
            // 게임 화면으로 전환
            SetState(GameState.Play);
        }


        /// <summary>
        /// 게임 오버 이벤트
        /// </summary>
        public void OnClickGameOver()
        {
            SetState(GameState.Result);
        }

        /// <summary>
        /// 다시 시작 버튼 클릭 이벤트
        /// </summary>
        public void OnReStartButton()
        {
            SetState(GameState.Intro);
        }

        /// <summary>
        /// 게임 방법 표시
        /// </summary>
        public void ShowManual()
        {
            // The manual opens on top of the current screen without changing currentState.
            if (manualPanel != null)
                manualPanel.SetActive(true);
        }

        /// <summary>
        /// 게임 방법 숨기기
        /// </summary>
        public void HideManual()
        {
            if (manualPanel != null)
                manualPanel.SetActive(false);
        }

        /// <summary>
        /// 게임 설정 로드
        /// </summary>
        private void LoadSetting()
        {
            // Resources 폴더에서 설정 파일 로드
            TextAsset textAsset = Resources.Load<TextAsset>("Naengmyeon/setting");
            Debug.Log("textAsset: " + textAsset);
            // Without the file, inspector values are overwritten with the defaults too.
            if (textAsset == null)
            {
                // 설정 파일이 없으면 기본값 사용
                cookingDuration = 10;   // 기본 요리 시간 10초
                cookShakeCount = 30;    // 기본 흔들기 횟수 30번
                return;
            }

            // 설정 파일 파싱
            string[] lines = textAsset.text.Split('\n');
            // Lines are split on '\n' only. A trailing '\r' is removed later by Trim.
            foreach (string line in lines)
            {
                // 주석이나 빈 줄 건너뛰기
                if (line.Contains("#") || string.IsNullOrWhiteSpace(line))
                    continue;

                // '|' 또는 '=' 문자로 구분된 라인 파싱
                string[] parts = line.Split(new char[] { '|', '=' });
                if (parts.Length >= 2)
                {
                    // 키-값 쌍 추출
                    string key = parts[0].Trim().ToLower();
                    // A non-integer value makes int.Parse throw, and the lines after it are not
                    // read.
                    string value = parts[1].Trim().ToLower();

                    // 설정 항목별 처리
                    if (key.Equals("cooking_duration"))
                        cookingDuration = int.Parse(value);

                    // A repeated key overrides the earlier one.
                    if (key.Equals("cook_shake_count"))
                        cookShakeCount = int.Parse(value);
                }
            }

            // 유효성 검사 및 기본값 설정
            if (cookingDuration <= 0)
                cookingDuration = 10;

            if (cookShakeCount <= 0)
                cookShakeCount = 30;
        }
    }
}
