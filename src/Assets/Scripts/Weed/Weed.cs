/*
 * Drives one weed image through its life. StartLifeCycle must be called because Start does
 * nothing; it picks a random sprite, resets scale and alpha, and starts LifeCycle. LifeCycle fades
 * the image in over one second, snaps it to full size and waits a random 2–5 seconds. It then runs
 * Die, which fades the image out over fadeOutDuration and destroys the object. OnCut interrupts
 * any stage and runs the cut form of Die, which swaps to the last sprite and drifts up and right
 * while fading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Weed
{
    public class Weed : MonoBehaviour
    {
        public List<Sprite> weedSpriteList;
        private enum WeedState { Spawning, Growing, Living, Dying }
        private UnityEngine.UI.Image image;
        private Vector3 targetScale;
        private Vector3 initialScale = new Vector3(0.2f, 0.2f, 0.2f);
        private float growthDuration = 5f;
        private float fadeOutDuration = 1f;
        private float lifeDuration = 0;




        void Start()
        {

        }

        public void StartLifeCycle()
        {
            image = GetComponent<Image>();
            // With int arguments Random.Range excludes the upper bound, so the last sprite is
            // never chosen here; Die uses it as the cut image.
            image.sprite = weedSpriteList[Random.Range(0, weedSpriteList.Count - 1)];
            image.SetNativeSize();
            transform.localScale = initialScale;
            // Alpha 0 hides the weed until the fade-in, and LifeCycle then sets the color to
            // white.
            image.color = new Color(0, 1, 0, 0);
            targetScale = new Vector3(1f, 1f, 1f);
            // The float overload of Random.Range picks a lingering time between 2 and 5 seconds.
            lifeDuration = Random.Range(2f, 5f);
            StartCoroutine(LifeCycle());
        }

        IEnumerator LifeCycle()
        {
            float elapsedTime = 0f;
            while (elapsedTime < 1f)
            {
                elapsedTime += Time.deltaTime;
                // Lerp clamps t, so alpha stops at 1 even if the last frame overshoots one second.
                float t = Mathf.Lerp(0f, 1f, elapsedTime);
                image.color = new Color(1f, 1f, 1f, t);
                yield return null;
            }
            image.color = Color.white;
            transform.localScale = Vector3.one;

            yield return new WaitForSeconds(lifeDuration);

            StartCoroutine(Die(false));
        }
        IEnumerator Die(bool isCut)
        {
            float elapsedTime = 0f;
            Sprite cutImage = weedSpriteList[weedSpriteList.Count - 1];
            while (elapsedTime < fadeOutDuration)
            {
                elapsedTime += Time.deltaTime;
                // Alpha falls from 1 to 0 as elapsed time goes from 0 to fadeOutDuration.
                float t = Mathf.Lerp(1f, 0f, elapsedTime / fadeOutDuration);
                image.color = new Color(1f, 1f, 1f, t);
                if (isCut == true)
                {
                    image.sprite = cutImage;
                    image.SetNativeSize();
                    // Moves by (50, 80) units per second, scaled by frame time.
                    transform.position += new Vector3(50f, 80f) * Time.deltaTime;
                }
                yield return null;
            }
            Destroy(gameObject);
        }

        public void OnCut()
        {
            // Disabling the collider keeps a second cut from restarting the death.
            GetComponent<BoxCollider2D>().enabled = false;
            // Stops LifeCycle or an uncut Die so that only the cut fade runs.
            StopAllCoroutines();
            StartCoroutine(Die(true));
        }
        // Update is called once per frame
        void Update()
        {

        }
    }

}
