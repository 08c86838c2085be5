/*
 * Runs one round of apple picking: after an optional countdown a spawn loop drops apples at random
 * points inside the spawn areas, while Update advances the clock, drains a gauge and refreshes the
 * texts. Apples report back through OnPickingApple and OnAppleExpired, which keep activeApples in
 * step with the screen and change score, gauge or hearts. The round ends when the gauge reaches 0
 * or the last heart is lost; OnEndClear then stops both coroutines and destroys apples and score
 * popups before GameManager changes state. Apple lifetime and gauge drain tighten as elapsed time
 * grows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ApplePicking
{
    public class GamePlay : MonoBehaviour
    {
        public TextMeshProUGUI timeText;
        public TextMeshProUGUI scoreText;
        
        [Header("난이도 테스트 (옵션)")]
        public TextMeshProUGUI difficultyDebugLabel;
        
        public GameObject[] hearts;
        public Slider gaugeBar;                       // 게이지 바
        public TextMeshProUGUI gaugeValueText;            // 게이지 값 텍스트

        /// <summary>
        /// Seconds between spawn ticks; replaced by the settings file value when SetSetting
        /// receives one above 0.
        /// </summary>
        public float spawnInterval = 1.0f;              // 사과 생성 간격
        public bool useCountdown = true;                // 카운트다운을 사용할지 여부

        public GameObject appleUIPrefab;                // Apple 프리팹
        public RectTransform canvasTransform;           // UI 캔버스의 트랜스폼
        public RectTransform[] appleSpawnAreas;         // UI 캔버스의 사과 생성 영역 (RectTransform 배열)
        private int score;
        private float elapsedTime;
        /// <summary>
        /// Shown on the slider from 0 to 100; picks clamp it into that range, and the drain in
        /// Update ends the round when it reaches 0.
        /// </summary>
        private float gaugeValue = 100f;
        private bool gameStarted = false;
        /// <summary>
        /// Index of the last heart still shown; -1 means every heart is gone.
        /// </summary>
        private int currentHeartIndex;
        /// <summary>
        /// Apples are added on spawn and removed when picked or expired; the spawn loop counts them
        /// to enforce the cap.
        /// </summary>
        private List<Apple> activeApples = new List<Apple>();  // 현재 활성화된 사과를 추적

        /// <summary>
        /// Caps Normal and Rotten apples together; Golden apples do not count toward it.
        /// </summary>
        private const int MAX_NORMAL_APPLES = 20;      // 한 번에 떨어지는 일반 사과 최대 개수
        /// <summary>
        /// Starts at 0, so the first Golden apple appears at the first spawn tick once elapsedTime
        /// reaches 30 s.
        /// </summary>
        private float lastGoldenAppleTime = 0f;        // 마지막 황금사과 생성 시간
        private const float GOLDEN_APPLE_INTERVAL = 30f; // 황금사과 생성 주기
        private const float INITIAL_LIFETIME = 4f;     // 초기 사과 유지 시간
        private const float MIN_LIFETIME = 0.8f;       // 최소 사과 유지 시간
        private const float LIFETIME_DECREASE_INTERVAL = 10f;  // 유지 시간 감소 간격
        private const float LIFETIME_DECREASE_RATE = 0.8f;     // 유지 시간 감소 비율
        private Coroutine spawnAppleCoroutine;

        private void Start()
        {
        }

        public void SetSetting(float spawnInterval)
        {
            // 설정 파일에서 불러온 값이 유효하면 사용
            if (spawnInterval > 0)
                this.spawnInterval = spawnInterval;
        }

        public void StartGame()
        {
            elapsedTime = 0f;
            score = 0;
            gaugeValue = 100f;   // 게이지 초기화
            scoreText.text = score.ToString();
            // Hearts are lost from the end of the array toward its start.
            currentHeartIndex = hearts.Length - 1;
            lastGoldenAppleTime = 0f;
            activeApples.Clear();
            gaugeDecreaseTimer = 0f;

            if (gaugeBar != null)
            {
                gaugeBar.maxValue = 100;
                gaugeBar.minValue = 0;
                gaugeBar.value = 100f;
            }

            if (gaugeValueText != null)
            {
                gaugeValueText.text = Mathf.FloorToInt(gaugeValue).ToString();
                var pos = gaugeValueText.rectTransform.anchoredPosition;
                // The number moves to x 40 once the gauge is 4 or less, otherwise it sits at -15;
                // Update and OnPickingApple apply the same rule.
                pos.x = (gaugeValue <= 4f) ? 40f : -15f;
                gaugeValueText.rectTransform.anchoredPosition = pos;
            }

            foreach (GameObject heart in hearts)
            {
                heart.SetActive(true);
            }

            // Spawning is scheduled only when no round is running; if gameStarted is still true,
            // this call only resets the values above.
            if (!gameStarted)
            {
                if (useCountdown)
                {
                    countdownCoroutine = StartCoroutine(StartGameCountdown());
                }
                else
                {
                    StartGameDirectly();
                }
            }
        }

        private void StartGameDirectly()
        {
            gameStarted = true;
            // Stopping the earlier loop keeps two spawn loops from running at once.
            if (spawnAppleCoroutine != null)
            {
                StopCoroutine(spawnAppleCoroutine);
            }
            spawnAppleCoroutine = StartCoroutine(SpawnApple());
        }

        private IEnumerator StartGameCountdown()
        {
            // Three one-second waits plus one more, so spawning begins four seconds after
            // StartGame.
            for (int i = 3; i > 0; i--)
            {
                yield return new WaitForSeconds(1f);
            }

            yield return new WaitForSeconds(1f);
            StartGameDirectly();
        }

        private IEnumerator SpawnApple()
        {
            while (gameStarted)
            {
                // 매뉴얼이 열려있는 동안 대기
                while (_isManualPaused && gameStarted)
                {
                    // Idles frame by frame while the manual is open; the gameStarted check lets
                    // OnEndClear end the loop even during the pause.
                    yield return null;
                }

                // 현재 일반 사과 개수 체크
                int normalAppleCount = 0;
                foreach (Apple apple in activeApples)
                {
                    // Destroyed apples compare equal to null through Unity's object check and are
                    // skipped.
                    if (apple != null && (apple.GetAppleType() == Apple.AppleType.Normal || apple.GetAppleType() == Apple.AppleType.Rotten))
                    {
                        normalAppleCount++;
                    }
                }
                
                // 최대 20개까지만 생성
                if (normalAppleCount < MAX_NORMAL_APPLES)
                {
                    // 20% 확률로 썩은 사과 생성, 80% 확률로 일반 사과 생성
                    Apple.AppleType currentType = Random.value < 0.2f ? Apple.AppleType.Rotten : Apple.AppleType.Normal;
                    SpawnAppleOfType(currentType);
                }

                // 황금 사과는 30초 간격으로 생성
                if (elapsedTime - lastGoldenAppleTime >= GOLDEN_APPLE_INTERVAL)
                {
                    // The clock used here is the Update-driven elapsedTime, which does not advance
                    // while the manual is open.
                    SpawnAppleOfType(Apple.AppleType.Golden);
                    lastGoldenAppleTime = elapsedTime;
                }

                yield return new WaitForSeconds(spawnInterval);
            }
        }

        // 지정된 타입의 사과를 생성하는 메소드
        private void SpawnAppleOfType(Apple.AppleType type)
        {
            if (appleSpawnAreas != null && appleSpawnAreas.Length > 0)
            {
                // Null entries are filtered out; with no valid area, this call spawns nothing.
                List<RectTransform> validAreas = new List<RectTransform>();
                foreach (var area in appleSpawnAreas)
                {
                    if (area != null)
                    {
                        validAreas.Add(area);
                    }
                }

                if (validAreas.Count > 0)
                {
                    // 랜덤으로 하나의 영역을 선택
                    RectTransform selectedArea = validAreas[Random.Range(0, validAreas.Count)];
                    
                    // 선택된 영역의 경계를 계산
                    float minX = selectedArea.anchoredPosition.x - (selectedArea.rect.width / 2);
                    // Treats the area's anchoredPosition as its centre: centre (0,100) with size
                    // 200×100 gives x in [-100,100] and y in [50,150], used as the apple's
                    // anchored position under canvasTransform.
                    float maxX = selectedArea.anchoredPosition.x + (selectedArea.rect.width / 2);
                    float minY = selectedArea.anchoredPosition.y - (selectedArea.rect.height / 2);
                    float maxY = selectedArea.anchoredPosition.y + (selectedArea.rect.height / 2);
                    
                    // 랜덤 위치 생성
                    float randomX = Random.Range(minX, maxX);
                    float randomY = Random.Range(minY, maxY);
                    Vector2 appleSpawnPos = new Vector2(randomX, randomY);

                    // Apple 프리팹을 Canvas의 하위로 생성
                    GameObject appleUIObject = Instantiate(appleUIPrefab, canvasTransform);
                    appleUIObject.GetComponent<RectTransform>().anchoredPosition = appleSpawnPos;

                    // Apple 컴포넌트 가져와 초기화
                    Apple apple = appleUIObject.GetComponent<Apple>();

                    // 현재 유지 시간 계산
                    float currentLifetime = CalculateLifetime();
                    
                    // 사과 초기화 (타입과 유지 시간 전달)
                    apple.Initialize(this, type, currentLifetime);
                    
                    // 활성화된 사과 추가
                    activeApples.Add(apple);
                }
            }
        }

        private float CalculateLifetime()
        {
            // 10초마다 유지 시간 감소
            int decreaseCount = Mathf.FloorToInt(elapsedTime / LIFETIME_DECREASE_INTERVAL);
            // 4 s times 0.8 for each full 10 s elapsed, floored at 0.8 s: at 25 s the count is 2,
            // giving 4 × 0.64 = 2.56 s; from 80 s, 4 × 0.8^8 ≈ 0.67 s falls below the floor, so
            // 0.8 s is used.
            return Mathf.Max(INITIAL_LIFETIME * Mathf.Pow(LIFETIME_DECREASE_RATE, decreaseCount), MIN_LIFETIME);
        }

        // 게이지 감소 간격 계산 (10초마다 0.1초씩 빨라짐)
        private float GetGaugeDecreaseInterval()
        {
            // Bands are checked from the highest down, so each time falls in exactly one: at 35 s
            // the gauge loses 1 point every 0.7 s.
            if (elapsedTime >= 50f) return 0.5f;      // 50초 이상: 0.5초
            else if (elapsedTime >= 40f) return 0.6f; // 40~50초: 0.6초
            else if (elapsedTime >= 30f) return 0.7f; // 30~40초: 0.7초
            else if (elapsedTime >= 20f) return 0.8f; // 20~30초: 0.8초
            else if (elapsedTime >= 10f) return 0.9f; // 10~20초: 0.9초
            else return 1f;                           // 0~10초: 1초
        }

        // 게이지 감소 간격을 재는 타이머
        private float gaugeDecreaseTimer = 0f;

        private void Update()
        {
            if (!gameStarted)
                return;

            // The pause freezes elapsedTime, the gauge drain and the texts here; apples already on
            // screen run their own Update.
            if (_isManualPaused)
                return; // 매뉴얼이 열려있으면 게임 진행 중지

            elapsedTime += Time.deltaTime;

            // 게이지 감소 로직
            gaugeDecreaseTimer += Time.deltaTime;
            float currentDecreaseInterval = GetGaugeDecreaseInterval();
            
            // Subtracting whole intervals keeps the remainder, so a long frame costs the right
            // number of points: a 2.3 s timer at a 1 s interval drops 2 and leaves 0.3 s.
            while (gaugeDecreaseTimer >= currentDecreaseInterval)
            {
                gaugeDecreaseTimer -= currentDecreaseInterval;
                gaugeValue -= 1f;
            }
            
            // 게이지 바 업데이트
            if (gaugeBar != null)
            {
                gaugeBar.value = gaugeValue;
            }
            
            // 텍스트 업데이트
            if (gaugeValueText != null)
            {
                gaugeValueText.text = Mathf.FloorToInt(gaugeValue).ToString();
                var pos = gaugeValueText.rectTransform.anchoredPosition;
                pos.x = (gaugeValue <= 4f) ? 40f : -15f;
                gaugeValueText.rectTransform.anchoredPosition = pos;
            }

            // 게이지 값이 0이 되면 게임 오버
            if (gaugeValue <= 0)
            {
                // EndGame clears gameStarted, so later frames return at the top; the rest of this
                // frame still writes the time text.
                EndGame();
            }

            int min = Mathf.FloorToInt(elapsedTime / 60);
            int sec = Mathf.FloorToInt(elapsedTime % 60);
            timeText.text = string.Format("나의 기록: {0:00}:{1:00}", min, sec);
            
            // 난이도 테스트 - 설정된 값으로 계산
            if (difficultyDebugLabel != null)
            {
                float calculatedLifetime = CalculateLifetime();
                float calculatedInterval = GetGaugeDecreaseInterval();
                
                // 설정 파일에서 불러온 spawnInterval 사용
                difficultyDebugLabel.text = string.Format(
                    "사과유지시간: {0:F1}초\n" +
                    "게이지감소간격: {1:F1}초/칸\n" +
                    "사과생성간격: {2:F1}초", 
                    calculatedLifetime,
                    calculatedInterval,
                    spawnInterval
                );
            }
        }

        public void IncreaseScore(int addScore, Vector2 position)
        {
            // Negative additions never take the score below 0. scoreText needs an Animator with a
            // ScoreUp trigger, and the popup reuses the given anchored position under
            // scoreParentTransform.
            score = Mathf.Max(0, score + addScore);
            scoreText.text = score.ToString();
            scoreText.GetComponent<Animator>().SetTrigger("ScoreUp");

            if (scoreTextPrefab != null && scoreParentTransform != null)
            {
                GameObject scoreObject = Instantiate(scoreTextPrefab, scoreParentTransform);
                scoreObject.GetComponent<RectTransform>().anchoredPosition = position;
                scoreObject.GetComponent<Score>().SetScore(addScore);
            }
        }

        // 사과를 터치했을 때 호출되는 메소드
        public void OnPickingApple(Apple apple)
        {
            Apple.AppleType appleType = apple.GetAppleType();  // 사과 타입 확인

            // 사과 리스트에서 제거
            if (activeApples.Contains(apple))
            {
                // Removing the apple here frees a slot under the cap at once, before its fade
                // finishes.
                activeApples.Remove(apple);
            }

            // 사과 타입에 따른 점수 처리 및 게이지 회복
            if (appleType == Apple.AppleType.Normal)
            {
                IncreaseScore(10, apple.GetComponent<RectTransform>().anchoredPosition);
                // The clamp holds the gauge at 100 at most, so a Normal pick at 99.5 gives 100.
                gaugeValue = Mathf.Clamp(gaugeValue + 1f, 0f, 100f);  // 일반 사과는 게이지 1 회복
            }
            else if (appleType == Apple.AppleType.Golden)
            {
                IncreaseScore(100, apple.GetComponent<RectTransform>().anchoredPosition);
                gaugeValue = Mathf.Clamp(gaugeValue + 10f, 0f, 100f);  // 황금 사과는 게이지 10 회복
            }
            else if (appleType == Apple.AppleType.Rotten)
            {
                // 썩은 사과는 하트를 잃는 로직
                if (currentHeartIndex >= 0)
                {
                    // Losing the heart at index 0 drops the index to -1 and ends the round.
                    hearts[currentHeartIndex].SetActive(false);
                    currentHeartIndex--;

                    if (currentHeartIndex < 0)
                    {
                        EndGame();
                    }
                }
            }

            // 게이지바와 텍스트 업데이트
            if (gaugeBar != null)
            {
                gaugeBar.value = gaugeValue;
            }
            
            if (gaugeValueText != null)
            {
                gaugeValueText.text = Mathf.FloorToInt(gaugeValue).ToString();
                var pos = gaugeValueText.rectTransform.anchoredPosition;
                pos.x = (gaugeValue <= 4f) ? 40f : -15f;
                gaugeValueText.rectTransform.anchoredPosition = pos;
            }
        }

        // 사과가 사라졌을 때 호출되는 메소드
        public void OnAppleExpired(Apple apple)
        {
            // Expired apples only leave the list; score, gauge and hearts stay as they are.
            if (activeApples.Contains(apple))
            {
                activeApples.Remove(apple);
            }
        }

        private void OnEndClear()
        {
            // 게임 종료 처리를 위한 공통 메서드
            gameStarted = false;
            activeApples.Clear();
            
            if (spawnAppleCoroutine != null)
            {
                StopCoroutine(spawnAppleCoroutine);
                spawnAppleCoroutine = null;
            }

            if (countdownCoroutine != null)
            {
                StopCoroutine(countdownCoroutine);
                countdownCoroutine = null;
            }

            // 캔버스에 생성된 Apple 프리팹만 찾아서 삭제 (AppleTransform 제외)
            for (int i = canvasTransform.childCount - 1; i >= 0; i--)
            {
                // Walks the children backwards and destroys only those with an Apple component,
                // leaving spawn areas and other canvas children in place; Destroy takes effect at
                // the end of the frame.
                Transform child = canvasTransform.GetChild(i);
                // Apple 컴포넌트가 있는 경우에만 삭제
                if (child.GetComponent<Apple>() != null)
                {
                    Destroy(child.gameObject);
                }
            }
            
            // ScoreParent 하위의 ScoreText 프리팹 삭제
            if (scoreParentTransform != null)
            {
                for (int i = scoreParentTransform.childCount - 1; i >= 0; i--)
                {
                    // Every child here is removed, so popups still rising vanish with the round.
                    Destroy(scoreParentTransform.GetChild(i).gameObject);
                }
            }
        }

        private void EndGame()
        {
            OnEndClear();
            GameManager.instance.setState(GameManager.GameState.Result);
        }

        public void OnExitButton()
        {
            OnEndClear();
            GameManager.instance.setState(GameManager.GameState.Intro);
        }

        public void OnRestartButton()
        {
            OnEndClear();
            // StartGame starts the countdown only when gameStarted is false.
            gameStarted = false;
            StartGame();
        }

        public int GetScore()
        {
            return score;
        }

        public float GetElapsedTime()
        {
            return elapsedTime;
        }

        public GameObject scoreTextPrefab;
        public RectTransform scoreParentTransform;

        private Coroutine countdownCoroutine;
        
        // 매뉴얼 일시정지 상태 플래그
        private bool _isManualPaused = false;

        // 매뉴얼 표시 메서드 (plus Button용)
        public void OnShowManual()
        {
            _isManualPaused = true;  // 일시정지 상태로 설정
            // GameManager sets the same flag again through SetManualPaused and opens the manual
            // panel; CloseManual clears it.
            GameManager.instance.OnManualButton(); // 기존 매뉴얼 표시 메서드 호출
        }

        // 매뉴얼 일시정지 설정 메서드
        public void SetManualPaused(bool paused)
        {
            _isManualPaused = paused;
        }
    }
}
