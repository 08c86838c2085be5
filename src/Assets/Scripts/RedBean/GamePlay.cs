/*
 * Shows one RedBean step at a time. StartGame opens step 3, and the public SetState hides both
 * steps and the alert panel before showing and initializing the chosen step, so moving on to step
 * 4 is done by calling SetState from elsewhere.
 */
using RedBeanGame;
using TMPro;
using UnityEngine;

namespace RedBean
{
    /// <summary>
    /// 팥죽 플레이 패널: 있는 단계(GameStep_3, 4)를 엽니다. 3단계가 4단계를, 4단계가 결과를 엽니다.
    /// 단계들은 이 패널의 자식입니다 (GameOver가 GetComponentInChildren으로 읽습니다).
    /// </summary>
    public class GamePlay : MonoBehaviour
    {
        public static GamePlay instance;

        public GameStep_3 step3;
        public GameStep_4 step4;

        [Tooltip("경고 패널. 하위 TextMeshProUGUI에 메시지, 닫기 버튼으로 끕니다.")]
        public GameObject alertPanel;
        public TextMeshProUGUI alertText;

        private PlayState currentState;

        private void Awake()
        {
            // Only the first GamePlay to wake becomes instance, which GameOver uses to find step
            // 3.
            if (instance == null) instance = this;
        }

        public void StartGame()
        {
            SetState(PlayState.Step_3);
        }

        public void SetState(PlayState newState)
        {
            step3.gameObject.SetActive(false);
            step4.gameObject.SetActive(false);
            alertPanel.SetActive(false);

            currentState = newState;
            // A PlayState with no case here leaves both steps hidden.
            switch (currentState)
            {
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

        public void ShowAlert(string message)
        {
            alertPanel.SetActive(true);
            alertText.text = message;
        }
    }
}
