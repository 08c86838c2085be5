using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PelveTia.TalnoriBingo
{
    /// <summary>
    /// 5x5 빙고판 보드. 25개 셀 인덱스 0~24는 Inspector의 cells 리스트 순서와 일치한다.
    /// </summary>
    public class BingoCard : MonoBehaviour
    {
        public const int Size = 5;
        public const int CellCount = Size * Size;
        public const int LineCount = 12; // 가로 5 + 세로 5 + 대각선 2

        [Header("탈 스프라이트")]
        [Tooltip("인덱스 0~6: 각시·노장·양반·팔선녀·말뚝이·취발이·시시딱딱이 / 7: 다롱이")]
        public Sprite[] talSprites = new Sprite[8];

        [Header("셀 배치")]
        [Tooltip("0~24 순서. 초기화 시 GetComponentsInChildren<BingoCell>(true)로 자동 채움")]
        public List<BingoCell> cells = new List<BingoCell>();

        [Header("전면 빙고 사인")]
        [Tooltip("빙고 라인 완성 시 잠시 켜서 보여줄 전면 사인 GameObject. 하이라키에 배치 후 연결")]
        public GameObject fullScreenBingoSign;
        [Tooltip("전면 사인 표시 시간(초) 후 자동 비활성화")]
        public float fullScreenBingoSignDuration = 1.5f;

        /// <summary>보드(셀 25개)가 모두 채워졌으면 true.</summary>
        public bool IsBoardFull
        {
            get
            {
                for (int i = 0; i < cells.Count && i < CellCount; i++)
                {
                    if (cells[i] == null || !cells[i].IsFilled)
                        return false;
                }
                return cells.Count >= CellCount;
            }
        }

        /// <summary>배치된 칸 수(다롱이 포함).</summary>
        public int CountFilledCells()
        {
            int count = 0;
            for (int i = 0; i < cells.Count && i < CellCount; i++)
            {
                if (cells[i] != null && cells[i].IsFilled)
                    count++;
            }
            return count;
        }

        /// <summary>각 라인(0~11)이 지금 완성 상태인지. beforeFlags에 넣어 라인 제거 처리에 사용.</summary>
        public bool[] GetLineCompletionFlags()
        {
            var flags = new bool[LineCount];
            int idx = 0;

            for (int r = 0; r < Size; r++)
                flags[idx++] = IsLineCompleted(GetRowIndices(r));
            for (int c = 0; c < Size; c++)
                flags[idx++] = IsLineCompleted(GetColIndices(c));
            flags[idx++] = IsLineCompleted(GetDiagonalDownIndices());
            flags[idx++] = IsLineCompleted(GetDiagonalUpIndices());

            return flags;
        }

        /// <summary>이번에 새로 완성된 라인에 사용된 셀만 비운다. 라인은 항상 완성된 상태로만 유지. (다롱이가 포함된 라인도 모두 제거)</summary>
        public void ClearNewlyCompletedLines(bool[] beforeFlags, bool[] afterFlags)
        {
            if (beforeFlags == null || afterFlags == null || beforeFlags.Length != LineCount || afterFlags.Length != LineCount)
                return;

            var clearedIndices = new HashSet<int>();
            for (int lineIndex = 0; lineIndex < LineCount; lineIndex++)
            {
                if (!beforeFlags[lineIndex] && afterFlags[lineIndex])
                {
                    int[] indices = GetLineCellIndices(lineIndex);
                    if (indices != null)
                    {
                        foreach (int i in indices)
                        {
                            if (i >= 0 && i < cells.Count && cells[i] != null && !clearedIndices.Contains(i))
                            {
                                cells[i].Clear();
                                clearedIndices.Add(i);
                            }
                        }
                    }
                }
            }
        }

        private int[] GetLineCellIndices(int lineIndex)
        {
            if (lineIndex < Size)
                return GetRowIndices(lineIndex);
            if (lineIndex < Size * 2)
                return GetColIndices(lineIndex - Size);
            if (lineIndex == Size * 2)
                return GetDiagonalDownIndices();
            return GetDiagonalUpIndices();
        }

        private void Awake()
        {
            CollectCellsFromChildren();
        }

        /// <summary>
        /// [Context Menu] 현재 하이라키에서 보드 아래에 배치된 BingoCell들을 셀 List에 채움.
        /// 하이라키에서 셀을 계층에 추가한 뒤 이 메뉴를 실행하면 됨.
        /// </summary>
        [ContextMenu("CollectCellsFromChildren")]
        private void CollectCellsFromChildren()
        {
            BingoCell[] found = GetComponentsInChildren<BingoCell>(true);
            cells.Clear();
            if (found != null)
            {
                for (int i = 0; i < found.Length && cells.Count < CellCount; i++)
                    cells.Add(found[i]);
            }
        }

        /// <summary>보드 클리어: 모든 셀 비우고 전면 사인도 숨김.</summary>
        public void ClearBoard()
        {
            foreach (var cell in cells)
            {
                if (cell != null)
                    cell.Clear();
            }
            if (fullScreenBingoSign != null)
                fullScreenBingoSign.SetActive(false);
        }

        /// <summary>
        /// 셀 인덱스와 탈 타입 ID로 스프라이트를 설정. cellIndex는 0~24 순서와 일치.
        /// talTypeId로 탈을 배치하고, 이미 채워진 칸이면 false.
        /// </summary>
        public bool PlaceTal(int cellIndex, int talTypeId)
        {
            if (cellIndex < 0 || cellIndex >= cells.Count)
                return false;
            if (!TalDef.IsValidTalType(talTypeId))
                return false;
            if (cells[cellIndex] == null || cells[cellIndex].IsFilled)
                return false;

            Sprite sprite = GetSprite(talTypeId);
            cells[cellIndex].SetTal(talTypeId, sprite);
            return true;
        }

        /// <summary>셀이 리스트에서 몇 번째 인덱스인지 반환. 0~24, 없으면 -1.</summary>
        public int GetCellIndex(BingoCell cell)
        {
            if (cell == null || cells == null)
                return -1;
            int i = cells.Select((c, idx) => (c, idx)).FirstOrDefault(x => x.c == cell).idx;
            return (cells.Count > i && cells[i] == cell) ? i : -1;
        }

        /// <summary>라인 인덱스(0~11)에 해당하는 라인의 중앙 셀 인덱스. 가로는 (행,2), 세로는 (2,열), 대각선은 (2,2).</summary>
        public int GetCenterCellIndexForLine(int lineIndex)
        {
            if (lineIndex < 0 || lineIndex >= LineCount)
                return -1;
            const int centerRow = 2, centerCol = 2;
            if (lineIndex < Size) // 가로
                return lineIndex * Size + centerCol;
            if (lineIndex < Size * 2) // 세로
                return centerRow * Size + (lineIndex - Size);
            return centerRow * Size + centerCol; // 대각선
        }

        /// <summary>해당 인덱스의 셀 참조. 범위 밖이면 null.</summary>
        public BingoCell GetCellAt(int cellIndex)
        {
            if (cells == null || cellIndex < 0 || cellIndex >= cells.Count)
                return null;
            return cells[cellIndex];
        }

        /// <summary>탈 타입 ID에 맞는 스프라이트. 7(다롱이)는 talSprites[7]에서, 0~6은 해당 인덱스에서.</summary>
        public Sprite GetSprite(int talTypeId)
        {
            if (talTypeId < 0 || talTypeId > TalDef.DalongiId || talSprites == null)
                return null;
            if (talTypeId >= talSprites.Length)
                return null;
            return talSprites[talTypeId];
        }

        /// <summary>
        /// 현재 빙고카드에서 완성된 빙고 라인 수(12개 라인 중 완성된 개수).
        /// 가로 5 + 세로 5 + 대각선 2 = 12라인 중 몇 개가 같은 탈/다롱이로 가득 찼는지 반환.
        /// </summary>
        public int CountCompletedLines()
        {
            int count = 0;

            // 가로 5줄 (row 0~4)
            for (int row = 0; row < Size; row++)
            {
                if (IsLineCompleted(GetRowIndices(row)))
                    count++;
            }
            // 세로 5줄 (col 0~4)
            for (int col = 0; col < Size; col++)
            {
                if (IsLineCompleted(GetColIndices(col)))
                    count++;
            }
            // 대각선 2줄
            if (IsLineCompleted(GetDiagonalDownIndices()))
                count++;
            if (IsLineCompleted(GetDiagonalUpIndices()))
                count++;

            return count;
        }

        /// <summary>
        /// 빙고 완성 시 사인 강조 표시. 전면 사인 표시 시 GameObject 켜고 일정 시간 뒤 끔.
        /// 빙고판에는 표시하지 않음.
        /// </summary>
        public void ApplyCompletedLinesSign(bool showFullScreenSign = false)
        {
            if (showFullScreenSign && fullScreenBingoSign != null)
            {
                fullScreenBingoSign.SetActive(true);
                StartCoroutine(HideFullScreenBingoSignAfterDelay());
            }
        }

        private IEnumerator HideFullScreenBingoSignAfterDelay()
        {
            float duration = fullScreenBingoSignDuration > 0f ? fullScreenBingoSignDuration : 1.5f;
            yield return new WaitForSeconds(duration);
            if (fullScreenBingoSign != null)
                fullScreenBingoSign.SetActive(false);
        }

        /// <summary>완성된 라인(0~11)에 해당하는 탈 타입 ID. 라인 인덱스: 가로 0~4, 세로 5~9, 대각선 10, 11.</summary>
        public int GetCompletedLineTalTypeId(int lineIndex)
        {
            if (lineIndex < 0 || lineIndex >= LineCount)
                return -1;
            int[] indices = GetLineCellIndices(lineIndex);
            if (indices == null || !IsLineCompleted(indices))
                return -1;
            return GetLinePrimaryTalTypeId(indices);
        }

        /// <summary>이제 완성된 라인이지만 이전에는 완성이 아니었던 라인 인덱스(0~11) 목록. 새로 점수로 인정된 라인만.</summary>
        public int[] GetNewlyCompletedLineIndices(bool[] beforeFlags, bool[] afterFlags)
        {
            if (beforeFlags == null || afterFlags == null)
                return System.Array.Empty<int>();
            var list = new List<int>();
            for (int i = 0; i < LineCount && i < beforeFlags.Length && i < afterFlags.Length; i++)
            {
                if (!beforeFlags[i] && afterFlags[i])
                    list.Add(i);
            }
            return list.ToArray();
        }

        /// <summary>해당 라인(0~11)에 다롱이(조커) 칸이 포함돼 있으면 true.</summary>
        public bool LineContainsJoker(int lineIndex)
        {
            int[] indices = GetLineCellIndices(lineIndex);
            if (indices == null)
                return false;
            foreach (int i in indices)
            {
                if (i >= 0 && i < cells.Count && cells[i] != null && cells[i].IsDalongi)
                    return true;
            }
            return false;
        }

        private bool IsLineCompleted(int[] indices)
        {
            return GetLinePrimaryTalTypeId(indices) >= 0;
        }

        /// <summary>5칸이 모두 같은 탈(또는 다롱이 제외 같은 탈+다롱이)이면 그 탈 타입 ID, 모두 다롱이면 다롱이 ID, 아니면 -1.</summary>
        private int GetLinePrimaryTalTypeId(int[] indices)
        {
            if (indices == null || indices.Length != Size)
                return -1;

            int nonJokerTalId = -1;
            for (int k = 0; k < indices.Length; k++)
            {
                int i = indices[k];
                if (i < 0 || i >= cells.Count || cells[i] == null)
                    return -1;
                int id = cells[i].TalTypeId;
                if (id == TalDef.EmptyId)
                    return -1;
                if (!TalDef.IsDalongi(id))
                {
                    if (nonJokerTalId < 0)
                        nonJokerTalId = id;
                    else if (id != nonJokerTalId)
                        return -1;
                }
            }

            if (nonJokerTalId < 0)
                return TalDef.Dalongi;
            return nonJokerTalId;
        }

        private static int[] GetRowIndices(int row)
        {
            var result = new int[Size];
            for (int c = 0; c < Size; c++)
                result[c] = row * Size + c;
            return result;
        }

        private static int[] GetColIndices(int col)
        {
            var result = new int[Size];
            for (int r = 0; r < Size; r++)
                result[r] = r * Size + col;
            return result;
        }

        /// <summary>대각선: 좌상(0,0) → 우하(4,4)</summary>
        private static int[] GetDiagonalDownIndices()
        {
            var result = new int[Size];
            for (int i = 0; i < Size; i++)
                result[i] = i * Size + i;
            return result;
        }

        /// <summary>대각선: 좌하(4,0) → 우상(0,4)</summary>
        private static int[] GetDiagonalUpIndices()
        {
            var result = new int[Size];
            for (int i = 0; i < Size; i++)
                result[i] = i * Size + (Size - 1 - i);
            return result;
        }

    }
}
