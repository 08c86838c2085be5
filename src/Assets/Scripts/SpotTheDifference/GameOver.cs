/*
 * Shows either the success or the failure effect, depending on whether GamePlay reports the
 * mission cleared. Both are hidden first so that only one is active after ShowResult.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpotTheDifference
{
    public class GameOver : MonoBehaviour
    {
        public GameObject successEffectObject;
        public GameObject failEffectObject;
        internal void ShowResult()
        {
            successEffectObject.gameObject.SetActive(false);
            failEffectObject.gameObject.SetActive(false);
            bool isSuccess = GameManager.instance.gamePlay.IsMissionCleared();
            if (isSuccess)
            {
                successEffectObject.gameObject.SetActive(true);
            }
            else
            {
                failEffectObject.gameObject.SetActive(true);
            }
        }
    }
}
