/*
 * Runs the snowball game's three screens (intro, play, result) as a static singleton. At start it
 * reads a key=value settings file from StreamingAssets and passes three numbers to the play panel,
 * hides the manual, and shows the intro. setState hides every panel and then shows the chosen one.
 * Entering Play calls StartGame on each entry, and entering Result hands the play panel's survival
 * time to the result screen. The manual buttons show or hide the manual panel and tell the play
 * panel to pause or resume.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;
using System.Globalization;

namespace SnowBallFight
{
    public class GameManager : MonoBehaviour
    {
        public enum GameState { Intro, Play, Result }

        // 싱글톤 패턴
        public static GameManager instance;

        // 화면 연결
        public GameObject introPanel;   // 인트로
        public GamePlay playPanel;     // 게임 플레이
        public ResultManager resultPanel;    // 결과 화면
        public GameObject manualPanel;  // 게임메뉴얼
        void Awake()
        {
            // 싱글톤 인스턴스 설정
            instance = this;        
        }

        void Start()
        {
            // On WebGL the settings arrive through a coroutine, so the intro may show, and play
            // may even start, before SetSetting has been called.
            LoadSetting();

            if(manualPanel != null)
            {
                manualPanel.gameObject.SetActive(false);
            }
            // 초기 화면 : 인트로
            setState(GameState.Intro);
        }

        GameState state;
        /// <summary>
        /// Hiding all panels first means exactly one of the three is active afterwards, when it is
        /// assigned; the manual panel is not touched here.
        /// </summary>
        public void setState(GameState _state)
        {
                state = _state;

                // 모든 화면
                if(introPanel != null)
                {
                    introPanel.SetActive(false);
                }
                
                if(playPanel != null)
                {
                    playPanel.gameObject.SetActive(false);
                }
                
                if(resultPanel != null)
                {
                    resultPanel.gameObject.SetActive(false);
                }

                switch (_state)
                {
                    case GameState.Intro:
                        if(introPanel != null)
                        {
                            introPanel.SetActive(true);     // intro 화면 보이게~~

                        }
                        break;
                    case GameState.Play:
                        if(playPanel != null)
                        {
                            playPanel.gameObject.SetActive(true);   // play 화면 보이게~~
                            // Runs on every entry into Play, including after reset, so each round
                            // starts fresh from StartGame.
                            playPanel.StartGame();                  // 게임 시작!
                        }
                        break;
                    case GameState.Result:
                        if(resultPanel != null)
                        {
                            resultPanel.gameObject.SetActive(true); // result 화면 보이게~~
                            // The result screen reads the survival time directly from the play
                            // panel.
                            resultPanel.SetData( playPanel.GetSurvivalTime() );
                        }
                        break;
                }

            }

        /// <summary>
        /// 게임메뉴얼 버튼 클릭 시 호출
        /// </summary>
        public void OnManualButton()
        {
            if(manualPanel != null)
            {
                manualPanel.gameObject.SetActive(true);
            }
            
            // 게임 일시 정지 및 스폰 타이머 초기화
            if(playPanel != null)
            {
                // The play panel handles pausing and the spawn timer; this method only toggles the
                // manual panel's visibility.
                playPanel.OnShowManual();
            }
        }

        /// <summary>
        /// 게임메뉴얼 닫기 버튼 클릭 시 호출
        /// </summary>
        public void OnCloseManualButton()
        {
            if (manualPanel != null)
            {
                manualPanel.gameObject.SetActive(false);
            }
            
            // 게임 재개 및 스폰 타이머 리셋
            if (playPanel != null)
            {
                playPanel.OnHideManual();
            }
        }

        /// <summary>
        /// StartButton 클릭 시 호출
        /// </summary>
        public void OnStartButton()
        {
            // 화면 상태 Play로 변경
            setState(GameState.Play);
        }

        /// <summary>
        /// ResetButton 클릭 시 호출
        /// </summary>
        public void OnResetButton()
        {
            setState(GameState.Intro);
        }

        /// <summary>
        /// EndButton 클릭했을 때 호출될 함수
        /// </summary>
        public void OnResultButton()
        {
            setState(GameState.Result);    // 결과 화면으로 전환
        }

        /// <summary>
        /// 설정 파일 로드
        /// </summary>
        private void LoadSetting()
        {
            string filePath = Path.Combine(Application.streamingAssetsPath, "SnowballFight/setting.txt");
            
            // WebGL cannot read StreamingAssets with File IO, so there the path is fetched as a
            // web request.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                StartCoroutine(LoadSettingWebGL(filePath));
            }
            else if (File.Exists(filePath))
            {
                string[] lines = File.ReadAllLines(filePath);
                ParseSettingData(lines);
            }
            else
            {
                Debug.LogWarning($"설정 파일을 찾을 수 없습니다. 기본값을 사용합니다: {filePath}");
            }
        }

        private IEnumerator LoadSettingWebGL(string filePath)
        {
            using UnityWebRequest www = UnityWebRequest.Get(filePath);
            yield return www.SendWebRequest();
            if (www.result == UnityWebRequest.Result.Success)
            {
                // Splitting on '\n' alone leaves a trailing '\r' on Windows-style lines, which the
                // later Trim removes.
                string[] lines = www.downloadHandler.text.Split('\n');
                ParseSettingData(lines);
                Debug.Log("설정파일 적용 완료");
            }
            else
            {
                Debug.LogWarning($"설정 파일 로드 실패. 기본값을 사용합니다: {www.error}");
            }
        }
        /// <summary>
        /// 설정 데이터 파싱 및 적용
        /// </summary>
        private void ParseSettingData(string[] lines)
        {
            // 기본값
            float spawnInterval = 0f;
            // Keys missing from the file keep 0, and that 0 is still passed to SetSetting.
            float snowballSpeed = 0f;
            float characterSpeed = 0f;

            foreach (string line in lines)
            {
                // 주석(#)이나 빈 줄 건너뛰기
                if (string.IsNullOrEmpty(line) || line.StartsWith("#"))
                    continue;

                // key=value 파싱
                string[] parts = line.Split(new char[] { '|', '=' });
                for (int i = 0; i < parts.Length; i++) 
                { 
                    // Keys and values are trimmed and lowercased, so "Snowball_Speed | 3.5" parses
                    // to key "snowball_speed" and value 3.5; either '|' or '=' separates them.
                    // Values are parsed with the invariant culture, so '.' is the decimal point,
                    // and a later duplicate key overwrites an earlier one.
                    parts[i] = parts[i].Trim().ToLower();
                }
                if (parts[0].Equals("spawn_interval"))
                    spawnInterval = float.Parse(parts[1], CultureInfo.InvariantCulture);
                else if (parts[0].Equals("snowball_speed"))
                    snowballSpeed = float.Parse(parts[1], CultureInfo.InvariantCulture);
                else if (parts[0].Equals("character_speed"))
                    characterSpeed = float.Parse(parts[1], CultureInfo.InvariantCulture);
            }
            
            // GamePlay에 설정 적용
            if (playPanel != null)
            {
                playPanel.SetSetting(spawnInterval, snowballSpeed, characterSpeed);
            }
            Debug.Log("설정파일 적용 완료");
        }
    }
}
