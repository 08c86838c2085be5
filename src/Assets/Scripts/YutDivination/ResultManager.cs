/*
 * Builds the final divination screen from the result texts and a description. Each image's sprite
 * is looked up from its result text and faded in, each one starting 0.5 seconds after the
 * previous. The description is sized to its text, capped at 600, and faded in after 1.5 seconds.
 * Both fades run as coroutines on this component.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace YutDivination
{
    public class ResultManager : MonoBehaviour
    {
        public Sprite[] resultSprites;
        public Image[] resultImages;
        public TextMeshProUGUI descriptionText;

        void Start()
        {
        }

        private void SetDescriptionText(string resultDescription)
        {
            descriptionText.text = resultDescription;

            // Forcing the canvas and mesh to rebuild makes preferredWidth reflect the new text in
            // this same frame.
            Canvas.ForceUpdateCanvases(); // Canvas 강제 업데이트
            descriptionText.ForceMeshUpdate();

            var preferredWidth = descriptionText.preferredWidth;
            var rectTransform = descriptionText.GetComponent<RectTransform>();
            // A preferred width of 430 is kept as is, while 820 is capped at 600.
            var width = Mathf.Min(preferredWidth, 600);




            rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
        }

        public void SetData(TextMeshProUGUI[] results, string resultDescription)
        {
            // 이미지 세팅
            for (int i = 0; i < resultImages.Length; i++)
            {
                // Results are read by image index, so `results` needs at least as many entries as
                // `resultImages`.
                int sp = GetSpriteIndexFromResult(results[i].text);
                // The delays run 0, 0.5, 1.0 and so on, so the images appear one after another.
                StartCoroutine(FadeInImage(resultImages[i], resultSprites[sp], i * 0.5f));
            }

            // 결과 설명 저장
            SetDescriptionText(resultDescription);
            StartCoroutine(FadeInDescription(1.5f));


        }

        private int GetSpriteIndexFromResult(string result)
        {
            // Unknown text logs a warning and falls back to index 0, the 도 sprite.
            switch (result.Trim()) // 앞뒤 공백 제거
            {
                case "도":
                    return 0;
                case "개":
                    return 1;
                case "걸":
                    return 2;
                case "윷":
                    return 3;
                case "모":
                    return 4;
                default:
                    Debug.LogWarning("알 수 없는 결과값: " + result);
                    return 0;
            }
        }


        private IEnumerator FadeInDescription(float delay)
        {
            CanvasGroup descriptionCanvasGroup = descriptionText.GetComponent<CanvasGroup>();

            // Hidden immediately so the description stays invisible during the delay. A
            // CanvasGroup must be on the description object.
            descriptionCanvasGroup.alpha = 0;

            yield return new WaitForSeconds(delay); // 효과 간의 간격을 두기 위해 지연 추가

            // 페이드 인 효과 구현
            float elapsedTime = 0f;
            float duration = 1f; // 페이드 인 시간
            while (elapsedTime < duration)
            {
                descriptionCanvasGroup.alpha = Mathf.Lerp(0, 1, elapsedTime / duration);
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            // The loop stops before the ratio reaches 1, so full opacity is set explicitly.
            descriptionCanvasGroup.alpha = 1f; // 최종 투명도 보장
        }

        private IEnumerator FadeInImage(Image image, Sprite sprite, float delay)
        {
            // 이미지를 완전히 투명하게 설정
            image.color = new Color(image.color.r, image.color.g, image.color.b, 0);

            Color targetColor = new Color(image.color.r, image.color.g, image.color.b, 1); // 최종 색상

            yield return new WaitForSeconds(delay); // 효과 간의 간격을 두기 위해 지연 추가

            // 이미지 스프라이트 변경
            image.sprite = sprite;

            // 페이드 인 효과 구현
            float elapsedTime = 0f;
            float duration = 1f; // 페이드 인 시간
            // Its alpha is already 0 from above, so the lerp fades only the alpha up to 1.
            Color originalColor = image.color; // 원래 색상 저장
            while (elapsedTime < duration)
            {
                image.color = Color.Lerp(originalColor, targetColor, elapsedTime / duration); // 색상 변경
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            image.color = targetColor; // 최종 색상 보장
        }



    }
}
