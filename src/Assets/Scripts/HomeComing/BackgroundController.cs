/*
 * Scrolls two side-by-side UI tiles to the left at scrollSpeed pixels per second while scrolling
 * is on. When a tile has moved a full tile width off to the left, it is placed right after the
 * other tile, which gives an endless strip. Awake caches the RectTransforms and the tile width,
 * and StartScrolling, StopScrolling and SetScrollSpeed control what Update does.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HomeComing
{
    public class BackgroundController : MonoBehaviour
    {
        [Header("배경 오브젝트 (동일 이미지 2개, 이어 붙인 형태)")]
        public GameObject[] backgroundObjects;

        [Header("스크롤 설정")]
        [SerializeField] float scrollSpeed = 100f; // 픽셀 단위 초당 이동속도

        private RectTransform[] backgroundRects;
        /// <summary>
        /// Only tile 0's width is measured, and both tiles are moved and wrapped by this one value.
        /// </summary>
        private float tileWidth;
        private bool isScrolling = false;

        void Awake()
        {
            // With fewer than two objects, backgroundRects stays null, so Update does nothing.
            // Only the first two elements are ever used.
            if (backgroundObjects == null || backgroundObjects.Length < 2)
            {
                return;
            }

            // RectTransform 캐시
            backgroundRects = new RectTransform[2];
            for (int i = 0; i < 2; i++)
            {
                if (backgroundObjects[i] != null)
                    backgroundRects[i] = backgroundObjects[i].GetComponent<RectTransform>();
            }

            // 타일 너비 측정
            if (backgroundRects[0] != null)
                tileWidth = backgroundRects[0].rect.width;
        }

        public void StartScrolling()
        {
            isScrolling = true;
        }

        public void StopScrolling()
        {
            isScrolling = false;
        }

        public void SetScrollSpeed(float speed)
        {
            scrollSpeed = speed;
        }

        void Update()
        {
            if (!isScrolling || backgroundRects == null) return;
            if (backgroundRects[0] == null || backgroundRects[1] == null) return;

            // The step scales with frame time: at a speed of 100 and 0.02 s per frame, each tile
            // moves 2 pixels.
            float moveDelta = scrollSpeed * Time.deltaTime;

            // 두 오브젝트를 한꺼번에 이동 (캐릭터는 고정)
            for (int i = 0; i < 2; i++)
            {
                Vector2 pos = backgroundRects[i].anchoredPosition;
                pos.x -= moveDelta;
                backgroundRects[i].anchoredPosition = pos;
            }

            // 무한 스크롤 루프: 화면 밖으로 벗어난 타일을 바로 붙이기
            for (int i = 0; i < 2; i++)
            {
                // Example: with tileWidth 1920 and tiles at -1921 and -1 after the move, tile 0
                // goes to -1 + 1920 = 1919. That meets tile 1's right edge exactly, so the 1-pixel
                // overshoot does not open a gap.
                if (backgroundRects[i].anchoredPosition.x <= -tileWidth)
                {
                    int other = 1 - i;
                    Vector2 pos = backgroundRects[i].anchoredPosition;
                    pos.x = backgroundRects[other].anchoredPosition.x + tileWidth;
                    backgroundRects[i].anchoredPosition = pos;
                }
            }
        }
    }
}
