/*
 * Runs the prep step as a series of sub-steps in list order. Only the current sub-step's buttons
 * can be clicked, and each distinct non-null button must be clicked once before the step moves on.
 * A click starts CoCompleteSubStep, which locks input, fires an Animator trigger named after the
 * clicked button's GameObject and waits delayBeforeNext. It then either unlocks the same sub-step
 * or moves _currentSubStepIndex forward and swaps the visible preObject. Initialize must run first
 * to reset state and attach listeners. Once the index passes the last sub-step the next-step
 * button appears, and GetScore turns the index reached into 0, 10 or 30 points.
 */
using System.Collections;
using System.Collections.Generic;
using Samgyetang;
using UnityEngine;
using UnityEngine.UI;

namespace SamgyetangGame
{
    /// <summary>
    /// 재료 손질 씬: 서브스텝을 리스트 순서로 진행(에디터에서 순서 변경 가능).
    /// 활성화된 서브스텝에서 등록된 액션 버튼을 각각 클릭해야 넘어감.
    /// Animator를 연결하면 각 서브스텝에 따라 연출을 재생할 수 있다.
    /// </summary>
    public class GameStep_1 : MonoBehaviour
    {
        [System.Serializable]
        public class PrepSubStep
        {
            /// <summary>
            /// Shown while this sub-step is current; moving to a later sub-step hides every
            /// preObject and then shows the new current one.
            /// </summary>
            public GameObject preObject;

            [Tooltip("에디터에서 구분용")]
            public string label;

            [Tooltip("선택: 연출용 Animator. triggerName이 비어 있지 않으면 SetTrigger")]
            public Animator targetAnimator;

            /// <summary>
            /// Null entries are skipped everywhere and are not counted toward completion.
            /// </summary>
            [Tooltip("이 단계에서 누를 버튼(1개 이상 가능)")]
            public List<Button> actionButtons = new List<Button>();

            /// <summary>
            /// Negative values are treated as 0, which skips the wait entirely.
            /// </summary>
            [Tooltip("다음 단계로 넘어가기 전 대기 시간(초). 애니 길이에 맞춤")]
            public float delayBeforeNext = 0.35f;
        }

        [SerializeField]
        private List<PrepSubStep> prepSubSteps = new List<PrepSubStep>();

        /// <summary>
        /// Becomes equal to prepSubSteps.Count once every sub-step is done; RefreshInteractable,
        /// GetScore and the completion check all rely on that value.
        /// </summary>
        private int _currentSubStepIndex;

        // 현재 스텝에서 이미 클릭된 버튼 집합(스텝 완료까지 유지) - 버튼이 finished로 비활성화되어도 여기 값으로 중복 판단
        private readonly HashSet<Button> _clickedButtonsForCurrentSubstep = new HashSet<Button>();

        /// <summary>
        /// Hidden by Initialize and shown only when all sub-steps are finished with
        /// autoAdvanceToNextStepWhenDone set. It must be assigned, or Initialize throws.
        /// </summary>
        public Button nextStepButton;

        /// <summary>
        /// True while a completion coroutine runs; it rejects new clicks and makes every button
        /// non-interactable.
        /// </summary>
        private bool _isPlayingPrep;
        private Coroutine _prepRoutine;

        [Header("진행 옵션")]
        [Tooltip("모든 서브스텝 완료 시 자동으로 GameStep_2로 넘어간다.")]
        [SerializeField]
        private bool autoAdvanceToNextStepWhenDone = true;

        /// <summary>
        /// Stops a pending completion routine first, so an old coroutine cannot advance the freshly
        /// reset index.
        /// </summary>
        public void Initialize()
        {
            if (_prepRoutine != null)
            {
                StopCoroutine(_prepRoutine);
                _prepRoutine = null;
            }

            _currentSubStepIndex = 0;
            _isPlayingPrep = false;

            _clickedButtonsForCurrentSubstep.Clear();
            // Hiding all preObjects before showing the current one matters: in the other order,
            // the current one would be hidden again.
            SetAllPrepSubStepPreObjectsActive(false);
            SetCurrentPrepSubStepPreObjectActive(true);
            // Reactivates buttons that a previous run hid after they were clicked.
            SetAllPrepSubStepButtonsActive(true);

            WireButtons();
            RefreshInteractable();

            nextStepButton.gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            if (_prepRoutine != null)
            {
                StopCoroutine(_prepRoutine);
                _prepRoutine = null;
            }
        }

        private void SetAllPrepSubStepButtonsActive(bool active)
        {
            for (int i = 0; i < prepSubSteps.Count; i++)
            {
                SetSubStepButtonsActive(i, active);
            }
        }

