/*
 * Moves a UI character vertically in a simple jump. Jump turns a 0–100 power into an upward speed
 * between minJumpPower and maxJumpPower. Update applies acceleration and moves anchoredPosition.y
 * until the character, while falling, reaches the landed anchor's height; it then fires
 * OnLandingAction. While grounded, the character is pinned to the anchor's height every frame.
 * GamePlay supplies both callbacks.
 */
using System;
using UnityEngine;

namespace Neolttwigi {
public class PlayerController : MonoBehaviour
{
    // 점프력 설정
    public int minJumpPower = 800; // 최소 점프력
    public int maxJumpPower = 2500; // 최대 점프력
    // 속도설정
    private float upwardAcceleration = -400f; // 상승 가속도
    private float fallAcceleration = -400f; // 하강 가속도
    private float verticalSpeed = 0f;

    //착지 설정
    public bool isJumping = false;
    public RectTransform landedAnchor;
    public RectTransform area;

    public Action OnLandingAction;
    public Action OnJumpAction;

    private void Start()
    {
    }

    void Update()
    {
        #region 착지
        if (isJumping)
        {
            // Both accelerations are -400 scaled by 10, so speed drops by 4000 per second. A 2500
            // start therefore rises for about 0.625 s.
            if (verticalSpeed > 0)
                verticalSpeed += upwardAcceleration * Time.deltaTime * 10;
            else
                verticalSpeed += fallAcceleration * Time.deltaTime * 10;

                GetComponent<RectTransform>().anchoredPosition += new Vector2(0, verticalSpeed * Time.deltaTime);
        }

        // 착지 체크 및 내려가는 방식 수정
        if (isJumping && verticalSpeed < 0f && GetComponent<RectTransform>().anchoredPosition.y <= GetLandedAnchorPosition().y)
        {
            Debug.Log("랜딩했다.");

            verticalSpeed = 0f;
            isJumping = false;
            OnLandingAction?.Invoke();
        }
        if (!isJumping)
        {
            // Re-pinning every grounded frame makes the character follow the anchor if it moves.
            MoveToLandedAnchor();
        }

        #endregion
    }

    private void OnDisable()
    {
        Debug.Log("비활성 초기화");

        MoveToLandedAnchor();
        verticalSpeed = 0f;
        isJumping = false;
    }

    public void Jump(float jumpPower)
    {
        // maxJumpPower is replaced from GameManager.instance.maxjumppower on every jump and raised
        // to at least minJumpPower.
        maxJumpPower = GameManager.instance.maxjumppower;
        if (maxJumpPower < minJumpPower)
        {
                maxJumpPower = minJumpPower;
        }

        MoveToLandedAnchor();

        // 점프력이 0에서 100 사이이므로 이를 선형 보간하여 실제 점프력으로 변환
        jumpPower = Mathf.Lerp(minJumpPower, maxJumpPower, jumpPower / 100f);

        // 점프 실행 코드
        this.verticalSpeed = jumpPower;
        isJumping = true;
        OnJumpAction?.Invoke();
        Debug.Log("Jump: " + jumpPower);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
    }

    public Vector2 GetLandedAnchorPosition()
    {
        // The anchor's world position goes through the main camera to a screen point, then into
        // area's pivot-relative local space. Half of area's width and height is then added, and
        // that sum is the value compared with this object's anchoredPosition.y.
        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, landedAnchor.position);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(area, screenPoint, Camera.main, out Vector2 localPoint);
        return localPoint + new Vector2(area.rect.size.x / 2, area.rect.size.y / 2);
    }

    private void MoveToLandedAnchor()
    {
        Vector2 currentPosition = GetComponent<RectTransform>().anchoredPosition;
        GetComponent<RectTransform>().anchoredPosition = new Vector2(currentPosition.x, GetLandedAnchorPosition().y);
    }
}
}
