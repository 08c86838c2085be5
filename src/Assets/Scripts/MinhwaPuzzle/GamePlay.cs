/*
 * Runs one timed round of the picture puzzle. It loads the chosen stage's board prefab from
 * Resources and spawns shuffled pieces in a grid or in random spots left and right of the board.
 * It counts down a time limit set by difficulty and moves GameManager to its Result state when the
 * board reports completion or time runs out. ApplyStageSelection or SetStage supplies the stage
 * and difficulty first. StartGame then swaps the board, resets the timer and UI, and destroys the
 * old pieces before LoadStageAndSetup spawns new ones a frame later. Update advances the clock
 * only while a round is started, not cleared and not manually paused.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MinhwaPuzzle
{
    /// <summary>
    /// MinhwaPuzzle 플레이 전용.
    /// 참고 레이아웃: 왼쪽 원본 이미지 / 오른쪽 퍼즐판.
    /// 조각은 PiecePool 전체 범위에서 자유롭게 드래그할 수 있으며, 좌상(LeftTopAnchor)~우하(RightBottomAnchor) 사이에서만 놓을 수 있음.
    /// </summary>
    public class GamePlay : MonoBehaviour
    {
        [Header("캔버스 레이아웃 - 왼쪽: 원본 / 오른쪽: 퍼즐판")]
        public Image referenceImage;   // 왼쪽
        /// <summary>
        /// Awake subscribes to the board assigned here, but StartGame may replace it with a freshly
        /// instantiated stage prefab, moving the completion handler to the new instance.
        /// </summary>
        public PuzzleBoard puzzleBoard; // 오른쪽

        [Tooltip("조각 풀에 배치할 때 그리드 열 개수 (나머지는 아래로 배치)")]
        public int piecePoolColumns = 8;

        [Header("조각 생성")]
        [Tooltip("조각 프리팹 (PuzzlePiece + Image)")]
        public PuzzlePiece piecePrefab;

        [Tooltip("조각이 담기는 컨테이너. 화면 전체 영역(최상위)으로 두고, 그 하위에 PuzzleBoard를 두면 조각을 전체 영역에서 자유롭게 드래그 가능")]
        public RectTransform piecePoolRoot;

        [Tooltip("드래그 제한 영역: piecePoolRoot 하위 LeftTopAnchor (좌상단)")]
        public RectTransform dragAreaLeftTopAnchor;
        [Tooltip("드래그 제한 영역: piecePoolRoot 하위 RightBottomAnchor (우하단)")]
        public RectTransform dragAreaRightBottomAnchor;

        [Tooltip("Grid = 격자 배치, RandomInArea = anchorAreaLeftTop·anchorAreaRightBottom의 anchoredPosition으로 직사각형을 만들어 그 안에서 랜덤 배치")]
        public PlacementMode piecePlacementMode;

        [Tooltip("RandomInArea 직사각형 한 모서리(보통 좌상). piecePoolRoot와 동일 부모면 같은 좌표계의 anchoredPosition을 씁니다.")]
        public RectTransform anchorAreaLeftTop;
        [Tooltip("RandomInArea 직사각형 반대 모서리(보통 우하).")]
        public RectTransform anchorAreaRightBottom;
        /// <summary>
        /// When puzzleBoardRoot has a RectTransform, this anchor's x is rewritten on every
        /// right-side placement. Only its y is read back.
        /// </summary>
        [Tooltip("RandomInArea 우측 풀 — 좌상(퍼즐보드 오른쪽 경계로 x 자동 보정).")]
        public RectTransform anchorAreaLeftTop2;
        [Tooltip("RandomInArea 우측 풀 — 우하.")]
        public RectTransform anchorAreaRightBottom2;

        [Tooltip("Resources 기준 스테이지 폴더 접두사. 최종 경로: {stagePathPrefix}{currentStage}")]
        public string stagePathPrefix = "MinhwaPuzzle/Stages/Stage";

        [Header("스테이지")]
        [Tooltip("Resources 내 경로: MinhwaPuzzle/Stages/Stage1 등")]
        public int currentStage;

        [Header("남은 시간")]
        [Tooltip("제한 시간(초). 게임 시작 시 선택 스테이지 난이도에 따라 자동 설정됩니다.")]
        private float timeLimitSeconds;
        public Slider remainingTimeSlider;
        public TextMeshProUGUI remainingTimeText;

        [Tooltip("테스트용: 시간 추가 버튼으로 더해지는 초. 추후 버튼 비활성화 예정")]
        public float addedTimeSeconds = 60f;

        /// <summary>
        /// Every spawned piece is kept here so ClearPieces can destroy the previous round's pieces
        /// when a new round starts.
        /// </summary>
        private List<PuzzlePiece> _pieces = new List<PuzzlePiece>();
        private float _elapsedTime;
        /// <summary>
        /// A clear sets _isGameCleared, and a timeout clears _gameStarted. Either one stops Update
        /// and the add-time button, while _isManualPaused only freezes the clock.
        /// </summary>
        private bool _isGameCleared;
        private bool _gameStarted;
        private bool _isManualPaused;
        private Canvas _rootCanvas;
        private string _selectedDisplayName = string.Empty;
        /// <summary>
        /// Stored as given (floored at 0); it is clamped to 1..5 only when the time limit is looked
        /// up.
        /// </summary>
        private int _selectedDifficultyStars;

        public float elapsedTime => _elapsedTime;
        public bool isGameCleared => _isGameCleared;

        private void Awake()
        {
            _rootCanvas = GetComponentInParent<Canvas>();
            if (puzzleBoard != null)
            {
                // Ties completion of the inspector-assigned board to OnPuzzleComplete; StartGame
                // may later move this subscription to a new board.
                puzzleBoard.OnAllPiecesPlaced += OnPuzzleComplete;
            }
        }

        private void OnDestroy()
        {
            if (puzzleBoard != null)
            {
                // Detaches from the board so it cannot call back into this destroyed component.
                puzzleBoard.OnAllPiecesPlaced -= OnPuzzleComplete;
            }
        }

        public Transform puzzleBoardRoot;            // PuzzleBoard를 붙일 부모 (하이어라키)

        /// <summary>선택된 스테이지에 맞는 PuzzleBoard 프리팹을 Resources에서 로드해 PuzzleBoardRoot 하위에 배치. 기존 퍼즐판은 제거하고, PuzzleBoardRoot 크기를 퍼즐판에 맞춤.</summary>
        private void ReplacePuzzleBoardForCurrentStage()
        {
            // Without a root the stage board is not swapped, and the previously assigned board
            // stays in use.
            if (puzzleBoardRoot == null)
            {
                return;
            }

            string prefabPath = $"{stagePathPrefix}{currentStage}" + "/PuzzleBoard";
            PuzzleBoard prefab = Resources.Load<PuzzleBoard>(prefabPath);
            if (prefab == null)
            {
                Debug.LogWarning($"[MinhwaPuzzle] PuzzleBoard prefab not found: {prefabPath}");
                return;
            }

            if (puzzleBoard != null)
            {
                // The old board is detached before it is destroyed so a late completion event from
                // it cannot end the new round.
                puzzleBoard.OnAllPiecesPlaced -= OnPuzzleComplete;
            }

            // Removes only children carrying a PuzzleBoard, leaving other children of the root in
            // place. Destroy is deferred, so the old board still exists until the frame ends.
            for (int i = puzzleBoardRoot.childCount - 1; i >= 0; i--)
            {
                Transform child = puzzleBoardRoot.GetChild(i);
                if (child != null && child.GetComponent<PuzzleBoard>() != null)
                {
                    Destroy(child.gameObject);
                }
            }

            puzzleBoard = Instantiate(prefab, puzzleBoardRoot);
            // Forces unit scale so the board's rect sizes read below match its drawn size.
            puzzleBoard.transform.localScale = Vector3.one;
            puzzleBoard.OnAllPiecesPlaced += OnPuzzleComplete;

            RectTransform rootRT = puzzleBoardRoot.GetComponent<RectTransform>();
            RectTransform puzzleRT = puzzleBoard != null ? puzzleBoard.GetComponent<RectTransform>() : null;
            if (rootRT != null && puzzleRT != null)
            {
                // The root is padded by 40 on each axis; a 600x400 board gives a 640x440 root. The
                // random placement areas read this root width.
                rootRT.sizeDelta = new Vector2(puzzleRT.rect.width + 40f, puzzleRT.rect.height + 40f);
            }
        }

        private static float GetTimeLimitSecondsForDifficulty(int difficultyStars)
        {
            // Out-of-range input is clamped first, so 0 stars gives 180 seconds and 7 stars gives
            // 300. The default case is only a fallback.
            int clamped = Mathf.Clamp(difficultyStars, 1, 5);
            switch (clamped)
            {
                case 1:
                case 2:
                    return 180f; // 3분
                case 3:
                    return 240f; // 4분
                case 4:
                    return 270f; // 4분 30초
                case 5:
                    return 300f; // 5분
                default:
                    return 180f;
            }
        }

        /// <summary>시작 버튼 등에서 호출. 현재 stage 기준으로 퍼즐판, 참고 이미지, 조각 생성.</summary>
        public void StartGame()
        {
            Debug.Log($"StartGame: {currentStage}");
            ReplacePuzzleBoardForCurrentStage();
            // If ApplyStageSelection was never called, the stars are 0, which clamps to 1 and
            // gives 180 seconds.
            timeLimitSeconds = GetTimeLimitSecondsForDifficulty(_selectedDifficultyStars);

            _gameStarted = true;
            _elapsedTime = 0f;
            _isGameCleared = false;
            _isManualPaused = false;

            // The board is reset and the old pieces destroyed before new ones are spawned, so
            // stale pieces never count against the new board.
            puzzleBoard?.ResetBoard();
            ClearPieces();

            // Shows the full limit at once, for example "남은 시간 04:00" for 240 seconds, before
            // Update's first tick.
            UpdateRemainingTimeUI(timeLimitSeconds);

            if (remainingTimeSlider != null)
            {
                // 남은 시간 슬라이더: minValue는 영(0), maxValue는 시간 제한(초)
                remainingTimeSlider.minValue = 0f;
                remainingTimeSlider.maxValue = timeLimitSeconds;
                remainingTimeSlider.value = timeLimitSeconds;
            }

            // Spawning runs as a coroutine so it can wait a frame after positioning the board.
            StartCoroutine(LoadStageAndSetup());
        }

        private static Vector2 GetReferenceFrameSizeForSprite(Sprite sprite, float maxSide)
        {
            float w = sprite.rect.width;
            float h = sprite.rect.height;
            if (w <= 0f || h <= 0f)
                return Vector2.zero;
            if (w >= h)
                return new Vector2(maxSide, maxSide * (h / w));
            return new Vector2(maxSide * (w / h), maxSide);
        }

        /// <summary>스테이지 준비 후 조각 생성 및 배치. 격자(Grid) 또는 퍼즐보드 영역 밖 좌·우 영역 안 랜덤(RandomInArea).</summary>
        private IEnumerator LoadStageAndSetup()
        {
            // The stage path is only logged here; the board was already loaded from the same path
            // in ReplacePuzzleBoardForCurrentStage.
            string stagePath = $"{stagePathPrefix}{currentStage}";
            Debug.Log("stagePath: " + stagePath);

            if (piecePrefab == null || puzzleBoard == null || piecePoolRoot == null)
            {
                Debug.LogWarning("[MinhwaPuzzle] piecePrefab, puzzleBoard, piecePoolRoot 중 하나가 비어 있습니다.");
                yield break;
            }

            // Centers and unrotates the board, then waits one frame before SlotSize and slot rects
            // are read.
            puzzleBoard.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            puzzleBoard.transform.localRotation = Quaternion.identity;
            yield return null;

            // Deactivating the template makes each Instantiate produce an inactive copy, which is
            // activated just before its Setup call.
            piecePrefab.gameObject.SetActive(false);

            var order = new List<int>();
            int total = puzzleBoard.TotalPieces;
            for (int s = 0; s < total; s++)
                order.Add(s);
            // Fisher–Yates shuffle of the slot indices, so pieces spawn in random order. The int
            // Random.Range excludes its upper bound, so j runs from 0 to i.
            for (int i = order.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                int tmp = order[i];
                order[i] = order[j];
                order[j] = tmp;
            }

            // PuzzlePiece 프리팹 자체의 예약 크기 (이미지 크기가 아닌 sizeDelta)
            RectTransform pieceRT = piecePrefab.GetComponent<RectTransform>();
            // Every piece is sized to one board slot. cellW and cellH are read back from the rect
            // and reused for every spawned piece.
            pieceRT.sizeDelta = puzzleBoard.SlotSize;
            float cellW = pieceRT.rect.width;
            float cellH = pieceRT.rect.height;

            int col = 0, row = 0;

            foreach (int slot in order)
            {
                RectTransform slotRT = puzzleBoard.GetSlotRect(slot);
                PuzzlePiece piece = Instantiate(piecePrefab, piecePoolRoot);
                piece.gameObject.SetActive(true);
                // Each piece learns its target slot and rect, the board, the canvas, the pool it
                // lives in and the drag-limit anchors.
                piece.Setup(slot, slotRT, puzzleBoard, _rootCanvas, piecePoolRoot, dragAreaLeftTopAnchor, dragAreaRightBottomAnchor);

                RectTransform prt = piece.GetComponent<RectTransform>();
                if (prt != null)
                {
                    // With a top-left anchor and centered pivot, anchoredPosition runs from the
                    // pool's top-left corner to the piece's center, so negative y moves downward.
                    prt.anchorMin = new Vector2(0f, 1f);
                    prt.anchorMax = new Vector2(0f, 1f);
                    prt.pivot = new Vector2(0.5f, 0.5f);
                    // 셀 크기는 프리팹에 설정한 값을 그대로 사용
                    prt.sizeDelta = new Vector2(cellW, cellH);

                    if (piecePlacementMode == PlacementMode.RandomInArea)
                    {
                        ApplyPiecePositionRandomInAreaEither(prt, cellW, cellH);
                    }
                    else
                    {
                        // With a 100-wide cell, the step is 104. Column 0 and row 0 land at
                        // (52+450, -52-170) = (502, -222), and column 1 at x = 606.
                        const float spacing = 4f;
                        const float paddingX = 450f;
                        const float paddingY = -170f;
                        ApplyPiecePositionGrid(prt, col, row, cellW, cellH, spacing, paddingX, paddingY);
                    }
                }

                _pieces.Add(piece);

                // The column counter advances for every piece in both modes, but only Grid
                // placement uses col and row.
                col++;
                if (col >= piecePoolColumns)
                {
                    col = 0;
                    row++;
                }
            }

            yield return null;
        }

        /// <summary>Grid: 격자 순서대로 영역 앞부분에 배치.</summary>
        private void ApplyPiecePositionGrid(RectTransform rt, int col, int row, float cellW, float cellH, float spacing, float paddingX, float paddingY)
        {
            // Each cell is one slot plus spacing. The piece is placed at the cell's center, offset
            // by the paddings, with rows growing downward.
            float stepX = cellW + spacing;
            float stepY = cellH + spacing;
            float x = col * stepX + stepX * 0.5f + paddingX;
            float y = -row * stepY - stepY * 0.5f + paddingY;
            rt.anchoredPosition = new Vector2(x, y);
        }

        /// <summary>
        /// RandomInArea: anchorAreaLeftTop/RightBottom, anchorAreaLeftTop2/RightBottom2로 좌·우 두 직사각형을 만들고,
        /// 각 조각을 두 영역 중 하나에 무작위(50:50)로 둔 뒤, 그 사각형 안에서 좌·우 모서리에 걸치지 않는 랜덤 slot.
        /// 앵커 둘만 할당된 영역은 그쪽만 사용.
        /// </summary>
        private void ApplyPiecePositionRandomInAreaEither(RectTransform rt, float cellW, float cellH)
        {
            // An area counts only when both of its corner anchors are assigned.
            bool hasLeftArea = anchorAreaLeftTop != null && anchorAreaRightBottom != null;
            bool hasRightArea = anchorAreaLeftTop2 != null && anchorAreaRightBottom2 != null;

            if (!hasLeftArea && !hasRightArea)
            {
                Debug.LogWarning("[MinhwaPuzzle] RandomInArea: 좌·우 앵커가 모두 비어 있습니다.");
                return;
            }

            if (hasLeftArea && hasRightArea)
            {
                // With both areas available each piece independently picks left or right with
                // equal odds.
                if (Random.Range(0, 2) == 0)
                {
                    ApplyPiecePositionRandomInArea(rt, cellW, cellH);
                }
                else
                {
                    ApplyPiecePositionRandomInAreaRight(rt, cellW, cellH);
                }
                return;
            }

            if (hasLeftArea)
            {
                ApplyPiecePositionRandomInArea(rt, cellW, cellH);
            }
            else
            {
                ApplyPiecePositionRandomInAreaRight(rt, cellW, cellH);
            }
        }

        /// <summary>지정한 anchoredPosition 직사각형(minX,maxX,minY,maxY) 안에 놓이도록 랜덤 slot.</summary>
        private static void PlacePieceRandomInAnchoredRect(
            RectTransform rt,
            float cellW,
            float cellH,
            float minX,
            float maxX,
            float minY,
            float maxY)
        {
            float halfW = cellW * 0.5f;
            float halfH = cellH * 0.5f;
            // The ranges exclude one cell so the whole piece fits. For x from 0 to 300 with a 100
            // cell, rangeX is 200, so x falls in [50, 250]. If the rect is narrower than a cell,
            // the piece is centered instead.
            float rangeX = (maxX - minX) - cellW;
            float rangeY = (maxY - minY) - cellH;
            float x = rangeX <= 0f ? (minX + maxX) * 0.5f : minX + halfW + Random.Range(0f, rangeX);
            float y = rangeY <= 0f ? (minY + maxY) * 0.5f : minY + halfH + Random.Range(0f, rangeY);
            rt.anchoredPosition = new Vector2(x, y);
        }

        /// <summary>좌측 풀: anchorAreaLeftTop / anchorAreaRightBottom. x는 퍼즐보드 왼쪽 경계(−폭/2)보다 왼쪽이 되도록 max를 자동 보정.</summary>
        private void ApplyPiecePositionRandomInArea(RectTransform rt, float cellW, float cellH)
        {
            if (anchorAreaLeftTop == null || anchorAreaRightBottom == null)
            {
                Debug.LogWarning("[MinhwaPuzzle] RandomInArea: anchorAreaLeftTop, anchorAreaRightBottom을 할당하세요.");
                return;
            }

            RectTransform boardRT = puzzleBoardRoot != null ? puzzleBoardRoot.GetComponent<RectTransform>() : null;
            // With a 640-wide root, the right edge is 900 − 320 = 580. That value is also written
            // into anchorAreaRightBottom, so it persists. Without a root, the anchor's own x is
            // used.
            float xBoundary = boardRT != null ? 900-boardRT.rect.width*0.5f : anchorAreaRightBottom.anchoredPosition.x;
            if (boardRT != null)
                anchorAreaRightBottom.anchoredPosition = new Vector2(900-boardRT.rect.width *0.5f, anchorAreaRightBottom.anchoredPosition.y);
            Vector2 aLT = anchorAreaLeftTop.anchoredPosition;
            Vector2 aRB = anchorAreaRightBottom.anchoredPosition;
            // minX is not reordered. If the left-top anchor lies right of the boundary, rangeX is
            // negative and pieces are centered. The y values are sorted, so the anchors' vertical
            // order does not matter.
            float minX = aLT.x;
            float maxX = xBoundary;
            float minY = Mathf.Min(aLT.y, aRB.y);
            float maxY = Mathf.Max(aLT.y, aRB.y);

            PlacePieceRandomInAnchoredRect(rt, cellW, cellH, minX, maxX, minY, maxY);
        }

        /// <summary>우측 풀: anchorAreaLeftTop2 / anchorAreaRightBottom2. x는 퍼즐보드 오른쪽 모서리(+폭/2)보다 오른쪽이 되도록 min을 자동 보정.</summary>
        private void ApplyPiecePositionRandomInAreaRight(RectTransform rt, float cellW, float cellH)
        {
            if (anchorAreaLeftTop2 == null || anchorAreaRightBottom2 == null)
            {
                Debug.LogWarning("[MinhwaPuzzle] RandomInAreaRight: anchorAreaLeftTop2, anchorAreaRightBottom2를 할당하세요.");
                return;
            }

            RectTransform boardRT = puzzleBoardRoot != null ? puzzleBoardRoot.GetComponent<RectTransform>() : null;
            // With a 640-wide root, minX is 900 + 320 + 40 = 1260. The anchor's x is set
            // separately to 586 + 608 = 1194, but minX uses xBoundary, not that x.
            float xBoundary = boardRT != null ? 900 + boardRT.rect.width * 0.5f+40 : anchorAreaLeftTop2.anchoredPosition.x;
            if (boardRT != null)
                anchorAreaLeftTop2.anchoredPosition = new Vector2(586 + boardRT.rect.width*.95f, anchorAreaLeftTop2.anchoredPosition.y);
            Vector2 aLT = anchorAreaLeftTop2.anchoredPosition;
            Vector2 aRB = anchorAreaRightBottom2.anchoredPosition;
            float minX = xBoundary;
            // The right edge comes from anchorAreaRightBottom2, and y is sorted from both anchors
            // as on the left side.
            float maxX = aRB.x;
            float minY = Mathf.Min(aLT.y, aRB.y);
            float maxY = Mathf.Max(aLT.y, aRB.y);

            PlacePieceRandomInAnchoredRect(rt, cellW, cellH, minX, maxX, minY, maxY);
        }

        private void Update()
        {
            if (!_gameStarted || _isGameCleared)
                return;

            if (_isManualPaused)
                return;

            _elapsedTime += Time.deltaTime;
            // Remaining time is clamped at zero, so a 180-second limit with 181.2 elapsed shows 0
            // and the slider bottoms out.
            float remainingSeconds = Mathf.Max(0f, timeLimitSeconds - _elapsedTime);
            UpdateRemainingTimeUI(remainingSeconds);
            if (remainingTimeSlider != null)
            {
                remainingTimeSlider.value = remainingSeconds;
            }
            if (remainingSeconds <= 0f)
            {
                // Clearing _gameStarted stops further ticks and disables the add-time button.
                // _isGameCleared stays false, so a timeout reads as not cleared.
                _gameStarted = false;
                if (GameManager.instance != null)
                {
                    GameManager.instance.SetState(GameManager.GameState.Result);
                }
            }
        }

        private void UpdateRemainingTimeUI(float remainingSeconds)
        {
            if (remainingTimeText == null)
                return;

            // 125.7 seconds gives minutes 2 and seconds floor(5.7) = 5, shown as "02:05".
            int minutes = Mathf.FloorToInt(remainingSeconds / 60f);
            int seconds = Mathf.FloorToInt(remainingSeconds % 60f);
            remainingTimeText.text = $"남은 시간 {minutes:00}:{seconds:00}";
        }

        private void OnPuzzleComplete()
        {
            Debug.Log("OnPuzzleComplete");
            // Setting the flag first stops Update's countdown before GameManager switches to the
            // result state.
            _isGameCleared = true;
            if (GameManager.instance != null)
            {
                GameManager.instance.SetState(GameManager.GameState.Result);
            }
        }

        private void ClearPieces()
        {
            foreach (PuzzlePiece p in _pieces)
            {
                // Pieces destroyed elsewhere compare equal to null under Unity's object equality
                // and are skipped. The list is emptied afterwards either way.
                if (p != null && p.gameObject != null)
                    Destroy(p.gameObject);
            }
            _pieces.Clear();
        }

        public float GetElapsedTime() => _elapsedTime;
        public bool GetIsGameCleared() => _isGameCleared;

        /// <summary>현재 스테이지 인덱스를 설정합니다.</summary>
        public void SetStage(int stage)
        {
            // Negative indices become 0. Difficulty and display name are left unchanged.
            currentStage = Mathf.Max(0, stage);
        }

        /// <summary>시작 시 스테이지 인덱스와 표시 이름을 적용합니다.</summary>
        public void ApplyStageSelection(int stageResourceIndex, string displayName, int difficultyStars)
        {
            // A null display name is stored as empty, and negative stars become 0 before StartGame
            // clamps them.
            currentStage = Mathf.Max(0, stageResourceIndex);
            _selectedDisplayName = displayName ?? string.Empty;
            _selectedDifficultyStars = Mathf.Max(0, difficultyStars);
        }

        /// <summary>현재 선택된 스테이지의 표시 이름을 반환합니다.</summary>
        public string GetSelectedStageDisplayName()
        {
            return _selectedDisplayName;
        }

        public int GetSelectedStageDifficultyStars()
        {
            return _selectedDifficultyStars;
        }

        public void OnRestartButton()
        {
            // This method resets no round state itself; it only asks GameManager to enter its Play
            // state.
            GameManager.instance.SetState(GameManager.GameState.Play);
        }

        public void OnShowManual()
        {
            // The timer freezes before GameManager is notified; SetManualPaused(false) resumes it.
            _isManualPaused = true;

            if (GameManager.instance != null)
            {
                GameManager.instance.OnManualButton();
            }
        }

        public void SetManualPaused(bool paused)
        {
            _isManualPaused = paused;
        }

        /// <summary>
        /// 우상단 시계 버튼 등에서 호출. 제한 시간에 addedTimeSeconds를 더하고 슬라이더 최대값을 갱신합니다. (UI Button OnClick에 연결)
        /// </summary>
        public void OnClickAddedTimeButton()
        {
            if (!_gameStarted || _isGameCleared)
                return;

            // Elapsed time is not reset, so 10 seconds left becomes 70 with the default 60. The
            // slider's maximum rises now, and the text catches up on the next unpaused Update.
            timeLimitSeconds += addedTimeSeconds;

            if (remainingTimeSlider != null)
            {
                remainingTimeSlider.maxValue = timeLimitSeconds;
            }
        }

    }
}
