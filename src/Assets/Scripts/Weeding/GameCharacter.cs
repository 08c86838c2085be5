/*
 * Moves a UI character inside its canvas every frame from keys and an on-screen joystick, keeps it
 * out of a central band above a set height, and plays a cutting animation on demand. Both input
 * handlers run in each Update, so their movements add up. Trigger callbacks keep a duplicate-free
 * list of overlapping weeds, which OnCuttingWeed passes to the play panel and then empties.
 * GamePlay calls ResetPosition for a new game and SetMoveable to freeze or release the character.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Weeding
{
    public class GameCharacter : MonoBehaviour
    {
        public float moveSpeed = 500f;
        public Animator animator;
        public UltimateJoystick joystick;

        private RectTransform characterRect;
        private Vector2 characterStartPosition;
        /// <summary>
        /// Weeds the trigger collider currently overlaps, each held once.
        /// </summary>
        private List<GameObject> currentWeeds = new List<GameObject>();
        private bool isAnimating = false;
        private RectTransform canvasRect;

        /// <summary>
        /// These define a band 1200 wide centred on x = 70 in anchored coordinates: inside it the
        /// character may rise only to y = -130, and outside it to y = 120.
        /// </summary>
        private float centerAreaWidth = 1200f;  // 중앙 영역의 폭
        private float centerOffsetX = 70f;      // 좌우 오프셋
        private float centerMaxY = -130f;       // 중앙 영역 상한선
        private float sideMaxY = 120f;          // 좌우 영역 상한선

        private void Start()
        {
            characterRect = GetComponent<RectTransform>();
            // Captured once so that ResetPosition can return here at every new game.
            characterStartPosition = characterRect.anchoredPosition;
            animator = GetComponent<Animator>();
            canvasRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        }

        private void Update()
        {
            HandleMovement_joystick();
            HandleMovement();
            HandleAnimation();
        }

        /// <summary>
        /// With x = 500 the adjusted x is 430, inside the 600 half-width, so the cap is -130; with
        /// x = 700 it is 630, so the cap is 120.
        /// </summary>
        float GetMaxYPosition()
        {
            // 캐릭터의 현재 X 위치에 offset 적용
            float adjustedX = characterRect.anchoredPosition.x - centerOffsetX;

            // 중앙 영역의 절반 너비
            float centerHalfWidth = centerAreaWidth / 2f;

            // offset이 적용된 X 위치가 중앙 영역 내에 있는지 확인
            if (Mathf.Abs(adjustedX) < centerHalfWidth)
            {
                return centerMaxY;
            }

            // 중앙 영역 밖에서는 좌우 제한 라인 반환
            return sideMaxY;
        }

        /// <summary>
        /// Refuses a sideways step into the band while the character stands above the band's cap.
        /// At y = 0, a move to x = 660 gives |590| &lt; 600 and is refused.
        /// </summary>
        bool CanMoveToPosition(Vector2 newPosition)
        {
            float centerHalfWidth = centerAreaWidth / 2f;
            bool isInCenterArea = Mathf.Abs(newPosition.x - centerOffsetX) < centerHalfWidth;

            // 현재 Y값이 centerMaxY 이상이고, X좌표가 중앙 영역 내에 있는 경우
            if (characterRect.anchoredPosition.y > centerMaxY && isInCenterArea)
            {
                // 허용되지 않는 이동
                return false;
            }

            return true;
        }

        /// <summary>
        /// X moves are checked against the band and clamped to half the canvas width on each side.
        /// Y moves are clamped between a fixed floor of -400 and the cap from GetMaxYPosition,
        /// which is taken before this frame's moves.
        /// </summary>
        void HandleMovement()
        {
            float maxX = canvasRect.rect.width / 2;
            float maxY = GetMaxYPosition();

            Vector2 newPos = characterRect.anchoredPosition;

            // 좌우 제한을 적용하여 x 이동
            if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
            {
                newPos += Vector2.left * Time.deltaTime * moveSpeed;
                if (CanMoveToPosition(newPos))
                {
                    // Only x changes here, so a refused or clamped step never alters y.
                    characterRect.anchoredPosition = new Vector2(Mathf.Max(-maxX, newPos.x), characterRect.anchoredPosition.y);
                }
            }

            if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
            {
                newPos += Vector2.right * Time.deltaTime * moveSpeed;
                if (CanMoveToPosition(newPos))
                {
                    characterRect.anchoredPosition = new Vector2(Mathf.Min(maxX, newPos.x), characterRect.anchoredPosition.y);
                }
            }

            if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
            {
                characterRect.anchoredPosition += Vector2.up * Time.deltaTime * moveSpeed;
                characterRect.anchoredPosition = new Vector2(characterRect.anchoredPosition.x, Mathf.Min(maxY, characterRect.anchoredPosition.y));
            }

            if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
            {
                characterRect.anchoredPosition += Vector2.down * Time.deltaTime * moveSpeed;
                characterRect.anchoredPosition = new Vector2(characterRect.anchoredPosition.x, Mathf.Max(-400f, characterRect.anchoredPosition.y));
            }
        }

        /// <summary>
        /// Applies the same rules as HandleMovement, but each step is scaled by the axis magnitude,
        /// so half deflection at speed 500 moves 250 units per second.
        /// </summary>
        void HandleMovement_joystick()
        {
            float maxX = canvasRect.rect.width / 2;
            float maxY = GetMaxYPosition();

            Vector2 newPos = characterRect.anchoredPosition;

            // 좌우 제한을 적용하여 x 이동
            if (joystick.GetHorizontalAxis() < 0) //Left
            {
                newPos += Vector2.left * Time.deltaTime * moveSpeed * Mathf.Abs(joystick.GetHorizontalAxis());
                if (CanMoveToPosition(newPos))
                {
                    characterRect.anchoredPosition = new Vector2(Mathf.Max(-maxX, newPos.x), characterRect.anchoredPosition.y);
                }
            }

            if (joystick.GetHorizontalAxis() > 0) //Right
            {
                newPos += Vector2.right * Time.deltaTime * moveSpeed * Mathf.Abs(joystick.GetHorizontalAxis());
                if (CanMoveToPosition(newPos))
                {
                    characterRect.anchoredPosition = new Vector2(Mathf.Min(maxX, newPos.x), characterRect.anchoredPosition.y);
                }
            }

            if (joystick.GetVerticalAxis() > 0) //Up
            {
                characterRect.anchoredPosition += Vector2.up * Time.deltaTime * moveSpeed * Mathf.Abs(joystick.GetVerticalAxis());
                characterRect.anchoredPosition = new Vector2(characterRect.anchoredPosition.x, Mathf.Min(maxY, characterRect.anchoredPosition.y));
            }

            if (joystick.GetVerticalAxis() < 0) //Down
            {
                characterRect.anchoredPosition += Vector2.down * Time.deltaTime * moveSpeed * Mathf.Abs(joystick.GetVerticalAxis());
                characterRect.anchoredPosition = new Vector2(characterRect.anchoredPosition.x, Mathf.Max(-400f, characterRect.anchoredPosition.y));
            }
        }

        private void HandleAnimation()
        {
            // isAnimating keeps Space and the play button from restarting the clip midway.
            if (Input.GetKeyDown(KeyCode.Space) && !isAnimating)
            {
                StartCoroutine(PlayWeedingAnimation());
            }
        }

        public void OnPlayButton()
        {
            if (!isAnimating)
            {
                StartCoroutine(PlayWeedingAnimation());
            }
        }

        /// <summary>
        /// Rebind returns the animator to its default pose, and disabling it keeps that pose until
        /// PlayWeedingAnimation enables it again.
        /// </summary>
        public void ResetPosition()
        {
            characterRect.anchoredPosition = characterStartPosition;

            // 애니메이터 상태 초기화
            animator.Rebind(); // 초기 상태로 강제 복원
            animator.enabled = false; // 비활성화 상태
        }

        private System.Collections.IEnumerator PlayWeedingAnimation()
        {
            // The flag stays set until the clip length has passed and the animator is switched off
            // again.
            isAnimating = true;
            animator.enabled = true;

            // 잡초 제거 애니메이션
            animator.Play("PlayAni", -1, 0f);  // Start from frame 0
            yield return null; // Play는 다음 프레임에 상태를 바꿈

            // 애니메이션 종료 대기 
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);

            // 애니메이션 끝나고 Idle 상태로 복귀
            animator.enabled = false;

            isAnimating = false;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // The Contains check stops a weed from being listed twice.
            if (other.CompareTag("Weed") && !currentWeeds.Contains(other.gameObject))
            {       // for loop으로 다수 잡초 제거 가능    
                currentWeeds.Add(other.gameObject);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.CompareTag("Weed"))
            {
                currentWeeds.Remove(other.gameObject);
            }
        }

        /// <summary>
        /// Returns true if at least one weed was passed to the play panel. Looping over the copy
        /// keeps enumeration valid if currentWeeds changes during those calls, and clearing
        /// afterwards stops a later call from passing the same weeds again.
        /// </summary>
        public bool OnCuttingWeed()
        {
            if (currentWeeds.Count > 0)
            {
                foreach (var weed in currentWeeds.ToList()) // ToList로 복사본 생성
                {
                    GameManager.instance.playPanel.OnCuttingWeed(weed);
                }
                currentWeeds.Clear(); // 수집된 잡초 초기화
                return true;
            }

            return false;
        }

        /// <summary>
        /// False disables this component, which stops Update and with it all key and joystick
        /// handling, and zeroes the Rigidbody2D velocity; a Rigidbody2D must be on the same object.
        /// </summary>
        public void SetMoveable(bool canMove)
        {
            this.enabled = canMove;
            if (!canMove) GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }
    }
}
