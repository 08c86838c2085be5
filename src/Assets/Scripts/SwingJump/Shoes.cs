/*
 * Flies a launched shoe as a UI projectile. Initialize sets its velocity and a random spin. Update
 * applies a downward gravity of 2000 per second squared, moves anchoredPosition, spins the child
 * image and shows horizontal travel / 20 as metres. Once y falls below -450, the shoe stops,
 * reports the distance to the play panel, and two seconds later resets the camera and destroys
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SwingJump {
public class Shoes : MonoBehaviour
{
    private float gravity = 2000;
    private RectTransform rectTransform;
    private Vector2 velocity;
    private UICamera uiCamera;
    private Text text;
    private Transform image;

    private bool isMoving = true;
    private float startX;
    private int distance;
    private float rotationSpeed;
    

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        uiCamera = FindObjectOfType<UICamera>();
        text = GetComponentInChildren<Text>();
        image = GetComponentInChildren<Image>().transform;
    }

    public void Initialize(Vector2 initialVelocity)
    {
        velocity = initialVelocity;
        isMoving = true;

        // The camera follows only upward launches.
        if (uiCamera != null && initialVelocity.y > 0)
        {
            uiCamera.SetTarget(rectTransform);
        }
        startX = rectTransform.anchoredPosition.x;

        rotationSpeed = Random.Range(100f, 300f);
    }

    private void Update()
    {
        if (!isMoving) return;

        velocity.y -= gravity * Time.deltaTime;
        rectTransform.anchoredPosition += velocity * Time.deltaTime;

        image.Rotate(0, 0, rotationSpeed * Time.deltaTime);

        // The cast truncates toward zero; for example, 3010 units of travel is 150 m.
        distance = (int)((rectTransform.anchoredPosition.x - startX) / 20);
        text.text = distance.ToString("F0") + "m";

        if (rectTransform.anchoredPosition.y < -450f)
        {
            isMoving = false;
            velocity = Vector2.zero;            

            GameManager.instance.playPanel.OnShoesFlyEnd(distance);

            // The method is invoked by its string name, so renaming OnShoesFlyEnd stops the
            // cleanup.
            Invoke("OnShoesFlyEnd", 2);
        }
    }

    private void OnShoesFlyEnd()
    {        
        if (uiCamera != null)
        {
            uiCamera.ResetCamera();
        }
        Destroy(gameObject);
    }
    
}
}