        private void SetAllPrepSubStepPreObjectsActive(bool active)
        {
            for (int i = 0; i < prepSubSteps.Count; i++)
            {
                GameObject pre = prepSubSteps[i].preObject;
                if (pre != null)
                {
                    pre.SetActive(active);
                }
            }
        }

        private void SetCurrentPrepSubStepPreObjectActive(bool active)
        {
            // Guards the index once it has moved past the last sub-step.
            if (_currentSubStepIndex < 0 || _currentSubStepIndex >= prepSubSteps.Count)
            {
                return;
            }

            GameObject pre = prepSubSteps[_currentSubStepIndex].preObject;
            if (pre != null)
            {
                pre.SetActive(active);
            }
        }

        private void SetSubStepButtonsActive(int subStepIndex, bool active)
        {
            if (subStepIndex < 0 || subStepIndex >= prepSubSteps.Count)
            {
                return;
            }

            List<Button> buttons = prepSubSteps[subStepIndex].actionButtons;
            if (buttons == null)
            {
                return;
            }

            for (int i = 0; i < buttons.Count; i++)
            {
                if (buttons[i] == null || buttons[i].gameObject == null)
                {
                    continue;
                }
                buttons[i].gameObject.SetActive(active);
            }
        }

        private void WireButtons()
        {
            for (int i = 0; i < prepSubSteps.Count; i++)
            {
                // A per-iteration copy, so each closure keeps its own sub-step index rather than
                // the loop's final value.
                int captured = i;
                PrepSubStep step = prepSubSteps[i];
                if (step.actionButtons == null)
                {
                    continue;
                }

                for (int j = 0; j < step.actionButtons.Count; j++)
                {
                    Button btn = step.actionButtons[j];
                    if (btn == null)
                    {
                        continue;
                    }

                    // Clears listeners added at runtime, so calling Initialize again does not
                    // stack duplicate handlers.
                    btn.onClick.RemoveAllListeners();
                    // The button's GameObject name is passed on as the Animator trigger name, so
                    // button names must match triggers on targetAnimator.
                    btn.onClick.AddListener(() => OnClickPrepSubStep(captured, btn, btn.gameObject.name));
                }
            }
        }

        private void RefreshInteractable()
        {
            for (int i = 0; i < prepSubSteps.Count; i++)
            {
                // Only the current sub-step's buttons are clickable, and none are while a routine
                // plays; past the last sub-step no button is interactable.
                bool canClick = (i == _currentSubStepIndex) && !_isPlayingPrep;
                List<Button> buttons = prepSubSteps[i].actionButtons;
                if (buttons == null)
                {
                    continue;
                }

                for (int j = 0; j < buttons.Count; j++)
                {
                    if (buttons[j] != null)
                    {
                        buttons[j].interactable = canClick;
                    }
                }
            }
        }

        private void OnClickPrepSubStep(int clickedIndex, Button clickedButton, string buttonTriggerName)
        {
            // Clicks on another sub-step's buttons, or during playback, are logged and ignored.
            if (_isPlayingPrep || clickedIndex != _currentSubStepIndex)
            {
                Debug.Log($"[GameStep_1] OnClickPrepSubStep 무시: playing={_isPlayingPrep}, clickedIndex={clickedIndex}, current={_currentSubStepIndex}");
                return;
            }

            // A second click on the same button within a sub-step is ignored; the set still
            // records it after the button is hidden.
            if (clickedButton != null && _clickedButtonsForCurrentSubstep.Contains(clickedButton))
            {
                Debug.Log($"[GameStep_1] OnClickPrepSubStep 무시: 이미 클릭한 버튼 ({clickedButton.gameObject.name})");
                return;
            }

            Debug.Log($"[GameStep_1] OnClickPrepSubStep → CoCompleteSubStep 시작: subStep={clickedIndex}, trigger={buttonTriggerName}");
            // StartCoroutine runs CoCompleteSubStep right away up to its first yield, so
            // _isPlayingPrep is already true when this returns and a second click in the same
            // frame is rejected.
            _prepRoutine = StartCoroutine(CoCompleteSubStep(clickedIndex, clickedButton, buttonTriggerName));
        }

        /// <summary>유효한(null이 아닌) 액션 버튼 개수. 이 개수만큼 버튼을 각각 한 번씩 클릭해야 스텝 완료.</summary>
        private static int GetValidActionButtonCount(PrepSubStep step)
        {
            if (step.actionButtons == null)
            {
                return 0;
            }

            int n = 0;
            for (int b = 0; b < step.actionButtons.Count; b++)
            {
                if (step.actionButtons[b] != null)
                {
                    n++;
                }
            }

            return n;
        }

