/*
 * Sets up the result screen for a cleared or failed outcome: it toggles the cleared sign and moves
 * the share UI of the ResultShareHandler on the same object to a fixed anchored position for that
 * outcome. The reset button passes its action on to GameManager.
 */
using UnityEngine;

namespace PelveTia.GyeonwooJiknyeo
{
    /// <summary>
    /// 게임 결과 화면 관리.
    /// 성공 시 missionClearedSign만 active. 기본 상태에서는 mission_failed 이미지만 보임.
    /// </summary>
    public class ResultManager : MonoBehaviour
    {
        [Header("UI")]
        [Tooltip("성공 시에만 active. 기본 화면은 실패 화면.")]
        public GameObject missionClearedSign;

        public void SetData(bool isCleared)
        {
            if (missionClearedSign != null)
            {
                missionClearedSign.SetActive(isCleared);
            }

            if (isCleared)
            {
                // Requires a ResultShareHandler on this object whose shareUI has a RectTransform.
                GetComponent<ResultShareHandler>().shareUI.GetComponent<RectTransform>().anchoredPosition = new Vector2(731, -294);
            }
            else
            {
                GetComponent<ResultShareHandler>().shareUI.GetComponent<RectTransform>().anchoredPosition = new Vector2(-45, -123);
            }
        }

        /// <summary>
        /// Does nothing when no GameManager instance exists.
        /// </summary>
        public void OnResetButton()
        {
            // 게임 시작 전 초기 상태로
            if (GameManager.Instance != null)
                GameManager.Instance.OnResetButton();
        }
    }
}
