using UnityEngine;

namespace JegiKick
{
    /// <summary>
    /// Moves a UI shuttlecock by its anchoredPosition. Update runs a small state machine, and the
    /// Return key kicks it.
    /// </summary>
    public class Jegi : MonoBehaviour
    {
        public float minAmplitude = 500f;    // 최소 진폭
        public float maxAmplitude = 700f;    // 최대 진폭
        public float moveSpeed = 0.25f;   // 기본 이동 속도
        public float fallSpeed = 250f;      // 추락 속도
        public float moveRange = 500f;    // 이동 범위
        public const float RANGE_INCREMENT = 50f; // 범위 증가값

        private RectTransform rectTransform;
        private Canvas canvas;
        private Vector2 initialPosition;
        Vector2 startPosition;
        float targetX;
        float currentTime;
        float journeyLength;

        private enum JegiState
        {
            None,       // 아무 일도 일어나지 않는 상태
            Waiting,    // 1초 대기 상태
            FreeFall,   // 낙하 - 기본 상태
            Moving,     // 목표 지점으로 이동
            Falling     // 실패 시 추락
        }

        private const float PROBABILITY_INCREMENT = 0.02f; // 성공 1회당 증가하는 확률 보너스(2%)

        private JegiState currentState = JegiState.FreeFall;
        private float currentAmplitude;
        private float speedMultiplier = 1f;
        private int successCount = 0;
        private float waitTimer;
        private const float WAIT_TIME = 1f;

        void Start()
        {
        }

        /// <summary>
        /// Only tunes amplitude and speeds. moveRange is left alone, and ResetPosition later forces
        /// moveSpeed back to 0.25.
        /// </summary>
        public void SetSetting(float minAmplitude, float maxAmplitude, float moveSpeed, float fallSpeed)
        {
            this.minAmplitude = minAmplitude;
            this.maxAmplitude = maxAmplitude;
            this.moveSpeed = moveSpeed;
            this.fallSpeed = fallSpeed;
        }

        public void Initialize()
        {
            // RectTransform 컴포넌트 가져오기
            rectTransform = GetComponent<RectTransform>();
            // Canvas 컴포넌트 찾기
            canvas = GetComponentInParent<Canvas>();
            initialPosition = rectTransform.anchoredPosition;

            // 시작 변수들 초기화
            startPosition = initialPosition;
            targetX = initialPosition.x;
            currentState = JegiState.FreeFall;
            waitTimer = 0f;

            if (canvas != null)
            {
                // Canvas의 크기 정보 가져오기
                var scaler = canvas.GetComponent<UnityEngine.UI.CanvasScaler>();
                if (scaler != null)
                {
                    Debug.Log($"Canvas Scaler Mode: {scaler.uiScaleMode}");
                    Debug.Log($"Canvas Scale Factor: {canvas.scaleFactor}");
                }
            }
        }

        void Update()
        {
            // While the manual panel is open, both kicking and movement are frozen.
            if( GameManager.instance.manualPanel.activeSelf)
                return;

            // The kick is read before the state switch, so its new Moving state is handled in the
            // same frame. It is accepted in every state, including None after OnKickFail.
            if (Input.GetKeyDown(KeyCode.Return))
            {
                Kick();
            }
            switch (currentState)
            {
                case JegiState.Waiting:
                    HandleWaiting();
                    break;
                case JegiState.FreeFall:
                case JegiState.Falling:
                    HandleFalling();
                    break;
                case JegiState.Moving:
                    HandleMoving();
                    break;
            }
        }

        private void HandleWaiting()
        {
            waitTimer += Time.deltaTime;
            if (waitTimer >= WAIT_TIME)
            {
                currentState = JegiState.FreeFall;
            }
        }

        private void HandleFalling()
        {
            Vector2 newPosition = rectTransform.anchoredPosition;
            // 아래쪽으로 이동 (-y 방향)
            newPosition.y -= fallSpeed * Time.deltaTime;
            rectTransform.anchoredPosition = newPosition;
        }

