/*
 * Runs one spot-the-difference round. StartGame resets energy, score and timer, starts the
 * countdown coroutine, and instantiates the next picture prefab with handlers for its success and
 * wrong-click events. Finding every difference sets MissionClear, while running out of energy or
 * time sets MissionFail. Each ending blocks further clicks, waits one second and tells GameManager
 * to show the result, which reads the outcome back through IsMissionCleared. Stage order is
 * shuffled once in Awake and then cycled across rounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace SpotTheDifference
{
    public class GamePlay : MonoBehaviour
    {
        //스테이지 UI
        [System.Serializable]
        public class StageInstance
        {
            public List<PictureBox> prefabList;
        }
        public List<StageInstance> stageInstanceList = new List<StageInstance>();
        public Transform pictureContainer;
#region Energy
        public Transform energyIcons;
#endregion
#region Timer
        public Slider gameTimerSlider; // 타이머를 표시할 슬라이더
        public TextMeshProUGUI gameTimerText; // 타이머를 표시할 텍스트
        private float totalGameTime = -1; // 게임 시간 (초) 설정 setting에서 Stage_duration 변경
        private float remainingTime; // 남은 시간
#endregion
        private int energyCount; // 현재 남은 에너지 수
        private PictureBox currentPicture; // 현재 표시되는 그림
        public enum PlayState
        {
            Playing,
            MissionClear,
            MissionFail
        }
        private PlayState gameState;
        private int selectedPrefabIndex = -1;
        private List<StageInstance> shuffledStageInstanceList; // 무작위로 섞인 스테이지 연습 프리팹 인스턴스 리스트
        private int lastPrefabIndex = -1; // 이전에 사용된 연습 프리팹 인덱스
        private int currentStageIndex = 0; // 현재 로드한 스테이지 번호
        private void Awake()
        {
            ShufflePrefabsStage();
        }
        private void ShufflePrefabsStage()
        {
            // 스테이지 연습 프리팹을 무작위로 섞은 리스트 생성
            shuffledStageInstanceList = stageInstanceList.OrderBy(x => Guid.NewGuid()).ToList();
        }

        internal bool IsMissionCleared()
        {
            return gameState == PlayState.MissionClear;
        }
#region 게임 시작
        internal void StartGame()
        {
            // 게임 시작
            gameState = PlayState.Playing; // 게임 상태 초기화
            energyCount = energyIcons.childCount; // 에너지 아이콘 수 초기화
            UpdateEnergyIcons(energyCount);
            currentScore = 0; // 점수 초기화
            //게임 시작시의 시간을 설정함. 단, 틀린곳이 모두 찾아지면 게임이 바로 종료됨.
            totalGameTime = GameManager.instance.stage_duration;
            // Falls back to 120 seconds when the setting is missing or not positive.
            if(totalGameTime <= 0) totalGameTime = 120;
            remainingTime = totalGameTime; // 남은 시간 초기화
            StartCoroutine(GameTimer()); // 타이머 코루틴 시작
            LoadStagePrefab(); // Stage 표시
            // Counts the buttons under Picture_Sub, inactive ones included, because the new
            // picture's Start, which fills sampleButtonList, has not run yet.
            currentScoreText.text = string.Format("{0}/{1}", currentScore, currentPicture.transform.Find("Picture_Sub").GetComponentsInChildren<Button>(true).Length);
        }
        private void LoadStagePrefab()
        {
            if (currentPicture != null)
                Destroy(currentPicture.gameObject); // 기존 그림 삭제
            selectedPrefabIndex = currentStageIndex;
            // Stages rotate through the shuffled list: with 3 stages, rounds use stage 0, 1, 2,
            // then 0 again.
            currentStageIndex = (currentStageIndex + 1) % shuffledStageInstanceList.Count;
            // The prefab index is shared across stages. Starting from -1, the first round takes
            // prefab 0. If the next stage has 2 prefabs, it takes (0 + 1) % 2 = 1.
            int currentIndex = (lastPrefabIndex + 1) % shuffledStageInstanceList[selectedPrefabIndex].prefabList.Count;
            lastPrefabIndex = currentIndex;
            Debug.Log(string.Format("LoadStagePrefab {0}  {1}", currentStageIndex, lastPrefabIndex));
            currentPicture = Instantiate(shuffledStageInstanceList[selectedPrefabIndex].prefabList[currentIndex], pictureContainer).GetComponent<PictureBox>();
            currentPicture.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            // The picture is freshly instantiated, so each handler is attached to it exactly once.
            currentPicture.actionSuccess += OnClickSuccess;
            currentPicture.actionWrong += OnClickWrong;
            // Re-enables the clicks that DelayedGameOver blocked at the end of the previous round.
            pictureContainer.GetComponent<CanvasGroup>().blocksRaycasts = true;
            Debug.Log(string.Format("선택된 Stage{0} currentStageIndex{1}", selectedPrefabIndex, currentStageIndex));
        }
#endregion

#region 게임 성공 실패
        private int currentScore;
        public TextMeshProUGUI currentScoreText;
        private void UpdateScoreText(int score)
        {
            // sampleButtonList is filled in the picture's own Start, before any spot can be
            // clicked.
            currentScoreText.text = string.Format("{0}/{1}", score, currentPicture.sampleButtonList.Count);
            currentScoreText.transform.parent.GetComponent<Animator>().SetTrigger("Shake");
        }
        // EnergyUI 
        private void UpdateEnergyIcons(int energyCount)
        {
            energyIcons.GetComponent<Animator>().SetTrigger("EnergyUpdate");
            for (int i = 0; i < energyIcons.childCount; i++)
            {
                // Icons with an index below energyCount stay lit: with 3 icons and energyCount 1,
                // only the first shows Active.
                energyIcons.GetChild(i).Find("Active").gameObject.SetActive(i < energyCount);
            }
        }

        private void OnClickWrong()
        {
            energyCount--;
            UpdateEnergyIcons(energyCount);
            if (energyCount <= 0)
            {
                //모든 에너지가 Off 되면 게임 종료
                gameState = PlayState.MissionFail;
                // Stopping coroutines halts the timer, so it cannot start a second
                // DelayedGameOver.
                StopAllCoroutines();
                StartCoroutine(DelayedGameOver());
                return;
            }
        }

        private void OnClickSuccess(int remainSpotCount)
        {
            // The score comes from the spots still left: 5 spots with 2 remaining gives 3.
            currentScore = currentPicture.sampleButtonList.Count - remainSpotCount;
            UpdateScoreText(currentScore);
            Debug.Log(string.Format("OnClickSuccess {0}/{1} {2}", currentScore, currentPicture.sampleButtonList.Count, remainSpotCount));
            if (remainSpotCount <= 0)
            {
                //모든 Sample버튼을 찾으면 게임 종료
                gameState = PlayState.MissionClear;
                StopAllCoroutines();
                StartCoroutine(DelayedGameOver());
            }
        }
        private IEnumerator DelayedGameOver()
        {
            // Blocking raycasts on the container stops further clicks during the one-second wait.
            pictureContainer.GetComponent<CanvasGroup>().blocksRaycasts = false;
            // 1초 동안 대기
            yield return new WaitForSeconds(1f);
            GameManager.instance.OnClickGameOver();
        }

#endregion

#region 타이머 코루틴
        private IEnumerator GameTimer()
        {
            while (remainingTime > 0)
            {
                // The loop ends on the first frame where remainingTime reaches zero or below.
                remainingTime -= Time.deltaTime; // 매 프레임마다 남은 시간 감소
                gameTimerSlider.value = remainingTime / totalGameTime; // 슬라이더 업데이트
                // Ceiling rounds the display up: 75.2 s becomes 76, shown as 01 : 16, and 0.3 s
                // still shows 00 : 01.
                int totalSeconds = (int)Math.Ceiling(remainingTime);
                int minutes = totalSeconds / 60;
                int seconds = totalSeconds % 60;
                gameTimerText.text = string.Format("남은 시간 {0:00} : {1:00}", minutes, seconds);
                yield return null;
            }
            // 시간이 0이 되면 게임 종료
            gameState = PlayState.MissionFail;
            StartCoroutine(DelayedGameOver());
        }
#endregion
    }
}
