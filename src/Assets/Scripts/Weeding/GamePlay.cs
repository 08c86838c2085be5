/*
 * Runs the three-stage weeding round, where each stage gives 180 seconds to cut a set number of
 * weeds. A coroutine spawns weeds at random points and intervals while time remains, Update counts
 * down, and GameCharacter reports cuts through OnCuttingWeed. Reaching the count or pressing
 * Return calls OnStepSucceeded, and running out of time calls OnStepFailed. Both freeze the
 * character, stop spawning and show the stage result panel, whose buttons continue, restart or go
 * home. SetSetting has to run before StartGame, because the spawn ranges and weed counts come only
 * from it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Weeding
{
    public class GamePlay : MonoBehaviour
    {
        public TextMeshProUGUI step;
        public GameObject countParent;
        public Slider timeSlider;
        public TextMeshProUGUI timeText;
        public GameCharacter character;
        public GameObject weedPrefab;
        public Transform weedParent;
        public PlayStepResult resultPanel;

        private Image[] countImages;     // 잡초 count UI
        private int currentCount;       // 현재까지 발견한 잡초 수
        private int activateCount;     // 활성화된 잡초 수
        private float timer;           // 타이머
        private float spawnTimer;      // 잡초 생성 타이머
        private const int MAX_STAGE = 3;
        /// <summary>
        /// Seconds used on cleared stages, summed over the game and shown on the result screen.
        /// </summary>
        private float totalSuccessTime;

        public Sprite clearImage, defaultImage;

        public GameObject[] joystickButtons;

        private Vector2 initialCountPosition;  // 기본 countParent 위치 저장용 변수

        public List<RectTransform> spawnAreas;  //잡초 생성 가능한 범위들
        /// <summary>
        /// The first spawn waits this long. Every spawn then overwrites it with a random interval,
        /// so later stages and games begin with the last value rolled.
        /// </summary>
        public float spawnInterval = 1f;
        private float[] spawn_weed_1;
        private float[] spawn_weed_2;
        private float[] spawn_weed_3;
        private int weed_count_1;
        private int weed_count_2;
        private int weed_count_3;

        /// <summary>
        /// Runs from 1 to MAX_STAGE; going past it ends the game in the Result state.
        /// </summary>
        private int currentStage = 1;

        private void Start()
        {
            // Joystick buttons are hidden only on Windows, macOS and Linux standalone players;
            // every other platform keeps them.
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer)
            {
                foreach (GameObject joystickButton in joystickButtons)
                {
                    joystickButton.SetActive(false);
                }
            }
        }

        public void StartGame()
        {
            //시작시 count text의 위치값 초기화
            if (countImages == null || countImages.Length == 0)
            {
                countImages = countParent.transform.GetComponentsInChildren<Image>(true);
                initialCountPosition = countParent.GetComponent<RectTransform>().anchoredPosition;  // 초기 위치 저장
            }
            countParent.GetComponent<RectTransform>().anchoredPosition = initialCountPosition;  // 위치 원상 복구      


            character.ResetPosition();
            resultPanel.gameObject.SetActive(false);
            currentStage = 1;
            totalSuccessTime = 0;
            SetupStage();
        }

        private void ClearWeeds()
        {
            foreach (Transform weed in weedParent)
            {
                Destroy(weed.gameObject);
            }
        }

        private void SetupStage()
        {
            ClearWeeds();
            currentCount = 0;
            timeSlider.value = 1;
            timer = 180;
            SetTimeText();
            // The stage's weed count must not exceed the number of counter images, or the loop
            // below indexes past the array.
            if (currentStage == 1)
            {
                activateCount = weed_count_1;
            }
            else if (currentStage == 2)
            {
                activateCount = weed_count_2;
            }
            else if (currentStage == 3)
            {
                activateCount = weed_count_3;
            }

            //count image 초기값으로
            for (int i = 0; i < activateCount; i++)
            {
                countImages[i].gameObject.SetActive(true);
                countImages[i].sprite = defaultImage;
            }

            for (int i = activateCount; i < countImages.Length; i++)
            {
                countImages[i].gameObject.SetActive(false);
            }

            step.text = $"{currentStage}단계";

            character.SetMoveable(true);

            //잡초 생성타이머 시작
            spawnTimer = spawnInterval;
            // Stopping any earlier routine first leaves only one spawn routine running for the
            // stage.
            StopAllCoroutines();
            StartCoroutine(SpawnWeedRoutine());
        }

        void SetTimeText()
        {
            // 시간 형식 표시 (MM:SS)
            int minutes = Mathf.FloorToInt(timer / 60);
            // With 125.7 seconds left this gives 2 and 5, shown as "02 : 05".
            int seconds = Mathf.FloorToInt(timer % 60);
            timeText.text = string.Format("{0:00} : {1:00}", minutes, seconds);
        }

        /// <summary>
        /// The countdown pauses while the manual or a stage result panel is open. Because every
        /// stage end shows the result panel, a timeout calls OnStepFailed only once.
        /// </summary>
        private void Update()
        {
            //게임 진행중일떄
            if (GameManager.instance.manualPanel.gameObject.activeSelf || resultPanel.gameObject.activeSelf)
                return;

            //타이머 업데이트
            timer -= Time.deltaTime;
            // Clamping at zero keeps the display at 00 : 00.
            if (timer <= 0)
            {
                timer = 0;
                OnStepFailed();
            }
            // The slider runs from 1 down to 0, so 90 seconds left gives 0.5.
            timeSlider.value = timer / 180f;
            SetTimeText();

            // Return clears the current stage at once.
            if (Input.GetKeyDown(KeyCode.Return))
            {
                OnStepSucceeded();
            }
        }

        /// <summary>
        /// Only weeds still under weedParent count. Once the stage count is reached, success
        /// follows one second later; the timer keeps running in that second, so the stage time
        /// includes it.
        /// </summary>
        public void OnCuttingWeed(GameObject weed)
        {
            if (weed.transform.parent == weedParent)
            {
                weed.GetComponent<Weed.Weed>().OnCut();
                if (currentCount < activateCount)
                {
                    // The next counter slot plays its "Clear" trigger and switches to the cleared
                    // sprite.
                    countImages[currentCount].GetComponent<Animator>().SetTrigger("Clear");
                    countImages[currentCount].sprite = clearImage;
                    currentCount++;

                    if (currentCount >= activateCount)
                    {
                        Invoke("OnStepSucceeded", 1f);
                    }
                }
            }
        }

        // 잡초 랜덤 생성 코루틴
        private IEnumerator SpawnWeedRoutine()
        {
            yield return new WaitForSeconds(spawnInterval);  //첫생성 딜레이

            // Ends when time runs out, or earlier when StopAllCoroutines is called at a stage end
            // or setup.
            while (timer > 0)
            {
                RectTransform selectedArea = spawnAreas[Random.Range(0, spawnAreas.Count)];
                Vector3 localSpawnPosition = Vector3.zero;
                bool positionValid = false;
                int maxAttempts = 100; // 시도 횟수 제한
                int attempts = 0;
                while (!positionValid && attempts < maxAttempts)
                {
                    // Picks a random point within half the area's width and height of its local
                    // origin.
                    localSpawnPosition = new Vector3(Random.Range(-selectedArea.rect.width / 2, selectedArea.rect.width / 2), Random.Range(-selectedArea.rect.height / 2, selectedArea.rect.height / 2), 0);

                    Vector3 worldPosition = selectedArea.transform.TransformPoint(localSpawnPosition);
                    // Converted into weedParent's space so it can be compared with the
                    // localPosition of existing weeds.
                    Vector3 localPositionInWeedParent = weedParent.InverseTransformPoint(worldPosition);
                    positionValid = true;
                    foreach (Transform existingWeed in weedParent)
                    {
                        // Points closer than 150 units to any weed are rejected. After 100 failed
                        // tries, this cycle spawns nothing but still rolls the next interval.
                        if (Vector3.Distance(existingWeed.localPosition, localPositionInWeedParent) < 150)
                        {
                            positionValid = false;
                            break;
                        }
                    }
                    attempts++;
                }
                if (!positionValid)
                {
                    Debug.LogWarning("잡초를 놓을 수 있는 위치를 찾지 못했습니다.");
                }

                if (positionValid)
                {
                    GameObject weed = Instantiate(weedPrefab, weedParent);
                    weed.transform.position = selectedArea.transform.TransformPoint(localSpawnPosition);
                    weed.GetComponent<Weed.Weed>().StartLifeCycle();
                }
                // At stage 2 with the default range, the next wait falls between 1.5 and 2.5
                // seconds.
                if (currentStage == 1)
                {
                    spawnInterval = Random.Range(spawn_weed_1[0], spawn_weed_1[1]);
                }
                else if (currentStage == 2)
                {
                    spawnInterval = Random.Range(spawn_weed_2[0], spawn_weed_2[1]);
                }
                else if (currentStage == 3)
                {
                    spawnInterval = Random.Range(spawn_weed_3[0], spawn_weed_3[1]);
                }
                yield return new WaitForSeconds(spawnInterval);
            }
        }

        private void OnStepSucceeded()
        {
            character.SetMoveable(false);
            StopAllCoroutines();
            // Clearing with 42.5 seconds left adds 137.5.
            totalSuccessTime += 180 - timer;
            resultPanel.SetShow(currentStage, true);
        }

        private void OnStepFailed()
        {
            character.SetMoveable(false);
            StopAllCoroutines(); //생성 정지
            resultPanel.SetShow(currentStage, false);
        }

        private void StartNextStage()
        {
            currentStage++;
            // After stage 3 the game goes to Result instead of a fourth stage.
            if (currentStage <= MAX_STAGE)
            {
                SetupStage();
            }
            else
            {
                GameManager.instance.setState(GameManager.GameState.Result);
            }
        }

        /////////////////////////////////////////////////////////////////////////////
        //////////////////// PlayStepResultPanel Button
        public void OnNextStepButton()
        {
            resultPanel.gameObject.SetActive(false);
            StartNextStage();
        }

        public void OnHomeButton()
        {
            GameManager.instance.setState(GameManager.GameState.Intro);
        }

        /// <summary>
        /// Starts again from stage 1 with the total time reset.
        /// </summary>
        public void OnRestartButton()
        {
            StartGame();
        }

        public float GetTotalSuccessTime()
        {
            return totalSuccessTime;
        }

        /// <summary>
        /// The arrays are stored as passed, not copied.
        /// </summary>
        public void SetSetting(float characterSpeed, float[] spawn_weed_1, float[] spawn_weed_2, float[] spawn_weed_3, int weed_count_1, int weed_count_2, int weed_count_3)
        {
            character.moveSpeed = characterSpeed;
            this.spawn_weed_1 = spawn_weed_1;
            this.spawn_weed_2 = spawn_weed_2;
            this.spawn_weed_3 = spawn_weed_3;
            this.weed_count_1 = weed_count_1;
            this.weed_count_2 = weed_count_2;
            this.weed_count_3 = weed_count_3;
        }
    }
}
