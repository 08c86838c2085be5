/*
 * Floating score popup: SetScore writes the value with a sign, such as '+10' or '-5', and starts a
 * one-second animation that moves the text upward at 100 units per second while fading it, then
 * destroys the object. SetScore must run after instantiation, because it is where the text
 * component is fetched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace ApplePicking
{
    public class Score : MonoBehaviour
    {
        private Vector3 moveVector = Vector3.up;
        private float moveSpeed = 100f;
        private float destroyTime = 1f;


        private TextMeshProUGUI scoreText;

        private void Start()
        {

        }

        public void SetScore(int score)     // 점수 업데이트
        {
            scoreText = GetComponent<TextMeshProUGUI>();

            if (score >= 0) { scoreText.text = "+" + score.ToString(); }
            else { scoreText.text = score.ToString(); }
            StartCoroutine(ScoreAnimation());
        }

        private IEnumerator ScoreAnimation()
        {
            Color color = scoreText.color;  // 점수 텍스트 색상

            float elapsedTime = 0f;

            while (elapsedTime < destroyTime)
            {
                transform.GetComponent<RectTransform>().Translate(moveVector * moveSpeed * Time.deltaTime);   // 텍스트 위로 이동
                // Alpha runs from 1 to 0 whatever alpha the text colour started with.
                color.a = Mathf.Lerp(1f, 0f, elapsedTime / destroyTime);
                scoreText.color = color;

                elapsedTime += Time.deltaTime;

                yield return null;
            }

            Destroy(gameObject);
        }

        private void Update()
        {

        }

    }
}
