/*
 * Switches the single SwingJump screen among intro, play and result. setState first hides all
 * three panels and then shows the one for the new state; entering Play also starts a round, and
 * entering Result passes the play panel's step and best distance to the result panel. Button
 * handlers call setState, and the manual panel is shown separately and not hidden by it.
 */
using UnityEngine;

namespace SwingJump {
public class GameManager : MonoBehaviour
{
    [System.Serializable]
    public enum GameState
    {
        Intro,
        Play,
        Result,
    }

    public static GameManager instance;
    public GameObject introPanel;
    public GamePlay playPanel;
    public Result resultPanel;
    public GameObject manualPanel;

    private GameState state;

    void Awake()
    {
        // Each Awake overwrites instance, so the last GameManager to wake is the one Shoes and
        // GamePlay reach.
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        manualPanel.gameObject.SetActive(false);
        setState(GameState.Intro);
    }

    public void setState(GameState _state)
    {
        state = _state;
        introPanel.SetActive(false);
        // Hide also deactivates the character canvas.
        playPanel.Hide();
        resultPanel.gameObject.SetActive(false);

        switch (_state)
        {
            case GameState.Intro:
                introPanel.SetActive(true);
                break;

            case GameState.Play:                
                playPanel.Show();
                playPanel.GameStart();
                break;

            case GameState.Result:
                resultPanel.gameObject.SetActive(true);
                // GetDistance returns the best distance across all steps of the round, not the
                // last throw.
                resultPanel.SetResult(playPanel.GetStep(), playPanel.GetDistance());
                break;
        }
    }

    public void OnManualButton()//매뉴얼 버튼
    {        
        manualPanel.gameObject.SetActive(true);
    }

    public void OnStartButton()
    {
        setState(GameState.Play);
    }

    public void OnResetButton()
    {
        setState(GameState.Intro);
    }

    public void OnResultButton()
    {
        setState(GameState.Result);
    }
}
}