        /// <summary>
        /// Example: a sub-step with buttons X and Y, not the last one. Clicking X records it,
        /// waits, hides X, finds 1 of 2 clicked and unlocks. Clicking Y reaches 2 of 2, clears the
        /// set, hides the group, moves the index forward and shows the next preObject.
        /// </summary>
        private IEnumerator CoCompleteSubStep(int index, Button clickedButton, string buttonTriggerName)
        {
            string stepLabel = prepSubSteps[index].label;
            Debug.Log($"[GameStep_1] CoCompleteSubStep 시작: index={index}, label={stepLabel}, button={(clickedButton != null ? clickedButton.gameObject.name : "null")}, trigger={buttonTriggerName}");

            // Sets the lock before anything else, so the refresh below greys out every button
            // while the animation delay runs.
            _isPlayingPrep = true;
            RefreshInteractable();

            PrepSubStep step = prepSubSteps[index];

            if (clickedButton != null)
            {
                _clickedButtonsForCurrentSubstep.Add(clickedButton);
            }

            if (step.targetAnimator != null)
            {
                if (!string.IsNullOrEmpty(buttonTriggerName))
                {
                    step.targetAnimator.SetTrigger(buttonTriggerName);
                    Debug.Log($"[GameStep_1] Animator.SetTrigger: \"{buttonTriggerName}\" (subStep={index})");
                }
                else
                {
                    Debug.Log($"[GameStep_1] Animator 있음, trigger 이름 비어 있음 (subStep={index})");
                }
            }
            else
            {
                Debug.Log($"[GameStep_1] targetAnimator 없음 (subStep={index})");
            }

            float wait = Mathf.Max(0f, step.delayBeforeNext);
            Debug.Log($"[GameStep_1] delayBeforeNext={wait}s 대기 (subStep={index})");
            if (wait > 0f)
            {
                yield return new WaitForSeconds(wait);
            }
            Debug.Log($"[GameStep_1] 대기 종료 (subStep={index})");

            // On the last sub-step the clicked buttons stay visible; they only become
            // non-interactable once the index passes the end.
            bool isLastSubStepInList = index >= prepSubSteps.Count - 1;
            if (!isLastSubStepInList && clickedButton != null && clickedButton.gameObject != null)
            {
                clickedButton.gameObject.SetActive(false);
                Debug.Log($"[GameStep_1] 클릭 버튼 비활성: {clickedButton.gameObject.name}");
            }

            int validBtnCount = GetValidActionButtonCount(step);
            int clickedCount = _clickedButtonsForCurrentSubstep.Count;
            // At least one valid button is required, so a sub-step with no non-null buttons can
            // never be completed by clicks.
            bool subStepComplete = validBtnCount > 0 && clickedCount >= validBtnCount;
            Debug.Log($"[GameStep_1] 진행도: clicked={clickedCount}/{validBtnCount}, subStepComplete={subStepComplete} (subStep={index})");

            if (!subStepComplete)
            {
                Debug.Log($"[GameStep_1] 같은 서브스텝 계속 (subStep={index})");
                _isPlayingPrep = false;
                _prepRoutine = null;
                RefreshInteractable();
                yield break;
            }

            Debug.Log($"[GameStep_1] 서브스텝 완료 → 다음 인덱스로 (완료 index={index})");
            // Cleared before the index moves, so the next sub-step starts counting from zero.
            _clickedButtonsForCurrentSubstep.Clear();
            if (!isLastSubStepInList)
            {
                SetSubStepButtonsActive(index, false);
            }
            _currentSubStepIndex++;
            if (!isLastSubStepInList)
            {
                SetAllPrepSubStepPreObjectsActive(false);
                SetCurrentPrepSubStepPreObjectActive(true);
            }
            Debug.Log($"[GameStep_1] _currentSubStepIndex={_currentSubStepIndex}, prepSubSteps.Count={prepSubSteps.Count}");

            _isPlayingPrep = false;
            _prepRoutine = null;
            RefreshInteractable();

            // With autoAdvanceToNextStepWhenDone off, finishing leaves the next-step button
            // hidden.
            if (_currentSubStepIndex >= prepSubSteps.Count)
            {
                if (autoAdvanceToNextStepWhenDone)
                {
                    Debug.Log("[GameStep_1] 모든 서브스텝 완료");
                    nextStepButton.gameObject.SetActive(true);
                }
            }
        }

        public void OnClickNextStep()
        {
            GamePlay.instance.OnClickNextStep();
        }

        /// <summary>
        /// All sub-steps done gives 30, at least one done gives 10, none gives 0. An empty list
        /// counts as done (index 0 &gt;= Count 0) and scores 30.
        /// </summary>
        public int GetScore()
        {
            int total = prepSubSteps.Count;
            if (_currentSubStepIndex >= total)
                return 30;
            if (_currentSubStepIndex > 0)
                return 10;
            return 0;
        }

    }
}
