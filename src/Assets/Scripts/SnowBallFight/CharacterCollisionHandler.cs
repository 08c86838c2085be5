using UnityEngine;

namespace SnowBallFight
{
    /// <summary>
    /// 캐릭터에 부착하는 충돌 감지 핸들러
    /// Trigger 콜라이더로 Snowball과의 충돌 감지
    /// </summary>
    public class CharacterCollisionHandler : MonoBehaviour
    {
        private GamePlay gameController;
        
        // 충돌 쿨다운 (같은 프레임에 여러 눈뭉치 처리 방지)
        private float lastCollisionTime = 0f;
        /// <summary>
        /// Hits within 0.5 s of the last handled one are ignored. Because lastCollisionTime starts
        /// at 0, hits before Time.time reaches 0.5 are ignored too.
        /// </summary>
        private float collisionCooldown = 0.5f;

        public void Initialize(GamePlay controller)
        {
            gameController = controller;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // 눈뭉치 확인
            Snowball snowball = other.GetComponent<Snowball>();
            if (snowball == null)
            {
                return;
            }

            // 쿨다운 확인 (같은 프레임에 여러 번 처리 방지)
            if (Time.time - lastCollisionTime < collisionCooldown)
            {
                return;
            }

            // 캐릭터로 충돌 이벤트 전달
            if (gameController != null)
            {
                gameController.OnCharacterHit(snowball);
                // The cooldown starts only when a controller is set.
                lastCollisionTime = Time.time;
            }
        }
    }
}
