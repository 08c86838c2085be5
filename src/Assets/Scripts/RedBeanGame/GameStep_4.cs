/*
 * Runs a stirring step. Each OnClickShake raises a counter, plays the pot animation and refreshes
 * a scoreboard showing stirs done and stirs left. Initialize reads the target from
 * RedBeanGameManager, uses 30 when that is zero or less, and resets the counter. Once the counter
 * reaches the target, OnClickNextStep waits half a second and tells the manager the game is over.
 */
using UnityEngine;
using System.Collections;
using TMPro;

namespace RedBeanGame
{
    public class GameStep_4 : MonoBehaviour
    {
        private int shakeCount = 0;
        private int maxShakeCount;
        public TextMeshProUGUI shakeCountText;
        public Animator cookingPotAnimator;
        public Transform shakeScoreBoard;

        public void OnClickNextStep()
        {
            if (shakeCount < maxShakeCount)
            {
                Debug.Log("팥죽 흔들기 횟수가 부족합니다.");
                return;
            }
            StartCoroutine(DelayedGameOver());
        }

        private IEnumerator DelayedGameOver()
        {
            yield return new WaitForSeconds(0.5f);

            RedBean.RedBeanGameManager.instance.OnClickGameOver();
        }

        public void Initialize()
        {
            Debug.Log("GameStep_4 초기화 팥죽 끓이기");
            // Stops a DelayedGameOver still pending from an earlier round, so it cannot end the
            // restarted one.
            StopAllCoroutines();
            maxShakeCount = RedBean.RedBeanGameManager.instance.cook_shake_count;
            // Example: a configured 0 or -5 becomes 30.
            if (maxShakeCount <= 0) maxShakeCount = 30;
            Debug.Log("maxShakeCount : " + maxShakeCount.ToString());
            shakeCountText.text = "팥죽을 " + maxShakeCount.ToString() + "번 저으면\n다음으로 넘어가요.";
            shakeCount = 0;
            UpdateShakeCountDisplay(shakeCount);
        }

        public void OnClickShake()
        {
            // Clicks after the target is reached return here, so stirring starts the delayed game
            // over only once per round.
            if (shakeCount >= maxShakeCount)
            {
                Debug.Log("팥죽 흔들기 횟수가 최대치입니다.");
                return;
            }
            shakeCount++;
            Debug.Log("팥죽 흔들기 " + shakeCount.ToString());
            UpdateShakeCountDisplay(shakeCount);
            cookingPotAnimator.SetTrigger("shake");
            // Checked after every stir; below the target this only logs and returns.
            OnClickNextStep();
        }

        private void UpdateShakeCountDisplay(int shakeCount)
        {
            shakeScoreBoard.Find("Text_ShakeCount").GetComponent<Animator>().SetTrigger("Shake");
            shakeScoreBoard.Find("Text_ShakeCount").GetComponent<TextMeshProUGUI>().text = shakeCount.ToString("D2");
            // D2 pads to two digits: with a target of 30 after 7 stirs, the board shows 07 done
            // and 23회 left.
            shakeScoreBoard.Find("Text_TargetCount").GetComponent<TextMeshProUGUI>().text = (maxShakeCount - shakeCount).ToString("D2") + "회";
        }
    }
}
