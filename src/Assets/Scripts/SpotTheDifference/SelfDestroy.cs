/*
 * Fades a UI object out after a delay and then destroys it. After one second, the CanvasGroup
 * alpha is lerped to zero over fadeDuration seconds, and then the GameObject is removed.
 */
using UnityEngine;

namespace SpotTheDifference
{
    public class SelfDestroy : MonoBehaviour
    {
        public float fadeDuration = 0.5f;
        private CanvasGroup canvasGroup;

        void Start()
        {
            // The object must carry a CanvasGroup, because the fade writes its alpha.
            canvasGroup = GetComponent<CanvasGroup>();
            StartCoroutine(FadeOutAndDestroy());
        }

        private System.Collections.IEnumerator FadeOutAndDestroy()
        {
            float startAlpha = canvasGroup.alpha;
            float elapsed = 0f;
            yield return new WaitForSeconds(1f);
            while (elapsed < fadeDuration)
            {
                elapsed += Time.deltaTime;
                // On the last frame elapsed / fadeDuration goes past 1, but Lerp clamps it, so
                // alpha ends at exactly 0.
                canvasGroup.alpha = Mathf.Lerp(startAlpha, 0f, elapsed / fadeDuration);
                yield return null;
            }
            Destroy(gameObject);
        }
    }
}
