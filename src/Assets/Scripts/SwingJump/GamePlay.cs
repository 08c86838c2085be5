/*
 * Runs the stepped rounds. Each step sets a target of step × 100 m and resets the character. When
 * a shoe comes down, Shoes reports its distance to OnShoesFlyEnd, which keeps the best value and
 * starts PlayResult. After a 2 s success or failure message, PlayResult either moves to the next
 * step or, after a failure or a cleared fifth step, hands over to the result screen. Joystick
 * buttons are hidden on desktop platforms.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace SwingJump {
public class GamePlay : MonoBehaviour
{
    [SerializeField] private Character character;
    [SerializeField] private GameObject characterCanvas;
    public TextMeshProUGUI stepText;
    public TextMeshProUGUI targetDistanceText;
    public TextMeshProUGUI resultText;

    public GameObject[] joystickButtons;
    private int step = 1;
    private int targetDistance;
    private int maxDistance;

    void Start()
    {
        if (
            Application.platform == RuntimePlatform.WindowsPlayer
            || Application.platform == RuntimePlatform.OSXPlayer
            || Application.platform == RuntimePlatform.WindowsEditor
            )
        {
            foreach (GameObject obj in joystickButtons)
            {
                obj.SetActive(false);
            }
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        characterCanvas.gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        characterCanvas.gameObject.SetActive(false);
    }

    public void GameStart()
    {
        maxDistance = 0;
        SetStep(1);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void SetStep(int step)
    {
        this.step = step;
        stepText.text = step + "단계 :";
        // For example, step 3 needs 300 m.
        targetDistance = step * 100;
        targetDistanceText.text = targetDistance + "m";
        character.PlayStart();
        resultText.gameObject.SetActive(false);
    }

    public int GetStep()
    {
        return this.step;
    }

    public int GetDistance()
    {
        return this.maxDistance;
    } 

    /// <summary>
    /// maxDistance carries across steps and is cleared only by GameStart.
    /// </summary>
    public void OnShoesFlyEnd(int distance)
    {
        if (maxDistance < distance)
        {
            maxDistance = distance;
        }
        // A distance exactly equal to the target counts as success.
        StartCoroutine(PlayResult(distance >= targetDistance));
    }

    IEnumerator PlayResult(bool isSuccess)
    {
        resultText.gameObject.SetActive(true);

        if (isSuccess)
        {
            resultText.text = "성공!!";
        }
        else
        {
            resultText.text = "실패!";
        }

        yield return new WaitForSeconds(2);

        resultText.gameObject.SetActive(false);

        // A round therefore has at most five steps; a success on step 5 ends it just as a failure
        // does.
        if (isSuccess == false || step >= 5)
        {
            GameManager.instance.setState(GameManager.GameState.Result);
        }
        else
        {
            SetStep(step + 1);
        }
    }
}
}
