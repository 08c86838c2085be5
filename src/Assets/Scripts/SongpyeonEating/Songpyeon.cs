using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SongpyeonEating
{
    /// <summary>
    /// One falling piece. Initialize must run before its first Update, because rectTransform,
    /// gameController and canvasGroup are set only there.
    /// </summary>
    public class Songpyeon : MonoBehaviour
    {
        public enum SongpyeonType // 3가지 타입 송편 0(정상송편), 1(나쁜송편), 2(좋은송편 - 미사용중)
        {
            Normal = 0,
            Bad = 1,
            Good = 2
        }
        public Sprite[] sprites; // 송편 스프라이트
        public Sprite[] fungusSprites; // 곰팡이 스프라이트
        public Image image; // 송편
        public Image[] fungus; // 곰팡이 0~3

        private float fallSpeed; //송편 낙하 스피드
        private Transform characterTransform; // 캐릭터 위치
        private GamePlay gameController; // 인게임 호출
        private RectTransform rectTransform;
        private SongpyeonType songpyeonType; // 위에 선언한 3가지 타입 송편
        private bool isFading;
        private CanvasGroup canvasGroup;

        // 송편 초기화 (생성 시)
        public void Initialize(float speed, Transform character, GamePlay controller, SongpyeonType type)
        {
            fallSpeed = speed;
            characterTransform = character;
            gameController = controller;
            rectTransform = GetComponent<RectTransform>();
            songpyeonType = type;
            // sprites must not be empty. The int overload of Random.Range excludes the upper
            // bound, so any index it returns is valid.
            int randomIndex = Random.Range(0, sprites.Length);
            image.sprite = sprites[randomIndex];
            // The fungus container, the parent of fungus[0], is shown only for Bad pieces.
            fungus[0].transform.parent.gameObject.SetActive(type == SongpyeonType.Bad);

            if (type == SongpyeonType.Bad)
            {
                CreateFungus();
            }

            // 페이드 아웃 시 필요
            canvasGroup = GetComponent<CanvasGroup>();

            // CanvasGroup이 없다면 추가
            if (canvasGroup == null)
            {
                // The fade-out needs a CanvasGroup, so one is added when the prefab lacks it.
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }

        void Update()
        {
            // A coroutine runs synchronously up to its first yield, so isFading is already true
            // when StartCoroutine returns. The miss is therefore reported only once, and the piece
            // stops falling.
            if (!isFading)
            {
                // Falls at fallSpeed anchored units per second.
                rectTransform.anchoredPosition += Vector2.down * fallSpeed * Time.deltaTime; // 송편 떨어짐

                // Y 좌표가 특정 기준 이하일 경우 (캐릭터가 못 먹은 상태)
                if (rectTransform.anchoredPosition.y < -460)
                {
                    // 투명화 코루틴 호출
                    StartCoroutine(FadeOutAndDestroy());

                    // 점수 처리
                    gameController.OnSongpyeonMissed(this);

                    // BoxCollider2D 비활성화
                    GetComponent<BoxCollider2D>().enabled = false;
                }
            }
        }

        // 떨어지는 도중 자연스럽게 투명화시키고 파괴하는 함수
        private IEnumerator FadeOutAndDestroy()
        {
            isFading = true; // 투명화 중 상태 활성화

            float elapsedTime = 0f; // 경과 시간
            float duration = 0.5f; // 투명화 시간 (0.5초)
            float startAlpha = canvasGroup.alpha; // 현재 알파값

            // 투명화
            while (elapsedTime < duration)
            {
                canvasGroup.alpha = Mathf.Lerp(startAlpha, 0, elapsedTime / duration); // 알파값 점차 감소
                elapsedTime += Time.deltaTime; // 시간 경과 갱신
                yield return null;
            }

            // The piece is destroyed about one second after the miss: 0.5 s of fading plus this
            // 0.5 s wait.
            yield return new WaitForSeconds(0.5f); // 다음 단계까지 대기
            Destroy(gameObject); // 게임 오브젝트 파괴
        }

        // 캐릭터랑 부딪혔을 시 호출함수
        private void OnTriggerEnter2D(Collider2D other) 
        {
            // Only the exact transform passed in as the character counts, so its collider must sit
            // on that object.
            if (other.transform == characterTransform)
            {
                gameController.OnEatingSongpyeon(this);
                Destroy(gameObject);

            }
        }
        public SongpyeonType GetSongpyeonType() // 초기화(Initialize) 때 지정된 송편 타입 반환
        {
            return songpyeonType;
        }

        private void CreateFungus() // 곰팡이 생성
        {
            // The int Random.Range excludes 4, giving 2 or 3 fungus. The fungus array needs at
            // least 3 entries.
            int fungusCount = Random.Range(2, 4); // 2~3개 생성

            // 생성된 곰팡이 위치를 확인하기 위한 리스트
            List<Vector2> fungusPositions = new List<Vector2>();

            for (int i = 0; i < fungusCount; i++)
            {
                SetupFungus(i, fungusPositions); // 곰팡이 초기화
            }

            // 남은 곰팡이 비활성화
            for (int i = fungusCount; i < fungus.Length; i++)
            {
                // Entries beyond fungusCount are hidden, so a 3-slot array shows exactly 2 or 3.
                fungus[i].gameObject.SetActive(false);
            }
        }
        private void SetupFungus(int index, List<Vector2> positions)
        {
            fungus[index].gameObject.SetActive(true);

            // 랜덤 스프라이트 선택
            fungus[index].sprite = fungusSprites[Random.Range(0, fungusSprites.Length)];

            // 곰팡이 크기 변경 범위 0.7~1.0
            float scale = Random.Range(0.7f, 1f);
            fungus[index].transform.localScale = new Vector3(scale, scale, 1f);

            // 랜덤 위치 생성
            Vector2 randomPosition = GetValidFungusPosition(positions, scale);
            // Each later fungus is spaced against every position stored here.
            positions.Add(randomPosition); // 생성한 위치를 리스트에 추가
            fungus[index].rectTransform.anchoredPosition = randomPosition;
        }
        private Vector2 GetValidFungusPosition(List<Vector2> existingPositions, float scale)
        {
            // Candidates lie in an 80 by 60 box around the piece's centre.
            Vector2 newPosition;
            bool isValid;
            int attempts = 0; // 무한 루프 방지용

            // 곰팡이가 겹치지 않도록 위치 생성 시도
            do
            {
                isValid = true;
                // 랜덤 위치 생성 (일정 범위 내)
                newPosition = new Vector2(Random.Range(-40f, 40f), Random.Range(-30f, 30f));

                // 기존 곰팡이 위치와의 거리 확인 => 현재 곰팡이 크기 고려
                foreach (Vector2 pos in existingPositions)
                {
                    // Only the new fungus's scale is used. A scale of 0.7 gives 34 units minimum
                    // distance, and 1.0 gives 40.
                    float minDistance = 40 * (scale + 1) / 2f;  // 이미지 크기에 따라 최소 거리 조정
                    if (Vector2.Distance(newPosition, pos) < minDistance)
                    {
                        isValid = false;
                        break;
                    }
                }
                attempts++;
            }
            while (!isValid && attempts < 30); // 최대 30번 시도

            // After 30 tries the last candidate is returned even if it still overlaps.
            return newPosition;
        }


    }
}