        private void HandleMoving()
        {
            // speedMultiplier stretches time. At moveSpeed 0.25 and multiplier 1, normalizedTime
            // reaches 1 after 4 seconds.
            currentTime += Time.deltaTime * speedMultiplier;
            float normalizedTime = Mathf.Clamp01(currentTime * moveSpeed);

            // X축 위치 보간
            float currentX = Mathf.Lerp(startPosition.x, targetX, normalizedTime);

            // Y축 위치 (sin 곡선)
            float currentY = startPosition.y + currentAmplitude * Mathf.Sin(2 * Mathf.PI * normalizedTime);

            // One full sine period per move: the shuttlecock is up by the amplitude at 0.25, at
            // start height at 0.5, down by the amplitude at 0.75, and back at start height at 1.
            rectTransform.anchoredPosition = new Vector2(currentX, currentY);
            // FreeFall takes over next frame. The rotation below is still applied on this final
            // frame.
            if (normalizedTime >= 1f)
            {
                currentState = JegiState.FreeFall;
            }

            // 이동방향 판단 (targetX가 크면 오른쪽, 작으면 왼쪽)
            bool isMovingRight = targetX > startPosition.x;

            // 현재 시점의 sin 값과 약간 이전 시점의 sin 값을 비교하여 방향 판단
            float currentSin = Mathf.Sin(2 * Mathf.PI * normalizedTime);
            // Samples 0.01 earlier in normalized time to tell whether the sine is rising or
            // falling.
            float previousSin = Mathf.Sin(2 * Mathf.PI * (normalizedTime - 0.01f));

            // 증가 중일 때 (내려가는 중)
            if (currentSin > previousSin)
            {
                // 0에서 1로 증가하는 값
                float rotationFactor = currentSin;

                // 0도에서 180도로 회전 (방향에 따라 회전 방향 조정)
                float targetRotation = Mathf.Lerp(0f, 180f, rotationFactor);
                if (isMovingRight)
                {
                    // Negative Z angles spin clockwise, so the spin follows the horizontal
                    // direction.
                    targetRotation = -targetRotation;
                }
                transform.rotation = Quaternion.Euler(0f, 0f, targetRotation);
            }
            else // 감소 중일 때 (올라가는 중)
            {
                // 1에서 0으로 감소하는 값
                float rotationFactor = 1 - Mathf.Abs(currentSin);

                // 180도에서 360도로 회전 (방향에 따라 회전 방향 조정)
                float targetRotation = Mathf.Lerp(180f, 360f, rotationFactor);
                if (isMovingRight)
                {
                    targetRotation = -targetRotation;
                }
                transform.rotation = Quaternion.Euler(0f, 0f, targetRotation);
            }
        }

        public void Kick()
        {
            // 현재 위치 저장
            startPosition = rectTransform.anchoredPosition;
            
            // 성공 횟수에 따른 확률 계산 (0.02f per success, 최대 100%)
            float probabilityBonus = Mathf.Clamp01(successCount * PROBABILITY_INCREMENT);
            float randomValue = Random.value;
            float actualMoveRange;
            
            // 기본 확률 50% + 성공 횟수에 따른 추가 확률
            if (randomValue < 0.5f + probabilityBonus)
            {
                // 큰 범위 선택
                actualMoveRange = Random.Range(moveRange * 0.5f, moveRange);
            }
            else
            {
                // 작은 범위 선택
                actualMoveRange = Random.Range(0f, moveRange * 0.5f);
            }

            // canvas comes from Initialize, so Initialize (or ResetPosition) must run before the
            // first kick.
            float canvasWidth = canvas.GetComponent<RectTransform>().rect.width;
            // 목표 위치 계산 (현재 위치에서 좌우로 이동)
            float x = startPosition.x + (Random.value < 0.5f ? -actualMoveRange : actualMoveRange);
            // Keeps a 100-unit margin from each edge. A 1920-wide canvas allows -860 to 860.
            float minX = -canvasWidth / 2f + 100f;
            float maxX = canvasWidth / 2f - 100f;
            targetX = Mathf.Clamp(x, minX, maxX);

            // 진폭은 최소/최대값 사이에서 랜덤
            currentAmplitude = Random.Range(minAmplitude, maxAmplitude);
            currentTime = 0f;
            currentState = JegiState.Moving;

            // Every kick counts as a success, so each one widens moveRange.
            OnKickSuccess();
        }

        public void OnKickSuccess()
        {
            successCount++;

            // 현재 화면 영역 x값구하기
            float canvasWidth = canvas.GetComponent<RectTransform>().rect.width ;
            float maxRange = (canvasWidth / 2f) - 100f;

            // Grows by 50 per kick, capped at half the canvas width minus 100. With a 1920 width
            // the cap is 860.
            moveRange = Mathf.Min(moveRange + RANGE_INCREMENT, maxRange);
        }

        public void OnKickFail()
        {
            currentState = JegiState.None;
        }

        public void ResetPosition()
        {
            // 이 함수가 Start()보다 먼저 호출되는 경우를 위해 null 체크
            if (rectTransform == null)
            {
                // Initialize records the current anchoredPosition as the home position, so it must
                // first run while the object is still at its start.
                Initialize();
            }

            // 회전값 초기화
            transform.rotation = Quaternion.identity;

            // 위치 초기화
            rectTransform.anchoredPosition = initialPosition;

            // 상태 초기화
            currentState = JegiState.Waiting;  // 1초 대기로 시작
            waitTimer = 0f;
            currentTime = 0f;
            speedMultiplier = 1f;
            moveSpeed = 0.25f;
            currentAmplitude = minAmplitude;
            // Restarts at 300, not at the 500 set by the field initializer.
            moveRange = 300f;
            successCount = 0;
        }
    }
}
