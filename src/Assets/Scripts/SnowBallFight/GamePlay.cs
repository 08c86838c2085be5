using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SnowBallFight
{
    /// <summary>
    /// Runs one snowball round: the countdown, the spawn schedule, movement, hearts, and a
    /// one-second freeze after each hit.
    /// </summary>
    public class GamePlay : MonoBehaviour
    {
        public float spawnInterval = 1.5f;
        public float snowballSpeed = 300f;
        public float characterSpeed = 400f;
        public bool useCountdown = true;

        public TextMeshProUGUI timeText;
        public RectTransform character;
        public RectTransform gameArea;
        public GameObject snowballUIPrefab;
        public RectTransform canvasTransform;
        public GameObject[] hearts;
        
        private float survivalTime = 0f;
        private bool gameStarted = false;
        private bool gameEnded = false;
        private bool isFrozen = false;
        /// <summary>
        /// This is set while the manual is open, and IsFrozen treats it like a freeze.
        /// </summary>
        private bool isManualOpen = false;
        
        // 빙결 경고 슬라이더
        public Slider frozenSign;

        // 현재 활성화된 마지막 하트의 인덱스
        private int currentHeartIndex = -1;

        // 눈뭉치 정보 UI
        public TextMeshProUGUI snowballIntervalText; // 눈뭉치 간격 및 갯수 텍스트
        public Slider snowballMoveSpeedSlider; // 눈뭉치 속도 슬라이더

        // 오브젝트 풀링 관련 변수
        private const int POOL_SIZE = 50; // 풀 크기
        /// <summary>
        /// activeSnowballs is bookkeeping only. The pool queue holds the inactive balls.
        /// </summary>
        private List<Snowball> activeSnowballs = new List<Snowball>();
        private Queue<Snowball> snowballPool = new Queue<Snowball>();

        // 눈뭉치 생성 제어를 위한 변수
        private Coroutine spawnSnowballCoroutine = null;
        private Coroutine freezeCoroutine = null;
        private Coroutine countdownCoroutine = null;
        /// <summary>
        /// Difficulty schedule: each volley multiplies the interval by 0.9, down to a 1 s floor,
        /// and adds 0.1 to the count. From 5 s it goes 4.5, 4.05, 3.645 and so on, reaching the
        /// floor after 16 volleys. The count goes 1.0, 1.1, 1.2 and so on and is rounded when
        /// firing, so about the sixth volley fires 2 balls and about the sixteenth fires 3.
        /// </summary>
        private float currentSpawnInterval = 5f; // 현재 적용중인 생성 간격, 5초부터 시작
        private float currentSpawnCount = 1f; // 현재 적용중인 생성 개수
        private const float INTERVAL_MULTIPLIER = 0.9f; // 간격 곱셈 계수 (발사마다 감소)
        private const float MIN_SPAWN_INTERVAL = 1f; // 최소 생성 간격
        private const float SPAWN_COUNT_INCREMENT = 0.1f; // 발사마다 증가하는 양

        private enum SpawnDirection
        {
            Top,
            Bottom,
            Left,
            Right
        }

        private CharacterCollisionHandler characterCollisionHandler;
        private BoxCollider2D characterBoxCollider; // BoxCollider2D를 별도로 저장

        // 빙결 효과 오브젝트
        private GameObject frozenEffect;
        public GameObject frozenBackground; // 빙결 시 배경 이미지

        public UltimateJoystick joystick;

        public GameObject[] joystickButtons;

        /// <summary>
        /// Desktop players hide the on-screen joystick buttons. WebGL, the editor and other
        /// platforms keep them.
        /// </summary>
        void Start()
        {
            // 윈도우, macOS, 리눅스 플레이어에서만 조이스틱 버튼 비활성화
            bool shouldDisableJoystick = false;
            
            if (Application.platform == RuntimePlatform.WindowsPlayer || 
                Application.platform == RuntimePlatform.OSXPlayer || 
                Application.platform == RuntimePlatform.LinuxPlayer)
            {
                shouldDisableJoystick = true;
            }
            else if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                shouldDisableJoystick = false;
            }
            
            // 데스크톱 플랫폼일 때만 조이스틱 버튼들 비활성화
            if (shouldDisableJoystick && joystickButtons != null)
            {
                foreach (GameObject button in joystickButtons)
                {
                    if (button != null)
                    {
                        button.SetActive(false);
                    }
                }
            }
            
            // 캐릭터 충돌 핸들러 초기화
            if (character != null)
            {
                // 충돌 핸들러 설정
                characterCollisionHandler = character.GetComponent<CharacterCollisionHandler>();
                if (characterCollisionHandler == null)
                {
                    characterCollisionHandler = character.gameObject.AddComponent<CharacterCollisionHandler>();
                }
                characterCollisionHandler.Initialize(this);
                
                // Rigidbody2D 확인 및 설정
                Rigidbody2D rb = character.GetComponent<Rigidbody2D>();
                if (rb == null)
                {
                    rb = character.gameObject.AddComponent<Rigidbody2D>();
                    // A 2D trigger or collision needs a Rigidbody2D on at least one side.
                    // Kinematic with zero gravity lets the code place the character by
                    // anchoredPosition without the physics engine pushing it.
                    rb.isKinematic = true; // Kinematic으로 설정하여 물리 엔진에 영향 받지 않도록
                    rb.gravityScale = 0;   // 중력 비활성화
                }
                else
                {
                    // 이미 있는 경우에도 kinematic으로 설정
                    rb.isKinematic = true;
                    rb.gravityScale = 0;
                }
                
                // BoxCollider2D 확인
                characterBoxCollider = character.GetComponent<BoxCollider2D>(); // BoxCollider2D 저장
                if (characterBoxCollider == null)
                {
                    Debug.LogWarning("캐릭터에 BoxCollider2D가 없습니다!");
                }
                
                // 빙결 효과 찾기
                Transform frozenEffectTransform = character.Find("FrozenEffect");
                if (frozenEffectTransform != null)
                {
                    frozenEffect = frozenEffectTransform.gameObject;
                    frozenEffect.SetActive(false); // 초기에는 비활성화
                }
            }
            
            // 빙결 배경 비활성화
            if (frozenBackground != null)
            {
                frozenBackground.SetActive(false);
            }
            
            // 슬라이더 이벤트 리스너 설정
            if (snowballMoveSpeedSlider != null)
            {
                snowballMoveSpeedSlider.onValueChanged.AddListener(OnSnowballSpeedSliderChanged);
                // 사용자 입력으로만 조작 가능하도록 네비게이션 설정
                Navigation navigation = snowballMoveSpeedSlider.navigation;
                // With navigation off, arrow keys and gamepad cannot move a selected slider while
                // the same axes steer the character.
                navigation.mode = Navigation.Mode.None;
                snowballMoveSpeedSlider.navigation = navigation;
            }
        }
        
        // 외부에서 설정 가져오기
        public void SetSetting(float spawnInterval, float snowballSpeed, float characterSpeed)
        {
            // Values of zero or below are ignored, which keeps the inspector defaults.
            if(spawnInterval > 0) this.spawnInterval = spawnInterval;
            if(snowballSpeed > 0) this.snowballSpeed = snowballSpeed;
            if(characterSpeed > 0) this.characterSpeed = characterSpeed;
        }

        // 게임 시작
        public void StartGame()
        {
            // 초기화
            survivalTime = 0f;
            gameStarted = false;
            gameEnded = false;
            isFrozen = false;
            activeSnowballs.Clear();
            // With an empty hearts array this is -1. Hits then still freeze the game but never end
            // it.
            currentHeartIndex = hearts.Length - 1; // 마지막 하트부터 시작
            currentSpawnInterval = 5f; // 첫 호출은 5초 후로 설정
            currentSpawnCount = 1; // 첫 생성 시 눈뭉치 1개로 시작
            // 슬라이더 값 초기화
            snowballMoveSpeedSlider.value = snowballSpeed;

            // The label is taken to be the last TextMeshProUGUI under the slider.
            snowballMoveSpeedSlider.GetComponentsInChildren<TextMeshProUGUI>().ToList().Last().text = string.Format("눈뭉치 속도 : {0:F0}", snowballSpeed);


            // 빙결 코루틴 중지
            if (freezeCoroutine != null)
            {
                StopCoroutine(freezeCoroutine);
                freezeCoroutine = null;
            }

            // 빙결 슬라이더 초기화
            if (frozenSign != null)
            {
                frozenSign.value = 0f; // 초기값 0
                frozenSign.gameObject.SetActive(false); // 빙결 슬라이더 비활성화
            }
            
            // 눈덩이 풀 초기화
            InitializeSnowballPool();
            
            // 캐릭터 위치 초기화
            if (character != null && gameArea != null)
            {
                character.anchoredPosition = Vector2.zero;
            }
            
            // 하트 초기화
            foreach (GameObject heart in hearts)
            {
                if (heart != null)
                {
                    heart.SetActive(true);
                }
            }
            
            // 게임 시작 처리
            if (!gameStarted)
            {
                // 카운트다운 사용 설정이 활성화된 경우에만 카운트다운 시작
                if (useCountdown)
                {
                    // The handle is kept so OnEndClear can cancel a countdown that is still
                    // running.
                    countdownCoroutine = StartCoroutine(StartGameCountdown());
                }
                else
                {
                    // 즉시 게임 시작
                    StartGameDirectly();
                }
            }
        }
        
        // 카운트다운 없이 바로 게임 시작
        private void StartGameDirectly()
        {
            gameStarted = true;
            gameEnded = false;
            
            // The previous spawner is stopped so a restart never runs two at once.
            if (spawnSnowballCoroutine != null)
            {
                StopCoroutine(spawnSnowballCoroutine);
            }
            
            spawnSnowballCoroutine = StartCoroutine(SpawnSnowball());
        }
        
        /// <summary>
        /// 카운트다운 후 게임 시작
        /// </summary>
        private IEnumerator StartGameCountdown()
        {
            // 카운트다운 처리
            for (int countdown = 3; countdown > 0; countdown--)
            {
                // Three 1 s ticks plus one more second means spawning begins 4 s after StartGame.
                // No countdown text is updated here.
                yield return new WaitForSeconds(1f);
            }
            
            yield return new WaitForSeconds(1f);
            
            // 카운트다운 완료 후 게임 시작
            StartGameDirectly();
        }
        
        /// <summary>
        /// 눈뭉치 생성 코루틴
        /// </summary>
        private IEnumerator SpawnSnowball()
        {
            // 초기값 설정
            currentSpawnInterval = 5f; // 첫 호출은 5초 후
            currentSpawnCount = 1; // 첫 생성 시 눈뭉치 1개

            while (gameStarted && !gameEnded)
            {
                // 얼어붙은 상태가 아닐 때만 스폰
                if (!IsFrozen())
                {
                    // The first volley fires as soon as the loop starts. Only then is the interval
                    // cut, so the first wait is 4.5 s, not 5 s.
                    int currentCount = Mathf.RoundToInt(currentSpawnCount);
                    for (int i = 0; i < currentCount; i++)
                    {
                        // 랜덤한 방향에서 눈뭉치 생성
                        SpawnDirection direction = (SpawnDirection)Random.Range(0, 4);
                        SpawnSnowballAtDirection(direction);
                    }
                    
                    // 다음 발사를 위한 간격 및 갯수 업데이트
                    currentSpawnInterval = Mathf.Max(MIN_SPAWN_INTERVAL, currentSpawnInterval * INTERVAL_MULTIPLIER);
                    currentSpawnCount += SPAWN_COUNT_INCREMENT;
                }
                
                // 대기
                yield return new WaitForSeconds(currentSpawnInterval);
            }
        }
        
        /// <summary>
        /// 지정된 방향에서 눈뭉치 생성
        /// </summary>
        private void SpawnSnowballAtDirection(SpawnDirection direction)
        {
            if (gameArea == null || canvasTransform == null || character == null)
            {
                return;
            }
            
            Vector2 spawnPosition = Vector2.zero;
            float margin = 100f; // 게임 영역 밖에 생성할 여백
            
            float areaWidth = gameArea.rect.width;
            float areaHeight = gameArea.rect.height;
            Vector2 areaCenter = gameArea.anchoredPosition;
            
            switch (direction)
            {
                case SpawnDirection.Top:
                    // Example: an 800x600 area centred at (0,0) gives Top spawns with x in
                    // -400..400 and y = 400, which is 100 beyond the top edge.
                    spawnPosition = new Vector2(
                        Random.Range(areaCenter.x - areaWidth/2, areaCenter.x + areaWidth/2),
                        areaCenter.y + areaHeight/2 + margin
                    );
                    break;
                    
                case SpawnDirection.Bottom:
                    spawnPosition = new Vector2(
                        Random.Range(areaCenter.x - areaWidth/2, areaCenter.x + areaWidth/2),
                        areaCenter.y - areaHeight/2 - margin
                    );
                    break;
                    
                case SpawnDirection.Left:
                    spawnPosition = new Vector2(
                        areaCenter.x - areaWidth/2 - margin,
                        Random.Range(areaCenter.y - areaHeight/2, areaCenter.y + areaHeight/2)
                    );
                    break;
                    
                case SpawnDirection.Right:
                    spawnPosition = new Vector2(
                        areaCenter.x + areaWidth/2 + margin,
                        Random.Range(areaCenter.y - areaHeight/2, areaCenter.y + areaHeight/2)
                    );
                    break;
            }
            
            // 항상 캐릭터 방향으로 직선 발사
            Vector2 direction2D = (character.anchoredPosition - spawnPosition).normalized;
            
            // 눈뭉치 생성 및 설정
            Snowball snowball = GetSnowballFromPool();
            snowball.transform.SetParent(canvasTransform);
            RectTransform rectTransform = snowball.GetComponent<RectTransform>();
            // The position is set before activation so the ball never shows for a frame at its
            // previous spot.
            rectTransform.anchoredPosition = spawnPosition;
            snowball.gameObject.SetActive(true);
            
            // 눈뭉치 초기화
            snowball.Initialize(snowballSpeed, direction2D, gameArea, this);
            
            // 관리 목록에 추가
            activeSnowballs.Add(snowball);
            
            Debug.Log("눈뭉치 생성: " + snowball.gameObject.name);
        }

        void InitializeSnowballPool()
        {
            // The pool is filled only when empty. Returned balls stay in it across games, so
            // restarts do not instantiate again.
            if (snowballPool.Count == 0)
            {
                for (int i = 0; i < POOL_SIZE; i++)
                {
                    GameObject snowballObj = Instantiate(snowballUIPrefab, canvasTransform);
                    Snowball snowball = snowballObj.GetComponent<Snowball>();
                    snowballObj.SetActive(false);   // 눈뭉치 비활성화
                    snowballPool.Enqueue(snowball);
                }
            }
        }

        /// <summary>
        /// When every pooled ball is in use, a new one is instantiated. It joins the pool when
        /// returned, so the pool can grow past POOL_SIZE.
        /// </summary>
        Snowball GetSnowballFromPool()
        {   
            if (snowballPool.Count > 0)
            {
                return snowballPool.Dequeue();
            }
            else
            {
                GameObject snowballObj = Instantiate(snowballUIPrefab, canvasTransform);
                return snowballObj.GetComponent<Snowball>();
            }
        }

        /// <summary>
        /// The queue does not check for duplicates. Each ball must be returned only once, or it
        /// could be handed out to two spawns.
        /// </summary>
        public void ReturnSnowballToPool(Snowball snowball)
        {
            if (snowball == null) return;
            snowball.gameObject.SetActive(false);
            snowballPool.Enqueue(snowball);
        }

        void Update()
        {
            if (!gameStarted || gameEnded)
            {
                return;
            }

            // 생존 시간 갱신
            if (!IsFrozen())
            {
                survivalTime += Time.deltaTime;
                
                // UI 업데이트
                int minutes = Mathf.FloorToInt(survivalTime / 60f);
                // Example: 75.4 s shows as "01:15".
                int seconds = Mathf.FloorToInt(survivalTime % 60f);
                timeText.text = string.Format("생존 시간 {0:00}:{1:00}", minutes, seconds);
                
                // 캐릭터 이동 처리 
                HandleCharacterMovement();
            }

            // 눈뭉치 간격, 갯수 UI 업데이트
            if (snowballIntervalText != null)
            {
                snowballIntervalText.text = string.Format("다음 발사정보\n간격 : {0:F2}초\n갯수 : {1:F1} ({2}개)", 
                    currentSpawnInterval, currentSpawnCount, Mathf.RoundToInt(currentSpawnCount));
            }
        }

        // 눈뭉치 속도 슬라이더 변경 시 호출
        public void OnSnowballSpeedSliderChanged(float value)
        {
            snowballSpeed = value;
            Debug.Log("눈뭉치 속도 : " + value.ToString());

            snowballMoveSpeedSlider.GetComponentsInChildren<TextMeshProUGUI>().ToList().Last().text = string.Format("눈뭉치 속도 : {0:F0}", value);
        }

        /// <summary>
        /// 캐릭터 이동 처리
        /// </summary>
        void HandleCharacterMovement()
        {
            if (character == null || gameArea == null)
            {
                return;
            }

            
            
            Vector2 movement = Vector2.zero;

            // 키보드 입력
            float horizontalInput = Input.GetAxis("Horizontal");
            float verticalInput = Input.GetAxis("Vertical");

            // 조이스틱 입력 (null이 아닌 경우에만)
            if (joystick != null)
            {
                // The joystick overrides the keyboard per axis, and only when that axis is
                // non-zero.
                if (joystick.GetHorizontalAxis() != 0)
                {
                    horizontalInput = joystick.GetHorizontalAxis();
                }

                if (joystick.GetVerticalAxis() != 0)
                {
                    verticalInput = joystick.GetVerticalAxis();
                }
            }

            movement = new Vector2(horizontalInput, verticalInput);

            Vector2 newPosition = character.anchoredPosition;
            // Example: characterSpeed 400 at 60 fps with full input moves about 6.7 units per
            // frame. Diagonal input is not normalised, so diagonal steps are up to about 1.41
            // times longer.
            newPosition += movement * Time.deltaTime * characterSpeed;
            
            // 화면 경계 체크
            float areaWidth = gameArea.rect.width;
            float areaHeight = gameArea.rect.height;
            // Bounds are taken around the character's anchor origin, not gameArea's position. With
            // an 800x600 area and a 100x100 collider, x stays within -350..350 and y within
            // -250..250.
            Vector2 areaCenter = Vector2.zero;
            
            // 캐릭터 실제 크기 가져오기 (콜라이더 기준)
            float characterWidth = characterBoxCollider != null ? 
                                    characterBoxCollider.size.x : character.rect.width;
            float characterHeight = characterBoxCollider != null ? 
                                     characterBoxCollider.size.y : character.rect.height;
            
            // 경계 계산 개선
            newPosition.x = Mathf.Clamp(newPosition.x, 
                                       areaCenter.x - areaWidth/2 + characterWidth/2, 
                                       areaCenter.x + areaWidth/2 - characterWidth/2);
            newPosition.y = Mathf.Clamp(newPosition.y, 
                                       areaCenter.y - areaHeight/2 + characterHeight/2, 
                                       areaCenter.y + areaHeight/2 - characterHeight/2);
            
            // 최종 위치 적용
            character.anchoredPosition = newPosition;
        }

        /// <summary>
        /// 캐릭터 충돌 처리
        /// </summary>
        public void OnCharacterHit(Snowball snowball = null)
        {
            // Hits during the one-second freeze are ignored. Only isFrozen is checked, so an open
            // manual does not block hits.
            if (gameEnded || isFrozen)
            {
                return;
            }
            
            // 눈뭉치 제거
            if (snowball != null)
            {
                OnSnowballDestroyed(snowball);
            }
            
            // 빙결 코루틴 실행
            if (freezeCoroutine != null)
            {
                StopCoroutine(freezeCoroutine);
            }
            // StartCoroutine runs FreezeGame up to its first yield at once, so effects are shown
            // and all snowballs are pooled before the heart check. If this was the last heart,
            // EndGame's OnEndClear stops the freeze and hides the effects again.
            freezeCoroutine = StartCoroutine(FreezeGame());
            
            // 하트 감소
            if (currentHeartIndex >= 0 && currentHeartIndex < hearts.Length)
            {
                if (hearts[currentHeartIndex] != null)
                {
                    hearts[currentHeartIndex].SetActive(false);
                }
                
                currentHeartIndex--;
                
                // 하트가 모두 소진되면 게임 종료
                if (currentHeartIndex < 0)
                {
                    gameEnded = true;
                    EndGame();
                }
            }
        }

        /// <summary>
        /// 1초 동안 얼어붙는 코루틴
        /// </summary>
        private IEnumerator FreezeGame()
        {
            isFrozen = true;
            
            // 빙결 효과 표시
            if (frozenEffect != null)
            {
                frozenEffect.SetActive(true);
            }
            
            // 빙결 배경 이미지 표시
            if (frozenBackground != null)
            {
                frozenBackground.SetActive(true);
            }
            
            // 캐릭터 빙결 애니메이션 트리거
            Animator characterAnimator = character.GetComponent<Animator>();
            // The character must have an Animator, because the GetComponent result is used without
            // a check.
            characterAnimator.SetTrigger("Freeze");

            // 화면에 있는 모든 눈뭉치 파괴
            if (canvasTransform != null)
            {
                // Without includeInactive, GetComponentsInChildren returns only active snowballs,
                // so balls already in the pool are not queued again.
                canvasTransform.GetComponentsInChildren<Snowball>()
                    .Where(snowball => snowball != null && snowball.gameObject != null && snowball.gameObject.activeSelf)
                    .ToList()
                    .ForEach(snowball => {
                        snowball.gameObject.SetActive(false);
                        ReturnSnowballToPool(snowball);
                    });
            }

            activeSnowballs.Clear();
            
            // 경과 시간 추적
            float elapsedTime = 0f;
            float freezeDuration = 1f; // 1초 동안 얼어붙음
            frozenSign.gameObject.SetActive(true); // 빙결 슬라이더 표시
            
            // The freeze lasts about 1 s of frame time. The slider fills from 0 to 1, and the last
            // step may slightly overshoot, which Slider clamps.
            while (elapsedTime < freezeDuration)
            {
                elapsedTime += Time.deltaTime;
                
                // 빙결 슬라이더 업데이트
                frozenSign.value = elapsedTime / freezeDuration;
                
                yield return null;
            }
            
            // 빙결 해제
            isFrozen = false;
            freezeCoroutine = null;
            frozenSign.gameObject.SetActive(false);
            
            // 빙결 효과 숨기기
            if (frozenEffect != null)
            {
                frozenEffect.SetActive(false);
            }
            
            // 빙결 배경 이미지 숨기기
            if (frozenBackground != null)
            {
                frozenBackground.SetActive(false);
            }
        }

        /// <summary>
        /// 게임이 빙결 상태인지 확인 (눈뭉치들이 멈추기 위해)
        /// </summary>
        public bool IsFrozen()
        {
            // isFrozen 또는 isManualOpen이 true면 멈춤
            return isFrozen || isManualOpen;
        }

        /// <summary>
        /// 눈뭉치가 소멸될 때 호출됨
        /// </summary>
        public void OnSnowballDestroyed(Snowball snowball)
        {
            // 눈뭉치가 풀에 반환될 때 리스트에서도 제거
            if (activeSnowballs.Contains(snowball))
            {
                activeSnowballs.Remove(snowball);
            }
            ReturnSnowballToPool(snowball);
        }

        /// <summary>
        /// survivalTime is left untouched so the result screen can still read it.
        /// </summary>
        private void OnEndClear()
        {
            // 게임 상태 초기화
            gameStarted = false;
            gameEnded = true;
            isFrozen = false;
            isManualOpen = false;
            
            // 빙결 효과 및 배경 비활성화
            if (frozenEffect != null)
            {
                frozenEffect.SetActive(false);
            }
            
            if (frozenBackground != null)
            {
                frozenBackground.SetActive(false);
            }
            
            // 눈뭉치 생성 코루틴 중지
            if (spawnSnowballCoroutine != null)
            {
                StopCoroutine(spawnSnowballCoroutine);
                spawnSnowballCoroutine = null;
            }

            // 카운트다운 코루틴 중지
            if (countdownCoroutine != null)
            {
                StopCoroutine(countdownCoroutine);
                countdownCoroutine = null;
            }
            
            // 빙결 코루틴 중지
            if (freezeCoroutine != null)
            {
                StopCoroutine(freezeCoroutine);
                freezeCoroutine = null;
            }
            
            // 모든 활성화된 눈뭉치 파괴
            if (canvasTransform != null)
            {
                canvasTransform.GetComponentsInChildren<Snowball>()
                    .Where(snowball => snowball != null && snowball.gameObject != null && snowball.gameObject.activeSelf)
                    .ToList()
                    .ForEach(snowball => {
                        snowball.gameObject.SetActive(false);
                        ReturnSnowballToPool(snowball);
                    });
            }
                
            activeSnowballs.Clear();
        }

        /// <summary>
        /// 게임 종료
        /// </summary>
        void EndGame()
        {
            // 게임 상태 초기화
            OnEndClear();
            
            // 결과 UI 표시
            SnowBallFight.GameManager.instance.setState(GameManager.GameState.Result);
        }

        // ========== UI 버튼 이벤트 ==========

        /// <summary>
        /// 다시 시작 버튼 클릭
        /// </summary>
        public void OnRestartButton()
        {
            OnEndClear();

            gameStarted = false;
            StartGame();
        }

        // 게임 방법 표시 중에는 게임 일시정지
        public void OnShowManual()
        {
            isManualOpen = true;
        }

        public void OnHideManual()
        {
            isManualOpen = false;
        }

        /// <summary>
        /// 인트로로 이동 버튼 클릭
        /// </summary>
        public void OnExitButton()
        {
            OnEndClear();
            SnowBallFight.GameManager.instance.setState(GameManager.GameState.Intro);
        }

        /// <summary>
        /// 현재 생존 시간 반환
        /// </summary>
        public float GetSurvivalTime()
        {
            return survivalTime;
        }
    }
} 
