/*
 * Shows a cleared stage's message, bottle and next-button label, then hands control back to
 * GamePlay. SetData stores whether this was the last stage and activates the view. OnNextButton
 * hides the view and passes that flag to GamePlay.instance.OnStageResultViewNext.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMatchingGame
{
    /// <summary>
    /// 스테이지 클리어 후 결과 메시지와 완성한 술 병을 보여주는 뷰 (GamePlay와 Result 사이).
    /// 다음 버튼(OnNextButton)으로 다음 스테이지, 마지막 스테이지면 결과로 진행합니다.
    /// </summary>
    public class StageResultView : MonoBehaviour
    {
        public TextMeshProUGUI messageText;
        public Image bottleImage;
        [Tooltip("ItemType 순서대로 병 스프라이트 (0=두견주 … 4=도소주)")]
        public Sprite[] bottleSprites;
        [Tooltip("다음 버튼 문구: 다음 단계 / 결과 보기")]
        public TextMeshProUGUI nextButtonText;

        private bool isLastStage;

        public void SetData(int clearedStage, bool isLastStage, string message, ItemType targetItemType)
        {
            this.isLastStage = isLastStage;
            gameObject.SetActive(true);

            if (messageText != null)
            {
                messageText.text = message;
            }

            int i = (int)targetItemType;
            // The index is checked only against the array length. A type whose index is too large
            // leaves the previous sprite in place.
            if (bottleImage != null && bottleSprites != null && i < bottleSprites.Length)
            {
                bottleImage.sprite = bottleSprites[i];
            }

            if (nextButtonText != null)
            {
                nextButtonText.text = isLastStage ? "결과 보기" : "다음 단계";
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnNextButton()
        {
            // The isLastStage value passed on comes from the most recent SetData call.
            Hide();
            GamePlay.instance.OnStageResultViewNext(isLastStage);
        }
    }
}
