using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ApplePicking
{
    /// <summary>
    /// A UI apple that ends in exactly one of two ways: it is picked or it expires. The isPicked
    /// and isExpired flags make the first outcome block the other.
    /// </summary>
    public class Apple : MonoBehaviour, IPointerDownHandler
    {
        // 사과 타입 열거형
        public enum AppleType
        {
            Normal,   // 일반 사과
            Golden,   // 황금 사과
            Rotten    // 썩은 사과
        }

        // 일반 사과 스프라이트
        public Sprite[] normalSprites;

        // 황금 사과 스프라이트
        public Sprite[] goldenSprites;

        // 썩은 사과 스프라이트
        public Sprite[] rottenSprites;
        public Image image;

        private GamePlay gameController;  // 게임 컨트롤러 참조
        private RectTransform rectTransform;  // 사과의 RectTransform
        public AppleType appleType;  // 사과 타입
        /// <summary>
        /// This default is always replaced by the value passed to Initialize.
        /// </summary>
        private float lifetime = 5f;  // 사과 생명 주기 (5초 후 사라짐)
        /// <summary>
        /// Despite the name, this is the fall rate in anchored units per second. Over the 1-second
        /// fade the apple drops 100 units.
        /// </summary>
        private float fadeOutSpeed = 100f;  // 아래로 떨어지는 속도
        private bool isPicked = false;  // 사과가 이미 터치되었는지 여부
        private bool isExpired = false;  // 사과가 이미 만료되었는지 여부
        private CanvasGroup canvasGroup;  // 투명도 조절을 위한 CanvasGroup
        private float elapsedLifetime = 0f;  // 경과 시간을 추적하는 변수

        // 사과 초기화 함수 (타입 설정 및 수명 설정)
        public void Initialize(GamePlay controller, AppleType type, float lifetime)
        {
            gameController = controller;
            rectTransform = GetComponent<RectTransform>();
            appleType = type;
            this.lifetime = lifetime;
            // Resetting these lets Initialize be called again on the same object and start a fresh
            // lifetime.
            elapsedLifetime = 0f;  // 경과 시간 초기화
            isPicked = false;  // 초기화 시 터치 상태 초기화
            isExpired = false;  // 초기화 시 만료 상태 초기화

            // 이미지 설정
            if (image != null)
            {
                // If the array for the type is null or empty, the image keeps whatever sprite it
                // already had.
                Sprite selectedSprite = null;

                switch (type)
                {
                    case AppleType.Normal:
                        if (normalSprites != null && normalSprites.Length > 0)
                        {
                            selectedSprite = normalSprites[Random.Range(0, normalSprites.Length)];
                        }
                        break;
                    case AppleType.Golden:
                        if (goldenSprites != null && goldenSprites.Length > 0)
                        {
                            selectedSprite = goldenSprites[Random.Range(0, goldenSprites.Length)];
                        }
                        break;
                    case AppleType.Rotten:
                        if (rottenSprites != null && rottenSprites.Length > 0)
                        {
                            selectedSprite = rottenSprites[Random.Range(0, rottenSprites.Length)];
                        }
                        break;
                }

                if (selectedSprite != null)
                {
                    image.sprite = selectedSprite;
                }
            }

            // CanvasGroup 찾기
            canvasGroup = GetComponent<CanvasGroup>();
            // Both fade coroutines stop at once when there is no CanvasGroup, so one is added
            // here.
            if (canvasGroup == null)
            {
                // CanvasGroup이 없다면 추가
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }

        private void Update()
        {
            // 사과가 이미 터치되었거나 만료된 경우 여기서 아무 작업도 하지 않음
            if (isPicked || isExpired) return;

            // 경과 시간 추적
            elapsedLifetime += Time.deltaTime;

            // 사과의 수명이 다하면 아래로 서서히 떨어지며 사라짐
            if (elapsedLifetime >= lifetime)
            {
                // Set before notifying the controller so Update never reports expiry twice and
                // later taps are ignored.
                isExpired = true; // 사과가 만료됨
                gameController.OnAppleExpired(this); // 만료 시 GamePlay에 알림

                // gameObject가 비활성화되지 않은 상태에서만 코루틴 실행
                if (gameObject.activeSelf)
                {
                    StartCoroutine(FadeOutAndMoveDown()); // 서서히 사라지면서 내려감
                }
                else
                {
                    Destroy(gameObject); // gameObject가 비활성화되었으면 바로 삭제
                }
            }
        }

        // 사과를 터치했을 때 처리되는 함수
        public void OnPointerDown(PointerEventData eventData)
        {
            if (isPicked || isExpired || !gameObject.activeSelf) return; // 이미 터치된 사과는 처리하지 않음

            // Set before the controller call so a second pointer-down on the same apple is
            // ignored.
            isPicked = true;  // 터치 상태로 설정

            // gameObject가 비활성화되지 않은 상태에서만 코루틴 실행
            if (gameObject.activeSelf)
            {
                // If the object is inactive, no fade runs and this method does not destroy the
                // object.
                StartCoroutine(FadeOutAndDestroy());  // 터치되면 서서히 사라짐
            }

            gameController.OnPickingApple(this);  // GamePlay 스크립트로 터치 이벤트 전달
        }

        // 사과가 터치된 후 서서히 사라지는 코루틴
        private IEnumerator FadeOutAndDestroy()
        {
            float elapsedTime = 0f;
            float duration = 0.3f; // 사라지는 시간

            // Unity's null check on gameObject is also true for a destroyed object.
            if (this.gameObject == null || !this.gameObject.activeSelf || canvasGroup == null) yield break;

            float startAlpha = canvasGroup.alpha;

            while (elapsedTime < duration)
            {
                // gameObject가 null인지와 활성화 상태를 다시 확인
                if (this.gameObject == null || !this.gameObject.activeSelf || canvasGroup == null)
                {
                    yield break; // gameObject가 삭제되었으면 코루틴 중단
                }

                // 점차 투명하게 만듦
                canvasGroup.alpha = Mathf.Lerp(startAlpha, 0f, elapsedTime / duration);

                // 시간 흐름
                elapsedTime += Time.deltaTime;

                // 매 프레임마다 대기
                yield return null;
            }

            // 완전히 사라진 후 오브젝트 삭제
            if (this.gameObject != null)
            {
                Destroy(this.gameObject);
            }
        }

        // 사과가 만료된 후 서서히 사라지고 내려가는 코루틴
        private IEnumerator FadeOutAndMoveDown()
        {
            float elapsedTime = 0f;
            float duration = 1f; // 사라지는 시간

            if (this.gameObject == null || !this.gameObject.activeSelf || canvasGroup == null || rectTransform == null) yield break;

            float startAlpha = canvasGroup.alpha;
            Vector2 startPosition = rectTransform.anchoredPosition;

            while (elapsedTime < duration)
            {
                // gameObject가 null인지와 활성화 상태를 다시 확인
                if (this.gameObject == null || !this.gameObject.activeSelf || canvasGroup == null || rectTransform == null)
                {
                    yield break; // gameObject가 삭제되었으면 코루틴 중단
                }

                // 투명도 조절
                canvasGroup.alpha = Mathf.Lerp(startAlpha, 0f, elapsedTime / duration);

                // 아래로 이동
                rectTransform.anchoredPosition = new Vector2(startPosition.x, startPosition.y - fadeOutSpeed * elapsedTime);

                // 시간 흐름
                elapsedTime += Time.deltaTime;

                // 매 프레임마다 대기
                yield return null;
            }

            // 완전히 사라진 후 오브젝트 삭제
            if (this.gameObject != null)
            {
                Destroy(this.gameObject);
            }
        }

        // 현재 사과의 타입을 반환하는 함수 추가
        public AppleType GetAppleType()
        {
            return appleType;
        }

    }
}
