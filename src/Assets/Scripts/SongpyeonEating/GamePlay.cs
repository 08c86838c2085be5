/*
 * Runs one round of catching falling songpyeon. StartGame resets the score, hearts, timer and
 * character position, then sets `gameStarted` directly or after a 3-2-1 countdown and launches the
 * spawn coroutine. While `gameStarted` is true, Update moves the character from keyboard or
 * joystick input and counts the timer down. Each spawned Songpyeon calls back into
 * OnEatingSongpyeon or OnSongpyeonMissed to change the score and hearts. The round ends through
 * EndGame, on timeout or losing all hearts, or through OnExitButton; both clear spawned objects
 * and hand control to GameManager.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SongpyeonEating
{
    public class GamePlay : MonoBehaviour
    {
        public TextMeshProUGUI timeText; // 제한시간
        public TextMeshProUGUI scoreText; // 점수
        public Text countdownText; // 카운트다운
        /// <summary>
        /// Songpyeon compares the transform it collides with against this one. The eat animation
        /// swaps its children 0 and 1.
        /// </summary>
        public RectTransform character; // 캐릭터(conch, udang), 송편 떨어지면 들어있는 속도로 움직임
        /// <summary>
        /// Hearts are used up from the last index down to 0.
        /// </summary>
        public GameObject[] hearts; // 하트 0,1,2

        public GameObject songpyeonUIPrefab; // 송편 프리팹

        public RectTransform canvasTransform; // 사용하는 캔버스
        public float maxPlayTime = 120f; // 최대 제한시간
        public float spawnInterval = 1f; // 송편 생성 간격
        public float fallSpeed = 20f; // 송편 떨어지는 속도
        public float characterSpeed = 200f; // 좌액 움직임 속도
        public bool useCountdown = true; // 카운트다운 사용 여부

        private int score; // 현재 점수
        private int eatCount; // 먹은 송편 개수
        /// <summary>
        /// Counts down in seconds while playing and is clamped at 0.
        /// </summary>
        private float playTime; // 남은 시간
        private bool gameStarted; // 게임 시작 여부 
        /// <summary>
        /// Index of the next heart to hide. It reaches -1 when all hearts are gone.
        /// </summary>
        private int currentHeartIndex; // 현재 표시된 하트 인덱스
        /// <summary>
        /// Kept so a new eat can stop the running animation before restarting it.
        /// </summary>
        private Coroutine eatAnimationCoroutine; // 캐릭터 캐릭터2 작동 용
        public GameObject scoreTextPrefab;//점수 프리팹                      
        public RectTransform scoreParentTransform;//점수 부모 위치. 이 코드에선 캔버스로.
        // Ultimate Joystick
        public UltimateJoystick joystick;
        //조이스틱 Js버튼 화살표
        public GameObject[] joystickButtons;// 버튼 이미지
        /// <summary>
        /// Only the Windows, macOS and Linux standalone players hide the on-screen arrow buttons.
        /// The editor and mobile builds keep them.
        /// </summary>
        private void Start()
        {
            // PC 빌드일 경우
            if (Application.platform == RuntimePlatform.WindowsPlayer
            || Application.platform == RuntimePlatform.OSXPlayer
            || Application.platform == RuntimePlatform.LinuxPlayer)
            {
                // js버튼을 비활성화하여 숨기기
                foreach (GameObject button in joystickButtons)
                {
                    button.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Only positive values override the current fields. `characterSize` scales X and Y equally
        /// and keeps Z at 1, so 1.5 gives a scale of (1.5, 1.5, 1).
        /// </summary>
        public void SetSetting(float spawnInterval, float fallSpeed, float maxPlayTime, float characterSpeed, float characterSize)
        {
            if (spawnInterval > 0)
            {
                this.spawnInterval = spawnInterval;
            }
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
                character.localScale = new Vector3(characterSize, characterSize, 1);
            }
        }

        public void StartGame() // 게임 시작 호출
        {
            // One extra second is added. With maxPlayTime 120 the clock starts at 121, the first
            // display reads "02:01", and the round lasts 121 seconds of play.
            playTime = maxPlayTime + 1;
            score = 0;
            eatCount = 0;
            scoreText.text = score.ToString();

            currentHeartIndex = hearts.Length - 1;
            if (character != null)
            {
                Vector2 pos = character.anchoredPosition;
                pos.x = 0;
                character.anchoredPosition = pos;
            }
            foreach (var heart in hearts)
            {
                heart.SetActive(true);
            }

            // While a round is running, the flag stops a second spawn loop from starting.
            // OnEndClear clears it, so the next round can start.
            if (!gameStarted)
            {
                if (useCountdown)
                {
                    StartCoroutine(StartGameCountdown());
                }
                else
                {
                    StartGameDirectly();
                }
            }
        }

        private void StartGameDirectly()
        {
            countdownText.text = "";
            // The flag must be set before the spawner starts, because its while loop checks the
            // flag on entry and would exit at once otherwise.
            gameStarted = true;
            StartCoroutine(SpawnSongpyeon());
            
        }

        /// <summary>
        /// Shows 3, 2 and 1 for one second each, then "Start!" for one more second, so spawning
        /// begins four seconds after StartGame.
        /// </summary>
        private IEnumerator StartGameCountdown()
        {
            // 카운트다운 : 3 -> Start
            for (int countdown = 3; countdown > 0; countdown--)
            {
                countdownText.text = countdown.ToString();
                yield return new WaitForSeconds(1f);
            }
            countdownText.text = "Start!";
            yield return new WaitForSeconds(1f);

            StartGameDirectly();
        }

        private IEnumerator SpawnSongpyeon()
        {
            while (gameStarted)
            {
                // X is picked across the full canvas width measured from its centre, so a width of
                // 1080 gives -540 to 540. Y is 10 units above the top edge.
                float spawnX = Random.Range(-canvasTransform.rect.width / 2, canvasTransform.rect.width / 2);// 화면 위쪽에서 생성
                float spawnY = canvasTransform.rect.height / 2 + 10; // 화면 위쪽에서 생성
                Vector2 spawnPosition = new Vector2(spawnX, spawnY);

                GameObject UiObject = Instantiate(songpyeonUIPrefab, canvasTransform);
                UiObject.GetComponent<RectTransform>().anchoredPosition = spawnPosition;

                // Random.value below 0.55 gives Normal and anything else gives Bad. The Good type
                // is never spawned here.
                Songpyeon.SongpyeonType type = Random.value < 0.55 ? Songpyeon.SongpyeonType.Normal : Songpyeon.SongpyeonType.Bad;//55%확률로 정상송편,45% 확률로 상한송편생성
                // Each songpyeon receives fallSpeed at spawn time, so later setting changes do not
                // alter ones already falling.
                UiObject.GetComponent<Songpyeon>().Initialize(fallSpeed, character.transform, this, type);
                // `gameStarted` is only checked again after this wait, so the loop ends at most
                // one interval after the round stops.
                yield return new WaitForSeconds(spawnInterval);
            }
        }

        private void Update()
        {
            // The character does not move and the timer does not run during the countdown or after
            // the round has ended.
            if (!gameStarted) return;

            // 캐릭터 이동 조이스틱 입력
            // Ultimate Joystick 사용
            // 기존 Input.GetAxis("Horizontal") 코드
            float horizontalInput = Input.GetAxis("Horizontal");

            // Ultimate Joystick이 설정되어 있으면, Ultimate Joystick 값을 사용
            if (joystick != null && joystick.GetHorizontalAxis() != 0)
            {
                // The joystick overrides the keyboard only while it is deflected. When it is
                // released, keyboard input still applies.
                horizontalInput = joystick.GetHorizontalAxis();
            }            
            if (character != null)
            {
                Vector2 Position = character.anchoredPosition;
                // For example, input 1 with characterSpeed 200 and deltaTime 0.02 moves the
                // character 4 units in that frame.
                Position.x += horizontalInput * Time.deltaTime * characterSpeed;
                // Keeps the character's centre between the left and right edges of the canvas.
                Position.x = Mathf.Clamp(Position.x, -canvasTransform.rect.width / 2, canvasTransform.rect.width / 2);
                character.anchoredPosition = Position;
            }

            // 남은 제한시간 업데이트
            playTime -= Time.deltaTime;
            // The time is pinned at 0 so the clock reads 00:00. EndGame's switch to Result
            // deactivates this panel, which stops further Updates.
            if (playTime <= 0)
            {
                playTime = 0;
                EndGame();//0 보다 적을 수 있으므로 엔드게임 작동 및 표시 고정
            }

            // For example, 75.4 seconds gives 1 minute and 15 seconds, shown as "01:15".
            int minutes = Mathf.FloorToInt(playTime / 60);
            int seconds = Mathf.FloorToInt(playTime % 60);
            timeText.text = $"남은 시간 {minutes:00}:{seconds:00}";
        }

        public void IncreaseScore(int addScore, Vector2 position)
        {
            // The score never drops below 0. Score 20 with -30 becomes 0, yet the popup below
            // still shows -30.
            score = Mathf.Max(0, score + addScore);
            scoreText.text = score.ToString();
            
            // 점수 UI 생성 기능 추가
            if (scoreTextPrefab != null && scoreParentTransform != null)
            {
                // The popup appears where the songpyeon was. Score.SetScore makes it float up,
                // fade and destroy itself after one second.
                GameObject scoreUI = Instantiate(scoreTextPrefab, scoreParentTransform);
                RectTransform scoreUIRect = scoreUI.GetComponent<RectTransform>();
                scoreUIRect.anchoredPosition = position;//송편 - 캐릭터 위치와 같음
                Score scoreComponent = scoreUI.GetComponent<Score>();
                scoreComponent.SetScore(addScore);
            }
            
        }

        public void OnEatingSongpyeon(Songpyeon songpyeon) // 송편을 먹음 호출
        {
            // Normal adds 60 and counts as eaten. Bad subtracts 30 and removes a heart. Good
            // matches neither branch and has no effect.
            if (songpyeon.GetSongpyeonType() == Songpyeon.SongpyeonType.Normal)
            {
                eatCount++;
                IncreaseScore(60,songpyeon.GetComponent<RectTransform>().anchoredPosition);
                PlayEatAnimation();
            }
            else if (songpyeon.GetSongpyeonType() == Songpyeon.SongpyeonType.Bad)
            {
                // 상한 송편을 움직이는 동안 먹었을 때
                IncreaseScore(-30,songpyeon.GetComponent<RectTransform>().anchoredPosition);

                // 하트 UI를 하나 지움
                if (currentHeartIndex >= 0)
                {
                    // With three hearts, the third Bad songpyeon eaten sets the index to -1 and
                    // ends the round.
                    hearts[currentHeartIndex].SetActive(false);
                    currentHeartIndex--; // 인덱스 감소

                    // 모든 하트가 지워졌을 경우 게임 오버
                    if (currentHeartIndex < 0)
                    {
                        EndGame();
                    }
                }
            }

        }

        public void PlayEatAnimation()
        {
            // 실행 중인 경우 중단
            if (eatAnimationCoroutine != null)
            {
                // Without this stop, an earlier coroutine's delayed restore could switch the
                // sprite back in the middle of a newer eat animation.
                StopCoroutine(eatAnimationCoroutine);
            }

            // eat 코루틴 초기화
            eatAnimationCoroutine = StartCoroutine(PlayEatAnimationCoroutine());
        }

        private IEnumerator PlayEatAnimationCoroutine()
        {
            // character(0) 비활성화, character(1) 활성화
            character.GetChild(0).gameObject.SetActive(false);
            // Child 1 is shown and child 0 hidden for 0.5 seconds, then they are swapped back.
            character.GetChild(1).gameObject.SetActive(true);

            // 0.5초 대기
            yield return new WaitForSeconds(0.5f);

            // character(0) 활성화, character(1) 비활성화
            character.GetChild(0).gameObject.SetActive(true);
            character.GetChild(1).gameObject.SetActive(false);
        }



        /// <summary>
        /// Songpyeon.Update calls this once per songpyeon, because it sets its fading flag at the
        /// same time. Only a missed Normal costs 30 points; a missed Bad is free.
        /// </summary>
        public void OnSongpyeonMissed(Songpyeon songpyeon)//송편이 바닥으로 떨어짐 호출시
        {
            if (songpyeon.GetSongpyeonType() == Songpyeon.SongpyeonType.Normal)
            {
                IncreaseScore(-30,songpyeon.GetComponent<RectTransform>().anchoredPosition);// 정상 송편 놓쳤으면 감점 30점
            }
        }

        // 현재 진행 중에 있는 Songpyeon(송편 프리팹) 오브젝트 파괴 및 게임오버 처리
        private void OnEndClear()
        {
            // Clearing the flag stops Update and ends the spawn loop the next time it wakes.
            gameStarted = false;
            // Songpyeon 컴포넌트가 있는 자식들만 삭제
            for (int i = canvasTransform.childCount - 1; i >= 0; i--)
            {
                Transform child = canvasTransform.GetChild(i);
                // Only children that carry a Songpyeon component are destroyed, so other children
                // of the canvas stay.
                if (child.GetComponent<Songpyeon>() != null)
                {
                    Destroy(child.gameObject);
                }
            }
            for (int i = scoreParentTransform.childCount - 1; i >= 0; i--)
            {
                // Every child of the popup parent is destroyed, including floating score texts
                // that have not finished fading.
                Destroy(scoreParentTransform.GetChild(i).gameObject);
            }
        }

        private void EndGame()
        {
            // OnEndClear leaves `score` and `eatCount` untouched, so the Result state can still
            // read them through GetScore and GetCount.
            OnEndClear();
            GameManager.instance.setState(GameManager.GameState.Result);
        }

        public void OnExitButton()
        {
            OnEndClear();
            // Leaves for the intro without showing results. The score stays in the fields until
            // the next StartGame resets it.
            GameManager.instance.setState(GameManager.GameState.Intro);
        }

        public int GetCount()
        {
            return eatCount;
        }

        public int GetScore()
        {
            return score;
        }
    }
}
