/*
 * Simulates the character as a pendulum rotating about z. The first left or right input starts the
 * swing. After that, pushing in the direction of motion adds force, pushing against it brakes, and
 * no input applies light damping, while a gravity term always pulls toward 0°. Space or
 * OnPlayButton launches a Shoes prefab under the canvas, with a velocity built from the current
 * angle and angular speed, and stops play. PlayStart resets the swing for the next attempt.
 */
using System.Transactions;
using UnityEngine;

namespace SwingJump {
public class Character : MonoBehaviour
{    
    [Header("회전 설정")]
    // 신발 각도 계산
    private float maxRotationAngle = 90f;
    private float swingForce = 1f;
    private float naturalDamping = 0.2f;
    private float brakingForce = 2f;
    /// <summary>
    /// This clamp is applied only in the correct-timing branch, before the gravity step.
    /// </summary>
    private float maxAngularVelocity = 4f;
    //신발 자동 점프 관련
    private float baseJumpForceX = 1500f;
    private float baseJumpForceY = 1500f;

    public UltimateJoystick joystick;
    private float currentAngle = 0f;
    private float angularVelocity = 0f;
    private bool isPlaying = false;
    private bool isSwinging = false;

    [Header("점프 설정")]
    public Canvas canvas;
    public GameObject jumpObjectPrefab;
    public Transform spawnPoint;

    void Update()
    {
        if (!isPlaying) return;
        HandleSwingPhysics();
        ApplyRotation();
    }

    private void HandleSwingPhysics()
    {
        // The first input picks the direction, starting at swingForce / 5 = 0.2.
        if (!isSwinging)
        {
            if (Input.GetKey(KeyCode.RightArrow) || joystick.GetHorizontalAxis() > 0)
            {
                isSwinging = true;
                angularVelocity = swingForce / 5f;
            }
            else if (Input.GetKey(KeyCode.LeftArrow) || joystick.GetHorizontalAxis() < 0)
            {
                isSwinging = true;
                angularVelocity = -swingForce / 5f;                
            }
        }
        else
        {
            // The gravity term is zero at 0° and pulls back harder as the angle grows; at 30° it
            // is -4.905.
            float gravityEffect = -9.81f * Mathf.Sin(currentAngle * Mathf.Deg2Rad);

            if (IsCorrectTiming())
            {
                // The push acts as extra acceleration in whatever direction the swing is currently
                // moving.
                float directionForce = swingForce * Mathf.Sign(angularVelocity);
                gravityEffect += directionForce;
                angularVelocity = Mathf.Clamp(angularVelocity, -maxAngularVelocity, maxAngularVelocity);
            }
            else if (IsWrongTiming())
            {
                angularVelocity *= (1 - brakingForce * Time.deltaTime);
            }
            else
            {
                angularVelocity *= (1 - naturalDamping * Time.deltaTime);
            }

            angularVelocity += gravityEffect * Time.deltaTime;
            // The factor of 60 means an angularVelocity of 1 advances about 1° per frame at 60
            // fps.
            currentAngle += angularVelocity * Time.deltaTime * 60f;

            // Space is read only inside the swinging branch, so it does nothing before the swing
            // has started.
            if (Input.GetKeyDown(KeyCode.Space) && isSwinging)
            {
                Jump();
                isPlaying = false;
            }
        }
    }
    /// <summary>
    /// This is the UI counterpart of Space: it launches only when the swing is playing and has
    /// started.
    /// </summary>
    public void OnPlayButton()
    {
        if (!isPlaying) return;
        if (isSwinging)
        {
            Jump();
            isPlaying = false;
        }
    }

    private bool IsCorrectTiming()
    {
        // An angularVelocity of exactly zero never counts as correct, and arrow keys and joystick
        // are each checked.
        return (angularVelocity > 0 && Input.GetKey(KeyCode.RightArrow))
            || (angularVelocity < 0 && Input.GetKey(KeyCode.LeftArrow))
            || (angularVelocity > 0 && joystick.GetHorizontalAxis() > 0)
            || (angularVelocity < 0 && joystick.GetHorizontalAxis() < 0)
            ;
    }

