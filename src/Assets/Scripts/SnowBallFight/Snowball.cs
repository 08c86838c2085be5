using UnityEngine;
using UnityEngine.UI;

namespace SnowBallFight
{
    /// <summary>
    /// 눈뭉치 UI 컴포넌트
    /// </summary>
    public class Snowball : MonoBehaviour
    {
        // 눈뭉치 속도
        private float speed;
        
        // 눈뭉치 방향 (정규화된 벡터)
        private Vector2 direction;
        
        // 참조
        private RectTransform rectTransform;
        private RectTransform gameArea;
        private GamePlay gameController;
        
        // 상태
        private bool isDestroyed;
        
        // 이미지 컴포넌트
        public Image snowballImage;
        // 눈뭉치 이미지 변경을 위한 스프라이트 배열
        public Sprite[] snowballSprites;
        
        // 충돌 감지를 위한 컴포넌트
        private BoxCollider2D boxCollider;
        
        /// <summary>
        /// 눈뭉치 초기화
        /// </summary>
        public void Initialize(float speed, Vector2 direction, RectTransform gameArea, GamePlay controller)
        {
            this.speed = speed;
            // Normalizing makes speed alone set the units per second. A zero direction stays zero,
            // so the snowball never moves or leaves the area.
            this.direction = direction.normalized;
            this.gameArea = gameArea;
            this.gameController = controller;
            
            rectTransform = GetComponent<RectTransform>();
            isDestroyed = false;
            
            // 이미지 랜덤으로 변경
            if (snowballImage != null && snowballSprites != null && snowballSprites.Length > 0)
            {
                int randomIndex = Random.Range(0, snowballSprites.Length);
                snowballImage.sprite = snowballSprites[randomIndex];
            }
            
            // 충돌체 컴포넌트 확인
            boxCollider = GetComponent<BoxCollider2D>();
            if (boxCollider == null)
            {
                // Only a collider added here is made a trigger. An existing collider keeps its own
                // setting.
                boxCollider = gameObject.AddComponent<BoxCollider2D>();
                boxCollider.isTrigger = true;
            }
            
            // 충돌체 크기 설정 (눈뭉치의 실제 크기에 맞게)
            if (boxCollider != null && rectTransform != null)
            {
                // The size is taken once here, so later layout changes do not resize the collider.
                boxCollider.size = rectTransform.rect.size;
            }
        }
        
        void Update()
        {
            // A snowball that is not yet initialized, or already removed, does nothing.
            if (isDestroyed || gameArea == null)
            {
                return;
            }
            
            // 게임이 빙결 상태면 이동 중지
            if (gameController != null && gameController.IsFrozen())
            {
                // While frozen, both movement and the out-of-bounds check pause.
                return;
            }
            
            // 이동
            Vector2 position = rectTransform.anchoredPosition;
            // Scaling by deltaTime keeps the speed the same at any frame rate.
            position += direction * speed * Time.deltaTime;
            
            // 위치 업데이트
            rectTransform.anchoredPosition = position;
            
            // 게임 영역을 벗어났는지 확인
            if (IsOutOfBounds())
            {
                DestroySnowball();
            }
        }
        
        /// <summary>
        /// 눈뭉치가 게임 영역을 벗어났는지 확인
        /// </summary>
        private bool IsOutOfBounds()
        {
            if (gameArea == null)
            {
                return true;
            }
            
            Vector2 position = rectTransform.anchoredPosition;
            float areaWidth = gameArea.rect.width;
            float areaHeight = gameArea.rect.height;
            // The area's anchoredPosition is treated as its centre. This test only holds if the
            // snowball's position is in the same space.
            Vector2 areaCenter = gameArea.anchoredPosition;
            
            // 여유 공간을 두어 완전히 영역을 벗어났을 때만 소멸
            float margin = Mathf.Max(Mathf.Max(rectTransform.rect.width, rectTransform.rect.height), 100f);
            
            if (position.x < areaCenter.x - areaWidth/2 - margin || 
                position.x > areaCenter.x + areaWidth/2 + margin ||
                position.y < areaCenter.y - areaHeight/2 - margin || 
                position.y > areaCenter.y + areaHeight/2 + margin)
            {
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// 눈뭉치 소멸
        /// </summary>
        private void DestroySnowball()
        {
            if (isDestroyed)
            {
                return;
            }
            
            // The flag is set before notifying, so GamePlay is told only once, even on a
            // re-entrant call.
            isDestroyed = true;
            
            // GamePlay에 소멸 알리기
            if (gameController != null)
            {
                gameController.OnSnowballDestroyed(this);
            }
        }
    }
} 
