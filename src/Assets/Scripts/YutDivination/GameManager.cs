/*
 * Switches YutDivination among its intro, play and result panels. On entering Result, it joins the
 * play panel's result texts into a code and looks it up in data loaded from a JSON resource. Awake
 * publishes the static instance, and Start loads the data before showing the intro. The matched
 * entry's result and the raw texts go to ResultManager.SetData.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace YutDivination
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager instance;

        public GameObject introPanel;
        public GamePlay playPanel;
        public ResultManager resultPanel;
        public GameObject manualPanel;

        /// <summary>
        /// Replaced by the JSON contents at Start whenever the resource is found.
        /// </summary>
        public YutDivinationData[] datas;

        private GameState state = GameState.Intro;
        public enum GameState
        {
            Intro,
            Play,
            Result
        }
        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            // getResource.text 양식의 정보를 불러와서 Datas에 저장
            LoadDatasFromJson();

            manualPanel.gameObject.SetActive(false);
            setState(GameState.Intro);
        }

        public void setState(GameState _state)
        {
            state = _state;
            introPanel.SetActive(false);
            playPanel.gameObject.SetActive(false);
            // All panels are hidden first, so only the target panel ends up visible.
            resultPanel.gameObject.SetActive(false);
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
                    string result = string.Empty;
                    // The order of resultTexts sets the character order of the lookup code.
                    foreach(TextMeshProUGUI text in playPanel.resultTexts)
                    {
                        result += text.text;
                    }
                    Debug.Log(result);

                    // 윷 문자를 모 문자로 변경
                    result = result.Replace("윷", "모");

                    Debug.Log(result);
                    // Because every 윷 was turned into 모 above, both forms map to the same entry.
                    // The match is exact string equality, and FirstOrDefault returns null when no
                    // code matches.
                    YutDivinationData Divination_data = datas.FirstOrDefault(data => data.code == result);
                    resultPanel.SetData(playPanel.resultTexts, Divination_data.result);
                    break;
            }
        }

        public void OnManualButton()
        {
            manualPanel.gameObject.SetActive(true);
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

        private void LoadDatasFromJson()
        {
            TextAsset jsonFile = Resources.Load<TextAsset>("YutDivination/YutDivination");
            if (jsonFile != null)
            {
                // YutDivinationData 배열로 변환
                string jsonString = "{ \"data\": " + jsonFile.text + "}";
                // JsonUtility cannot read a top-level array, so the raw array is wrapped as an
                // object whose field name, data, matches YutDivinationDataArray.
                YutDivinationDataArray loadedData = JsonUtility.FromJson<YutDivinationDataArray>(jsonString);

                // JSON에서 data 배열 가져오기
                datas = loadedData.data;
                Debug.Log("데이터 개수: " + datas.Length);
            }
            else
            {
                Debug.LogWarning("JSON 파일을 찾을 수 없습니다: QuizData");
            }
        }
    
        private void LoadSetting()
        {
            string File_Name = "\\YutDivinationData\\setting.txt";

            DirectoryInfo info = new DirectoryInfo(Application.dataPath);

            string filePath = Application.streamingAssetsPath + File_Name;

            Debug.Log("setting file : " + filePath);
            if (File.Exists(filePath))
            {
                StreamReader sr = new StreamReader(filePath);

                while (true)
                {
                    string line = sr.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    if (line.Contains("#"))
                    {
                        continue;
                    }
                    if (!string.IsNullOrEmpty(line))
                    {
                        string[] arrStr = line.Split('|', '=');
                        // 각 문자열의 앞뒤 공백 제거 및 다시 할당
                        for (int i = 0; i < arrStr.Length; i++)
                        {
                            arrStr[i] = arrStr[i].Trim().ToLower();
                        }
                    }
                }
                sr.Close();
            }
        }
    }

    /// <summary>
    /// Exists only so JsonUtility has an object with a data array field, and JsonUtility needs
    /// [Serializable] to fill it.
    /// </summary>
    [Serializable]
    public class YutDivinationDataArray
    {
        public YutDivinationData[] data;
    }
}