    private bool IsWrongTiming()//잘못된 타이밍 체크 수정
    {
        // Beyond ±90°, opposite input falls through to natural damping instead of braking.
        if (currentAngle >= maxRotationAngle || currentAngle <= -maxRotationAngle)
        {
            return false;
        }

        return (angularVelocity > 0 && Input.GetKey(KeyCode.LeftArrow))
            || (angularVelocity < 0 && Input.GetKey(KeyCode.RightArrow))
            || (angularVelocity > 0 && joystick.GetHorizontalAxis() < 0)
            || (angularVelocity < 0 && joystick.GetHorizontalAxis() > 0)
            ;
    }

    private void ApplyRotation()
    {
        transform.rotation = Quaternion.Euler(0, 0, currentAngle);
    }

    private void Jump()
    {
        if (canvas == null) return;

        GameObject jumper = Instantiate(jumpObjectPrefab, canvas.transform);
        RectTransform jumperRect = jumper.GetComponent<RectTransform>();
        Shoes jumperSetting = jumper.GetComponent<Shoes>();
        
        if (jumperRect != null && jumperSetting != null)
        {            
            Vector2 uiPosition;
            // spawnPoint's world position is used directly as the screen point, with no camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                canvas.transform as RectTransform,
                spawnPoint.position,
                null,
                out uiPosition);
            jumperRect.anchoredPosition = uiPosition;

            float radAngle = currentAngle * Mathf.Deg2Rad;
            float gravityEffect = -9.81f * Mathf.Sin(currentAngle * Mathf.Deg2Rad);
            float angleMultiplier = 40f;
            float velocityMultiplier = 20f;
            // For example, angularVelocity 2 at 45° gives 2·20 + 6.94·40 ≈ 317.5.
            float bonusFactor = Mathf.Abs(angularVelocity) * velocityMultiplier
                + Mathf.Abs(gravityEffect) * angleMultiplier;
            
            float bonusMinAngle = 30f;
            float bonusMaxAngle = 60f;
            float optimalAngle = 45f;
            float maxDeviation = 15f;

            float currentAngleAbs = Mathf.Abs(currentAngle);
            float additionalBonus = 0f;

            Debug.Log("angularVelocity: " + angularVelocity + " currentAngleAbs: " + currentAngleAbs);

            // The extra bonus peaks at 45° and falls to zero at 30° and 60°. With angularVelocity
            // 2, it is 2000 at 45° and 800 at 36° (deviation 9).
            if (currentAngleAbs >= bonusMinAngle && currentAngleAbs <= bonusMaxAngle)
            {
                float deviation = Mathf.Abs(currentAngleAbs - optimalAngle);
                additionalBonus = (1f - deviation / maxDeviation) * Mathf.Abs(angularVelocity) * 1000;
                Debug.Log("additionalBonus: " + additionalBonus);
            }

            // The X and Y forces are equal, so after normalising the direction is just (cos, sin)
            // of the angle. Its magnitude is 1500 plus the bonuses, about 3817.5 in the 45°
            // example. Negative angles launch downward.
            Vector2 jumpVelocity = new Vector2(
                baseJumpForceX * Mathf.Cos(radAngle),
                baseJumpForceY * Mathf.Sin(radAngle)
                ).normalized * (baseJumpForceX + bonusFactor + additionalBonus);

            jumperSetting.Initialize(jumpVelocity);
            Debug.Log("jumpVelocity: " + jumpVelocity);
        }
    }

    /// <summary>
    /// Called by GamePlay.SetStep at every step, this puts the character back to upright and not
    /// yet swinging.
    /// </summary>
    public void PlayStart()
    {
        isPlaying = true;
        isSwinging = false;
        currentAngle = 0f;
        angularVelocity = 0f;
        transform.rotation = Quaternion.identity;
    }
}
}
