/*
 * Runs a key-sequence game in which each stage shows a group of key items, and the player presses
 * matching arrow or space inputs in order before a time limit runs out. StartGame takes per-stage
 * note data. SetStageActive then instantiates one randomly chosen candidate group for the stage,
 * applies the matching note, starts its BGM and places the character. Each frame, Update turns
 * keyboard and joystick presses into a KeyInputType; on-screen buttons do the same through
 * TryKeyInput. Both hand the input to OnKeyInput, which advances the group, spends lives on
 * mistakes, and then either shows the clear view or ends the game. The flags for the clear view,
 * the wrong-input wait and the manual pause gate all input, and EndGame raises OnGameEnd once per
 * run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PelveTia.GyeonwooJiknyeo
{
    /// <summary>
    /// 견우직녀 게임 플레이. 키보드 입력으로 스테이지 진행.
    /// 스테이지(GyeonwooStageGroup) 1개당 KeysPerStage(5개)의 GyeonwooKeyItem 표시.
    /// 입력 순서·정답/오답, 다음 스테이지 시 캐릭터 첫 키 위치 자동 이동.
    /// </summary>
    public class GamePlay : MonoBehaviour
    {
        /// <summary>
        /// 스테이지별 2개 후보 슬롯. 시작 시 스테이지당 랜덤 1개 선택.
        /// </summary>
        [Header("스테이지 구조")]
        [Tooltip("각 스테이지별로 2개의 GyeonwooStageGroup 후보. 게임 시작 시 스테이지당 랜덤 1개 선택됨")]
        public List<StageGroupSlot> stageGroupSlots = new List<StageGroupSlot>();

        /// <summary>
        /// In slot mode the container's children are destroyed and replaced with the chosen group
        /// on each stage change; otherwise its existing children are read as stages by index.
        /// </summary>
        [Tooltip("stageGroupSlots 사용 시: 선택된 그룹이 여기 하위에 Instantiate됨. 폴백 시: 기존 자식 그룹 + setting.txt")]
        public Transform stageContainer;
        [Tooltip("setting.txt 사용 시에만. StreamingAssets 하위 경로")]
        [HideInInspector]
        public string settingPath = "GyeonwooJiknyeo/setting.txt";

        /// <summary>스테이지 그룹당 자식 개수(키 타입 수). 기본 5</summary>
        [Tooltip("스테이지 그룹당 자식 개수(키 타입 수). 기본 5")]
        public const int KeysPerStage = 5;

        /// <summary>
        /// Assigned to each group in ApplyNoteToStageGroup before SetupItems, indexed like the
        /// KeyInputType values.
        /// </summary>
        [Tooltip("KeyInputType 순서(좌0,우1,상2,하3,스페이스4)에 맞는 스프라이트. GyeonwooKeyItem.keyImage에 적용")]
        public Sprite[] typeSprites;

        [Header("스테이지 클리어")]
        [Tooltip("스테이지 클리어 시 활성화될 오브젝트. 하위 자식은 스테이지 인덱스와 매칭")]
        public GameObject stageClearView;

        /// <summary>
        /// UpdateRemainingTimeUI sets the slider range to zero through the stage time limit on
        /// every refresh, so its value is seconds left.
        /// </summary>
        [Header("제한 시간 UI")]
        [Tooltip("남은 시간 슬라이더. 1→0으로 감소")]
        public Slider remainingTimeSlider;
        [Tooltip("남은 시간 텍스트 (예: 1:20)")]
        public TextMeshProUGUI remainingTimeText;
        [Tooltip("현재 스테이지에서 재생 중인 BGM 파일명 표시")]
        public TextMeshProUGUI currentStageAudioFileText;

        /// <summary>
        /// The instantiated group for the current stage in slot mode; in container fallback mode
        /// Update reads the child at the stage index instead.
        /// </summary>
        private GyeonwooStageGroup _currentStageGroup;
        /// <summary>
        /// Outer index is the stage, inner index is the candidate picked for that stage; StartGame
        /// replaces null with an empty list.
        /// </summary>
        private List<List<NoteEntry>> _stageNoteData;

        [Header("오디오")]
        [Tooltip("키 타입별 사운드. 순서: 좌(0), 우(1), 상(2), 하(3), 스페이스(4). 비어 있으면 재생 생략")]
        public AudioClip[] keySoundClips = new AudioClip[5];

        /// <summary>
        /// Doubled, this also sets the delay before stage-complete handling after a wrong key; e.g.
        /// 0.5 moves the character after 0.5 s and handles completion after 1.0 s.
        /// </summary>
        [Tooltip("잘못된 키 입력 연출 지속 시간(초). 이 시간 후 캐릭터가 키 위치로 이동. GyeonwooKeyItem.OnWrongInput 연출과 맞출 것")]
        public float wrongInputEffectDuration = 0.5f;

        [Tooltip("잘못된 키 입력 시 재생할 오류 사운드")]
        public AudioClip wrongKeySoundClip;

        [Tooltip("사운드 재생용. 비어 있으면 이 오브젝트에서 자동 추출")]
        public AudioSource audioSource;

        /// <summary>
        /// 스테이지 클리어 시 OnStageClearNextButton으로 다음 스테이지/게임오버 처리. 잘못 입력 시에는 표시하지 않음.
        /// </summary>
        private bool _showingStageClear;
        /// <summary>
        /// Set while StageCompleteAfterWrongInputEffect waits, blocking input from both Update and
        /// the on-screen buttons until the delayed handling runs.
        /// </summary>
        private bool _waitingForWrongInputEffectToComplete;
        /// <summary>메뉴얼 펼쳐짐 중 무조건 정지. UnPause/닫기 시 해제.</summary>
        private bool _isPausedByManual;

        [Header("캐릭터")]
        [Tooltip("캐릭터 관리. 위치 이동·라이프 아이콘(LifeObjects 하위) 담당")]
        public GyeonwooCharacterController characterController;

        [Header("라이프 (기회)")]
        [Tooltip("총 기회 횟수. 잘못된 키 입력 시 1 감소, 0이 되면 게임 오버")]
        public int maxLives = 2;

        /// <summary>
        /// Reset to maxLives in StartGameCore; each wrong key lowers it by one, and zero or below
        /// ends the game as failed, so with maxLives 2 the second mistake ends the run.
        /// </summary>
        private int _lives;

        [Header("상태 (결과 연동)")]
        [HideInInspector]
        private bool isCleared;
        /// <summary>
        /// True from StartGameCore until EndGame; EndGame returns early when it is false, so
        /// OnGameEnd fires once per run.
        /// </summary>
        private bool _isPlaying;

        public bool IsPlaying => _isPlaying;
        public event System.Action OnGameEnd;
        private int _currentStageIndex;
        /// <summary>
        /// Holds the candidate index picked in SetStageActive, which also selects the note entry;
        /// it is not a position in the key sequence, and it appears as the second number of the
        /// stage label.
        /// </summary>
        private int _currentNoteIndexInStage;

        [Header("테스트")]
        [Tooltip("현재 진행 중인 스테이지 표시 (예: 스테이지 1-1, 스테이지 1-2)")]
        public TextMeshProUGUI testCurrentStageText;

        [Header("조이스틱")]
        public UltimateJoystick joystick;

        [Tooltip("좌(0), 우(1), 상(2), 하(3), 스페이스(4) 버튼. OnClick에 각 핸들러 연결")]
        public GameObject[] joystickButtons;

        /// <summary>
        /// Zero or less means no limit: the remaining time is then float.MaxValue, Update skips the
        /// countdown and the time text is blanked.
        /// </summary>
        private float _stageTimeLimit;
        private float _remainingTime;
        /// <summary>
        /// Last frame's joystick axis sign (-1, 0 or 1), used in Update to turn a held stick into
        /// one press per direction change.
        /// </summary>
        private float _prevJoyHorizontal;
        private float _prevJoyVertical;

        public int CurrentStageIndex => _currentStageIndex;

        private void Awake()
        {
            if (audioSource == null)
                audioSource = GetComponent<AudioSource>();
        }

        private void Start()
        {
            // On Android, iPhone or Tizen the on-screen joystick buttons are deactivated; on other
            // platforms they are left as they are.
            bool isMobile = false;
            RuntimePlatform platform = Application.platform;
            if (platform == RuntimePlatform.Android
                || platform == RuntimePlatform.IPhonePlayer
                || platform == RuntimePlatform.Tizen)
            {
                isMobile = true;
            }
            else if (platform == RuntimePlatform.WindowsEditor)
            {
                isMobile = false;
            }

            if (isMobile && joystickButtons != null)
            {
                foreach (GameObject btn in joystickButtons)
                {
                    if (btn != null)
                        btn.SetActive(false);
                }
            }
        }

        /// <summary>
        /// StageGroupSlot 설정: NoteDataLoader로 로드한 스테이지별 노트 데이터 전달.
        /// </summary>
        /// <param name="stageNoteData">스테이지별 노트 리스트. [스테이지][노트]</param>
        public void StartGame(List<List<NoteEntry>> stageNoteData)
        {
            _currentStageGroup = null;
            // Null data becomes an empty list, so every stage then gets a null note and keeps its
            // prefab settings.
            _stageNoteData = stageNoteData ?? new List<List<NoteEntry>>();
            StartGameCore();
            StartCoroutine(AlignJoystickButtonsYDelayed());
        }

        /// <summary>
        /// Defers the button alignment by one frame after StartGame.
        /// </summary>
        private IEnumerator AlignJoystickButtonsYDelayed()
        {
            yield return null;
            AlignJoystickButtonsY(joystickButtons);
        }

        /// <summary>
        /// 좌(0) 버튼의 Y 기준으로 나머지 버튼 Y 정렬.
        /// </summary>
        private static void AlignJoystickButtonsY(GameObject[] joystickButtons)
        {
            // Needs the reference button plus at least one other; element 0 supplies the reference
            // Y.
            if (joystickButtons == null || joystickButtons.Length < 2)
                return;

            RectTransform left = joystickButtons[0].GetComponent<RectTransform>();
            if (left == null)
                return;

            float y = left.anchoredPosition.y;
            for (int i = 1; i < joystickButtons.Length; i++)
            {
                if (joystickButtons[i] == null)
                    continue;
                RectTransform rt = joystickButtons[i].GetComponent<RectTransform>();
                if (rt != null)
                    rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, y);
            }
        }

        /// <summary>
        /// Resets all per-run state before showing stage 0; the pause and wait flags are cleared
        /// here because EndGame does not clear them.
        /// </summary>
        private void StartGameCore()
        {
            _isPlaying = true;
            _showingStageClear = false;
            _waitingForWrongInputEffectToComplete = false;
            _isPausedByManual = false;

            isCleared = false;
            _currentStageIndex = 0;
            _currentNoteIndexInStage = 0;
            _lives = maxLives;
            HideStageClearView();
            UpdateLifeIcons();
            SetStageActive(0);
        }

        public void SetStageActive(int stageIndex)
        {
            HideStageClearView();

            // Slot mode; any other case goes to the else branch, which drops the current group so
            // input falls back to the container children.
            if (stageGroupSlots != null && stageContainer != null && stageIndex >= 0 && stageIndex < stageGroupSlots.Count)
            {
                // Removes the previous stage's group; Unity's Destroy takes effect at the end of
                // the frame, not immediately.
                ClearStageContainer();
                StageGroupSlot slot = stageGroupSlots[stageIndex];
                // An empty slot returns here with the container already cleared, so no group is
                // shown for this stage.
                if (slot == null || slot.candidates == null || slot.candidates.Length == 0)
                    return;

                // The same random index picks both the prefab and the note entry, so candidate 1
                // of a stage is paired with note 1 of that stage's data.
                int randomIndex = ChooseRandomCandidateIndex(slot);
                _currentNoteIndexInStage = randomIndex;
                GyeonwooStageGroup prefab = slot.candidates[randomIndex];
                if (prefab == null)
                    return;
                GameObject go = Instantiate(prefab.gameObject, stageContainer);
                go.SetActive(true);
                _currentStageGroup = go.GetComponent<GyeonwooStageGroup>();
                if (_currentStageGroup != null)
                {
                    NoteEntry note = GetNoteEntryForStage(stageIndex, randomIndex);
                    ApplyNoteToStageGroup(_currentStageGroup, note);
                    _stageTimeLimit = _currentStageGroup.timeLimit;
                    // A non-positive time limit stores float.MaxValue so the countdown never
                    // reaches zero.
                    _remainingTime = _stageTimeLimit > 0 ? _stageTimeLimit : float.MaxValue;
                    UpdateRemainingTimeUI();
                    _currentStageGroup.LoadAndPlayBgm();
                    UpdateCurrentStageAudioFileText(_currentStageGroup);
                    if (characterController != null)
                    {
                        GyeonwooKeyItem first = _currentStageGroup.GetKeyItemAt(0);
                        if (first != null)
                        {
                            Vector2 pos = GetKeyItemPosition(first);
                            float width = GetKeyItemWidth(first);
                            // Places the character 1.2 key widths left of the first key; e.g. a
                            // key 100 wide at scale 1 puts it 120 units to the left.
                            characterController.SetPositionToFirstKey(pos - new Vector2(width * 1.2f, 0f));
                        }
                    }

                    UpdateTestCurrentStageText();
                }
            }
            else
            {
                _currentNoteIndexInStage = 0;
                _currentStageGroup = null;
                UpdateCurrentStageAudioFileText(null);
            }
        }

        private void ClearStageContainer()
        {
            if (stageContainer == null)
                return;
            // Iterates backwards so the remaining indices stay valid while children are destroyed.
            for (int i = stageContainer.childCount - 1; i >= 0; i--)
                Destroy(stageContainer.GetChild(i).gameObject);
        }

        /// <summary>
        /// null이 아닌 후보 중 랜덤 인덱스 반환.
        /// </summary>
        private int ChooseRandomCandidateIndex(StageGroupSlot slot)
        {
            var validIndices = new List<int>();
            for (int i = 0; i < slot.candidates.Length; i++)
            {
                if (slot.candidates[i] != null)
                    validIndices.Add(i);
            }
            // Reached only when every candidate is null; SetStageActive then finds a null prefab
            // at index 0 and returns.
            if (validIndices.Count == 0)
                return 0;
            // The integer Random.Range excludes its upper bound, so each non-null candidate is
            // equally likely; e.g. candidates [A, null] always yield 0.
            return validIndices[UnityEngine.Random.Range(0, validIndices.Count)];
        }

        private NoteEntry GetNoteEntryForStage(int stageIndex, int noteIndex)
        {
            // With no data for the stage this returns null; ApplyNoteToStageGroup then calls
            // SetupItems with null keys and keeps the group's own settings.
            if (_stageNoteData == null || stageIndex < 0 || stageIndex >= _stageNoteData.Count)
                return null;
            var stageNotes = _stageNoteData[stageIndex];
            if (stageNotes == null || stageNotes.Count == 0)
                return null;
            if (noteIndex >= 0 && noteIndex < stageNotes.Count)
                return stageNotes[noteIndex];
            // An out-of-range candidate index falls back to the stage's first note; e.g. candidate
            // 1 with only one note uses note 0.
            return stageNotes[0];
        }

        private void ApplyNoteToStageGroup(GyeonwooStageGroup group, NoteEntry note)
        {
            // Sprites are assigned before SetupItems so the items it sets up can use them.
            group.typeSprites = typeSprites;
            group.SetupItems(note != null ? note.Keys : null);
            if (note == null)
                return;
            // Each field overrides the prefab's value only when the note supplies a non-empty or
            // positive value; otherwise the prefab setting stays.
            if (!string.IsNullOrEmpty(note.NoteName))
                group.noteName = note.NoteName;
            if (note.TimeLimitSeconds > 0)
                group.timeLimit = note.TimeLimitSeconds;
            if (!string.IsNullOrEmpty(note.BgmPath))
                group.bgmPath = note.BgmPath;
            if (!string.IsNullOrEmpty(note.BgmName))
                group.bgmName = note.BgmName;
            if (note.PlaybackSpeed > 0)
                group.playbackSpeed = note.PlaybackSpeed;
        }

        /// <summary>스테이지 개수: stageGroupSlots > _stageNoteData > stageContainer 하위 순.</summary>
        private int GetStageCount()
        {
            // A non-empty slot list takes precedence over note data, so when slots are configured,
            // note entries for stages beyond the slot count are never reached.
            if (stageGroupSlots != null && stageGroupSlots.Count > 0)
                return stageGroupSlots.Count;
            if (_stageNoteData != null && _stageNoteData.Count > 0)
                return _stageNoteData.Count;
            return stageContainer != null ? stageContainer.childCount : 0;
        }

        /// <summary>
        /// 다음 스테이지로 이동. 마지막이면 게임 종료(클리어).
        /// SetStageActive로 해당 스테이지만 표시하고 1번 키(인덱스 0)로 시작.
        /// </summary>
        public void AdvanceToNextStage()
        {
            int total = GetStageCount();
            if (total == 0)
                return;

            _currentStageIndex++;
            // Running past the last stage ends the game as cleared; e.g. with 3 stages, advancing
            // from index 2 makes it 3 and calls EndGame(true).
            if (_currentStageIndex >= total)
            {
                EndGame(true);
                return;
            }

            SetStageActive(_currentStageIndex);
        }

        private void Update()
        {
            // While the clear view is up only Space is read, and the early return keeps that same
            // press from counting as a key input and stops the timer.
            if (_showingStageClear)
            {
                if (Input.GetKeyDown(KeyCode.Space))
                    OnStageClearNextButton();
                return;
            }
            if (!_isPlaying || _waitingForWrongInputEffectToComplete || _isPausedByManual) return;

            int total = GetStageCount();
            if (total == 0 || _currentStageIndex < 0 || _currentStageIndex >= total)
                return;

            GyeonwooStageGroup stageGroupComp;
            Transform stageTr = null;

            if (stageGroupSlots != null && stageGroupSlots.Count > 0 && _currentStageGroup != null)
            {
                stageGroupComp = _currentStageGroup;
                stageTr = _currentStageGroup.transform;
            }
            else if (stageContainer != null)
            {
                // Fallback mode: the stage is the container child at the current index, which may
                // lack a GyeonwooStageGroup.
                stageTr = _currentStageIndex < stageContainer.childCount ? stageContainer.GetChild(_currentStageIndex) : null;
                if (stageTr == null) return;
                stageGroupComp = stageTr.GetComponent<GyeonwooStageGroup>();
            }
            else
            {
                return;
            }

            if (stageTr == null) return;
            // A stage without a component still needs at least KeysPerStage children to continue,
            // and then only its timer runs because keys are applied only to a component.
            if (stageGroupComp == null && stageTr.childCount < KeysPerStage) return;

            // 제한 시간 감소 (timeLimit > 0일 때만)
            if (_stageTimeLimit > 0)
            {
                // The timer runs only while playing and not paused, waiting or showing the clear
                // view, since those cases return earlier.
                _remainingTime -= Time.deltaTime;
                UpdateRemainingTimeUI();
                if (_remainingTime <= 0)
                {
                    EndGame(false);
                    return;
                }
            }

            KeyInputType? input = null;
            bool leftDown = Input.GetKeyDown(KeyCode.LeftArrow);
            bool rightDown = Input.GetKeyDown(KeyCode.RightArrow);
            bool upDown = Input.GetKeyDown(KeyCode.UpArrow);
            bool downDown = Input.GetKeyDown(KeyCode.DownArrow);
            bool spaceDown = Input.GetKeyDown(KeyCode.Space);

            // 조이스틱: Left/Right(-1~1, 임계치 0.5), Up/Down(-1~1, 임계치 0.5). 축+방향 전환 시 1프레임만 true
            if (joystick != null)
            {
                float h = joystick.GetHorizontalAxis();
                float v = joystick.GetVerticalAxis();
                // Axis values below 0.5 in magnitude count as centered; e.g. h = 0.3 gives 0 and h
                // = -0.7 gives -1.
                float currHSign = Mathf.Abs(h) >= 0.5f ? Mathf.Sign(h) : 0f;
                float currVSign = Mathf.Abs(v) >= 0.5f ? Mathf.Sign(v) : 0f;

                // A press fires only when the sign changes into a direction: 0 to 1, or -1 to 1,
                // triggers Right once, and holding at 1 triggers nothing more; joystick presses
                // are merged into the keyboard flags.
                if (currHSign < 0 && _prevJoyHorizontal >= 0)
                    leftDown = true;
                else if (currHSign > 0 && _prevJoyHorizontal <= 0)
                    rightDown = true;
                if (currVSign > 0 && _prevJoyVertical <= 0)
                    upDown = true;
                else if (currVSign < 0 && _prevJoyVertical >= 0)
                    downDown = true;

                _prevJoyHorizontal = currHSign;
                _prevJoyVertical = currVSign;
            }

            // When several presses arrive in one frame only one is used, in the order left, right,
            // up, down, space.
            if (leftDown) input = KeyInputType.Left;
            else if (rightDown) input = KeyInputType.Right;
            else if (upDown) input = KeyInputType.Up;
            else if (downDown) input = KeyInputType.Down;
            else if (spaceDown) input = KeyInputType.Space;

            if (input.HasValue && stageGroupComp != null)
            {
                OnKeyInput(input.Value, stageGroupComp);
            }
        }

        /// <summary>
        /// Shared by keyboard and joystick input from Update and by on-screen buttons through
        /// TryKeyInput.
        /// </summary>
        private void OnKeyInput(KeyInputType keyType, GyeonwooStageGroup stageGroupComp)
        {
            int keyTypeIndex = (int)keyType;
            if (stageGroupComp.IsMatch(keyType))
            {
                characterController.wrongObject.SetActive(false);
                PlayKeySound(keyTypeIndex);
                // The key position is read before OnMatched, which may move the group's current
                // key on, so the character moves onto the key just matched.
                Vector2 currentKeyPos = GetCurrentKeyItemPosition(stageGroupComp);
                // A false result means the group has no further key; the run then ends on the last
                // stage or shows the clear view otherwise.
                bool moveToNext = stageGroupComp.OnMatched();
                characterController?.MoveToKeyItem(currentKeyPos);
                if (!moveToNext)
                {
                    int total = GetStageCount();
                    // With 3 stages index 2 is the last, so completing it ends the game as cleared
                    // without showing the clear view.
                    if (total > 0 && _currentStageIndex >= total - 1)
                    {
                        EndGame(true);
                    }
                    else
                    {
                        ShowStageClearView();
                    }
                }
            }
            else
            {
                PlayWrongKeySound();
                // Read before OnWrongKeyInput so the character is sent to the key that was missed.
                Vector2 wrongKeyPos = GetCurrentKeyItemPosition(stageGroupComp);
                _lives--;
                UpdateLifeIcons();
                // The game ends before the wrong-input effect starts, so the final mistake shows
                // no effect.
                if (_lives <= 0)
                {
                    EndGame(false);
                    return;
                }
                stageGroupComp.OnWrongKeyInput();
                characterController.wrongObject.SetActive(true);
                // OnWrongKeyInput can leave the stage complete; completion is then handled after
                // twice the effect duration, with input blocked until then.
                if (stageGroupComp.IsStageComplete)
                {
                    characterController?.MoveToKeyItemAfterDelay(wrongKeyPos, wrongInputEffectDuration);
                    StartCoroutine(StageCompleteAfterWrongInputEffect(wrongInputEffectDuration * 2f));
                }
                else
                {
                    characterController?.MoveToKeyItemAfterDelay(wrongKeyPos, wrongInputEffectDuration);
                }
            }
        }

        private void PlayKeySound(int keyTypeIndex)
        {
            // Skips indices outside the clip array; a null array returns through the next check.
            if (keyTypeIndex < 0 || (keySoundClips != null && keyTypeIndex >= keySoundClips.Length))
                return;
            if (keySoundClips == null || keySoundClips[keyTypeIndex] == null)
                return;
            if (audioSource == null)
                return;
            audioSource.PlayOneShot(keySoundClips[keyTypeIndex]);
        }

        private void PlayWrongKeySound()
        {
            if (wrongKeySoundClip == null || audioSource == null)
                return;
            audioSource.PlayOneShot(wrongKeySoundClip);
        }

        /// <summary>
        /// 잘못된 키 입력 연출 이후 스테이지 완료 시 처리.
        /// 마지막 스테이지면 EndGame(true), 아니면 클리어 연출.
        /// </summary>
        private IEnumerator StageCompleteAfterWrongInputEffect(float delaySeconds)
        {
            _waitingForWrongInputEffectToComplete = true;
            if (delaySeconds > 0f)
                yield return new WaitForSeconds(delaySeconds);

            _waitingForWrongInputEffectToComplete = false;
            int total = GetStageCount();
            // Same end-or-clear choice as a stage completed by a correct key in OnKeyInput.
            if (total > 0 && _currentStageIndex >= total - 1)
            {
                EndGame(true);
            }
            else
            {
                ShowStageClearView();
            }
        }

        private void ShowStageClearView()
        {
            // Without a clear view the game moves straight to the next stage, with no confirmation
            // step.
            if (stageClearView == null)
            {
                AdvanceToNextStage();
                return;
            }
            _currentStageGroup?.StopBgm();
            _showingStageClear = true;
            // Shows only the child matching the stage index; if there are fewer children, none
            // inside the view is shown.
            SetStageClearChildActive(_currentStageIndex);
            stageClearView.SetActive(true);
        }

        private void HideStageClearView()
        {
            if (stageClearView != null)
            {
                SetStageClearChildActive(-1);
                stageClearView.SetActive(false);
            }
            // The flag is cleared even without a view so Update resumes normal input.
            _showingStageClear = false;
        }

        /// <summary>
        /// stageClearView 하위 자식 중 activeIndex만 활성화. -1이면 모두 비활성화.
        /// </summary>
        private void SetStageClearChildActive(int activeIndex)
        {
            if (stageClearView == null)
                return;
            Transform parent = stageClearView.transform;
            for (int i = 0; i < parent.childCount; i++)
            {
                bool active = i == activeIndex;
                parent.GetChild(i).gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// stageClearView 버튼용: 클리어 화면을 닫고 다음 스테이지로 진행.
        /// </summary>
        public void OnStageClearNextButton()
        {
            // Ignores clicks when no clear view is showing, e.g. a repeated click after the stage
            // already advanced.
            if (!_showingStageClear) return;

            HideStageClearView();
            AdvanceToNextStage();
        }

        public void EndGame(bool cleared)
        {
            // Later calls do nothing, so OnGameEnd fires once and the first result set is kept.
            if (!_isPlaying) return;

            HideStageClearView();
            _currentStageGroup?.StopBgm();
            StopAudioSource();
            isCleared = cleared;
            _isPlaying = false;
            OnGameEnd?.Invoke();
        }

        /// <summary>GamePlay 소유 및 현재 스테이지 AudioSource 정지. 페이드 전 오디오 방지용.</summary>
        public void StopAudioSource()
        {
            if (audioSource != null)
                audioSource.Stop();
            _currentStageGroup?.StopBgm();
        }

        /// <summary>
        /// True only when the last stage was completed; read after OnGameEnd.
        /// </summary>
        public bool GetIsCleared() => isCleared;

        private void UpdateLifeIcons()
        {
            characterController?.UpdateLifeIcons(_lives);
        }

        private void UpdateTestCurrentStageText()
        {
            if (testCurrentStageText == null)
                return;
            // A speed of zero or less is shown as 1.
            float rate = _currentStageGroup != null && _currentStageGroup.playbackSpeed > 0 ? _currentStageGroup.playbackSpeed : 1f;
            // Stage index 0 with candidate 1 reads as stage 1-2.
            testCurrentStageText.text = $"스테이지 {_currentStageIndex + 1}-{_currentNoteIndexInStage + 1} \n {rate}배속";
        }

        /// <summary>
        /// 현재 스테이지 그룹의 BGM 파일 이름만 표시.
        /// </summary>
        private void UpdateCurrentStageAudioFileText(GyeonwooStageGroup group)
        {
            if (currentStageAudioFileText == null)
                return;
            // A non-empty bgmName is shown as is; otherwise the path, or the clip name when there
            // is no path, is reduced to its file name.
            string bgmName = group != null ? group.bgmName : "";
            if (!string.IsNullOrEmpty(bgmName))
            {
                currentStageAudioFileText.text = "BGM: " + bgmName;
                return;
            }
            string path = group != null ? group.bgmPath : "";
            if (string.IsNullOrEmpty(path) && group != null && group.bgmClip != null)
                path = group.bgmClip.name;
            currentStageAudioFileText.text = string.IsNullOrEmpty(path) ? "" : "BGM: " + GetFileName(path);
        }

        private static string GetFileName(string path)
        {
            if (string.IsNullOrEmpty(path))
                return "";
            // Backslashes become slashes so both separators work; e.g. "a\b/c.ogg" gives "c.ogg",
            // and a path ending in a slash is returned whole.
            string normalized = path.Replace('\\', '/');
            int lastSlash = normalized.LastIndexOf('/');
            if (lastSlash < 0 || lastSlash >= normalized.Length - 1)
                return normalized;
            return normalized.Substring(lastSlash + 1);
        }

        /// <summary>
        /// 제한 시간 슬라이더·텍스트 갱신. timeLimit > 0일 때만 슬라이더 표시.
        /// </summary>
        private void UpdateRemainingTimeUI()
        {
            if (remainingTimeSlider != null && _stageTimeLimit > 0)
            {
                remainingTimeSlider.minValue = 0f;
                remainingTimeSlider.maxValue = _stageTimeLimit;
                remainingTimeSlider.value = Mathf.Clamp(_remainingTime, 0f, _stageTimeLimit);
            }
            if (remainingTimeText != null)
            {
                // Rounds up so the text reaches 0 only when time is out; e.g. 80.3 s left gives
                // 81, shown as 1분 21초.
                int totalSeconds = Mathf.Max(0, Mathf.CeilToInt(_remainingTime));
                int minutes = totalSeconds / 60;
                int seconds = totalSeconds % 60;
                remainingTimeText.text = _stageTimeLimit > 0 ? $"남은시간 {minutes}분 {seconds}초" : "";
            }
        }

        private Vector2 GetCurrentKeyItemPosition(GyeonwooStageGroup group)
        {
            // Falls back to the character's own position, so a missing key leaves the character
            // where it is.
            Vector2 fallback = characterController != null ? characterController.Position : Vector2.zero;
            if (group == null)
                return fallback;
            GyeonwooKeyItem current = group.GetCurrentKeyItem();
            if (current != null)
                return GetKeyItemPosition(current);
            return fallback;
        }

        /// <summary>
        /// GyeonwooKeyItem의 월드 위치 (RectTransform 또는 Transform).
        /// </summary>
        private static Vector2 GetKeyItemPosition(GyeonwooKeyItem item)
        {
            if (item == null)
                return Vector2.zero;
            Transform tr = item.transform;
            RectTransform rt = tr as RectTransform;
            // Both branches return the world position; the cast only distinguishes UI items from
            // others.
            if (rt != null)
                return rt.position;
            return tr.position;
        }

        /// <summary>
        /// GyeonwooKeyItem의 너비 (로컬 * 스케일). 캐릭터 위치 오프셋용.
        /// </summary>
        private static float GetKeyItemWidth(GyeonwooKeyItem item)
        {
            if (item == null)
                return 0f;
            RectTransform rt = item.transform as RectTransform;
            if (rt == null)
                return 0f;
            // World width is rect width times the x lossy scale; a non-UI item returns 0, so the
            // character is placed exactly on the first key.
            return rt.rect.width * rt.lossyScale.x;
        }

        /// <summary>
        /// 재시작 버튼: 클리어/게임오버 패널 공통. GameManager에 Play 상태 요청만 수행.
        /// </summary>
        public void OnRestartButton()
        {
            GameManager.Instance.SetState(GameManager.GameState.Play);
        }

        // --- 조이스틱 버튼 OnClick용 (버튼에 좌/우/상/하/스페이스 UI 연결) ---
        public void OnLeftButtonClick()
        {
            TryKeyInput(KeyInputType.Left);
        }

        public void OnRightButtonClick()
        {
            TryKeyInput(KeyInputType.Right);
        }

        public void OnUpButtonClick()
        {
            TryKeyInput(KeyInputType.Up);
        }

        public void OnDownButtonClick()
        {
            TryKeyInput(KeyInputType.Down);
        }

        public void OnSpaceButtonClick()
        {
            TryKeyInput(KeyInputType.Space);
        }

        /// <summary>
        /// Mirrors Update's guards for the on-screen buttons but does not tick the timer, which
        /// runs only in Update.
        /// </summary>
        private void TryKeyInput(KeyInputType keyType)
        {
            if (!_isPlaying || _showingStageClear || _waitingForWrongInputEffectToComplete || _isPausedByManual)
                return;

            int total = GetStageCount();
            if (total == 0 || _currentStageIndex < 0 || _currentStageIndex >= total)
                return;

            GyeonwooStageGroup group = GetCurrentStageGroup();
            if (group != null)
                OnKeyInput(keyType, group);
        }

        /// <summary>
        /// Same two-mode lookup as Update: the instantiated group in slot mode, otherwise the
        /// container child at the current stage index.
        /// </summary>
        private GyeonwooStageGroup GetCurrentStageGroup()
        {
            if (stageGroupSlots != null && stageGroupSlots.Count > 0 && _currentStageGroup != null)
                return _currentStageGroup;
            if (stageContainer != null && _currentStageIndex >= 0 && _currentStageIndex < stageContainer.childCount)
            {
                Transform t = stageContainer.GetChild(_currentStageIndex);
                return t != null ? t.GetComponent<GyeonwooStageGroup>() : null;
            }
            return null;
        }

        /// <summary>
        /// Manual 버튼: 메뉴얼 UI 팝업 표시.
        /// 연우식녀 플레이 중 메뉴얼 오픈 시: 무조건 일시정지(BGM 일시정지 + 스테이지 진행 멈춤).
        /// </summary>
        public void OnShowManual()
        {
            // Pauses only during live play; the manual still opens after the game ends or on the
            // clear view, but without setting the pause flag.
            if (_isPlaying && !_showingStageClear)
            {
                _isPausedByManual = true;
                _currentStageGroup?.PauseBgm();
            }
            GameManager.Instance.OnManualButton();
        }

        /// <summary>
        /// 메뉴얼 UI가 닫힐 때 호출. 일시정지했다면 BGM 재개 및 스테이지 진행 재개.
        /// </summary>
        public void OnManualClosed()
        {
            // Unpauses the BGM and clears the flag whether or not opening the manual paused them.
            _currentStageGroup?.UnPauseBgm();
            _isPausedByManual = false;
        }
    }
}
