/*
 * Picks the Image sprite once at start: web_sprites when running as a WebGL player, and pc_sprites
 * on any other platform.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMenual : MonoBehaviour
{
    public Sprite pc_sprites;
    public Sprite web_sprites;
    void Start()
    {
        Image currentImage = GetComponent<Image>();

        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            currentImage.sprite = web_sprites;
        }
        else
        {
            currentImage.sprite = pc_sprites;
        }
    }
}
