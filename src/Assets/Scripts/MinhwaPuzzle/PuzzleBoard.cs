/*
 * Keeps a Columns by Rows grid of slot RectTransforms under its own RectTransform (88 by default)
 * and reports when every puzzle piece is in its correct position. Awake sizes the arrays and
 * either adopts existing children as slots in child order or generates a grid anchored at the
 * top-left; in test mode it also loads numbered sprites into each slot. SetSlotFilled stores a
 * per-slot flag and then rechecks completion by scanning the PuzzlePiece components under this
 * board. OnAllPiecesPlaced fires only on the change from incomplete to complete.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MinhwaPuzzle
{
    /// <summary>
    /// 8x11 = 88칸 퍼즐 보드.
    /// 보드 구조: Board(회색 사각형) > Frame > Slots(8x11 그리드) > 각 칸(0~87).
    /// - 칸 배치: 칸 인덱스·조각 인덱스로 정답 좌표 계산 후 스냅
    /// - 칸 구현: Slots 아래 자식임. 현재는 아직 없을 수 있으며, 자동 생성도 가능
    /// - 위치 계산: 칸 크기·간격으로 그리드 배치
    /// - 정답 판정: 조각이 해당 칸에 놓이면 완료, 88개 모두 완료 시 게임 성공
    /// </summary>
    public class PuzzleBoard : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to Columns * Rows. Every index check and loop uses it, and changing Columns
        /// or Rows after Awake does not resize the arrays.
        /// </summary>
        [HideInInspector]public int TotalPieces;

        /// <summary>
        /// Taken from the first child's sizeDelta when children exist, and overwritten by
        /// CreateSlotGrid when it builds the grid.
        /// </summary>
        [HideInInspector]public Vector2 SlotSize;
        [HideInInspector]public Image referenceImage;

        public int Columns = 8;
        public int Rows = 11;

        [Header("슬롯 영역")]
        [Tooltip("8x11 그리드의 부모. 자식으로 Slot(0)~Slot(87) 또는 빈 오브젝트가 배치될 수 있음")]
        [HideInInspector]
        public RectTransform slotGridRoot;

        [Tooltip("슬롯 하나의 크기(정사각형 한 변). 0이면 slotGridRoot 크기로 자동 계산")]
        public float slotSize = 0; // 0 = auto
        [Header("레이아웃")]
        [Tooltip("슬롯 간 간격(픽셀). 0이면 자동 계산")]
        public float spacing = 4f;

        
        private RectTransform[] slotTransforms;
        /// <summary>
        /// Written by SetSlotFilled and read only by IsSlotFilled. Completion itself is decided
        /// from the pieces in RefreshAllFilled.
        /// </summary>
        private bool[] slotFilled;
        /// <summary>
        /// Holds the previous completion state, which RefreshAllFilled compares against so the
        /// event fires once per transition.
        /// </summary>
        private bool isAllFilled;
        public bool isTestMode=false;
        public string testModeResourcesPath = "MinhwaPuzzle/Stages/Stage2";
        public string testModeSpriteNamePrefix = "image_part_";
        /// <summary>인덱스에 해당하는 슬롯의 RectTransform (0~TotalPieces-1)</summary>
        public RectTransform GetSlotRect(int index)
        {
            if (slotTransforms == null || index < 0 || index >= TotalPieces)
                return null;
            return slotTransforms[index];
        }

        /// <summary>해당 인덱스 칸에 조각이 올바르게 놓였는지</summary>
        public bool IsSlotFilled(int index)
        {
            if (slotFilled == null || index < 0 || index >= TotalPieces)
                return false;
            return slotFilled[index];
        }



        /// <summary>모든 88개 칸에 조각이 채워졌는지</summary>
        public bool IsAllFilled => isAllFilled;

        /// <summary>IsAllFilled가 true로 바뀌는 순간 발생 (모든 퍼즐 완성)</summary>
        public event Action OnAllPiecesPlaced;
        [SerializeField]
        [Tooltip("RefreshAllFilled 실패/완료 시 콘솔 로그 출력")]
        private bool logRefreshAllFilledDebug = true;

        private void Awake()
        {
            gameObject.SetActive(true);
           
            // The default 8 x 11 gives 88 slots.
            TotalPieces = Columns * Rows;
            slotFilled = new bool[TotalPieces];
            referenceImage = GetComponent<Image>();
            // The grid root is always this object's own RectTransform, replacing any assigned
            // value.
            slotGridRoot = GetComponent<RectTransform>();
            if (slotGridRoot.childCount > 0)
                SlotSize = slotGridRoot.GetChild(0).GetComponent<RectTransform>().sizeDelta;
            // Must run after TotalPieces is set, because it sizes slotTransforms from it.
            EnsureSlotTransforms();
            Debug.Log("TotalPieces: " + TotalPieces + " slotGridRoot.childCount: " + slotGridRoot.childCount);
            // Runs after EnsureSlotTransforms has hidden the pre-placed slot images; each slot
            // that receives a sprite is enabled again.
            if (isTestMode)
            {
                ApplyTestModeSlotSprites();
            }
        }

        private void ApplyTestModeSlotSprites()
        {
            if (slotTransforms == null) return;

            for (int i = 0; i < slotTransforms.Length; i++)
            {
                RectTransform slot = slotTransforms[i];
                if (slot == null) continue;

                Transform imgChild = slot.Find("PuzzleSlot_Image");
                if (imgChild == null) continue;
                Image img = imgChild.GetComponent<Image>();
                if (img == null) continue;

                // Sprite names are 1-based: slot 0 loads the prefix plus 1 and slot 87 loads the
                // prefix plus 88. A missing sprite is logged and its slot is left as it was.
                string spriteName = $"{testModeSpriteNamePrefix}{i+1}";
                string path = testModeResourcesPath+"/"+spriteName;
                Sprite spr = Resources.Load<Sprite>(path);
                if (spr == null)
                {
                    Debug.LogWarning($"[PuzzleBoard] TestMode sprite not found: {path}");
                    continue;
                }
                img.sprite = spr;
                img.enabled = true;
            }
        }

        /// <summary>미리 배치된 자식 슬롯이 충분하면 Slot_{i}로 사용하고, 없으면 그리드를 새로 생성</summary>
        private void EnsureSlotTransforms()
        {
            if (slotGridRoot == null) return;

            slotTransforms = new RectTransform[TotalPieces];
            // Pre-placed children are used only when there are at least TotalPieces of them. Child
            // i becomes slot i and is renamed Slot_{i}, and extra children are ignored.
            if (slotGridRoot.childCount >= TotalPieces)
            {
                for (int i = 0; i < TotalPieces; i++)
                {
                    RectTransform r = slotGridRoot.GetChild(i) as RectTransform;
                    if (r != null)
                    {
                        r.gameObject.name = $"Slot_{i}";
                        slotTransforms[i] = r;
                        Transform slotImage = r.Find("PuzzleSlot_Image");
                        // The slot's image and number are disabled, but the label text is still
                        // written, because SetSlotIndexLabel also searches inactive objects.
                        if (slotImage != null) slotImage.GetComponent<Image>().enabled = false;
                        Transform slotNum = r.Find("PuzzleSlot_Num");
                        if (slotNum != null) slotNum.GetComponent<TextMeshProUGUI>().enabled = false;
                        SetSlotIndexLabel(r, i);
                    }
                }
            }

            // Too few children, or a first child without a RectTransform, leaves slot 0 empty, and
            // a generated grid is built instead.
            if (slotTransforms[0] == null)
                CreateSlotGrid();
        }

        /// <summary>슬롯 루트 하위의 TextMeshPro(비활성 포함)에 인덱스 문자열을 넣습니다.</summary>
        private void SetSlotIndexLabel(Transform slotRoot, int index)
        {
            if (slotRoot == null) return;
            TextMeshProUGUI label = slotRoot.GetComponentInChildren<TextMeshProUGUI>(true);
            if (label != null)
                label.text = index.ToString();
        }

        /// <summary>그리드를 슬롯으로 채우고 slotTransforms 배열에 채움 (칸 인덱스·위치 계산)</summary>
        private void CreateSlotGrid()
        {
            if (slotGridRoot == null) return;

            // The automatic size is the smaller per-cell size that fits the root, minus spacing.
            // Example: a 400x550 root with 8x11 and spacing 4 gives min(50, 50) - 4 = 46, a pitch
            // of 50. A zero or negative result falls back to 80.
            float size = slotSize > 0 ? slotSize : Mathf.Min(slotGridRoot.rect.width / Columns, slotGridRoot.rect.height / Rows) - spacing;
            if (size <= 0) size = 80f;
            SlotSize = new Vector2(size, size);

            slotTransforms = new RectTransform[TotalPieces];

            for (int i = 0; i < TotalPieces; i++)
            {
                // Slots fill row by row from the top-left, so with 8 columns index 9 is row 1,
                // column 1.
                int row = i / Columns;
                int col = i % Columns;

                GameObject slotObj = new GameObject($"Slot_{i}");
                slotObj.transform.SetParent(slotGridRoot, false);
                RectTransform rt = slotObj.AddComponent<RectTransform>();
                rt.sizeDelta = new Vector2(size, size);
                rt.anchorMin = new Vector2(0, 1);
                rt.anchorMax = new Vector2(0, 1);
                rt.pivot = new Vector2(0.5f, 0.5f);

                // Positions are slot centres measured from the top-left anchor, with y negative
                // going down. With size 46 and spacing 4, slot 0 sits at (25, -25) and slot 9 at
                // (75, -75).
                float x = col * (size + spacing) + (size + spacing) * 0.5f;
                float y = -row * (size + spacing) - (size + spacing) * 0.5f;
                rt.anchoredPosition = new Vector2(x, y);

                slotTransforms[i] = rt;
            }
        }

        /// <summary>조각이 슬롯에 스냅되었을 때 호출</summary>
        public void SetSlotFilled(int index, bool filled)
        {

            // Out-of-range indices are ignored and completion is not rechecked.
            if (index < 0 || index >= TotalPieces) return;
            slotFilled[index] = filled;
            RefreshAllFilled();
        }

        /// <summary>모든 슬롯이 채워졌는지 갱신하고, 완료 시 OnAllPiecesPlaced 발생</summary>
        private void RefreshAllFilled()
        {
            bool wasComplete = isAllFilled;
            isAllFilled = true;
            // Includes inactive pieces, but only pieces parented under this board are counted.
            PuzzlePiece[] pieces = GetComponentsInChildren<PuzzlePiece>(true);
            for (int i = 0; i < TotalPieces; i++)
            {
                // Stops at the first index with no piece or a misplaced piece and logs only that
                // index. FindPieceByIndex scans every piece for each index.
                PuzzlePiece p = FindPieceByIndex(i, pieces);
                if (p == null || !p.IsInCorrectPosition)
                {
                    isAllFilled = false;
                    if (logRefreshAllFilledDebug)
                    {
                        string loc = p == null
                            ? $"pieceIndex={i} 조각 없음"
                            : $"pieceIndex={i}: IsInCorrectPosition={p.IsInCorrectPosition}, IsPlaced={p.IsPlaced}, parent={p.transform.parent?.name}";
                        Debug.Log($"[PuzzleBoard] RefreshAllFilled 실패 — {loc}", this);
                    }
                    break;
                }
            }
            if (logRefreshAllFilledDebug && isAllFilled)
            {
                Debug.Log($"[PuzzleBoard] RefreshAllFilled — 모든 슬롯({TotalPieces}) 올바름, wasComplete={wasComplete}", this);
            }
            // Fires only on the change from incomplete to complete, so repeated calls while
            // complete raise nothing. A later failed check clears the state, which lets a new
            // completion fire again.
            if (isAllFilled && !wasComplete)
            {
                if (logRefreshAllFilledDebug)
                    Debug.Log($"[PuzzleBoard] OnAllPiecesPlaced 호출", this);
                OnAllPiecesPlaced?.Invoke();
            }
        }

        private static PuzzlePiece FindPieceByIndex(int index, PuzzlePiece[] pieces)
        {
            if (pieces == null) return null;
            for (int i = 0; i < pieces.Length; i++)
            {
                // Returns the first piece with a matching index; later duplicates are ignored.
                if (pieces[i] != null && pieces[i].PieceIndex == index)
                    return pieces[i];
            }
            return null;
        }

        /// <summary>화면 좌표가 슬롯 영역에 포함되면 해당 슬롯 인덱스, 아니면 -1</summary>
        public int GetSlotIndexFromPosition(Vector2 screenPoint)
        {
            if (slotTransforms == null) return -1;
            for (int i = 0; i < TotalPieces; i++)
            {
                RectTransform slot = slotTransforms[i];
                if (slot == null) continue;
                // The overload without a camera argument uses a null camera, which matches a
                // Screen Space Overlay canvas. The lowest-indexed containing slot wins.
                if (RectTransformUtility.RectangleContainsScreenPoint(slot, screenPoint))
                    return i;
            }
            return -1;
        }

        /// <summary>화면 좌표가 보드(슬롯 그리드) 영역 안에 있는지</summary>
        public bool IsPointOnBoard(Vector2 screenPoint, Camera cam)
        {
            // Tests the whole grid rect, so points in the gaps between slots still count as on the
            // board.
            if (slotGridRoot == null) return false;
            if (cam != null)
                return RectTransformUtility.RectangleContainsScreenPoint(slotGridRoot, screenPoint, cam);
            return RectTransformUtility.RectangleContainsScreenPoint(slotGridRoot, screenPoint);
        }

        /// <summary>화면 좌표에 가장 가까운 슬롯 중심의 인덱스 (슬롯이 없으면 0)</summary>
        public int GetNearestSlotIndex(Vector2 screenPoint, Camera cam)
        {
           
            if (slotTransforms == null) return 0;
            int nearest = 0;
            float bestDist = float.MaxValue;
            Vector3[] corners = new Vector3[4];
            for (int i = 0; i < TotalPieces; i++)
            {
                RectTransform slot = slotTransforms[i];
                if (slot == null) continue;
                slot.GetWorldCorners(corners);
                // Corners 0 and 2 are bottom-left and top-right, so their midpoint is the slot
                // centre. Without a camera, the world position is used directly as the screen
                // point.
                Vector2 center = (corners[0] + corners[2]) * 0.5f;
                Vector2 centerScreen;
                if (cam != null)
                    centerScreen = RectTransformUtility.WorldToScreenPoint(cam, center);
                else
                    centerScreen = new Vector2(center.x, center.y);
                // Squared distances keep the ordering without a square root, and ties keep the
                // lower index. If every slot is null, the result stays 0.
                float dist = (screenPoint - centerScreen).sqrMagnitude;
                if (dist < bestDist)
                {
                    bestDist = dist;
                    nearest = i;
                }
            }
            return nearest;
        }

        /// <summary>완성 여부 초기화 (새 게임 시)</summary>
        public void ResetBoard()
        {
            // Clears the flags and the completion state so OnAllPiecesPlaced can fire again. The
            // pieces themselves are not moved.
            for (int i = 0; i < TotalPieces; i++)
                slotFilled[i] = false;
            isAllFilled = false;
        }
    }
}
