/*
 * Runs a two-character alternating jump game on a UI board: after one character lands, the other
 * jumps. StartGame sets the callbacks on both PlayerControllers and opens with the NPC jumping.
 * When the NPC lands, a short input window opens. Holding Space, the left mouse button or the
 * joystick charges jumpPower into the slider. Releasing while the window is open makes the player
 * jump with that power and adds score; releasing after it has closed gives JumpFail and a penalty,
 * and the next release restarts play. The GameTimer coroutine resets the score, counts down the
 * play duration and then ends the game.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Neolttwigi {
public class GamePlay : MonoBehaviour
{
    /// <summary>
    /// In Playing, input is charged and released. In JumpFail, the game waits for a release to
    /// restart. In GameOver, Update returns at once, so input and the jump window both freeze.
    /// </summary>
    public enum PlayState
    {
        Playing,
        JumpFail,
        GameOver
    }

    /// <summary>
    /// Each member's name is passed to Animator.SetTrigger through ToString, so it must match a
    /// trigger parameter name exactly.
    /// </summary>
    public enum PlayerAnimation
    {
        Idle,
        Fail,
        Jump,
    }

    public enum NeolAnimation
    {
        Idle,
        LeftDown,
        RightDown,
    }

    /// <summary>
    /// The field starts as Playing, the enum's zero value, until StartGame, GameOver or a failed
    /// jump changes it.
    /// </summary>
    private PlayState gameState;

    public PlayerController player;
    public PlayerController npcPlayer;

    //상호 작용 변수
    float jumpPower; // 스페이스 바 입력 시간
    public Slider jumpPowerSlider;
    public Animator neolttwigiAnimator;
    public GameObject gameOverPanel;

    /// <summary>
    /// A value of zero or more means a release now counts as a successful jump. NPCLandingSuccess
    /// opens the window, Update counts it down, and JumpSuccessAnimation closes it by setting -1.
    /// </summary>
    float inputPlayerJumpTimer; // 스페이스 바 Input 감지 시간
    public GameObject inputTimerSign;


    

    //싱글톤
    public static GamePlay instance;
    /// <summary>
    /// This is only a fallback; GameTimer overwrites it from GameManager.instance.play_duration.
    /// </summary>
    private float totalGameTime = 120f;

    private void Awake()
    {
        // Only the first GamePlay to wake registers itself; later ones still run but cannot be
        // reached through instance.
        if(instance == null)
        {
            instance = this;
        }

        #region joystick
        // On Windows, macOS and the Windows editor the on-screen joystick is hidden; Update uses
        // the same platform test to choose keyboard and mouse input over the joystick.
        if (
            Application.platform == RuntimePlatform.WindowsPlayer
            || Application.platform == RuntimePlatform.OSXPlayer 
            || Application.platform == RuntimePlatform.WindowsEditor)
        {            
            joystickButton.SetActive(false);
        }
        #endregion
    }

    /// <summary>
    /// The timer is restarted only when not coming from JumpFail, and GameTimer resets the score. A
    /// restart after a failed jump therefore keeps the running clock and score. The callbacks are
    /// assigned with =, so calling this again replaces them rather than stacking them.
    /// </summary>
    internal void StartGame()
    {
        if(gameState != PlayState.JumpFail)
        {
            StopAllCoroutines();
            StartCoroutine(GameTimer());
        }
        
        gameState = PlayState.Playing;
        player.OnLandingAction = PlayerLandingSuccess;
        npcPlayer.OnLandingAction = NPCLandingSuccess;
        player.OnJumpAction = PlayerJumping;
        npcPlayer.OnJumpAction = NPCTryJumping;
        // The NPC always opens with power 100, which PlayerController.Jump maps to its full
        // maxJumpPower.
        npcPlayer.Jump(100);
        SetTriggerAnimator(player,PlayerAnimation.Idle);
    }

    /// <summary>
    /// Called through player.OnJumpAction from PlayerController.Jump.
    /// </summary>
    private void PlayerJumping()
    {        
        neolttwigiAnimator.SetTrigger(NeolAnimation.LeftDown.ToString());
        SetTriggerAnimator(player, PlayerAnimation.Jump);
    }

    private void NPCTryJumping()
    {
        neolttwigiAnimator.SetTrigger(NeolAnimation.RightDown.ToString());
        SetTriggerAnimator(npcPlayer, PlayerAnimation.Jump);

        #region remove added score UI
        // This hides the +/- popup that UpdateScoreText shows, so the popup stays visible only
        // until the NPC's next jump.
        addedScoreText.gameObject.SetActive(false);
        #endregion
    }

    private void PlayerLandingSuccess()
    {
        SetTriggerAnimator(player, PlayerAnimation.Idle);                
        // The NPC's reply power is random between 20 and 100 on the 0–100 scale that Jump expects.
        var randomPower = UnityEngine.Random.Range(20f, 100f);
        npcPlayer.Jump(randomPower);
    }

    private void NPCLandingSuccess()
    {
        SetTriggerAnimator(npcPlayer, PlayerAnimation.Idle);
        // Opens the player's release window for jumpInput_duration seconds.
        inputPlayerJumpTimer = GameManager.instance.jumpInput_duration;

        // A zero or negative configured duration falls back to a 0.4 s window.
        if (inputPlayerJumpTimer <= 0)
        {
            inputPlayerJumpTimer = 0.4f;
        }
    }

    public void GameOver()
    {
        gameState = PlayState.GameOver;
    }

    // 화면을 떠나면 타이머 코루틴이 멈추므로, 다음 StartGame이 타이머와 점수를 새로 시작하게 합니다
    private void OnDisable()
    {
        gameState = PlayState.GameOver;
    }

    #region score
    /// <summary>
    /// consecutiveSuccesses drives the five-in-a-row bonus and is cleared on a bonus or a failure.
    /// GameTimer resets all three counters.
    /// </summary>
    public int score = 0; 
    public int consecutiveSuccesses = 0;
    public int jumpSuccessCount = 0;

    public TextMeshProUGUI scoreText; 
    public TextMeshProUGUI addedScoreText;
    #endregion

    #region joystick
    
    public GameObject joystickButton;
    #endregion

    #region timer
    private float remainingTime;
    public TextMeshProUGUI gameTimerText;
    /// <summary>
    /// Each run clears the score, the counters and the texts before counting down, so a fresh round
    /// begins only when StartGame is called from a state other than JumpFail.
    /// </summary>
    IEnumerator GameTimer()
    {
        score = 0;
        consecutiveSuccesses = 0;
        jumpSuccessCount = 0;
        scoreText.text = "000";
        addedScoreText.text = "";
        gameTimerText.text = "00:00.00";

        totalGameTime = GameManager.instance.play_duration;
        if(totalGameTime <= 0)
        {
            totalGameTime = 120; 
        }

        remainingTime = totalGameTime;
        while (remainingTime > 0)
        {
            remainingTime -= Time.deltaTime;
            // The cast happens before the division. For example, 75.9 s becomes 75, which shows as
            // 01 : 15. A last frame that drops slightly below zero still truncates to 0 and shows
            // 00 : 00.
            int minutes = (int)remainingTime / 60;
            int seconds = (int)remainingTime % 60;
            gameTimerText.text = string.Format("남은 시간 {0:00} : {1:00}", minutes, seconds);
            yield return null;
        }

        // The loop exits once the time runs out, and GameManager.instance.OnClickGameOver takes
        // over from there.
        gameState = PlayState.GameOver;
        Debug.Log("게임 종료");

        GameManager.instance.OnClickGameOver();
    }
    #endregion

    private void Update()
    {
        if (gameState == PlayState.GameOver) return;
        
        // The timer is decremented only while it is non-negative, so once it expires it stays just
        // below zero until NPCLandingSuccess reopens it.
        if (inputPlayerJumpTimer >= 0)
        {
            inputPlayerJumpTimer -= Time.deltaTime;
        }

        #region PC
        if (
            Application.platform == RuntimePlatform.WindowsPlayer 
            || Application.platform == RuntimePlatform.OSXPlayer 
            || Application.platform == RuntimePlatform.WindowsEditor)
        {
            Update_PC();
        }
        #endregion

        #region WEBGL

        else
        {
            Update_Web();
        }
        #endregion
    }

    /// <summary>
    /// While the joystick is held in Playing, power charges every frame; the release itself is
    /// handled by OnJoystickUp. In JumpFail, holding the joystick arms the restart.
    /// </summary>
    private void Update_Web()
    {
        switch (gameState)
        {
            case PlayState.Playing:
                {
                    if (isJoystickPressed)
                    {                        
                        SpaceKeyDown();
                    }
                    break;
                }
            case PlayState.JumpFail:
                {

                    if (isJoystickPressed)
                    {
                        isReadyWebRestart = true;
                    }   
                    
                    break;
                }
        }
    }
    bool isReadyWebRestart = false;

    bool isJoystickPressed = false;
    public void OnJoystickDown()
    {
        isJoystickPressed = true;
    }

    public void OnJoystickUp()
    {
        // The pressed flag is cleared and the jump is judged before the restart check.
        // isReadyWebRestart is set only by Update_Web while in JumpFail, so the release that
        // causes a failure cannot also restart; a new press and release are needed.
        isJoystickPressed = false;
        //점프
        if(gameState == PlayState.Playing && !player.isJumping)
        {
            // A success needs the window opened by the NPC's landing to still be running at
            // release time.
            if( inputPlayerJumpTimer >= 0)
            {
                //점프 성공
                JumpSuccessAnimation();                
            }
            else
            {
                //점프 실패                
                JumpFailAnimation();
            }

            //초기화
            jumpPowerSlider.value = 0;
            jumpPower = 0;
        }

        if (gameState == PlayState.JumpFail && isReadyWebRestart)
        {
            isReadyWebRestart = false;
            StartGame();
        }
    }

    /// <summary>
    /// Holding charges power every frame and the release decides the jump. The Playing case breaks
    /// before the JumpFail case, so a failing release cannot also restart in the same frame; the
    /// next release calls StartGame.
    /// </summary>
    private void Update_PC()
    {
        switch (gameState)
        {
            case PlayState.Playing:
                {
                    if (Input.GetKey(KeyCode.Space)
                                        || Input.GetMouseButton(0)
                        )
                    {                        
                        SpaceKeyDown();
                    }
                    //뗌
                    if (Input.GetKeyUp(KeyCode.Space)
                        || Input.GetMouseButtonUp(0)
                        )
                    {
                        //점프

                        if (!player.isJumping)
                        {                            
                            if (inputPlayerJumpTimer >= 0)
                            {
                                JumpSuccessAnimation();
                            }
                            else
                            {
                                JumpFailAnimation();
                            }

                            //초기화
                            jumpPowerSlider.value = 0;
                            jumpPower = 0;
                        }
                    }
                    break;
                }
            case PlayState.JumpFail:
                {
                    if (Input.GetKeyUp(KeyCode.Space)
                        || Input.GetMouseButtonUp(0))
                    {
                        StartGame();
                    }

                    break;
                }
        }
    }

    public void UpdateScoreOnSuccess()
    {                
        // Each success adds 50. On the fifth success in a row, 100 more is added, giving 150 and
        // showing "+150", and the streak restarts at zero.
        var addedScore = 50;

        score += addedScore;
        consecutiveSuccesses++;
        jumpSuccessCount++;

        if (consecutiveSuccesses >= 5)
        {
            addedScore += 100; 
            score += 100;
            consecutiveSuccesses = 0; // 연속 성공 횟수 초기화
        }
        UpdateScoreText(addedScore);
    }

    public void UpdateScoreOnFail()
    {
        var addedScore = -50; 
        score += addedScore;
        // The score never goes below 0. For example, 30 minus 50 is stored as 0, but the popup
        // still shows -50.
        score = Mathf.Max(score, 0);
        consecutiveSuccesses = 0; // 연속 성공 횟수 초기화
        UpdateScoreText(addedScore);
    }

    private void UpdateScoreText(int addedScore)
    {
        Debug.Log(string.Format("현재 점수: {0}", score));
        //UI 텍스트 갱신
        scoreText.text = string.Format("{0:000}", score);

        if(addedScore < 0)
        {
            // Mathf.Abs together with an explicit sign makes the popup always read as "+N" or
            // "-N".
            addedScoreText.text = string.Format("{0}{1}", "-", Mathf.Abs(addedScore));
        }
        else
        {
            addedScoreText.text = string.Format("{0}{1}","+", Mathf.Abs(addedScore));
        }

        addedScoreText.gameObject.SetActive(true);
    }

    /// <summary>
    /// The player does not jump, and the NPC does not jump again until StartGame sends it off at
    /// power 100.
    /// </summary>
    private void JumpFailAnimation()
    {
        Debug.Log("플레이어 점프 실패");
        
        var animator = player.GetComponent<Animator>();
        animator.SetTrigger(PlayerAnimation.Fail.ToString());
        
        gameState = PlayState.JumpFail;

        UpdateScoreOnFail();
    }

    private void JumpSuccessAnimation()
    {
        Debug.Log("플레이어 점프 성공");
        
        // The slider value equals jumpPower as charged by SpaceKeyDown, on the 0–100 scale that
        // Jump expects.
        player.Jump(jumpPowerSlider.value);
        // Closing the window here makes further releases count as failures until the NPC lands
        // again.
        inputPlayerJumpTimer = -1f;       
        UpdateScoreOnSuccess();
    }

    public void SpaceKeyDown()
    {
        // Power charges at 150 units per second, so holding for about 0.67 s reaches the clamp at
        // 100.
        jumpPower += Time.deltaTime * 100f * 1.5f;
        jumpPower = Mathf.Clamp(jumpPower, 0f, 100f); // 파워 값을 0에서 100 사이로 제한
        jumpPowerSlider.value = jumpPower;
    }

    /// <summary>
    /// The parameter shadows the player field, so the animator is taken from whichever controller
    /// is passed in.
    /// </summary>
    private void SetTriggerAnimator(PlayerController player, PlayerAnimation triggerName)
    {        
        var animator = player.GetComponent<Animator>();        
        animator.SetTrigger(triggerName.ToString());
    }
}
}
