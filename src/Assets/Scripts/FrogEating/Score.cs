/*
 * Shows a floating score label that rises and fades out over destroyTime seconds, then destroys
 * its own object. SetScore must be called to start it: it fetches the text component, formats the
 * score and launches the coroutine.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace FrogEating
{
    public class Score : MonoBehaviour
    {
        private TextMeshProUGUI scoreText;
        private Vector3 moveVector = Vector3.up;
        private float moveSpeed = 100f;
        private float destroyTime = 1f;

        void Start()
        {

        }

        public void SetScore(int score)
        {
            scoreText = GetComponent<TextMeshProUGUI>();
            // Zero also gets a plus sign, so 0 shows as +0, while negative values already carry
            // their own minus sign.
            if (score >= 0)
            {
                scoreText.text = "+" + score.ToString();
            }
            else
            {
                scoreText.text = score.ToString();
            }

            StartCoroutine(ScoreAnimation());
        }
        IEnumerator ScoreAnimation()
        {
            Color textColor = scoreText.color;

            float elapsedTime = 0;
            while (elapsedTime < destroyTime)
            {
                transform.GetComponent<RectTransform>().Translate(moveVector * moveSpeed * Time.deltaTime);
                // Alpha falls linearly, so with the default one second it is 0.5 at the halfway
                // point.
                textColor.a = Mathf.Lerp(1, 0, elapsedTime / destroyTime);
                scoreText.color = textColor;
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            Destroy(gameObject);
        }
        void Update()
        {

        }
    }
}
