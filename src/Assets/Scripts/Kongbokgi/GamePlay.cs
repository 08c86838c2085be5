/*
 * Runs one timed cooking session. StartGame resets clock, score and mission, and Update counts
 * down only in the manager's Play state while not paused, calling game over at zero and offering a
 * random joker every 20 seconds. Each mission wants beans alone or beans with barley, plus a stir
 * count set by the active spatula; OnPotIngredientActive and OnStirCompleted drive the stir
 * counter. TryEvaluateServing scores the pot from its ingredients and cook flags, adds it to the
 * total and begins the next mission one second later. The active spatula index is shared state
 * that sets the stir target, the hyojason score modifier and which spatula is shown.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Kongbokgi
{
    public class GamePlay : MonoBehaviour
    {
        /// <summary>
        /// Seconds of counted play between chances to show a joker item; the timer restarts at each
        /// check even when a button is already showing.
        /// </summary>
        private const float ExtraItemIntervalSeconds = 20f;
        /// <summary>
        /// Wait before hiding the spatula when a stir exactly reaches the target; stirs past the
        /// target hide it at once.
        /// </summary>
        private const float LastStirSpatulaDeactivateDelaySeconds = 0.5f;
        /// <summary>
        /// Set in Awake by the first GamePlay to wake; later instances leave it pointing at the
        /// first.
        /// </summary>
        public static GamePlay instance;
        [Header("UI")]
        [Tooltip("남은 시간(초). maxValue = 총 제한 시간, value가 줄어드는 연출.")]
        public Slider timeSlider;
        [Tooltip("예: 남은 시간 03:00")]
        public TextMeshProUGUI timeText;
        public TextMeshProUGUI scoreText;
        public TextMeshProUGUI addScoreText;
        [Header("조커 아이템 (20초마다 무작위 1종 표시)")]
        [Tooltip("효자손 — 목표 젓기 횟수를 2회로")]
        public GameObject extraItemHyojason;
        [Tooltip("숫가락 — 목표 젓기 횟수를 10회로")]
        public GameObject extraItemSutgarak;
        [Tooltip("누적 점수 색: [0] 0 이↑(양수·0), [1] 음수")]
        [SerializeField]
        private Material[] scoreFontMaterials = new Material[2];
        /// <summary>
        /// Indexed by the SpatulaVisual constants below (0 default, 1 hyojason, 2 sutgarak);
        /// ApplySpatulaVisual shows only the entry at the active index and clamps indexes beyond
        /// the array.
        /// </summary>
        public GameObject[] spatulaVisualObjects;
        private const int SpatulaVisualDefault = 0;
        private const int SpatulaVisualHyojason = 1;
        private const int SpatulaVisualSutgarak = 2;
        /// <summary>
        /// Index of the visible spatula, which picks the stir target and, for hyojason, the score
        /// modifier; it keeps its old value when spatulaVisualObjects is null or empty.
        /// </summary>
        private int _activeSpatulaVisualIndex;
        /// <summary>
        /// Time.time when hyojason became active, or -1 while another spatula is shown; reapplying
        /// hyojason keeps the first time.
        /// </summary>
        private float _hyojasonActivatedTime = -1f;
        public bool IsSutgarakSpatulaActive => _activeSpatulaVisualIndex == SpatulaVisualSutgarak;
        public bool IsHyojasonSpatulaActive => _activeSpatulaVisualIndex == SpatulaVisualHyojason;
        public float HyojasonActivatedTime => _hyojasonActivatedTime;
        public Animator scoreAnimator;
        [Tooltip("미션 이름만: 콩 / 콩+보리")]
        public TextMeshProUGUI missionText;
        [Tooltip("남은 젓기 횟수(예: 5회). 콩/보리가 냄비에 들어오면 parent 활성 후 표시, 젓기 클릭 시 갱신.")]
        public TextMeshProUGUI stirCountText;
        public GameObject alertBox;

        [Header("Refs")]
        public KongbokgiPotController potController;
        public KongbokgiPotDragHandler potDragHandler;

        /// <summary>
        /// Counts down from _totalTime and is clamped to zero when it runs out.
        /// </summary>
        private float _remainingTime;
        private float _totalTime;
        private bool _isManualPaused;
        /// <summary>
        /// Pending one-second wait before the next mission; TryEvaluateServing stops it before
        /// starting another, so only one runs.
        /// </summary>
        private Coroutine _nextMissionRoutine;
        /// <summary>
        /// Pending delayed spatula hide; cancelled when a mission starts, a joker is applied or a
        /// new hide is scheduled, so it cannot act on a later state.
        /// </summary>
        private Coroutine _deactivateSpatulaRoutine;
        /// <summary>
        /// Play time since the last joker check; it only grows while the countdown runs.
        /// </summary>
        private float _extraItemElapsed;
        public KongbokgiMissionKind CurrentMissionKind { get; private set; }
        public int RequiredStirCount { get; private set; }
        public int CurrentStirCount { get; private set; }
        public int AccumulatedScore { get; private set; }

        private void Awake()
        {
            if (instance == null)
                instance = this;

            // The stir counter stays hidden until an ingredient reaches the pot, and the default
            // spatula shows before any mission begins.
            SetStirCountTextParentActive(false);
            ApplySpatulaVisual(SpatulaVisualDefault);
        }

        public void StartGame()
        {
            // Without the game manager there is no duration, so nothing is reset.
            if (KongbokgiGameManager.instance == null) return;

            _totalTime = KongbokgiGameManager.instance.gameDuration;
            _remainingTime = _totalTime;
            _extraItemElapsed = 0f;
            // Runs after both times are set so the slider range and value match the fresh clock.
            ConfigureTimeSlider();
            AccumulatedScore = 0;
            // Passing 0 round points updates the total and its colour without firing the score
            // animation.
            RefreshScoreUi(0);
            // Picks the mission and resets pot and stir state; joker buttons are hidden afterwards
            // so none carries over from a previous game.
            BeginNewMission();
            SetAllExtraItemButtonsActive(false);
            if (potDragHandler != null) potDragHandler.ResetPotPosition();
        }

        private void Update()
        {
            // Outside Play, while paused or after time is up, both the clock and the joker timer
            // stay frozen.
            if (KongbokgiGameManager.instance == null || KongbokgiGameManager.instance.currentState != KongbokgiGameManager.GameState.Play)
                return;

            if (_isManualPaused) return;
            // Once the time reaches zero this guard returns early, so OnClickGameOver runs only
            // once until StartGame resets the clock.
            if (_remainingTime <= 0f) return;

            _remainingTime -= Time.deltaTime;
            _extraItemElapsed += Time.deltaTime;
            if (_remainingTime <= 0f)
            {
                _remainingTime = 0f;
                KongbokgiGameManager.instance.OnClickGameOver();
            }

            // After 20 seconds of counted play a random joker appears; if one is still showing,
            // the timer just restarts and the next chance comes 20 seconds later.
            if (_extraItemElapsed >= ExtraItemIntervalSeconds)
            {
                _extraItemElapsed = 0f;
                if (!IsAnyExtraItemButtonActive())
                    ShowRandomExtraItemButton();
            }

            RefreshTimeDisplay();
        }

        public void SetManualPaused(bool paused)
        {
            _isManualPaused = paused;
        }

        private void ConfigureTimeSlider()
        {
            // A zero or negative duration leaves the slider and the text untouched.
            if (_totalTime <= 0f) return;

            if (timeSlider != null)
            {
                timeSlider.minValue = 0f;
                timeSlider.maxValue = _totalTime;
            }

            RefreshTimeDisplay();
        }

        private void RefreshTimeDisplay()
        {
            if (timeSlider != null && _totalTime > 0f)
                timeSlider.value = _remainingTime;

            if (timeText != null)
            {
                // Rounds up so the text reads 00:00 only at the end; 125.3 seconds gives 126,
                // shown as 02:06.
                int totalSeconds = Mathf.Max(0, Mathf.CeilToInt(_remainingTime));
                int min = totalSeconds / 60;
                int sec = totalSeconds % 60;
                timeText.text = $"남은 시간 {min:D2}:{sec:D2}";
            }
        }

        /// <summary>
        /// 미션·젓개(기본 / 효자손 / 숫가락) 기준으로 목표 젓기 횟수.
        /// 1) 효자손: (콩 단독 2회, 콩+보리 4회)
        /// 2) 숫가락: (콩 단독 10회, 콩+보리 20회)
        /// 3) 기본: (콩 단독 5회, 콩+보리 10회)
        /// </summary>
        private int GetRequiredStirCountForMission(int spatulaVisualIndex)
        {
            // Any mission kind other than Bean uses the bean-and-barley counts.
            bool isBeanOnly = CurrentMissionKind == KongbokgiMissionKind.Bean;

            if (spatulaVisualIndex == SpatulaVisualHyojason)
                return isBeanOnly ? 2 : 4;

            if (spatulaVisualIndex == SpatulaVisualSutgarak)
                return isBeanOnly ? 10 : 20;

            return isBeanOnly ? 5 : 10;
        }

        public void BeginNewMission()
        {
            if (KongbokgiGameManager.instance == null) return;

            // Integer Random.Range excludes the upper bound, so the kind is cast from 0 or 1.
            CurrentMissionKind = (KongbokgiMissionKind)Random.Range(0, 2);
            CurrentStirCount = 0;
            // Stops a delayed spatula hide left from the last mission so it cannot hide the
            // spatula in the new one.
            CancelSpatulaDeactivateRoutine();

            if (potController != null)
                potController.ResetPotForNewMission();
            // The counter stays hidden until OnPotIngredientActive reports an ingredient.
            SetStirCountTextParentActive(false);
            ApplySpatulaVisual(SpatulaVisualDefault);
            // Each mission starts from the default spatula's target, e.g. 5 stirs for beans alone;
            // a joker can change it later.
            RequiredStirCount = GetRequiredStirCountForMission(SpatulaVisualDefault);

            UpdateMissionUi();
        }

        public void OnPotIngredientActive()
        {
            SetStirCountTextParentActive(true);
            RefreshStirCountUi();
        }

        public void OnStirCompleted()
        {
            // Taken before the increment: 1 means this stir exactly meets the target, 0 means the
            // target was already met.
            int remainingBeforeStir = Mathf.Max(0, RequiredStirCount - CurrentStirCount);
            CurrentStirCount++;
            RefreshStirCountUi();

            // Target 5 with 4 done: this stir makes 5 and the spatula hides after 0.5 s; a sixth
            // stir would hide it at once.
            if (RequiredStirCount > 0 && CurrentStirCount >= RequiredStirCount && potController != null)
                ScheduleSpatulaDeactivate(delayForLastStir: remainingBeforeStir == 1);
        }

        private void ScheduleSpatulaDeactivate(bool delayForLastStir)
        {
            // Only one delayed hide may be pending; a new request replaces it.
            CancelSpatulaDeactivateRoutine();

            if (delayForLastStir)
            {
                _deactivateSpatulaRoutine = StartCoroutine(DeactivateSpatulaAfterDelay());
                return;
            }

            potController.DeactivateSpatulaOnly();
        }

        private IEnumerator DeactivateSpatulaAfterDelay()
        {
            yield return new WaitForSeconds(LastStirSpatulaDeactivateDelaySeconds);
            // Cleared before acting so a later cancel does not stop a finished coroutine;
            // potController is checked again after the wait.
            _deactivateSpatulaRoutine = null;

            if (potController != null)
                potController.DeactivateSpatulaOnly();
        }

        private void CancelSpatulaDeactivateRoutine()
        {
            if (_deactivateSpatulaRoutine == null)
                return;

            StopCoroutine(_deactivateSpatulaRoutine);
            _deactivateSpatulaRoutine = null;
        }

        public void OnClickExtraItemHyojason()
        {
            ApplyExtraItemTargetStirCount(SpatulaVisualHyojason);
        }

        public void OnClickExtraItemSutgarak()
        {
            ApplyExtraItemTargetStirCount(SpatulaVisualSutgarak);
        }

        public void OnClickDefaultSpatula()
        {
            ApplySpatulaVisual(SpatulaVisualDefault);
        }

        public void ApplySpatulaVisual(int index)
        {
            if (spatulaVisualObjects == null || spatulaVisualObjects.Length == 0) return;

            int previousIndex = _activeSpatulaVisualIndex;
            // Clamped to the array, so index 2 with only two objects shows index 1.
            _activeSpatulaVisualIndex = Mathf.Clamp(index, 0, spatulaVisualObjects.Length - 1);

            if (_activeSpatulaVisualIndex == SpatulaVisualHyojason)
            {
                // Only a switch into hyojason stamps the time; reapplying it keeps the first
                // activation time.
                if (previousIndex != SpatulaVisualHyojason)
                    _hyojasonActivatedTime = Time.time;
            }
            else
            {
                _hyojasonActivatedTime = -1f;
            }

            // Shows the chosen object and hides all others; null entries are skipped.
            for (int i = 0; i < spatulaVisualObjects.Length; i++)
            {
                var go = spatulaVisualObjects[i];
                if (go != null)
                    go.SetActive(i == _activeSpatulaVisualIndex);
            }
        }

        private void ApplyExtraItemTargetStirCount(int spatulaVisualIndex)
        {
            // A joker needs at least one ingredient in the pot; otherwise an alert is shown and
            // the button stays visible.
            if (potController == null || (!potController.BeanInPot && !potController.BarleyInPot))
            {
                ShowAlert("재료를 투입해 주세요.");
                return;
            }

            // Using a joker hides both buttons and drops any pending spatula hide, since the
            // spatula must be back in the pot for the new target.
            SetAllExtraItemButtonsActive(false);
            CancelSpatulaDeactivateRoutine();

            if (!potController.SpatulaInPot)
                potController.ActivateSpatulaInPot();

            ApplySpatulaVisual(spatulaVisualIndex);

            // Runs after ApplySpatulaVisual, so HyojasonActivatedTime is already set when the pot
            // refreshes its progress.
            if (spatulaVisualIndex == SpatulaVisualHyojason && potController != null)
                potController.RefreshCookingProgress();

            // The count restarts from zero against the new target; sutgarak on a bean-and-barley
            // mission asks for 20 fresh stirs.
            RequiredStirCount = GetRequiredStirCountForMission(spatulaVisualIndex);
            CurrentStirCount = 0;
            RefreshStirCountUi();
        }

        private void ShowRandomExtraItemButton()
        {
            var pool = CollectExtraItemPool();
            if (pool.Length == 0)
            {
                return;
            }

            // Both buttons are hidden before one is shown, so at most one joker is visible.
            SetAllExtraItemButtonsActive(false);
            // Integer Random.Range excludes the length, so each assigned item is equally likely.
            var chosen = pool[Random.Range(0, pool.Length)];
            chosen.SetActive(true);
        }

        private GameObject[] CollectExtraItemPool()
        {
            // Collects only the assigned joker objects, hyojason first, so a missing reference is
            // never picked.
            int count = 0;
            if (extraItemHyojason != null) count++;
            if (extraItemSutgarak != null) count++;

            if (count == 0)
                return System.Array.Empty<GameObject>();

            var pool = new GameObject[count];
            int index = 0;
            if (extraItemHyojason != null) pool[index++] = extraItemHyojason;
            if (extraItemSutgarak != null) pool[index++] = extraItemSutgarak;
            return pool;
        }

        private bool IsAnyExtraItemButtonActive()
        {
            return IsExtraItemActive(extraItemHyojason) || IsExtraItemActive(extraItemSutgarak);
        }

        private static bool IsExtraItemActive(GameObject item)
        {
            return item != null && item.activeSelf;
        }

        private void SetAllExtraItemButtonsActive(bool active)
        {
            if (extraItemHyojason != null) extraItemHyojason.SetActive(active);
            if (extraItemSutgarak != null) extraItemSutgarak.SetActive(active);
        }

        public bool TryEvaluateServing(bool beanInPot, bool barleyInPot)
        {
            // The round score goes to the pot's drop text and the HUD; the format shows +20, -5 or
            // 0.
            int roundPoints = ComputeRoundScore(beanInPot, barleyInPot);
            potController.dropAddedScoreText.text = roundPoints.ToString("+#;-#;0");
            AccumulatedScore += roundPoints;
            RefreshScoreUi(roundPoints);
            if (potDragHandler != null)
                potDragHandler.ResetPotPosition();

            // Serving again during the one-second wait restarts it, so only one next mission
            // begins.
            if (_nextMissionRoutine != null)
                StopCoroutine(_nextMissionRoutine);

            potController.ResetVisualActive();
            _nextMissionRoutine = StartCoroutine(BeginNextMissionAfterDelay());
            // Always reports the serving as accepted.
            return true;
        }

        private IEnumerator BeginNextMissionAfterDelay()
        {
            // Waits one second of scaled time before the new mission replaces the served one.
            yield return new WaitForSeconds(1f);
            BeginNewMission();
            _nextMissionRoutine = null;
        }

        private int ComputeRoundScore(bool beanInPot, bool barleyInPot)
        {
            int beanCookFlag = 0;
            int barleyCookFlag = 0;
            if (potController != null)
            {
                // SetCookingResultStatus runs before BeanCookFlag and BarleyCookFlag are read;
                // without a pot both flags stay 0.
                potController.SetCookingResultStatus();
                beanCookFlag = potController.BeanCookFlag;
                barleyCookFlag = potController.BarleyCookFlag;
            }

            Debug.Log($"beanCookFlag: {beanCookFlag}, barleyCookFlag: {barleyCookFlag} beanInPot: {beanInPot}, barleyInPot: {barleyInPot}");

            int baseScore = ComputeBaseRoundScore(beanInPot, barleyInPot, beanCookFlag, barleyCookFlag);
            return ApplySpatulaScoreModifier(baseScore);
        }

        private int ComputeBaseRoundScore(
            bool beanInPot,
            bool barleyInPot,
            int beanCookFlag,
            int barleyCookFlag)
        {
            // Bean mission: beans alone score 20 with bean flag 1, else -5; barley alone -5 or
            // -10; both ingredients -5 when both flags are 1, -10 when one is, -20 otherwise; an
            // empty pot -10.
            if (CurrentMissionKind == KongbokgiMissionKind.Bean)
            {
                if (beanInPot && !barleyInPot)
                {
                    return beanCookFlag == 1 ? 20 : -5;
                }
                if (!beanInPot && barleyInPot)
                {
                    return barleyCookFlag == 1 ? -5 : -10;
                }
                if (beanInPot && barleyInPot)
                {
                    if (beanCookFlag == 1 && barleyCookFlag == 1) return -5;
                    if (beanCookFlag == 1 && barleyCookFlag == 0) return -10;
                    if (beanCookFlag == 0 && barleyCookFlag == 1) return -10;
                    return -20;
                }
                return -10;
            }

            // Bean-and-barley mission: a single ingredient gives -5 with its flag at 1, else -10;
            // both give 20 when both flags are 1, -5 when one is, -10 otherwise.
            if (beanInPot && !barleyInPot)
            {
                return beanCookFlag == 1 ? -5 : -10;
            }
            if (!beanInPot && barleyInPot)
            {
                return barleyCookFlag == 1 ? -5 : -10;
            }
            if (beanInPot && barleyInPot)
            {
                if (beanCookFlag == 1 && barleyCookFlag == 1) return 20;
                if (beanCookFlag == 1 && barleyCookFlag == 0) return -5;
                if (beanCookFlag == 0 && barleyCookFlag == 1) return -5;
                return -10;
            }
            return -10;
        }

        private int ApplySpatulaScoreModifier(int baseScore)
        {
            // With hyojason active, a gain is halved by integer division and a loss doubled: 20
            // becomes 10, -5 becomes -10, -20 becomes -40.
            if (!IsHyojasonSpatulaActive) return baseScore;
            if (baseScore > 0)
            {
                Debug.Log($"ApplySpatulaScoreModifier: baseScore: {baseScore} / 2");
                return baseScore / 2;
            }

            if (baseScore < 0)
            {
                Debug.Log($"ApplySpatulaScoreModifier: baseScore: {baseScore} * 2");
                return baseScore * 2;
            }
            return 0;
        }

        /// <summary>
        /// 미션 규칙: Bean=콩만(보리 없음), BeanAndBarley=콩+보리 모두.
        /// </summary>
        public bool IngredientsMatchMission(bool beanInPot, bool barleyInPot)
        {
            switch (CurrentMissionKind)
            {
                case KongbokgiMissionKind.Bean:
                    return beanInPot && !barleyInPot;
                case KongbokgiMissionKind.BeanAndBarley:
                    return beanInPot && barleyInPot;
                default:
                    // Any other mission kind never matches.
                    return false;
            }
        }

        public bool AreIngredientsCompleteForSpatula(bool beanInPot, bool barleyInPot)
        {
            return IngredientsMatchMission(beanInPot, barleyInPot);
        }

        public bool CanDragPotToServe()
        {
            // Serving is not restricted here; every drag is allowed.
            return true;
        }

        private void SetStirCountTextParentActive(bool active)
        {
            if (stirCountText == null) return;
            // Toggles the counter's parent row rather than the text, so the whole row appears or
            // hides.
            var parent = stirCountText.transform.parent;
            if (parent == null) return;
            parent.gameObject.SetActive(active);
        }

        private void UpdateMissionUi()
        {
            if (missionText != null)
            {
                var row = missionText.transform.parent;
                if (row != null)
                {
                    // Turning the row off and on makes its components receive OnDisable and
                    // OnEnable again on every new mission, even when the text is unchanged.
                    row.gameObject.SetActive(false);
                    row.gameObject.SetActive(true);
                }
                string line = CurrentMissionKind == KongbokgiMissionKind.Bean
                    ? "콩"
                    : "콩 + 보리";
                missionText.text = line;
            }

            RefreshStirCountUi();
        }

        private void RefreshStirCountUi()
        {
            if (stirCountText == null) return;
            // Shows the stirs still needed, clamped at zero: target 5 with 7 done shows 0.
            int remaining = Mathf.Max(0, RequiredStirCount - CurrentStirCount);
            stirCountText.text = remaining.ToString() + "회";
        }

        private void RefreshScoreUi(int roundPoints)
        {
            if (scoreText != null)
                scoreText.text = AccumulatedScore.ToString();

            if (addScoreText != null)
                addScoreText.text = roundPoints.ToString("+#;-#;0");

            ApplyScoreTextMaterial(AccumulatedScore);

            // Only a nonzero change plays the AddScore trigger.
            if (roundPoints != 0 && scoreAnimator != null)
                scoreAnimator.SetTrigger("AddScore");
        }

        private void ApplyScoreTextMaterial(int accumulatedScore)
        {
            // Needs both materials; a negative total takes index 1, zero or more takes index 0,
            // and a missing material keeps the current one.
            if (scoreFontMaterials == null || scoreFontMaterials.Length < 2)
                return;

            int materialIndex = accumulatedScore < 0 ? 1 : 0;
            var mat = scoreFontMaterials[materialIndex];
            if (mat == null) return;

            // Both texts get the material chosen from the total, so a -5 round on a total of 10
            // still uses the non-negative colour.
            if (scoreText != null)
                scoreText.fontSharedMaterial = mat;
            if (addScoreText != null)
                addScoreText.fontSharedMaterial = mat;
        }

        public void ShowAlert(string message)
        {
            if (alertBox == null) return;

            // Activated before the search because GetComponentInChildren without arguments skips
            // inactive objects.
            alertBox.SetActive(true);

            var tmp = alertBox.GetComponentInChildren<TextMeshProUGUI>();
            if (tmp != null)
                tmp.text = message;
        }

        public void OnClickRestart()
        {
            // Restart and the manual are handled by the game manager; both buttons do nothing
            // without it.
            if (KongbokgiGameManager.instance != null)
                KongbokgiGameManager.instance.OnReStartButton();
        }

        public void OnClickShowManual()
        {
            if (KongbokgiGameManager.instance != null)
                KongbokgiGameManager.instance.ShowManual();
        }
    }
}
