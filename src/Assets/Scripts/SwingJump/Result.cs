using TMPro;
using UnityEngine;
namespace SwingJump {
public class Result : MonoBehaviour
{
    public TextMeshProUGUI stepText;
    public TextMeshProUGUI distanceText;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Shows the last step reached and the best distance. The distance text breaks onto two lines.
    /// </summary>
    public void SetResult(int step, int distance)
    {
        stepText.text = step + "단계";
        distanceText.text = distance + "m만큼 신발을\n날렸어요!";
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
}
