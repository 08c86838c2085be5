using UnityEngine;
using UnityEngine.UI;

namespace SwingJump {
/// <summary>
/// Swings through the sprite frames around the middle frame. The swing widens as power grows and
/// settles back when power is zero.
/// </summary>
public class Character_spr : MonoBehaviour
{
    [SerializeField] private Sprite[] sprites; // 애니메이션 프레임 배열
    [SerializeField] private float minAnimSpeed = 0.5f;
    private float currentAnimSpeed = 0.5f; // 현재 애니메이션 속도
    [SerializeField] private float powerIncreaseRate = 2f; // 초당 파워 증가율
    [SerializeField] private float powerDecreaseRate = 1f; // 초당 파워 감소율
    [SerializeField] private float naturalPowerDecay = 0.5f; // 자연 파워 감소율
    [SerializeField] private float maxPower = 10f; // 최대 파워

    private Image image; // UI Image 컴포넌트
    private float nextFrameTime; // 다음 프레임 전환 시간
    private float power; // 현재 파워
    private bool isForward = true; // 애니메이션 방향 (true: 윗 방향, false: 아래 방향)
    private float currentFrame; // 현재 프레임 (실수형으로 변경)
    private bool isPlaying = false;
    private int basicFrame = 0;

    public float Power
    {
        get { return power; }
    }

    void Start()
    {
        image = GetComponent<Image>();
        if (sprites != null && sprites.Length > 0)
        {
            // The middle sprite is the resting frame. With 9 sprites, basicFrame is 4.
            basicFrame = sprites.Length / 2;
        }
    }

    public void PlayStart()
    {
        if (sprites != null && sprites.Length > 0)
        {
            // Power is not reset here, so a new round starts with whatever power is left.
            isPlaying = true;
            isForward = true;
            currentFrame = basicFrame;
            currentAnimSpeed = minAnimSpeed;
            image.sprite = sprites[Mathf.FloorToInt(currentFrame)];
        }
    }

    void Update()
    {
        if (isPlaying)
        {
            if (sprites != null && sprites.Length > 0)
            {
                // 키 입력에 따른 파워 변경
                bool increasePowerInput = false;

                // A key matching the swing direction pumps power, and the opposite key brakes. The
                // right key is checked first, so when both are held the matching key wins. Either
                // branch skips natural decay.
                if ((isForward == true && Input.GetKey(KeyCode.RightArrow)) || (isForward == false && Input.GetKey(KeyCode.LeftArrow)))
                {
                    power = Mathf.Min(power + powerIncreaseRate * Time.deltaTime, maxPower);
                    increasePowerInput = true;
                }
                else if ((isForward == true && Input.GetKey(KeyCode.LeftArrow)) || (isForward == false && Input.GetKey(KeyCode.RightArrow)))
                {
                    power = Mathf.Max(power - powerDecreaseRate * Time.deltaTime, 0);
                    increasePowerInput = true;
                }

                // 키 입력이 없다면 파워 서서히 감소
                if (increasePowerInput == false)
                {
                    power = Mathf.Max(power - naturalPowerDecay * Time.deltaTime, 0);
                }

                // This replaces minAnimSpeed every frame, so frames always advance every 0.2
                // seconds.
                currentAnimSpeed = 0.2f;

                // 다음 프레임으로 전환
                if (Time.time >= nextFrameTime)
                {
                    // 파워가 0보다 크면 프레임 전환
                    if (power > 0)
                    {
                        // 프레임 이동
                        currentFrame += (isForward ? 1 : -1); // 실수형 유지

                        // 파워에 따른 프레임 범위 설정
                        float framePower = (sprites.Length - basicFrame) * (power / maxPower);
                        // The range is capped to valid indices. With 9 sprites, basicFrame 4 and
                        // power 5 of 10, framePower is 2.5 and the swing spans 1.5..6.5.
                        float maxFrame = Mathf.Min(basicFrame + framePower, sprites.Length - 1);
                        float minFrame = Mathf.Max(basicFrame - framePower, 0);  
                        
                        // Hitting an edge clamps to it and reverses direction. Fractional frames
                        // are floored when picking a sprite.
                        if (currentFrame >= maxFrame)
                        {
                            currentFrame = maxFrame;
                            isForward = false;
                        }
                        else if (currentFrame <= minFrame )
                        {
                            currentFrame = minFrame;
                            isForward = true;
                        }
                    }
                    else
                    {
                        // 파워가 0이면 기본 프레임으로 천천히 이동
                        currentFrame = Mathf.MoveTowards(currentFrame, basicFrame, 0.5f);
                    }

                    // currentFrame을 스프라이트 범위 안으로 유지
                    currentFrame = Mathf.Clamp(currentFrame, 0, sprites.Length - 1);

                    // 이미지 변경
                    image.sprite = sprites[Mathf.FloorToInt(currentFrame)];

                    // 다음 프레임 시간 업데이트
                    nextFrameTime = Time.time + currentAnimSpeed;
                }
            }
        }
    }
}
}
