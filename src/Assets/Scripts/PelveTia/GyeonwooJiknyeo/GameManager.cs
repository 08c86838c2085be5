/*
 * Runs the game's intro, play and result stages by showing one panel at a time. At startup it
 * loads the stage note data from the setting file and only then enters Intro. On WebGL it reads
 * the file through a web request coroutine; on other platforms it reads it directly. Entering Play
 * passes that data to playPanel.StartGame. The play panel's OnGameEnd event moves the game to
 * Result, and the manual panel can be opened over any stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using PelveTia.Monaegi;

/// <summary>
/// 게임의 전체 흐름(인트로 → 플레이 → 결과)을 관리.
/// 각 단계는 별도 패널로 표시.
/// </summary>
namespace PelveTia.GyeonwooJiknyeo
{
    public class GameManager : MonoBehaviour
    {
        [Header("패널")]
        public GameObject introPanel;
        /// <summary>
        /// Supplies the setting path, receives the note data on each Play, and raises OnGameEnd
        /// when a run finishes.
        /// </summary>
        public GamePlay playPanel;
        public ResultManager resultPanel;
        public GameObject manualPanel;

        private GameState _state;

        /// <summary>
        /// Set before Intro is first shown. It is an empty list if the web load fails, and it is
        /// passed unchanged to every StartGame call.
        /// </summary>
        private List<List<NoteEntry>> _loadedStageNoteData;

        public static GameManager Instance { get; private set; }

        void Awake()
        {
            // A later GameManager's Awake overwrites this, so Instance holds the most recently
            // awakened one.
            Instance = this;
        }

        void Start()
        {
            if (manualPanel != null)
                manualPanel.SetActive(false);
            if (playPanel != null)
                playPanel.OnGameEnd += GoToResult;

            // On WebGL, StreamingAssets must be fetched with a web request. The return skips the
            // synchronous path, and the coroutine sets Intro only after the download ends.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                StartCoroutine(LoadSettingThenShowIntro());
                return;
            }
            LoadSetting();
            SetState(GameState.Intro);
        }

        /// <summary>
        /// 설정을 파일에서 불러와서 읽습니다.
        /// 빌드 경로가 아니라 에디터 상에선
        /// C:\Users\YourName\AppData\LocalLow\Your Company Name\Your Project Name 경로에 StreamingAssets은 저장해줘야 로드가 정상작동됩니다. (에디터 한정)
        /// </summary>
        void LoadSetting()
        {
            // Falls back to the built-in relative path when no play panel is assigned.
            string settingPath = playPanel != null ? playPanel.settingPath : "GyeonwooJiknyeo/setting.txt";
            _loadedStageNoteData = GyeonwooStageSettings.LoadFromStreamingAssets(settingPath);
        }

        // StreamingAssets 웹 요청 로드 방식 (WebGL 등). StartCoroutine으로 실행해야 함.
        IEnumerator LoadSettingThenShowIntro()
        {
            string settingPath = playPanel != null ? playPanel.settingPath : "GyeonwooJiknyeo/setting.txt";
            string fullPath = System.IO.Path.Combine(Application.streamingAssetsPath, settingPath);
            using UnityWebRequest www = UnityWebRequest.Get(fullPath);
            yield return www.SendWebRequest();
            if (www.result == UnityWebRequest.Result.Success)
            {
                _loadedStageNoteData = GyeonwooStageSettings.ParseSettingText(www.downloadHandler.text);
                Debug.Log("[견우직녀] 설정파일 적용 완료");
            }
            else
            {
                Debug.LogError($"[견우직녀] 설정 파일 로드 실패: {www.error}");
                _loadedStageNoteData = new List<List<NoteEntry>>(); // 빈 설정 → 기본 하드코딩 사용
            }
            // Reached on both success and failure, so the intro always appears.
            SetState(GameState.Intro);
        }

        /// <summary>
        /// 메모리 해제(오브젝트 파괴) 시 결과 판단 이벤트를 반납함.
        /// </summary>
        void OnDestroy()
        {
            if (playPanel != null)
                playPanel.OnGameEnd -= GoToResult;
        }

        void GoToResult()
        {
            SetState(GameState.Result);
        }

        public void SetState(GameState newState)
        {
            _state = newState;

            // 패널 비활성화
            if (introPanel != null) introPanel.SetActive(false);
            if (playPanel != null) playPanel.gameObject.SetActive(false);
            if (resultPanel != null) resultPanel.gameObject.SetActive(false);

            switch (newState)
            {
                case GameState.Intro:
                    if (introPanel != null)
                        introPanel.SetActive(true);
                    break;

                case GameState.Play:
                    if (playPanel != null)
                    {
                        playPanel.gameObject.SetActive(true);
                        // Runs on every entry to Play, including after a reset from the result
                        // screen.
                        playPanel.StartGame(_loadedStageNoteData);
                    }
                    break;

                case GameState.Result:
                    if (playPanel != null)
                    {
                        // Result keeps the play panel visible behind the result panel but stops
                        // its audio.
                        playPanel.gameObject.SetActive(true);
                        playPanel.StopAudioSource();
                    }
                    if (resultPanel != null)
                    {
                        resultPanel.gameObject.SetActive(true);
                        // Reports not cleared when no play panel exists.
                        resultPanel.SetData(playPanel != null && playPanel.GetIsCleared());
                    }
                    break;
            }
        }

        /// <summary>매뉴얼(설명서) 열기. 플레이 중이어도 팝업으로 띄움.</summary>
        public void OnManualButton()
        {
            if (manualPanel != null)
                manualPanel.SetActive(true);
        }

        /// <summary>매뉴얼 닫기. 플레이에서 연 경우 인터벌 대기·다음 시퀀스 재개 (이전 상태에 따라 자동 재시작 또는 일시정지 유지).</summary>
        public void CloseManual()
        {
            if (manualPanel != null)
                manualPanel.SetActive(false);
            // The play panel decides whether to resume or stay paused.
            if (playPanel != null)
                playPanel.OnManualClosed();
        }

        /// <summary>시작 버튼 클릭.</summary>
        public void OnStartButton()
        {
            SetState(GameState.Play);
        }

        /// <summary>다시하기 (처음으로 돌아가기).</summary>
        public void OnResetButton()
        {
            SetState(GameState.Intro);
        }

        public void OnResultButton()
        {
            SetState(GameState.Result);
        }

        public enum GameState
        {
            Intro,
            Play,
            Result
        }
    }

    [System.Serializable]
    public class StageGroupSlot
    {
        [Tooltip("해당 스테이지의 2개 그룹 후보. 랜덤으로 1개가 선택됨")]
        public GyeonwooStageGroup[] candidates = new GyeonwooStageGroup[2];
    }
}
