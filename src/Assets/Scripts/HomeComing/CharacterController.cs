using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;

namespace HomeComing
{
    public class CharacterController : MonoBehaviour
    {
        [Header("쓰러짐 설정")]
        [SerializeField] float balanceRecoveryRate = 5f; // 밸런스 보정 비율 (속도)
        [SerializeField] float fallAcceleration = 0.5f; // 자동 쓰러짐 가속도 (비교본 참고)
        [SerializeField] float gameStartDelay = 1.0f; // 시작 후 딜레이 시간 (튜토리얼에서 조정)
        [SerializeField] float accelerationRampUpDuration = 3.0f; // 가속도 증가 시간 (게임 시작 후 1초~시작딜레이+n초)
        [SerializeField] Slider fallAccelerationSlider;

        [Header("게임 오버 설정")]
        [SerializeField] float gameOverAngle = 80f; // 게임 오버가 발생하는 각도 (도)

        /// <summary>
        /// Stays in -1..1 after each Update and each input; ±1 maps to ±gameOverAngle and ends the
        /// game.
        /// </summary>
        private float currentTilt = 0f; // 현재 쓰러짐 정도 (-1 ~ 1)
        private float fallDirection = 1f; // 쓰러지는 방향 (1: 오른쪽, -1: 왼쪽)
        private float lastDirectionChangeTime = 0f;
        private float lastInputTime = 0f;
        private float gameStartTime = 0f;
        private bool isGameActive = false;

        public float CurrentTilt => currentTilt;
        public bool IsGameOver { get; set; }

        public void Start()
        {
            if (fallAccelerationSlider != null)
            {
                fallAccelerationSlider.onValueChanged.AddListener(OnFallAccelerationSliderChanged);
                var nav = fallAccelerationSlider.navigation;
                // With navigation turned off, directional navigation input cannot change the
                // slider value.
                nav.mode = Navigation.Mode.None;
                fallAccelerationSlider.navigation = nav;
            }
        }

        public void OnFallAccelerationSliderChanged(float value)
        {
            fallAcceleration = value;
            Debug.Log("쓰러지는 가속도 : " + value.ToString());
            // The value label is taken to be the last TextMeshProUGUI under the slider.
            fallAccelerationSlider.GetComponentsInChildren<TextMeshProUGUI>().ToList().Last().text = string.Format("쓰러짐 강도 : {0:F1}", value);
        }
        /// <summary>
        /// 게임 시작 시 호출
        /// </summary>
        public void StartGame()
        {
            isGameActive = true;
            IsGameOver = false;
            currentTilt = 0f;
            fallDirection = Random.value > 0.5f ? 1f : -1f; // 쓰러지는 방향 랜덤으로 (비교본 참고)
            gameStartTime = Time.time;
            lastDirectionChangeTime = Time.time;
            lastInputTime = Time.time; // 지연용
            transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            // Needs fallAccelerationSlider to be assigned; Start checks it for null but this
            // method does not.
            fallAccelerationSlider.value = fallAcceleration;
            fallAccelerationSlider.GetComponentsInChildren<TextMeshProUGUI>().ToList().Last().text = string.Format("쓰러짐 강도 : {0:F1}", fallAcceleration);
        }

        /// <summary>
        /// 게임 종료 시 호출
        /// </summary>
        public void StopGame()
        {
            isGameActive = false;
            currentTilt = 0f;
            transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        }

        /// <summary>
        /// 왼쪽/오른쪽 입력 처리 (밸런스 보정)
        /// </summary>
        /// <param name="input">입력 값 (-1: 왼쪽, 1: 오른쪽)</param>
        public void ApplyBalanceInput(float input)
        {
            if (!isGameActive || IsGameOver) return;

            // 눌렀으면 타이머 업데이트 (딜레이 리셋용)
            if (Mathf.Abs(input) > 0.1f)
            {
                lastInputTime = Time.time;

                // 쓰러짐 정도 보정
                currentTilt -= input * balanceRecoveryRate * Time.deltaTime;
                currentTilt = Mathf.Clamp(currentTilt, -1f, 1f);
            }
        }

        void Update()
        {
            if (!isGameActive || IsGameOver) return;

            // 게임 시작 딜레이 확인 (비교본 참고)
            float timeSinceStart = Time.time - gameStartTime;
            if (timeSinceStart < gameStartDelay)
            {
                return; // 딜레이 시간 동안 흔들리지 않음
            }

            // 가속도 증가 로직 (비교본 참고)
            float adjustedDelay = timeSinceStart - gameStartDelay;
            float currentAcceleration = fallAcceleration;

            // Ramps linearly from 0 to full strength after the start delay. Example: delay 1, ramp
            // 3, fallAcceleration 0.5; at 2.5 s the multiplier is 0.5 and the acceleration is
            // 0.25.
            if (adjustedDelay < accelerationRampUpDuration)
            {
                // 0에서 목표 가속도까지 점진적으로 증가
                float accelerationMultiplier = adjustedDelay / accelerationRampUpDuration;
                currentAcceleration = fallAcceleration * accelerationMultiplier;
            }

            // EndCanvas와 동일한 로직: 초기 방향 결정 후 계속 전달
            float direction;
            // Near upright the random start direction is used. Past 0.05 the fall follows the
            // current lean, so input can only slow it, never reverse its direction.
            if (Mathf.Abs(currentTilt) < 0.05f)
            {
                // 거의 수직에 가까우면 초기 방향 사용
                direction = fallDirection;
            }
            else
            {
                // 기울어진 방향으로 계속 전달 (왼쪽/오른쪽 버튼 상관없이 한 방향으로 쓰러짐)
                direction = Mathf.Sign(currentTilt);
            }

            // 각속도 = 초당 각도 = currentAcceleration
            // 캐릭터는 한 방향으로 계속 쓰러짐
            currentTilt += direction * currentAcceleration * Time.deltaTime;

            // currentTilt (-1 ~ 1)를 실제 각도로 변환
            float angle = currentTilt * gameOverAngle;

            // 캐릭터 회전
            transform.rotation = Quaternion.Euler(0f, 0f, angle);

            // 게임 오버 체크
            if (Mathf.Abs(currentTilt) >= 1f)
            {
                IsGameOver = true;
            }

            // 쓰러짐 정도를 -1 ~ 1 범위로 제한
            currentTilt = Mathf.Clamp(currentTilt, -1f, 1f);
        }

        /// <summary>
        /// 외부에서 쓰러짐 가속도 설정
        /// </summary>
        /// <param name="acceleration">새로운 가속도 값</param>
        public void SetFallAcceleration(float acceleration)
        {
            // Zero or negative values are ignored and the previous acceleration is kept.
            if (acceleration > 0f)
            {
                fallAcceleration = acceleration;
            }
        }

        /// <summary>
        /// 게임 시작 딜레이 시간 설정 (튜토리얼에서 조정 가능)
        /// </summary>
        /// <param name="delay">딜레이 시간 (초)</param>
        public void SetGameStartDelay(float delay)
        {
            // Zero is allowed and means the fall starts at once.
            if (delay >= 0f)
            {
                gameStartDelay = delay;
            }
        }
        public void SetSettings(float balanceRecoveryRate)
        {
            if (balanceRecoveryRate > 0f)
            {
                this.balanceRecoveryRate = balanceRecoveryRate;
            }
        }
    }
}
