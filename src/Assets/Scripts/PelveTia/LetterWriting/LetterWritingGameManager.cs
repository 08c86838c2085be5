using UnityEngine;

namespace PelveTia.LetterWriting
{
    /// <summary>
    /// LetterWriting 메인 매니저 스크립트
    /// 인트로, 제작(편지쓰기), 결과 패널 간 전환 관리
    /// </summary>
    public class LetterWritingGameManager : MonoBehaviour
    {
        public static LetterWritingGameManager Instance { get; private set; }
        
        [Header("패널")]
        public GameObject introPanel;
        public LetterWritingGamePlayMultiBody playPanel;
        public LetterWritingResultManager resultPanel;
        public GameObject manualPanel; // 설명서 패널

        public enum GameState
        {
            Intro,      // 인트로
            Play,       // 플레이 (편지쓰기)
            Result      // 결과
        }
        private GameState _state;
        
        void Awake()
        {
            // Each Awake overwrites Instance, so with two managers in a scene, the one that woke
            // last is the one reached.
            Instance = this;
        }

        void Start()
        {
            if (manualPanel != null)
                manualPanel.SetActive(false);
            if (playPanel != null)
                playPanel.OnLetterComplete += GoToResult;
            // This runs after the subscription and makes Intro the only visible panel, however the
            // scene was saved.
            SetState(GameState.Intro); // 초기 상태를 인트로로 설정
        }

        void OnDestroy()
        {
            if (playPanel != null)
                playPanel.OnLetterComplete -= GoToResult;
        }

        /// <summary>
        /// 결과 상태로 전환 (편지 완성 시 호출)
        /// </summary>
        private void GoToResult()
        {
            SetState(GameState.Result);
        }

        /// <summary>
        /// 게임 상태 설정
        /// </summary>
        public void SetState(GameState newState)
        {
            _state = newState;
            
            // 모든 패널 비활성화
            if (introPanel != null) introPanel.SetActive(false);
            // The play panel is set straight to its target state instead of off-then-on, so
            // re-entering Play does not disable and re-enable it. The other two panels are always
            // switched off first.
            if (playPanel != null) playPanel.gameObject.SetActive(newState == GameState.Play);
            if (resultPanel != null) resultPanel.gameObject.SetActive(false);
            
            // 상태에 따라 해당 패널만 활성화
            switch (newState)
            {
                case GameState.Intro:
                    if (introPanel != null) introPanel.SetActive(true);
                    break;
                    
                case GameState.Play:
                    if (playPanel != null)
                    {
                        playPanel.gameObject.SetActive(true);
                        // StartGame runs on every entry to Play, including Play to Play.
                        playPanel.StartGame();
                    }
                    break;
                    
                case GameState.Result:
                    if (resultPanel != null)
                    {
                        resultPanel.gameObject.SetActive(true);
                        if (playPanel != null)
                        {
                            // The result panel is activated before the texture is fetched, so
                            // SetData runs on an active panel. Without a play panel, SetData is
                            // not called and the panel keeps its previous content.
                            var texture = playPanel.TakeLastCapturedLetterTexture();
                            resultPanel.SetData(texture);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 설명서 버튼 클릭 핸들러
        /// </summary>
        public void OnManualButton()
        {
            if (manualPanel != null)
                manualPanel.SetActive(true);
        }

        /// <summary>
        /// 설명서 닫기
        /// </summary>
        public void CloseManual()
        {
            if (manualPanel != null)
                manualPanel.SetActive(false);
        }

        /// <summary>
        /// 게임 시작 버튼 클릭 핸들러
        /// </summary>
        public void OnStartButton()
        {
            SetState(GameState.Play);
        }

        /// <summary>
        /// 초기화 버튼 클릭 핸들러 (결과에서 인트로로)
        /// </summary>
        public void OnResetButton()
        {
            SetState(GameState.Intro);
        }

        /// <summary>
        /// 결과 페이지로 이동 버튼 클릭 핸들러
        /// </summary>
        public void OnResultButton()
        {
            SetState(GameState.Result);
        }
    }
}
