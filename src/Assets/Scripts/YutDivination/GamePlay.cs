/*
 * Plays a fixed number of yut throws, one for each entry in `resultTexts`. Each throw moves
 * through Wait (button shown), Play (the throw animation until it finishes) and Result
 * (`yutResult.Show` plus a speech bubble). OnNextPlay then copies the result into the current slot
 * and advances. After the last slot, the state becomes End and GameManager's Result is requested
 * one second later. The Space key triggers the same steps as the buttons.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace YutDivination
{
    public class GamePlay : MonoBehaviour
    {
        public enum GameState
        {
            Wait, Play, Result, End
        }

        public TextMeshProUGUI[] resultTexts;            // 결과 표시할 텍스트

        public YutResult yutResult;

        public Animator animator;

        public TextMeshProUGUI resultBubble1;
        public Text resultBubble2;

        public GameObject yutPlayButton;




        /// <summary>
        /// Serves both as the throw number passed to `yutResult.Show` and as the `resultTexts` slot
        /// filled in OnNextPlay.
        /// </summary>
        int currentIndex;
        GameState state;

        void Start()
        {
        }



        public void StartGame()
        {
            for (int i = 0; i < resultTexts.Length; i++)
            {
                resultTexts[i].text = "?";
            }

            currentIndex = 0;

            SetState(GameState.Wait);
        }

        void SetState(GameState _state)
        {
            state = _state;

            switch (state)
            {
                case GameState.Wait:
                    // Rebind returns the animator to its default pose before it is disabled, so
                    // the next Play starts from rest.
                    animator.Rebind();
                    animator.enabled = false;
                    yutResult.gameObject.SetActive(false);
                    resultBubble1.rectTransform.parent.gameObject.SetActive(false);
                    yutPlayButton.SetActive(true);
                    break;
                case GameState.Play:
                    animator.enabled = true;
                    // Restarts on layer 0 from time 0, even if the clip had already finished.
                    animator.Play("PlayAni", 0, 0); //애니메이션 재생
                    break;
                case GameState.Result:
                    yutResult.Show(currentIndex);
                    resultBubble1.rectTransform.parent.gameObject.SetActive(true);
                    resultBubble1.text = yutResult.resultText.text;
                    // Chooses the Korean subject particle: 도, 개 and 모 end in a vowel and take 가,
                    // while 걸 and 윷 end in a consonant and take 이.
                    if (yutResult.resultText.text == "도" || yutResult.resultText.text == "개" || yutResult.resultText.text == "모")
                    {
                        resultBubble2.text = "가 나왔어요!";
                    }
                    else
                    {
                        resultBubble2.text = "이 나왔어요!";
                    }
                    break;
            }
        }

        public void OnPlayButton()
        {
            // Presses during Play, Result or End are ignored.
            if (state == GameState.Wait)
            {
                SetState(GameState.Play);
            }
        }

        public void OnNextPlay()
        {
            resultTexts[currentIndex].text = yutResult.resultText.text;
            yutResult.gameObject.SetActive(false);

            currentIndex++;
            // With four slots, the fourth OnNextPlay raises the index to 4 and ends the sequence.
            if (currentIndex >= resultTexts.Length)
            {
                OnEndPlay();
            }
            else
            {
                SetState(GameState.Wait);
            }
        }

        void OnEndPlay()
        {
            // 결과 스타트!!
            SetState(GameState.End);
            yutPlayButton.SetActive(false);
            animator.Rebind();
            animator.enabled = false;

            Invoke(nameof(SetGameStateResult), 1);
        }

        void SetGameStateResult()
        {
            GameManager.instance.setState(GameManager.GameState.Result);
        }

        void Update()
        {
            if (state == GameState.Play)
            {
                // Until the first play-through of the animation completes, the state stays in
                // Play.
                if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
                {
                    return;
                }

                // 결과 스타트
                SetState(GameState.Result);
            }

            if (Input.GetKeyDown(KeyCode.Space))
            {
                if (state == GameState.Wait)
                {
                    OnPlayButton();
                    return;
                }
                if (state == GameState.Result)
                {
                    OnNextPlay();
                }
            }
        }
    }
}
