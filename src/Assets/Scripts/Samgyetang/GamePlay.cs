/*
 * Runs the four steps one at a time. SetState hides every step and the alert panel, then shows and
 * initializes only the new state's step. OnClickNextStep moves to the next PlayState value or,
 * after step 4, calls SamgyetangGameManager.OnClickGameOver.
 */
using SamgyetangGame;
using TMPro;
using UnityEngine;

namespace Samgyetang
{
    /// <summary>
    /// 삼계탕 플레이 패널: 단계(GameStep_1~4)를 차례로 열고, 마지막 단계가 끝나면 결과로 넘깁니다.
    /// 단계들은 이 패널의 자식입니다 (GameOver가 GetComponentInChildren으로 읽습니다).
    /// </summary>
    public class GamePlay : MonoBehaviour
    {
        public static GamePlay instance;

        public GameStep_1 step1;
        public GameStep_2 step2;
        public GameStep_3 step3;
        public GameStep_4 step4;

        [Tooltip("경고 패널. 하위 TextMeshProUGUI에 메시지, 닫기 버튼으로 끕니다.")]
        public GameObject alertPanel;
        public TextMeshProUGUI alertText;

        private PlayState currentState;

        private void Awake()
        {
            // Only the first GamePlay to wake becomes instance.
            if (instance == null) instance = this;
        }

        public void StartGame()
        {
            // Each new game restarts from step 1.
            SetState(PlayState.Step_1);
        }

        /// <summary>
        /// Calling it with the current state reinitializes that step.
        /// </summary>
        public void SetState(PlayState newState)
        {
            step1.gameObject.SetActive(false);
            step2.gameObject.SetActive(false);
            step3.gameObject.SetActive(false);
            step4.gameObject.SetActive(false);
            alertPanel.SetActive(false);

            currentState = newState;
            switch (currentState)
            {
                case PlayState.Step_1:
                    step1.gameObject.SetActive(true);
                    step1.Initialize();
                    break;
                case PlayState.Step_2:
                    step2.gameObject.SetActive(true);
                    step2.Initialize();
                    break;
                case PlayState.Step_3:
                    step3.gameObject.SetActive(true);
                    step3.Initialize();
                    break;
                case PlayState.Step_4:
                    step4.gameObject.SetActive(true);
                    step4.Initialize();
                    break;
            }
        }

        public void OnClickNextStep()
        {
            // The next numeric PlayState value must have a case in SetState, or every step stays
            // hidden.
            if (currentState == PlayState.Step_4)
                SamgyetangGameManager.instance.OnClickGameOver();
            else
                SetState(currentState + 1);
        }

        public void ShowAlert(string message)
        {
            // A new message replaces the last one; the next SetState hides the panel again.
            alertPanel.SetActive(true);
            alertText.text = message;
        }
    }
}
