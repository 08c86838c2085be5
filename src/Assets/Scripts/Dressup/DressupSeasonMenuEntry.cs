/*
 * Turns each season icon into a two-step control. Clicking the icon's own Button shows only that
 * season's "selected" child across every enabled entry. The Button inside that child then confirms
 * the season through the linked DressupGamePlay. Entries share a static registry: each entry adds
 * itself in OnEnable and removes itself in OnDisable, and ShowOnly and HideAllSelectedVisuals walk
 * that registry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dressup
{
    /// <summary>
    /// 계절 선택 아이콘 1개. 클릭: 해당 계절의 selected만 표시, selected 하위 버튼 클릭: 계절 확정.
    /// </summary>
    public class DressupSeasonMenuEntry : MonoBehaviour, IPointerEnterHandler
    {
        const string SelectedChildName = "selected";

        /// <summary>
        /// Holds only entries that are currently enabled, so ShowOnly and HideAllSelectedVisuals
        /// skip disabled icons.
        /// </summary>
        static readonly List<DressupSeasonMenuEntry> RegisteredEntries = new List<DressupSeasonMenuEntry>(4);

        public DressupSeason season;

        GameObject _selectedRoot;
        Button _confirmButton;
        Button _previewButton;

        public DressupGamePlay play;

        void OnEnable()
        {
            RegisterEntry();
        }

        void OnDisable()
        {
            // Because the highlight is hidden on disable, a re-enabled icon never comes back
            // highlighted.
            UnregisterEntry();
            if (_selectedRoot != null)
            {
                _selectedRoot.SetActive(false);
            }
        }

        void Awake()
        {
            Transform child = transform.Find(SelectedChildName);
            if (child != null)
            {
                _selectedRoot = child.gameObject;
                _selectedRoot.SetActive(false);
                // Takes the first Button under "selected". The search includes inactive objects
                // because the child was just deactivated.
                _confirmButton = _selectedRoot.GetComponentInChildren<Button>(true);
            }

            _previewButton = GetComponent<Button>();
            if (_previewButton != null)
            {
                // Removing before adding ensures the handler is attached only once, even if it was
                // already present.
                _previewButton.onClick.RemoveListener(OnClickPreview);
                _previewButton.onClick.AddListener(OnClickPreview);
            }

            if (_confirmButton != null)
            {
                _confirmButton.onClick.RemoveListener(OnClickConfirm);
                _confirmButton.onClick.AddListener(OnClickConfirm);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void SetSelectedVisual(bool active)
        {
            if (_selectedRoot != null)
            {
                _selectedRoot.SetActive(active);
            }
        }

        public static void ShowOnly(DressupSeason season)
        {
            for (int i = 0; i < RegisteredEntries.Count; i++)
            {
                var entry = RegisteredEntries[i];
                if (entry == null)
                {
                    continue;
                }

                entry.SetSelectedVisual(entry.season == season);
            }
        }

        public static void HideAllSelectedVisuals()
        {
            for (int i = 0; i < RegisteredEntries.Count; i++)
            {
                if (RegisteredEntries[i] != null)
                {
                    RegisteredEntries[i].SetSelectedVisual(false);
                }
            }
        }

        void RegisterEntry()
        {
            // Contains keeps each entry in the list at most once.
            if (!RegisteredEntries.Contains(this))
            {
                RegisteredEntries.Add(this);
            }
        }

        void UnregisterEntry()
        {
            RegisteredEntries.Remove(this);
        }

        void OnClickPreview()
        {
            ShowSelectedPreview();
        }

        void ShowSelectedPreview()
        {
            ShowOnly(season);
        }

        void OnClickConfirm()
        {
            // A season outside these four cases does nothing. play must be assigned for any of
            // these calls to run.
            switch (season)
            {
                case DressupSeason.Spring:
                    play.OnConfirmSeasonSpring();
                    break;
                case DressupSeason.Summer:
                    play.OnConfirmSeasonSummer();
                    break;
                case DressupSeason.Autumn:
                    play.OnConfirmSeasonAutumn();
                    break;
                case DressupSeason.Winter:
                    play.OnConfirmSeasonWinter();
                    break;
            }
        }
    }
}
