/*
 * Lays out one slide per stage in a row inside content and slides content sideways so the viewport
 * shows one at a time. InitializeFromSlideData replaces the old slides and jumps to the first
 * without animation. The previous and next buttons step the index through GoToSlide, which clamps
 * it, moves content, sets which buttons can be pressed and raises onSlideIndexChanged.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MinhwaPuzzle
{
    /// <summary>
    /// 그림 슬롯을 가로로 이어 붙인 Content를 이전/다음 버튼으로 한 장씩 밀어 보여주는 슬라이더.
    /// - Viewport 너비 = 슬롯 한 장 너비, Content 자식으로 슬롯 프리팹이 생성됩니다.
    /// </summary>
    public class DOTweenImageSlider : MonoBehaviour
    {
        [Header("레이아웃")]
        [Tooltip("슬롯 프리팹 (MinhwaStageSlideUI)")]
        public MinhwaStageSlideUI slidePrefab;
        [Tooltip("마스크된 뷰포트(너비 = 슬롯 한 장 너비)")]
        public RectTransform viewport;
        [Tooltip("슬롯이 가로로 생성되는 컨텐츠")]
        public RectTransform content;

        [Header("이동")]
        [Tooltip("0이면 즉시 이동")]
        public float slideDuration = 0.3f;
        public Button previousButton;
        public Button nextButton;

        public UnityEvent onSlideIndexChanged = new UnityEvent();
        /// <summary>
        /// Index i holds the slide for stages[i], placed at x = i × viewport width, e.g. x = 1600
        /// for i = 2 with a width of 800.
        /// </summary>
        public List<MinhwaStageSlideUI> slideUIs = new List<MinhwaStageSlideUI>();
        public int totalImages;

        public int CurrentIndex { get; private set; }

        private void Awake()
        {
            if (previousButton != null)
            {
                previousButton.onClick.AddListener(OnPrevious);
            }

            if (nextButton != null)
            {
                nextButton.onClick.AddListener(OnNext);
            }
        }

        /// <summary>그룹의 그림 목록으로 슬롯을 다시 만들고 첫 장으로 이동</summary>
        public void InitializeFromSlideData(MinhwaStageSlideData[] stages)
        {
            // Clearing the old slides keeps a second call from stacking new slides on top of old
            // ones.
            foreach (MinhwaStageSlideUI old in slideUIs)
            {
                if (old != null)
                {
                    Destroy(old.gameObject);
                }
            }
            slideUIs.Clear();

            float width = viewport.rect.width;
            for (int i = 0; i < stages.Length; i++)
            {
                MinhwaStageSlideUI slide = Instantiate(slidePrefab, content);
                slide.GetComponent<RectTransform>().anchoredPosition = new Vector2(i * width, 0f);
                slide.SetData(stages[i].displayName, stages[i].difficultyStars, stages[i].stageResourceIndex);
                slideUIs.Add(slide);
            }

            totalImages = stages.Length;
            GoToSlide(0, false);
        }

        private void OnPrevious()
        {
            GoToSlide(CurrentIndex - 1, true);
        }

        private void OnNext()
        {
            GoToSlide(CurrentIndex + 1, true);
        }

        private void GoToSlide(int index, bool animated)
        {
            // Max keeps the upper bound at 0 when there are no slides; with 5 slides, 5 becomes 4
            // and −1 becomes 0.
            CurrentIndex = Mathf.Clamp(index, 0, Mathf.Max(0, totalImages - 1));
            // A width of 800 at index 3 gives x = −2400; the current y is kept.
            Vector2 target = new Vector2(-viewport.rect.width * CurrentIndex, content.anchoredPosition.y);
            // Stops any tween still moving content; SetTarget ties the new tween to the same key,
            // so quick clicks never leave two tweens fighting over it.
            DOTween.Kill(content);
            if (animated && slideDuration > 0f)
            {
                DOTween.To(() => content.anchoredPosition, x => content.anchoredPosition = x, target, slideDuration)
                    .SetTarget(content)
                    .SetEase(Ease.OutQuad);
            }
            else
            {
                content.anchoredPosition = target;
            }

            if (previousButton != null)
            {
                previousButton.interactable = CurrentIndex > 0;
            }

            if (nextButton != null)
            {
                nextButton.interactable = CurrentIndex < totalImages - 1;
            }

            onSlideIndexChanged.Invoke();
        }
    }
}
