/*
 * Shows only the finalObjects entry whose index equals step 3's chosen index and hides the rest;
 * step 3 is found under the play panel even while it is inactive.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RedBeanGame
{
    /// <summary>
    /// 팥죽 결과: 3단계에서 고른 새알심의 완성 팥죽만 보여 줍니다.
    /// </summary>
    public class GameOver : MonoBehaviour
    {
        [Tooltip("새알심별 완성 팥죽 오브젝트. 인덱스는 GameStep_3 선택값과 대응.")]
        public List<GameObject> finalObjects;

        public void ShowScoreBoard()
        {
            int saealsimIndex = RedBean.GamePlay.instance.GetComponentInChildren<GameStep_3>(true).GetSaealsimIndex();

            for (int i = 0; i < finalObjects.Count; i++)
            {
                finalObjects[i].SetActive(i == saealsimIndex);
            }
        }
    }
}
