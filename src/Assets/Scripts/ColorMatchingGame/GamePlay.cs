using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMatchingGame
{
    /// <summary>
    /// 게임 플레이 로직을 관리하는 클래스
    /// </summary>
    public class GamePlay : MonoBehaviour
    {
        /// <summary>
        /// Only the first instance is kept. GameManager and the slots reach play logic through it.
        /// </summary>
        public static GamePlay instance; // 싱글톤 인스턴스

        [Header("Cylinder Settings")]
        public Transform cylinderContainer; // 실린더 컨테이너
        public GameObject cylinderPrefab; // 실린더 프리팹
        private const int SLOT_COUNT_PER_CYLINDER = 5; // 총 슬롯 개수
        /// <summary>
        /// Passed to Cylinder.Initialize as the active slot count, and used as the number of items
        /// placed in each cylinder.
        /// </summary>
        private const int INITIAL_SLOTS_FILLED_PER_CYLINDER = 4;   // 초기 채워진 슬롯 개수
        [Header("Game Settings")]
        public int cylinderCount = 5; // 실린더 개수

        [Header("Item Sprites")]
        [Tooltip("ItemType enum 순서대로 Sprite를 등록하세요 (Dugeonju, Gukhaju, Changpoju, Aengduhwachae, Dosoju)")]
        public List<Sprite> itemSprites = new List<Sprite>(); // 아이템 스프라이트 리스트 (ItemType 순서대로 등록)

        /// <summary>
        /// Indexed by the ItemType integer value, so the order must follow the enum.
        /// </summary>
        [Header("Stage goal — 이름 강조 색 (ItemType 순서)")]
        [Tooltip("인덱스 = ItemType 정수값 (0=두견주, 1=국화주, 2=창포주, 3=앵두화채, 4=도소주). 비어 있거나 범위 밖이면 흰색")]
        public Color[] goalNameHighlightColors =
        {
            new Color32(0xC4, 0x1E, 0x3A, 0xFF),
            new Color32(0xE8, 0x5D, 0x04, 0xFF),
            new Color32(0x2E, 0x86, 0xAB, 0xFF),
            new Color32(0xC7, 0x7D, 0xFF, 0xFF),
            new Color32(0x38, 0x6A, 0x1F, 0xFF)
        };

        [Tooltip("두 번째 목표 문구에서 \"5개\" 부분의 글자 크기 배율 (기본 1.2)")]
        [Range(1f, 2f)]
        public float stageGoalMessage2NumberScale = 1.2f;

        public TextMeshProUGUI timeText; // 시간 텍스트 (스테이지 페이지 등에 연결)
        public TextMeshProUGUI stageText; // 실시간 플레이 중 'N단계' 표시용 (비우면 무시)
        [Tooltip("스테이지 클리어 시 완성 병 이미지")]
        public UnityEngine.UI.Image clearBottleImage;
        [Tooltip("ItemType 순서대로 클리어 병 스프라이트 (0=두견주 … 4=도소주)")]
        public Sprite[] clearBottleSprites;
        public TextMeshProUGUI stageClearText; // 스테이지 클리어 텍스트
        public RectTransform stageClearSign; // 스테이지 클리어 간판 이미지 RectTransform

        [Tooltip("현재 스테이지 표시 (예: 1단계 ~ 5단계). 비어 있으면 무시")]
        public TextMeshProUGUI currentStageText;
        [Tooltip("구 UI용. 비워 두면 무시")]
        public TextMeshProUGUI stageGoalText;
        [Tooltip("구 방식: 자식 Image에 스프라이트. stageGoalMessage_Image가 있으면 우선 사용")]
        public Transform stageGoalSampleSpriteTransform;
        [Tooltip("\"두견주\" 등 이름만 색상 강조, 뒤는 \"를 만들어 봐요!\"")]
        public TextMeshProUGUI stageGoalMessage_1;
        [Tooltip("고정 문구 + \"5개\"에 목표 색·크기(Rich Text). Rich Text 옵션 켜기")]
        public TextMeshProUGUI stageGoalMessage_2;
        [Tooltip("목표 술 스프라이트 (있으면 여기에만 설정)")]
        public Image stageGoalMessage_Image;
        [Header("Stage Settings")]
        [Tooltip("스테이지별 제한 시간(초). 인덱스 0=1단계 … 시간 내 클리어 시 다음 스테이지로 진행")]
        public float[] stageTimeLimits = new float[] { 150f, 120f, 90f, 75f, 60f };
        private int currentStage = 1; // 현재 스테이지 (1부터 시작)

        [Tooltip("비어 있으면 표시하지 않음. 각 실린더의 최상위 슬롯만 움직일 수 있다는 안내 메시지")]
        public TextMeshProUGUI ruleHintText;

        [Header("Stage Result View")]
        [Tooltip("스테이지 클리어 후 결과 메시지를 보여주는 뷰 (GamePlay와 Result 사이). 다음 스테이지 버튼으로 진행")]
        public StageResultView stageResultView;

        private List<Cylinder> cylinders; // 실린더 리스트
        
        // 게임 상태
        public enum PlayState
        {
            Playing, // 진행 중
            MissionClear, // 미션 성공
            MissionFail, // 미션 실패
        }
        public PlayState gameState = PlayState.Playing; // 게임 상태
        private bool isGameComplete = false; // 게임 완료 여부
        /// <summary>
        /// Whole-game clock, separate from stageStartTime. Only ResumeGame reduces it by pauses.
        /// </summary>
        private float startTime = 0f; // 시작 시간
        private const int MAX_STAGE = 5; // 최대 스테이지
        private ItemType targetItemType = ItemType.Dugeonju; // 게임 시작 시 완성해야 할 아이템 타입
        public List<ItemType> usedTargetTypes = new List<ItemType>(); // 지금까지 사용된 목표 술 목록

        private bool isPaused = false; // 일시정지 상태
        private float totalPausedDuration = 0f; // 총 일시정지 시간 (초)
        private float pauseStartTime = 0f; // 일시정지 시작 시간
        private float stageStartTime = 0f; // 현재 스테이지 시작 시간
        private float stagePausedDuration = 0f; // 현재 스테이지 일시정지 시간
        private bool isStageTimeLimitActive = false; // 스테이지 제한 시간 카운트 활성화 여부
        public bool IsPaused => isPaused;

        private void Awake()
        {
            // 싱글톤 패턴 설정
            if (instance == null)
            {
                instance = this;
            }

            cylinders = new List<Cylinder>();
        }

        /// <summary>
        /// 게임 시작
        /// </summary>
        public void StartGame()
        {
            Debug.Log("GamePlay 게임 시작");

            gameState = PlayState.Playing;
            isGameComplete = false;
            isPaused = false;
            totalPausedDuration = 0f;
            startTime = Time.time;
            currentStage = 1; // 첫 스테이지부터 시작
            usedTargetTypes.Clear(); // 목표 술 목록 초기화

            UpdateStageText();
            UpdateTimeText();

            if (stageClearText != null)
            {
                stageClearText.gameObject.SetActive(false);
            }
            if (stageClearSign != null)
            {
                stageClearSign.gameObject.SetActive(false);
            }
            HideClearBottleImage();
            if (stageResultView != null)
            {
                stageResultView.Hide();
            }

            ClearCylinders();
            InitializeCylinders();
            ResetStageTimer(); // 스테이지 타이머 초기화
            ShowRuleHintMessage(); // 규칙: 위에서만 이동 가능
        }

        private void Update()
        {
            // The timer runs only while Playing, unpaused and active. OnStageTimeUp clears the
            // active flag, so time-up fires once per stage.
            if (gameState == PlayState.Playing && !isPaused && isStageTimeLimitActive)
            {
                UpdateTimeText();

                // 스테이지 제한 시간 종료 체크
                if (GetStageRemainingTime() <= 0f)
                {
                    OnStageTimeUp();
                }
            }
        }

        /// <summary>
        /// 시간 텍스트 업데이트 (스테이지 제한 시간 카운트다운)
        /// </summary>
        private void UpdateTimeText()
        {
            if (timeText == null)
                return;

            float remainingTime = GetStageRemainingTime();
            int minutes = Mathf.FloorToInt(remainingTime / 60f);
            // Example: 75.4 s remaining shows "01 : 15". GetStageRemainingTime never goes below 0,
            // so the display stops at 00 : 00.
            int seconds = Mathf.FloorToInt(remainingTime % 60f);
            timeText.text = $"남은 시간: {minutes:00} : {seconds:00}";
        }

        /// <summary>
        /// 현재 스테이지 타이머 리셋 (시작 시·다음 스테이지 전환 시 호출)
        /// </summary>
        private void ResetStageTimer()
        {
            stageStartTime = Time.time;
            stagePausedDuration = 0f;
            isStageTimeLimitActive = true;
            UpdateTimeText();
        }

        /// <summary>
        /// 현재 스테이지에서 경과한 시간 (일시정지 제외)
        /// </summary>
        private float GetStageElapsedTime()
        {
            // A zero start time is treated as "not started yet".
            if (stageStartTime <= 0f)
                return 0f;

            // An ongoing pause is subtracted as well, so the countdown freezes while paused.
            // Example: started at 10, 5 s paused earlier, now 40 gives 25 s elapsed.
            float currentPausedDuration = isPaused ? (Time.time - pauseStartTime) : 0f;
            return Time.time - stageStartTime - stagePausedDuration - currentPausedDuration;
        }

        /// <summary>
        /// 스테이지별 제한 시간(초) 조회 (인덱스 범위 초과 시 60초)
        /// </summary>
        private float GetStageTimeLimit(int stage)
        {
            int index = stage - 1;
            if (stageTimeLimits != null && index >= 0 && index < stageTimeLimits.Length)
            {
                return stageTimeLimits[index];
            }
            return 60f;
        }

        /// <summary>
        /// 현재 스테이지 남은 시간 (0 이하가 되면 시간 초과로 실패)
        /// </summary>
        private float GetStageRemainingTime()
        {
            float limit = GetStageTimeLimit(currentStage);
            float elapsed = GetStageElapsedTime();
            return Mathf.Max(0f, limit - elapsed);
        }

        /// <summary>
        /// 스테이지 제한 시간 초과 시 호출
        /// </summary>
        private void OnStageTimeUp()
        {
            if (!isStageTimeLimitActive)
                return;

            isStageTimeLimitActive = false;
            // The state must be MissionFail before the game-over call, because
            // GameManager.SetState reads it to choose the fail result.
            gameState = PlayState.MissionFail;
            Debug.Log($"스테이지 {currentStage} 시간 초과");

            DelayedGameOver();
        }

        private void UpdateStageText()
        {
            string text = $"{currentStage}단계";
            if (stageText != null)
            {
                stageText.text = text;
            }
            // 실시간 플레이 중 스테이지 표시 (예: 1단계)
            if (currentStageText != null)
            {
                currentStageText.text = text;
            }
        }

        public string GetItemTypeKoreanName(ItemType itemType)
        {
            switch (itemType)
            {
                case ItemType.Dugeonju:
                    return "두견주";
                case ItemType.Gukhaju:
                    return "국화주";
                case ItemType.Changpoju:
                    return "창포주";
                case ItemType.Aengduhwachae:
                    return "앵두화채";
                case ItemType.Dosoju:
                    return "도소주";
                default:
                    // Unknown values fall back to the enum name.
                    return itemType.ToString();
            }
        }

        private Color GetItemTypeGoalHighlightColor(ItemType itemType)
        {
            int i = (int)itemType;
            if (goalNameHighlightColors != null && i >= 0 && i < goalNameHighlightColors.Length)
            {
                return goalNameHighlightColors[i];
            }
            return Color.white;
        }

        private string BuildStageGoalMessage2RichText()
        {
            string hex = ColorUtility.ToHtmlStringRGB(GetItemTypeGoalHighlightColor(targetItemType));
            // A scale of 1.2 becomes 120%. The clamp keeps the value between 100 and 300 even if
            // the field is set outside its inspector range.
            int pct = Mathf.Clamp(Mathf.RoundToInt(stageGoalMessage2NumberScale * 100f), 100, 300);
            return $"1개의 병에 같은 재료를 <size={pct}%><color=#{hex}>5개</color></size> 모으기";
        }

        /// <summary>
        /// 목표 문구 갱신 (stageGoalMessage_1·_2 우선, 없으면 구 stageGoalText)
        /// </summary>
        private void UpdateStageGoalText()
        {
            string name = GetItemTypeKoreanName(targetItemType);

            if (stageGoalMessage_1 != null)
            {
                string hex = ColorUtility.ToHtmlStringRGB(GetItemTypeGoalHighlightColor(targetItemType));
                stageGoalMessage_1.text = $"<color=#{hex}>{name}</color>를 만들어 봐요!";
            }

            if (stageGoalMessage_2 != null)
            {
                stageGoalMessage_2.text = BuildStageGoalMessage2RichText();
            }

            // The older text field is written only when the new first message is absent.
            if (stageGoalText != null && stageGoalMessage_1 == null)
            {
                stageGoalText.text = $"목표 : {name}를 만들어봐요.";
            }

            UpdateStageGoalSprite();
        }

        /// <summary>
        /// 목표 아이템 스프라이트 업데이트 (stageGoalMessage_Image 우선, 없으면 자식 Image들)
        /// </summary>
        private void UpdateStageGoalSprite()
        {
            int typeIndex = (int)targetItemType;
            // itemSprites must follow enum order. A shorter list leaves the previous sprite in
            // place.
            if (typeIndex < 0 || typeIndex >= itemSprites.Count)
            {
                Debug.LogWarning($"목표 아이템 타입 {targetItemType}에 해당하는 스프라이트가 없습니다.");
                return;
            }

            Sprite targetSprite = itemSprites[typeIndex];

            if (stageGoalMessage_Image != null)
            {
                stageGoalMessage_Image.sprite = targetSprite;
                return;
            }

            if (stageGoalSampleSpriteTransform == null)
                return;

            var images = stageGoalSampleSpriteTransform.GetComponentsInChildren<Image>(true);
            images.Where(img => img != null).ToList().ForEach(img => img.sprite = targetSprite);
        }

        /// <summary>
        /// 스테이지별 재료 개수 반환
        /// 1단계: 3, 2단계: 4, 3~5단계: 5
        /// </summary>
        private int GetItemTypeCountForStage(int stage)
        {
            // Stage 1 uses 3 types, stage 2 uses 4, and every later or unknown stage uses 5.
            switch (stage)
            {
                case 1:
                    return 3;
                case 2:
                    return 4;
                case 3:
                case 4:
                case 5:
                    return 5;
                default:
                    return 5;
            }
        }

        /// <summary>
        /// 실린더들 초기화
        /// </summary>
        private void InitializeCylinders()
        {
            if (cylinderPrefab == null || cylinderContainer == null)
            {
                Debug.LogError("CylinderPrefab 또는 CylinderContainer가 설정되지 않았습니다.");
                return;
            }

            // 원본 프리팹은 비활성화 (복제본만 사용)
            cylinderPrefab.SetActive(false);
            // The count from GameManager overrides the inspector value on every stage build.
            cylinderCount = GameManager.instance.cylinderCount;

            for (int i = 0; i < cylinderCount; i++)
            {
                GameObject cylinderObj = Instantiate(cylinderPrefab, cylinderContainer);
                cylinderObj.SetActive(true);

                Cylinder cylinder = cylinderObj.GetComponent<Cylinder>();
                if (cylinder != null)
                {
                    cylinder.Initialize(INITIAL_SLOTS_FILLED_PER_CYLINDER, i);
                    cylinders.Add(cylinder);
                }
            }

            // 아이템 배치
            ShuffleItems();
        }

        /// <summary>
        /// 아이템 배치 (현재 스테이지에 해결 가능한 퍼즐 생성)
        /// 스테이지별 재료 개수로 타입 풀 조정하고, 총 아이템 20개를 타입 풀에 분할 배분
        /// </summary>
        private void ShuffleItems()
        {
            ShuffleItemsSolvable();
        }

        /// <summary>
        /// 해결 가능한 퍼즐 방식으로 아이템 배치
        /// 1. 재료 타입 풀 생성 (스테이지별 개수만큼 선택)
        /// 2. 총 슬롯에 분할 배분
        /// 아이템을 목표 → 타입별 균등 분할 순서로 만들고, 셔플해 실린더에 채움
        /// </summary>
        private void ShuffleItemsSolvable()
        {
            // The pool is the first N enum values in declared order. Stage 1 always draws from the
            // first three types.
            var allTypes = System.Enum.GetValues(typeof(ItemType)).Cast<ItemType>().ToArray();
            int requiredTypeCount = GetItemTypeCountForStage(currentStage);
            int availableTypeCount = allTypes.Length;
            
            // 사용 가능한 타입 개수가 부족하면 경고
            if (requiredTypeCount > availableTypeCount)
            {
                Debug.LogWarning($"스테이지 {currentStage}에 필요한 재료 개수({requiredTypeCount})보다 사용 가능한 타입 개수({availableTypeCount})가 적습니다. 타입 개수를 {availableTypeCount}개로 제한합니다.");
                requiredTypeCount = availableTypeCount;
            }
            
            var allTypeList = allTypes.ToList();
            var availableTypes = allTypeList.Take(requiredTypeCount).ToList();
            // Targets already cleared are left out so that each stage asks for a new drink. Once
            // all have been used, the whole pool is allowed again.
            var unusedTypes = availableTypes.Where(t => !usedTargetTypes.Contains(t)).ToList();

            if (unusedTypes.Count == 0)
            {
                unusedTypes = availableTypes;
            }

            targetItemType = unusedTypes[UnityEngine.Random.Range(0, unusedTypes.Count)];
            UpdateStageGoalText();

            // Example: 5 cylinders × 4 gives 20 items, which is 5 target items plus 15 others.
            int totalSlots = cylinders.Count * INITIAL_SLOTS_FILLED_PER_CYLINDER; // 5개 실린더 × 4 슬롯 = 20개
            var itemsToDistribute = new List<ItemType>();
            
            // 1. 목표 아이템 5개 미리 추가
            for (int i = 0; i < SLOT_COUNT_PER_CYLINDER; i++)
            {
                itemsToDistribute.Add(targetItemType);
            }
            
            // 2. 나머지 15개를 타입별로 균등 분할 (스테이지별 개수만큼)
            var otherTypes = availableTypes.Where(t => t != targetItemType).ToList();
            int remainingSlots = totalSlots - SLOT_COUNT_PER_CYLINDER; // 15개
            
            if (otherTypes.Count > 0)
            {
                // Example: stage 1 has 2 other types, so 15 splits into 8 and 7. Stage 2 splits
                // into 5, 5 and 5. Stage 3 splits into 4, 4, 4 and 3.
                int itemsPerType = remainingSlots / otherTypes.Count;
                int remainder = remainingSlots % otherTypes.Count;
                
                // 각 타입별로 균등하게 배치
                for (int i = 0; i < otherTypes.Count; i++)
                {
                    int count = itemsPerType + (i < remainder ? 1 : 0);
                    for (int j = 0; j < count; j++)
                    {
                        itemsToDistribute.Add(otherTypes[i]);
                    }
                }
            }

            // 3. 셔플
            for (int i = itemsToDistribute.Count - 1; i > 0; i--)
            {
                // The upper bound is exclusive for ints, so i + 1 lets an item stay in place. This
                // is an unbiased Fisher–Yates shuffle.
                int j = UnityEngine.Random.Range(0, i + 1);
                ItemType temp = itemsToDistribute[i];
                itemsToDistribute[i] = itemsToDistribute[j];
                itemsToDistribute[j] = temp;
            }

            int itemIndex = 0;
            for (int cylinderIndex = 0; cylinderIndex < cylinders.Count; cylinderIndex++)
            {
                var cylinder = cylinders[cylinderIndex];
                var slots = cylinder.GetSlots();
                int slotsToFill = Mathf.Min(INITIAL_SLOTS_FILLED_PER_CYLINDER, slots.Count);
                
                // Items are dealt in order into the first slots of each cylinder. Any items beyond
                // the filled slots are dropped.
                for (int i = 0; i < slotsToFill && itemIndex < itemsToDistribute.Count; i++)
                {
                    slots[i].SetItem(itemsToDistribute[itemIndex]);
                    itemIndex++;
                }
            }

            Debug.Log($"해결 가능한 퍼즐 방식으로 아이템 배치 완료 (스테이지: {currentStage}, 목표 아이템: {targetItemType}, 재료 개수: {requiredTypeCount}, 실린더 개수: {cylinders.Count}, 슬롯 개수: {SLOT_COUNT_PER_CYLINDER})");
        }

        /// <summary>
        /// 승리 조건 확인
        /// 목표 아이템으로 완성된 실린더 (5개가 모두 targetItemType)가 있는지 확인
        /// </summary>
        public bool CheckWinCondition()
        {
            return GetCompletedCylinder() != null;
        }

        /// <summary>
        /// 완성된 실린더 반환 (5개가 모두 targetItemType인 실린더)
        /// </summary>
        private Cylinder GetCompletedCylinder()
        {
            foreach (var cylinder in cylinders)
            {
                var slots = cylinder.GetSlots();
                // 실린더의 슬롯 개수가 5개가 아니면 패스
                if (slots.Count != SLOT_COUNT_PER_CYLINDER)
                    continue;

                bool isCompleted = true;
                int targetCount = 0;

                foreach (var slot in slots)
                {
                    // Empty slots neither count nor disqualify. Any filled slot of another type
                    // rules the cylinder out.
                    if (!slot.IsEmpty() && slot.itemType == targetItemType)
                    {
                        targetCount++;
                    }
                    else if (!slot.IsEmpty())
                    {
                        // 타입으로 완성된 실린더가 아님
                        isCompleted = false;
                        break;
                    }
                }

                // 5개가 모두 targetItemType이면 완성
                if (isCompleted && targetCount == SLOT_COUNT_PER_CYLINDER)
                {
                    return cylinder;
                }
            }
            return null;
        }

        /// <summary>
        /// 아이템 스왑 처리
        /// </summary>
        public void OnItemSwap(ItemSlot slot1, ItemSlot slot2)
        {
            // Swaps are ignored unless the game is Playing and unpaused. After a clear the state
            // is MissionClear, so the board is locked until the next stage.
            if (gameState != PlayState.Playing || isPaused)
                return;

            // 아이템 타입 교환
            ItemType tempType = slot1.itemType;
            slot1.SetItem(slot2.itemType);
            slot2.SetItem(tempType);

            // 승리 조건 확인
            if (CheckWinCondition())
            {
                OnStageClear();
            }
        }

        /// <summary>
        /// 스테이지 클리어
        /// </summary>
        public void OnStageClear()
        {
            Debug.Log($"스테이지 {currentStage} 클리어!");

            // 스테이지 클리어 시 시간 카운트 중지
            isStageTimeLimitActive = false;
            gameState = PlayState.MissionClear;

            // 스테이지 클리어 사인 표시
            ShowStageClearSign();

            // Worked out now and passed to the coroutine, because currentStage changes only after
            // the result view's next button.
            bool isLastStage = currentStage >= MAX_STAGE;

            ShowStageClearText();
            StartCoroutine(ShowStageResultViewAfterClearText(currentStage, isLastStage));
        }

        /// <summary>
        /// 스테이지 클리어 텍스트 표시 후 1초 뒤에 스테이지 결과 뷰 표시 (응원 이미지 + 다음 스테이지 버튼)
        /// </summary>
        private IEnumerator ShowStageResultViewAfterClearText(int clearedStage, bool isLastStage)
        {
            yield return new WaitForSeconds(1f);
            // targetItemType is still the cleared target after the delay, because it changes only
            // when the next stage is built.
            string resultMessage = GameManager.instance.GetStageResultMessage(targetItemType);
            stageResultView.SetData(clearedStage, isLastStage, resultMessage, targetItemType);
        }

        /// <summary>
        /// 스테이지 결과 뷰에서 '다음 스테이지' 버튼 클릭 시 호출
        /// </summary>
        public void OnStageResultViewNext(bool isLastStage)
        {
            // 클리어한 스테이지의 목표 술을 목록에 추가 (다음 스테이지에서는 다른 술이 나옴)
            usedTargetTypes.Add(targetItemType);

            if (stageClearSign != null)
            {
                stageClearSign.gameObject.SetActive(false);
            }
            if (stageClearText != null)
            {
                stageClearText.gameObject.SetActive(false);
            }
            HideClearBottleImage();

            if (isLastStage)
            {
                gameState = PlayState.MissionClear;
                isGameComplete = true;
                DelayedGameOver();
            }
            else
            {
                // The stage is raised before the rebuild so that the stage text, type pool and
                // time limit use the new stage.
                currentStage++;
                StartNextStage();
                gameState = PlayState.Playing;
                if (stageResultView != null)
                {
                    stageResultView.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 스테이지 클리어 사인 표시 및 완성된 실린더 위치로 이동 (앵커 기준 x 위치)
        /// </summary>
        private void ShowStageClearSign()
        {
            if (stageClearSign == null)
            {
                return;
            }

            Cylinder completedCylinder = GetCompletedCylinder();
            if (completedCylinder == null)
            {
                Debug.LogWarning("완성된 실린더를 찾을 수 없습니다.");
                return;
            }

            ItemType? cylinderType = completedCylinder.GetItemType();
            // Falls back to the stage target when the cylinder reports no single type.
            ApplyClearBottleSprite(cylinderType ?? targetItemType);

            // 실린더의 RectTransform 가져오기
            RectTransform cylinderRect = completedCylinder.GetComponent<RectTransform>();
            if (cylinderRect == null)
            {
                Debug.LogWarning($"실린더 {completedCylinder.GetCylinderIndex()}에 RectTransform 컴포넌트가 없습니다.");
                return;
            }

            // 실린더의 앵커 기반 x 위치에 스테이지 클리어 사인 배치
            Vector2 clearSignAnchoredPosition = stageClearSign.anchoredPosition;
            // Only x is copied, so the sign keeps its own height. This assumes the sign and
            // cylinders share the same anchor reference.
            clearSignAnchoredPosition.x = cylinderRect.anchoredPosition.x;
            stageClearSign.anchoredPosition = clearSignAnchoredPosition;

            stageClearSign.gameObject.SetActive(true);

            Debug.Log($"스테이지 클리어 사인을 실린더 {completedCylinder.GetCylinderIndex()} 위치 (y: {cylinderRect.anchoredPosition.y})로 이동했습니다.");
        }

        private void ApplyClearBottleSprite(ItemType itemType)
        {
            if (clearBottleImage == null || clearBottleSprites == null || clearBottleSprites.Length == 0)
            {
                return;
            }

            int i = (int)itemType;
            if (i < 0 || i >= clearBottleSprites.Length || clearBottleSprites[i] == null)
            {
                Debug.LogWarning($"clearBottleSprites에 {itemType} 인덱스 스프라이트가 없습니다.");
                return;
            }

            clearBottleImage.sprite = clearBottleSprites[i];
            clearBottleImage.gameObject.SetActive(true);
        }

        private void HideClearBottleImage()
        {
            if (clearBottleImage != null)
            {
                clearBottleImage.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 스테이지 클리어 텍스트 표시
        /// </summary>
        private void ShowStageClearText()
        {
            if (stageClearText == null)
            {
                return;
            }

            // currentStage still holds the cleared stage at this point.
            stageClearText.text = $"{currentStage}단계 성공";
            stageClearText.gameObject.SetActive(true);

            StartCoroutine(HideStageClearTextAfterDelay());
        }

        /// <summary>
        /// 딜레이 후 스테이지 클리어 텍스트 숨기기
        /// </summary>
        private IEnumerator HideStageClearTextAfterDelay()
        {
            yield return new WaitForSeconds(2f);

            if (stageClearText != null)
            {
                stageClearText.gameObject.SetActive(false);
            }
        }

        private void ShowRuleHintMessage()
        {
            if (ruleHintText == null)
            {
                return;
            }

            ruleHintText.text = "각 실린더의 최상위 슬롯만 움직일 수 있어요.";
            ruleHintText.gameObject.SetActive(true);
            StartCoroutine(HideRuleHintAfterDelay());
        }

        private IEnumerator HideRuleHintAfterDelay()
        {
            yield return new WaitForSeconds(4f);
            if (ruleHintText != null)
            {
                ruleHintText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 다음 스테이지 시작
        /// </summary>
        private void StartNextStage()
        {
            Debug.Log($"스테이지 {currentStage} 시작 (재료 개수: {GetItemTypeCountForStage(currentStage)})");

            if (stageClearSign != null)
            {
                stageClearSign.gameObject.SetActive(false);
            }
            HideClearBottleImage();

            UpdateStageText();
            ClearCylinders();
            InitializeCylinders();
            ResetStageTimer(); // 새 스테이지 시작 시 제한 시간 초기화
        }

        /// <summary>
        /// 게임 종료 처리
        /// </summary>
        public void DelayedGameOver()
        {
            GameManager.instance.OnClickGameOver();
        }

        /// <summary>
        /// 실린더에 아이템 이동
        /// </summary>
        public void OnSlotMoved(ItemSlot slot, Cylinder targetCylinder)
        {
            Debug.Log($"슬롯이 실린더 {targetCylinder.GetCylinderIndex()}로 이동했습니다.");
        }

        /// <summary>
        /// 실린더들 정리
        /// </summary>
        private void ClearCylinders()
        {
            // Destroy takes effect at the end of the frame, but the list is emptied now so that
            // new cylinders can be built in the same call.
            foreach (var cylinder in cylinders)
            {
                if (cylinder != null)
                {
                    Destroy(cylinder.gameObject);
                }
            }
            cylinders.Clear();
        }

        /// <summary>
        /// 게임 시작 후 경과한 시간 반환 (일시정지 시간 제외, 초 단위)
        /// </summary>
        public float GetElapsedTime()
        {
            // Returns 0 before the first StartGame.
            if (startTime <= 0f)
                return 0f;

            float currentPausedDuration = isPaused ? (Time.time - pauseStartTime) : 0f;
            return Time.time - startTime - totalPausedDuration - currentPausedDuration;
        }

        /// <summary>
        /// 완료된 병 개수 반환 (0 ~ 5)
        /// </summary>
        public int GetCompletedBottleCount()
        {
            if (isGameComplete)
            {
                return MAX_STAGE;
            }
            // Example: failing during stage 3 gives 2 bottles. A full clear sets isGameComplete,
            // which gives 5.
            return Mathf.Clamp(currentStage - 1, 0, MAX_STAGE);
        }

        /// <summary>
        /// 다시 시작 버튼 클릭 시 호출
        /// </summary>
        public void OnRestartButton()
        {
            StartGame();
        }

        /// <summary>
        /// 방법 보기 버튼 클릭 시 호출
        /// 게임을 일시정지하고 매뉴얼을 표시
        /// </summary>
        public void OnShowManual()
        {
            // 게임 일시정지
            PauseGame();

            // 매뉴얼 표시
            GameManager.instance.ShowManual();
        }

        /// <summary>
        /// 게임 일시정지 (퍼즐 움직임 불가)
        /// </summary>
        public void PauseGame()
        {
            // A repeated pause keeps the first start time, so no paused time is lost.
            if (!isPaused)
            {
                isPaused = true;
                pauseStartTime = Time.time;
            }
        }

        /// <summary>
        /// 게임 재개
        /// </summary>
        public void ResumeGame()
        {
            if (isPaused)
            {
                // The pause length is added to both the game and stage totals, so both clocks
                // leave it out.
                float pausedTime = Time.time - pauseStartTime;
                totalPausedDuration += pausedTime;
                stagePausedDuration += pausedTime;
                isPaused = false;
            }
        }
    }
}
