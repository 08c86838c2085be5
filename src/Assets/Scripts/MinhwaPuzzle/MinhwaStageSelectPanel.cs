/*
 * Runs a two-step stage picker: a group step with two buttons, then a slider step that shows the
 * chosen group's pictures. A separate name label and star row follow whichever slide is current.
 * Stage lists are read from a pipe-separated text file under StreamingAssets, either directly from
 * disk or, on WebGL, through a UnityWebRequest coroutine. Each group's Inspector array is replaced
 * only if the file yields at least one entry for it. The slider receives the chosen array and
 * reports index changes back here. MinhwaStageSlideUI loads each thumbnail from Resources by stage
 * number, caches it in a dictionary shared by all slots, and fits it to its parent rect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

namespace MinhwaPuzzle
{
    public class MinhwaStageSelectPanel : MonoBehaviour
    {
        /// <summary>버튼 하위의 선택 상태 표시 오브젝트 이름</summary>
        private const string SelectedMarkerName = "Selected";

        /// <summary>
        /// Index 0 of each sprite array belongs to group 1 and index 1 to group 2, as
        /// SetSelectionSignSprite reads them.
        /// </summary>
        public Sprite[] selectionSignSprites;
        public Sprite[] selectionBgSprites;
        public Image selectionSignImage;
        public Image selectionBgImage;

        [Header("1단계: 그룹 선택")]
        [Tooltip("두 개의 그룹 버튼이 담긴 영역")]
        public GameObject groupSelectionRoot;
        [Tooltip("그룹 1 버튼 — 하위에 Selected 오브젝트")]
        public Button group1Button;
        [Tooltip("그룹 2 버튼 — 하위에 Selected 오브젝트")]
        public Button group2Button;

        [Header("2단계: 그림 슬라이더")]
        [Tooltip("슬라이더·이전·다음 버튼 등이 있는 영역. 그룹 선택 후 표시")]
        public GameObject slideStepRoot;
        [Tooltip("프리팹으로 슬롯을 생성하고 그림 정보를 표시하는 슬라이더")]
        public DOTweenImageSlider imageSlider;

        [Header("현재 선택 그림 표기 (슬라이더와 별도 UI)")]
        [Tooltip("난이도 별 부모. 자식마다 하위 이름 Star 오브젝트를 켜고 끕니다.")]
        public GameObject difficultyStarRoot;
        [Tooltip("현재 슬라이드에 해당하는 그림 이름")]
        public TextMeshProUGUI currentNameLabel;

        /// <summary>StreamingAssets 기준 설정 파일(setting.txt) 경로</summary>
        private const string SettingRelativePath = "MinhwaPuzzle/setting.txt";
        [Header("그룹별 그림 정보 (슬라이더에 전달될 목록)")]
        public MinhwaStageSlideData[] group1Stages = new MinhwaStageSlideData[0];
        public MinhwaStageSlideData[] group2Stages = new MinhwaStageSlideData[0];

        /// <summary>설정 파일에서 다시 스테이지 선택을 초기화합니다.</summary>
        public void StartStageSelect()
        {
            // The UI is reset before loading. On WebGL the arrays change only when the request
            // finishes, so a group opened before then receives the previous arrays.
            ResetToGroupSelection();
            LoadSetting();
        }

        private void Start()
        {
            if (imageSlider != null)
            {
                // Removing first keeps the handler registered once even if it was already added,
                // so one index change never refreshes twice. The direct call fills the label and
                // stars for the slider's starting state.
                imageSlider.onSlideIndexChanged.RemoveListener(RefreshCurrentSlideInfo);
                imageSlider.onSlideIndexChanged.AddListener(RefreshCurrentSlideInfo);
                RefreshCurrentSlideInfo();
            }
        }

        private void OnDestroy()
        {
            // Unsubscribing stops the slider from invoking the handler after this panel is
            // destroyed.
            if (imageSlider != null)
                imageSlider.onSlideIndexChanged.RemoveListener(RefreshCurrentSlideInfo);
        }

        /// <summary>StreamingAssets의 setting.txt에서 스테이지 목록을 로드합니다.</summary>
        private void LoadSetting()
        {
            string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, SettingRelativePath);
            string[] lines;
            // On WebGL the StreamingAssets path is a URL rather than a local file, so it is
            // fetched with a web request instead of the File APIs.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                StartCoroutine(LoadSettingWebGL(filePath));
                return;
            }
            if (System.IO.File.Exists(filePath))
            {
                lines = System.IO.File.ReadAllLines(filePath);
                ApplySettingLines(lines);
                return;
            }

            // A missing file leaves both group arrays as they were.
            Debug.LogWarning($"[MinhwaPuzzle] 설정 파일을 찾을 수 없습니다: {filePath}");
        }

        /// <summary>WebGL에서 UnityWebRequest로 StreamingAssets 파일 로드</summary>
        private IEnumerator LoadSettingWebGL(string filePath)
        {
            using (UnityWebRequest www = UnityWebRequest.Get(filePath))
            {
                yield return www.SendWebRequest();
                if (www.result == UnityWebRequest.Result.Success)
                {
                    // Splitting on '\n' can leave a trailing '\r' on each line; the Trim in
                    // ApplySettingLines removes it.
                    string[] lines = www.downloadHandler.text.Split('\n');
                    ApplySettingLines(lines);
                }
                else
                {
                    Debug.LogWarning($"[MinhwaPuzzle] 설정 파일 로드 실패: {www.error}");
                }
            }
        }

        /// <summary>txt 텍스트 라인들을 파싱하여 스테이지 목록 적용</summary>
        private void ApplySettingLines(string[] lines)
        {
            // Null or empty input returns before any array is touched.
            if (lines == null || lines.Length == 0) return;

            // Lines are sorted into per-group lists in file order. The capacity of 5 only presizes
            // the lists, and more entries are allowed.
            List<MinhwaStageSlideData> g1 = new List<MinhwaStageSlideData>(5);
            List<MinhwaStageSlideData> g2 = new List<MinhwaStageSlideData>(5);

            foreach (var rawLine in lines)
            {
                if (string.IsNullOrWhiteSpace(rawLine))
                    continue;
                var line = rawLine.Trim();
                if (line.StartsWith("#"))
                    continue; // 전체가 주석

                // 우측의 # 이후는 주석 처리
                int commentIndex = line.IndexOf('#');
                // Example: 'group=2 | name=Crane # note' becomes 'group=2 | name=Crane'. Any '#'
                // cuts the rest of the line, including one inside a name.
                if (commentIndex >= 0)
                    line = line.Substring(0, commentIndex).Trim();
                if (line.Length == 0)
                    continue;

                // Lines that fail the group or name check are skipped without a log.
                if (!TryParseStageLine(line, out int group, out int stageIndex, out string name, out int difficulty))
                    continue;

                // Negative stage or difficulty values are clamped to 0 here.
                var data = new MinhwaStageSlideData
                {
                    displayName = name ?? string.Empty,
                    difficultyStars = Mathf.Max(0, difficulty),
                    stageResourceIndex = Mathf.Max(0, stageIndex)
                };
                // Group values other than 1 or 2 never reach this point, because TryParseStageLine
                // returns false for them.
                if (group == 1) g1.Add(data);
                else if (group == 2) g2.Add(data);
            }

            // An empty list keeps the existing array, so a file with only group 1 lines leaves
            // group 2 as set in the Inspector.
            if (g1.Count > 0) group1Stages = g1.ToArray();
            if (g2.Count > 0) group2Stages = g2.ToArray();
        }

        /// <summary>한 줄에서 group=1 | stage=0 | name=스테이지0 | difficulty=3 형식 파싱</summary>
        private static bool TryParseStageLine(string line, out int group, out int stageIndex, out string name, out int difficulty)
        {
            // These defaults stand for any key that is absent. A number that fails to parse also
            // ends up as 0, because int.TryParse writes 0 on failure.
            group = 0; stageIndex = 0; name = string.Empty; difficulty = 0;
            var parts = line.Split('|');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = parts[i].Trim();
            for (int i = 0; i < parts.Length; i++)
            {
                var part = parts[i];
                if (string.IsNullOrEmpty(part)) continue;
                // Only the first '=' splits key from value, so 'name=a=b' gives key 'name' and
                // value 'a=b'. Segments without '=' are ignored.
                var tokens = part.Split('=');
                if (tokens.Length < 2) continue;
                // Keys are case-insensitive and each field accepts aliases. If a key repeats, the
                // later segment wins.
                string key = tokens[0].Trim().ToLowerInvariant();
                string value = part.Substring(part.IndexOf('=') + 1).Trim();
                if (key == "group") { int.TryParse(value, out group); }
                else if (key == "stage" || key == "stageindex" || key == "index") { int.TryParse(value, out stageIndex); }
                else if (key == "name" || key == "displayname" || key == "title") { name = value; }
                else if (key == "difficulty" || key == "stars") { int.TryParse(value, out difficulty); }
            }
            // Example: 'group=1 | stage=3 | name=Tiger | stars=4' yields group 1, stage 3, name
            // 'Tiger', difficulty 4 and true. A line with no name, or with group=3, returns false.
            // Stage and difficulty are optional.
            return (group == 1 || group == 2) && !string.IsNullOrWhiteSpace(name);
        }

        /// <summary>
        /// 다시 그룹 선택 단계로 돌아갑니다. (취소 버튼 등에서 호출)
        /// </summary>
        public void ResetToGroupSelection()
        {
            // Runs the same steps as OnClickShowGroupSelection.
            if (groupSelectionRoot != null)
                groupSelectionRoot.SetActive(true);
            if (slideStepRoot != null)
                slideStepRoot.SetActive(false);
            ClearGroupButtonSelectedVisuals();
        }

        /// <summary>그룹 1 버튼 클릭 시 호출. Inspector에서 Button OnClick에 연결하세요.</summary>
        public void OnGroup1ButtonClick()
        {
            // Only highlights the button and swaps the sign sprites. The slider step is opened by
            // OnSelectGroup1, a separate handler.
            SetSelectedMarkerActive(group1Button, true);
            SetSelectedMarkerActive(group2Button, false);
            SetSelectionSignSprite(0);
        }

        /// <summary>그룹 2 버튼 클릭 시 호출. Inspector에서 Button OnClick에 연결하세요.</summary>
        public void OnGroup2ButtonClick()
        {
            SetSelectedMarkerActive(group1Button, false);
            SetSelectedMarkerActive(group2Button, true);
            SetSelectionSignSprite(1);
        }

        /// <summary>그룹 선택 화면으로 돌아올 때 그룹 버튼의 Selected 상태 초기화</summary>
        private void ClearGroupButtonSelectedVisuals()
        {
            SetSelectedMarkerActive(group1Button, false);
            SetSelectedMarkerActive(group2Button, false);
            ClearSelectionSignSprite();
        }

        /// <summary>현재 선택된 표시 스프라이트를 groupIndex(0=그룹1, 1=그룹2)에 해당하는 것으로 설정</summary>
        private void SetSelectionSignSprite(int groupIndex)
        {
            // Without the sign image or sprite array nothing changes. An index outside the sign
            // array also leaves the current sprites in place.
            if (selectionSignImage == null || selectionSignSprites == null)
                return;
            if (groupIndex < 0 || groupIndex >= selectionSignSprites.Length)
            {
                return;
            }
            selectionSignImage.sprite = selectionSignSprites[groupIndex];
            // The image is disabled when its entry holds no sprite, so an empty entry shows
            // nothing instead of a plain white Image.
            selectionSignImage.enabled = selectionSignSprites[groupIndex] != null;
            
            // The background reads the same group index from selectionBgSprites.
            selectionBgImage.sprite = selectionBgSprites[groupIndex];
            selectionBgImage.enabled = selectionBgSprites[groupIndex] != null;
        }

        /// <summary>스프라이트 없을 때 표시 비활성화</summary>
        private void ClearSelectionSignSprite()
        {
            if (selectionSignImage == null)
                return;
            // Clearing both sprites and disabling both images returns the sign area to its
            // no-selection state.
            selectionSignImage.sprite = null;
            selectionSignImage.enabled = false;
            selectionBgImage.sprite = null;
            selectionBgImage.enabled = false;
        }

        /// <summary>
        /// Shortcut to show the group selection panel (same as ResetToGroupSelection).
        /// </summary>
        public void OnClickShowGroupSelection()
        {
            if (groupSelectionRoot != null)
                groupSelectionRoot.SetActive(true);
            if (slideStepRoot != null)
                slideStepRoot.SetActive(false);
            ClearGroupButtonSelectedVisuals();
        }

        /// <summary>버튼 하위 "Selected" 오브젝트의 표시 여부 설정 (깊이 우선 탐색)</summary>
        private static void SetSelectedMarkerActive(Button button, bool active)
        {
            if (button == null)
                return;
            // Buttons without a descendant named Selected are left unchanged.
            Transform marker = FindDescendantNamed(button.transform, SelectedMarkerName);
            if (marker != null)
                marker.gameObject.SetActive(active);
        }

        /// <summary>부모 아래에서 이름으로 Transform 찾기 (재귀)</summary>
        private static Transform FindDescendantNamed(Transform root, string name)
        {
            if (root == null)
                return null;
            for (int i = 0; i < root.childCount; i++)
            {
                Transform child = root.GetChild(i);
                // The search is pre-order: each child is tested before its own subtree, and a
                // child's whole subtree is searched before the next sibling.
                if (child.name == name)
                    return child;
                Transform found = FindDescendantNamed(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// 그룹 1 그림 목록으로 슬라이더 단계를 표시합니다.
        /// </summary>
        public void OnSelectGroup1()
        {
            // Passes the current array reference, so the slider shows whatever ApplySettingLines
            // last assigned.
            ShowSlideStepWithData(group1Stages);
        }

        /// <summary>
        /// 그룹 2 그림 목록으로 슬라이더 단계를 표시합니다.
        /// </summary>
        public void OnSelectGroup2()
        {
            ShowSlideStepWithData(group2Stages);
        }

        /// <summary>
        /// Switches to the slider step first, then hands the list to the slider. A null or empty
        /// array is passed on as is.
        /// </summary>
        private void ShowSlideStepWithData(MinhwaStageSlideData[] stages)
        {
            if (groupSelectionRoot != null)
                groupSelectionRoot.SetActive(false);
            if (slideStepRoot != null)
                slideStepRoot.SetActive(true);
            if (imageSlider != null)
                imageSlider.InitializeFromSlideData(stages);
        }

        /// <summary>현재 슬라이드에 해당하는 그림 이름·난이도를 화면에 반영 (슬라이더 변경 시 자동 호출)</summary>
        public void RefreshCurrentSlideInfo()
        {
            // The label and stars are cleared first, so every early return below leaves an empty
            // name and zero stars.
            if (currentNameLabel != null)
                currentNameLabel.text = string.Empty;
            ApplyStarDifficultyOnRoot(difficultyStarRoot != null ? difficultyStarRoot.transform : null, 0);

            if (imageSlider == null || imageSlider.slideUIs == null || imageSlider.totalImages <= 0)
                return;

            // Example: totalImages 5 and CurrentIndex 7 give idx 4, and CurrentIndex -1 gives 0.
            // The next check covers slideUIs holding fewer entries than totalImages.
            int maxIdx = Mathf.Max(0, imageSlider.totalImages - 1);
            int idx = Mathf.Clamp(imageSlider.CurrentIndex, 0, maxIdx);
            if (idx >= imageSlider.slideUIs.Count)
                return;

            var ui = imageSlider.slideUIs[idx];
            if (ui == null)
                return;

            if (currentNameLabel != null)
                currentNameLabel.text = ui.DisplayName ?? string.Empty;

            // The star count comes from the slot UI's stored value, not from the group arrays.
            ApplyStarDifficultyOnRoot(difficultyStarRoot != null ? difficultyStarRoot.transform : null, ui.DifficultyStars);
        }

        /// <summary>
        /// 난이도 별 부모 아래 각 자식의 하위 이름 <c>Star</c>를 난이도에 맞게 켜고 끕니다.
        /// </summary>
        private static void ApplyStarDifficultyOnRoot(Transform starParent, int difficultyStars)
        {
            if (starParent == null)
                return;
            int n = starParent.childCount;
            // Example: five children and difficulty 3 turn on Star under children 0 to 2 and turn
            // it off under 3 and 4. A difficulty above the child count lights all stars, and a
            // negative one lights none. Children without a direct child named Star are skipped.
            int d = Mathf.Max(0, difficultyStars);
            for (int i = 0; i < n; i++)
            {
                Transform child = starParent.GetChild(i);
                Transform star = child != null ? child.Find("Star") : null;
                if (star != null)
                    star.gameObject.SetActive(i < d);
            }
        }

        /// <summary>슬라이더 참조</summary>
        public DOTweenImageSlider ImageSlider => imageSlider;

        /// <summary>
        /// 현재 스테이지 resourceIndex를 기준으로 다음 스테이지 정보를 찾습니다.
        /// group1과 group2를 모두 검색하며, 현재 스테이지가 마지막이라면 false를 반환합니다.
        /// </summary>
        public bool TryGetNextStage(int currentStageResourceIndex, out string displayName, out int difficultyStars, out int stageResourceIndex)
        {
            displayName = string.Empty;
            difficultyStars = 0;
            stageResourceIndex = 0;

            // Group 1 is searched first. If it has no match, or the match is its last entry, group
            // 2 is searched for the same index. Example: group 1 holding indices [0, 2, 5] with
            // current 2 returns stage 5's data.
            if (TryGetNextInGroup(group1Stages, currentStageResourceIndex, out displayName, out difficultyStars, out stageResourceIndex))
            {
                return true;
            }

            return TryGetNextInGroup(group2Stages, currentStageResourceIndex, out displayName, out difficultyStars, out stageResourceIndex);
        }

        private static bool TryGetNextInGroup(
            MinhwaStageSlideData[] stages,
            int currentStageResourceIndex,
            out string displayName,
            out int difficultyStars,
            out int stageResourceIndex)
        {
            displayName = string.Empty;
            difficultyStars = 0;
            stageResourceIndex = 0;

            if (stages == null || stages.Length == 0)
                return false;

            for (int i = 0; i < stages.Length; i++)
            {
                var current = stages[i];
                // Only the first entry carrying the index counts, and null entries are skipped.
                if (current == null || current.stageResourceIndex != currentStageResourceIndex)
                    continue;

                int nextIndex = i + 1;
                // If the match is last in the group or has a null successor, this group's search
                // ends with false instead of continuing.
                if (nextIndex >= stages.Length)
                    return false;

                var next = stages[nextIndex];
                if (next == null)
                    return false;

                displayName = next.displayName ?? string.Empty;
                difficultyStars = next.difficultyStars;
                stageResourceIndex = next.stageResourceIndex;
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// 슬라이더에 전달되는 그림 한 장의 정보.
    /// </summary>
    [Serializable]
    public class MinhwaStageSlideData
    {
        /// <summary>
        /// ApplyThumbnail clamps negative numbers to 0 when building the path, and
        /// ApplySettingLines stores at least 0.
        /// </summary>
        [Tooltip("Resources 경로의 Stage 번호 (0 = MinhwaPuzzle/Stages/Stage0)")]
        public int stageResourceIndex;
        /// <summary>
        /// These defaults hold only for entries created in the Inspector, because ApplySettingLines
        /// sets all three fields.
        /// </summary>
        [Tooltip("화면에 표시할 그림 이름")]
        public string displayName = "스테이지";
        [Tooltip("난이도(별 개수). 1~5 권장")]
        public int difficultyStars = 3;
    }


    /// <summary>
    /// 선택 패널 슬라이더의 각 슬롯에 배치되는 UI.
    /// <see cref="SetData"/>로 그림 정보를 받고,
    /// <c>stageThumbnail</c> Image의 <c>RectTransform.sizeDelta</c>를 스프라이트 비율에 맞게 조정합니다.
    /// </summary>
    public class MinhwaStageSlideUI : MonoBehaviour
    {
        /// <summary>
        /// Shown by PointerEnter, hidden by PointerExit, and hidden again whenever SetData runs.
        /// </summary>
        public GameObject overlayPanel;
        private const string StagePathPrefix = "MinhwaPuzzle/Stages/Stage";

        public Image stageThumbnail;
        public Image thumbnailFrame;

        /// <summary>한 줄에 맞출 때 부모 폭을 못 읽으면 사용</summary>
        [Tooltip("부모가 없거나 크기 0일 때 썸네일 최대 가로·세로 (픽셀)")]
        public float thumbnailMaxWidth = 700f;
        public float thumbnailMaxHeight = 600f;
        /// <summary>
        /// Read by MinhwaStageSelectPanel.RefreshCurrentSlideInfo to fill the current slide's label
        /// and stars.
        /// </summary>
        public string DisplayName { get; private set; } = string.Empty;
        public int DifficultyStars { get; private set; }

        /// <summary>
        /// Kept so ReapplyFromStored can reload the thumbnail without new data.
        /// </summary>
        public int StageResourceIndex { get; private set; }

        /// <summary>Resources 스프라이트는 유지되므로 슬롯 재생성 시 캐시로 재로드 비용을 줄입니다.</summary>
        private static readonly Dictionary<int, Sprite> ThumbnailCache = new Dictionary<int, Sprite>();

        public void PointerEnter()
        {
            if (overlayPanel != null)
                overlayPanel.SetActive(true);
        }
        public void PointerExit()
        {
            if (overlayPanel != null)
                overlayPanel.SetActive(false);
        }

        public void SetData(
            string displayName,
            int difficultyStars,
            int stageResourceIndex)
        {
            // Null names are stored as empty strings, which keeps the label refresh free of nulls.
            DisplayName = displayName ?? string.Empty;
            DifficultyStars = difficultyStars;
            StageResourceIndex = stageResourceIndex;
            ApplyThumbnail(StageResourceIndex);
            if (overlayPanel != null)
                overlayPanel.SetActive(false);
        }

        /// <summary>이미 <see cref="StageResourceIndex"/>가 채워진 뒤 Inspector에 Image를 넣었을 때 등 썸네일만 다시 적용합니다.</summary>
        public void ReapplyFromStored()
        {
            ApplyThumbnail(StageResourceIndex);
        }

        private void ApplyThumbnail(int stageResourceIndex)
        {
            if (stageThumbnail == null)
                return;

            // Resources/MinhwaPuzzle/Stages/Stage{n}/final
            if (!ThumbnailCache.TryGetValue(stageResourceIndex, out Sprite sprite) || sprite == null)
            {
                // Null load results are cached too, but the sprite == null test forces another
                // load on the next call. The cache key is the raw index, while the path clamps it
                // to 0 or more.
                string thumbPath = $"{StagePathPrefix}{Mathf.Max(0, stageResourceIndex)}" + "/final";
                sprite = Resources.Load<Sprite>(thumbPath);
                ThumbnailCache[stageResourceIndex] = sprite;
            }

            // A missing sprite still clears the Image but leaves its size unchanged.
            stageThumbnail.sprite = sprite;
            if (sprite == null)
                return;

            RectTransform rt = stageThumbnail.rectTransform;
            RectTransform parentRt = rt.parent as RectTransform;
            float boundMaxW = thumbnailMaxWidth;
            float boundMaxH = thumbnailMaxHeight;
            // A parent rect larger than 1 unit on an axis replaces that Inspector bound. Abs keeps
            // a negative rect size from producing negative bounds.
            if (parentRt != null)
            {
                float pw = Mathf.Abs(parentRt.rect.width);
                float ph = Mathf.Abs(parentRt.rect.height);
                if (pw > 1f) boundMaxW = pw;
                if (ph > 1f) boundMaxH = ph;
            }
            

            float w = sprite.rect.width;
            float h = sprite.rect.height;
            // Near-zero sprite sizes return before any division.
            if (w < 0.01f || h < 0.01f)
                return;

            float cw, ch;

            // Fits the sprite inside the bounds while keeping its aspect ratio: the longer side
            // fills its bound first, then both sides shrink if the other one overflows. With
            // bounds 700x600, 1000x500 gives 700x350 and 400x1000 gives 240x600. 1000x900 first
            // gives 700x630, then 666.7x600.
            if (w >= h)
            {
                cw = boundMaxW;
                ch = h * (boundMaxW / w);
                if (ch > boundMaxH)
                {
                    ch = boundMaxH;
                    cw = w * (boundMaxH / h);
                }
            }
            else
            {
                ch = boundMaxH;
                cw = w * (boundMaxH / h);
                if (cw > boundMaxW)
                {
                    cw = boundMaxW;
                    ch = h * (boundMaxW / w);
                }
            }

            rt.sizeDelta = new Vector2(cw, ch);
            // The frame is sized to match the fitted thumbnail.
            if (thumbnailFrame != null)
                thumbnailFrame.rectTransform.sizeDelta = rt.sizeDelta;
        }

    }

    
}
