/*
 * Follows a shoe with the camera. While a target is set, LateUpdate eases the camera toward the
 * target's world position plus offset, with x and y held at zero or above and z kept at its
 * starting value. ResetCamera clears the target and snaps back to the position recorded in Awake.
 */
using UnityEngine;

namespace SwingJump {
public class UICamera : MonoBehaviour
{
    [SerializeField] private float smoothSpeed = 3f;
    [SerializeField] private Vector3 offset = new Vector3(0f, 0f, -10f);

    private RectTransform target;
    private Camera uiCamera;
    private Vector3 initialPosition;
    private Canvas canvas;

    private void Awake()
    {
        uiCamera = GetComponent<Camera>();
        initialPosition = transform.position;        
        canvas = FindObjectOfType<Canvas>();
    }

    public void SetTarget(RectTransform newTarget)
    {
        target = newTarget;
    }

    public void ResetCamera()
    {
        target = null;
        transform.position = initialPosition;
    }

    private void LateUpdate()
    {
        if (target != null)
        {
            Vector3 canvasPos = target.transform.position;
            
            // Mathf.Max keeps the camera from moving left of or below the world origin.
            Vector3 targetPosition = new Vector3(
              Mathf.Max(canvasPos.x + offset.x, 0),
              Mathf.Max(canvasPos.y + offset.y, 0),
              initialPosition.z
          );

            transform.position = Vector3.Lerp(
                transform.position,
                targetPosition,
                smoothSpeed * Time.deltaTime
            );
        }
    }
}
}
