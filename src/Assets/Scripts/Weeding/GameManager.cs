/*
 * Switches the weeding game between its intro, play and result screens, and loads its tuning file
 * into the play panel. Start reads setting.txt from StreamingAssets, from disk on most platforms
 * or through a web request on WebGL, parses it over built-in defaults and hands the values to
 * GamePlay.SetSetting, then shows the intro. setState hides the three screens and shows the chosen
 * one; it either starts a new game or gives the result screen GamePlay's total time. On WebGL the
 * values arrive only when the request finishes, not during Start. If the file is missing
 * elsewhere, an error is logged and SetSetting is not called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using System;
using System.Globalization;

namespace Weeding
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager instance;

        public enum GameState { Intro, Play, Result }

        public GameObject introPanel;       // 시작 화면 UI
        public GamePlay playPanel;         // 플레이 UI
        public ResultManager resultPanel;     // 결과 UI

        public GameObject manualPanel;      // 설명 화면 UI

        private GameState state;            // 현재 게임 상태

        private void Awake()
        {
            // Each Awake overwrites instance, so the last manager to wake is the one that others
            // reach.
            instance = this;
        }


        private void Start()
        {
            // Loading before the intro appears lets a read from disk finish before any Play
            // starts.
            LoadSetting();
            //화면 초기화
            manualPanel.gameObject.SetActive(false);

            setState(GameState.Intro);
        }

        // 게임 상태 변경 함수
        public void setState(GameState _state)
        {
            // The manual panel is not touched here, so it keeps its visibility across state
            // changes.
            state = _state;

            // 모든 UI 비활성화
            introPanel.SetActive(false);
            playPanel.gameObject.SetActive(false);
            resultPanel.gameObject.SetActive(false);

            // 현재 상태에 맞는 UI 활성화
            switch (_state)
            {
                case GameState.Intro:
                    introPanel.SetActive(true);
                    break;
                case GameState.Play:
                    playPanel.gameObject.SetActive(true);
                    playPanel.StartGame();
                    break;
                case GameState.Result:
                    resultPanel.gameObject.SetActive(true);
                    // The value is the sum of seconds spent on cleared stages.
                    resultPanel.SetShow(playPanel.GetTotalSuccessTime());
                    break;
            }
        }

        public void OnManualButton()
        {
            manualPanel.gameObject.SetActive(true);
        }

        public void OnStartButton()              //시작버튼
        {
            setState(GameState.Play);
        }

        public void OnResetButton()               //failPanel 다시 도전버튼
        {
            setState(GameState.Intro);
        }
        public void OnResultButton()
        {
            setState(GameState.Result);
        }

        private void LoadSetting()
        {
            string filePath = Path.Combine(Application.streamingAssetsPath, "Weeding/setting.txt");

            // On WebGL the StreamingAssets path is a URL that File cannot read, so the file is
            // fetched with UnityWebRequest instead.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                StartCoroutine(LoadSettingWebGL(filePath));
            }
            else if(File.Exists(filePath))
            {
                string[] lines = File.ReadAllLines(filePath);
                ParseSettingData(lines);
            }
            else Debug.LogError("설정 파일을 찾을 수 없습니다: " + filePath);
        }

        private IEnumerator LoadSettingWebGL(string filePath)
        {
            using UnityWebRequest www = UnityWebRequest.Get(filePath);
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                string content = www.downloadHandler.text;
                // Splitting on '\n' leaves a '\r' on each line of a CRLF file, which the Trim in
                // ParseSettingData strips; ReadAllLines on the disk path already drops line
                // endings.
                string[] lines = content.Split('\n');
                ParseSettingData(lines);
                Debug.Log("설정파일 적용 완료");
            }
            else
            {
                Debug.LogError("설정 파일 로드 실패: " + www.error);
            }
        }

        /// <summary>
        /// Starts from defaults, so any key missing from the file keeps its default; each
        /// recognised key overwrites one value.
        /// </summary>
        void ParseSettingData(string[] lines)
        {
            //기본값 셋팅
            float characterSpeed = 500f;
            float[] spawn_weed_1 = new float[2] { 2f, 3f }; 
            float[] spawn_weed_2 = new float[2] { 1.5f, 2.5f }; 
            float[] spawn_weed_3 = new float[2] { 1f, 2f }; 
            int weed_count_1 = 10; 
            int weed_count_2 = 20; 
            int weed_count_3 = 30;

            //setting.txt 값 셋팅
            foreach (string line in lines)
            {
                // Only lines that begin with '#' count as comments here; a '#' later in a line
                // does not skip it.
                if (string.IsNullOrEmpty(line) || line.StartsWith("#")) continue;
                // After trimming, "spawn_weed_2 = 1~2" gives the key "spawn_weed_2" and the value
                // "1~2".
                string[] parts = line.Split(new[] { '|', '=' });
                for (int i = 0; i < parts.Length; i++)
                {
                    parts[i] = parts[i].Trim().ToLower(); // 공백 제거 및 소문자 변환
                }

                if (parts[0].Equals("character_speed"))
                {
                    characterSpeed = float.Parse(parts[1], CultureInfo.InvariantCulture);
                }
                else if (parts[0].Equals("weed_count_1"))
                {
                    // The weed counts are parsed with the current culture, while the speed and
                    // ranges use InvariantCulture.
                    weed_count_1 = int.Parse(parts[1]);
                }
                else if (parts[0].Equals("weed_count_2"))
                {
                    weed_count_2 = int.Parse(parts[1]);
                }
                else if (parts[0].Equals("weed_count_3"))
                {
                    weed_count_3 = int.Parse(parts[1]);
                }
                else if (parts[0].Equals("spawn_weed_1"))
                {
                    // The value holds a "min~max" range, so "1~2" sets the pair to 1 and 2.
                    var range = parts[1].Split('~');
                    spawn_weed_1[0] = float.Parse(range[0], CultureInfo.InvariantCulture);
                    spawn_weed_1[1] = float.Parse(range[1], CultureInfo.InvariantCulture);
                }
                else if (parts[0].Equals("spawn_weed_2"))
                {
                    var range = parts[1].Split('~');
                    spawn_weed_2[0] = float.Parse(range[0], CultureInfo.InvariantCulture);
                    spawn_weed_2[1] = float.Parse(range[1], CultureInfo.InvariantCulture);
                }
                else if (parts[0].Equals("spawn_weed_3"))
                {
                    var range = parts[1].Split('~');
                    spawn_weed_3[0] = float.Parse(range[0], CultureInfo.InvariantCulture);
                    spawn_weed_3[1] = float.Parse(range[1], CultureInfo.InvariantCulture);
                }
            }
            // GamePlay keeps these same array instances; every parse builds new arrays.
            playPanel.SetSetting(characterSpeed, spawn_weed_1, spawn_weed_2, spawn_weed_3, weed_count_1, weed_count_2, weed_count_3);

            Debug.Log("설정파일 적용 완료");
        }
    }
}
