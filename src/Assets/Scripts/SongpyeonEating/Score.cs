using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace SongpyeonEating
{
    /// <summary>
    /// Floating score popup. SetScore must be called after instantiation because it fetches the
    /// text and starts the animation.
    /// </summary>
    public class Score : MonoBehaviour
    {

        private TextMeshProUGUI scoreText;
        private Vector3 moveVector = new Vector3(0f, 1f, 0f);
        private float moveSpeed = 100f;
        private float destroyTime = 1f;

        void Start()
        {
        }

        public void SetScore(int score)
        {
            scoreText = GetComponent<TextMeshProUGUI>();

            // 플러스 마이너스 있을 시 표시값 변경
            if (score >= 0)
            {
                // Zero and positive values get a leading "+". Negatives already carry "-".
                scoreText.text = "+" + score.ToString();
            }
            else
            {
                scoreText.text = score.ToString();
            }

            StartCoroutine(ScoreAnimation());
        }

        /// <summary>
        /// Rises about 100 units per second while alpha falls from 1 to 0 over destroyTime (1 s),
        /// then destroys itself.
        /// </summary>
        private IEnumerator ScoreAnimation()
        {
            // 텍스트의 현재 색상을 가져옴
            Color textColor = scoreText.color;

            // 페이드 아웃 효과를 위한 시간 경과
            float elapsedTime = 0f;

            // destroyTime 동안 텍스트가 위로 이동하며 페이드 아웃
            while (elapsedTime < destroyTime)
            {
                // 이동
                GetComponent<RectTransform>().Translate(moveVector * moveSpeed * Time.deltaTime);

                // 알파 값을 서서히 낮추는 방식으로 색상을 업데이트
                textColor.a = Mathf.Lerp(1f, 0f, elapsedTime / destroyTime);

                // 텍스트 색상 변경
                scoreText.color = textColor;

                // 시간 경과에 따라 경과 시간 갱신
                elapsedTime += Time.deltaTime;

                // 다음 프레임까지 대기
                yield return null;
            }

            // destroyTime 후에 오브젝트 삭제
            Destroy(gameObject);
        }

        void Update()
        {
        }
    }
}
