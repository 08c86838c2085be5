/*
 * Floating score popup. SetScore writes the signed value and starts a coroutine that moves the
 * text up 100 units per second while fading its alpha from 1 to 0 over one second, then destroys
 * the object. SetScore must be called, because the text component is only fetched there.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

namespace JegiKick
{
    public class Score : MonoBehaviour
    {
        TextMeshProUGUI scoreText;
        Vector3 moveVector = Vector3.up;
        float moveSpeed = 100f;
        float destroyTime = 1f;
        void Start()
        {
        }

        public void SetScore(int score)
        {
            scoreText = GetComponent<TextMeshProUGUI>();

            // Zero and positive values get "+", so 30 shows as "+30"; negative values keep their
            // own minus sign.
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
            float elapsedTime = 0f;

            while (elapsedTime < destroyTime)
            {
                GetComponent<RectTransform>().Translate(moveVector * moveSpeed * Time.deltaTime);
                // At 0.5 seconds the alpha is 0.5. The last frame drawn still has a small alpha
                // above 0 before Destroy.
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
