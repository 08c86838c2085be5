/*
 * Runs one round: a countdown, timed spawners that drop items onto the canvas, keyboard or
 * joystick movement of the character, and a life gauge that drains every second and changes when
 * items are caught. GameManager calls SetSetting once settings load, and StartGame on entering
 * Play. FrogEgg objects call back through GetCurrentFallSpeed, OnEatingFrogEgg and
 * OnFrogEggMissed. When life reaches 0, EndGame clears spawned objects and asks GameManager for
 * the result state. While the manual is open during play, Time.timeScale is 0, which pauses
 * movement, the drain and the spawn waits.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FrogEating
{
    public class GamePlay : MonoBehaviour
    {
        public TextMeshProUGUI timeText;       
        public TextMeshProUGUI scoreText;       
        public Text countdownText;
        
        public RectTransform character;
        public Animator animator;
        public GameObject frogEggUIPrefab;
        public RectTransform canvasTransform;
        
        public float maxPlayTime = 120f;
        public float fallSpeed = 20f;  // 픽셀/초 단위 낙하 속도
        private float greenEggSpawnInterval = 1f;   // 초록알 등장 시간
        private float goldenEggSpawnInterval = 15f;  // 황금알 등장 시간
        private float greenFrogSpawnInterval = 7f;  // 초록개구리 등장 시간
        private float redFrogSpawnInterval = 10f;   // 빨간개구리 등장 시간
        private float tadpoleSpawnInterval = 5f;   // 올챙이 등장 시간
        /// <summary>
        /// Kept within 0 to 100 by ChangeLife's clamp, and reset to 100 by StartGame.
        /// </summary>
        private float currentLife = 100f;              // 현재 생명력
        public float characterSpeed = 200f;
        
        public bool useCountdown = true; // 카운트다운 여부
        
        /// <summary>
        /// The tier is floor(elapsed / 30), capped at 4, and the multiplier is 1.1 to the power of
        /// the tier. From 120 seconds on, items therefore fall about 1.4641 times fallSpeed.
        /// </summary>
        private const float FallSpeedIncreaseInterval = 30f; // 낙하 속도 증가 간격
        private const float FallSpeedIncreaseFactor = 1.1f; // 낙하 속도 증가율
        private const int MaxFallSpeedTier = 4; // 최대 낙하 속도 증가 단계 (30초마다 10% 증가, 최대 4단계)
        
        private int score = 0;
        private int eatCount = 0;
        private float elapsedTime = 0f;
        private int currentFallSpeedTier = 0;
        /// <summary>
        /// True only from the end of the countdown until OnEndClear. Update, the spawn loops and
        /// the manual pause all test it.
        /// </summary>
        private bool gameStarted = false;
        private float lifeDecreaseTimer = 0f;              // 생명력 감소 타이머

        private Coroutine eatAnimationCoroutine; // 먹는 애니메이션 실행 참조

        private Coroutine spawnCoroutine;
        private Coroutine spawnGoldenEggCoroutine;
        private Coroutine spawnGreenFrogCoroutine;
        private Coroutine spawnRedFrogCoroutine;
        private Coroutine spawnTadpoleCoroutine;
        private Coroutine countdownCoroutine; // 카운트다운 코루틴 참조 추가
        private bool manualPausedTimeScale = false; // 도움말에서 timeScale을 멈췄는지 여부

        private const int MaxGreenEggCount = 3; // 초록알 최대 등장 수
        private const int MaxGreenFrogCount = 2; // 초록개구리 최대 등장 수
        /// <summary>
        /// These count items currently on screen. They rise in SpawnFrogEggItem, fall when an item
        /// is caught or missed, and gate the two capped spawners.
        /// </summary>
        private int currentGreenEggCount = 0; // 현재 등장한 초록알 수
        private int currentGreenFrogCount = 0; // 현재 등장한 초록개구리 수

        public GameObject scoreTextPrefab;            // 점수/이벤트 UI 프리팹
        public RectTransform scoreParentTransform;    // 점수 UI 생성 위치

        public UltimateJoystick joystick;    // 조이스틱 컴포넌트 참조
        public GameObject[] joystickButtons; // UI 케릭터 이동 버튼
        public Slider lifeSlider; // 생명력 시각화
        
        /// <summary>
        /// Joystick buttons stay visible only on Android, iOS and WebGL. Every other platform,
        /// including the editor, hides them and relies on the Horizontal input axis.
        /// </summary>
        void Start()
        {
            bool isMobile = false;
            if (Application.platform == RuntimePlatform.Android ||
                Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.WebGLPlayer)
            {
                isMobile = true;
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer)
            { 
                isMobile = false; // PC에서는 키보드로 조작
            }
            
            if (!isMobile && joystickButtons != null)
            {
                foreach (var button in joystickButtons)
                {
                    if (button != null)
                    {
                        button.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Non-positive arguments are ignored, so a zero from a missing setting leaves the current
        /// value in place. characterSize sets the character's x and y scale directly; for example,
        /// 1.5 gives a scale of (1.5, 1.5, 1).
        /// </summary>
        public void SetSetting(float fallSpeed, float maxPlayTime, float characterSpeed, float characterSize,
            float greenEggSpawnInterval, float goldenEggSpawnInterval, float greenFrogSpawnInterval,
            float redFrogSpawnInterval, float tadpoleSpawnInterval)
        {
            if (fallSpeed > 0)
            {
                this.fallSpeed = fallSpeed;
            }
            if (maxPlayTime > 0)
            {
                this.maxPlayTime = maxPlayTime;
            }
            if (characterSpeed > 0)
            {
                this.characterSpeed = characterSpeed;
            }

            if (characterSize > 0)
            {
                character.localScale = new Vector3(characterSize, characterSize, 1f);
            }

            if (greenEggSpawnInterval > 0)
            {
                this.greenEggSpawnInterval = greenEggSpawnInterval;
            }

            if (goldenEggSpawnInterval > 0)
            {
                this.goldenEggSpawnInterval = goldenEggSpawnInterval;
            }

            if (greenFrogSpawnInterval > 0)
            {
                this.greenFrogSpawnInterval = greenFrogSpawnInterval;
            }

            if (redFrogSpawnInterval > 0)
            {
                this.redFrogSpawnInterval = redFrogSpawnInterval;
            }

            if (tadpoleSpawnInterval > 0)
            {
                this.tadpoleSpawnInterval = tadpoleSpawnInterval;
            }
        }
        
        /// <summary>
        /// Resets score, time, tier, life, the slider and the character's x position on every call.
        /// It starts the countdown or spawners only when no round is running, so a call mid-round
        /// refreshes state without adding a second set of spawn loops.
        /// </summary>
        public void StartGame()
        {            
            // 타이머/낙하 속도 초기화
            elapsedTime = 0f;
            currentFallSpeedTier = 0;
            score = 0;
            eatCount = 0;

            scoreText.text = score.ToString();
            // 생명력 초기화 (0~100%)
            currentLife = 100f;
            lifeDecreaseTimer = 0f;

            // 슬라이더 값 초기화
            if (lifeSlider != null)
            {
                lifeSlider.value = currentLife;
                lifeSlider.maxValue = 100f; // % 기준

                // Slider의 Text Child에서 퍼센트 값 표시
                TextMeshProUGUI lifeValueText = lifeSlider.GetComponentInChildren<TextMeshProUGUI>(true);
                if (lifeValueText != null)
                {
                    lifeValueText.text = Mathf.RoundToInt(currentLife).ToString();
                    lifeValueText.gameObject.SetActive(currentLife > 4f); // 4% 이하에서는 숫자 표시 X, 경고상태
                }
            }

            if (character != null)
            {
                Vector2 pos = character.anchoredPosition;
                pos.x = 0f;
                character.anchoredPosition = pos;
            }
            
            if (!gameStarted)
            {
                if (useCountdown == true)
                {
                    // The handle is kept so that OnEndClear can stop a countdown still in
                    // progress.
                    countdownCoroutine = StartCoroutine(StartGameCountdown());
                }
                else
                {
                    StartGameDirectly();
                }
            }
        }

        /// <summary>
        /// Starts all five spawn loops. Each one runs while gameStarted stays true, and its handle
        /// is kept so OnEndClear can stop it.
        /// </summary>
        void StartGameDirectly()
        {
            countdownText.text = "";
            gameStarted = true;
            currentGreenEggCount = 0; // 게임 시작 시 초기화
            currentGreenFrogCount = 0;
            spawnCoroutine = StartCoroutine(SpawnGreenEgg());
            spawnGoldenEggCoroutine = StartCoroutine(SpawnGoldenEgg());
            spawnGreenFrogCoroutine = StartCoroutine(SpawnGreenFrog());
            spawnRedFrogCoroutine = StartCoroutine(SpawnRedFrog());
            spawnTadpoleCoroutine = StartCoroutine(SpawnTadpole());
        }

        /// <summary>
        /// Shows 3, 2 and 1 for a second each, then "Start!" for a second, so play begins about
        /// four seconds after StartGame. Update returns early until then, so the clock and the life
        /// drain stay still during the countdown.
        /// </summary>
        IEnumerator StartGameCountdown()
        {            
            for (int countdown = 3; countdown > 0; countdown--)
            {
                countdownText.text = countdown.ToString();
                
                yield return new WaitForSeconds(1);
            }

            countdownText.text = "Start!";
            yield return new WaitForSeconds(1);

            StartGameDirectly();
        }

        /// <summary>
        /// Unlike the other spawners this one spawns before its first wait, so a green egg appears
        /// as soon as play begins. At the cap it skips that tick but still waits the full interval
        /// before checking again.
        /// </summary>
        IEnumerator SpawnGreenEgg()
        {
            while (gameStarted)
            {
                if (currentGreenEggCount < MaxGreenEggCount) // 초록 알 3개 이상일 때는 초록 알 생성중지
                {
                    SpawnFrogEggItem(FrogEgg.FrogEggType.GreenEgg);
                }
                
                yield return new WaitForSeconds(greenEggSpawnInterval);
            }
        }
        
        /// <summary>
        /// Waits first, so the first golden egg arrives one full interval after play starts. The
        /// interval field is read on every pass, so a later SetSetting affects the next wait.
        /// </summary>
        IEnumerator SpawnGoldenEgg()
        {
            while (gameStarted)
            {
                yield return new WaitForSeconds(goldenEggSpawnInterval);
                
                SpawnFrogEggItem(FrogEgg.FrogEggType.GoldenEgg);
            }
        }
        
        /// <summary>
        /// The cap is checked after the wait, so a skipped tick means the next chance comes a full
        /// interval later.
        /// </summary>
        IEnumerator SpawnGreenFrog()
        {
            while (gameStarted)
            {
                yield return new WaitForSeconds(greenFrogSpawnInterval);
                
                if (currentGreenFrogCount < MaxGreenFrogCount) // 초록 개구리 2개 이상일 때는 초록 개구리 생성중지
                {
                    SpawnFrogEggItem(FrogEgg.FrogEggType.GreenFrog);
                }
            }
        }

        IEnumerator SpawnRedFrog()
        {
            while (gameStarted)
            {
                yield return new WaitForSeconds(redFrogSpawnInterval);

                SpawnFrogEggItem(FrogEgg.FrogEggType.RedFrog);
            }
        }

        IEnumerator SpawnTadpole()
        {
            while (gameStarted)
            {
                yield return new WaitForSeconds(tadpoleSpawnInterval);

                SpawnFrogEggItem(FrogEgg.FrogEggType.Tadpole);
            }
        }
        
        
        /// <summary>
        /// Places the item at a random x across the canvas width and 10 units above its top edge.
        /// For example, a 1080 x 1920 canvas gives x in [-540, 540] and y = 970. Initialize is
        /// called right after Instantiate, so the item has its controller and type before it moves.
        /// </summary>
        void SpawnFrogEggItem(FrogEgg.FrogEggType type)
        {            
            float randomX = UnityEngine.Random.Range(-canvasTransform.rect.width / 2, canvasTransform.rect.width / 2);
            float spawnY = (canvasTransform.rect.height / 2) + 10f;
            Vector2 spawnPosition = new Vector2(randomX, spawnY);

            GameObject frogEggObject = Instantiate(frogEggUIPrefab, canvasTransform);
            frogEggObject.GetComponent<RectTransform>().anchoredPosition = spawnPosition;
            frogEggObject.GetComponent<FrogEgg>().Initialize(character.transform, this, type);  // 초기화
            
            if (type == FrogEgg.FrogEggType.GreenEgg)
            {
                currentGreenEggCount++; // 초록알 등장수 증가
            }
            else if (type == FrogEgg.FrogEggType.GreenFrog)
            {
                currentGreenFrogCount++; // 초록개구리 등장수 증가
            }
        }
        
        void Update()
        {
            if (!gameStarted) return;

            float inputX = Input.GetAxis("Horizontal");
            
            // The joystick replaces the keyboard axis only when it reports a nonzero value.
            if (joystick != null && joystick.GetHorizontalAxis() != 0)
            {
                inputX = joystick.GetHorizontalAxis();
            }


            if (character != null)
            {
                Vector2 pos = character.anchoredPosition;
                pos.x += inputX * Time.deltaTime * characterSpeed;
                // The character is bounded to the same half-width range that items spawn across;
                // for example, a width of 1080 limits x to [-540, 540].
                pos.x = Mathf.Clamp(pos.x, -canvasTransform.rect.width / 2, canvasTransform.rect.width / 2);
                character.anchoredPosition = pos;
            }
            
            elapsedTime += Time.deltaTime;

            int newTier = GetFallSpeedTier();
            // The speed itself is computed on demand in GetCurrentFallSpeed; this field only
            // detects a tier change so the log runs once per step. For example, at 30 s it logs
            // 1.1000 times, and at 60 s 1.2100 times.
            if (newTier != currentFallSpeedTier)
            {
                currentFallSpeedTier = newTier;
                if (newTier > 0)
                {
                    float multiplier = Mathf.Pow(FallSpeedIncreaseFactor, newTier);

                    int minutesElapsed = Mathf.FloorToInt(elapsedTime / 60f);
                    int secondsElapsed = Mathf.FloorToInt(elapsedTime % 60f);

                    Debug.Log($"[개구리알먹기] 낙하 속도 증가 - 경과 {minutesElapsed:00}:{secondsElapsed:00}, {multiplier:F4}배, 속도 {GetCurrentFallSpeed():F1} (기본 {fallSpeed:F1})");
                }
            }

            lifeDecreaseTimer += Time.deltaTime;

            // Resetting to 0 rather than subtracting 1 drops any overshoot past one second in that
            // frame.
            if (lifeDecreaseTimer >= 1f) // 1초마다 체크
            {
                lifeDecreaseTimer = 0f;

                float decreaseAmount = 1f; // 기본 감소량 (1초마다 1%)
                // With no catches, life is about 70 at 30 s and 10 at 60 s, and at 3 per tick it
                // reaches 0 a few seconds later.
                if (elapsedTime >= 60f)
                {
                    decreaseAmount = 3f; // 60초 이상부터 3%
                }
                else if (elapsedTime >= 30f)
                {
                    decreaseAmount = 2f; // 30초 이상부터 2%         
                }


                // Passing false keeps the per-second drain from spawning popups.
                ChangeLife(-decreaseAmount, null, false);
                
            }

            int minutes = Mathf.FloorToInt(elapsedTime / 60f);
            int seconds = Mathf.FloorToInt(elapsedTime % 60f);

            timeText.text = $"나의 기록 {minutes:00}:{seconds:00}";
        }
        
        public void IncreaseScore(int addScore, Vector2 position)
        {
            // Score never goes below 0. For example, score 3 with addScore -5 becomes 0, while the
            // popup still shows -5.
            score = Mathf.Max(0, score + addScore);

            scoreText.text = score.ToString();

            // 점수 UI 생성 (프리팹 연결되어 있을 경우)
            if (scoreTextPrefab != null && scoreParentTransform != null)
            {
                GameObject scoreObj = Instantiate(scoreTextPrefab, scoreParentTransform);
                scoreObj.GetComponent<RectTransform>().anchoredPosition = position;
                scoreObj.GetComponent<Score>().SetScore(addScore); // 기존 Score.cs에 점수 설정
            }
        }        
        
        /// <summary>
        /// Only the two egg types add to eatCount, which the result panel receives. Frogs and the
        /// tadpole cost life and fire the Fail trigger. For example, at 15 life a red frog clamps
        /// life to 0 and ends the round inside ChangeLife.
        /// </summary>
        public void OnEatingFrogEgg(FrogEgg frogEggItem)
        {
            FrogEgg.FrogEggType type = frogEggItem.GetFrogEggType();
            
            DecreaseFrogEggCount(type);
            
            Vector2 startPosition = frogEggItem.GetComponent<RectTransform>().anchoredPosition;
            
            switch (type)
            {
                case FrogEgg.FrogEggType.GreenEgg:
                    eatCount += 1;
                    ChangeLife(1f, startPosition);
                    PlayResultAnimation("Clear");
                    break;
                case FrogEgg.FrogEggType.GoldenEgg:
                    eatCount += 1;
                    ChangeLife(10f, startPosition);
                    PlayResultAnimation("Clear");
                    break;
                case FrogEgg.FrogEggType.GreenFrog:
                    ChangeLife(-10f, startPosition);
                    PlayResultAnimation("Fail");
                    break;
                case FrogEgg.FrogEggType.RedFrog:
                    ChangeLife(-20f, startPosition);
                    PlayResultAnimation("Fail");
                    break;
                case FrogEgg.FrogEggType.Tadpole:
                    ChangeLife(-5f, startPosition);
                    PlayResultAnimation("Fail");
                    break;
            }
        }

        /// <summary>
        /// Flooring at 0 keeps a late report from pushing a counter negative, for example one
        /// arriving after OnEndClear has reset it to 0.
        /// </summary>
        void DecreaseFrogEggCount(FrogEgg.FrogEggType type)
        {
            if (type == FrogEgg.FrogEggType.GreenEgg)
            {
                currentGreenEggCount = Mathf.Max(0, currentGreenEggCount - 1); // 초록알 등장수 감소
            }
            else if (type == FrogEgg.FrogEggType.GreenFrog)
            {
                currentGreenFrogCount = Mathf.Max(0, currentGreenFrogCount - 1); // 초록개구리 등장수 감소
            }
        }
        
        /// <summary>
        /// Restarting the coroutine means a second call within 0.5 s restarts the half-second swap
        /// instead of letting the first timer swap back early.
        /// </summary>
        public void PlayEatAnimation()
        {
            if (eatAnimationCoroutine != null)
            {
                StopCoroutine(eatAnimationCoroutine);
            }

            eatAnimationCoroutine = StartCoroutine(PlayEatAnimationCoroutine());
        }

        public void PlayResultAnimation(string triggerName)
        {
            if (animator == null || string.IsNullOrEmpty(triggerName))
            {
                return;
            }

            // Any trigger other than Clear or Fail is ignored, so the animator receives only those
            // two.
            if (triggerName != "Clear" && triggerName != "Fail")
            {
                return;
            }

            animator.SetTrigger(triggerName);
        }

        
        
        /// <summary>
        /// Requires the character to have at least two children: child 0 is hidden and child 1
        /// shown for half a second, then they swap back.
        /// </summary>
        IEnumerator PlayEatAnimationCoroutine()
        {            
            character.transform.GetChild(0).gameObject.SetActive(false);
            character.transform.GetChild(1).gameObject.SetActive(true);
            
            yield return new WaitForSeconds(0.5f);
            
            character.transform.GetChild(0).gameObject.SetActive(true);
            character.transform.GetChild(1).gameObject.SetActive(false);
        }
        
        /// <summary>
        /// A missed item only frees its slot under the on-screen caps; life is not changed.
        /// </summary>
        public void OnFrogEggMissed(FrogEgg frogEgg)
        {
            FrogEgg.FrogEggType type = frogEgg.GetFrogEggType();

            DecreaseFrogEggCount(type);
        }

        FrogEgg.FrogEggType GetRandomFrogEggType()
        {
            float rand = UnityEngine.Random.value;
            if (rand < 0.5f)
                return FrogEgg.FrogEggType.GreenEgg; // 초록알 확률 50%
            else if (rand < 0.7f)
                return FrogEgg.FrogEggType.GoldenEgg; // 황금알 확률 20%
            else if (rand < 0.9f)
                return FrogEgg.FrogEggType.GreenFrog; // 초록개구리 확률 20%
            else
                return FrogEgg.FrogEggType.RedFrog; // 빨간개구리 확률 10%
        }
        
        /// <summary>
        /// Each stop is guarded by a null check and each handle is then cleared, so a second call
        /// finds nothing left to stop.
        /// </summary>
        void OnEndClear()
        {
            // The time scale is restored first, so ending a round while the manual is open does
            // not leave the next screen frozen.
            if (manualPausedTimeScale)
            {
                manualPausedTimeScale = false;
                Time.timeScale = 1f;
            }

            gameStarted = false;
            if (spawnCoroutine != null)
            {
                StopCoroutine(spawnCoroutine);
                spawnCoroutine = null;
            }

            if (spawnGoldenEggCoroutine != null)
            {
                StopCoroutine(spawnGoldenEggCoroutine);
                spawnGoldenEggCoroutine = null;
            }
            
            if (spawnGreenFrogCoroutine != null)
            {
                StopCoroutine(spawnGreenFrogCoroutine);
                spawnGreenFrogCoroutine = null;
            }
            
            if (spawnRedFrogCoroutine != null)
            {
                StopCoroutine(spawnRedFrogCoroutine);
                spawnRedFrogCoroutine = null;
            }
            
            if (spawnTadpoleCoroutine != null)
            {
                StopCoroutine(spawnTadpoleCoroutine);
                spawnTadpoleCoroutine = null;
            }

            if (countdownCoroutine != null)
            {
                StopCoroutine(countdownCoroutine);
                countdownCoroutine = null;
            }

            currentGreenEggCount = 0; // 게임 종료 시 초록알 등장수 초기화
            currentGreenFrogCount = 0; // 게임 종료 시 초록개구리 등장수 초기화
            
            // Only children carrying FrogEgg are destroyed, so other UI under the same canvas
            // stays; the loop runs from the last index down.
            for (int i = canvasTransform.childCount - 1; i >= 0; i--)
            {
                Transform child = canvasTransform.GetChild(i);
                if (child.GetComponent<FrogEgg>() != null)
                {
                    Destroy(child.gameObject);
                }
            }
            
            // Every child of the popup parent is removed, whatever its type.
            for (int i = scoreParentTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(scoreParentTransform.GetChild(i).gameObject);
            }
        }

        void EndGame()
        {
            OnEndClear();
            GameManager.instance.setState(GameManager.GameState.Result);
        }

        public void OnExitButton()
        {
            OnEndClear();
            GameManager.instance.setState(GameManager.GameState.Intro);
        }

        public void OnShowManual()
        {
            if (GameManager.instance != null && GameManager.instance.manualPanel != null)
            {
                GameManager.instance.manualPanel.SetActive(true);
            }

            // Time is frozen only while a round is running. Opening the manual during the
            // countdown leaves the countdown going.
            if (gameStarted && !manualPausedTimeScale)
            {
                manualPausedTimeScale = true;
                Time.timeScale = 0f;
            }
        }

        public void OnHideManual()
        {
            if (manualPausedTimeScale)
            {
                manualPausedTimeScale = false;
                Time.timeScale = 1f;
            }
        }

        public void OnRestartButton()
        {
            // OnEndClear already sets gameStarted to false, which StartGame checks before starting
            // the countdown.
            OnEndClear();
            gameStarted = false;            
            StartGame();
        }

        /// <summary>
        /// Setting life to 0 and applying a zero change reuses ChangeLife's end check. EndGame then
        /// runs with no popup, since no position is passed.
        /// </summary>
        public void OnTestGameover()
        {
            currentLife = 0;
            ChangeLife(0);
        }
        
        public int GetCount()
        {
            return eatCount;
        }

        public int GetScore()
        {
            return score;
        }

        public float GetElapsedTime()
        {
            return elapsedTime;
        }

        /// <summary>
        /// For example, at 95 s, 95 / 30 = 3.17 floors to tier 3; from 120 s on the tier stays at
        /// 4.
        /// </summary>
        private int GetFallSpeedTier()
        {
            return Mathf.Min(MaxFallSpeedTier, Mathf.FloorToInt(elapsedTime / FallSpeedIncreaseInterval));
        }

        /// <summary>
        /// Recomputed on every call from elapsed time, so FrogEgg picks up a new tier on its next
        /// frame. For example, fallSpeed 20 at tier 2 gives 20 x 1.21 = 24.2 units per second.
        /// </summary>
        public float GetCurrentFallSpeed()
        {
            float multiplier = Mathf.Pow(FallSpeedIncreaseFactor, GetFallSpeedTier());
            return fallSpeed * multiplier;
        }

        /// <summary>
        /// Clamps life to [0, 100]; for example, 95 plus a golden egg's 10 gives 100. The popup
        /// shows the requested amount cast to int, not the amount actually applied. Reaching 0
        /// calls EndGame, which switches GameManager to the result state.
        /// </summary>
        void ChangeLife(float amount, Vector2? position = null, bool showScoreUI = true)
        {
            currentLife = Mathf.Clamp(currentLife + amount, 0f, 100f);

            // 슬라이더 UI 즉시 갱신
            if (lifeSlider != null)
            {
                lifeSlider.value = currentLife;

                TextMeshProUGUI lifeValueText = lifeSlider.GetComponentInChildren<TextMeshProUGUI>(true);
                if (lifeValueText != null)
                {
                    lifeValueText.text = Mathf.RoundToInt(currentLife).ToString();
                    lifeValueText.gameObject.SetActive(currentLife > 4f); // 4% 이하에서는 숫자 표시 X
                }
            }

            // 선택적으로 UI 점수/이펙트 표시
            if (showScoreUI && position.HasValue && scoreTextPrefab != null && scoreParentTransform != null)
            {
                GameObject scoreObj = Instantiate(scoreTextPrefab, scoreParentTransform);
                scoreObj.GetComponent<RectTransform>().anchoredPosition = position.Value;
                scoreObj.GetComponent<Score>().SetScore((int)amount);
            }

            // 0% 도달 시 게임 종료
            if (currentLife <= 0)
            {
                EndGame();
            }
        }
    }
}
