/*
 * Moves one falling item of a given kind down a UI canvas and reports what happens to it to
 * GamePlay. GamePlay instantiates the prefab and calls Initialize, which sets the RectTransform
 * and controller that Update reads. Each frame the item drops by the controller's current fall
 * speed. Below y = -500 it reports a miss, disables its collider, and fades out through a
 * CanvasGroup before destroying itself. Touching the character's collider instead reports a catch
 * and destroys the item at once.
 */
using System.Collections;
using UnityEngine;

namespace FrogEating
{
    public class FrogEgg : MonoBehaviour
    {
        public enum FrogEggType
        {
            GreenEgg, // 개구리알
            GoldenEgg, // 황금개구리알
            GreenFrog, // 개구리
            RedFrog, // 빨간개구리
            Tadpole, // 올챙이
        }

        public GameObject[] typeVisuals; // 각 타입에 따른 시각적 요소(인덱스는 FrogEggType와 일치)
        private Transform characterTransform;
        private GamePlay gameController;
        private RectTransform rectTransform;
        private FrogEggType frogEggType;
        private bool isFading = false;
        private CanvasGroup canvasGroup;       // 페이드 아웃용
        
        public void Initialize(Transform character, GamePlay controller, FrogEggType type)
        {
            characterTransform = character;
            gameController = controller;
            rectTransform = GetComponent<RectTransform>();
            frogEggType = type;
            
            int typeIndex = (int)type;
            
            // 비주얼 인덱스 유효성 검사
            if (typeVisuals == null || typeVisuals.Length == 0)
            {
                Debug.LogWarning($"FrogEgg: typeVisuals가 비어 있습니다. ({type})");
            }
            else if (typeIndex < 0 || typeIndex >= typeVisuals.Length)
            {
                Debug.LogWarning($"FrogEgg: {type}에 해당하는 비주얼 인덱스가 없습니다. 인덱스: {typeIndex}, 배열 길이: {typeVisuals.Length}");
            }
            else
            {
                // 모든 비주얼을 비활성화한 후 해당 비주얼만 활성화
                for (int i = 0; i < typeVisuals.Length; i++)
                {
                    if (typeVisuals[i] != null)
                    {
                        typeVisuals[i].SetActive(i == typeIndex);
                    }
                }
            }
            
            // The fade coroutine reads and writes this group's alpha, so one is added when the
            // prefab lacks it.
            canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }

        private void Update()
        {
            // 페이드 아웃 중일 때는 낙하 정지
            if (!isFading)
            {
                // 낙하 속도를 Time.deltaTime에 맞춰 픽셀 단위 이동으로 변경
                rectTransform.anchoredPosition += Vector2.down * gameController.GetCurrentFallSpeed() * Time.deltaTime;

                if (rectTransform.anchoredPosition.y < -500f)  // 화면 아래로 떨어질 경우
                {
                    // StartCoroutine runs the coroutine up to its first yield at once. That sets
                    // isFading to true right away, so later frames cannot enter this branch and
                    // start a second fade.
                    StartCoroutine(FadeOutAndDestroy()); // fade-out 후 파괴

                    gameController.OnFrogEggMissed(this); // 떨어진 알 처리
                    
                    GetComponent<BoxCollider2D>().enabled = false; // 충돌 방지
                }
            }
        }

        private IEnumerator FadeOutAndDestroy()
        {
            isFading = true;
            float elapsedTime = 0f;
            float duration = 0.5f; // 페이드 아웃 지속 시간
            float startAlpha = canvasGroup.alpha;

            while (elapsedTime < duration)
            {
                canvasGroup.alpha = Mathf.Lerp(startAlpha, 0f, elapsedTime / duration);
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            
            // After the alpha ramp the item stays transparent for another half second. Destruction
            // therefore comes about one second after the miss.
            yield return new WaitForSeconds(0.5f);

            Destroy(gameObject); // 알 오브젝트 파괴
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // This matches only when the collider sits on the character object itself, not on a
            // child of it.
            if (other.transform == characterTransform)
            {
                gameController.OnEatingFrogEgg(this);
                Destroy(gameObject); // 알 오브젝트 파괴
            }
        }
        
        public FrogEggType GetFrogEggType()
        {
            return frogEggType;
        }
        
    }
}
