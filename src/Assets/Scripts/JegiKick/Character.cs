/*
 * Moves a UI character left and right each frame from the keyboard axis or an on-screen joystick,
 * and plays one kick animation when asked. A kick opens a short window in `isKicking`. Update
 * closes that window 0.3 seconds later, and other code can read or clear it through `IsKicking`.
 * ResetAnimation holds the animator on the first frame of the kick clip and then disables it, so
 * `IsPlaying` reports false until the next kick turns the animator back on.
 */
using UnityEngine;

namespace JegiKick
{
    public class Character : MonoBehaviour
    {
        public UltimateJoystick joystick;
        public float moveSpeed = 500f;

        private Animator animator;
        private RectTransform rectTransform;
        /// <summary>
        /// Read once in Awake, and Move clamps against this value, so the limit does not follow a
        /// later change in screen size.
        /// </summary>
        private float screenWidth;
        private Vector2 initialPosition;
        private bool isKicking = false;
        private float kickTimer = 0f;
        /// <summary>
        /// Length in seconds of the window during which a kick can hit.
        /// </summary>
        private const float KICK_CHECK_TIME = 0.3f;

        private void Awake()
        {
            animator = GetComponent<Animator>();
            rectTransform = GetComponent<RectTransform>();
            screenWidth = Screen.width;
            initialPosition = rectTransform.anchoredPosition;
            ResetAnimation();
        }

        void Update()
        {
            Move();

            if (isKicking)
            {
                kickTimer += Time.deltaTime;
                if (kickTimer >= KICK_CHECK_TIME)
                {
                    isKicking = false;
                }
            }
        }

        private void Move()
        {
            float horizontal = Input.GetAxis("Horizontal");

            // 터치 컨트롤 조이스틱 버튼을 사용참조
            if (joystick != null && joystick.GetHorizontalAxis() != 0f)
            {
                // The joystick replaces the keyboard value only when it is off centre, so either
                // input can drive the character.
                horizontal = joystick.GetHorizontalAxis();
            }

            Vector2 currentPosition = rectTransform.anchoredPosition;
            float newX = currentPosition.x + (horizontal * moveSpeed * Time.deltaTime);
            float boundary = screenWidth / 2;
            // For example, on a 1080-pixel-wide screen the boundary is 540, so x stays within -540
            // to 540 in anchored units.
            newX = Mathf.Clamp(newX, -boundary, boundary);
            rectTransform.anchoredPosition = new Vector2(newX, currentPosition.y);
        }

        public void PlayKickAnimation()
        {
            Debug.Log("PlayKickAnimation");
            // Ignores a new kick while the clip is still running, so the timer is not restarted
            // mid-kick.
            if(IsPlaying) { return; }

            animator.enabled = true;
            animator.Play("PlayAni", 0, 0f);
            isKicking = true;
            kickTimer = 0f;
        }

        public void ResetAnimation()
        {
            animator.enabled = true;
            // Rebind and Update(0) apply the reset state. Play at time 0 followed by another
            // Update(0) samples the first frame, so that pose shows after the animator is
            // disabled.
            animator.Rebind();
            animator.Update(0f);
            animator.Play("PlayAni", 0, 0f);
            animator.Update(0f);
            animator.enabled = false;
            isKicking = false;
            kickTimer = 0f;
        }

        public void OnReset()
        {
            rectTransform.anchoredPosition = initialPosition;
            ResetAnimation();
        }

        public bool IsKicking 
        { 
            get { return isKicking; } 
            set { isKicking = value; } 
        }

        public bool IsPlaying
        {
            get
            {
                if (animator.enabled)
                {
                    // A normalized time below 1 means the layer-0 clip has not yet passed its end.
                    return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f;
                }
                return false;
            }
        }
    }
}
