/*
 * Runs one dress-up round. BeginPlaySession clears the season icons, empties the doll and palette,
 * and shows the season menu. A season entry's confirm button then stores the season on
 * DressupGameManager, hides the menu and calls StartGame, which resets the board again. During
 * play, the queries read the doll's layer slots through dollDropZone, and scoring goes to
 * DressupSeasonScoring with the chosen season. RequestShowResult moves to the Result state only
 * when hair, top and bottom are all worn; otherwise it writes an alert into the shared guide box.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dressup
{
    /// <summary>계절 선택 후 인형에 아이템을 입히는 플레이를 관리하고, 점수·경고 메시지를 안내합니다.</summary>
    public class DressupGamePlay : MonoBehaviour
    {
        /// <summary>
        /// Only the first Awake sets this. Later instances leave it pointing at the first one.
        /// </summary>
        public static DressupGamePlay instance;

        [Tooltip("선택 계절 아이콘. 인덱스 0=봄, 1=여름, 2=가을, 3=겨울.")]
        public GameObject[] selectedSeasonIcons;

        /// <summary>
        /// RequestShowResult shows this when any of the three core slots is empty.
        /// </summary>
        const string MsgCoreRequired = "머리, 상의, 하의는 무조건 선택해야 해요";

        [Header("계절 선택"), Tooltip("플레이 시작 전 계절을 고르는 메뉴. BeginPlaySession 시 활성화됩니다.")]
        public GameObject selectedSeasonMenuPanel;

        [Header("인형"), Tooltip("중앙 인형 Image가 있는 드롭존 (Raycast 대상)")]
        public DressupDollDropZone dollDropZone;

        [Header("팔레트"), Tooltip("비우면 이 오브젝트 하위의 DressupDraggableItem을 모두 초기화 대상으로 씁니다.")]
        public Transform paletteRoot;

        /// <summary>
        /// BeginPlaySession sets this to false and StartGame sets it to true.
        /// </summary>
        bool _gameStarted;
        bool _isManualPaused;

        [Tooltip("경고·힌트(미션 문구) 공용. 하위 TextMeshProUGUI에 메시지를 넣습니다.")]
        public GameObject alertAndHintGuideBox;

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
                Debug.Log($"DressupGamePlay Awake: {instance}");
            }
        }

        /// <summary>플레이 세션 시작 - 계절 메뉴·세션 초기화.</summary>
        public void BeginPlaySession()
        {
            _gameStarted = false;
            _isManualPaused = false;
            ClearSelectedSeasonIcons();
            ResetPlayState();
            InitializeSeasonMenu();
        }

        /// <summary>패널이 닫혀 있어도 호출 가능하도록 시각 초기화 + 표시를 같이 합니다.</summary>
        public void InitializeSeasonMenu()
        {
            ResetSeasonMenuVisuals();
            ShowSeasonMenu();
        }

        public void ShowSeasonMenu()
        {
            if (selectedSeasonMenuPanel != null)
            {
                selectedSeasonMenuPanel.SetActive(true);
            }
        }

        public void HideSeasonMenu()
        {
            if (selectedSeasonMenuPanel != null)
            {
                selectedSeasonMenuPanel.SetActive(false);
            }
        }

        public void OnConfirmSeasonSpring()
        {
            ConfirmSeasonAndStartPlay(DressupSeason.Spring);
        }

        public void OnConfirmSeasonSummer()
        {
            ConfirmSeasonAndStartPlay(DressupSeason.Summer);
        }

        public void OnConfirmSeasonAutumn()
        {
            ConfirmSeasonAndStartPlay(DressupSeason.Autumn);
        }

        public void OnConfirmSeasonWinter()
        {
            ConfirmSeasonAndStartPlay(DressupSeason.Winter);
        }

        void OnPreviewSeason(DressupSeason season)
        {
            DressupSeasonMenuEntry.ShowOnly(season);
        }

        /// <summary>
        /// The order matters. The season is stored on the manager before StartGame clears the
        /// board. The menu's selected highlights are reset so that the next BeginPlaySession opens
        /// with none shown.
        /// </summary>
        void ConfirmSeasonAndStartPlay(DressupSeason season)
        {
            if (DressupGameManager.instance != null)
            {
                // With no manager the season is not stored, but play still starts.
                // IsOutfitCorrectForSelectedSeason then returns false.
                DressupGameManager.instance.SelectSeason(season);
            }

            Debug.Log($"OnConfirmSeason{season}");

            HideSeasonMenu();
            ResetSeasonMenuVisuals();
            StartGame();
        }

        public int GetPlacedCategoryCount()
        {
            if (dollDropZone == null) return 0;
            return dollDropZone.CountOccupiedCategories();
        }

        /// <summary>
        /// Returns null when there is no drop zone, the category has no slot, or the slot is empty.
        /// Callers can treat null as "nothing worn in this category".
        /// </summary>
        public DressupDraggableItem GetPlacedItem(DressupCategory category)
        {
            if (dollDropZone == null || !dollDropZone.TryGetSlot(category, out var slot))
                return null;
            if (slot == null || !slot.IsOccupied) return null;
            return slot.Occupant;
        }

        public Sprite GetPlacedSprite(DressupCategory category)
        {
            var item = GetPlacedItem(category);
            if (item == null) return null;
            var img = item.GetComponent<Image>();
            return img != null ? img.sprite : null;
        }

        /// <summary>
        /// Returns false, rather than throwing, when the manager is missing, no season has been
        /// chosen yet, or no drop zone is assigned.
        /// </summary>
        public bool IsOutfitCorrectForSelectedSeason()
        {
            var gm = DressupGameManager.instance;
            if (gm == null || !gm.HasSelectedSeason || dollDropZone == null)
                return false;
            return DressupSeasonScoring.IsOutfitSuccessful(gm.SelectedSeason, dollDropZone);
        }

        /// <summary>머리·상의·하의 핵심 카테고리.</summary>
        static readonly DressupCategory[] SeasonCheckCategories =
            new DressupCategory[] { DressupCategory.Hair, DressupCategory.Top, DressupCategory.Bottom };

        /// <summary>머리·상의·하의 중 채워진 슬롯 수(0~3).</summary>
        public int CountFilledCoreCategories()
        {
            if (dollDropZone == null) return 0;

            int amount = 0;
            // Counts through GetPlacedItem. For example, hair and bottom worn with no top gives 2.
            for (int i = 0; i < SeasonCheckCategories.Length; i++)
            {
                if (GetPlacedItem(SeasonCheckCategories[i]) != null)
                {
                    amount++;
                }
            }

            return amount;
        }

        public bool HasAllCoreCategoriesFilled()
        {
            // With no drop zone every lookup returns null, so this returns false.
            return GetPlacedItem(DressupCategory.Hair) != null
                && GetPlacedItem(DressupCategory.Top) != null
                && GetPlacedItem(DressupCategory.Bottom) != null;
        }

        /// <summary>주어진 계절 기준 현재 착장의 종합 점수.</summary>
        public int CalculateSeasonOutfitScore(DressupSeason season)
        {
            if (dollDropZone == null) return 0;
            return DressupSeasonScoring.CalculateTotalScore(season, dollDropZone);
        }

        public void StartGame()
        {
            _gameStarted = true;
            _isManualPaused = false;
            ResetPlayState();
        }

        public void ApplySelectedSeasonIcon(DressupSeason season)
        {
            if (selectedSeasonIcons == null) return;

            // The cast relies on the enum value matching the array index (the tooltip gives 0 =
            // spring through 3 = winter). A value beyond the array leaves every icon hidden.
            int idx = (int)season;
            for (int i = 0; i < selectedSeasonIcons.Length; i++)
            {
                if (selectedSeasonIcons[i] != null)
                {
                    selectedSeasonIcons[i].SetActive(i == idx);
                }
            }
        }

        void ClearSelectedSeasonIcons()
        {
            if (selectedSeasonIcons == null) return;

            for (int i = 0; i < selectedSeasonIcons.Length; i++)
            {
                if (selectedSeasonIcons[i] != null)
                {
                    selectedSeasonIcons[i].SetActive(false);
                }
            }
        }

        public void SetManualPaused(bool paused)
        {
            _isManualPaused = paused;
        }

        /// <summary>머리·상의·하의를 채웠을 때만 Result로 갑니다. 아니면 메시지만 남습니다.</summary>
        public void RequestShowResult()
        {
            // This check comes before the state check, so the alert appears even when the game is
            // not in Play.
            if (!HasAllCoreCategoriesFilled())
            {
                ShowAlert(MsgCoreRequired);
                return;
            }

            var gm = DressupGameManager.instance;
            // Moves to Result only from Play. In any other state, or with no manager, nothing
            // changes.
            if (gm != null && gm.currentState == DressupGameManager.GameState.Play)
            {
                gm.SetState(DressupGameManager.GameState.Result);
            }
        }

        /// <summary>
        /// Empties every doll layer first, then sends each palette item that is not on the doll
        /// back home and reactivates it. The IsOnDoll filter runs after ClearAllLayers, so it sees
        /// the state the clear left behind.
        /// </summary>
        public void ResetPlayState()
        {
            if (dollDropZone != null)
            {
                dollDropZone.ClearAllLayers();
            }

            CollectPaletteItems(_paletteScratch);
            for (int i = 0; i < _paletteScratch.Count; i++)
            {
                var item = _paletteScratch[i];
                if (item == null) continue;
                item.ReturnToPaletteHome();
                // Items are gathered including inactive ones, so this shows items that were hidden
                // earlier.
                item.gameObject.SetActive(true);
            }
        }

        public void NotifyItemPlacedOnDoll(DressupDraggableItem item)
        {
        }

        void ResetSeasonMenuVisuals()
        {
            // 모든 selected 자식 숨김
            DressupSeasonMenuEntry.HideAllSelectedVisuals();
        }

        void CollectPaletteItems(List<DressupDraggableItem> results)
        {
            if (results == null)
            {
                return;
            }

            // Cleared first because the caller passes in the shared scratch list.
            results.Clear();
            // Searches paletteRoot when it is assigned, otherwise this object's own hierarchy. The
            // true argument includes inactive children.
            var items = (paletteRoot != null ? paletteRoot : transform)
                .GetComponentsInChildren<DressupDraggableItem>(true);
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] != null && !items[i].IsOnDoll)
                {
                    results.Add(items[i]);
                }
            }
        }

        /// <summary>
        /// Only empties the doll's layers. Unlike ResetPlayState, it does not return or reactivate
        /// palette items.
        /// </summary>
        public void ResetWearingItems()
        {
            if (dollDropZone != null)
            {
                dollDropZone.ClearAllLayers();
            }
        }

        public void ShowAlert(string message)
        {
            if (alertAndHintGuideBox == null) return;

            alertAndHintGuideBox.SetActive(true);
            // Writes to the first TextMeshProUGUI found under the box. If there is none, the box
            // is still shown with its previous text.
            var txt = alertAndHintGuideBox.GetComponentInChildren<TextMeshProUGUI>();
            if (txt != null)
            {
                txt.text = message;
            }
        }

        /// <summary>
        /// ResetPlayState reuses this list through CollectPaletteItems instead of allocating a new
        /// one on each reset.
        /// </summary>
        readonly List<DressupDraggableItem> _paletteScratch = new List<DressupDraggableItem>(32);
    }
}
