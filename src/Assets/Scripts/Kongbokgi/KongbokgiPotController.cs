/*
 * Tracks whether bean and barley are in the pot and when each went in, and turns each ingredient's
 * effective cooking time into a level of 0, 1 or 2 at 8 and 13 seconds. Cooking time counts double
 * from the moment GamePlay reports the hyojason spatula as active. Levels are shown by enabling
 * one child per level under each visual root. Update advances levels, the slider and the speed
 * label only while the game manager is in the Play state. UI click handlers add ingredients, place
 * the spatula and stir, reporting back to GamePlay. ResetPotForNewMission clears all of this
 * state.
 */
using System.Globalization;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Kongbokgi
{
    /// <summary>
    /// 냄비 미니게임 이벤트 연결용 베이스 컨트롤러.
    /// 투입/볶기 시연은 문제 우측 냄비·주걱 게임 오브젝트(Inspector 참고)에서 제어합니다.
    /// </summary>
    public class KongbokgiPotController : MonoBehaviour
    {
        /// <summary>
        /// Thresholds are in effective seconds: below 8 gives level 0, from 8 to under 13 gives
        /// level 1, and 13 or more gives level 2.
        /// </summary>
        private const float CookingLevel1StartsAt = 8f;
        private const float CookingLevel2StartsAt = 13f;
        /// <summary>레벨 2(13초)에 슬라이더가 도달하도록 0~15초로 표시.</summary>
        private const float PotSliderMaxValue = 15f;
        /// <summary>
        /// Effective cooking time runs at this factor while GamePlay reports
        /// IsHyojasonSpatulaActive; the speed label then shows 2.
        /// </summary>
        private const float HyojasonCookingSpeedMultiplier = 2f;

        [Tooltip("재료 투입 후 경과 시간에 따른 단계(0~2). Animator Int 파라미터 이름.")]
        public string cookingLevelIntParameter = "cookingLevel";

        [Header("냄비 안 재료 표시 (자식 오브젝트)")]
        public GameObject beanVisual;
        public GameObject barleyVisual;
        public GameObject potVisual;
        public GameObject steamVisual;

        /// <summary>
        /// Each child of these roots shows one cooked-result level; SetCookingResultStatus selects
        /// which one.
        /// </summary>
        public Transform beanVisualCooked;

        public Transform barleyVisualCooked;

        /// <summary>
        /// Awake and SetCookingResultStatus write to this without a null check, so it must be
        /// assigned.
        /// </summary>
        public TextMeshProUGUI dropAddedScoreText;

        public Slider potSlider;

        /// <summary>
        /// Optional label showing the current cooking speed factor as a whole number.
        /// </summary>
        public TextMeshProUGUI potSliderTextTestSpeed;

        [Header("주걱 (냄비 자식으로 배치 후 기본 비활성)")]
        public GameObject spatulaInPotVisual;

        [Header("볶기 애니메이션")]
        public Animator potAnimator;
        public Animator potDropAreaAnimator;

        public bool BeanInPot { get; private set; }
        public bool BarleyInPot { get; private set; }
        public bool SpatulaInPot { get; private set; }

        /// <summary>
        /// Level fields start at -1 before any timing has been done, and these properties read that
        /// as 0.
        /// </summary>
        public int BeanCookingLevel => NormalizeLevel(_beanCookingLevel);
        public int BarleyCookingLevel => NormalizeLevel(_barleyCookingLevel);

        /// <summary>
        /// Only level 1 (8 to under 13 effective seconds) gives 1; levels 0 and 2 both give 0.
        /// </summary>
        public int BeanCookFlag => BeanCookingLevel == 1 ? 1 : 0;
        public int BarleyCookFlag => BarleyCookingLevel == 1 ? 1 : 0;

        /// <summary>지금 냄비에 있는 재료들이 가진 단계 중 가장 높은 값.</summary>
        public int CurrentCookingLevel
        {
            get
            {
                // With no ingredient in the pot, the level is 0 regardless of the stored fields.
                if (!BeanInPot && !BarleyInPot)
                {
                    return 0;
                }

                if (BeanInPot && BarleyInPot)
                {
                    return Mathf.Max(BeanCookingLevel, BarleyCookingLevel);
                }

                return BeanInPot ? BeanCookingLevel : BarleyCookingLevel;
            }
        }

        /// <summary>
        /// A value of -1 means the ingredient has not gone in yet. A start time is set only on the
        /// first add, so adding the same ingredient again does not restart its timer.
        /// </summary>
        private float _beanCookingStartTime = -1f;
        private float _barleyCookingStartTime = -1f;
        /// <summary>
        /// The -1 sentinel makes the first level comparison in UpdateCookingLevelIfNeeded always
        /// count as a change.
        /// </summary>
        private int _beanCookingLevel = -1;
        private int _barleyCookingLevel = -1;

        private void Awake()
        {
            RefreshPotVisualActive();
            dropAddedScoreText.text = "0";
            dropAddedScoreText.gameObject.SetActive(false);

            InitializePotSlider();
            RefreshCookingSpeedTestText();
        }

        private void Update()
        {
            // Outside the Play state levels stop advancing in display, but start times keep
            // counting against Time.time.
            if (GamePlay.instance == null
                || KongbokgiGameManager.instance == null
                || KongbokgiGameManager.instance.currentState != KongbokgiGameManager.GameState.Play)
            {
                return;
            }

            // Not forced, so visuals are rewritten only on frames where an ingredient's level
            // actually changes.
            UpdateCookingLevelIfNeeded(false);
            RefreshPotSlider();
            RefreshCookingSpeedTestText();
        }

        private void InitializePotSlider()
        {
            if (potSlider == null)
            {
                return;
            }

            potSlider.minValue = 0f;
            potSlider.maxValue = PotSliderMaxValue;
            potSlider.value = 0f;
        }

        private void RefreshPotSlider()
        {
            if (potSlider == null)
            {
                return;
            }

            // Shows the larger elapsed time of the ingredients in the pot, capped at 15 so the bar
            // fills just past the 13-second level-2 threshold.
            potSlider.value = Mathf.Clamp(GetCurrentPotCookingElapsedSeconds(), 0f, PotSliderMaxValue);
        }

        private void RefreshCookingSpeedTestText()
        {
            if (potSliderTextTestSpeed == null)
            {
                return;
            }

            // The factor is 1 or 2, so rounding only turns it into an integer for display.
            int speed = Mathf.RoundToInt(GetCurrentCookingSpeedMultiplier());
            potSliderTextTestSpeed.text = string.Format(CultureInfo.InvariantCulture, "속도 {0}", speed);
        }

        private static float GetCurrentCookingSpeedMultiplier()
        {
            if (GamePlay.instance != null && GamePlay.instance.IsHyojasonSpatulaActive)
            {
                return HyojasonCookingSpeedMultiplier;
            }

            return 1f;
        }

        private float GetCurrentPotCookingElapsedSeconds()
        {
            if (!BeanInPot && !BarleyInPot)
            {
                return 0f;
            }

            // Takes the larger of the bean and barley times; an ingredient whose start time is
            // still -1 adds nothing.
            float maxElapsed = 0f;
            if (BeanInPot && _beanCookingStartTime >= 0f)
            {
                maxElapsed = Mathf.Max(maxElapsed, GetEffectiveCookingElapsedSeconds(_beanCookingStartTime));
            }

            if (BarleyInPot && _barleyCookingStartTime >= 0f)
            {
                maxElapsed = Mathf.Max(maxElapsed, GetEffectiveCookingElapsedSeconds(_barleyCookingStartTime));
            }

            return maxElapsed;
        }

        private static float GetEffectiveCookingElapsedSeconds(float cookingStartTime)
        {
            if (cookingStartTime < 0f)
            {
                return 0f;
            }

            // Uses scaled Time.time, so pausing time scale pauses cooking.
            float wallElapsed = Time.time - cookingStartTime;
            if (GamePlay.instance == null || !GamePlay.instance.IsHyojasonSpatulaActive)
            {
                return wallElapsed;
            }

            float hyojasonActivatedTime = GamePlay.instance.HyojasonActivatedTime;
            if (hyojasonActivatedTime < 0f)
            {
                return wallElapsed;
            }

            // The hyojason spatula was already active when this ingredient went in, so the whole
            // span is doubled.
            if (hyojasonActivatedTime <= cookingStartTime)
            {
                return wallElapsed * HyojasonCookingSpeedMultiplier;
            }

            // Activation came after the ingredient went in: only the later part is doubled. For
            // example, start 10, activation 14 and now 17 give 4 + 3 × 2 = 10 effective seconds,
            // which is level 1.
            float normalSegment = hyojasonActivatedTime - cookingStartTime;
            float fastSegment = (Time.time - hyojasonActivatedTime) * HyojasonCookingSpeedMultiplier;
            return normalSegment + fastSegment;
        }

        /// <summary>볶기 완료 직후 등 저장 시점에서 단계·슬라이더를 즉시 맞춥니다.</summary>
        public void RefreshCookingProgress()
        {
            UpdateCookingLevelIfNeeded(true);
            RefreshPotSlider();
            RefreshCookingSpeedTestText();
        }

        private static int GetCookingLevelFromElapsed(float elapsedSeconds)
        {
            if (elapsedSeconds < CookingLevel1StartsAt)
            {
                return 0;
            }

            if (elapsedSeconds < CookingLevel2StartsAt)
            {
                return 1;
            }

            return 2;
        }

        private static int NormalizeLevel(int level)
        {
            if (level < 0)
            {
                return 0;
            }

            // Maps the -1 sentinel to 0 and caps anything above 2.
            return Mathf.Clamp(level, 0, 2);
        }

        private void UpdateCookingLevelIfNeeded(bool force)
        {
            // When forced, visuals are reapplied even if no level changed, such as right after an
            // ingredient is added.
            bool apply = force;

            if (BeanInPot && _beanCookingStartTime >= 0f)
            {
                int next = GetCookingLevelFromElapsed(GetEffectiveCookingElapsedSeconds(_beanCookingStartTime));
                if (force || next != _beanCookingLevel)
                {
                    _beanCookingLevel = next;
                    apply = true;
                }
            }

            if (BarleyInPot && _barleyCookingStartTime >= 0f)
            {
                int next = GetCookingLevelFromElapsed(GetEffectiveCookingElapsedSeconds(_barleyCookingStartTime));
                if (force || next != _barleyCookingLevel)
                {
                    _barleyCookingLevel = next;
                    apply = true;
                }
            }

            if (apply)
            {
                // The pot and steam follow the higher of the two ingredient levels, while each
                // ingredient visual uses its own level.
                ApplyCookingLevel(CurrentCookingLevel);
            }
        }

        private void RefreshPotVisualActive()
        {
            if (potVisual != null)
            {
                potVisual.SetActive(BeanInPot || BarleyInPot);
            }
        }

        private void ApplyCookingLevel(int level)
        {
            if (BeanInPot)
            {
                SetActiveLevelChild(beanVisual, BeanCookingLevel);
            }

            if (BarleyInPot)
            {
                SetActiveLevelChild(barleyVisual, BarleyCookingLevel);
            }

            // With bean at level 2 and barley at level 0, the pot and steam show their level-2
            // child.
            SetActiveLevelChild(potVisual, level);
            SetActiveLevelChild(steamVisual, level);
        }

        /// <summary>볶기 완료 시 투입된 재료의 조리 결과 Visual 레벨 자식을 맞추고 점수 텍스트를 표시합니다.</summary>
        public void SetCookingResultStatus()
        {
            // Levels are read before any visuals change.
            int beanLevel = BeanCookingLevel;
            int barleyLevel = BarleyCookingLevel;

            // The cooked roots are switched on first because SetActiveLevelChild skips roots that
            // are inactive themselves.
            if (beanVisualCooked != null)
            {
                beanVisualCooked.gameObject.SetActive(BeanInPot);
            }

            if (barleyVisualCooked != null)
            {
                barleyVisualCooked.gameObject.SetActive(BarleyInPot);
            }

            SetActiveLevelChild(beanVisualCooked, beanLevel);
            SetActiveLevelChild(barleyVisualCooked, barleyLevel);

            // The score label is reset to "0" and made visible.
            dropAddedScoreText.text = "0";
            dropAddedScoreText.gameObject.SetActive(true);
        }

        /// <summary>
        /// Enables only the child at the clamped level and disables its siblings. For example,
        /// level 2 with two children selects child 1. Roots that are inactive themselves or have no
        /// children are left unchanged.
        /// </summary>
        private static void SetActiveLevelChild(GameObject visualRoot, int level)
        {
            if (visualRoot == null || !visualRoot.activeSelf)
            {
                return;
            }

            Transform root = visualRoot.transform;
            int childCount = root.childCount;
            if (childCount == 0)
            {
                return;
            }

            int index = Mathf.Clamp(level, 0, childCount - 1);
            for (int i = 0; i < childCount; i++)
            {
                root.GetChild(i).gameObject.SetActive(i == index);
            }
        }

        /// <summary>
        /// Same selection as the GameObject overload, used for the cooked-result roots.
        /// </summary>
        private static void SetActiveLevelChild(Transform visualRoot, int level)
        {
            if (visualRoot == null || !visualRoot.gameObject.activeSelf)
            {
                return;
            }

            int childCount = visualRoot.childCount;
            if (childCount == 0)
            {
                return;
            }

            int index = Mathf.Clamp(level, 0, childCount - 1);
            for (int i = 0; i < childCount; i++)
            {
                visualRoot.GetChild(i).gameObject.SetActive(i == index);
            }
        }

        // 1~2단계 미니게임 — 재료 버튼 클릭
        public void OnClickSelectBean()
        {
            BeanInPot = true;

            if (beanVisual != null)
            {
                beanVisual.SetActive(true);
            }

            if (steamVisual != null)
            {
                steamVisual.SetActive(true);
            }

            // Only the first add sets the start time; a later click keeps the original timing.
            if (_beanCookingStartTime < 0f)
            {
                _beanCookingStartTime = Time.time;
            }

            RefreshPotVisualActive();
            // Forced so that level-0 children appear immediately instead of waiting for a level
            // change.
            UpdateCookingLevelIfNeeded(true);
            RefreshPotSlider();

            if (GamePlay.instance != null)
            {
                GamePlay.instance.OnPotIngredientActive();
            }
        }

        public void OnClickSelectBarley()
        {
            BarleyInPot = true;

            if (barleyVisual != null)
            {
                barleyVisual.SetActive(true);
            }

            if (steamVisual != null)
            {
                steamVisual.SetActive(true);
            }

            if (_barleyCookingStartTime < 0f)
            {
                _barleyCookingStartTime = Time.time;
            }

            RefreshPotVisualActive();
            UpdateCookingLevelIfNeeded(true);
            RefreshPotSlider();

            if (GamePlay.instance != null)
            {
                GamePlay.instance.OnPotIngredientActive();
            }
        }
        // 3~4단계 미니게임 — 주걱 클릭
        public void OnClickSpatula()
        {
            // Once the required stir count is reached, the spatula is no longer placed. A required
            // count of 0 skips this check.
            if (GamePlay.instance.RequiredStirCount > 0
                && GamePlay.instance.CurrentStirCount >= GamePlay.instance.RequiredStirCount)
            {
                return;
            }

            ActivateSpatulaInPot();
        }
        public void ActivateSpatulaInPot()
        {
            SpatulaInPot = true;

            if (spatulaInPotVisual != null)
            {
                spatulaInPotVisual.SetActive(true);
            }
        }

        // 3~4단계 미니게임 — 냄비(볶기) 클릭
        public void OnClickPotStirButton()
        {
            // Stirring does nothing until the spatula has been placed.
            if (!SpatulaInPot)
            {
                return;
            }

            if (!BeanInPot && !BarleyInPot)
            {
                // Alerts the player when the pot has no ingredients.
                GamePlay.instance.ShowAlert("재료를 투입해 주세요.");
                return;
            }

            if (potAnimator != null)
            {
                // The shake plays at double speed while the sutgarak spatula flag is on, which is
                // separate from the hyojason flag that speeds up cooking time.
                potAnimator.speed = GamePlay.instance != null && GamePlay.instance.IsSutgarakSpatulaActive
                    ? 2f
                    : 1f;
                potAnimator.SetTrigger("Shake");
            }

            if (GamePlay.instance != null)
            {
                // Each accepted stir is reported to GamePlay once.
                GamePlay.instance.OnStirCompleted();
            }
        }

        // Start!!! 이벤트 용. 기존 참조 연결 유지
        public void OnClickPot()
        {
            // Delegates to the same stir path, so both entry points share its checks.
            OnClickPotStirButton();
        }

        public void DeactivateSpatulaOnly()
        {
            // Removes only the spatula; ingredients, timers and levels stay as they are.
            SpatulaInPot = false;

            if (spatulaInPotVisual != null)
            {
                spatulaInPotVisual.SetActive(false);
            }
        }

        private void ResetCookedVisuals()
        {
            if (beanVisualCooked != null)
            {
                beanVisualCooked.gameObject.SetActive(false);
            }

            if (barleyVisualCooked != null)
            {
                barleyVisualCooked.gameObject.SetActive(false);
            }

            // Steam is also hidden here, not only the cooked-result roots.
            if (steamVisual != null)
            {
                steamVisual.SetActive(false);
            }
        }

        public void ResetVisualActive()
        {
            if (beanVisual != null)
            {
                beanVisual.SetActive(false);
            }

            if (barleyVisual != null)
            {
                barleyVisual.SetActive(false);
            }

            if (potVisual != null)
            {
                potVisual.SetActive(false);
            }

            if (steamVisual != null)
            {
                steamVisual.SetActive(false);
            }
        }

        /// <summary>새 미션 시작 시 냄비 상태·Visual을 초기화합니다.</summary>
        public void ResetPotForNewMission()
        {
            // Start times and levels return to their -1 sentinels so the next add starts new
            // timing.
            BeanInPot = false;
            BarleyInPot = false;
            SpatulaInPot = false;
            _beanCookingStartTime = -1f;
            _barleyCookingStartTime = -1f;
            _beanCookingLevel = -1;
            _barleyCookingLevel = -1;

            // Runs after the ingredient flags are cleared, so the slider drops to 0.
            RefreshPotSlider();
            ResetVisualActive();
            ResetCookedVisuals();

            if (spatulaInPotVisual != null)
            {
                spatulaInPotVisual.SetActive(false);
            }

            // The drop-area trigger and the score label reset also run only when potAnimator is
            // assigned.
            if (potAnimator != null)
            {
                potAnimator.speed = 1f;
                potAnimator.SetTrigger("Default");
                potDropAreaAnimator.SetTrigger("Clear");
                dropAddedScoreText.text = "0";
                dropAddedScoreText.gameObject.SetActive(false);
            }
        }
    }
}
