/*
 * Runs the play panel's steps one at a time. SetState hides every step and the alert, then shows
 * and initializes the one for the new PlayState. OnClickNextStep moves forward, jumping from
 * Step_2 straight to Step_4, and after Step_5 asks BongseonhwaGameManager for the result.
 * GameStep_4 reaches it through the static instance when it finishes.
 */
using BongseonhwaGame;
using TMPro;
using UnityEngine;

namespace Bongseonhwa
{
    /// <summary>
    /// 봉선화 플레이 패널: 단계(GameStep_1, 2, 4, 5)를 차례로 열고 (3단계는 없어 건너뜁니다), 마지막 단계가 끝나면 결과로 넘깁니다.
    /// 단계들은 이 패널의 자식입니다 (GameOver가 GetComponentInChildren으로 읽습니다).
    /// </summary>
    public class GamePlay : MonoBehaviour
    {
        public static GamePlay instance;

        public GameStep_1 step1;
        public GameStep_2 step2;
        public GameStep_4 step4;
        public GameStep_5 step5;

        [Tooltip("경고 패널. 하위 TextMeshProUGUI에 메시지, 닫기 버튼으로 끕니다.")]
        public GameObject alertPanel;
        public TextMeshProUGUI alertText;

        private PlayState currentState;

        private void Awake()
        {
            if (instance == null) instance = this;
        }

        public void StartGame()
        {
            SetState(PlayState.Step_1);
        }

        /// <summary>
        /// A PlayState with no case below, such as Step_3, leaves every step hidden.
        /// </summary>
        public void SetState(PlayState newState)
        {
            step1.gameObject.SetActive(false);
            step2.gameObject.SetActive(false);
            step4.gameObject.SetActive(false);
            step5.gameObject.SetActive(false);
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
                case PlayState.Step_4:
                    step4.gameObject.SetActive(true);
                    step4.Initialize();
                    break;
                case PlayState.Step_5:
                    step5.gameObject.SetActive(true);
                    step5.Initialize();
                    break;
            }
        }

        public void OnClickNextStep()
        {
            // Step_2 skips to Step_4. The other steps rely on consecutive enum values, so Step_1 +
            // 1 is Step_2 and Step_4 + 1 is Step_5.
            if (currentState == PlayState.Step_5)
                BongseonhwaGameManager.instance.OnClickGameOver();
            else if (currentState == PlayState.Step_2)
                SetState(PlayState.Step_4);
            else
                SetState(currentState + 1);
        }

        /// <summary>
        /// The alert stays up until something closes it or the next SetState hides it.
        /// </summary>
        public void ShowAlert(string message)
        {
            alertPanel.SetActive(true);
            alertText.text = message;
        }
    }
}
