/*
 * Switches the apple-picking screen between intro, play and result panels, hiding all three before
 * showing the ones each state needs, and keeps a static reference to itself that GamePlay and
 * ResultManager use to call back. On start it reads a spawn_interval value from a text file under
 * StreamingAssets and passes it to the play panel, then shows the intro. Entering Play starts a
 * round on the play panel, and entering Result hands that panel's score and time to the result
 * panel. The manual panel opens and closes on its own and pauses the play panel while it is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;   // WebRequest
using System.IO;    // FileStream
using System.Text;    // 인코딩
using System.Globalization;

namespace ApplePicking
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the instance that woke last; other scripts reach the manager only
        /// through this field.
        /// </summary>
        public static GameManager instance;

        public GameObject introPanel;
        public GamePlay playPanel;
        public ResultManager resultPanel;
        public GameObject manualPanel; // 매뉴얼 패널

        public enum GameState
        {
            Intro,
            Play,
            Result
        }
        private GameState state;

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            // 설정파일 불러오기
            LoadSetting();

            // 매뉴얼 패널 초기 상태 설정
            if (manualPanel != null)
            {
                manualPanel.gameObject.SetActive(false); // 매뉴얼이 켜지지 않도록
            }

            // Runs after LoadSetting; on WebGL the file request is still pending here, so the
            // interval reaches the play panel some frames later.
            setState(GameState.Intro);
        }

        public void setState(GameState _state)
        {
            state = _state;

            // Every panel is switched off first, so only the ones the switch below enables are
            // visible, whatever the previous state was.
            if(introPanel!=null) introPanel.SetActive(false);

            if(playPanel!=null) playPanel.gameObject.SetActive(false);

            if (resultPanel != null) resultPanel.gameObject.SetActive(false);

            switch (_state)
            {
                case GameState.Intro:
                    if (introPanel != null) introPanel.SetActive(true);
                    break;
                case GameState.Play:
                    if (playPanel != null)
                    {
                        playPanel.gameObject.SetActive(true);
                        playPanel.StartGame();
                    }
                    break;
                case GameState.Result:
                    // The play panel stays visible behind the results, and the score and time are
                    // read from it after its round has already stopped.
                    if (playPanel != null) playPanel.gameObject.SetActive(true);
                    if (resultPanel != null)
                    {
                        resultPanel.gameObject.SetActive(true);
                        resultPanel.SetData(playPanel.GetScore(), playPanel.GetElapsedTime());
                    }
                    break;
            }
        }

        // 매뉴얼 버튼을 눌렀을 때 호출되는 함수
        public void OnManualButton()
        {
            if (manualPanel != null)
            {
                manualPanel.gameObject.SetActive(true); // 매뉴얼 패널 열기
            }

            if (playPanel != null)
            {
                playPanel.SetManualPaused(true); // 게임 일시 정지
            }
        }

        // 매뉴얼 닫기 함수 추가
        public void CloseManual()
        {
            if (manualPanel != null)
            {
                manualPanel.gameObject.SetActive(false); // 매뉴얼 패널 닫기
            }

            if (playPanel != null)
            {
                playPanel.SetManualPaused(false); // 게임 재개
            }
        }

        public void OnStartButton() 
        {
            setState(GameState.Play);
        }

        public void OnResetButton()
        {
            setState(GameState.Intro);
        }

        public void OnResultButton()
        {
            setState(GameState.Result);
        }
        
        // Apple Picking 설정 불러오기
        private void LoadSetting()
        {
            // StreamingAssets 안에 txt 파일을 가져옴
            string filePath = System.IO.Path.Combine(Application.streamingAssetsPath,"ApplePicking/setting.txt");

            // WebGL reads StreamingAssets as a URL through a web request; other platforms read the
            // file synchronously, and a missing file only logs a warning.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                StartCoroutine(LoadSettingWebGL(filePath));
            }
            else if (System.IO.File.Exists(filePath))
            {
                // 파일의 모든 데이터를 배열에 저장
                string[] lines = System.IO.File.ReadAllLines(filePath);

                // 불러온 설정 파일 파싱
                ParseSettingData(lines);
            }
            else {
                Debug.LogWarning("설정 파일을 찾을 수 없습니다. 기본값을 사용합니다: " + filePath);
            }
        }

        // 웹 빌드용
        private IEnumerator LoadSettingWebGL(string filePath)
        {
            using UnityWebRequest www = UnityWebRequest.Get(filePath);
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                // 파일의 모든 데이터를 배열에 저장
                string[] lines = www.downloadHandler.text.Split('\n');
                // Splitting on '\n' can leave a trailing '\r' from CRLF files; ParseSettingData
                // trims every field, which removes it.
                ParseSettingData(lines);

                Debug.Log("설정파일 적용 완료");
            }
            else
            {
                Debug.LogWarning("설정 파일 로드 실패. 기본값을 사용합니다: " + www.error);
            }
        }

        // 설정 데이터 파싱
        private void ParseSettingData(string[] lines)
        {
            // Stays 0 when no spawn_interval line is present, and SetSetting ignores values not
            // above 0, so the play panel then keeps its own interval.
            float spawnInterval = 0;

            // 각 줄을 반복하며 데이터 분리
            foreach (string line in lines)
            {
                // 파일 내용 분리 {데이터명 | 데이터값} 
                if (string.IsNullOrEmpty(line) || line.StartsWith("#"))
                {
                    continue;
                }

                // Accepts both 'name | value' and 'name = value'; fields are trimmed and
                // lowercased, so 'Spawn_Interval = 1.5' matches too.
                string[] settingData = line.Split('|', '=');

                for (int i = 0; i < settingData.Length; i++)
                {
                    settingData[i] = settingData[i].Trim().ToLower();
                }

                if (settingData[0].Equals("spawn_interval"))
                {
                    // InvariantCulture reads '1.5' the same way on every device locale.
                    spawnInterval = float.Parse(settingData[1], CultureInfo.InvariantCulture);
                }
            }

            if (playPanel != null) playPanel.SetSetting(spawnInterval);
            Debug.Log("설정파일 적용 완료");
        }

    }
}
