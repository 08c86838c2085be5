/*
 * Plays the result screen as a timed coroutine. It shows a greeting bubble, then a question
 * bubble, then one review step per filled basket slot in slot order, and finally the success or
 * failure line with the matching character. An item is marked correct if its trimmed ID can be
 * removed from a fresh pool of the mission's recommended IDs, so each pool entry accepts only one
 * basket item. The final outcome comes from the missionCleared flag passed to SetData, not from
 * these per-item marks. All waits use real time, and the capture, share and reset buttons hand off
 * to ScreenshotCapture, SocialShare and the game manager.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Jangbogi
{
    /// <summary>결과 장바구니 말풍선: 1 → 2(질문) → (1,2 숨김) → 담긴 재료마다 검증 UI → (3 숨김) → 미션 성공 시 2=성공·실패 시 2=실패</summary>
    public class JangbogiResultManager : MonoBehaviour
    {
        /// <summary>
        /// Upper bound, in UI units, on the longer side of the review icon.
        /// </summary>
        private const float ReviewItemIconMaxExtent = 260f;

        private const string MsgBubble1 = "다녀왔습니다!";
        private const string MsgBubble2Ask = "어서 오렴. 다롱이가 제대로 장을\n봐 왔는지 확인해 볼까?";
        private const string MsgBubble2Success = "정말 잘했어! 앞으로 장보기는\n다롱이한테 맡겨도 되겠구나";
        private const string MsgBubble2Fail = "아직 다롱이한테 심부름을\n맡기기엔 일렀나 보구나…";

        [Header("말풍선 연출")]
        [Tooltip("비우면 말풍선 결과 연출을 하지 않습니다.")]
        public GameObject speechBubble1Root;
        public TextMeshProUGUI speechBubble1Text;
        [Tooltip("말풍선1 표시 시간(초)")]
        public float speechBubble1Seconds = 2f;
        public GameObject speechBubble2Root;
        public TextMeshProUGUI speechBubble2Text;
        [Tooltip("말풍선2 질문 표시 시간(초)")]
        public float speechBubble2AskSeconds = 2f;
        public GameObject speechBubble3Root;
        [Tooltip("재료 하나당 검증 표시 시간(초)")]
        public float reviewItemStepSeconds = 2f;
        [Tooltip("검증 중 재료 이름")]
        public TextMeshProUGUI reviewItemNameText;
        [Tooltip("검증 중 재료 아이콘")]
        public Image reviewItemIcon;
        /// <summary>
        /// Reused list of occupied slots, cleared and refilled on each flow so that no new list is
        /// allocated.
        /// </summary>
        private readonly List<JangbogiPlacedIngredient> _basketScratch =
            new List<JangbogiPlacedIngredient>(8);

        /// <summary>
        /// Handle of the running flow, kept so that a new SetData or OnDisable can stop it before
        /// it changes the bubbles.
        /// </summary>
        private Coroutine _resultFlowRoutine;
        [Tooltip("권장 풀에 매칭될 때 켭니다.")]
        public GameObject reviewMarkCorrect;
        [Tooltip("권장 풀에 없을 때 켭니다.")]
        public GameObject reviewMarkWrong;

        [Header("결과 캐릭터")]
        [Tooltip("미션 성공 시(권장 재료 3종 이상 일치). 기본 캐릭터는 끕니다.")]
        public GameObject finishCharacterSuccess;
        [Tooltip("미션 실패 시. 기본 캐릭터는 끕니다.")]
        public GameObject finishCharacterFail;
        [Tooltip("결과 화면 초기·검증 연출 중 표시. 최종 성공/실패 공개 시 끕니다.")]
        public GameObject finishCharacterDefault;

        private void OnDisable()
        {
            StopResultFlow();
        }

        private void StopResultFlow()
        {
            if (_resultFlowRoutine != null)
            {
                StopCoroutine(_resultFlowRoutine);
                _resultFlowRoutine = null;
            }
        }

        public void SetData(float elapsedTime, bool missionCleared)
        {
            // The previous flow is stopped and the default character shown first, so repeated
            // calls restart cleanly.
            StopResultFlow();
            ApplyFinishCharactersInitial();
            // Without the first bubble the whole flow is skipped and only the default character
            // stays visible.
            if (speechBubble1Root == null)
                return;
            _resultFlowRoutine = StartCoroutine(RunSpeechBubbleFlow(missionCleared));
        }

        private IEnumerator RunSpeechBubbleFlow(bool missionCleared)
        {
            JangbogiShoppingBasket basket = null;
            JangbogiMissionConfig mission = null;
            if (JangbogiGameManager.instance != null)
            {
                if (JangbogiGameManager.instance.gamePlay != null)
                    basket = JangbogiGameManager.instance.gamePlay.basket;
                mission = JangbogiGameManager.instance.CurrentMission;
            }

            // Without a mission the pool is empty and every item is marked wrong.
            var multisetPool = mission != null
                ? mission.BuildRequiredIdPool()
                : new List<string>();

            SetSpeechBubblesInitialState();
            SetReviewMarks(false, false);

            if (speechBubble1Root != null)
                speechBubble1Root.SetActive(true);
            if (speechBubble1Text != null)
                speechBubble1Text.text = MsgBubble1;
            // WaitForSecondsRealtime ignores Time.timeScale, so the sequence keeps going while
            // scaled time is paused. Negative durations are clamped to zero.
            yield return new WaitForSecondsRealtime(Mathf.Max(0f, speechBubble1Seconds));

            if (speechBubble1Root != null)
                speechBubble1Root.SetActive(false);

            if (speechBubble2Root != null)
                speechBubble2Root.SetActive(true);
            if (speechBubble2Text != null)
                speechBubble2Text.text = MsgBubble2Ask;
            yield return new WaitForSecondsRealtime(Mathf.Max(0f, speechBubble2AskSeconds));

            if (speechBubble2Root != null)
                speechBubble2Root.SetActive(false);

            if (speechBubble3Root != null)
                speechBubble3Root.SetActive(true);

            _basketScratch.Clear();
            if (basket != null)
                basket.GetOccupiedPlacedInSlotOrder(_basketScratch);

            // An empty basket goes straight from the question bubble to the outcome.
            for (int i = 0; i < _basketScratch.Count; i++)
            {
                var placed = _basketScratch[i];
                // Each pool entry can match only once. With pool [egg, egg, milk] and basket egg,
                // egg, egg, the marks are correct, correct, wrong.
                var rightItem =TryConsumeFromMultisetPool(multisetPool, placed != null ? placed.ingredientId : null);
                ApplyReviewItemLine(placed, rightItem);
                if (speechBubble3Root != null)
                {
                    // The trigger replays the bubble animation for each item when an Animator is
                    // attached.
                    var animator = speechBubble3Root.GetComponent<Animator>();
                    if (animator != null)
                        animator.SetTrigger("speech");
                }
                yield return new WaitForSecondsRealtime(Mathf.Max(0f, reviewItemStepSeconds));
            }

            if (speechBubble3Root != null)
                speechBubble3Root.SetActive(false);

            // The marks are cleared before the outcome so the last item's mark does not stay on
            // screen.
            SetReviewMarks(false, false);
            ApplyFinishCharactersOutcome(missionCleared);

            if (speechBubble2Root != null)
                speechBubble2Root.SetActive(true);
            if (speechBubble2Text != null)
            {
                speechBubble2Text.text = missionCleared ? MsgBubble2Success : MsgBubble2Fail;
            }

            // Cleared on completion so that StopResultFlow does not try to stop a finished
            // coroutine.
            _resultFlowRoutine = null;
        }

        private void ApplyFinishCharactersInitial()
        {
            if (finishCharacterSuccess != null)
                finishCharacterSuccess.SetActive(false);
            if (finishCharacterFail != null)
                finishCharacterFail.SetActive(false);
            if (finishCharacterDefault != null)
                finishCharacterDefault.SetActive(true);
        }

        private void ApplyFinishCharactersOutcome(bool missionCleared)
        {
            if (finishCharacterDefault != null)
                finishCharacterDefault.SetActive(false);
            if (finishCharacterSuccess != null)
                finishCharacterSuccess.SetActive(missionCleared);
            if (finishCharacterFail != null)
                finishCharacterFail.SetActive(!missionCleared);
        }

        private void SetSpeechBubblesInitialState()
        {
            if (speechBubble1Root != null)
                speechBubble1Root.SetActive(false);
            if (speechBubble2Root != null)
                speechBubble2Root.SetActive(false);
            if (speechBubble3Root != null)
                speechBubble3Root.SetActive(false);
        }

        private void ApplyReviewItemLine(JangbogiPlacedIngredient placed, bool isCorrect)
        {
            if (reviewItemNameText != null)
                reviewItemNameText.text = placed != null ? placed.GetIngredientDisplayName() : string.Empty;
            if (reviewItemIcon != null)
            {
                var sp = placed != null ? placed.GetPlacedIconSprite() : null;
                reviewItemIcon.sprite = sp;
                // The icon is hidden when there is no sprite instead of showing an empty image.
                reviewItemIcon.enabled = sp != null;
                ApplyReviewItemIconRectSize(sp);
            }

            SetReviewMarks(isCorrect, !isCorrect);
        }

        /// <summary>비율 유지, 최대 260 (비율 이미지·비네이티브 스프라이트 대응)</summary>
        private void ApplyReviewItemIconRectSize(Sprite sp)
        {
            RectTransform rt = reviewItemIcon.rectTransform;
            // With no sprite the rect keeps its previous size.
            if (sp == null)
                return;
            var w = sp.rect.width;
            var h = sp.rect.height;
            if (w <= 0f || h <= 0f)
                return;
            // The smaller ratio fits the longer side to 260 and keeps the aspect ratio, scaling up
            // as well as down. A 520×130 sprite gives 0.5 and becomes 260×65; a 100×50 sprite
            // gives 2.6 and becomes 260×130.
            var scale = Mathf.Min(ReviewItemIconMaxExtent / w, ReviewItemIconMaxExtent / h);
            var wNew = w * scale;
            var hNew = h * scale;
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, wNew);
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, hNew);
        }

        private void SetReviewMarks(bool correctActive, bool wrongActive)
        {
            if (reviewMarkCorrect != null)
                reviewMarkCorrect.SetActive(correctActive);
            if (reviewMarkWrong != null)
                reviewMarkWrong.SetActive(wrongActive);
        }

        private static bool TryConsumeFromMultisetPool(List<string> pool, string ingredientId)
        {
            if (pool == null || string.IsNullOrWhiteSpace(ingredientId))
                return false;
            var id = ingredientId.Trim();
            // IndexOf matches the trimmed ID exactly and case-sensitively, and only the first
            // match is removed.
            int idx = pool.IndexOf(id);
            if (idx < 0)
                return false;
            pool.RemoveAt(idx);
            return true;
        }

        /// <summary>화면 캡처 (ScreenshotCapture)</summary>
        public void OnCaptureButton()
        {
            // The timestamp gives each capture a distinct file name down to the second.
            string filename = $"Jangbogi_{System.DateTime.Now:yyyyMMdd_HHmmss}.png";
            ScreenshotCapture.CaptureAndDownloadWithDialogFilename(filename, (success) =>
            {
            });
        }

        /// <summary>공유 메뉴(SocialShare)로 결과 화면 공유</summary>
        public void OnShareButton()
        {
            SocialShare.ShareScreenshotWithMenu(
                Application.absoluteURL,
                "장보기 게임 결과를 공유합니다!",
                () =>
                {
                },
                (success) =>
                {
                }
            );
        }

        /// <summary>Instagram 공유</summary>
        public void OnInstagramShareButton()
        {
            SocialShare.OnInstagramButtonClick("게임");
        }

        /// <summary>Facebook 공유</summary>
        public void OnFacebookShareButton()
        {
            SocialShare.OnFacebookButtonClick("게임");
        }

        public void OnResetButton()
        {
            if (JangbogiGameManager.instance != null)
                JangbogiGameManager.instance.OnResetButton();
        }
    }
}
