#define UseSetting //세팅 사용 시
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Globalization;

namespace HomeComing
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager instance;

        public GameObject introPanel;
        public GamePlay playPanel;
        public ResultManager resultPanel;
        public GameObject manualPanel;

        public enum GameState
        {
            Intro,
            Play,
            Result
        }

        private GameState state;

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
#if UseSetting
            LoadSetting();
#endif
            if (manualPanel != null)
            {
                manualPanel.gameObject.SetActive(false);
            }
            setState(GameState.Intro);
        }

        public void setState(GameState _state)
        {
            state = _state;

            // 모든 패널 비활성화
            if (introPanel != null)
                introPanel.SetActive(false);
            if (playPanel != null && _state != GameState.Result)
                playPanel.gameObject.SetActive(false);
            if (resultPanel != null)
                resultPanel.gameObject.SetActive(false);

            switch (_state)
            {
                case GameState.Intro:
                    if (introPanel != null)
                        introPanel.SetActive(true);
                    break;

                case GameState.Play:
                    if (playPanel != null)
                    {
                        playPanel.gameObject.SetActive(true);
                        playPanel.StartGame();
                    }
                    break;
                case GameState.Result:
                    if (resultPanel != null)
                    {
                        resultPanel.gameObject.SetActive(true);
                        resultPanel.SetData(playPanel.GetCurrentDistance(), playPanel.GetIsGameCleared());
                    }
                    break;
            }
        }

        public void OnManualButton()
        {
            if (manualPanel != null)
            {
                manualPanel.gameObject.SetActive(true);
            }
        }

        // 게임 시작 버튼
        public void OnStartButton()
        {
            setState(GameState.Play);
        }

        // 재시작 버튼들
        public void OnResetButton()
        {
            setState(GameState.Intro);
        }

        /// <summary>
        /// 결과 버튼 (쓰러짐 또는 배경 스크롤 종료 시 호출)
        /// </summary>
        public void OnResultButton()
        {
            setState(GameState.Result);
        }

        void LoadSetting()
        {
            string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, "HomeComing/setting.txt");
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                StartCoroutine(LoadSettingWebGL(filePath));
            }
            else if (System.IO.File.Exists(filePath))
            {
                string[] lines = System.IO.File.ReadAllLines(filePath);
                ParseSettingData(lines);
            }
            else Debug.LogWarning("설정 파일을 찾을 수 없습니다. 기본값을 사용합니다: " + filePath);
        }

        IEnumerator LoadSettingWebGL(string filePath)
        {
            // UnityWebRequest로 텍스트 파일 다운로드
            using UnityWebRequest www = UnityWebRequest.Get(filePath);
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                string[] lines = www.downloadHandler.text.Split('\n');
                ParseSettingData(lines);
                Debug.Log("설정파일 적용 완료");
            }
            else
            {
                Debug.LogWarning("설정 파일 로드 실패. 기본값을 사용합니다: " + www.error);
            }

        } // LoadSettingWebGL 끝

        /// <summary>
        /// 설정 파일에서 파싱한 배열을 해석하는 함수
        /// </summary>
        /// <param name="lines">파일에서 한줄씩 읽어온 배열</param>
        void ParseSettingData(string[] lines)
        {
            // 파일에서 읽어올 변수들 초기화
            float backgroundSpeed = 0f;
            float balanceRecoveryRate = 0f;
            float fallAcceleration = 0f;

            foreach (string line in lines)
            {
                if (!string.IsNullOrEmpty(line) && !line.StartsWith("#"))
                {
                    string[] parts = line.Split(new[] { '|', '=' });
                    for (int i = 0; i < parts.Length; i++)
                    {
                        parts[i] = parts[i].Trim().ToLower(); // 양쪽 공백 제거, 해당 요소 소문자로 변환
                    }

                    // 배경 스크롤 속도
                    if (parts[0].Equals("background_speed"))
                    {
                        backgroundSpeed = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    }
                    else if (parts[0].Equals("balance_recovery_rate"))
                    {
                        balanceRecoveryRate = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    }
                    else if (parts[0].Equals("fall_acceleration"))
                    {
                        fallAcceleration = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    }
                } // if(!string.IsNullOrEmpty(line) && !line.StartsWith("#")) 끝
            } // 반복문 끝

            // 변수들을 정리한 후, play 오브젝트를 넘겨줌. (게임이 덜 초기화된 경우가 있으니)
            if (playPanel != null)
            {
                playPanel.SetSetting(backgroundSpeed, balanceRecoveryRate, fallAcceleration);
            }
            Debug.Log("설정파일 적용 완료");
        }
    } // 클래스 끝
}
